/*
 * Values start at 1, so default(AUDIOLEVEL_UNITS) matches no member.
 */
namespace LectionEncoder2.WME
{
	public enum AUDIOLEVEL_UNITS
	{
		AUDIOLEVEL_DB = 1,
		AUDIOLEVEL_LINEAR
	}
}
