using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
namespace LectionEncoder2
{
	/// <summary>
	/// Main window. It starts with only search and the lecture tree usable; the first click of
	/// button1 switches to the lecture list, the second starts building.
	/// </summary>
	public class FormMain : Form
	{
		private PanelSearch panelSearch = new PanelSearch();
		private Label label1 = new Label();
		internal LectionTreeView lectionTreeView = new LectionTreeView();
		private Splitter splitter1 = new Splitter();
		private PanelTop panelTop = new PanelTop();
		private Label label2 = new Label();
		private Button button1 = new Button(188, "Загрузить отмеченные лекции");
		private Label label5 = new Label();
		private ComboBox comboBox = new ComboBox();
		private Label label6 = new Label();
		private CheckBox checkBox1 = new CheckBox();
		private CheckBox checkBox2 = new CheckBox();
		private Panel panel1 = new Panel();
		private DirectoryPathPanel directoryPathPanel1 = new DirectoryPathPanel("WME(temp)");
		private DirectoryPathPanel directoryPathPanel2 = new DirectoryPathPanel("Назначение");
		private DirectoryPathPanel directoryPathPanel3 = new DirectoryPathPanel("Назначение(7z)");
		private Label label3 = new Label();
		private LectionView lectionView = new LectionView();
		private Label label4 = new Label();
		private PanelBottom panelBottom = new PanelBottom();
		public FormMain()
		{
			base.SuspendLayout();
			this.Text = "LectionEncoder™ 2";
			this.StartPosition = FormStartPosition.CenterScreen;
			base.Size = new System.Drawing.Size(640, 480);
			base.MinimumSize = base.Size;
			base.Padding = new System.Windows.Forms.Padding(2);
			this.panelSearch.TabIndex = 0;
			this.panelSearch.LectionLoad += new LectionLoadHandler(this.panelSearch_LectionLoad);
			this.panelSearch.LectionSearch += new LectionSearchHandler(this.panelSearch_LectionSearch);
			this.label1.Text = string.Empty;
			this.label1.Height = 4;
			this.label1.Dock = DockStyle.Top;
			this.lectionTreeView.TabIndex = 1;
			this.lectionTreeView.AfterSelect += new TreeViewEventHandler(this.lectionTreeView_AfterSelect);
			this.splitter1.DoubleClick += new EventHandler(this.splitter_DoubleClick);
			this.panelTop.Enabled = false;
			this.label2.Text = string.Empty;
			this.label2.Dock = DockStyle.Top;
			this.label2.Height = 4;
			this.comboBox.Visible = false;
			this.comboBox.Dock = DockStyle.Left;
			this.comboBox.Width = 220;
			this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// One ProfileItem per profile in WmaSettings, numbered from 0 in document order, so
			// ProfileIndex in the settings is a position in that list.
			ArrayList arrayList = new ArrayList();
			int num = 0;
			foreach (XmlElement profile in Root.ApplicationSettings.WmaSettings.Profiles)
			{
				arrayList.Add(new ProfileItem(num++, profile));
			}
			this.comboBox.DataSource = (ProfileItem[])arrayList.ToArray(typeof(ProfileItem));
			this.comboBox.ValueMember = "Index";
			this.comboBox.DisplayMember = "Description";
			this.checkBox1.Visible = false;
			this.checkBox1.Text = "ussf-меню";
			this.checkBox1.Dock = DockStyle.Left;
			this.checkBox1.Width = 80;
			this.checkBox1.Checked = Root.ApplicationSettings.UssfSettings.GenerateNew;
			this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
			this.checkBox2.Visible = false;
			// checkBox2 only makes sense when checkBox1 is on; checkBox1_CheckedChanged keeps this
			// in step later.
			this.checkBox2.Enabled = this.checkBox1.Checked;
			this.checkBox2.Text = "если есть в каталоге";
			this.checkBox2.Dock = DockStyle.Left;
			this.checkBox2.Width = 240;
			this.checkBox2.Checked = Root.ApplicationSettings.UssfSettings.GenerateExists;
			this.checkBox2.CheckedChanged += new EventHandler(this.checkBox2_CheckedChanged);
			this.label5.Text = string.Empty;
			this.label5.Dock = DockStyle.Left;
			this.label5.Width = 4;
			this.label6.Visible = false;
			this.label6.Text = string.Empty;
			this.label6.Dock = DockStyle.Left;
			this.label6.Width = 4;
			this.button1.Dock = DockStyle.Left;
			this.button1.Click += new EventHandler(this.button1_Click);
			this.panel1.Enabled = false;
			this.panel1.Height = 22;
			this.panel1.Dock = DockStyle.Top;
			// Controls docked to the left are laid out from the end of the array, so button1 sits
			// leftmost and checkBox2 rightmost.
			this.panel1.Controls.AddRange(new Control[]
			{
				this.checkBox2,
				this.checkBox1,
				this.label6,
				this.comboBox,
				this.label5,
				this.button1
			});
			this.directoryPathPanel1.Enabled = false;
			this.directoryPathPanel1.DirectoryPath = Root.ApplicationSettings.DirectoryWMETemp;
			this.directoryPathPanel1.DirectorySelect += new EventHandler(this.directoryPathPanel1_DirectorySelect);
			this.directoryPathPanel2.Enabled = false;
			this.directoryPathPanel2.DirectoryPath = Root.ApplicationSettings.DirectoryDestination;
			this.directoryPathPanel2.DirectorySelect += new EventHandler(this.directoryPathPanel2_DirectorySelect);
			this.directoryPathPanel3.Enabled = false;
			this.directoryPathPanel3.DirectoryPath = Root.ApplicationSettings.Directory7z;
			this.directoryPathPanel3.DirectorySelect += new EventHandler(this.directoryPathPanel3_DirectorySelect);
			this.label3.Text = string.Empty;
			this.label3.Height = 4;
			this.label3.Dock = DockStyle.Top;
			this.lectionView.Visible = false;
			this.lectionView.TabIndex = 2;
			this.lectionView.SelectedIndexChanged += new EventHandler(this.lectionView_SelectedIndexChanged);
			this.label4.Text = string.Empty;
			this.label4.Height = 4;
			this.label4.Dock = DockStyle.Bottom;
			this.label4.Visible = false;
			this.panelBottom.Visible = false;
			this.Icon = Root.LoadIcon("LectionEncoder2.ico");
			// Docking is resolved from the last control added, so panelSearch takes the top edge
			// first and lectionView, added first, fills what remains.
			this.Controls.AddRange(new Control[]
			{
				this.lectionView,
				this.label4,
				this.panelBottom,
				this.directoryPathPanel3,
				this.directoryPathPanel2,
				this.directoryPathPanel1,
				this.label3,
				this.panel1,
				this.label2,
				this.panelTop,
				this.splitter1,
				this.lectionTreeView,
				this.label1,
				this.panelSearch
			});
			base.ResumeLayout(false);
		}
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			this.checkBox2.Enabled = this.checkBox1.Checked;
			// Turning checkBox1 off also clears checkBox2, which in turn clears GenerateExists
			// through its handler.
			if (!this.checkBox1.Checked)
			{
				this.checkBox2.Checked = false;
			}
			Root.ApplicationSettings.GenerateNew = this.checkBox1.Checked;
		}
		private void checkBox2_CheckedChanged(object sender, EventArgs e)
		{
			Root.ApplicationSettings.GenerateExists = this.checkBox2.Checked;
		}
		private void directoryPathPanel1_DirectorySelect(object sender, EventArgs e)
		{
			Root.ApplicationSettings.DirectoryWMETemp = this.directoryPathPanel1.DirectoryPath;
		}
		private void directoryPathPanel2_DirectorySelect(object sender, EventArgs e)
		{
			Root.ApplicationSettings.DirectoryDestination = this.directoryPathPanel2.DirectoryPath;
		}
		private void directoryPathPanel3_DirectorySelect(object sender, EventArgs e)
		{
			Root.ApplicationSettings.Directory7z = this.directoryPathPanel3.DirectoryPath;
		}
		/// <summary>
		/// Keeps the window style of the 7z process in line with the form: hidden while minimized,
		/// normal otherwise. Any failure is swallowed.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			try
			{
				if (base.WindowState == FormWindowState.Minimized)
				{
					Root._7zProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				}
				else
				{
					Root._7zProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				}
			}
			catch
			{
			}
		}
		private void splitter_DoubleClick(object sender, EventArgs e)
		{
			this.lectionTreeView.Width = 332;
		}
		/// <summary>
		/// Search is disabled while the menu loads. The remaining panels are enabled only when the
		/// tree holds at least one node, so an empty or failed load leaves them off.
		/// </summary>
		private void panelSearch_LectionLoad(string LectionType, string UssfMenuFilePath)
		{
			this.panelSearch.Enabled = false;
			this.lectionTreeView.LectionLoad(LectionType, UssfMenuFilePath);
			this.panelSearch.Enabled = true;
			if (this.lectionTreeView.Nodes.Count == 0)
			{
				return;
			}
			this.panelTop.Enabled = true;
			this.panel1.Enabled = true;
			this.directoryPathPanel1.Enabled = true;
			this.directoryPathPanel2.Enabled = true;
			this.directoryPathPanel3.Enabled = true;
			this.lectionTreeView.Focus();
			this.lectionTreeView.SelectedNode = this.lectionTreeView.Nodes[0];
		}
		/// <summary>
		/// Ticks every lecture under the top node whose text equals LectionType whose number is in
		/// Numbers, expanding its path. Only a lecture matching Numbers[0] becomes selected;
		/// numbers with no match are ignored.
		/// </summary>
		private void panelSearch_LectionSearch(string LectionType, int[] Numbers)
		{
			foreach (TreeNode treeNode in this.lectionTreeView.Nodes)
			{
				if (treeNode.Text == LectionType)
				{
					foreach (TreeNode treeNode2 in treeNode.Nodes)
					{
						foreach (LectionNode lectionNode in treeNode2.Nodes)
						{
							if (Array.IndexOf(Numbers, lectionNode.LectionNumber) >= 0)
							{
								lectionNode.Checked = true;
								treeNode.Expand();
								treeNode2.Expand();
								lectionNode.Expand();
								if (lectionNode.LectionNumber == Numbers[0])
								{
									this.lectionTreeView.SelectedNode = lectionNode;
									this.lectionTreeView.Focus();
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// The button text is the state: the first click shows the ticked lectures for review, the
		/// second starts building. Any other text does nothing but the final focus step.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			if (this.button1.Text == "Загрузить отмеченные лекции")
			{
				base.SuspendLayout();
				this.panel1.Enabled = false;
				this.panelSearch.Visible = false;
				this.label1.Visible = false;
				this.lectionTreeView.Visible = false;
				this.splitter1.Visible = false;
				this.panelTop.SetVisible();
				this.directoryPathPanel3.Visible = false;
				this.directoryPathPanel2.Visible = false;
				this.directoryPathPanel1.Visible = false;
				this.lectionView.Visible = true;
				this.checkBox2.Visible = true;
				this.checkBox1.Visible = true;
				this.label6.Visible = true;
				this.comboBox.Visible = true;
				base.ResumeLayout(true);
				this.lectionView.LectionLoad(this.lectionTreeView);
				this.button1.Text = "Запустить отмеченные лекции";
				this.panel1.Enabled = true;
			}
			else if (this.button1.Text == "Запустить отмеченные лекции")
			{
				// The preview worker in panelTop is stopped before building so it no longer
				// runs alongside the build threads.
				this.panelTop.ThreadAbort();
				this.panel1.Enabled = false;
				this.panelTop.Visible = false;
				this.label2.Visible = false;
				this.panel1.Visible = false;
				this.label4.Visible = true;
				this.panelBottom.Visible = true;
				this.lectionView.StartBuild(this.lectionTreeView);
				this.panel1.Enabled = true;
			}
			// Selects the first row so its messages appear; with an empty list nothing is
			// selected.
			if (this.lectionView.Items.Count == 0)
			{
				return;
			}
			this.lectionView.Focus();
			this.lectionView.Items[0].Selected = true;
			this.lectionView.Items[0].Focused = true;
		}
		private void lectionTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (this.lectionTreeView.SelectedNode != null)
			{
				// Queues the selected node for the preview panel; a null selection is skipped.
				this.panelTop.Enqueue(this.lectionTreeView.SelectedNode);
			}
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.panelSearch.SetValueDefault();
			// The handler is attached only after the saved index is restored, so setting it here
			// does not write ProfileIndex back to the settings.
			this.comboBox.SelectedIndex = Root.ApplicationSettings.ProfileIndex;
			this.comboBox.SelectedIndexChanged += new EventHandler(this.comboBox_SelectedIndexChanged);
			GC.Collect();
		}
		private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			Root.ApplicationSettings.ProfileIndex = this.comboBox.SelectedIndex;
		}
		private void lectionView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.lectionView.SelectedItems.Count == 0)
			{
				return;
			}
			LectionItem lectionItem = (LectionItem)this.lectionView.SelectedItems[0];
			// While panelTop is visible (before building) the item also goes to the preview queue;
			// afterwards only its messages are shown, in panelBottom.
			if (this.panelTop.Visible)
			{
				this.panelTop.Enqueue(lectionItem.LectionNode);
				this.panelTop.WriteMessages(lectionItem.Messages);
				return;
			}
			this.panelBottom.WriteMessages(lectionItem.Messages);
		}
	}
}
