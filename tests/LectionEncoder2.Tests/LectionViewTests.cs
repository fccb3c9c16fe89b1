/*
 * Tests of the review that button1_Click runs over the lectures, and of the list's sort comparer.
 * Review builds a one-block menu from lecture lines, runs the review and returns the items sorted
 * by number. Messages picks the texts of one message type out of an item.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LectionEncoder2.Tests
{
	public class LectionViewTests
	{
		/// <summary>
		/// Opens the menu of the lectures and reviews them; the items in menu order.
		/// </summary>
		static LectionItem[] Review(string directory, params string[] lectures)
		{
			FormMain form = Ui.Open("sl", Data.Menu(directory, new[] { "Блок" }.Concat(lectures).ToArray()));
			Ui.Call(form, "button1_Click", null, EventArgs.Empty);
			return Ui.Field<LectionView>(form, "lectionView").Items.Cast<LectionItem>().OrderBy(item => item.LectionNumber).ToArray();
		}

		static string[] Messages(LectionItem item, MessageType type)
		{
			return item.Messages.Where(message => message.MessageType == type).Select(message => message.Message).ToArray();
		}

		[Fact]
		public void ReviewPassesAGoodLectureAndMarksOneWithTooFewSlides()
		{
			string directory = Data.Temp();
			Program.LoadSmall(directory);
			// Lecture 13 has 2 slides, which is below the jpg:CountMin=3 that LoadSmall sets, so
			// it is expected to fail with an error and a red node.
			LectionItem[] items = Review(directory, Data.Lecture(directory, "Хорошая", "sl", 12, 3, 12), Data.Lecture(directory, "Короткая", "sl", 13, 2, 12));

			Assert.True(items[0].LectionPreBuild2Ok);
			Assert.True(items[0].Checked);
			Assert.Contains("Предварительная загрузка данных: Ok.", Messages(items[0], MessageType.Ok));
			Assert.False(items[1].LectionPreBuild2Ok);
			Assert.False(items[1].Checked);
			Assert.Equal(Color.Red, items[1].LectionNode.ForeColor);
			Assert.Equal(new[] { "ussf-файл содержит менее 3 имен jpg-файлов: \"" + items[1].LectionUssfFilePathSource + "\"." }, Messages(items[1], MessageType.Error));
		}

		[Fact]
		public void ReviewCorrectsALoneTimeErrorAndRejectsBadUssfLines()
		{
			string directory = Data.Temp();
			Program.LoadSmall(directory);
			string[] lectures = Enumerable.Range(1, 6).Select(number => Data.Lecture(directory, "Лекция", "sl", number, 3, 12)).ToArray();
			// Three slides over 12 seconds give a step of 12 / 4 = 3, so the times are 3, 6 and 9.
			// Here one middle time, 2, is out of order between 3 and 9, and the review is expected
			// to correct it to 6.
			Data.Ussf(directory, "sl0001", "lecture.wma", "001.jpg|0003", "002.jpg|0002", "003.jpg|0009");
			// A last time of 20 is expected to be corrected to 9. The warning gives 12, the audio
			// length in seconds, as the next time.
			Data.Ussf(directory, "sl0002", "lecture.wma", "001.jpg|0003", "002.jpg|0006", "003.jpg|0020");
			// Two times out of order (2 and then 1) are expected to count as a double error, which
			// is not corrected.
			Data.Ussf(directory, "sl0003", "lecture.wma", "001.jpg|0003", "002.jpg|0002", "003.jpg|0001");
			// These three ussf files break the line format: a time on the wma line, three fields
			// on a slide line, and a '?' in a file name.
			Data.Ussf(directory, "sl0004", "lecture.wma|0001", "001.jpg|0003", "002.jpg|0006", "003.jpg|0009");
			Data.Ussf(directory, "sl0005", "lecture.wma", "001.jpg|0003|0004", "002.jpg|0006", "003.jpg|0009");
			Data.Ussf(directory, "sl0006", "lecture?.wma", "001.jpg|0003", "002.jpg|0006", "003.jpg|0009");

			LectionItem[] items = Review(directory, lectures);

			Assert.Equal(new[] { 3, 6, 9 }, items[0].JpgFiles.Select(jpg => jpg.TimeSeconds));
			Assert.Equal(new[] { 3, 6, 9 }, items[1].JpgFiles.Select(jpg => jpg.TimeSeconds));
			Assert.Contains("Исправлено:\r\nPrevious=3 < Current=6 < Next=9.", Messages(items[0], MessageType.Warning));
			Assert.Contains("Исправлено:\r\nPrevious=6 < Current=9 < Next=12.", Messages(items[1], MessageType.Warning));
			// Only the two lectures with a single corrected time pass.
			Assert.Equal(new[] { true, true, false, false, false, false }, items.Select(item => item.LectionPreBuild2Ok));
			Assert.Equal(new[] { "Коррекция времени: двойная ошибка." }, Messages(items[2], MessageType.Error));
			Assert.Equal(new[] { "Строка содержит недопустимые символы: \"lecture.wma|0001\"." }, Messages(items[3], MessageType.Error));
			Assert.Equal(new[] { "Неверный формат строки в ussf-файле: \"001.jpg|0003|0004\"." }, Messages(items[4], MessageType.Error));
			// A '?' is taken for a wrong code page: a warning, then a second reading in the other one.
			Assert.Equal(new[] { "Неверная кодировка в ussf файле: \"lecture?.wma\"." }, Messages(items[5], MessageType.Warning));
			Assert.Single(Messages(items[5], MessageType.Error));
		}

		/// <summary>
		/// Column 0 is the number and column 1 is a fixed value. Then come the section (2), the
		/// status (3) and the topic (4), the indexes that SetSortOrder takes.
		/// </summary>
		static LectionItem Row(string number, string section, string status, string topic)
		{
			LectionItem item = new LectionItem();
			item.Text = number;
			item.SubItems.AddRange(new[] { "100%(1,000)", section, status, topic });
			return item;
		}

		[Fact]
		public void SortKeysFollowTheClickedColumns()
		{
			// The comparer is used on its own here, with no list view.
			LectionView.LectionItemComparer comparer = new LectionView.LectionItemComparer();
			LectionItem a = Row("sl0001", "Б", "1", "Я");
			LectionItem b = Row("sl0002", "А", "2", "Ю");
			LectionItem c = Row("sl0003", "А", "2", "Э");

			// The review's order: the status column, larger first, then the number.
			comparer.SetSortOrder(0);
			comparer.SetSortOrder(3);
			Assert.True(comparer.Compare(b, c) < 0 && comparer.Compare(c, a) < 0);
			// Clicking the status column again reverses the order, giving c, b, a.
			comparer.SetSortOrder(3);
			Assert.True(comparer.Compare(c, b) < 0 && comparer.Compare(a, c) < 0);
			// The sections are А, А and Б. The test expects c, b, a, with c ahead of b even though
			// their sections are equal.
			comparer.SetSortOrder(2);
			Assert.True(comparer.Compare(c, b) < 0 && comparer.Compare(b, a) < 0);
			// Topics sort ascending: Э (c), then Ю (b), then Я (a).
			comparer.SetSortOrder(4);
			Assert.True(comparer.Compare(c, b) < 0 && comparer.Compare(b, a) < 0);
		}
	}
}
