/*
 * Exercises ThreadLib's tasks and task lists through TaskFactory. A gated task shows the body runs
 * on another thread, Begin can't restart a running task but can rerun a completed one, timed waits
 * return false and ReturnComplete throws TimeoutException. Failures are reported through Errored,
 * LastException, a rethrow from ReturnComplete and HasErrors, and a failure does not carry over to
 * the next run. Lists built from Argument arrays run every task, raise TaskComplete and
 * ListComplete, and keep their Results in argument order. Many quick tasks must still complete and
 * leave Elapsed frozen, which exposes races between a fast body and the waiter.
 */
using System;
using System.Linq;
using System.Threading;
using ThreadLib;
using Xunit;

namespace Tests
{
    public class ThreadLibTests
    {
        /// <summary>
        /// Ten seconds, enough for any wait in these tests to finish normally.
        /// </summary>
        private const int Timeout = 10000;

        [Fact]
        public void SingleTask_RunsOnAnotherThread_WaitsAndRunsAgainOnceComplete()
        {
            // Holds the body at its first step until set, so the task can be seen started but not
            // complete.
            var gate = new ManualResetEvent(false);
            // AutoResetEvent resets after each successful wait, so the second WaitOne needs a
            // second Completed event.
            var completed = new AutoResetEvent(false);
            // runner starts equal to caller, so the NotEqual check also fails if the body never
            // ran.
            int runs = 0, caller = Thread.CurrentThread.ManagedThreadId, runner = caller;
            WaitableTask task = TaskFactory.Create<ManualResetEvent>(g =>
            {
                // g is the gate passed as the task's argument.
                g.WaitOne(Timeout);
                // A 50 ms sleep leaves margin above the 40 ms Elapsed check and gives the yield
                // callback time to run.
                Thread.Sleep(50);
                runner = Thread.CurrentThread.ManagedThreadId;
                Interlocked.Increment(ref runs);
            }, gate);
            task.Completed += (s, e) => completed.Set();
            Assert.False(task.IsStarted);

            task.Begin();
            Assert.True(task.IsStarted);
            Assert.False(task.IsComplete);
            // Begin on a running task throws ApplicationException rather than starting a second
            // run.
            Assert.Throws<ApplicationException>(() => task.Begin());
            // Both overloads return false when 50 ms pass with the gate still shut.
            Assert.False(task.WaitComplete(50));
            Assert.False(task.WaitComplete(() => { }, 10, 50));
            gate.Set();
            int yields = 0;
            // The callback is expected every 10 ms while waiting, so the 50 ms sleep makes yields
            // at least 1.
            Assert.True(task.WaitComplete(() => yields++, 10, Timeout));
            Assert.True(completed.WaitOne(Timeout));

            Assert.True(task.IsComplete);
            Assert.NotEqual(caller, runner);
            Assert.True(yields > 0);
            // Elapsed stops at completion: 20 ms later it still reads the same.
            TimeSpan elapsed = task.Elapsed;
            Assert.True(elapsed.TotalMilliseconds >= 40, "Elapsed " + elapsed);
            Thread.Sleep(20);
            Assert.Equal(elapsed, task.Elapsed);

            // A completed task may be begun again; the gate is still set, so this run doesn't
            // block and runs reaches 2.
            task.Begin();
            Assert.True(task.WaitComplete(Timeout));
            Assert.True(completed.WaitOne(Timeout));
            Assert.Equal(2, runs);
        }

