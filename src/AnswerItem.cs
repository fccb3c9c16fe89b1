/*
 * Parses one answer record starting at the stream's current position, in fixed order: a 3-byte
 * decimal text length, a 1-byte correctness flag, then that many bytes of answer text. Each field
 * is decoded with the EncodingTry encoding. Because fields are read back to back, the stream must
 * sit exactly at the start of a record. A short read, which for a MemoryStream means the data ran
 * out, raises EncoderException naming the file.
 */
using System.IO;

namespace LectionEncoder2
{
	public struct AnswerItem
	{
		private string answer;
		public string Answer
		{
			get
			{
				return answer;
			}
		}

		private bool isTrue;
		public bool IsTrue
		{
			get
			{
				return isTrue;
			}
		}

		public AnswerItem (MemoryStream memoryStream, string UspfFileName)
		{
			#region Объявляем локальные переменные
			int unitLength;
			int answerLength;

			byte[] lengthBytes;
			int lengthBytesRead;

			byte[] answerIsTrueBytes;
			int answerIsTrueBytesRead;

			byte[] answerBytes;
			int answerBytesRead;
			#endregion

			#region Размер примечаий: размер данных 3 байта
			unitLength = 3;

			lengthBytes = new byte [unitLength];
			lengthBytesRead = memoryStream.Read (lengthBytes, 0, lengthBytes.Length);

			if (lengthBytesRead != lengthBytes.Length)
			{
				throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", UspfFileName);
			}

			// Example: bytes decoding to "042" give answerLength 42; " 42" also parses, because
			// int.Parse accepts leading and trailing spaces by default.
			answerLength = int.Parse (Root.ApplicationSettings.UssfSettings.EncodingTry.GetString (lengthBytes));
			#endregion

			#region Является ли ответ правильным: размер данных 1 байт
			unitLength = 1;
			
			answerIsTrueBytes = new byte [unitLength];
			answerIsTrueBytesRead = memoryStream.Read (answerIsTrueBytes, 0, answerIsTrueBytes.Length);

			if (answerIsTrueBytesRead != answerIsTrueBytes.Length)
			{
				throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", UspfFileName);
			}
			
			int answerIsTrueInt = int.Parse (Root.ApplicationSettings.UssfSettings.EncodingTry.GetString (answerIsTrueBytes));

			// Any other digit, such as "0", gives false; a non-digit byte makes int.Parse throw
			// FormatException rather than EncoderException.
			isTrue = answerIsTrueInt == 1;
			#endregion

			#region Текст примечаий
			answerBytes = new byte [answerLength];
			answerBytesRead = memoryStream.Read (answerBytes, 0, answerBytes.Length);

			if (answerBytesRead != answerBytes.Length)
			{
				throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", UspfFileName);
			}
			
			answer = Root.ApplicationSettings.UssfSettings.EncodingTry.GetString (answerBytes);
			#endregion
		}
	}
}
