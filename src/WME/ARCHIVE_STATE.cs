/*
 * Values start at 1, so default(ARCHIVE_STATE) matches no member.
 */
namespace LectionEncoder2.WME
{
	public enum ARCHIVE_STATE
	{
		ARCHIVE_RUNNING = 1,
		ARCHIVE_PAUSED,
		ARCHIVE_STOPPED
	}
}
