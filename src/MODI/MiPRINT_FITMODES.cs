/*
 * Fit modes passed to IDocument.PrintOut, with implicit values 0 and 1.
 */
namespace LectionEncoder2.MODI
{
    public enum MiPRINT_FITMODES
	{
        miPRINT_ACTUALSIZE,
        miPRINT_PAGE
	}
}
