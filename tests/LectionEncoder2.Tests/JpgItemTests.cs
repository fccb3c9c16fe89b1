/*
 * Checks that the unit code is read off the first slide of an sl lecture by OCR. It covers a slide
 * at the configured size and one at twice that size.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace LectionEncoder2.Tests
{
	public class JpgItemTests
	{
		[Fact]
		public void SlidesOfAnSlLectureGiveTheUnitCodeByOcr()
		{
			string directory = Data.Temp();
			Program.LoadSmall(directory);
			// The first slide carries the code. The 12 seconds of audio give three slides at 3, 6
			// and 9 seconds.
			string lecture = Data.Lecture(directory, "Тема", "sl", 7, 3, 12, "Юнита 1234.56.78.90");
			// A slide twice the configured size is scaled on load; the crop is taken of its own size.
			string larger = Data.Lecture(directory, "Тема", "sl", 8, 3, 12, "Юнита 4321.65.87.09");
			string slide = Path.Combine(directory, "sl0008", "001.jpg");
			using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(slide))))
			using (Bitmap bitmap = new Bitmap(image, 1536, 1152))
				bitmap.Save(slide, ImageFormat.Jpeg);
			FormMain form = Ui.Open("sl", Data.Menu(directory, "Блок", lecture, larger));
			// button1_Click runs the review that fills lectionView. Sorting by number puts sl0007
			// at index 0.
			Ui.Call(form, "button1_Click", null, EventArgs.Empty);
			LectionItem[] items = Ui.Field<LectionView>(form, "lectionView").Items.Cast<LectionItem>().OrderBy(item => item.LectionNumber).ToArray();

			items[0].LoadImages();
			items[1].LoadImages();

			// The last dotted group of the code follows a semicolon, so "1234.56.78.90" becomes
			// "1234.56.78;90".
			Assert.Equal("1234.56.78;90", items[0].UnitNumber);
			Assert.Equal("4321.65.87;09", items[1].UnitNumber);
		}
	}
}
