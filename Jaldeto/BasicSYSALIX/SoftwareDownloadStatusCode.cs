namespace Jaldeto.BasicSYSALIX
{
    /// <summary>
    /// Status passed to the software download callback.
    /// </summary>
    internal enum SoftwareDownloadStatusCode
    {
        OK = 0
    }
}
