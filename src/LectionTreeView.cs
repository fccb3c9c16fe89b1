/*
 * Shows a checkable tree of lecture menus: one root node per menu file, green block nodes under it
 * and LectionNode leaves under each block. LectionLoad reads a semicolon-separated menu file on
 * the UI thread, shows a waiting label while it works and preselects lectures from each node's
 * LectionPreBuild1Ok value. SaveMenu may be called from another thread; it marshals to the
 * control's thread and writes each root back as a menu file in the "@"-and-header layout that
 * LectionLoad parses. The overrides keep check marks consistent between parents and children, fold
 * subtrees on collapse and change how Home, Left and Right move the selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LectionEncoder2
{
	public class LectionTreeView : TreeView
	{
		#region Объявления

		/// <summary>
		/// Set while OnAfterCheck unchecks ancestors, so that the AfterCheck events those changes
		/// raise do not also uncheck each ancestor's other children.
		/// </summary>
		private bool				LockFlag;
		/// <summary>
		/// Сообщение об ожидании.
		/// </summary>
		public	Label				labelMessage					= new Label();

		#endregion Объявления

		#region Конструктор/деструктор

		/// <summary>
		/// Инициализация компонента TreeView.
		/// </summary>
		public LectionTreeView()
		{
			SuspendLayout();

			#region Дизайн

			this.BackColor		= Color.WhiteSmoke;
			this.BorderStyle	= BorderStyle.FixedSingle;
			// Check boxes must stay on, because OnAfterCheck and the preselection in LectionLoad
			// both depend on them.
			this.CheckBoxes		= true;
			this.Dock			= DockStyle.Left;
			this.HideSelection	= false;
			this.Width			= 332;

			// The label is a child control in the tree's top-left corner and stays hidden until
			// LectionLoad shows it.
			this.labelMessage.Visible		= false;
			this.labelMessage.BorderStyle	= BorderStyle.FixedSingle;
			this.labelMessage.Text			= "Идет загрузка. Ждите...";
			this.labelMessage.BackColor		= Color.MistyRose;
			this.labelMessage.ForeColor		= Color.DarkRed;
			this.labelMessage.TextAlign		= ContentAlignment.MiddleCenter;
			this.labelMessage.SetBounds(2,2,136,18);
			this.Controls.AddRange(new Control[] {labelMessage});

			#endregion Дизайн

			ResumeLayout(false);
		} // LectionTreeView
		#endregion Конструктор/деструктор

		#region Методы класса

		/// <summary>
		/// Загружает лекции в меню.
		/// </summary>
		/// <param name="LectionType">Тип лекции.</param>
		/// <param name="UssfMenuFilePath">Путь до файла меню.</param>
		public void LectionLoad(string LectionType,string UssfMenuFilePath)
		{
			#region Первоначальный запуск

			this.labelMessage.Visible = true;
			// Pending messages are pumped a few times so the waiting label is painted before the
			// file is read synchronously on this thread, which blocks painting until the load
			// ends.
			for (int i = 0;i < 7;i++)
			{
				Application.DoEvents();
			}
			#endregion Первоначальный запуск

			StreamReader streamReader = null;

			try
			{
				string menuLectureLine = null;

				TreeNode treeNodeMenu = new TreeNode(LectionType);
				TreeNode treeNodeStructure = null;

				// The root node keeps the menu file's directory in Tag, and the "test" folder
				// below is looked for there.
				treeNodeMenu.Tag = Path.GetDirectoryName(UssfMenuFilePath);
				treeNodeMenu.ForeColor = Color.DarkRed;
				treeNodeMenu.Expand();

				#region Чтение меню

				// A byte-order mark in the file is honoured when present; otherwise the configured
				// encoding decodes it.
				streamReader = new StreamReader(UssfMenuFilePath,Root.ApplicationSettings.UssfSettings.EncodingTry,true,8192);

				string tempTestPath = Path.Combine(
					(string)treeNodeMenu.Tag,
					"test");
				bool tempTestPathExists = Directory.Exists(tempTestPath);

				string[] menuLectureProperties;

				while ((menuLectureLine = streamReader.ReadLine()) != null)
				{
					// The whole line is trimmed and every run of spaces is reduced to one before
					// splitting.
					menuLectureLine = menuLectureLine.Trim();

					while (menuLectureLine.IndexOf("  ") > -1)
					{
						menuLectureLine = menuLectureLine.Replace("  "," ");
					}

					// Blank lines and the "@" separator lines that SaveMenuCrossThread writes
					// before each block are skipped.
					if (menuLectureLine != string.Empty && menuLectureLine !="@")
					{
						menuLectureProperties = menuLectureLine.Split(';');

						// Only the first field is normalized: spaces just inside parentheses are
						// removed, and a period before an opening parenthesis becomes a space.
						menuLectureProperties[0] = menuLectureProperties[0].Replace(". (", " (");
						menuLectureProperties[0] = menuLectureProperties[0].Replace("( ", "(");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(") .", ").");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(" )", ")");

						// Spaces on both sides of each mark are stripped twice, then one trailing
						// space is added; "1 .Intro" becomes "1.Intro" and then "1. Intro", and
						// "Intro , part" becomes "Intro,part" and then "Intro, part".
						menuLectureProperties[0] = menuLectureProperties[0].Replace(". ", ".");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(" .", ".");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(". ", ".");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(" .", ".");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(".", ". ");

						menuLectureProperties[0] = menuLectureProperties[0].Replace(", ", ",");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(" ,", ",");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(", ", ",");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(" ,", ",");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(",", ", ");

						menuLectureProperties[0] = menuLectureProperties[0].Replace("; ", ";");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(" ;", ";");
						menuLectureProperties[0] = menuLectureProperties[0].Replace("; ", ";");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(" ;", ";");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(";", "; ");

						menuLectureProperties[0] = menuLectureProperties[0].Replace(": ", ":");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(" :", ":");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(": ", ":");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(" :", ":");
						menuLectureProperties[0] = menuLectureProperties[0].Replace(":", ": ");

						// One final pass turns any remaining double space into a single one.
						menuLectureProperties[0] = menuLectureProperties[0].Replace("  "," ");

						// The field count decides the line kind: one field is a block header, two
						// are a lecture title and its path, and any other count is ignored.
						switch (menuLectureProperties.Length)
						{
							#region Блок лекций

							case 1:
								// A new header closes the previous block, which joins the menu
								// only if it holds at least one lecture.
								if (treeNodeStructure != null && treeNodeStructure.Nodes.Count > 0)
								{
									treeNodeMenu.Nodes.Add(treeNodeStructure);
								}

								string menuLectureBlockLine = menuLectureProperties[0].Trim();

								// A trailing period is dropped and the first letter is
								// upper-cased, so "basics." is shown as "Basics".
								if (menuLectureBlockLine.EndsWith("."))
								{
									menuLectureBlockLine = menuLectureBlockLine.Substring(0, menuLectureBlockLine.Length - 1);
								}

								treeNodeStructure = new TreeNode(
									menuLectureBlockLine.Substring(0, 1).ToUpper() + menuLectureBlockLine.Substring(1));
								treeNodeStructure.ForeColor = Color.DarkGreen;
								break;

							#endregion Блок лекций

							#region Лекция

							case 2:
								// The lecture joins the most recent block, with its first letter
								// upper-cased the same way.
								treeNodeStructure.Nodes.Add(
									new LectionNode(
										menuLectureProperties[0].Substring(0, 1).ToUpper() +menuLectureProperties[0].Substring(1),
										menuLectureProperties[1],
										tempTestPathExists));
								break;
							#endregion Лекция

							default:
								break;
						}
					}
				}

				// The last block has no header after it, so it is added here under the same
				// non-empty rule.
				if (treeNodeStructure != null && treeNodeStructure.Nodes.Count > 0)
				{
					treeNodeMenu.Nodes.Add(treeNodeStructure);
				}

				foreach (TreeNode treeNodeBlockLoop in treeNodeMenu.Nodes)
				{
					// PreBuild1 runs on every lecture of a block before the gray test below reads
					// their colours.
					foreach (LectionNode lectionNode in treeNodeBlockLoop.Nodes)
					{
						lectionNode.PreBuild1();
					}

					// A block turns gray only when every one of its lectures is gray.
					bool allGray = true;

					foreach (LectionNode lectionNode in treeNodeBlockLoop.Nodes)
					{
						allGray &= (lectionNode.ForeColor == Color.Gray);
					}

					if (allGray)
					{
						treeNodeBlockLoop.ForeColor = Color.Gray;
					}
				}

				// The root is attached before the check marks are set, so each Checked change
				// passes through OnAfterCheck, which can then check a block or the root once all
				// of its lectures are checked.
				Nodes.Add(treeNodeMenu);

				foreach (TreeNode treeNodeTemp in treeNodeMenu.Nodes)
				{
					foreach (LectionNode treeNodeTemp2 in treeNodeTemp.Nodes)
					{
						treeNodeTemp2.Checked = treeNodeTemp2.LectionPreBuild1Ok;
					}
				}
				#endregion Чтение меню
			}
			finally
			{
				// This runs even when reading fails: it hides the label and closes the reader,
				// ignoring any error from Close.
				this.labelMessage.Visible = false;
				try
				{
					if (streamReader != null)
					{
						streamReader.Close();
						streamReader = null;
					}
				}
				catch {}
			}
		} // LectionLoad

		/// <summary>
		/// Осуществляет запись меню.
		/// </summary>
		public void SaveMenu()
		{
			// Control.Invoke runs the write on the thread that owns the tree and waits for it to
			// finish, so SaveMenu can be called from a worker thread.
			Invoke(new LectionItem.ProcessHandler(SaveMenuCrossThread));
		} // SaveMenu

		/// <summary>
		/// Осуществляет запись меню.
		/// </summary>
		private void SaveMenuCrossThread()
		{
			// With GenerateNew off no file is written, but the completion message at the end still
			// appears.
			if (Root.ApplicationSettings.GenerateNew)
			{
				#region Запись меню

				foreach (TreeNode treeNodeMenu in this.Nodes)
				{
					string menu = string.Empty;

					foreach(TreeNode treeNodeStructure in treeNodeMenu.Nodes)
					{
						int lectionCount = 0;
						StringWriter blockLectures = new StringWriter();

						// Each block starts with "@" and its title, which LectionLoad reads back
						// as a separator and a one-field header.
						blockLectures.WriteLine("@");
						blockLectures.WriteLine(treeNodeStructure.Text);

						foreach (LectionNode lectionNode in treeNodeStructure.Nodes)
						{
							// Paths are built from the lecture type and its four-digit number:
							// type "A" with number 12 gives folder "A0012" and the entry
							// "A0012\A0012.ussf" on Windows.
							string tempDir = string.Format(
								"{0}{1:0000}",
								lectionNode.LectionType,
								lectionNode.LectionNumber);

							string tempUssf = string.Format(
								"{0}{1:0000}.ussf",
								lectionNode.LectionType,
								lectionNode.LectionNumber);

							string tempDirUssf = Path.Combine(
								tempDir,
								tempUssf);

							// With GenerateExists on, a lecture is listed only if its archive, for
							// example A0012.7z, exists in Directory7z.
							if (Root.ApplicationSettings.UssfSettings.GenerateExists)
							{
								string temp7z = string.Format(
									"{0}{1:0000}.7z",
									lectionNode.LectionType,
									lectionNode.LectionNumber);

								string tempPath = Path.Combine(Root.ApplicationSettings.Directory7z, temp7z);

								if (File.Exists(tempPath))
								{
									// The line holds the number, title and path, for example
									// "0012. Intro;A0012\A0012.ussf", which gives two fields when
									// split on the semicolon.
									blockLectures.WriteLine(
										"{0:0000}. {1};{2}",
										lectionNode.LectionNumber,
										lectionNode.Text,
										tempDirUssf);

									lectionCount++;
								}
							}
							else
							{
								blockLectures.WriteLine(
									"{0:0000}. {1};{2}",
									lectionNode.LectionNumber,
									lectionNode.Text,
									tempDirUssf);

								lectionCount++;
							}
						}

						blockLectures.Close();
						// Under GenerateExists a block with no listed lecture is left out
						// entirely; otherwise every block is written, including an empty one.
						if (Root.ApplicationSettings.UssfSettings.GenerateExists)
						{
							if (lectionCount > 0)
							{
								menu += blockLectures.ToString();
							}
						}
						else
						{
							menu += blockLectures.ToString();
						}
					}

					// The file is named after the root node's text, so a root titled "X" is
					// written to "menu-X.ussf" in Directory7z.
					string tempMenu = string.Format(
										"menu-{0}.ussf",
										treeNodeMenu.Text);

					string tempMenuPath = Path.Combine(Root.ApplicationSettings.Directory7z, tempMenu);

					FileInfo fileInfo = new FileInfo(tempMenuPath);
					// A file left read-only by an earlier save is first made writable so that
					// WriteAllText can overwrite it.
					if (fileInfo.Exists)
					{
						fileInfo.Attributes = FileAttributes.Normal;
					}

					File.WriteAllText(tempMenuPath, menu,Root.ApplicationSettings.AllSettings.EncodingOut);
					fileInfo.Refresh();
					fileInfo.Attributes = FileAttributes.ReadOnly | FileAttributes.Archive;
				}
				#endregion Запись меню
			}

			MessageBox.Show("Процесс перекодирования завершен.", "LectionEncoder™ 2",MessageBoxButtons.OK, MessageBoxIcon.Information);
		} // SaveMenuCrossThread
		#endregion Методы класса

		#region Перегрузки

		#region События

		/// <summary>
		/// Закрывает за собой ветви при возврате в блок.
		/// </summary>
		/// <param name="e">Дополнительныы аргументы объекта.</param>
		protected override void OnAfterCollapse(TreeViewEventArgs e)
		{
			// Collapsing a node also collapses each child that has children of its own, so the
			// subtree is folded when the node is opened again; any error is ignored.
			try
			{
				foreach (TreeNode treeNodeEmbedded in e.Node.Nodes)
				{
					if (treeNodeEmbedded.Nodes.Count > 0)
					{
						treeNodeEmbedded.Collapse();
					}
				}
			}
			catch {}
		} // OnAfterCollapse

		/// <summary>
		/// Поддержка взаимного выбора узлов.
		/// </summary>
		/// <param name="e">Дополнительныы аргументы объекта.</param> 
		protected override void OnAfterCheck(TreeViewEventArgs e)
		{
			TreeNode parent = null;
			bool editionCondition = true;

			base.OnAfterCheck(e);

			try
			{
				// Checking a node checks all of its children, and each of those changes raises
				// this handler again, so the check spreads down the whole subtree.
				if (e.Node.Checked)
				{
					foreach (TreeNode treeNodeEmbedded in e.Node.Nodes)
					{
						treeNodeEmbedded.Checked = true;
					}

					// When every sibling is now checked the parent is checked as well, which
					// repeats this test one level up.
					if (e.Node.Parent != null)
					{
						foreach(TreeNode treeNodeEmbedded in e.Node.Parent.Nodes)
						{
							editionCondition &= treeNodeEmbedded.Checked;
						}

						if (editionCondition && ! e.Node.Parent.Checked)
						{
							e.Node.Parent.Checked = true;
						}
					}
				}
				else
				{
					// Unchecking a node unchecks its subtree and then each checked ancestor, with
					// LockFlag set so the ancestors' events skip this branch; unchecking lecture B
					// in a block where A, B and C are checked unchecks the block and the root but
					// leaves A and C checked.
					if (!LockFlag)
					{
						foreach (TreeNode treeNodeEmbedded in e.Node.Nodes)
						{
							treeNodeEmbedded.Checked = false;
						}

						parent = e.Node.Parent;
						LockFlag = true;
						for (; parent != null && parent.Checked; parent = parent.Parent)
						{
							parent.Checked = false;
						}
						LockFlag = false;
					}
				}
			}
			catch {}
		} // OnAfterCheck

		/// <summary>
		/// Обрабатывает нажатие клавиши Home.
		/// </summary>
		/// <param name="msg">Передается метод WM_KEYDOWN.</param>
		/// <param name="keyData">Передается код Keys.</param>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			try
			{
				switch (keyData)
				{
					// Home folds every root while painting is suspended, reports the current
					// selection through OnAfterSelect, and then lets the base class move the
					// selection.
					case Keys.Home:
						BeginUpdate();
						foreach (TreeNode treeNodeEmbedded in this.Nodes)
						{
							treeNodeEmbedded.Collapse();
						}
						EndUpdate();

						if (SelectedNode != null)
						{
							OnAfterSelect(new TreeViewEventArgs(SelectedNode));
						}

						return base.ProcessCmdKey(ref msg, keyData);

					// Right steps to the next visible node only when the selection's exact type is
					// not TreeNode, as with LectionNode leaves; plain block and root nodes keep
					// the default expand behaviour.
					case Keys.Right:
						if (   SelectedNode != null
							&& SelectedNode.GetType() != typeof(TreeNode))
						{
							if (SelectedNode.NextVisibleNode != null)
							{
								SelectedNode = SelectedNode.NextVisibleNode;
								return true;
							}
							return base.ProcessCmdKey(ref msg, keyData);
						}
						return base.ProcessCmdKey(ref msg, keyData);

					// Left on a collapsed node that has a parent steps to the previous visible
					// node; root nodes and expanded nodes get the default handling.
					case Keys.Left:
						if (   SelectedNode != null
							&& SelectedNode.Parent != null)
						{
							if (   ! SelectedNode.IsExpanded
								&& SelectedNode.PrevVisibleNode != null)
							{
								SelectedNode = SelectedNode.PrevVisibleNode;
								return true;
							}
							return base.ProcessCmdKey(ref msg, keyData);
						}
						return base.ProcessCmdKey(ref msg, keyData);

					default:
						break;
				}
			}
			catch {}

			// Other keys, and any key whose handling threw an exception, go to the default
			// processing.
			return base.ProcessCmdKey(ref msg, keyData);
		} // ProcessCmdKey
		#endregion События
		#endregion Перегрузки
	} // LectionTreeView
} // namespace LectionEncoder2
