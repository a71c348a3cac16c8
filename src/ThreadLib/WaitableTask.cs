/*
 * Runs one delegate asynchronously and lets callers wait on it, poll its state or subscribe to its
 * outcome. Begin hands the stored parameters to InvokeMethod through delegate BeginInvoke.
 * Callback then stops the timer, stores the result or records the exception and raises Errored,
 * sets the completion event, and finally raises Completed. The event, timer, result and exception
 * list are shared between the starting thread and the callback thread, and a finished task can be
 * begun again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace ThreadLib
{
	public class WaitableTask : IWaitableTask
	{
		public delegate object Invoke(object[] parameters);

		public event EventHandler Completed;

		public event EventHandler<ExceptionEventArgs> Errored;

		public object[] Parameters
		{
			get
			{
				return _parameters;
			}
		}



		public Exception LastException
		{
			get
			{
				// The list keeps failures from every run; null means no run has failed yet.
				if (_exceptionList.Count == 0) return null;
				return _exceptionList[_exceptionList.Count - 1];
			}
		}

		public bool IsComplete
		{
			get
			{
				if (_asyncToken != null)
				{
					return _asyncToken.IsCompleted;
				}
				return false;
			}
		}

		public bool IsStarted
		{
			get
			{
				return _asyncToken != null;
			}
		}

		public TimeSpan Elapsed
		{
			get
			{
				return _timer.Elapsed;
			}
		}


		protected IAsyncResult _asyncToken = null;
		protected ManualResetEvent _completeEvent = new ManualResetEvent(false);
		protected Invoke _invokeDelegate = null;
		protected Stopwatch _timer = new Stopwatch();
		protected object _result = null;
		protected object[] _parameters = null;
		protected Delegate _method = null;
		protected List<Exception> _exceptionList = new List<Exception>();
		protected bool _failed = false;


		public WaitableTask()
		{
			_invokeDelegate = InvokeMethod;
		}

		public WaitableTask(Delegate methodDelegate, params object[] parameters)
			: this()
		{
			_method = methodDelegate;
			_parameters = parameters;
		}

		/// <summary>
		/// Use to get results that's returned by base method
		/// </summary>
		public object GetResults()
		{
			return _result;
		}

		public virtual void Begin()
		{
			// Proceeds only when the task was never started or its last run has finished, so a
			// completed task can be rerun; a run still in progress throws.
			if (!IsStarted || IsComplete)
			{
				_completeEvent.Reset();
				_failed = false;
				//start timer
				_timer.Reset();
				_timer.Start();
				_asyncToken = _invokeDelegate.BeginInvoke(_parameters, Callback, this);
			}
			else
				throw new ApplicationException("Already Started!!");
		}

		public virtual bool WaitComplete(int timeout = Timeout.Infinite)
		{
			return _completeEvent.WaitOne(timeout);
		}

		public virtual bool WaitComplete(Proc yieldTo, int yieldPeriod = 100, int timeout = Timeout.Infinite)
		{
			bool retVal = false;
			Stopwatch timer = Stopwatch.StartNew();
			// The timeout is checked only between slices: with timeout 250 and yieldPeriod 100 it
			// waits at about 0, 100 and 200 ms and gives up near 300 ms. Exceptions from yieldTo
			// are swallowed.
			while (timer.Elapsed.TotalMilliseconds < timeout || timeout == Timeout.Infinite)
			{
				retVal = _completeEvent.WaitOne(yieldPeriod);
				if (retVal)
					break;
				try { yieldTo(); }
				catch { }
			}
			return retVal;
		}

		protected virtual object InvokeMethod(object[] parameters)
		{
			// MethodInfo.Invoke wraps any exception thrown by the method in
			// TargetInvocationException, which EndInvoke rethrows and Errored reports.
			return _method.Method.Invoke(_method.Target, parameters);
		}

		protected virtual void Callback(IAsyncResult target)
		{
			//stop timer
			_timer.Stop();
			try
			{
				try
				{
					_result = _invokeDelegate.EndInvoke(target);
					_completeEvent.Set();
				}
				catch (Exception ex)
				{
					_failed = true;
					OnErrored(ex);
					_completeEvent.Set();
				}
			}
			finally
			{
				OnCompleted();
			}
		}

		protected virtual void OnCompleted()
		{
			if (Completed != null)
			{
				Completed(this, EventArgs.Empty);
			}
		}

		protected virtual void OnErrored(Exception exception)
		{
			_exceptionList.Add(exception);

			if (Errored != null)
			{
				Errored(this, new ExceptionEventArgs { Exception = exception });
			}
		}
	}
}
