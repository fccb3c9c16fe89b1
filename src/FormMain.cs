/*
 * Builds the main window and drives its two-stage workflow. A lection menu chosen in PanelSearch
 * is loaded into lectionTreeView, which unlocks the settings rows, and number searches check
 * lections in that tree. The first click of button1 swaps the tree for lectionView, filled from
 * the checked nodes. The second click starts the build and shows panelBottom. Option and directory
 * changes are written straight to Root.ApplicationSettings. Tree or list selections are passed to
 * panelTop.Enqueue while panelTop is visible.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
namespace LectionEncoder2
{
	public class FormMain : Form
	{
		private PanelSearch panelSearch = new PanelSearch();
		private Label label1 = new Label();
		internal LectionTreeView lectionTreeView = new LectionTreeView();
		private Splitter splitter1 = new Splitter();
		private PanelTop panelTop = new PanelTop();
		private Label label2 = new Label();
		/// <summary>
		/// The caption doubles as button1's state: button1_Click compares it with this text and
		/// with the second caption to pick a stage, so the strings must match exactly.
		/// </summary>
		private Button button1 = new Button(188, "Загрузить отмеченные лекции");
		private Label label5 = new Label();
		private ComboBox comboBox = new ComboBox();
		private Label label6 = new Label();
		private CheckBox checkBoxGenerateNew = new CheckBox();
		private CheckBox checkBoxGenerateExists = new CheckBox();
		private Panel panel1 = new Panel();
		private DirectoryPathPanel directoryPathPanelWMETemp = new DirectoryPathPanel("WME(temp)");
		private DirectoryPathPanel directoryPathPanelDestination = new DirectoryPathPanel("Назначение");
		private DirectoryPathPanel directoryPathPanel7z = new DirectoryPathPanel("Назначение(7z)");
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
			// The top panel, the settings row and the three directory panels start disabled;
			// panelSearch_LectionLoad enables them only after a menu loads at least one tree node.
			this.panelTop.Enabled = false;
			this.label2.Text = string.Empty;
			this.label2.Dock = DockStyle.Top;
			this.label2.Height = 4;
			// The profile box, both ussf options and label6 stay hidden beside button1 until the
			// first click of button1 shows them.
			this.comboBox.Visible = false;
			this.comboBox.Dock = DockStyle.Left;
			this.comboBox.Width = 220;
			this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// Each profile element gets its position in Profiles as Index (the first 0, the second
			// 1 and so on), so the saved ProfileIndex, taken from the combo's SelectedIndex,
			// refers to the same position.
			ArrayList profileItems = new ArrayList();
			int index = 0;
			foreach (XmlElement profile in Root.ApplicationSettings.WmaSettings.Profiles)
			{
				profileItems.Add(new ProfileItem(index++, profile));
			}
			// The typed array is bound as DataSource; the combo shows Description and uses Index
			// as the value.
			this.comboBox.DataSource = (ProfileItem[])profileItems.ToArray(typeof(ProfileItem));
			this.comboBox.ValueMember = "Index";
			this.comboBox.DisplayMember = "Description";
			this.checkBoxGenerateNew.Visible = false;
			this.checkBoxGenerateNew.Text = "ussf-меню";
			this.checkBoxGenerateNew.Dock = DockStyle.Left;
			this.checkBoxGenerateNew.Width = 80;
			this.checkBoxGenerateNew.Checked = Root.ApplicationSettings.UssfSettings.GenerateNew;
			this.checkBoxGenerateNew.CheckedChanged += new EventHandler(this.checkBoxGenerateNew_CheckedChanged);
			this.checkBoxGenerateExists.Visible = false;
			// checkBoxGenerateExists only makes sense when checkBoxGenerateNew is on;
			// checkBoxGenerateNew_CheckedChanged keeps this in step later.
			this.checkBoxGenerateExists.Enabled = this.checkBoxGenerateNew.Checked;
			this.checkBoxGenerateExists.Text = "если есть в каталоге";
			this.checkBoxGenerateExists.Dock = DockStyle.Left;
			this.checkBoxGenerateExists.Width = 240;
			this.checkBoxGenerateExists.Checked = Root.ApplicationSettings.UssfSettings.GenerateExists;
			this.checkBoxGenerateExists.CheckedChanged += new EventHandler(this.checkBoxGenerateExists_CheckedChanged);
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
			// leftmost and checkBoxGenerateExists rightmost.
			this.panel1.Controls.AddRange(new Control[]
			{
				this.checkBoxGenerateExists,
				this.checkBoxGenerateNew,
				this.label6,
				this.comboBox,
				this.label5,
				this.button1
			});
			this.directoryPathPanelWMETemp.Enabled = false;
			// Each directory panel starts from its saved path and writes the user's new choice
			// back through its DirectorySelect handler.
			this.directoryPathPanelWMETemp.DirectoryPath = Root.ApplicationSettings.DirectoryWMETemp;
			this.directoryPathPanelWMETemp.DirectorySelect += new EventHandler(this.directoryPathPanelWMETemp_DirectorySelect);
			this.directoryPathPanelDestination.Enabled = false;
			this.directoryPathPanelDestination.DirectoryPath = Root.ApplicationSettings.DirectoryDestination;
			this.directoryPathPanelDestination.DirectorySelect += new EventHandler(this.directoryPathPanelDestination_DirectorySelect);
			this.directoryPathPanel7z.Enabled = false;
			this.directoryPathPanel7z.DirectoryPath = Root.ApplicationSettings.Directory7z;
			this.directoryPathPanel7z.DirectorySelect += new EventHandler(this.directoryPathPanel7z_DirectorySelect);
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
			// Docking is laid out from the end of the array, so panelSearch claims its edge first,
			// and lectionView, first in the array, is placed last into the space the others leave.
			this.Controls.AddRange(new Control[]
			{
				this.lectionView,
				this.label4,
				this.panelBottom,
				this.directoryPathPanel7z,
				this.directoryPathPanelDestination,
				this.directoryPathPanelWMETemp,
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
		private void checkBoxGenerateNew_CheckedChanged(object sender, EventArgs e)
		{
			this.checkBoxGenerateExists.Enabled = this.checkBoxGenerateNew.Checked;
			// Turning checkBoxGenerateNew off also clears checkBoxGenerateExists, which in turn
			// clears GenerateExists through its handler.
			if (!this.checkBoxGenerateNew.Checked)
			{
				this.checkBoxGenerateExists.Checked = false;
			}
			Root.ApplicationSettings.GenerateNew = this.checkBoxGenerateNew.Checked;
		}
		private void checkBoxGenerateExists_CheckedChanged(object sender, EventArgs e)
		{
			Root.ApplicationSettings.GenerateExists = this.checkBoxGenerateExists.Checked;
		}
		private void directoryPathPanelWMETemp_DirectorySelect(object sender, EventArgs e)
		{
			Root.ApplicationSettings.DirectoryWMETemp = this.directoryPathPanelWMETemp.DirectoryPath;
		}
		private void directoryPathPanelDestination_DirectorySelect(object sender, EventArgs e)
		{
			Root.ApplicationSettings.DirectoryDestination = this.directoryPathPanelDestination.DirectoryPath;
		}
		private void directoryPathPanel7z_DirectorySelect(object sender, EventArgs e)
		{
			Root.ApplicationSettings.Directory7z = this.directoryPathPanel7z.DirectoryPath;
		}
		protected override void OnResize(EventArgs e)
		{
			// Minimizing sets the 7z process to start hidden, and any other state sets it to start
			// normally; StartInfo is read when a process starts, so only later runs follow it. Any
			// exception here is swallowed so it cannot interrupt the resize.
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
			// A double-click on the splitter puts the tree back to a fixed width of 332 pixels.
			this.lectionTreeView.Width = 332;
		}
		private void panelSearch_LectionLoad(string LectionType, string UssfMenuFilePath)
		{
			// The search panel is disabled while the tree loads so no second load or search starts
			// midway, and it is re-enabled even when nothing loaded so another file can be tried.
			this.panelSearch.Enabled = false;
			this.lectionTreeView.LectionLoad(LectionType, UssfMenuFilePath);
			this.panelSearch.Enabled = true;
			// An empty tree leaves all other panels disabled.
			if (this.lectionTreeView.Nodes.Count == 0)
			{
				return;
			}
			this.panelTop.Enabled = true;
			this.panel1.Enabled = true;
			this.directoryPathPanelWMETemp.Enabled = true;
			this.directoryPathPanelDestination.Enabled = true;
			this.directoryPathPanel7z.Enabled = true;
			this.lectionTreeView.Focus();
			// Selecting the first node raises AfterSelect, which queues that node to panelTop.
			this.lectionTreeView.SelectedNode = this.lectionTreeView.Nodes[0];
		}
		private void panelSearch_LectionSearch(string LectionType, int[] Numbers)
		{
			// Walks exactly three levels: root nodes whose Text equals the type, their children,
			// and those children's nodes taken as LectionNode. Each lection whose number is in
			// Numbers is checked and its path expanded, and nothing is unchecked, so repeated
			// searches add up. Only the match equal to Numbers[0] is selected: for {12, 5} both
			// are checked and 12 gets the selection. PanelSearch raises this event only with at
			// least one number.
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
		private void button1_Click(object sender, EventArgs e)
		{
			// First stage: hides the search bar, tree and directory panels, then shows lectionView
			// with the profile and ussf options. It fills lectionView from the tree and changes
			// the caption, so the next click runs the second stage.
			if (this.button1.Text == "Загрузить отмеченные лекции")
			{
				base.SuspendLayout();
				// panel1 is disabled while each stage runs, so button1 cannot be clicked again
				// until the stage returns.
				this.panel1.Enabled = false;
				this.panelSearch.Visible = false;
				this.label1.Visible = false;
				this.lectionTreeView.Visible = false;
				this.splitter1.Visible = false;
				this.panelTop.SetVisible();
				this.directoryPathPanel7z.Visible = false;
				this.directoryPathPanelDestination.Visible = false;
				this.directoryPathPanelWMETemp.Visible = false;
				this.lectionView.Visible = true;
				this.checkBoxGenerateExists.Visible = true;
				this.checkBoxGenerateNew.Visible = true;
				this.label6.Visible = true;
				this.comboBox.Visible = true;
				base.ResumeLayout(true);
				this.lectionView.LectionLoad(this.lectionTreeView);
				this.button1.Text = "Запустить отмеченные лекции";
				this.panel1.Enabled = true;
			}
			else if (this.button1.Text == "Запустить отмеченные лекции")
			{
				// Second stage: panelTop's ThreadAbort is called before that panel hides. The
				// settings row holding button1 is hidden and stays hidden, so no further click can
				// happen. panelBottom then takes over messages while lectionView.StartBuild runs
				// on the tree.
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
			// Both stages end by selecting and focusing the first list item, if any; the selection
			// raises lectionView_SelectedIndexChanged, which shows that item's messages.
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
			// With no selected node nothing is queued.
			if (this.lectionTreeView.SelectedNode != null)
			{
				this.panelTop.Enqueue(this.lectionTreeView.SelectedNode);
			}
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Selects the first lection type so PanelSearch has a SelectedItem before any file is
			// opened.
			this.panelSearch.SetValueDefault();
			// The saved profile is restored before the handler is attached, so restoring it does
			// not write ProfileIndex back; only later user changes are saved.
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
			// Only the first selected item is used.
			LectionItem lectionItem = (LectionItem)this.lectionView.SelectedItems[0];
			// panelTop stays visible until the second stage of button1_Click hides it. Before
			// that, a selection queues the item's lection node to panelTop and shows its messages
			// there; afterwards the messages go to panelBottom.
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
