/*
 * Adds a typed result to a waitable task by reading the base class's _result, _failed and
 * LastException once a wait ends. Results casts the stored value to TResult, and both
 * ReturnComplete overloads wait, then return that value, rethrow the failure or throw
 * TimeoutException.
 */
using System;

namespace ThreadLib
{
	public class WaitableTask<TResult> : WaitableTask, IWaitableTask<TResult>
	{
		public WaitableTask(Delegate method, params object[] parameters)
			: base(method, parameters)
		{
		}

		public TResult Results
		{
			get
			{
				return (TResult)_result;
			}
		}

		/// <summary>
		/// Passes yieldTo and yieldPeriod on to the base WaitComplete, so the caller's callback can
		/// run while it waits.
		/// </summary>
		public TResult ReturnComplete(Proc yieldTo, int yieldPeriod = 100, int timeout = -1)
		{
			if (WaitComplete(yieldTo, yieldPeriod, timeout))
			{
				// A failed run rethrows the exception the task recorded, so no cast of _result is
				// attempted.
				if (_failed) throw LastException;
				return (TResult)_result;
			}
			throw new TimeoutException("Timeout of " + timeout + "ms has Elapsed");
		}

		public TResult ReturnComplete(int timeout = -1)
		{
			if (WaitComplete(timeout))
			{
				if (_failed) throw LastException;
				//return complete result
				return (TResult)_result;
			}
			//timeout exceeded
			throw new TimeoutException("Timeout of " + timeout + "ms has Elapsed");
		}

	}

}