        [Fact]
        public void TaskWithResult_ReturnsIt_OrThrowsPastItsTimeout()
        {
            // The type argument of TaskFactory<int> is the result type and the method's are the
            // parameter types: 6 * 7 = 42.
            IWaitableTask<int> product = TaskFactory<int>.Create<int, int>((a, b) => a * b, 6, 7);
            // string + int + char concatenates left to right: "x" + 1 + 'y' = "x1y".
            IWaitableTask<string> joined = TaskFactory<string>.Create<string, int, char>((a, b, c) => a + b + c, "x", 1, 'y');
            product.Begin();
            joined.Begin();

            // ReturnComplete, Results and GetResults all read the same stored result.
            Assert.Equal(42, product.ReturnComplete(Timeout));
            Assert.Equal(42, product.Results);
            Assert.Equal(42, product.GetResults());
            Assert.Equal("x1y", joined.ReturnComplete(() => { }, 10, Timeout));

            var gate = new ManualResetEvent(false);
            // The body blocks on the gate and returns 1 once it opens, or 0 if its own wait times
            // out.
            IWaitableTask<int> slow = TaskFactory<int>.Create<ManualResetEvent>(g => g.WaitOne(Timeout) ? 1 : 0, gate);
            slow.Begin();
            // Both overloads throw TimeoutException after 50 ms; the task keeps running, so once
            // the gate opens it still returns 1.
            Assert.Throws<TimeoutException>(() => slow.ReturnComplete(50));
            Assert.Throws<TimeoutException>(() => slow.ReturnComplete(() => { }, 10, 50));
            gate.Set();
            Assert.Equal(1, slow.ReturnComplete(Timeout));
        }

        [Fact]
        public void FailingTask_RaisesErrored_ThenCompleted_AndItsListHasErrors()
        {
            // One exception instance, so Assert.Same can find it under any wrapping.
            var boom = new InvalidOperationException("boom");
            var completed = new ManualResetEvent(false);
            Exception raised = null;
            WaitableTask task = TaskFactory.Create(() => { throw boom; });
            // Errored's exception may wrap boom, hence GetBaseException below; LastException is
            // the very object Errored reported.
            task.Errored += (s, e) => raised = e.Exception;
            task.Completed += (s, e) => completed.Set();

            task.Begin();
            Assert.True(completed.WaitOne(Timeout));
            // raised is read only after Completed fires, so Errored must have run before
            // Completed.
            Assert.Same(boom, raised.GetBaseException());
            Assert.Same(raised, task.LastException);

            // 200 bodies that throw at once: each must still complete and record LastException.
            for (int i = 0; i < 200; i++)
            {
                WaitableTask failing = TaskFactory.Create(() => { throw boom; });
                failing.Begin();
                Assert.True(failing.WaitComplete(Timeout));
                Assert.NotNull(failing.LastException);
            }

            int calls = 0;
            // calls counts runs: run 1 returns 5, run 2 throws boom, run 3 returns 5 again, so a
            // failure does not stick to the next run.
            IWaitableTask<int> failsSecond = TaskFactory<int>.Create<int>(x => { if (++calls == 2) throw boom; return x; }, 5);
            failsSecond.Begin();
            Assert.Equal(5, failsSecond.ReturnComplete(Timeout));
            failsSecond.Begin();
            // ThrowsAny accepts a wrapper type; GetBaseException still reaches boom through both
            // overloads.
            Assert.Same(boom, Assert.ThrowsAny<Exception>(() => failsSecond.ReturnComplete(Timeout)).GetBaseException());
            Assert.Same(boom, Assert.ThrowsAny<Exception>(() => failsSecond.ReturnComplete(() => { }, 10, Timeout)).GetBaseException());
            failsSecond.Begin();
            Assert.Equal(5, failsSecond.ReturnComplete(Timeout));

            // Two tasks, for arguments 0 and 1; only the task for 1 throws, and HasErrors stays
            // false until something runs.
            WaitableTaskList list = TaskFactory.Create<int>(x => { if (x == 1) throw boom; }, new Argument<int>(0), new Argument<int>(1));
            Assert.False(list.HasErrors);
            list.BeginAll();
            Assert.True(list.WaitComplete(Timeout));
            Assert.True(list.HasErrors);
            // The last task is the one for 1; rerun, it fails again and must still complete.
            IWaitableTask again = list.Tasks.Last();
            again.Begin();
            Assert.True(again.WaitComplete(Timeout), "a task of the list failing a second time never completed");
        }

