/*
 * Parses one question record and the answer records that follow it on the same stream. Fields come
 * in order: a 3-byte text length, a 3-byte answer count stored as ten times its value, the
 * question text, then that many AnswerItem records. After construction, the stream sits just past
 * the last answer. The count must be divisible by ten and fall within AnswerMin to AnswerMax
 * inclusive. When AnswerOneStrong is set, exactly one answer must be marked true.
 */
using System.IO;

namespace LectionEncoder2
{
	public struct QuestionItem
	{
		private string question;
		public string Question
		{
			get
			{
				return question;
			}
		}

		private AnswerItem[] answers;
		public AnswerItem[] Answers
		{
			get
			{
				return answers;
			}
		}

		public QuestionItem (MemoryStream memoryStream, string UspfFileName)
		{
			#region Объявляем локальные переменные
			int unitLength;

			byte[] lengthBytes;
			int lengthBytesRead;

			int answerCountNumber;
			byte[] answerCountBytes;
			int answerCountBytesRead;
			string answerCountString;
			int answerCount;

			byte[] textBytes;
			int textBytesRead;

			int trueCount;
			#endregion

			#region Размер вопроса: размер данных 3 байта
			unitLength = 3;

			lengthBytes = new byte [unitLength];
			lengthBytesRead = memoryStream.Read (lengthBytes, 0, lengthBytes.Length);

			if (lengthBytesRead != lengthBytes.Length)
			{
				throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", UspfFileName);
			}

			// unitLength is reused here to hold the text length read from the header.
			unitLength = int.Parse (Root.ApplicationSettings.UssfSettings.EncodingTry.GetString (lengthBytes));
			#endregion

			#region Число вариантов ответов: размер данных 3 байта
			answerCountNumber = 3;
			answerCountBytes = new byte [answerCountNumber];
			answerCountBytesRead = memoryStream.Read (answerCountBytes, 0, answerCountBytes.Length);

			if (answerCountBytesRead != answerCountBytes.Length)
			{
				throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", UspfFileName);
			}

			answerCountString = Root.ApplicationSettings.UssfSettings.EncodingTry.GetString (answerCountBytes);
			answerCount = int.Parse (answerCountString);
			
			// Example: "040" parses to 40, passes this check and becomes 4 answers; "045" is
			// rejected.
			if (answerCount % 10 != 0)
			{
				throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", UspfFileName);
			}

			answerCount /= 10;

			if (answerCount < Root.ApplicationSettings.UspfSettings.AnswerMin || answerCount > Root.ApplicationSettings.UspfSettings.AnswerMax)
			{
				throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", UspfFileName);
			}
			#endregion

			#region Текст вопроса
			// The text length was read first, but the text bytes follow the count field in the
			// stream, so they are read only here.
			textBytes = new byte [unitLength];
			textBytesRead = memoryStream.Read (textBytes, 0, textBytes.Length);

			if (textBytesRead != textBytes.Length)
			{
				throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", UspfFileName);
			}
			
			question = Root.ApplicationSettings.UssfSettings.EncodingTry.GetString (textBytes);
			answers = new AnswerItem [answerCount];
			
			trueCount = 0;

			for (int index = 0; index < answers.Length; index++)
			{
				answers [index] = new AnswerItem (memoryStream, UspfFileName);

				if (answers [index].IsTrue)
				{
					trueCount++;
				}
			}

			// With AnswerOneStrong off, a question may have zero or several true answers.
			if (Root.ApplicationSettings.UspfSettings.AnswerOneStrong && trueCount != 1)
			{
				throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", UspfFileName);
			}
			#endregion
		}
	}
}
