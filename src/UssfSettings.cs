/*
 * Holds a minimum length, two text encodings and two flags, defaulting to 512, code page 1251,
 * UTF-16 little-endian, true and false. Encodings are set by code page number; for example, 65001
 * gives UTF-8. An unknown page or a non-numeric value throws, and the default stays.
 */
using System;
using System.Text;
using System.Xml;

namespace LectionEncoder2
{
	public struct UssfSettings
	{
		private int lengthMin;
		public int LengthMin { get { return lengthMin; } }

		private Encoding encodingTry;
		public Encoding EncodingTry	{ get { return encodingTry; } }
		
		private Encoding encodingCatch;
		public Encoding EncodingCatch { get { return encodingCatch; } }
		
		private bool generateNew;
		/// <summary>
		/// GenerateNew and GenerateExists are the only values with setters. ApplicationSettings
		/// forwards them so that the copy it stores is the one that changes.
		/// </summary>
		public bool GenerateNew
		{
			get { return generateNew; }
			set { generateNew = value; }
		}
		
		private bool generateExists;
		public bool GenerateExists
		{ 
			get { return generateExists; } 
			set { generateExists = value; }
		}
		
		public UssfSettings( XmlNode NodeUssf )
		{
			lengthMin			= 512;
			encodingTry			= Encoding.GetEncoding( 1251 );
			encodingCatch		= Encoding.Unicode;
			generateNew			= true;
			generateExists		= false;

			foreach ( XmlNode node in NodeUssf.ChildNodes )
			{
				try
				{
					if ( node.Name != "setting" )
						continue;

					switch ( node.Attributes[ "name" ].Value )
					{
						case "LengthMin": lengthMin = Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "EncodingTry": encodingTry = Encoding.GetEncoding( Int32.Parse( node.Attributes[ "value" ].Value ) ); break;

						case "EncodingCatch": encodingCatch = Encoding.GetEncoding( Int32.Parse( node.Attributes[ "value" ].Value ) ); break;

						case "GenerateNew": generateNew = Boolean.Parse( node.Attributes[ "value" ].Value ); break;

						case "GenerateExists": generateExists = Boolean.Parse( node.Attributes[ "value" ].Value ); break;
					}
				}
				catch { }
			}
		}
	}
}
