/*
 * Shows the lectures chosen in a LectionTreeView as rows of a five-column checkbox list and hands
 * them to worker threads for building. LectionLoad fills the rows from checked tree nodes, runs
 * the second pre-build check on each with one retry, greys out sections whose lectures are all
 * grey, and restores the default sort. StartBuild then drops rows that are unchecked or failed,
 * locks sorting and checking, and queues the remaining rows across a ThreadCollection, ending each
 * build queue with an empty LectionItem. The nested comparer orders rows by the text of a chain of
 * columns, which column clicks change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Collections;
using LectionEncoder2.MODI;

namespace LectionEncoder2
{
	//*****************************************************************************
	// LectionView : ListView
	//*****************************************************************************
	public class LectionView : ListView
	{
		//*****************************************************************************
		// LectionItemComparer : IComparer
		//*****************************************************************************
		public class LectionItemComparer : IComparer
		{
			//*****************************************************************************
			// SetSortOrder
			//*****************************************************************************
			public void SetSortOrder(int Column)
			{
				// Clicking the current column again flips the direction; a new column starts
				// ascending with its own chain of tie-break columns.
				if (previousColumn == Column)
					sortFlag = !sortFlag;
				else
				{
					sortFlag = false;

					switch (Column)
					{
						case 0: //Номер лекции
							columns = new int[] { 0, 2, 4 };
							break;
						case 1: //Сжатие
							columns = new int[] { 0, 2, 4 };
							break;
						case 2: //Раздел лекции
							columns = new int[] { 2, 4, 0 };
							break;
						case 3: //Сканирование (OCR)
							if (columns.Length != 3)
								break;
							// The OCR column goes first and the previous chain is kept as
							// tie-breakers, so after sorting by section (2,4,0) the chain becomes
							// 3,2,4,0. The length check keeps the chain at four keys at most.
							columns = new int[] { 3, columns[0], columns[1], columns[2] };
							break;
						case 4: //Тема лекции
							columns = new int[] { 4, 2, 0 };
							break;
						default:
							break;
					}
				}

				previousColumn = Column;
			}

			//*****************************************************************************
			// Compare
			//*****************************************************************************
			int[] columns = new int[] { 0, 2, 4 };
			/// <summary>
			/// True for descending order, which Compare produces by swapping its arguments.
			/// </summary>
			bool sortFlag;
			int previousColumn;
			public int Compare(object x, object y)
			{
				// Swapping x and y reverses every key at once for a descending sort.
				LectionItem itemx = sortFlag ? (LectionItem)y : (LectionItem)x;
				LectionItem itemy = sortFlag ? (LectionItem)x : (LectionItem)y;

				foreach (int i in columns)
				{
					int n;

					// The OCR column is compared with its arguments reversed, so it runs
					// descending within an ascending sort while the other keys run ascending.
					if (i == 3)
						n = itemy.SubItems[i].Text.CompareTo(itemx.SubItems[i].Text);
					else
						n = itemx.SubItems[i].Text.CompareTo(itemy.SubItems[i].Text);

					if (n != 0)
						return n;
				}

				return 0;
			}
		}

		//*****************************************************************************
		// LectionView.Fields
		// LectionView.Construct
		//*****************************************************************************
		bool LoadFlag; 
		/// <summary>
		/// Created by StartBuild; it stays null until then, which Dispose checks for.
		/// </summary>
		ThreadCollection threads; //Потомки для вычисления сжатия
		ColumnHeader columnHeader1 = new ColumnHeader(); //Номер лекции
		ColumnHeader columnHeader2 = new ColumnHeader(); //Сжатие
		ColumnHeader columnHeader3 = new ColumnHeader(); //Раздел лекции
		ColumnHeader columnHeader4 = new ColumnHeader(); //Сканирование (OCR)
		ColumnHeader columnHeader5 = new ColumnHeader(); //Тема лекции
		/// <summary>
		/// Overlay label shown in the top-left corner while LectionLoad runs.
		/// </summary>
		Label labelMessage = new Label();
		LectionItemComparer comparer = new LectionItemComparer(); //Сортировщик лекций

		public LectionView()
		{
			SuspendLayout();

			Width = 600;

			columnHeader1.Text = "№";
			columnHeader1.Width = 64;

			columnHeader2.Text = "Сжатие";
			columnHeader2.Width = 72;

			columnHeader3.Text = "Раздел";
			columnHeader3.Width = 180;

			columnHeader4.Text = string.Empty;
			columnHeader4.Width = 24;
			columnHeader4.TextAlign = HorizontalAlignment.Center;

			columnHeader5.Text = "Тема лекции";
			columnHeader5.Width = 180;

			//------------------------------

			labelMessage.Visible = false;
			labelMessage.BorderStyle = BorderStyle.FixedSingle;
			labelMessage.Text = "Идет загрузка. Ждите...";
			labelMessage.BackColor = Color.MistyRose;
			labelMessage.ForeColor = Color.DarkRed;
			labelMessage.TextAlign = ContentAlignment.MiddleCenter;
			labelMessage.SetBounds(2, 2, 136, 18);

			//-------------------------------

			AllowColumnReorder = false;
			BorderStyle = BorderStyle.FixedSingle;
			BackColor = System.Drawing.Color.WhiteSmoke;
			CheckBoxes = true;
			Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2, columnHeader3, columnHeader4, columnHeader5 });
			Dock = DockStyle.Fill;
			FullRowSelect = true;
			GridLines = true;
			HeaderStyle = ColumnHeaderStyle.Clickable;
			HideSelection = false;
			LabelWrap = false;
			// Sort and OnColumnClick both use this comparer's current chain and direction.
			ListViewItemSorter = comparer;
			MultiSelect = false;
			UseCompatibleStateImageBehavior = false;
			View = View.Details;
			Controls.AddRange(new Control[] { labelMessage });

			ResumeLayout(false);
		}

		//*****************************************************************************
		// AutoResize
		// LectionLoad
		// StartBuild
		//*****************************************************************************
		public void AutoResize()
		{
			// Restores the fixed widths, including the number column that StartBuild narrows, and
			// sizes only the theme column to its content.
			columnHeader1.Width = 64; //Номер лекции 
			columnHeader2.Width = 72; //Сжатие
			columnHeader3.Width = 180; //Раздел лекции 
			columnHeader4.Width = 24; //Сканирование (OCR)
			columnHeader5.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent); //Тема лекции
		}

		//==============================================================

		public void LectionLoad(LectionTreeView lectionTreeView)
		{
			//Пока идет загрузка, отключаю прорисовку контролов
			labelMessage.Visible = true;
			// The labels are shown before updates are suspended, and the DoEvents loop below gives
			// them a chance to paint.
			lectionTreeView.labelMessage.Visible = true;
			// While this is set, OnItemChecked ignores check changes, so rows being added don't
			// write their state back to the tree.
			LoadFlag = true;
			Items.Clear();

			for (int i = 0; i < 7; i++)
				Application.DoEvents();

			BeginUpdate();
			lectionTreeView.BeginUpdate();

			//Просматриваю все отмеченные дерево разделов
			foreach (TreeNode sectionNode in lectionTreeView.Nodes)
				foreach (TreeNode section2Node in sectionNode.Nodes)
				{
					// Only checked lectures that passed the first pre-build stage become rows.
					foreach (LectionNode lectionNode in section2Node.Nodes)
						if (lectionNode.Checked && lectionNode.LectionPreBuild1Ok)
							Items.Add(new LectionItem(lectionNode));

					//Выщебливаю раздел, если все лекции в нем исключены
					bool allDarkGray = true;
					// A section is greyed only when every lecture in it is grey; a section with no
					// lectures is greyed too, because allDarkGray starts true.
					foreach (LectionNode lectionNode in section2Node.Nodes)
						allDarkGray &= lectionNode.ForeColor == Color.DarkGray;

					if (allDarkGray)
						section2Node.ForeColor = Color.DarkGray;
				}

			//Проверяю лекции
			foreach (LectionItem Item in Items)
			{
				// The flag is reset for each item. PreBuild2 is first tried with false, then once
				// more with true after an EncodingException. Any other exception is swallowed, and
				// the row stays in the list in whatever state PreBuild2 reached.
				bool encodingErrorFlag = false;

				try
				{
					if (Item.Checked && Item.LectionNode.LectionPreBuild1Ok)
						Item.PreBuild2(encodingErrorFlag);
				}
				//Вторая попытка, GetMD5SigningSource дало вместо, исключения неверный результат
				catch (EncodingException)
				{
					encodingErrorFlag = true;
				}
				catch { }

				if (encodingErrorFlag)
					try
					{
						if (Item.Checked && Item.LectionNode.LectionPreBuild1Ok)
							Item.PreBuild2(encodingErrorFlag);
					}
					catch (EncodingException)
					{
					}
					catch { }
			}

			//Восстанавливаю сортировщик по умолчанию
			comparer.SetSortOrder(0);
			// Calling SetSortOrder(0) first leaves the chain at 0,2,4 whatever was clicked before,
			// so column 3 then yields 3,0,2,4 in ascending order.
			comparer.SetSortOrder(3);
			Sort();

			lectionTreeView.EndUpdate();
			EndUpdate();
			AutoResize();

			//Загрузка завершена. Разрешаю вновь прорисовку контролов
			LoadFlag = false;
			lectionTreeView.labelMessage.Visible = false;
			labelMessage.Visible = false;
			GC.Collect();
		}

		//==============================================================

		public void StartBuild(LectionTreeView lectionTreeView)
		{
			if (Items.Count == 0)
				return;

			BeginUpdate();

			//Убираю не выбранные или не загруженные лекции из таблицы
			int n = 0;
			// n advances only when an item is kept, because Remove shifts the next item into slot
			// n.
			while (n < Items.Count)
			{
				LectionItem Item = (LectionItem)Items[n];

				if (!Item.Checked || !Item.LectionPreBuild2Ok)
					Item.Remove();
				else
					n++;
			}

			EndUpdate();

			if (Items.Count == 0)
				return;

			//Блокирую сортировку и заголовки колонок
			HeaderStyle = ColumnHeaderStyle.Nonclickable;
			// Header clicks and checkboxes are turned off, so the rows can no longer be re-sorted
			// or re-checked once the queues are filled.
			CheckBoxes = false;
			columnHeader1.Width = 48; //Номер лекции

			//Создаю порожденные потоки
			threads = new ThreadCollection(lectionTreeView);

			//Queque распределяю между потоками
			int index = 0;
			// Items are dealt out round-robin: with a ThreadCount of 3, items 0 to 4 go to threads
			// 0, 1, 2, 0, 1.
			foreach (LectionItem Item in Items)
				if (Item.Checked && Item.LectionPreBuild2Ok)
					threads[index++ % Root.ApplicationSettings.AllSettings.ThreadCount].Enqueue(Item);

			//В конец каждого потока добавляю пустой объект LectionItem 
			//для уведомления о завершении copy
			foreach (ThreadItem thread in threads)
				if (thread.ThreadType == ThreadType.Build)
					thread.Enqueue(new LectionItem());
		}

		//*****************************************************************************
		// LectionView.Events
		//*****************************************************************************
		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			//Запрашиваю новый порядок сортировки
			comparer.SetSortOrder(e.Column);
			Sort();
		}

		//*****************************************************************************
		// OnItemChecked:
		//*****************************************************************************
		protected override void OnItemChecked(ItemCheckedEventArgs e)
		{
			// Changes are ignored during LectionLoad; otherwise the row's check state is copied to
			// its tree node.
			if (LoadFlag)
				return;

			LectionItem Item = (LectionItem)e.Item;
			Item.LectionNode.Checked = Item.Checked;
		}

		//*****************************************************************************
		// LectionView.Dispose
		//*****************************************************************************
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Any exception while disposing the worker threads is swallowed, so the base
					// ListView is still disposed.
					if (threads != null)
						threads.Dispose();
				}
				catch { }
			}

			base.Dispose(disposing);
		}
	}
}
