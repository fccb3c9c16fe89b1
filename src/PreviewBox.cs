/*
 * A left-docked slide preview, 288 pixels wide. A top strip holds radio buttons that choose 1, 3
 * or 5 slides and a label for the lection number, and a picture box fills the rest. At
 * construction the picture box gets a 288×216 background scaled from the ImageEmpty bytes, and the
 * radio button matching the ShowSlides setting is checked, which sets imageCount through its
 * handler. LoadImage draws a slide scaled to the panel, stamps its index in the corner, makes it
 * the current image and disposes the previous one; ClearImage drops it so the background shows
 * again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace LectionEncoder2
{
	//==========================================================================
	// Предварительный просмотр
	//==========================================================================
	//
	public class PreviewBox : Panel
	{
		//======================================================================
		// Private
		//======================================================================
		//
		private Font font = new Font("Arial", 16F, FontStyle.Bold,
			GraphicsUnit.Pixel);
		// Панель выбора размера изображения
		private GroupBox groupBox = new GroupBox();
		// Рамка размера изображения
		private RadioButton radioButton1 = new RadioButton();
		private RadioButton radioButton3 = new RadioButton();
		private RadioButton radioButton5 = new RadioButton();
		// Метка номера слайда
		private Label label = new Label();
		// Изображение слайда
		private PictureBox pictureBox = new PictureBox();
		// Множитель изображения
		private int imageCount = 1;
		// Конструктор по умолчанию
		public PreviewBox()
		{
			//
			SuspendLayout();
			// Размер 01
			this.radioButton1.TabIndex = 1;
			this.radioButton1.Text = "1";
			this.radioButton1.Width = 48;
			this.radioButton1.Dock = DockStyle.Left;
			// Handlers are attached before the switch below checks a button, so that initial check
			// already runs a handler and sets imageCount.
			this.radioButton1.CheckedChanged +=
				new EventHandler(radioButton1_CheckedChanged);
			// Размер 03
			this.radioButton3.TabIndex = 2;
			this.radioButton3.Text = "3";
			this.radioButton3.Width = 48;
			this.radioButton3.Dock = DockStyle.Left;
			this.radioButton3.CheckedChanged +=
				new EventHandler(radioButton3_CheckedChanged);
			// Размер 05
			this.radioButton5.TabIndex = 3;
			this.radioButton5.Text = "5";
			this.radioButton5.Width = 48;
			this.radioButton5.Dock = DockStyle.Left;
			this.radioButton5.CheckedChanged +=
				new EventHandler(radioButton5_CheckedChanged);
			//
			switch (Root.ApplicationSettings.JpgSettings.ShowSlides)
			{
				case 1:
				{
					this.radioButton1.Checked = true;
				}
				break;
				case 3:
				{
					this.radioButton3.Checked = true;
				}
				break;
				case 5:
				{
					this.radioButton5.Checked = true;
				}
				break;
				// Any setting other than 1, 3 or 5 falls back to one slide.
				default:
				{
					this.radioButton1.Checked = true;
				}
				break;
			}
			//
			this.label.Width = 72;
			this.label.BorderStyle = BorderStyle.FixedSingle;
			this.label.Dock = DockStyle.Right;
			this.label.BackColor = Color.LightGoldenrodYellow;
			this.label.ForeColor = Color.DarkGoldenrod;
			this.label.TextAlign = ContentAlignment.MiddleCenter;
			this.label.Font = new Font("Arial", 10F, FontStyle.Bold);
			// 
			this.groupBox.FlatStyle = FlatStyle.System;
			this.groupBox.Text = "Слайды";
			this.groupBox.Dock = DockStyle.Top;
			this.groupBox.Height = 36;
			// Docking runs in reverse collection order: radioButton1 docks left first and 3 and 5
			// dock beside it, so they read 1, 3, 5 from the left, and the label takes the right
			// edge.
			this.groupBox.Controls.AddRange(new Control[]
			{
				this.label,
				this.radioButton5,
				this.radioButton3,
				this.radioButton1
			});
			//
			this.pictureBox.Dock = DockStyle.Fill;
			this.pictureBox.BackColor = Color.Gainsboro;
			// The image is read from a copy of the ImageEmpty bytes, so the stream works on its
			// own buffer.
			byte[] buffer = new byte[Root.ImageEmpty.Length];
			Root.ImageEmpty.CopyTo(buffer, 0);
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer))
			{
				// Passing true twice turns on embedded colour management and validates the image
				// data while loading.
				using (Image image = Image.FromStream(stream, true, true))
				{
					// The picture is redrawn into a new bitmap inside the using blocks, so the
					// background stays valid after the stream and the source image are disposed.
					Bitmap bitmap = new Bitmap(288, 216);
					bitmap.SetResolution(
						Root.ApplicationSettings.JpgSettings.ResolutionDpi,
						Root.ApplicationSettings.JpgSettings.ResolutionDpi);
					using (Graphics graphics = Graphics.FromImage(bitmap))
					{
						// SourceCopy overwrites pixels instead of blending them, and the other
						// settings choose the highest-quality scaling for the stretch to 288×216.
						graphics.CompositingMode = CompositingMode.SourceCopy;
						graphics.CompositingQuality = CompositingQuality.HighQuality;
						graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
						graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
						graphics.SmoothingMode = SmoothingMode.HighQuality;
						graphics.DrawImage(image, new RectangleF(0, 0, 288, 216),
							new RectangleF(0, 0, image.Width, image.Height),
							GraphicsUnit.Pixel);
					}
					this.pictureBox.BackgroundImage = bitmap;
				}
			}
			//
			this.pictureBox.BorderStyle = BorderStyle.FixedSingle;
			this.pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			//
			this.Width = 288;
			this.Dock = DockStyle.Left;
			// The groupBox, added last, docks to the top first, and the picture box fills the
			// space below it.
			this.Controls.AddRange(new Control[]
			{
				this.pictureBox,
				this.groupBox
			});
			//
			ResumeLayout(false);
		}
		//======================================================================
		// RadioButton1_CheckedChanged(Object, EventArgs)
		//======================================================================
		private void radioButton1_CheckedChanged(Object sender, EventArgs e)
		{
			if (this.radioButton1.Checked)
			{
				this.imageCount = 1;
			}
		}
		//======================================================================
		// RadioButton3_CheckedChanged(Object, EventArgs)
		//======================================================================
		private void radioButton3_CheckedChanged(Object sender, EventArgs e)
		{
			if (this.radioButton3.Checked)
			{
				this.imageCount = 3;
			}
		}
		//======================================================================
		// RadioButton5_CheckedChanged(Object, EventArgs)
		//======================================================================
		private void radioButton5_CheckedChanged(Object sender, EventArgs e)
		{
			if (this.radioButton5.Checked)
			{
				this.imageCount = 5;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public String LectionNumber
		{
			get
			{
				return this.label.Text;
			}
			set
			{
				this.label.Text = value;
			}
		}
		public int ImageCount
		{
			get
			{
				return this.imageCount;
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public void LoadImage(int FileIndex, String FilePath)
		{
			try
			{
				// A missing file is not an error; the current image is simply cleared.
				if (System.IO.File.Exists(FilePath) == true)
				{
					using (Image image = Image.FromFile(FilePath, true))
					{
						// The bitmap is sized to the whole panel, not to the picture box, which
						// then stretches it to its own area.
						Bitmap bitmap = new Bitmap(
							this.Size.Width, this.Size.Height);
						RectangleF src = new RectangleF(
							0, 0, image.Size.Width, image.Size.Height);
						RectangleF dst = new RectangleF(
							0, 0, this.Size.Width, this.Size.Height);
						using (Graphics graphics = Graphics.FromImage(bitmap))
						{
							graphics.DrawImage(image, dst, src, GraphicsUnit.Pixel);
							// A 16×16 white-smoke square in the top-left corner keeps the index
							// readable over the slide; the font is set in pixels to match that
							// size.
							graphics.FillRectangle(Brushes.WhiteSmoke, new RectangleF(
								1, 1, 16, 16));
							graphics.DrawString(FileIndex.ToString(), this.font,
								Brushes.Black, new PointF(1, 0));
						}
						// The new bitmap belongs to pictureBox from here on; the one it replaces
						// is disposed, and ClearImage disposes the last one.
						Image previous = this.pictureBox.Image;
						this.pictureBox.Image = bitmap;
						if (previous != null)
						{
							previous.Dispose();
						}
					}
				}
				else
				{
					this.ClearImage();
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				// A thread abort is passed on unchanged; any other failure, such as an unreadable
				// image, only clears the preview.
				throw;
			}
			catch (Exception)
			{
				this.ClearImage();
			}
		}
		//======================================================================
		// Public
		//======================================================================
		//
		public void ClearImage()
		{
			// With no image this does nothing; otherwise the image is disposed, the box is emptied
			// so the background shows, and a full garbage collection is forced.
			if (this.pictureBox.Image != null)
			{
				this.pictureBox.Image.Dispose();
				this.pictureBox.Image = null;
				GC.Collect();
			}
		}
	}
}
