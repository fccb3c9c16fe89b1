using System;
using System.Xml;
using System.Collections;
using System.Globalization;

namespace LectionEncoder2
{
	public struct WmaSettings
	{
		private int lengthMin;
		public int LengthMin { get { return lengthMin; } }

		private bool signatureTest;
		public bool SignatureTest { get { return signatureTest; } }

		private byte[] signature;
		public byte[] Signature { get { return signature; } }

		private TimeSpan durationMin;
		public TimeSpan DurationMin { get { return durationMin; } }

		private TimeSpan durationMax;
		public TimeSpan DurationMax { get { return durationMax; } }

		private bool durationMaxTrim;
		public bool DurationMaxTrim { get { return durationMaxTrim; } }

		private string copyright;
		public string Copyright { get { return copyright; } }

		private int profileIndex;
		public int ProfileIndex
		{
			get { return profileIndex; }
			set { profileIndex = value; }
		}

		private XmlNode[] profiles;
		public XmlNode[] Profiles { get { return profiles; } }

		public WmaSettings( XmlNode NodeWma )
		{
			lengthMin		= 4194304; //4 * 1024 * 1024;
			signatureTest	= true;
			signature		= new byte[] { 0x30, 0x26, 0xB2, 0x75 };
			// The defaults run from 1 h 15 min to 1 h 35 min; a setting such as 01:20:00 parses
			// with TimeSpan.Parse as 1 h 20 min.
			durationMin		= new TimeSpan( 1, 15, 0 );
			durationMax		= new TimeSpan( 1, 35, 0 );
			durationMaxTrim = false;
			copyright		= "galvorix.ru®";
			profileIndex	= 1;
			profiles        = new XmlNode[ 0 ];

			ArrayList list = new ArrayList();
			foreach ( XmlNode node in NodeWma.ChildNodes )
			{
				try
				{
					switch ( node.Name )
					{
						case "setting":
							switch ( node.Attributes[ "name" ].Value )
							{
								case "LengthMin": lengthMin = Int32.Parse( node.Attributes[ "value" ].Value ); break;
								case "SignatureTest": signatureTest = Boolean.Parse( node.Attributes[ "value" ].Value ); break;
								case "Signature":
									string[] signatureString = node.Attributes[ "value" ].Value.Split( new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries );
									byte[] signatureBytes = new byte[ signatureString.Length ];
									for ( int i = 0; i < signatureString.Length; i++ )
										signatureBytes[ i ] = Byte.Parse( signatureString[ i ], NumberStyles.HexNumber );
									signature = signatureBytes;
									break;
								case "DurationMin": durationMin = TimeSpan.Parse( node.Attributes[ "value" ].Value ); break;
								case "DurationMax": durationMax = TimeSpan.Parse( node.Attributes[ "value" ].Value ); break;
								case "DurationMaxTrim": durationMaxTrim = Boolean.Parse( node.Attributes[ "value" ].Value ); break;
								case "Copyright": copyright = node.Attributes[ "value" ].Value; break;
								case "ProfileIndex": profileIndex = Int32.Parse( node.Attributes[ "value" ].Value ); break;
							}
							break;

						case "profile": list.Add( node ); break;
					}
				}
				catch { }
			}

			// This check sits outside the per-node try, so the EncoderException leaves the
			// constructor and reaches Main's handler by way of ApplicationSettings.
			if ( list.Count < 1 )
				throw new EncoderException( "Нет аудио профиля." );

			profiles = ( XmlNode[] ) list.ToArray( typeof( XmlNode ) );
		}
	}
}
