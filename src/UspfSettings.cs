/*
 * Holds a minimum length, the QuestionMin/QuestionMax and AnswerMin/AnswerMax bounds, and a flag,
 * with defaults 512, 10 to 180, 1 to 12 and false. Each <setting> child of the given element may
 * override one value. It is parsed in its own try block, so a malformed value, a missing attribute
 * or an unknown name leaves the current value in place. A repeated name ends with its last valid
 * value.
 */
using System;
using System.Xml;

namespace LectionEncoder2
{
	public struct UspfSettings
	{
		private int lengthMin;
		public int LengthMin { get { return lengthMin; } }
		
		private int questionMin;
		public int QuestionMin { get { return questionMin; } }
		
		private int questionMax;
		public int QuestionMax { get { return questionMax; } }
		
		private int answerMin;
		public int AnswerMin { get { return answerMin; } }
		
		private int answerMax;
		public int AnswerMax { get { return answerMax; } }
		
		private bool answerOneStrong;
		public bool AnswerOneStrong { get { return answerOneStrong; } }

		public UspfSettings( XmlNode NodeUspf )
		{
			lengthMin			= 512;
			questionMin			= 10;
			questionMax			= 180;
			answerMin			= 1;
			answerMax			= 12;
			answerOneStrong		= false;

			foreach ( XmlNode node in NodeUspf.ChildNodes )
			{
				try
				{
					if ( node.Name != "setting" )
						continue;

					switch ( node.Attributes[ "name" ].Value )
					{
						case "LengthMin": lengthMin = Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "QuestionMin": questionMin	= Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "QuestionMax": questionMax		= Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "AnswerMin": answerMin			= Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "AnswerMax": answerMax		= Int32.Parse( node.Attributes[ "value" ].Value ); break;

						case "AnswerOneStrong": answerOneStrong	= Boolean.Parse( node.Attributes[ "value" ].Value ); break;
					}
				}
				catch { }
			}
		}
	}
}
