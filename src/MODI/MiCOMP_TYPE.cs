/*
 * The first eight members take implicit values 0 to 7; the last four have explicit, non-contiguous
 * values.
 */
namespace LectionEncoder2.MODI
{
	public enum MiCOMP_TYPE
	{
		miCOMP_UNKNOWN,
		miCOMP_TIFF_NONE,
		miCOMP_TIFF_CCITT1D,
		miCOMP_TIFF_CCITT3,
		miCOMP_TIFF_CCITT4,
		miCOMP_TIFF_LZW,
		miCOMP_TIFF_JPEG6,
		miCOMP_TIFF_JPEG,
		miCOMP_TIFF_PACK = 32773,
		miCOMP_MODI_BLC = 34718,
		miCOMP_MODI_VECTOR = 34719,
		miCOMP_MODI_PTC = 34720,
	}
}
