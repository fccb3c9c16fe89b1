/*
 * A WinForms button given its width and caption at construction, which cannot take focus because
 * its Selectable style is cleared.
 */
using System.Windows.Forms;

namespace LectionEncoder2
{
	public class Button : System.Windows.Forms.Button
	{
		#region Конструктор/деструктор

		public Button(int Width, string Text)
		{
			SuspendLayout();

			this.Width	= Width;
			this.Text	= Text;

			SetStyle(ControlStyles.Selectable, false);

			ResumeLayout(false);
		}
		#endregion Конструктор/деструктор
	}
}
