// Stand-in for Microsoft Office Document Imaging (MODI), the OCR component that JpgItem.GetOcr
// calls. Recognition is handed on to Debian's tesseract (packages tesseract-ocr, tesseract-ocr-rus);
// members that the program does not call throw NotImplementedException.
using System;
using System.Collections;
using System.Diagnostics;

namespace LectionEncoder2.MODI
{
	/// <summary>
	/// A document of one image: the file passed to Create.
	/// </summary>
	public class DocumentClass : IDocument
	{
		private ImagesClass images;

		public void Create (string FileOpen) { images = new ImagesClass (new ImageClass (FileOpen)); }
		public Images Images { get { return images; } }
		/// <summary>
		/// SaveChanges is ignored in this stub and nothing is written, unlike MODI, which saves the
		/// document first when it is true.
		/// </summary>
		public void Close (bool SaveChanges) { images = null; }

		public object BuiltInDocumentProperties { get { throw new NotImplementedException (); } }
		public object CustomDocumentProperties { get { throw new NotImplementedException (); } }
		public bool Dirty { get { throw new NotImplementedException (); } }
		public void Save () { throw new NotImplementedException (); }
		public void SaveAs (string FileName, MiFILE_FORMAT FileFormat, MiCOMP_LEVEL CompLevel) { throw new NotImplementedException (); }
		public void OCR (MiLANGUAGES LangId, bool OCROrientImage, bool OCRStraightenImage) { throw new NotImplementedException (); }
		public void PrintOut (int From, int To, int Copies, string PrinterName, string PrintToFileName, bool PrintAnnotation, MiPRINT_FITMODES FitMode) { throw new NotImplementedException (); }
	}

	public class ImagesClass : Images
	{
		private IImage[] images;

		public ImagesClass (params IImage[] Images) { images = Images; }
		public object this [int Index] { get { return images [Index]; } }

		public void Remove (object Page) { throw new NotImplementedException (); }
		public int Count { get { throw new NotImplementedException (); } }
		public void Add (object Page, object BeforePage) { throw new NotImplementedException (); }
		public IEnumerator GetEnumerator () { throw new NotImplementedException (); }
	}

	/// <summary>
	/// OCR runs tesseract on the image file; the text it prints becomes the layout's text.
	/// </summary>
	public class ImageClass : IImage
	{
		private string filePath;
		private LayoutClass layout;

		public ImageClass (string FilePath) { filePath = FilePath; }
		public Layout Layout { get { return layout; } }

		/// <summary>
		/// OCROrientImage and OCRStraightenImage are ignored here, unlike MODI, which uses them to
		/// rotate and straighten the page before recognition. Only Russian and English are mapped,
		/// where MODI accepts many more languages.
		/// </summary>
		public void OCR (MiLANGUAGES LangId, bool OCROrientImage, bool OCRStraightenImage)
		{
			string language;
			switch (LangId)
			{
				case MiLANGUAGES.miLANG_RUSSIAN: language = "rus"; break;
				case MiLANGUAGES.miLANG_ENGLISH: language = "eng"; break;
				default: throw new NotImplementedException ();
			}
			ProcessStartInfo startInfo = new ProcessStartInfo ("tesseract", string.Format ("\"{0}\" stdout -l {1}", filePath, language));
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.RedirectStandardError = true;
			using (Process process = Process.Start (startInfo))
			{
				process.ErrorDataReceived += delegate { };
				process.BeginErrorReadLine ();
				string text = process.StandardOutput.ReadToEnd ();
				process.WaitForExit ();
				if (process.ExitCode != 0)
					throw new InvalidOperationException (string.Format ("tesseract: ({0})", process.ExitCode));
				layout = new LayoutClass (text);
			}
		}

		public int BitsPerPixel { get { throw new NotImplementedException (); } }
		public MiCOMP_TYPE Compression { get { throw new NotImplementedException (); } }
		public object Picture { get { throw new NotImplementedException (); } }
		public int PixelHeight { get { throw new NotImplementedException (); } }
		public int PixelWidth { get { throw new NotImplementedException (); } }
		public int XDPI { get { throw new NotImplementedException (); } }
		public int YDPI { get { throw new NotImplementedException (); } }
		public object get_Thumbnail (MiTHUMBNAIL_SIZE ThumbSize) { throw new NotImplementedException (); }
		public void Rotate (int Angle) { throw new NotImplementedException (); }
	}

	public class LayoutClass : Layout
	{
		private string text;

		public LayoutClass (string Text) { text = Text; }
		public string Text { get { return text; } }

		public int Language { get { throw new NotImplementedException (); } }
		public int NumChars { get { throw new NotImplementedException (); } }
		public int NumFonts { get { throw new NotImplementedException (); } }
		public int NumWords { get { throw new NotImplementedException (); } }
		public Words Words { get { throw new NotImplementedException (); } }
	}
}
