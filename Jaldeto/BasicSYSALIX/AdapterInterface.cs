/*
 * Native adapter interface codes, numbered like the public enum so casts keep the same value.
 */
namespace Jaldeto.BasicSYSALIX
{
	public enum AdapterInterface
	{
		HEX = 0,
		EzUSB = 1,
		CyUSB = 2
	}
}
