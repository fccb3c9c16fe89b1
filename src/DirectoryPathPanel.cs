/*
 * A one-row panel docked to the top that lets the user pick a folder: a button on the left opens a
 * folder browser, and a bordered white label fills the rest and shows the chosen path. The
 * dialog's SelectedPath is the only store of the path, read and written through DirectoryPath, and
 * the label just mirrors it. Confirming a folder in the dialog updates the label and raises
 * DirectorySelect. Setting DirectoryPath from code updates the label without raising the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace LectionEncoder2
{
	//==========================================================================
	// Элемент окна выбора каталога
	//==========================================================================
	//
	public class DirectoryPathPanel : Panel
	{
		//======================================================================
		// Private
		//======================================================================
		//
		private Button button;
		private Label label = new Label();
		private FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
		//======================================================================
		// Конструктор по умолчанию
		//======================================================================
		//
		public DirectoryPathPanel(String ButtonName)
		{
			// Layout is suspended while the children are configured and added, then resumed
			// without forcing a layout pass.
			SuspendLayout();
			// Panel
			this.Height = 22;
			this.Dock = DockStyle.Top;
			// FolderBrowserDialog
			this.folderBrowserDialog.ShowNewFolderButton = false;
			// Label
			this.label.Text = String.Empty;
			this.label.TextAlign = ContentAlignment.MiddleLeft;
			this.label.BackColor = Color.White;
			this.label.BorderStyle = BorderStyle.FixedSingle;
			this.label.Dock = DockStyle.Fill;
			// Btn
			this.button = new Button(100, ButtonName);
			this.button.Dock = DockStyle.Left;
			this.button.Click += new EventHandler(button_Click);
			//
			this.Controls.AddRange(new Control[] { this.label, this.button });
			ResumeLayout(false);
		}
		//======================================================================
		//  public Property
		//======================================================================
		//
		public String DirectoryPath
		{
			get
			{
				return this.folderBrowserDialog.SelectedPath;
			}
			set
			{
				// The label is refreshed from the dialog's stored value rather than from value, so
				// it shows exactly what the getter will return.
				this.folderBrowserDialog.SelectedPath = value;
				this.label.Text = this.folderBrowserDialog.SelectedPath;
			}
		}
		//======================================================================
		// public Event
		//======================================================================
		//
		public event EventHandler DirectorySelect;
		//======================================================================
		//  public Property
		//======================================================================
		//
		public Boolean ButtonEnabled
		{
			get
			{
				return this.button.Enabled;
			}
			set
			{
				this.button.Enabled = value;
			}
		}
		//======================================================================
		// Button_Click
		//======================================================================
		//
		private void button_Click(Object sender, EventArgs e)
		{
			// Cancelling the dialog leaves the stored path and the label unchanged and raises no
			// event.
			if (this.folderBrowserDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			this.label.Text = this.folderBrowserDialog.SelectedPath;
			// The event is raised only when a handler is attached; sender is this panel, and
			// handlers read the new path back through DirectoryPath.
			if (this.DirectorySelect != null)
			{
				this.DirectorySelect(this, EventArgs.Empty);
			}
		}
	}
}
