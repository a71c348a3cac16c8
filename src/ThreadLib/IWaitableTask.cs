using System;

namespace ThreadLib
{
    /// <summary>Represents an asynchronous task that can be waited until complete.</summary>
    public interface IWaitableTask
    {
        /// <summary>Gets the set of parameters used to invoke the task's delegate.</summary>
        object[] Parameters { get; }

        /// <summary>Gets the amount of time the task, once started, ran until completion.</summary>
        /// <remarks>If the task did not successfully complete, it returns the amount of time the task ran before the completion that was reached.</remarks>
        TimeSpan Elapsed { get; }

        /// <summary>Raised when an unhandled error causes this task to fail to complete successfully.</summary>
        event EventHandler<ExceptionEventArgs> Errored;

        /// <summary>Gets whether or not the task has competed successfully.</summary>
        bool IsComplete { get; }

        /// <summary>Gets whether or not the task has started.</summary>
        bool IsStarted { get; }

        /// <summary>Gets any unhandled exception that caused the task to fail.</summary>
        Exception LastException { get; }

        /// <summary>Begins to execute the task activity on a new thread.</summary>
        /// <remarks>
        /// If the task has already been started (that is, <see cref="IsStarted"/> is <c>true</c>) this call does nothing. 
        /// To re-run a task using the same parameters, simply execute <see cref="Begin"/> again.
        /// </remarks>
        void Begin();

        /// <summary>Gets the result of the successful completion of this task.</summary>
        /// <returns>If the <see cref="IsComplete"/> is <c>false</c>, this method will return <c>null</c>.</returns>
        object GetResults();
        
        /// <summary>Raised when the task has completed successfully.</summary>
        event EventHandler Completed;

        /// <summary>Waits the current thread for as long as the task continues.</summary>
        /// <param name="timeout">The maximum number of milliseconds to wait. If the task has not yet completed, wait is aborted. A value of -1 instructs this method to wait forever.</param>
        /// <returns><c>true</c> if the task completes; false if <c>timeout</c> is exceeded.</returns>
        bool WaitComplete(int timeout = -1);

        /// <summary>Waits the current thread, optionally yielding to a task for each of the specified number of milliseconds, for as long as the task continues.</summary>
        /// <param name="yieldTo">The task to yield to, generally used to allow the UI to update itself. If <c>null</c>, this call is the same as <see cref="WaitComplete(int)"/>.</param>
        /// <param name="yieldPeriod"> The number of milliseconds to yield at each turn.</param>
        /// <param name="timeout">The maximum number of milliseconds to wait. If the task has not yet completed, wait is aborted. A value of -1 instructs this method to wait forever.</param>
        /// <returns><c>true</c> if the task completes; false if <c>timeout</c> is exceeded.</returns>
        bool WaitComplete(Proc yieldTo, int yieldPeriod = 100, int timeout = -1);
    }

    /// <summary>Represents an asynchronous task, that when complete, returns a value.</summary>
    /// <typeparam name="TResult">The type of the value produced when the task completes successfully.</typeparam>
    public interface IWaitableTask<TResult> : IWaitableTask
    {
        /// <summary>Gets the value of the successful completion of the task.</summary>
        TResult Results { get; }

        /// <summary>Waits the current thread for as long as the task continues, then returns the value it produced upon completion.</summary>
        /// <param name="timeout">The maximum number of milliseconds to wait. If the task has not yet completed, wait is aborted. A value of -1 instructs this method to wait forever.</param>
        /// <remarks>If <c>timeout</c> is exceeded, returns the valid default value for type <c>TResult</c>.</remarks>
        TResult ReturnComplete(int timeout = -1);

        /// <summary>Waits the current thread, optionally yielding to a task for each of the specified number of milliseconds, for as long as the task continues, then returns the value it produced upon completion.</summary>
        /// <param name="yieldTo">The task to yield to, generally used to allow the UI to update itself. If <c>null</c>, this call is the same as <see cref="WaitComplete(int)"/>.</param>
        /// <param name="yieldPeriod"> The number of milliseconds to yield at each turn.</param>
        /// <param name="timeout">The maximum number of milliseconds to wait. If the task has not yet completed, wait is aborted. A value of -1 instructs this method to wait forever.</param>
        /// <remarks>If <c>timeout</c> is exceeded, returns the valid default value for type <c>TResult</c>.</remarks>
        TResult ReturnComplete(Proc yieldTo, int yieldPeriod = 100, int timeout = -1);
    }
}
