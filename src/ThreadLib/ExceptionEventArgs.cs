/*
 * Carries the exception a task raised to Errored event handlers.
 */
using System;

namespace ThreadLib
{
	public class ExceptionEventArgs : EventArgs
	{
		public Exception Exception { get; set; }
	}
}
