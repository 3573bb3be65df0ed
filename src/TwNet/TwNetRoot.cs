namespace TwNet
{
    /// <summary>
    /// Network root driven by TwRoot; this layer opens no connection.
    /// </summary>
    internal class TwNetRoot : RalriVik.Singleton<TwNetRoot>
    {
        internal void Init()
        {
        }

        internal void Update()
        {
        }
    }
}
