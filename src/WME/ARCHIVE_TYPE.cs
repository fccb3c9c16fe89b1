/*
 * Single member with value 1; default(ARCHIVE_TYPE) matches no member.
 */
namespace LectionEncoder2.WME
{
	public enum ARCHIVE_TYPE
	{
		ARCHIVE_LOCAL = 1
	}
}
