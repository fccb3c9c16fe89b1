/*
 * Output formats for IDocument.SaveAs; DEFAULTVALUE is -1 and the other values are not contiguous.
 */
namespace LectionEncoder2.MODI
{
	public enum MiFILE_FORMAT
	{
		miFILE_FORMAT_DEFAULTVALUE = -1,
		miFILE_FORMAT_TIFF = 1,
		miFILE_FORMAT_TIFF_LOSSLESS = 2,
		miFILE_FORMAT_MDI = 4
	}
}
