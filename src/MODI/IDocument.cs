/*
 * Binds a document object through IDispatch. Each member is invoked by its DispId, not by name or
 * declaration order, and the DispIds here are not in declaration order, so each must match the
 * server. SaveAs takes MiFILE_FORMAT and MiCOMP_LEVEL, OCR takes MiLANGUAGES, PrintOut takes
 * MiPRINT_FITMODES, and Images returns the Images type.
 */
using System;
using System.Runtime.InteropServices;

namespace LectionEncoder2.MODI
{
	[Guid ("D4073843-A58A-469A-A8E2-CFF3FF77EE4E")]
	[ComImport]
	[InterfaceType (ComInterfaceType.InterfaceIsIDispatch)]
	public interface IDocument
	{
		[DispId (3)]
		void Close (bool SaveChanges);
		
		[DispId (6)]
		object BuiltInDocumentProperties { get; }
		
		[DispId (7)]
		object CustomDocumentProperties { get; }
		
		[DispId (9)]
		bool Dirty { get; }
		
		[DispId (8)]
		void Create (string FileOpen);
		
		[DispId (5)]
		Images Images { get; }
		
		[DispId (2)]
		void Save ();
		
		[DispId (4)]
		void SaveAs (string FileName, MiFILE_FORMAT FileFormat, MiCOMP_LEVEL CompLevel);
		
		[DispId (10)]
		void OCR (MiLANGUAGES LangId, bool OCROrientImage, bool OCRStraightenImage);
		
		[DispId (11)]
		void PrintOut (int From, int To, int Copies, string PrinterName, string PrintToFileName, bool PrintAnnotation, MiPRINT_FITMODES FitMode);
	}
}
