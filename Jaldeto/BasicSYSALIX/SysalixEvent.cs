namespace Jaldeto.BasicSYSALIX
{
    /// <summary>
    /// Passed by reference to the event callback; the code is one of SysalixEventCode.
    /// </summary>
    internal struct SysalixEvent
    {
        public int sysalixEventCode;
    }
}
