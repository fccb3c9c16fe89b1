/*
 * Compression levels passed to IDocument.SaveAs, with implicit values 0 to 2.
 */
namespace LectionEncoder2.MODI
{
	public enum MiCOMP_LEVEL
	{
		miCOMP_LEVEL_LOW,
		miCOMP_LEVEL_MEDIUM,
		miCOMP_LEVEL_HIGH
	}
}
