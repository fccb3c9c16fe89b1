/*
 * Owns the worker items for a tree view: ThreadCount build workers followed by a single compress
 * worker. They are indexed and enumerated in that order and disposed together.
 */
using System;
using System.Collections;

namespace LectionEncoder2
{
	public sealed class ThreadCollection : IEnumerable, IDisposable
	{
		private LectionTreeView lectionTreeView;
		public LectionTreeView LectionTreeView { get { return lectionTreeView; } }

		private ThreadItem[] threads;
		public ThreadItem this[ int Index ] { get { return threads[ Index ]; } }
		public int Count { get { return threads.Length; } }

		public ThreadCollection( LectionTreeView LectionTreeView )
		{
			lectionTreeView = LectionTreeView;
			// ThreadCount 2 gives three slots: 0 and 1 are build workers and 2 is the compress
			// worker.
			threads = new ThreadItem[ Root.ApplicationSettings.AllSettings.ThreadCount + 1 ];

			for ( int i = 0; i < Root.ApplicationSettings.AllSettings.ThreadCount; i++ )
				threads[ i ] = new ThreadItem( this, ThreadType.Build );

			threads[ Root.ApplicationSettings.AllSettings.ThreadCount ] = new ThreadItem( this, ThreadType.Compress );
		}

		public IEnumerator GetEnumerator()
		{
			return threads.GetEnumerator();
		}

		public void Dispose()
		{
			if ( threads == null )
				return;

			foreach ( ThreadItem thread in threads )
				thread.Dispose();

			// Nulling the array makes a second Dispose do nothing; after that, Count, the indexer
			// and enumeration throw.
			threads = null;
		}
	}
}
