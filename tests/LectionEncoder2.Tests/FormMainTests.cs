/*
 * Tests of the main window opened on a generated menu. Each test makes a new temporary folder,
 * loads the small settings into it with Program.LoadSmall, writes lectures and a menu with Data,
 * and opens FormMain with Ui.Open. It then reads the private controls by reflection. The settings
 * live in Root's static state, so every test loads them again before it starts.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LectionEncoder2.Tests
{
	public class FormMainTests
	{
		/// <summary>
		/// The tree is three levels deep (menu, blocks, lectures), so flattening the blocks gives
		/// the lectures in menu order, and an index here matches a position in the menu.
		/// </summary>
		static LectionNode[] Lectures(FormMain form)
		{
			return form.lectionTreeView.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(block => block.Nodes.Cast<LectionNode>()).ToArray();
		}

		[Fact]
		public void OpeningAMenuLoadsItsBlocksAndTicksTheGoodLectures()
		{
			string directory = Data.Temp();
			Program.LoadSmall(directory);
			// Lecture 12 has a folder, three slides (enough for jpg:CountMin=3) and a ussf file,
			// but no audio because seconds is 0. The test still expects it to be ticked.
			string good = Data.Lecture(directory, "Первая", "sl", 12, 3, 0);
			// sl0013 gets a folder but no ussf file, and sl0014 gets no folder at all.
			Directory.CreateDirectory(Path.Combine(directory, "sl0013"));
			FormMain form = Ui.Open("sl", Data.Menu(directory, "первый блок.", good, "0013. Без ussf;sl0013/sl0013.ussf", "@", "Второй блок", "0014. Без каталога;sl0014/sl0014.ussf"));

			TreeNode menu = form.lectionTreeView.Nodes[0];
			Assert.Equal("sl", menu.Text);
			// The block line "первый блок." is expected to show with its first letter upper-cased
			// and its trailing dot removed.
			Assert.Equal(new[] { "Первый блок", "Второй блок" }, menu.Nodes.Cast<TreeNode>().Select(block => block.Text));
			LectionNode[] lectures = Lectures(form);
			Assert.Equal(new[] { "0012. Первая", "0013. Без ussf", "0014. Без каталога" }, lectures.Select(node => node.Text));
			// Only the lecture with both a folder and a ussf file is ticked and dark blue. The
			// other two are unticked and gray.
			Assert.Equal(new[] { true, false, false }, lectures.Select(node => node.Checked));
			Assert.Equal(new[] { Color.DarkBlue, Color.Gray, Color.Gray }, lectures.Select(node => node.ForeColor));
			// The second block, whose only lecture has no folder, is expected to be gray as well.
			Assert.Equal(Color.Gray, menu.Nodes[1].ForeColor);
			Assert.True(Ui.Field<PanelTop>(form, "panelTop").Enabled);
			Assert.True(Ui.Field<Panel>(form, "panel1").Enabled);
			Assert.True(Ui.Field<DirectoryPathPanel>(form, "directoryPathPanel7z").Enabled);
		}

		[Fact]
		public void SearchTicksTheNumberedLecturesOfTheTypeAndSelectsTheFirst()
		{
			string directory = Data.Temp();
			Program.LoadSmall(directory);
			FormMain form = Ui.Open("sl", Data.Menu(directory, "Блок", Data.Lecture(directory, "Седьмая", "sl", 7, 3, 0), Data.Lecture(directory, "Двенадцатая", "sl", 12, 3, 0), Data.Lecture(directory, "Тринадцатая", "sl", 13, 3, 0)));
			// Unticking the menu unticks every lecture below it, so the search starts from no
			// ticks.
			form.lectionTreeView.Nodes[0].Checked = false;
			PanelSearch panelSearch = Ui.Field<PanelSearch>(form, "panelSearch");
			TextBox textBox = Ui.Field<TextBox>(panelSearch, "textBox");

			// This gives a single number and a range. The test expects lectures 7 and 12 ticked,
			// 13 left unticked, and lecture 12 selected: the first number in the text, not the
			// first lecture in the tree.
			textBox.Text = "12, 7-300";
			Ui.Call(panelSearch, "buttonSearch_Click", null, EventArgs.Empty);

			LectionNode[] lectures = Lectures(form);
			Assert.Equal(new[] { true, true, false }, lectures.Select(node => node.Checked));
			Assert.Same(lectures[1], form.lectionTreeView.SelectedNode);

			// Text with no numbers in it is expected to clear the box.
			textBox.Text = "без номеров";
			Ui.Call(panelSearch, "buttonSearch_Click", null, EventArgs.Empty);
			Assert.Equal(string.Empty, textBox.Text);
		}

		[Fact]
		public void SelectingALectureShowsItsFirstSlideAndNumber()
		{
			string directory = Data.Temp();
			Program.LoadSmall(directory);
			string second = Data.Lecture(directory, "Вторая", "sl", 13, 6, 0);
			// The lower part of slide i is filled with red i * 40, so that a pixel of the preview
			// tells the slides apart.
			for (int i = 1; i <= 6; i++)
			{
				string path = Path.Combine(directory, "sl0013", string.Format("{0:000}.jpg", i));
				// The slide is copied into a new bitmap and the file is closed before saving,
				// because Image.FromFile keeps the file locked and saving over the same path would
				// fail.
				Bitmap bitmap;
				using (Image slide = Image.FromFile(path))
					bitmap = new Bitmap(slide);
				using (bitmap)
				{
					using (Graphics graphics = Graphics.FromImage(bitmap))
					using (Brush brush = new SolidBrush(Color.FromArgb(i * 40, 0, 0)))
						graphics.FillRectangle(brush, 0, 400, 768, 176);
					bitmap.Save(path, ImageFormat.Jpeg);
				}
			}
			// Lecture 13 comes after lecture 12 in the menu, so it is Lectures(form)[1].
			FormMain form = Ui.Open("sl", Data.Menu(directory, "Блок", Data.Lecture(directory, "Первая", "sl", 12, 3, 0), second));
			PreviewBox previewBox = Ui.Field<PreviewBox>(Ui.Field<PanelTop>(form, "panelTop"), "previewBox");
			PictureBox pictureBox = Ui.Field<PictureBox>(previewBox, "pictureBox");
			// The sample is taken at nine tenths of the height, which for a 576-pixel slide is row
			// 518. That row is inside the filled band (rows 400 to 575) as long as the preview
			// keeps the slide's proportions.
			Func<Color> pixel = () => ((Bitmap)pictureBox.Image).GetPixel(pictureBox.Image.Width / 2, pictureBox.Image.Height * 9 / 10);

			form.lectionTreeView.SelectedNode = Lectures(form)[1];

			// The white of an unfilled slide has a high blue value, while the filled band has blue
			// 0. So B < 60 means a recoloured slide is on show. The red range 20 to 60 then picks
			// out slide 1 (red 40) from slide 2 (red 80) and the later ones, allowing for JPEG
			// error.
			Ui.Pump(() => previewBox.LectionNumber == "sl0013" && pictureBox.Image != null && pixel().B < 60, 30);
			Assert.InRange(pixel().R, 20, 60);
		}

		[Fact]
		public void FolderRowsAndOptionsWriteTheSettings()
		{
			string directory = Data.Temp();
			Program.LoadSmall(directory);
			FormMain form = Ui.Open("sl", Data.Menu(directory, "Блок", Data.Lecture(directory, "Первая", "sl", 12, 3, 0)));
			// Each folder row gets a path and then its DirectorySelect event is invoked directly,
			// as picking a folder would.
			string[] panels = { "directoryPathPanelWMETemp", "directoryPathPanelDestination", "directoryPathPanel7z" };
			foreach (string name in panels)
			{
				DirectoryPathPanel panel = Ui.Field<DirectoryPathPanel>(form, name);
				panel.DirectoryPath = Path.Combine(directory, name);
				// The event's backing field holds the subscribed delegate, so calling it runs the
				// form's handler for that row.
				Ui.Field<EventHandler>(panel, "DirectorySelect")(panel, EventArgs.Empty);
			}
			CheckBox checkBoxGenerateNew = Ui.Field<CheckBox>(form, "checkBoxGenerateNew");
			CheckBox checkBoxGenerateExists = Ui.Field<CheckBox>(form, "checkBoxGenerateExists");

			Ui.Field<ComboBox>(form, "comboBox").SelectedIndex = 0;
			// Ticking this box is expected to reach the settings at once.
			checkBoxGenerateExists.Checked = true;
			Assert.True(Root.ApplicationSettings.GenerateExists);
			// Unticking GenerateNew is expected to clear GenerateExists as well and to disable its
			// box, as the last three asserts check.
			checkBoxGenerateNew.Checked = false;

			Assert.Equal(panels.Select(name => Path.Combine(directory, name)), new[] { Root.ApplicationSettings.DirectoryWMETemp, Root.ApplicationSettings.DirectoryDestination, Root.ApplicationSettings.Directory7z });
			Assert.Equal(0, Root.ApplicationSettings.ProfileIndex);
			Assert.False(Root.ApplicationSettings.GenerateNew);
			Assert.False(Root.ApplicationSettings.GenerateExists);
			Assert.False(checkBoxGenerateExists.Enabled);
		}
	}
}
