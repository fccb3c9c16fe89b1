/*
 * Binds a page image through IDispatch by DispId, with read-only size, resolution and compression
 * data plus OCR and Rotate. The thumbnail getter is written as the method get_Thumbnail because it
 * takes a MiTHUMBNAIL_SIZE argument, which a C# property cannot.
 */
using System;
using System.Runtime.InteropServices;

namespace LectionEncoder2.MODI
{
	[Guid ("AC0D48A6-886D-4EB5-A8A1-093D60B9A84A")]
	[ComImport]
	[InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
	public interface IImage
	{
		[DispId (6)]
		int BitsPerPixel { get; }
		
		[DispId (9)]
		MiCOMP_TYPE Compression { get; }
		
		[DispId (1)]
		Layout Layout { get; }
		
		[DispId (8)]
		object Picture { get; }
		
		[DispId (3)]
		int PixelHeight { get; }
		
		[DispId (2)]
		int PixelWidth { get; }
		
		[DispId (4)]
		int XDPI { get; }
		
		[DispId (5)]
		int YDPI { get; }
		
		[DispId (7)]
		object get_Thumbnail (MiTHUMBNAIL_SIZE ThumbSize);
		
		[DispId (10)]
		void OCR (MiLANGUAGES LangId, bool OCROrientImage, bool OCRStraightenImage);
		
		[DispId (11)]
		void Rotate (int Angle);
	}
}
