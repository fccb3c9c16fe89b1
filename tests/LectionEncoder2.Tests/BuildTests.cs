/*
 * Drives one full build through the main form. It sets up three lectures: 12 is intact, 13 has two
 * slides of zero bytes, and 14 has a wma already in its destination. The form's button is clicked
 * once, then the first combo box entry is picked, GenerateNew is ticked and the button is clicked
 * again. The test then checks that only lecture 12 is built and packed and that 13 and 14 end in
 * errors. It also checks the byte layout of the sl2 file and the menu written for all three
 * lectures.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace LectionEncoder2.Tests
{
	public class BuildTests
	{
		[Fact]
		public void TickedLectureIsBuiltPackedAndListedInTheNewMenu()
		{
			string directory = Data.Temp();
			string destination = Path.Combine(directory, "out");
			string directory7z = Path.Combine(directory, "7z");
			Directory.CreateDirectory(destination);
			Directory.CreateDirectory(directory7z);
			// NotExistsMax=1 lets a lecture lack at most one jpg. Lecture 13 lacks two, which
			// gives the error checked below.
			Program.LoadSmall(directory, "all:DirectoryDestination=" + destination, "all:Directory7z=" + directory7z, "ussf:GenerateNew=false", "jpg:NotExistsMax=1");
			string lecture = Data.Lecture(directory, "Тема", "sl", 12, 3, 12, "1234.56.78.90");
			Directory.CreateDirectory(Path.Combine(directory, "test"));
			Data.Uspf(Path.Combine(directory, "test", "test12.uspf"), Data.Questions(new[] { "Вопрос?", "+Да", "Нет" }));
			// Lecture 13 passes the review but two of its slides do not decode, so its build fails;
			// lecture 14 fails when it is saved, on an audio file left in its destination.
			string unreadable = Data.Lecture(directory, "Слайды", "sl", 13, 3, 12);
			File.WriteAllBytes(Path.Combine(directory, "sl0013", "002.jpg"), new byte[5000]);
			File.WriteAllBytes(Path.Combine(directory, "sl0013", "003.jpg"), new byte[5000]);
			string leftover = Data.Lecture(directory, "Остаток", "sl", 14, 3, 12);
			Directory.CreateDirectory(Path.Combine(destination, "sl0014"));
			File.WriteAllText(Path.Combine(destination, "sl0014", "sl0014.wma"), "old");
			FormMain form = Ui.Open("sl", Data.Menu(directory, "Блок", lecture, unreadable, leftover));

			Ui.Call(form, "button1_Click", null, EventArgs.Empty);
			Ui.Field<ComboBox>(form, "comboBox").SelectedIndex = 0;
			Ui.Field<CheckBox>(form, "checkBoxGenerateNew").Checked = true;
			// Sorting by lecture number makes items 0, 1 and 2 lectures 12, 13 and 14.
			LectionItem[] items = Ui.Field<LectionView>(form, "lectionView").Items.Cast<LectionItem>().OrderBy(i => i.LectionNumber).ToArray();
			LectionItem item = items[0];
			Guid guid = item.LectionGuid;
			// Cleared so that only the message from the build started by the second click is
			// checked.
			Ui.Messages.Clear();
			Ui.Call(form, "button1_Click", null, EventArgs.Empty);
			Ui.Pump(() => Ui.Messages.Count > 0, 180);

			Assert.Equal(new[] { "Процесс перекодирования завершен." }, Ui.Messages);
			Assert.Equal(new[] { "Нет 2 jpg-файлов. Допуск не более 1 jpg-файлов." }, items[1].Messages.Where(m => m.MessageType == MessageType.Error).Select(m => m.Message));
			Assert.Single(items[2].Messages, m => m.MessageType == MessageType.Error);
			Assert.All(items.Skip(1), i => Assert.Equal(Color.MistyRose, i.SubItems[3].BackColor));
			Assert.Equal(new[] { "sl0012.7z" }, Directory.GetFiles(directory7z, "*.7z").Select(Path.GetFileName));
			Assert.Matches(@"^\d{3}%\(\d\.\d{3}\)$", item.SubItems[1].Text);
			string lectionDirectory = Path.Combine(destination, "sl0012");
			string[] files = { "0000.jpg", "0001.jpg", "0002.jpg", "sl0012.jpg", "sl0012.sl2", "sl0012.ussf", "sl0012.wma", "sl0012.xml" };
			Assert.Equal(files, Directory.GetFiles(lectionDirectory).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
			string list = Data.Run("7z", "l -slt \"" + Path.Combine(directory7z, "sl0012.7z") + "\"");
			Assert.Equal(files, list.Split('\n').Where(l => l.StartsWith("Path = ") && !l.Contains("/")).Select(l => l.Substring(7)).OrderBy(f => f, StringComparer.Ordinal));
			// After the wma name, each line holds a new slide file name and a four-digit number:
			// 3, 6 and 9 for the three slides.
			Assert.Equal(new[] { "sl0012.wma", "0000.jpg||0003", "0001.jpg||0006", "0002.jpg||0009" }, File.ReadAllLines(Path.Combine(lectionDirectory, "sl0012.ussf")));

			byte[] sl2 = File.ReadAllBytes(Path.Combine(lectionDirectory, "sl0012.sl2"));
			// The sl2 header holds "LE", the Int32 1251 at byte 8, the lecture GUID at bytes 12 to
			// 27, and at byte 28 the MD5 of everything from byte 44 on.
			Assert.Equal("LE", Encoding.ASCII.GetString(sl2, 0, 2));
			Assert.Equal(1251, BitConverter.ToInt32(sl2, 8));
			Assert.Equal(guid.ToByteArray(), sl2.Skip(12).Take(16));
			byte[] inner = sl2.Skip(44).ToArray();
			Assert.Equal(MD5.Create().ComputeHash(inner), sl2.Skip(28).Take(16));
			Assert.Equal("sl", Encoding.ASCII.GetString(inner, 0, 2));
			Assert.Equal(12, BitConverter.ToInt16(inner, 2));
			// 1234 from "1234.56.78.90" becomes the Int16 0x04D2, stored little-endian as D2 04.
			// It is followed by 56, 78 and 90 as single bytes.
			Assert.Equal(new byte[] { 0xD2, 0x04, 56, 78, 90 }, inner.Skip(4).Take(5));
			Assert.Equal(12, BitConverter.ToInt16(inner, 9));
			Assert.Equal(guid.ToByteArray(), inner.Skip(inner.Length - 16));
			// The source and new hash of each slide, in the new ussf's order, stand before the GUID.
			byte[] slides = inner.Skip(inner.Length - 16 - 3 * 32).Take(3 * 32).ToArray();
			// Each slide takes 32 bytes, so the third slide starts at 64, with its source hash at
			// 64 and its new hash at 80.
			Assert.Equal(MD5.Create().ComputeHash(File.ReadAllBytes(Path.Combine(directory, "sl0012", "003.jpg"))), slides.Skip(64).Take(16));
			Assert.Equal(MD5.Create().ComputeHash(File.ReadAllBytes(Path.Combine(lectionDirectory, "0002.jpg"))), slides.Skip(80).Take(16));

			// Read as code page 1251, the menu lists all three lectures, the failed ones included.
			Assert.Equal(new[] { "@", "Блок", "0012. 0012. Тема;sl0012/sl0012.ussf", "0013. 0013. Слайды;sl0013/sl0013.ussf", "0014. 0014. Остаток;sl0014/sl0014.ussf" }, File.ReadAllLines(Path.Combine(directory7z, "menu-sl.ussf"), Encoding.GetEncoding(1251)));
		}
	}
}
