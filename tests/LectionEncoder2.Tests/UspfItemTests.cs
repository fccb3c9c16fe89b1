/*
 * Tests of how the test file beside a lecture is read and saved as XML. Review writes lecture 12
 * and the files a12.uspf, b12.uspf and so on into the folder test, each an hour older than the one
 * before, so a is the newest. It then runs the review and returns the single item.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Xunit;

namespace LectionEncoder2.Tests
{
	public class UspfItemTests
	{
		/// <summary>
		/// Reviews lecture 12 with the test files given, newest first.
		/// </summary>
		static LectionItem Review(string directory, params string[] texts)
		{
			string lecture = Data.Lecture(directory, "Тема", "sl", 12, 3, 12);
			Directory.CreateDirectory(Path.Combine(directory, "test"));
			for (int i = 0; i < texts.Length; i++)
			{
				string path = Path.Combine(directory, "test", (char)('a' + i) + "12.uspf");
				Data.Uspf(path, texts[i]);
				// Setting the write times makes file i older by i hours, which gives the
				// newest-first order.
				File.SetLastWriteTime(path, DateTime.Now.AddHours(-i));
			}
			FormMain form = Ui.Open("sl", Data.Menu(directory, "Блок", lecture));
			Ui.Call(form, "button1_Click", null, EventArgs.Empty);
			return (LectionItem)Ui.Field<LectionView>(form, "lectionView").Items[0];
		}

		[Fact]
		public void TestFileBecomesXmlWithTheRightAnswersMarked()
		{
			string directory = Data.Temp();
			Program.LoadSmall(directory);
			// The spaces around " Вопрос? " and "Нет " are expected to be trimmed in the XML.
			LectionItem item = Review(directory, Data.Questions(new[] { " Вопрос? ", "+Да", "Нет " }, new[] { "Второй", "Один", "+Два" }));
			UspfItem uspf = item.UspfItem;
			// The source size counts the lecture's own files and the test file.
			Assert.Equal(Directory.GetFiles(Path.Combine(directory, "sl0012")).Sum(path => new FileInfo(path).Length)
				+ new FileInfo(Path.Combine(directory, "test", "a12.uspf")).Length, item.LectionLength);

			// The test calls GetMD5Signing and creates the destination folder before
			// SaveQuestions.
			uspf.GetMD5Signing();
			Directory.CreateDirectory(uspf.LectionItem.LectionDirectoryPathDestination);
			uspf.SaveQuestions();

			XmlDocument document = new XmlDocument();
			document.Load(uspf.UspfFilePathNew);
			// IDs have two digits. Right answers carry IsTrue="True" and wrong answers carry no
			// attribute. The slides bear no code, so UnitNumber is all zeros.
			Assert.Equal("<Questions Partition=\"Блок\" Header=\"0012. Тема\" UnitNumber=\"0000.00.00;00\">"
				+ "<Question ID=\"01\" Text=\"Вопрос?\"><Answer Text=\"Да\" IsTrue=\"True\" /><Answer Text=\"Нет\" /></Question>"
				+ "<Question ID=\"02\" Text=\"Второй\"><Answer Text=\"Один\" /><Answer Text=\"Два\" IsTrue=\"True\" /></Question></Questions>", document.DocumentElement.OuterXml);
			Assert.Equal("windows-1251", ((XmlDeclaration)document.FirstChild).Encoding);
			// The destination hash is expected to be the MD5 of the bytes of the saved XML file.
			Assert.Equal(MD5.Create().ComputeHash(File.ReadAllBytes(uspf.UspfFilePathNew)), uspf.MD5HashDestination.Value);
		}

		[Fact]
		public void BadTestFilesAreWarnedOfAndTheNextNewestIsTaken()
		{
			string directory = Data.Temp();
			// With AnswerOneStrong set, a question that has two right answers is expected to be
			// refused.
			Program.LoadSmall(directory, "uspf:AnswerOneStrong=true");
			string good = Data.Questions(new[] { "Вопрос", "+Да", "Нет" });

			// "Вопрос" is 6 bytes in 1251 and has 2 answers (2 × 10 = 020), so 006020 is its
			// header. The files are: a with the answer field changed to 025, b with two right
			// answers, c with extra bytes at the end, d claiming 200 questions instead of 1, and
			// e, the good file, which is expected to be taken.
			LectionItem item = Review(directory,
				good.Replace("006020", "006025"),
				Data.Questions(new[] { "Вопрос", "+Да", "+Нет" }),
				good + "лишнее",
				good.Replace("HEADER     1", "HEADER   200"),
				good);

			Assert.True(item.UspfItem.PreBuild2Ok);
			Assert.Equal(Enumerable.Range(0, 4).Select(i => string.Format("Некорректный формат uspf-файла: \"{0}12.uspf\".", (char)('a' + i))),
				item.Messages.Where(message => message.MessageType == MessageType.Warning).Select(message => message.Message));
			// The source hash is expected to be the MD5 of the text's 1251 bytes before Data.Uspf
			// shifts them down by two.
			Assert.Equal(MD5.Create().ComputeHash(System.Text.Encoding.GetEncoding(1251).GetBytes(good)), item.UspfItem.MD5HashSource.Value);
		}
	}
}
