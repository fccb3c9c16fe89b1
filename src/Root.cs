/*
 * Program entry point, and the holder of state shared by the rest of the program: the loaded
 * settings, the empty image bytes and their MD5 hash, the OCR temp directory, a property item
 * taken from an embedded picture, and the 7-Zip process. Main fills these in order before the main
 * form runs, and the fields keep their initial values until then. An EncoderException from that
 * setup is shown as its message alone; any other exception shows its full text.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Security.Cryptography;

namespace LectionEncoder2
{
	static class Root
	{
		public static ApplicationSettings ApplicationSettings = null;

		private static byte[] imageEmpty = new byte[ 0 ];
		public static byte[] ImageEmpty { get { return imageEmpty; } }

		private static MD5Hash imageEmptyMD5Signing = MD5Hash.Empty;
		public static MD5Hash  ImageEmptyMD5Signing { get { return imageEmptyMD5Signing; } }

		public static string   DirectoryOcr = "TempOcr";

		/// <summary>
		/// Both properties read ApplicationSettings, so they give a result only after Main has
		/// loaded it.
		/// </summary>
		public static bool JpgFileTimeStrong { get { return ApplicationSettings.JpgSettings.TimeErrorMax == 0; } }
		public static bool JpgFileExistsStrong { get { return ApplicationSettings.JpgSettings.NotExistsMax == 0; } }

		public static PropertyItem PropertyTagSoftwareUsed = null;
		public static Process      _7zProcess              = new Process();

		[STAThread]
		private static void Main()
		{
			try
			{
				// The relative file name resolves against the current working directory, not the
				// executable's directory used below.
				ApplicationSettings = new ApplicationSettings( "LectionEncoder2.xml" );
				if ( ApplicationSettings.Archiver7zSettings.DirectoryFlag == false )
					throw new EncoderException( "Не найден архиватор 7-Zip." + "\r\n" + @"http://sourceforge.net/projects/sevenzip/" );

				string directoryApplication = Path.GetDirectoryName( Application.ExecutablePath );
				DirectoryOcr = Path.Combine( directoryApplication, "TempOcr" );
				DirectoryInfo di = new DirectoryInfo( DirectoryOcr );
				if ( di.Exists )
				{
					// Clears files left from an earlier run. The pattern takes ocr- followed by
					// exactly 32 characters, the same length as MD5Hash.ToString output.
					foreach ( FileInfo fi in di.GetFiles( "ocr-????????????????????????????????.jpg" ) )
						fi.Delete();
				}
				else di.Create();

				using ( Image imageTemp = LoadImage( "PropertyItem.jpg" ) )
					PropertyTagSoftwareUsed = imageTemp.GetPropertyItem( 0x131 );

				string imageEmptyPath = Path.Combine( directoryApplication, "empty.bmp" );
				imageEmpty = JpgItem.LoadEmpty( imageEmptyPath );

				MD5CryptoServiceProvider md5Hash = new MD5CryptoServiceProvider();
				// The hash is computed once here, after ImageEmpty has been loaded. Until this
				// line runs, ImageEmptyMD5Signing returns MD5Hash.Empty.
				imageEmptyMD5Signing = new MD5Hash( md5Hash.ComputeHash( ImageEmpty ) );

				string _7zPath = Path.Combine( ApplicationSettings.Archiver7zSettings.DirectoryPath, "7zG.exe" );
				if ( File.Exists( _7zPath ) == false )
					throw new EncoderException( "Файл не найден:" + "\r\n" + "\"{0}\"." + "\r\n" + "Проверьте наличие архиватора 7-Zip." + "\r\n" + @"http://sourceforge.net/projects/sevenzip/", _7zPath );

				_7zProcess.StartInfo = new ProcessStartInfo( _7zPath );

				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault( false );
				Application.Run( new FormMain() );
			}
			catch ( EncoderException ex )
			{
				MessageBox.Show( ex.Message, "LectionEncoder™ 2", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1 );
			}
			catch ( Exception ex )
			{
				MessageBox.Show( @"Oops! Ошибка..." + "\r\n" + ex.ToString(), "LectionEncoder™ 2", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1 );
			}
		}

		public static Icon LoadIcon( string IconName )
		{
			Icon icon = null;
			using ( Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream( "LectionEncoder2." + IconName ) )
			{
				icon = new Icon( stream );
				stream.Close();
			}
			return icon;
		}

		public static Image LoadImage( string ImageName )
		{
			// The stream is left open, because GDI+ reads from it for as long as the image lives.
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream( "LectionEncoder2." + ImageName );
			return Image.FromStream( stream, true, true );
		}
	}
}
