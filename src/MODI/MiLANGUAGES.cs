/*
 * Each member has an explicit value that is passed as LangId to the OCR methods of IDocument and
 * IImage. The values have gaps, so code should use the named members rather than loop over a
 * numeric range.
 */
namespace LectionEncoder2.MODI
{
	public enum MiLANGUAGES
	{
		miLANG_CZECH = 5,
		miLANG_DANISH = 6,
		miLANG_GERMAN = 7,
		miLANG_GREEK = 8,
		miLANG_ENGLISH = 9,
		miLANG_SPANISH = 10,
		miLANG_FINNISH = 11,
		miLANG_FRENCH = 12,
		miLANG_HUNGARIAN = 14,
		miLANG_ITALIAN = 16,
		miLANG_JAPANESE = 17,
		miLANG_KOREAN = 18,
		miLANG_DUTCH = 19,
		miLANG_NORWEGIAN = 20,
		miLANG_POLISH = 21,
		miLANG_PORTUGUESE = 22,
		miLANG_RUSSIAN = 25,
		miLANG_SWEDISH = 29,
		miLANG_TURKISH = 31,
		miLANG_CHINESE_TRADITIONAL = 1028,
		miLANG_SYSDEFAULT = 2048,
		miLANG_CHINESE_SIMPLIFIED = 2052
	}
}
