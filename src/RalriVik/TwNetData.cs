namespace RalriVik
{
    /// <summary>
    /// Data read from a connection, carried by TwNetReadEvtArgs.
    /// </summary>
    public class TwNetData
    {
    }
}
