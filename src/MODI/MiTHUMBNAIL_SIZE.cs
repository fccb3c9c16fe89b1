/*
 * miTHUMB_SIZE_LARGE is set to 3, the same value as miTHUMB_SIZE_MAXIMUM.
 */
namespace LectionEncoder2.MODI
{
	public enum MiTHUMBNAIL_SIZE
	{
		miTHUMB_SIZE_TINY,
		miTHUMB_SIZE_SMALL,
		miTHUMB_SIZE_MEDIUM,
		miTHUMB_SIZE_MAXIMUM,
		miTHUMB_SIZE_LARGE = 3
	}
}
