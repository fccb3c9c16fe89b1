/*
 * Values start at 1, so default(INDEXER_STATE) matches no member.
 */
namespace LectionEncoder2.WME
{
	public enum INDEXER_STATE
	{
		INDEXER_RUNNING = 1,
		INDEXER_STOPPED
	}
}
