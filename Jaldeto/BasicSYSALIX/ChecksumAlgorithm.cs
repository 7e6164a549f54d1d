/*
 * Checksum algorithm codes numbered 0 to 4, with UNKOWN as 0.
 */
namespace Jaldeto.BasicSYSALIX
{
	public enum ChecksumAlgorithm
	{
	  UNKOWN = 0,
	  ADDITIVE = 1,
	  ADDITIVE_8 = 2,
	  ADDITIVE_16 = 3,
	  CRC_16 = 4
	}
}