        [Fact]
        public void TaskLists_FromArgumentArrays_RunEveryTaskAndComplete()
        {
            // Tasks add to sum concurrently, so each add goes through Interlocked.
            int sum = 0;
            WaitableTaskList one = TaskFactory.Create<int>(a => Interlocked.Add(ref sum, a), new Argument<int>(1), new Argument<int>(2));
            WaitableTaskList two = TaskFactory.Create<int, int>((a, b) => Interlocked.Add(ref sum, a * b), new Argument<int, int>(3, 4));
            WaitableTaskList three = TaskFactory.Create<int, int, int>((a, b, c) => Interlocked.Add(ref sum, a * b * c), new Argument<int, int, int>(2, 3, 5));
            // Four tasks in all (two in the first list, one in each of the others) and three
            // lists.
            var tasksDone = new CountdownEvent(4);
            var listsDone = new CountdownEvent(3);
            foreach (WaitableTaskListBase list in new WaitableTaskListBase[] { one, two, three })
            {
                // Handlers are attached before BeginAll, so no event can fire unheard.
                list.TaskComplete += (s, e) => tasksDone.Signal();
                list.ListComplete += (s, e) => listsDone.Signal();
                list.BeginAll();
            }

            Assert.True(one.WaitComplete(Timeout));
            Assert.True(two.WaitComplete(() => { }, 10, Timeout));
            Assert.True(three.WaitComplete(Timeout));
            Assert.True(tasksDone.Wait(Timeout));
            Assert.True(listsDone.Wait(Timeout));
            // 1 + 2 from the first list, 3 × 4 = 12 and 2 × 3 × 5 = 30: 45.
            Assert.Equal(1 + 2 + 12 + 30, sum);
            Assert.True(one.IsCompleted && one.AreAllCompleted());
            Assert.Equal(2, one.Tasks.Count());
            Assert.False(one.HasErrors);

            WaitableTaskList<int> products = TaskFactory<int>.Create<int, int>((a, b) =>
            {
                // a = 1 sleeps 40 ms, 2 sleeps 30 and 3 sleeps 20, so the tasks finish in reverse
                // order.
                Thread.Sleep(10 * (5 - a));
                return a * b;
            }, new Argument<int, int>(1, 2), new Argument<int, int>(2, 3), new Argument<int, int>(3, 4));
            products.BeginAll();
            Assert.True(products.WaitComplete(Timeout));
            // Results keep argument order (1·2, 2·3, 3·4) whatever order the tasks finished in,
            // and the indexer reads the same list.
            Assert.Equal(new[] { 2, 6, 12 }, products.Results);
            Assert.Equal(6, products[1]);
            Assert.Equal(3, products.Tasks.Count());
            // The list's elapsed time covers its slowest task, at least about the 40 ms sleep; the
            // limit is set at 25.
            Assert.True(products.Elapsed.TotalMilliseconds >= 25, "Elapsed " + products.Elapsed);
        }

        [Fact]
        public void QuickTasksAndLists_AlwaysComplete_AndTheirTimersStop()
        {
            // 300 rounds of empty bodies, which finish about as soon as they start, to expose any
            // lost completion.
            for (int i = 0; i < 300; i++)
            {
                WaitableTaskList list = TaskFactory.Create<int>(x => { }, new Argument<int>(i));
                list.BeginAll();
                Assert.True(list.WaitComplete(2000), "list " + i + " never completed");

                WaitableTask task = TaskFactory.Create(() => { });
                task.Begin();
                Assert.True(task.WaitComplete(2000), "task " + i + " never completed");

                // A 1 ms sleep must not move either Elapsed, so both timers stop at completion.
                TimeSpan listElapsed = list.Elapsed, taskElapsed = task.Elapsed;
                Thread.Sleep(1);
                Assert.Equal(listElapsed, list.Elapsed);
                Assert.Equal(taskElapsed, task.Elapsed);
            }
        }
    }
}
