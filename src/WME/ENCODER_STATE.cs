/*
 * Values run 1 to 7, so default(ENCODER_STATE) matches no member.
 */
namespace LectionEncoder2.WME
{
	public enum ENCODER_STATE
	{
		ENCODER_STARTING = 1,
		ENCODER_RUNNING,
		ENCODER_PAUSED,
		ENCODER_STOPPING,
		ENCODER_STOPPED,
		ENCODER_END_PREPROCESS,
		ENCODER_PAUSING
	}
}
