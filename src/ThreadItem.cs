using System;
using System.Collections;
using System.Threading;
namespace LectionEncoder2
{
	/// <summary>
	/// Worker thread with a locked queue of LectionItem. Build threads encode and pass each item to
	/// the thread at index ThreadCount in the collection; a Compress thread saves, compresses and
	/// finishes items.
	/// </summary>
	public sealed class ThreadItem : IDisposable
	{
		private ThreadCollection threads;
		private Queue queue;
		private Thread thread;
		private ThreadType threadType;
		public bool IsAlive
		{
			get
			{
				// Locks on the Thread object; after Dispose sets thread to null this getter
				// throws.
				lock (this.thread)
				{
					return this.thread.IsAlive;
				}
			}
		}
		public ThreadType ThreadType
		{
			get
			{
				return this.threadType;
			}
		}
		public int Count
		{
			get
			{
				lock (this.queue)
				{
					return this.queue.Count;
				}
			}
		}
		/// <summary>
		/// Starts a plain low-priority background thread on the delegate; threads and threadType
		/// stay unset, so Build and Compress are not used for this item.
		/// </summary>
		public ThreadItem(ThreadStart ProcessDelegate)
		{
			this.queue = new Queue();
			this.thread = new Thread(ProcessDelegate);
			this.thread.IsBackground = true;
			this.thread.Priority = ThreadPriority.Lowest;
			this.thread.Start();
		}
		public ThreadItem(ThreadCollection Threads, ThreadType ThreadType)
		{
			this.threads = Threads;
			this.threadType = ThreadType;
			ThreadStart start = (ThreadType == ThreadType.Compress) ? new ThreadStart(this.Compress) : new ThreadStart(this.Build);
			this.queue = new Queue();
			this.thread = new Thread(start);
			this.thread.IsBackground = true;
			this.thread.Priority = ThreadPriority.Lowest;
			this.thread.Start();
		}
		public void Enqueue(LectionItem item)
		{
			lock (this.queue)
			{
				this.queue.Enqueue(item);
			}
		}
		public LectionItem Dequeue()
		{
			lock (this.queue)
			{
				return (LectionItem)this.queue.Dequeue();
			}
		}
		/// <summary>
		/// Polls the queue once a second. An item with an empty LectionGuid ends the loop.
		/// An exception other than thread abort is reported on its item, which is not passed on.
		/// </summary>
		public void Build()
		{
			try
			{
				while (true)
				{
					LectionItem lectionItem = null;
					try
					{
						Thread.CurrentThread.Priority = ThreadPriority.Lowest;
						Thread.Sleep(1000);
						if (this.Count == 0)
						{
							continue;
						}
						lectionItem = this.Dequeue();
						if (lectionItem.LectionGuid == Guid.Empty)
						{
							break;
						}
						Thread.CurrentThread.Priority = Root.ApplicationSettings.AllSettings.ThreadPriority;
						lectionItem.LoadImages();
						GC.Collect();
						lectionItem.WmaFile.Encode();
						GC.Collect();
						lectionItem.WmaFile.EncodeScripts();
						GC.Collect();
						Thread.Sleep(1000);
						GC.Collect();
						// The item at index ThreadCount receives finished items from every build
						// thread.
						this.threads[Root.ApplicationSettings.AllSettings.ThreadCount].Enqueue(lectionItem);
					}
					catch (ThreadAbortException)
					{
						break;
					}
					catch (Exception exception) when (lectionItem != null)
					{
						lectionItem.AppendMessage(MessageType.Error, exception.Message);
						lectionItem.SetStatusError();
					}
				}
			}
			catch
			{
			}
			GC.Collect();
		}
		/// <summary>
		/// On each pass it stops only when no build thread is still alive and its own queue is
		/// empty, then saves the menu once and exits. An item that fails is reported on, and the
		/// loop goes on.
		/// </summary>
		public void Compress()
		{
			try
			{
				while (true)
				{
					LectionItem lectionItem = null;
					try
					{
						Thread.CurrentThread.Priority = ThreadPriority.Lowest;
						Thread.Sleep(1000);
						// The end is checked on every pass, so the menu is saved even when the last
						// item is done before the build threads have read their end markers.
						if (this.Count > 0)
						{
							lectionItem = this.Dequeue();
							// Saving runs at least at AboveNormal, or at the configured priority if
							// that is higher.
							Thread.CurrentThread.Priority = ((Root.ApplicationSettings.AllSettings.ThreadPriority > ThreadPriority.AboveNormal) ? Root.ApplicationSettings.AllSettings.ThreadPriority : ThreadPriority.AboveNormal);
							lectionItem.SaveFiles();
							GC.Collect();
							Thread.CurrentThread.Priority = Root.ApplicationSettings.AllSettings.ThreadPriority;
							lectionItem.CompressFiles();
							GC.Collect();
							Thread.CurrentThread.Priority = ThreadPriority.Lowest;
							lectionItem.Final();
							GC.Collect();
							Thread.CurrentThread.Priority = ThreadPriority.Lowest;
						}
						bool buildAlive = false;
						foreach (ThreadItem threadItem in this.threads)
						{
							buildAlive |= (threadItem.ThreadType == ThreadType.Build && threadItem.IsAlive);
						}
						if (buildAlive)
						{
							continue;
						}
						if (this.Count > 0)
						{
							continue;
						}
						this.threads.LectionTreeView.SaveMenu();
						break;
					}
					catch (ThreadAbortException)
					{
						break;
					}
					catch (Exception exception) when (lectionItem != null)
					{
						lectionItem.AppendMessage(MessageType.Error, exception.Message);
						lectionItem.SetStatusError();
					}
				}
			}
			catch
			{
			}
			GC.Collect();
		}
		/// <summary>
		/// Aborts a running thread and clears the queue; every failure is swallowed, and a second
		/// call does nothing.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if (this.thread != null)
				{
					if (this.thread.IsAlive)
					{
						this.thread.Abort();
					}
					this.thread = null;
				}
			}
			catch
			{
			}
			try
			{
				if (this.queue != null)
				{
					this.queue.Clear();
					this.queue = null;
				}
			}
			catch
			{
			}
		}
	}
}
