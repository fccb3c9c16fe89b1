/*
 * Wraps a 16-byte hash value and gives it hex text, byte-wise equality and a hash code. Every
 * member reads 16 bytes, and the Guid used for the hash code accepts exactly 16.
 */
using System;

namespace LectionEncoder2
{
	public struct MD5Hash
	{
		private byte[] value;

		public static MD5Hash Empty { get { return new MD5Hash( new byte[ 16 ] ); } }
		public byte[] Value { get { return value; } }

		public MD5Hash( byte[] Value )
		{
			value = Value;
		}
		
		public override string ToString()
		{
			string newValue = String.Empty;
			// Each byte becomes two lowercase hex digits, so 16 bytes give 32 characters; bytes
			// 0x0A, 0xFF start the text as "0aff".
			for ( int i = 0; i < 128 / 8; i++ )
				newValue += value[ i ].ToString( "x2" );
			return newValue;
		}
		
		public override bool Equals(object obj)
		{
			MD5Hash hash = ( MD5Hash ) obj;
			for ( int i = 0; i < 128 / 8; i++ )
			{
				if ( value[ i ] != hash.value[ i ] )
					return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			return new Guid( value ).GetHashCode();
		}
	}
}
