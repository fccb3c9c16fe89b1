using System;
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
			FormMain form = Ui.Open("sl", Data.Menu(directory, "Блок", Data.Lecture(directory, "Тема", "sl", 7, 3, 12, "Юнита 1234.56.78.90")));
			Ui.Call(form, "button1_Click", null, EventArgs.Empty);
			LectionItem item = (LectionItem)Ui.Field<LectionView>(form, "lectionView").Items[0];

			item.LoadImages();

			Assert.Equal("1234.56.78;90", item.UnitNumber);
		}
	}
}
