/*
 * Holds the limits and output parameters for slide images: counts and time limits, a minimum file
 * length, an optional leading-byte signature check, a minimum count, three image sizes, a
 * resolution, a flag and a compression value. The constructor sets every default first, then
 * overrides fields from the <setting> children of the given element. Each child is parsed in its
 * own try block, so a bad value keeps the earlier one. Sizes are written as "width, height" and
 * the signature as hex bytes separated by a comma and a space.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Globalization;

namespace LectionEncoder2
{
	public struct JpgSettings
	{
		private int showSlides;
		public int ShowSlides { get { return showSlides; } }

		private int timeErrorMax;
		public int TimeErrorMax { get { return timeErrorMax; } }

		private int notExistsMax;
		public int NotExistsMax { get { return notExistsMax; } }

		private int lengthMin;
		public int LengthMin { get { return lengthMin; } }

		private bool signatureTest;
		public bool SignatureTest { get { return signatureTest; } }

		private byte[] signature;
		public byte[] Signature { get { return signature; } }

		private int countMin;
		public int CountMin { get { return countMin; } }

		private Size originalSize;
		public Size OriginalSize { get { return originalSize; } }

		private Size thumbnailSize;
		public Size ThumbnailSize { get { return thumbnailSize; } }

		private Size minimumSize;
		public Size MinimumSize { get { return minimumSize; } }

		private float resolutionDpi;
		public float ResolutionDpi { get { return resolutionDpi; } }

		private bool softwareUsed;
		public bool SoftwareUsed { get { return softwareUsed; } }

		private long compression;
		public long Compression { get { return compression; } }

		public JpgSettings( XmlNode NodeJpg )
		{
			// Every field must be assigned before the loop, because GetSize is an instance method
			// and C# lets a struct constructor call one only after the struct is fully assigned.
			showSlides = 1;
			timeErrorMax = 3;
			notExistsMax = 3;
			lengthMin = 4096;
			signatureTest = false;
			signature = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 };
			countMin = 70;
			originalSize = new Size( 768, 576 );
			thumbnailSize = new Size( 384, 288 );
			minimumSize = new Size( 96, 72 );
			resolutionDpi = 96F;
			softwareUsed = true;
			compression = 85L;

			foreach ( XmlNode node in NodeJpg.ChildNodes )
			{
				try
				{
					if ( node.Name != "setting" )
						continue;

					switch ( node.Attributes[ "name" ].Value )
					{
						case "ShowSlides": showSlides				= Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "TimeErrorMax": timeErrorMax			= Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "NotExistsMax": notExistsMax			= Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "LengthMin": lengthMin					= Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "SignatureTest": signatureTest			= Boolean.Parse( node.Attributes[ "value" ].Value ); break;

						case "Signature":
							// The separator is exactly a comma plus a space. "0A, 1B, 2C" gives
							// the three bytes 0x0A, 0x1B, 0x2C, while "0A,1B" stays one token,
							// fails Byte.Parse and leaves the earlier signature in place.
							string[] signatureString = node.Attributes[ "value" ].Value.Split( new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries );
							byte[] signatureBytes = new byte[ signatureString.Length ];
							for ( int i = 0; i < signatureString.Length; i++ )
								signatureBytes[ i ] = Byte.Parse( signatureString[ i ], NumberStyles.HexNumber );
							signature = signatureBytes; break;

						case "CountMin": countMin					= Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "OriginalSize": originalSize			= GetSize( node.Attributes[ "value" ].Value ); break;

						case "ThumbnailSize": thumbnailSize			= GetSize( node.Attributes[ "value" ].Value ); break;

						case "MinimumSize": minimumSize				= GetSize( node.Attributes[ "value" ].Value ); break;

						// The comma is changed to a dot before parsing with the invariant culture,
						// so "96.5" and "96,5" both parse whatever the current culture.
						case "ResolutionDpi": resolutionDpi			= Single.Parse( node.Attributes[ "value" ].Value.Replace( ",", "." ), CultureInfo.InvariantCulture ); break;

						case "SoftwareUsed": softwareUsed			= Boolean.Parse( node.Attributes[ "value" ].Value ); break;

						case "Compression": compression			= Int64.Parse( node.Attributes[ "value" ].Value ); break;
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Parses "768, 576" into Size(768, 576) and ignores any entries after the second. Fewer
		/// than two entries throw IndexOutOfRangeException, which the constructor's catch turns
		/// into keeping the current size.
		/// </summary>
		private Size GetSize( string value )
		{
			string[] array = value.Split( new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries );
			int width = Int32.Parse( array[ 0 ] );
			int height = Int32.Parse( array[ 1 ] );
			return new Size( width, height );
		}
	}
}
