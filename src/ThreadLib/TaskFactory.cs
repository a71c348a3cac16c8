/*
 * Builds tasks from a delegate plus its arguments without starting them. The generic class returns
 * result-producing tasks built as WaitableTask<TResult>. The non-generic class wraps Proc
 * delegates in WaitableTask, which keeps the arguments as an object array and later calls the
 * delegate by reflection. The list overloads take one Argument bundle per task, build each task
 * through the single-task overloads, and add it to a list that subscribes to its events; the
 * caller then starts them all with BeginAll and waits on the list.
 */
using System;

namespace ThreadLib
{
	public static class TaskFactory<TResult>
	{
		public static IWaitableTask<TResult> Create<TArg1>(Func<TArg1, TResult> method, TArg1 argument)
		{
			return new WaitableTask<TResult>(method, argument);
		}

		public static IWaitableTask<TResult> Create<TArg1, TArg2>(Func<TArg1, TArg2, TResult> method, TArg1 argument1, TArg2 argument2)
		{
			return new WaitableTask<TResult>(method, argument1, argument2);
		}

		public static IWaitableTask<TResult> Create<TArg1, TArg2, TArg3>(Func<TArg1, TArg2, TArg3, TResult> method, TArg1 argument1, TArg2 argument2, TArg3 argument3)
		{
			return new WaitableTask<TResult>(method, argument1, argument2, argument3);
		}

		/// <summary>
		/// Creates one task per bundle, appended in array order; an empty args array yields an
		/// empty list, and a null bundle throws NullReferenceException when its Argument1 is read.
		/// </summary>
		public static WaitableTaskList<TResult> Create<TArg1>(Func<TArg1, TResult> taskMethod, params Argument<TArg1>[] args)
		{
			WaitableTaskList<TResult> retVal = new WaitableTaskList<TResult>();
			foreach (Argument<TArg1> a in args)
			{
				// The typed list later casts each entry back to IWaitableTask<TResult> to read
				// Results, which is why it only takes tasks of that interface.
				retVal.AddTask(Create<TArg1>(taskMethod, a.Argument1));
			}
			return retVal;
		}

		public static WaitableTaskList<TResult> Create<TArg1, TArg2>(Func<TArg1, TArg2, TResult> taskMethod, params Argument<TArg1, TArg2>[] args)
		{
			WaitableTaskList<TResult> retVal = new WaitableTaskList<TResult>();
			foreach (Argument<TArg1, TArg2> a in args)
			{
				retVal.AddTask(Create<TArg1, TArg2>(taskMethod, a.Argument1, a.Argument2));
			}
			return retVal;
		}

		public static WaitableTaskList<TResult> Create<TArg1, TArg2, TArg3>(Func<TArg1, TArg2, TArg3, TResult> taskMethod, params Argument<TArg1, TArg2, TArg3>[] args)
		{
			WaitableTaskList<TResult> retVal = new WaitableTaskList<TResult>();
			foreach (Argument<TArg1, TArg2, TArg3> a in args)
			{
				retVal.AddTask(Create<TArg1, TArg2, TArg3>(taskMethod, a.Argument1, a.Argument2, a.Argument3));
			}
			return retVal;
		}
	}

	public static class TaskFactory
	{
		/// <summary>
		/// The params array here is empty, so Proc is invoked with no arguments.
		/// </summary>
		public static WaitableTask Create(Proc method)
		{
			return new WaitableTask(method);
		}

		public static WaitableTask Create<TArg>(Proc<TArg> method, TArg argument)
		{
			return new WaitableTask(method, argument);
		}

		public static WaitableTask Create<TArg1, TArg2>(Proc<TArg1, TArg2> method, TArg1 argument1, TArg2 argument2)
		{
			return new WaitableTask(method, argument1, argument2);
		}

		public static WaitableTask Create<TArg1, TArg2, TArg3>(Proc<TArg1, TArg2, TArg3> method, TArg1 argument1, TArg2 argument2, TArg3 argument3)
		{
			return new WaitableTask(method, argument1, argument2, argument3);
		}

		public static WaitableTaskList Create<TArg1>(Proc<TArg1> taskMethod, params Argument<TArg1>[] args)
		{
			WaitableTaskList retVal = new WaitableTaskList();
			foreach (Argument<TArg1> a in args)
			{
				// Resolves to the single-task overload above, because a.Argument1 is a TArg1 and
				// not an Argument<TArg1>.
				retVal.AddTask(Create<TArg1>(taskMethod, a.Argument1));
			}
			return retVal;
		}

		public static WaitableTaskList Create<TArg1, TArg2>(Proc<TArg1, TArg2> taskMethod, params Argument<TArg1, TArg2>[] args)
		{
			WaitableTaskList retVal = new WaitableTaskList();
			foreach (Argument<TArg1, TArg2> a in args)
			{
				retVal.AddTask(Create<TArg1, TArg2>(taskMethod, a.Argument1, a.Argument2));
			}
			return retVal;
		}

		public static WaitableTaskList Create<TArg1, TArg2, TArg3>(Proc<TArg1, TArg2, TArg3> taskMethod, params Argument<TArg1, TArg2, TArg3>[] args)
		{
			WaitableTaskList retVal = new WaitableTaskList();
			foreach (Argument<TArg1, TArg2, TArg3> a in args)
			{
				retVal.AddTask(Create<TArg1, TArg2, TArg3>(taskMethod, a.Argument1, a.Argument2, a.Argument3));
			}
			return retVal;
		}
	}
}
