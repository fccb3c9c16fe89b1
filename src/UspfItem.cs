/*
 * Finds, decodes and converts one lection's test file into an XML question document. The
 * constructor collects .uspf files whose digits equal the lection number and sorts them newest
 * first. PreBuild2 parses files[0] into QuestionItem records; on failure it drops that file, so a
 * repeated call tries the next one. GetMD5Signing needs a successful PreBuild2 because it reads
 * questions, builds and hashes the XML, and caches the bytes. SaveQuestions writes those cached
 * bytes, so it needs GetMD5Signing first.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Xml;

namespace LectionEncoder2
{
	/// <summary>
	/// Compares y against x, reversing the natural order so the newest file sorts first; both
	/// arguments must be FileInfo, or the cast throws.
	/// </summary>
	public class FileLastWriteTimeComparer : IComparer
	{
		public int Compare (object x, object y)
		{
			FileInfo xInfo = (FileInfo) x;
			FileInfo yInfo = (FileInfo) y;
			
			return yInfo.LastWriteTime.CompareTo (xInfo.LastWriteTime);
		}
	}

	public class UspfItem
	{
		private LectionItem lectionItem;
		public LectionItem LectionItem
		{
			get
			{
				return lectionItem;
			}
		}

		private long fileLength;
		public long FileLength
		{
			get
			{
				return fileLength;
			}
		}

		private bool preBuild2Ok;
		public bool PreBuild2Ok
		{
			get
			{
				return preBuild2Ok;
			}
		}

		#region MD5Hash MD5HashSource
		private MD5Hash md5HashSource;
		public MD5Hash MD5HashSource
		{
			get
			{
				return md5HashSource;
			}
		}
		#endregion

		#region MD5Hash MD5HashDestination
		private MD5Hash md5HashDestination;
		public MD5Hash MD5HashDestination
		{
			get
			{
				return md5HashDestination;
			}
		}
		#endregion

		#region string UspfFileNameNew
		public string UspfFileNameNew
		{
			get
			{
				// Example: lection type "ABC" and number 7 give "ABC0007.xml"; numbers above 9999
				// print all their digits.
				return string.Format ("{0}{1:0000}.xml", lectionItem.LectionType, lectionItem.LectionNumber);
			}
		}
		#endregion

		#region string UspfFilePathNew
		public string UspfFilePathNew
		{
			get
			{
				return Path.Combine (lectionItem.LectionDirectoryPathDestination, this.UspfFileNameNew);
			}
		}
		#endregion

		private QuestionItem[] questions;
		public QuestionItem[] Questions
		{
			get
			{
				return questions;
			}
		}

		/// <summary>
		/// Candidates sorted newest first. PreBuild2 reads index 0 and removes it on failure, so
		/// FileExists turns false once every candidate has failed.
		/// </summary>
		private ArrayList files = new ArrayList ();

		public bool FileExists
		{
			get
			{
				return files.Count > 0;
			}
		}

		public UspfItem (LectionItem LectionItem)
		{
			this.fileLength = 0;
			this.md5HashSource = new MD5Hash (new byte [16]);
			this.md5HashDestination = new MD5Hash (new byte [16]);

			this.lectionItem = LectionItem;
			
			string fileNameWithoutExtension;
			string fileNameNumberString;
			int fileNameNumberInt;

			// The pattern only requires the name to end in the number, so for lection 7 "*7.uspf"
			// also matches "a17.uspf"; the digit check below rejects such files.
			string[] paths = Directory.GetFiles (lectionItem.LectionTestDirectorySource, string.Format ("*{0}.uspf", lectionItem.LectionNumber));

			foreach (string path in paths)
			{
				try
				{
					fileNameWithoutExtension = Path.GetFileNameWithoutExtension (path);
					fileNameNumberString = string.Empty;

					// All digits in the name are joined wherever they appear. For lection 7, "b07"
					// gives "07", which parses to 7 and is accepted, while "t2x07" gives 207 and
					// is skipped. If int.Parse fails, for example on very long digit runs, the
					// empty catch skips that file.
					foreach (char charOfFile in fileNameWithoutExtension)
					{
						if (char.IsNumber (charOfFile))
						{
							fileNameNumberString += charOfFile.ToString ();
						}
					}

					if (fileNameNumberString.Length == 0)
					{
						continue;
					}

					fileNameNumberInt = int.Parse (fileNameNumberString);

					if (fileNameNumberInt == lectionItem.LectionNumber)
					{
						files.Add (new FileInfo (path));
					}
				}
				catch
				{
				}
			}

			if (files.Count == 0)
			{
				return;
			}
			
			files.Sort (new FileLastWriteTimeComparer ());
		}

		/// <summary>
		/// Call only while FileExists is true. A failure other than a thread abort is reported as a
		/// warning and removes the file, so callers can retry until PreBuild2Ok or no files remain.
		/// </summary>
		public void PreBuild2 ()
		{
			try
			{
				FileInfo fileInfo = (FileInfo) files [0];

				#region Длина файла
				if (fileInfo.Length < Root.ApplicationSettings.UspfSettings.LengthMin)
				{
					throw new EncoderException ("Размер uspf-файла меньше {0} байт: \"{1}\".", Root.ApplicationSettings.UspfSettings.LengthMin, fileInfo.Name);
				}
				#endregion

				#region Массив байтов
				byte[] bytes = File.ReadAllBytes (fileInfo.FullName);
				#endregion

				#region Недопустимы байты 0x00
				if (Array.IndexOf (bytes, (byte) 0) > -1)
				{
					throw new EncoderException ("uspf-файл содержит недопустимые байты 0x00: \"{0}\".", fileInfo.Name);
				}
				#endregion

				#region Декодирование
				// Each byte is raised by 2 with byte wraparound: 0x41 becomes 0x43, 0xFF becomes
				// 0x01, and 0xFE becomes 0x00, which the next check then rejects.
				for (int index = 0; index < bytes.Length; index++)
				{
					bytes [index] += 2;
				}
				#endregion

				#region Недопустимы байты 0x00
				if (Array.IndexOf (bytes, (byte) 0) > -1)
				{
					throw new EncoderException ("uspf-файл содержит недопустимые байты 0x00: \"{0}\".", fileInfo.Name);
				}
				#endregion

				#region MemoryStream для чтения
				MemoryStream memoryStream = new MemoryStream (bytes, false);
				#endregion

				#region try
				try
				{
					#region MD5 source
					MD5CryptoServiceProvider md5Service = new MD5CryptoServiceProvider ();
					// ComputeHash reads from position 0 to the end, so the hash covers all decoded
					// bytes, and Position must be set again before parsing.
					this.md5HashSource = new MD5Hash (md5Service.ComputeHash (memoryStream));
					#endregion

					#region Пропускаем несовместимые поля
					// The first seven bytes are skipped and never validated.
					memoryStream.Position = 0x07;
					#endregion

					#region Объявляем локальные переменные
					int unitLength;

					byte[] questionCountBytes;
					int questionCountBytesRead;
					string questionCountString;
					int questionCount;
					#endregion

					#region Число вопросов: длина данных 5 байт
					unitLength = 5;
					questionCountBytes = new byte [unitLength];
					questionCountBytesRead = memoryStream.Read (questionCountBytes, 0, questionCountBytes.Length);

					if (questionCountBytesRead != questionCountBytes.Length)
					{
						throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", fileInfo.Name);
					}

					// If the field decodes to "   12", trimming gives 12; an all-blank field is
					// rejected before int.Parse can throw.
					questionCountString = Root.ApplicationSettings.UssfSettings.EncodingTry.GetString (questionCountBytes);
					questionCountString = questionCountString.Trim ();

					if (questionCountString == string.Empty)
					{
						throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", fileInfo.Name);
					}

					questionCount = int.Parse (questionCountString);

					if (questionCount < Root.ApplicationSettings.UspfSettings.QuestionMin || questionCount > Root.ApplicationSettings.UspfSettings.QuestionMax)
					{
						throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", fileInfo.Name);
					}
					#endregion

					#region Объект с вопросами
					questions = new QuestionItem [questionCount];

					for (int index = 0; index < questions.Length; index++)
					{
						questions [index] = new QuestionItem (memoryStream, fileInfo.Name);
					}
					#endregion

					#region Есть остаток в массиве байт
					// Bytes left after the last question mean the declared counts do not match the
					// content, so the file is rejected.
					if (memoryStream.Position < memoryStream.Length)
					{
						throw new EncoderException ("Некорректный формат uspf-файла: \"{0}\".", fileInfo.Name);
					}
					#endregion

					#region PreBuild2 успешно
					// These are set only after every check has passed.
					preBuild2Ok = true;
					fileLength = fileInfo.Length;
					lectionItem.AppendMessage ("Тест-файл загружен: Ok.");
					#endregion
				}
				finally
				{
					#region Закрываем memoryStream
					if (memoryStream != null)
					{
						memoryStream.Dispose ();
					}
					#endregion
				}
				#endregion
			}
			catch (System.Threading.ThreadAbortException)
			{
                // Thread aborts are rethrown so that aborting the worker is not turned into a
                // warning.
                throw;
			}
			catch (Exception exception)
			{
				#region Отправляем ошибку
				files.RemoveAt (0);
				lectionItem.AppendMessage (MessageType.Warning, exception.Message);
				#endregion
			}
		}

		/// <summary>
		/// Serialized XML that GetMD5Signing produces and SaveQuestions writes; it stays null until
		/// GetMD5Signing runs.
		/// </summary>
		private byte[] xml;
		public void GetMD5Signing ()
		{
			#region MD5
			MD5CryptoServiceProvider md5Service = new MD5CryptoServiceProvider ();
			#endregion

			#region XML
			#region MemoryStream
			using (MemoryStream xmlMemoryStream = new MemoryStream ())
			{
				#region xmlNumberingFormat
				// IDs are padded to 2 digits, or to 3 above 99 questions: with 120 questions the
				// first ID is "001", with 40 it is "01".
				string xmlNumberingFormat = new string ('0', questions.Length > 99 ? 3 : 2);
				#endregion

				#region questionsXmlDocument
				XmlDocument questionsXmlDocument = new XmlDocument ();
				// XmlDocument.Save to a stream encodes using this declaration's encoding, so the
				// bytes match the declared EncodingOut.
				XmlDeclaration questionsXmlDocumentDeclaration = questionsXmlDocument.CreateXmlDeclaration ("1.0", Root.ApplicationSettings.AllSettings.EncodingOut.WebName, null);
				questionsXmlDocument.AppendChild (questionsXmlDocumentDeclaration);
				
				XmlNode questionsXmlNode = questionsXmlDocument.CreateElement ("Questions");
				XmlAttribute questionsXmlPartitionAttribute = questionsXmlDocument.CreateAttribute ("Partition");
				questionsXmlPartitionAttribute.Value = lectionItem.GroupHeader;
				XmlAttribute questionsXmlHeaderAttribute = questionsXmlDocument.CreateAttribute ("Header");
				questionsXmlHeaderAttribute.Value = lectionItem.LectionName;
                XmlAttribute questionsXmlUnitNumberAttribute = questionsXmlDocument.CreateAttribute("UnitNumber");
                questionsXmlUnitNumberAttribute.Value = lectionItem.UnitNumber;
				questionsXmlNode.Attributes.Append (questionsXmlPartitionAttribute);
				questionsXmlNode.Attributes.Append (questionsXmlHeaderAttribute);
				questionsXmlNode.Attributes.Append(questionsXmlUnitNumberAttribute);
				#endregion

				#region foreach
				int headerNumber = 1;
				
				XmlNode questionXmlNode;
				XmlAttribute questionXmlIDAttribute;
				XmlAttribute questionXmlTextAttribute;
				
				XmlNode questionAnswersXmlNode;
				XmlAttribute questionAnswersXmlTextAttribute;
				XmlAttribute questionAnswersXmlIsTrueAttribute;

				foreach (QuestionItem question in questions)
				{
					questionXmlNode = questionsXmlDocument.CreateElement ("Question");
					questionXmlIDAttribute = questionsXmlDocument.CreateAttribute ("ID");
					questionXmlIDAttribute.Value = headerNumber.ToString (xmlNumberingFormat);
					headerNumber++;
					questionXmlTextAttribute = questionsXmlDocument.CreateAttribute ("Text");
					questionXmlTextAttribute.Value = question.Question.Trim ();
					questionXmlNode.Attributes.Append (questionXmlIDAttribute);
					questionXmlNode.Attributes.Append (questionXmlTextAttribute);

					foreach (AnswerItem answer in question.Answers)
					{
						questionAnswersXmlNode = questionsXmlDocument.CreateElement ("Answer");
						questionAnswersXmlTextAttribute = questionsXmlDocument.CreateAttribute ("Text");
						questionAnswersXmlTextAttribute.Value = answer.Answer.Trim ();
						questionAnswersXmlNode.Attributes.Append (questionAnswersXmlTextAttribute);

						// Only correct answers get an IsTrue attribute, valued "True" by
						// bool.ToString; wrong answers carry none.
						if (answer.IsTrue)
						{
							questionAnswersXmlIsTrueAttribute = questionsXmlDocument.CreateAttribute ("IsTrue");
							questionAnswersXmlIsTrueAttribute.Value = answer.IsTrue.ToString ();
							questionAnswersXmlNode.Attributes.Append (questionAnswersXmlIsTrueAttribute);
						}

						questionXmlNode.AppendChild (questionAnswersXmlNode);
					}

					questionsXmlNode.AppendChild (questionXmlNode);
				}
				#endregion

				#region Выполняем сборку и сохраняем
				questionsXmlDocument.AppendChild (questionsXmlNode);
				questionsXmlDocument.Save (xmlMemoryStream);
				#endregion

				#region MD5
				xml = xmlMemoryStream.ToArray ();
				#endregion
			}
			#endregion
			#endregion

			#region Получаем MD5
			// The destination hash covers exactly the bytes SaveQuestions writes.
			this.md5HashDestination = new MD5Hash (md5Service.ComputeHash (xml));
			#endregion
		}

		public void SaveQuestions ()
		{
			// File.WriteAllBytes overwrites any existing file at UspfFilePathNew.
			File.WriteAllBytes (this.UspfFilePathNew, xml);
		}
	}
}
