/*
 * Possible outcomes of one acyclic request, reported through the AcyclicRequestCompleted event.
 */
namespace Jaldeto.BSysalixComs
{
    public enum AcyclicRequestResult
    {
        ResponseOK,
        UsbWriteError,
        ResponseTimeOut,
        ResponseError,
        ChecksumError,
        ControlByteError
    }
}
