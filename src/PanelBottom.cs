/*
 * A read-only, monospaced report box docked to the bottom that redraws a whole list of messages,
 * each on its own line in its own colour.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;


namespace LectionEncoder2
{
	//==========================================================================
	// Отчёт по кодированию
	//==========================================================================
	//
	public class PanelBottom : RichTextBox
	{
		public PanelBottom()
		{
			//
			SuspendLayout();
			// RichTextBox
			this.Height = 240;
			this.WordWrap = false;
			this.Multiline = true;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.BackColor = Color.WhiteSmoke;
			this.ReadOnly = true;
			this.Dock = DockStyle.Bottom;
			this.Font = new Font("Courier New", 9F, FontStyle.Regular);
			//
			ResumeLayout(false);
		}
		//======================================================================
		// WriteMessages(MessageItem[])
		//======================================================================
		//
		public void WriteMessages(MessageItem[] Messages)
		{
			// Each call replaces the previous report. Setting SelectionColor before inserting
			// through SelectedText colours just that text, and the caret moves past it, so
			// messages follow one another.
			this.Clear();
			foreach (MessageItem messageItem in Messages)
			{
				this.SelectionColor = messageItem.MessageColor;
				this.SelectedText = messageItem.Message + "\r\n";
			}
			// Resetting the colour keeps text inserted later from taking on the last message's
			// colour.
			this.SelectionColor = Color.Black;
		}
	}
}
