namespace RalriVik
{
    /// <summary>
    /// Data read from a connection, carried by TwNetReadEvtArgs.
    /// </summary>
    public class TwNetData
    {
    }
}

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
