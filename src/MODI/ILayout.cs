/*
 * Read-only text data bound by DispId: Text, Language as a plain int, character, font and word
 * counts, and the Words collection.
 */
using System.Runtime.InteropServices;

namespace LectionEncoder2.MODI
{
	[ComImport]
	[InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
	[Guid ("C300C846-A3FD-4A5B-AD65-4A6AB46B7821")]
	public interface ILayout
	{
		[DispId (5)]
		string Text { get; }
		
		[DispId (1)]
		int Language { get; }
		
		[DispId (2)]
		int NumChars { get; }
		
		[DispId (4)]
		int NumFonts { get; }
		
		[DispId (3)]
		int NumWords { get; }
		
		[DispId (6)]
		Words Words { get; }
	}
}
