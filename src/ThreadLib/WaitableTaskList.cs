/*
 * Groups tasks, starts them together and reports when all have finished. AddTask appends a task
 * and subscribes to its Completed and Errored events, and BeginAll starts every task. Each
 * completion raises TaskComplete; the completion that brings the completed count up to the started
 * count stops the timer, sets the list signal and raises ListComplete. Counters change through
 * Interlocked, while the task list is guarded by a non-reentrant reader-writer lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace ThreadLib
{
	public abstract class WaitableTaskListBase
	{
		public event EventHandler ListComplete;
		public event EventHandler<WaitableTaskEventArgs> TaskComplete;

		/// <summary>
		/// Determines whether all tasks have been started
		/// </summary>
		public bool IsStarted
		{
			get
			{
				// A task added after BeginAll raises the added count alone, which makes this false
				// again.
				return _started.Equals(_added);
			}
		}

		/// <summary>
		/// Determines whether all tasks are completed
		/// </summary>
		public bool IsCompleted
		{
			get
			{
				return IsStarted && _started.Equals(_completed);
			}
		}

		/// <summary>
		/// Determines whether any tasks have an error
		/// </summary>
		public bool HasErrors
		{
			get
			{
				// Counts Errored events, so a task that fails on two runs counts twice but keeps
				// one entry in the exceptions map.
				return !_errored.Equals(0);
			}
		}

		public TimeSpan Elapsed
		{
			get
			{
				return _timer.Elapsed;
			}
		}


		protected List<IWaitableTask> _list = new List<IWaitableTask>();
		protected ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
		protected Dictionary<IWaitableTask, Exception> _exceptions = new Dictionary<IWaitableTask, Exception>();
		protected ManualResetEvent _listCompleteSignal = new ManualResetEvent(false);


		protected int _added = 0;
		protected int _started = 0;
		protected int _errored = 0;
		protected int _completed = 0;

		protected Stopwatch _timer = new Stopwatch();


		#region protected
		protected virtual void OnListComplete()
		{
			_listCompleteSignal.Set();
			if (ListComplete != null)
			{
				ListComplete(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTaskComplete(IWaitableTask task)
		{
			if (TaskComplete != null)
			{
				TaskComplete(this, new WaitableTaskEventArgs { Task = task });
			}
		}

		#endregion

		#region public methods
		public virtual void BeginAll()
		{
			_lock.EnterWriteLock();
			try
			{
				//start timer
				_timer.Restart();
				for (int i = 0; i < _list.Count; i++)
				{
					// The count rises before each Begin, so a task that finishes at once cannot
					// make IsCompleted true early: the started total still lags the added total
					// until the last task is begun.
					Interlocked.Increment(ref _started);
					_list[i].Begin();
				}
			}
			finally { _lock.ExitWriteLock(); }
		}

		public virtual bool WaitComplete(int timeout = Timeout.Infinite)
		{
			return _listCompleteSignal.WaitOne(timeout);
		}

		public virtual bool WaitComplete(Proc yieldTo, int yieldPeriod = 100, int timeout = Timeout.Infinite)
		{
			Stopwatch timer = Stopwatch.StartNew();

			while (timeout == Timeout.Infinite || timer.ElapsedMilliseconds < timeout)
			{
				if (_listCompleteSignal.WaitOne(yieldPeriod))
					return true;
				try { yieldTo(); }
				catch { }
			}

			return false;
		}

		public virtual bool AreAllCompleted()
		{
			_lock.EnterReadLock();
			try
			{
				for (int i = 0; i < _list.Count; i++)
				{
					// Polls each task instead of the counters, so tasks started individually also
					// count; an empty list reports true.
					if (!_list[i].IsComplete)
						return false;
				}
				return true;
			}
			finally { _lock.ExitReadLock(); }
		}
		#endregion

		#region Events
		protected virtual void HandleTaskCompleted(object sender, EventArgs e)
		{
			if (sender is IWaitableTask)
			{
				Interlocked.Increment(ref _completed);

				// Fires for failed tasks too, since WaitableTask raises Completed after an error.
				OnTaskComplete(sender as IWaitableTask);

				if (IsCompleted)
				{
					_timer.Stop();
					//execute method
					OnListComplete();
				}
			}
		}

		protected virtual void HandleTaskErrored(object sender, ExceptionEventArgs e)
		{
			if (sender is IWaitableTask)
			{
				Interlocked.Increment(ref _errored);
				lock (_exceptions)
				{
					// Only the latest exception per task is kept.
					_exceptions[(IWaitableTask)sender] = e.Exception;
				}
			}
		}
		#endregion
	}

	public class WaitableTaskList : WaitableTaskListBase
	{
		#region public methods
		public virtual void AddTask(IWaitableTask task)
		{
			_lock.EnterWriteLock();
			try
			{
				_list.Add(task);
				Interlocked.Increment(ref _added);
				//attach handlers
				task.Completed += HandleTaskCompleted;
				task.Errored += HandleTaskErrored;
			}
			finally { _lock.ExitWriteLock(); }
		}
		#endregion

		public virtual IEnumerable<IWaitableTask> Tasks
		{
			get
			{
				// The lock is taken on the first MoveNext and released only when enumeration ends
				// or the enumerator is disposed, so AddTask and BeginAll on other threads wait
				// meanwhile.
				_lock.EnterUpgradeableReadLock();
				try
				{
					for (int i = 0; i < _list.Count; i++)
					{
						yield return _list[i];
					}
				}
				finally { _lock.ExitUpgradeableReadLock(); }
			}
		}

	}

	public class WaitableTaskList<TResult> : WaitableTaskListBase
	{
		#region public methods
		public virtual void AddTask(IWaitableTask<TResult> task)
		{
			_lock.EnterWriteLock();
			try
			{
				_list.Add(task);
				Interlocked.Increment(ref _added);
				//attach handlers
				task.Completed += HandleTaskCompleted;
				task.Errored += HandleTaskErrored;
			}
			finally { _lock.ExitWriteLock(); }
		}
		#endregion

		public virtual IEnumerable<IWaitableTask<TResult>> Tasks
		{
			get
			{
				_lock.EnterUpgradeableReadLock();
				try
				{
					for (int i = 0; i < _list.Count; i++)
					{
						yield return (IWaitableTask<TResult>)_list[i];
					}
				}
				finally { _lock.ExitUpgradeableReadLock(); }
			}
		}

		public virtual IEnumerable<TResult> Results
		{
			get
			{
				foreach (IWaitableTask<TResult> task in Tasks)
				{
					yield return task.Results;
				}
			}
		}

		public TResult this[int index]
		{
			get
			{
				_lock.EnterReadLock();
				try
				{
					// The cast holds because this class only accepts IWaitableTask<TResult> in
					// AddTask; an out-of-range index throws from the list.
					return ((IWaitableTask<TResult>)_list[index]).Results;
				}
				finally { _lock.ExitReadLock(); }
			}
		}
	}
}
