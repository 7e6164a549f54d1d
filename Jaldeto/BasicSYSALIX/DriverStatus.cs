namespace Jaldeto.BasicSYSALIX
{
    /// <summary>
    /// Filled by the driver. A token value of 2 means the token is enabled.
    /// </summary>
    internal struct DriverStatus
    {
        public int token;
    }
}
