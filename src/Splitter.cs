/*
 * A left-docked, 8-pixel splitter that cannot be dragged closer than 182 pixels to the left edge
 * or 292 pixels to the right edge. It turns white while the mouse is over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LectionEncoder2
{
	public class Splitter : System.Windows.Forms.Splitter
	{
		public Splitter()
		{
			SuspendLayout();

			Width = 8;
			Dock = DockStyle.Left;
			MinSize = 182;
			MinExtra = 292;

			ResumeLayout( false );
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			BackColor = Color.White;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			BackColor = DefaultBackColor;
		}
	}
}
