/*
 * Values start at 1, so default(BROADCAST_PROTOCOL) matches no member.
 */
namespace LectionEncoder2.WME
{
	public enum BROADCAST_PROTOCOL
	{
		PROTOCOL_HTTP = 1,
		PROTOCOL_PUSH_DISTRIBUTION
	}
}
