/*
 * Single member with value 1; default(INDEXER_OPERATION) matches no member.
 */
namespace LectionEncoder2.WME
{
	public enum INDEXER_OPERATION
	{
		INDEXER_STOP = 1
	}
}
