namespace Jaldeto.BasicSYSALIX
{
    /// <summary>
    /// INDEX_BASED calls the monitor callback each time the given number of telegrams is collected.
    /// </summary>
    internal enum MonitorCallbackMode
    {
        INDEX_BASED = 0
    }
}
