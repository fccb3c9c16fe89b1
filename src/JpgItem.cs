/*
 * Tracks one slide of a lecture, from its source image file to the re-encoded JPEG in the
 * destination folder, along with its time offset in the lecture audio. The constructor validates
 * the time. PreBuild2 checks the extension, existence, length and optional signature, and sets the
 * flags that PreBuild2Ok combines. GetMD5SigningSource must run before LoadImage or
 * LoadImageThumbnail, because it fills imageSource, which those methods decode and then release;
 * GetMD5SigningDestination and the Save methods then use imageDestination. The instance LoadEmpty
 * replaces all of this with the shared empty image, while the static LoadEmpty builds such an
 * image from a file.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Security.Cryptography;
using System.Windows.Forms;
using LectionEncoder2.MODI;

namespace LectionEncoder2
{
	//*****************************************************************************
	// JpgItem
	//*****************************************************************************
	public sealed class JpgItem
	{
		//*****************************************************************************
		// JpgItem.Values
		// JpgItem.Compute
		//*****************************************************************************
		private LectionItem lectionItem;
		/// <summary>
		/// Position of this slide in the output sequence, which names the output file through
		/// JpgFileNameNew; it stays -1 until it is set.
		/// </summary>
		private int jpgFileIndex = -1;
		private string fileName;

		private bool fileExists;
		private long fileLength;
		private bool fileLengthTest;
		private bool fileSignatureTest;

		private MD5Hash md5HashSource;
		private MD5Hash md5HashDestination;

		/// <summary>
		/// Offset of the slide within the lecture audio, in whole seconds.
		/// </summary>
		private int timeSeconds;
		private bool timeError;

		/// <summary>
		/// Raw bytes of the source file, filled by GetMD5SigningSource and set to null once an
		/// image load has finished, whether it worked or not.
		/// </summary>
		private byte[] imageSource;
		/// <summary>
		/// Encoded output bytes; this starts as an empty array, so ImageLength is 0 until a load
		/// succeeds.
		/// </summary>
		private byte[] imageDestination;

		public LectionItem LectionItem { get { return lectionItem; } }
		public string JpgFileName { get { return fileName; } }
		public string JpgFilePath { get { return Path.Combine(lectionItem.LectionDirectorySource, fileName); } }

		public bool FileExists { get { return fileExists; } }
		public long FileLength { get { return fileLength; } }
		public bool FileLengthTest { get { return fileLengthTest; } }
		public bool FileSignatureTest { get { return fileSignatureTest; } }

		public MD5Hash MD5HashSource { get { return md5HashSource; } }
		public MD5Hash MD5HashDestination { get { return md5HashDestination; } }

		public int TimeSeconds
		{
			get { return timeSeconds; }
			set { timeSeconds = value; }
		}
		public TimeSpan Time { get { return TimeSpan.FromSeconds(timeSeconds); } }
		public bool TimeError { get { return timeError; } }

		/// <summary>
		/// True only when every check in PreBuild2 passed; each early return in PreBuild2 leaves at
		/// least one of these flags false.
		/// </summary>
		public bool PreBuild2Ok { get { return fileExists && fileLengthTest && fileSignatureTest; } }

		public long ImageLength { get { return imageDestination.LongLength; } }

		public int JpgFileIndex
		{
			get { return jpgFileIndex; }
			set { jpgFileIndex = value; }
		}
		/// <summary>
		/// Four-digit zero-padded index: 5 gives "0005.jpg", and the unset index -1 gives
		/// "-0001.jpg".
		/// </summary>
		public string JpgFileNameNew { get { return string.Format("{0:0000}.jpg", jpgFileIndex); } }
		public string JpgFilePathNew { get { return Path.Combine(lectionItem.LectionDirectoryPathDestination, JpgFileNameNew); } }

		public JpgItem(LectionItem LectionItem, string FileName, int SecondTimePrevious, string TimeSeconds)
		{
			fileExists = false;
			fileLength = 0;
			fileLengthTest = false;
			fileSignatureTest = false;
			md5HashDestination = MD5Hash.Empty;
			imageSource = new byte[0];
			imageDestination = new byte[0];

			//---------------------------

			this.lectionItem = LectionItem;
			this.fileName = FileName;

			// int.Parse throws a FormatException for a time that isn't an integer, before any
			// range check runs.
			int SecondTime = int.Parse(TimeSeconds);
			// The time must lie strictly after the previous slide and strictly before the audio
			// duration. Example: previous 10 with current 10 fails, as does current 3600 with a
			// 3600-second duration. The assignment inside the condition keeps timeError set even
			// when only a warning is logged.
			if (timeError = SecondTimePrevious >= SecondTime || SecondTime >= lectionItem.WmaFile.DurationSeconds)
				if (Root.JpgFileTimeStrong)
					throw new EncoderException
					(
						"Previous={0} < Current={1} < Maximum={2}.",
						SecondTimePrevious,
						TimeSeconds,
						lectionItem.WmaFile.DurationSeconds
					);
				else
					lectionItem.AppendMessage
					(
						MessageType.Warning,
						"Previous={0} < Current={1} < Maximum={2}.",
						SecondTimePrevious,
						TimeSeconds,
						lectionItem.WmaFile.DurationSeconds
					);

			// Reached only with a valid time or in warning mode, so an out-of-range time is still
			// stored.
			this.timeSeconds = SecondTime;
		}

		//*****************************************************************************
		// JpgFile.PreBuild2
		//*****************************************************************************
		public void PreBuild2()
		{
			// GetExtension keeps the case of the name and the comparison is exact, so "slide.JPG"
			// matches none of the listed extensions.
			string extension = Path.GetExtension(fileName);
			if (extension != ".jpg" && extension != ".jpeg" && extension != ".png" && extension != ".tif" && extension != ".tiff" && extension != ".bmp")
			{
				if (Root.JpgFileExistsStrong)
					throw new EncoderException("Неверное рассширение в файле: \"{0}\".", fileName);
				else
					lectionItem.AppendMessage(MessageType.Warning, "Неверное рассширение в файле: \"{0}\".", fileName);
				// fileExists is still false at this point, so PreBuild2Ok stays false in warning
				// mode.
				return;
			}

			// Existence is checked first, then length against LengthMin. Each check stores its
			// result in its flag before testing it, so a failing check leaves every later flag
			// false.
			FileInfo Info = new FileInfo(JpgFilePath);

			//Проверка существования
			if (!(fileExists = Info.Exists))
			{
				if (Root.JpgFileExistsStrong)
					throw new EncoderException("jpg-файл не найден: \"{0}\".", JpgFileName);
				else
					lectionItem.AppendMessage(MessageType.Warning, "jpg-файл не найден: \"{0}\".", JpgFileName);
				return;
			}

			//Проверка длины
			if (!(fileLengthTest = (fileLength = Info.Length) >= Root.ApplicationSettings.JpgSettings.LengthMin))
			{
				if (Root.JpgFileExistsStrong)
					throw new EncoderException("jpg-файл меньше {0} байт : \"{1}\".", Root.ApplicationSettings.JpgSettings.LengthMin, JpgFileName);
				else
					lectionItem.AppendMessage(MessageType.Warning, "jpg-файл меньше {0} байт : \"{1}\".", Root.ApplicationSettings.JpgSettings.LengthMin, JpgFileName);
				return;
			}

			//Проверка сигнатуры
			if (Root.ApplicationSettings.JpgSettings.SignatureTest)
			{
				// The buffer is as long as the configured signature, so only that many leading
				// bytes of the file are compared.
				byte[] signature = new byte[Root.ApplicationSettings.JpgSettings.Signature.Length];
				int n = 0;

				using (FileStream fileStream = Info.OpenRead())
				{
					n = fileStream.Read(signature, 0, signature.Length);
					fileStream.Close();
				}

				// A file shorter than the signature gives a short read and fails here. Unlike the
				// earlier checks, signature failures always throw, whatever JpgFileExistsStrong
				// says.
				if (n != signature.Length)
					throw new EncoderException("Ошибка чтения сигнатуры файла: \"{0}\".", JpgFilePath);

				for (int i = 0; i < signature.Length; i++)
					if (Root.ApplicationSettings.JpgSettings.Signature[i] != signature[i])
						throw new EncoderException("Не совпадение сигнатуры в файле: \"{0}\".", JpgFilePath);
			}
			// This is also reached when SignatureTest is off, so the flag means the signature
			// either matched or was not required.
			fileSignatureTest = true;
		}

		//*****************************************************************************
		// JpgFile.LoadImage
		//*****************************************************************************
		public void LoadImage
		(
			Graphics g, 
			Bitmap jpgImageDestination, 
			ImageCodecInfo JpgImageCodecInfo, 
			EncoderParameters JpgEncoderParameters
		)
		{
			try
			{
				// Decodes from imageSource, so GetMD5SigningSource must have run first. On a
				// repeated call imageSource is null, and the resulting exception goes through the
				// catch-all below.
				using (MemoryStream memoryStreamSource = new MemoryStream(imageSource))
				{
					// The caller's Graphics must draw onto jpgImageDestination. That bitmap is what
					// gets encoded, so it has to match OriginalSize.
					using (Bitmap jpgImage = (Bitmap)Image.FromStream(memoryStreamSource, true, true))
					{
						// A too-small image throws here, but the catch-all below turns that into a
						// cleared fileExists in warning mode.
						if (jpgImage.Width < Root.ApplicationSettings.JpgSettings.MinimumSize.Width ||
							jpgImage.Height < Root.ApplicationSettings.JpgSettings.MinimumSize.Height)
							throw new EncoderException
							(
								"Размер слайда меньше допустимого размера {0}: \"{1}\".",
								Root.ApplicationSettings.JpgSettings.MinimumSize,
								JpgFilePath
							);

						//Делаю обязательным
						Bitmap jpgImageOriginalSize = jpgImage.Size == Root.ApplicationSettings.JpgSettings.OriginalSize ? jpgImage : new Bitmap(jpgImage, Root.ApplicationSettings.JpgSettings.OriginalSize);
						// An image already at OriginalSize is drawn as it is. Any other size was
						// scaled into a new bitmap, which the finally block disposes, while
						// jpgImage itself is disposed by its using.
						try
						{
							g.DrawImage
								(
									jpgImageOriginalSize,
									new Rectangle(new Point(0, 0), Root.ApplicationSettings.JpgSettings.OriginalSize)
								);

							using (MemoryStream memoryStreamDestination = new MemoryStream())
							{
								jpgImageDestination.Save(memoryStreamDestination, JpgImageCodecInfo, JpgEncoderParameters);
								imageDestination = memoryStreamDestination.ToArray();
								// Byte 71 of the encoded stream is zeroed before the array is
								// stored, so the saved file and the destination MD5 both include
								// the changed byte.
								imageDestination[71] = 0;
							}
						}
						finally
						{
							if (!object.ReferenceEquals(jpgImageOriginalSize, jpgImage))
								jpgImageOriginalSize.Dispose();
						}
					}
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				// Rethrown separately so that an aborted worker thread is not turned into a
				// missing file by the catch-all below.
				throw;
			}
			catch
			{
				if (Root.JpgFileExistsStrong)
					throw;
				// In warning mode, any decode or encode failure only marks the file as missing;
				// imageDestination keeps whatever it held before.
				fileExists = false;
			}
			finally
			{
				// Runs on success and failure alike to release the source bytes, so a further load
				// needs GetMD5SigningSource again.
				imageSource = null;
			}
		}

		//*****************************************************************************
		// JpgItem.Statics
		//*****************************************************************************
		public static byte[] LoadEmpty(string FilePath)
		{
			// Builds a standalone JPEG from a file under the same size rules as LoadImage. It uses
			// its own 24-bit canvas at ResolutionDpi, high-quality drawing settings, and a JPEG
			// encoder whose Quality comes from Compression. Image.FromFile throws for a missing or
			// unreadable file, and nothing here catches that.
			byte[] imageDestination = new byte[0];

			ImageCodecInfo jpgImageCodecInfo = GetEncoderInfo("image/jpeg");
			System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;
			EncoderParameters jpgEncoderParameters = new EncoderParameters(1);
			EncoderParameter encoderParameter = new EncoderParameter(encoder, Root.ApplicationSettings.JpgSettings.Compression);
			jpgEncoderParameters.Param[0] = encoderParameter;

			using (Bitmap bitmap = (Bitmap)Image.FromFile(FilePath, true))
			{
				if (bitmap.Width < Root.ApplicationSettings.JpgSettings.MinimumSize.Width ||
					bitmap.Height < Root.ApplicationSettings.JpgSettings.MinimumSize.Height)
					throw new EncoderException
					(
						"Размер слайда меньше допустимого размера {0}: \"{1}\".",
						Root.ApplicationSettings.JpgSettings.MinimumSize,
						FilePath
					);

				//Делаю обязательным
				Bitmap bitmapOriginalSize = bitmap.Size == Root.ApplicationSettings.JpgSettings.OriginalSize ? bitmap : new Bitmap(bitmap, Root.ApplicationSettings.JpgSettings.OriginalSize);
				try
				{
					using (Bitmap bitmapDestination = new Bitmap(Root.ApplicationSettings.JpgSettings.OriginalSize.Width, Root.ApplicationSettings.JpgSettings.OriginalSize.Height, PixelFormat.Format24bppRgb))
					{
						bitmapDestination.SetResolution(Root.ApplicationSettings.JpgSettings.ResolutionDpi, Root.ApplicationSettings.JpgSettings.ResolutionDpi);

						using (Graphics g = Graphics.FromImage(bitmapDestination))
						{
							// SourceCopy writes the source pixels onto the canvas without blending
							// them.
							g.CompositingMode = CompositingMode.SourceCopy;
							g.CompositingQuality = CompositingQuality.HighQuality;
							g.InterpolationMode = InterpolationMode.HighQualityBicubic;
							g.PixelOffsetMode = PixelOffsetMode.HighQuality;
							g.SmoothingMode = SmoothingMode.HighQuality;

							g.DrawImage(bitmapOriginalSize, new Rectangle(new Point(0, 0), Root.ApplicationSettings.JpgSettings.OriginalSize));
						}
						// The optional software tag is set on the bitmap before Save encodes it.
						if (Root.ApplicationSettings.JpgSettings.SoftwareUsed)
							bitmapDestination.SetPropertyItem(Root.PropertyTagSoftwareUsed);
						using (MemoryStream memoryStreamDestination = new MemoryStream())
						{
							bitmapDestination.Save(memoryStreamDestination, jpgImageCodecInfo, jpgEncoderParameters);
							imageDestination = memoryStreamDestination.ToArray();
							imageDestination[71] = 0;
						}
					}
				}
				finally
				{
					if (!object.ReferenceEquals(bitmapOriginalSize, bitmap))
						bitmapOriginalSize.Dispose();
				}
			}

			return imageDestination;
		}
		private static ImageCodecInfo GetEncoderInfo(String mimeType)
		{
			// Returns the first installed encoder whose MIME type matches exactly; the error
			// message names image/jpeg whatever type was asked for.
			ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
			for (int j = 0; j < codecs.Length; ++j)
				if (codecs[j].MimeType == mimeType)
					return codecs[j];

			throw new EncoderException("Не найден кодек image/jpeg.");
		}

		//==================================

		public void LoadEmpty()
		{
			// Replaces this slide with the shared empty image. Every check flag is set, so
			// PreBuild2Ok is true, and the name becomes "empty.jpg". The destination bytes and
			// hash are taken ready-made from Root without any encoding.
			imageSource = null;
			md5HashSource = MD5Hash.Empty;

			fileExists = true;
			fileLength = Root.ImageEmpty.Length;
			fileLengthTest = true;
			fileSignatureTest = true;
			fileName = "empty.jpg";
			// imageDestination now refers to the Root array itself, not a copy.
			imageDestination = Root.ImageEmpty;
			md5HashDestination = Root.ImageEmptyMD5Signing;
		}

		/// <summary>
		/// Follows the same flow as LoadImage, but the output is a ThumbnailSize JPEG. The Bitmap
		/// constructor scales the source first, and the result is then redrawn with high-quality
		/// settings onto a 24-bit canvas at ResolutionDpi.
		/// </summary>
		public void LoadImageThumbnail(ImageCodecInfo JpgImageCodecInfo, EncoderParameters JpgEncoderParameters)
		{
			try
			{
				using (MemoryStream memoryStreamSource = new MemoryStream(imageSource))
				{
					using (Bitmap bitmapFrom = (Bitmap)Image.FromStream(memoryStreamSource, true, true))
					{
						if (bitmapFrom.Width < Root.ApplicationSettings.JpgSettings.MinimumSize.Width ||
							bitmapFrom.Height < Root.ApplicationSettings.JpgSettings.MinimumSize.Height)
							throw new EncoderException
							(
								"Размер слайда меньше допустимого размера {0}: \"{1}\".",
								Root.ApplicationSettings.JpgSettings.MinimumSize,
								JpgFilePath
							);

						using (Bitmap bitmapTemp = new Bitmap(bitmapFrom, Root.ApplicationSettings.JpgSettings.ThumbnailSize))
						{
							using (Bitmap bitmapTo = new Bitmap(Root.ApplicationSettings.JpgSettings.ThumbnailSize.Width, Root.ApplicationSettings.JpgSettings.ThumbnailSize.Height, PixelFormat.Format24bppRgb))
							{
								bitmapTo.SetResolution(Root.ApplicationSettings.JpgSettings.ResolutionDpi, Root.ApplicationSettings.JpgSettings.ResolutionDpi);

								using (Graphics g = Graphics.FromImage(bitmapTo))
								{
									g.CompositingMode = CompositingMode.SourceCopy;
									g.CompositingQuality = CompositingQuality.HighQuality;
									g.InterpolationMode = InterpolationMode.HighQualityBicubic;
									g.PixelOffsetMode = PixelOffsetMode.HighQuality;
									g.SmoothingMode = SmoothingMode.HighQuality;

									g.DrawImage(bitmapTemp, new Rectangle(new Point(0, 0), Root.ApplicationSettings.JpgSettings.ThumbnailSize));
								}
								if (Root.ApplicationSettings.JpgSettings.SoftwareUsed)
									bitmapTo.SetPropertyItem(Root.PropertyTagSoftwareUsed);
								using (MemoryStream memoryStreamDestination = new MemoryStream())
								{
									bitmapTo.Save(memoryStreamDestination, JpgImageCodecInfo, JpgEncoderParameters);
									imageDestination = memoryStreamDestination.ToArray();
									// As in LoadImage, byte 71 is zeroed before the bytes are
									// stored.
									imageDestination[71] = 0;
								}
							}
						}
					}
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch
			{
				if (Root.JpgFileExistsStrong)
					throw;
				// As in LoadImage, warning mode only marks the file as missing, and imageSource is
				// released in finally either way.
				fileExists = false;
			}
			finally
			{
				imageSource = null;
			}
		}

		//***********************************************
		public void SaveImage()
		{
			// Writes whatever imageDestination holds, which is an empty array if no load
			// succeeded; the file name comes from JpgFileIndex.
			File.WriteAllBytes(JpgFilePathNew, imageDestination);
		}

		public void SaveImageThumbnail()
		{
			// The thumbnail is named by lecture type and four-digit lecture number, so number 7
			// ends in "0007.jpg". Repeated calls for the same lecture write to the same file.
			string fileName = string.Format("{0}{1:0000}.jpg", lectionItem.LectionType, lectionItem.LectionNumber);
			File.WriteAllBytes(Path.Combine(lectionItem.LectionDirectoryPathDestination, fileName), imageDestination);
		}

		public void SaveImageOcr
		(
			string JpgFilePathOcr,
			ImageCodecInfo JpgImageCodecInfo, 
			EncoderParameters JpgEncoderParameters
			)
		{
			// Reads the source from disk again rather than from imageSource, so it still works
			// after the load methods have released those bytes.
			using (Bitmap bitmapFrom = (Bitmap)Image.FromFile(JpgFilePath, true))
			{
				// The crop takes a quarter of the source's height from the top and an eighth of its
				// width from each side, and then stretches the rest to the full size. Example: at
				// 800x600 it takes x=100, y=150, w=600, h=450.
				float topMargin = bitmapFrom.Height / 4f;
				float sideMargin = bitmapFrom.Width / 8f;

				RectangleF rectangleFrom = new RectangleF
				(
					sideMargin,
					topMargin,
					bitmapFrom.Width - sideMargin * 2,
					bitmapFrom.Height - topMargin
				);

				RectangleF rectangleTo = new RectangleF
				(
					0,
					0,
					Root.ApplicationSettings.JpgSettings.OriginalSize.Width,
					Root.ApplicationSettings.JpgSettings.OriginalSize.Height
				);

				// The crop is stretched to OriginalSize with the Graphics defaults, since no
				// quality settings are applied here, and saved directly to the given path.
				using (Bitmap bitmapTo = new Bitmap(Root.ApplicationSettings.JpgSettings.OriginalSize.Width, Root.ApplicationSettings.JpgSettings.OriginalSize.Height, PixelFormat.Format24bppRgb))
				{
					using (Graphics g = Graphics.FromImage(bitmapTo))
						g.DrawImage(bitmapFrom, rectangleTo, rectangleFrom, GraphicsUnit.Pixel);

					bitmapTo.Save(JpgFilePathOcr, JpgImageCodecInfo, JpgEncoderParameters);
				}
			}
		}

		public string GetOcr(string JpgFilePathOcr)
		{
			// Uses the MODI COM library to create a document from the prepared file, run Russian
			// OCR on its first image and return the recognized text. Any failure, including a
			// document with no images, yields an empty string instead of an exception.
			IImage image = null;
			IDocument document = null;
			try
			{
				document = new DocumentClass();
				document.Create(JpgFilePathOcr);

				IImages images = document.Images;

				image = (IImage)images[0];
				image.OCR(MiLANGUAGES.miLANG_RUSSIAN, false, false);

				return image.Layout.Text;
			}
			catch
			{
				return string.Empty;
			}
			finally
			{
				try { image = null; }
				catch { }
				// The document is closed without saving, and each cleanup step swallows its own
				// exception so that one failure doesn't skip the others.
				try { if (document != null) document.Close(false); }
				catch { }
				try { document = null; }
				catch { }
			}
		}

		//***********************************************
		public void GetMD5SigningSource()
		{
			//Source
			imageSource = File.ReadAllBytes(JpgFilePath);

			// The hash covers exactly the bytes just read into imageSource, which are the same
			// bytes the load methods decode.
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			md5HashSource = new MD5Hash(md5.ComputeHash(imageSource));
		}

		public void GetMD5SigningDestination()
		{
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			// Hashes imageDestination, so this call must follow a load or LoadEmpty to cover the
			// final bytes, including the zeroed byte 71; called earlier, it hashes an empty array.
			md5HashDestination = new MD5Hash(md5.ComputeHash(imageDestination));
		}

	}
}
