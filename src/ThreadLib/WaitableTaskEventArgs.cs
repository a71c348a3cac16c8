/*
 * Carries a task to event handlers; WaitableTaskListBase raises TaskComplete with the untyped
 * form.
 */
using System;

namespace ThreadLib
{
	public class WaitableTaskEventArgs : EventArgs
	{
		public IWaitableTask Task { get; set; }
	}

	public class WaitableTaskEventArgs<TResult> : EventArgs
	{
		public IWaitableTask<TResult> Task { get; set; }
	}

}
