/*
 * Checks how ticks spread in the lecture tree. The node array holds the menu, the first block, its
 * two lectures, the second block and that block's lecture.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LectionEncoder2.Tests
{
	public class LectionTreeViewTests
	{
		[Fact]
		public void TicksSpreadDownToLecturesAndUpOnlyWhenAllSiblingsAreTicked()
		{
			string directory = Data.Temp();
			Program.LoadSmall(directory);
			FormMain form = Ui.Open("sl", Data.Menu(directory, "Первый", Data.Lecture(directory, "А", "sl", 1, 3, 0), Data.Lecture(directory, "Б", "sl", 2, 3, 0), "Второй", Data.Lecture(directory, "В", "sl", 3, 3, 0)));
			TreeNode menu = form.lectionTreeView.Nodes[0];
			TreeNode first = menu.Nodes[0];
			TreeNode[] nodes = { menu, first, first.Nodes[0], first.Nodes[1], menu.Nodes[1], menu.Nodes[1].Nodes[0] };

			// Loading ticked every good lecture, and so every block and the menu.
			Assert.All(nodes, node => Assert.True(node.Checked));

			first.Nodes[0].Checked = false;
			// Unticking lecture А unticks its block and the menu, but leaves lecture Б and the
			// whole second block ticked.
			Assert.Equal(new[] { false, false, false, true, true, true }, nodes.Select(node => node.Checked));

			// Ticking the block ticks both of its lectures. With every block ticked, the menu
			// becomes ticked too.
			first.Checked = true;
			Assert.All(nodes, node => Assert.True(node.Checked));

			menu.Checked = false;
			Assert.All(nodes, node => Assert.False(node.Checked));
		}
	}
}
