/*
 * Request kinds stored in AcyclicRequest.type, whose numeric values go unchanged to the native
 * driver.
 */
namespace Jaldeto.BasicSYSALIX
{
    public enum AcyclicRequestType
    {
        STANDARD_REQUEST = 0x05,
        BROADCAST = 0x07,
    }
}
