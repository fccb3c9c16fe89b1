/*
 * A one-row toolbar that opens a lection menu file and turns typed text into lection numbers.
 * Opening a file raises LectionLoad with the chosen type (sl, sd or st) and the file path, and
 * only then is the search box enabled. Searching raises LectionSearch with the same type and the
 * parsed numbers.
 */
using System;
using System.Collections;
using System.Windows.Forms;
namespace LectionEncoder2
{
	public class PanelSearch : Panel
	{
		public event LectionLoadHandler LectionLoad;
		public event LectionSearchHandler LectionSearch;
		private Button buttonOpen = new Button(64, "Каталог");
		private Label label1 = new Label();
		private ComboBox comboBox = new ComboBox();
		private Label label2 = new Label();
		private Button buttonSearch = new Button(64, "Найти");
		private Label label3 = new Label();
		private TextBox textBox = new TextBox();
		private OpenFileDialog openFileDialog = new OpenFileDialog();
		public PanelSearch()
		{
			base.SuspendLayout();
			base.Dock = DockStyle.Top;
			base.Height = 22;
			this.buttonOpen.Dock = DockStyle.Left;
			this.buttonOpen.Click += new EventHandler(this.buttonOpen_Click);
			this.openFileDialog.DefaultExt = "ussf";
			this.openFileDialog.Filter = "Меню слайд-лекций (*.ussf)|*.ussf|Все файлы|*.*";
			this.openFileDialog.Title = "Открыть меню слайд-лекций";
			this.label1.Text = string.Empty;
			this.label1.Dock = DockStyle.Left;
			this.label1.Width = 4;
			this.comboBox.AutoSize = false;
			this.comboBox.TabIndex = 0;
			this.comboBox.Width = 48;
			this.comboBox.Dock = DockStyle.Left;
			this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox.Items.AddRange(new string[]
			{
				"sl",
				"sd",
				"st"
			});
			this.label2.Text = string.Empty;
			this.label2.Dock = DockStyle.Left;
			this.label2.Width = 4;
			this.buttonSearch.Enabled = false;
			this.buttonSearch.Dock = DockStyle.Left;
			this.buttonSearch.Click += new EventHandler(this.buttonSearch_Click);
			this.label3.Text = string.Empty;
			this.label3.Dock = DockStyle.Left;
			this.label3.Width = 4;
			this.textBox.Enabled = false;
			this.textBox.AutoSize = false;
			this.textBox.Multiline = false;
			this.textBox.WordWrap = false;
			this.textBox.TabIndex = 1;
			this.textBox.BorderStyle = BorderStyle.FixedSingle;
			this.textBox.MaxLength = 80;
			this.textBox.Width = 440;
			this.textBox.Dock = DockStyle.Left;
			this.textBox.TextChanged += new EventHandler(this.textBox_TextChanged);
			this.textBox.KeyDown += new KeyEventHandler(this.textBox_KeyDown);
			// Left docking is laid out from the end of the array, so buttonOpen sits leftmost and
			// textBox rightmost.
			base.Controls.AddRange(new Control[]
			{
				this.textBox,
				this.label3,
				this.buttonSearch,
				this.label2,
				this.comboBox,
				this.label1,
				this.buttonOpen
			});
			base.ResumeLayout(false);
		}
		private void textBox_TextChanged(object sender, EventArgs e)
		{
			this.buttonSearch.Enabled = (this.textBox.TextLength > 0);
		}
		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter runs the search even while the button is disabled; an empty box then throws
			// and ends up cleared.
			if (e.KeyData == Keys.Return)
			{
				this.buttonSearch_Click(sender, EventArgs.Empty);
			}
		}
		public void SetValueDefault()
		{
			this.comboBox.SelectedIndex = 0;
		}
		private void buttonOpen_Click(object sender, EventArgs e)
		{
			// A cancelled dialog changes nothing; after a chosen file the search box is enabled
			// even if no handler is attached.
			if (this.openFileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			if (this.LectionLoad != null)
			{
				this.LectionLoad((string)this.comboBox.SelectedItem, this.openFileDialog.FileName);
			}
			this.textBox.Enabled = true;
		}
		private void buttonSearch_Click(object sender, EventArgs e)
		{
			try
			{
				if (this.LectionSearch == null)
				{
					return;
				}
				// Every non-digit becomes a space, then the text is trimmed and runs of spaces are
				// collapsed, so any separator works. For example, "12, 5-7" becomes "12  5 7",
				// then "12 5 7", giving 12, 5 and 7.
				string numbersText = string.Empty;
				foreach (char c in this.textBox.Text)
				{
					if (char.IsNumber(c))
					{
						numbersText += c.ToString();
					}
					else
					{
						numbersText += " ";
					}
				}
				numbersText = numbersText.Trim();
				while (numbersText.IndexOf("  ") > -1)
				{
					numbersText = numbersText.Replace("  ", " ");
				}
				if (numbersText == string.Empty)
				{
					throw new EncoderException("Строка поиска пуста.");
				}
				// Numbers outside 1 to 9999 are dropped silently and duplicates are kept; the
				// first number left decides which tree node FormMain selects.
				ArrayList numbers = new ArrayList();
				foreach (string numberText in numbersText.Split(' '))
				{
					int number = int.Parse(numberText);
					if (number > 0 && number <= 9999)
					{
						numbers.Add(number);
					}
				}
				if (numbers.Count == 0)
				{
					throw new EncoderException("Нет номеров для поиска.");
				}
				// The text is selected so that new typing replaces it.
				this.textBox.SelectAll();
				this.LectionSearch((string)this.comboBox.SelectedItem, (int[])numbers.ToArray(typeof(int)));
			}
			catch
			{
				// Every failure just clears the box with no message: both EncoderExceptions, a
				// digit run too long for int.Parse, a character char.IsNumber accepts but
				// int.Parse rejects, and an error inside the handler.
				this.textBox.Clear();
			}
		}
	}
}
