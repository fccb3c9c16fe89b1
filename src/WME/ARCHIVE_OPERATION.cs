/*
 * Values start at 1, so default(ARCHIVE_OPERATION) matches no member.
 */
namespace LectionEncoder2.WME
{
	public enum ARCHIVE_OPERATION
	{
		ARCHIVE_START = 1,
		ARCHIVE_STOP,
		ARCHIVE_PAUSE
	}
}
