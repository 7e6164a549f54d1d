/*
 * Possible outcomes of an adapter selection, delivered to callers through the
 * SelectAdapterCompleted event.
 */
namespace Jaldeto.BSysalixComs
{
    public enum SelectAdapterResult
    {
        Successful,
        DownloadError,
        UsbError,
        UsbPortError,
        FirmwareMissing,
        IncorrectFirmware,
        NumberOutOfRange,
        AdapterMissing,
        AdapterLocked,
        UsbDriverMissing,
    }
}
