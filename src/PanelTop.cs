/*
 * A top panel that shows a slide preview beside a message box, which starts hidden and is
 * read-only. Other code enqueues tree nodes. A lowest-priority background thread polls the queue,
 * keeps only the newest node, resolves it to a lection node, shows its number and cycles through
 * its first slides. It stops early whenever a new node arrives. The queue is the state shared
 * between threads and each access locks it; the number is set on the UI thread through Invoke.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Threading;
using System.Drawing;

namespace LectionEncoder2
{
	public class PanelTop : Panel
	{
		private Queue queue;
		private Thread thread;

		private PreviewBox previewBox = new PreviewBox();
		private Label label1 = new Label();
		private RichTextBox richTextBox = new RichTextBox();

		public int Count { get { lock( queue ) { return queue.Count; } } }

		public PanelTop()
		{
			SuspendLayout();

			Dock = DockStyle.Top;
			Height = 252;

			label1.Text     = String.Empty;
			label1.Dock     = DockStyle.Left;
			label1.Width    = 4;

			richTextBox.Visible             = false;
			richTextBox.WordWrap            = false;
			richTextBox.Multiline           = true;
			richTextBox.BorderStyle         = BorderStyle.FixedSingle;
			richTextBox.BackColor           = Color.WhiteSmoke;
			richTextBox.ReadOnly            = true;
			richTextBox.Dock                = DockStyle.Fill;
			richTextBox.Font                = new Font( "Courier New", 9F, FontStyle.Regular );

			queue = new Queue();
			// The thread is started only at the end of the constructor, after the child controls
			// exist. As a background thread it does not keep the process alive once the form
			// closes.
			thread = new Thread( new ThreadStart( PreviewProcess ) );
			thread.IsBackground = true;
			thread.Priority = ThreadPriority.Lowest;

			// Docking is laid out from the end of this collection, so the preview box and the
			// narrow spacer label are placed first and the rich text box fills whatever space
			// remains.
			Controls.AddRange( new Control[] { richTextBox, label1, previewBox } );

			ResumeLayout( false );

			thread.Start();
		}

		public void SetVisible()
		{
			richTextBox.Visible = true;
		}

		public void WriteMessages( MessageItem[] Messages )
		{
			richTextBox.Clear();
			foreach ( MessageItem message in Messages )
			{
				richTextBox.SelectionColor = message.MessageColor;
				// Setting the color before assigning SelectedText colors only the inserted text.
				// After Clear, each message lands after the one before it.
				richTextBox.SelectedText = message.Message + "\r\n";
			}
			richTextBox.SelectionColor = Color.Black;
		}

		public void Enqueue( TreeNode item )
		{
			lock ( queue )
				queue.Enqueue( item );
		}

		public TreeNode Dequeue()
		{
			lock ( queue )
				return ( TreeNode )queue.Dequeue();
		}

		public void ThreadAbort()
		{
			thread.Abort();
		}

		public void PreviewProcess()
		{
			try
			{
				while ( true )
				{
					// The priority is reset on each pass because it is raised to the configured
					// priority while images load further down.
					Thread.CurrentThread.Priority = ThreadPriority.Lowest;
					Thread.Sleep( 160 );

					if ( Count == 0 )
						continue;
					while ( Count > 1 )
						Dequeue();

					TreeNode node = Dequeue();
					LectionNode lectionNode = null;

					// Level 0 takes the first child's first child, level 1 takes its first child,
					// and deeper levels use the node itself. A node without the needed children is
					// skipped.
					switch ( node.Level )
					{
						case 0:
							if ( node.Nodes.Count == 0 )
								continue;
							if ( node.Nodes[ 0 ].Nodes.Count == 0 )
								continue;

							lectionNode = ( LectionNode ) node.Nodes[ 0 ].Nodes[ 0 ];
							break;
						case 1:
							if ( node.Nodes.Count == 0 )
								continue;

							lectionNode = ( LectionNode ) node.Nodes[ 0 ];
							break;
						default:
							lectionNode = ( LectionNode ) node;
							break;
					}

					// A lection type that prints as A with number 42 becomes A0042.
					SetLectionNumber( String.Format( "{0}{1:0000}", lectionNode.LectionType, lectionNode.LectionNumber ) );

					if ( lectionNode.LectionPreBuild1Ok == false )
					{
						previewBox.ClearImage();
						continue;
					}

					Thread.CurrentThread.Priority = Root.ApplicationSettings.AllSettings.ThreadPriority;
					string[] files = Directory.GetFiles( lectionNode.LectionDirectorySource, "00?.jpg" );
					Array.Sort( files );
					// With 3 matching files and room for 5 images, count is 3: slide 1 shows for
					// 1.5 s, then slides 2 and 3 for 0.75 s each. With only one file, no cycle
					// runs.
					int count = ( previewBox.ImageCount < files.Length ? previewBox.ImageCount : files.Length );
					if ( 1 < count )
					{
						for ( int i = 0; i < count; i++ )
						{
							previewBox.LoadImage( i + 1, files[ i ] );
							if ( Count > 0 )
								break;

							if ( i == 0 )
								Thread.Sleep( 1500 );
							else
								Thread.Sleep( 750 );

							if ( Count > 0 )
								break;
						}
					}
					// The preview ends on the first slide; with no matching files it is cleared.
					if ( files.Length == 0 )
						previewBox.ClearImage();
					else
						previewBox.LoadImage( 1, files[ 0 ] );
				}
			}
			catch ( ThreadAbortException ) { }
			catch { }
		}

		public delegate void LectionNumberHandler( string LectionNumber );

		private void SetLectionNumber( string LectionNumber )
		{
			LectionNumberHandler method = new LectionNumberHandler( LectionNumberCrossThread );
			this.Invoke( method, new object[] { LectionNumber } );
		}

		private void LectionNumberCrossThread( string LectionNumber )
		{
			previewBox.LectionNumber = LectionNumber;
		}
	}
}
