/*
 * Values start at 0, so the default is AUDIOCONTENT_NO_MODE.
 */
namespace LectionEncoder2.WME
{
	public enum CONTENT_MODE
	{
		AUDIOCONTENT_NO_MODE,
		AUDIOCONTENT_SPEECH_MODE,
		AUDIOCONTENT_MIXED_MODE
	}
}
