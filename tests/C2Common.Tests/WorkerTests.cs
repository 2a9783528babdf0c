/*
 * Tests the background-work helpers. They cover a worker-thread subclass that loops on a timer,
 * reports errors and ends when its loop returns false or Stop is called, and a simple worker that
 * runs one action on another thread. They also cover fire-and-forget pool calls, a caller that
 * waits for a function's result up to a timeout, and a caller that runs every action on one thread
 * of its own. Exceptions thrown inside actions must not reach the test.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace C2Common.Tests
{
    /// <summary>
    /// J3: background work.
    /// </summary>
    public class WorkerTests
    {
        /// <summary>
        /// Loops every 10 ms; the second loop throws, the fifth ends the thread unless bForever.
        /// </summary>
        class CCountingWorker : C2WorkerThreadBase
        {
            /// <summary>
            /// Written on the worker thread and read by the test only after the killed event has
            /// been waited on.
            /// </summary>
            public int Loops;
            public List<string> Events = new List<string>();
            readonly bool m_bForever;

            /// <summary>
            /// The base argument and m_iFirstLoopSleepTime, an inherited field set before Start,
            /// keep the loops 10 ms apart as the summary states.
            /// </summary>
            public CCountingWorker(bool bForever) : base(10)
            {
                m_iFirstLoopSleepTime = 10;
                m_bForever = bForever;
            }

            protected override void OnThreadStart() { Events.Add("start"); }

            protected override bool OnThreadLoop()
            {
                // The pre-increment counts the current call, so the second call throws; OnError
                // returning true keeps the loop going, and the fifth call returns false unless
                // m_bForever is set.
                if (++Loops == 2)
                    throw new InvalidOperationException("loop 2");
                return m_bForever || Loops < 5;
            }

            protected override bool OnError(Exception ex)
            {
                Events.Add(ex.Message);
                return true;
            }

            protected override void OnThreadExit() { Events.Add("exit"); }
        }

        [Fact]
        public void WorkerThreadLoopsUntilItsLoopOrStopEndsIt()
        {
            CCountingWorker worker = new CCountingWorker(false);
            // The loops run 1, 2 (which throws), 3, 4 and 5, so the thread ends after exactly
            // five, with the one error recorded between start and exit.
            worker.Start(5000);
            Assert.True(worker.WaitForKilledEvent(5000));
            Assert.Equal(5, worker.Loops);
            Assert.Equal(new[] { "start", "loop 2", "exit" }, worker.Events);

            CCountingWorker endless = new CCountingWorker(true);
            endless.Start(5000);
            // The 100 ms sleep gives the endless worker time to start; WaitForKilledEvent(0)
            // succeeding right after Stop shows that Stop returns only once the thread has ended.
            Thread.Sleep(100);
            Assert.True(endless.IsRunning());
            endless.Stop();
            Assert.True(endless.WaitForKilledEvent(0));
            Assert.Equal("exit", endless.Events[endless.Events.Count - 1]);
        }

        [Fact]
        public void SimpleWorkerRunsItsActionOnceOnItsOwnThread()
        {
            int iThread = 0;
            ManualResetEvent done = new ManualResetEvent(false);
            // The action records its thread id, signals and then throws, and the exception must
            // not escape the worker.
            C2WorkerThreadSimple worker = new C2WorkerThreadSimple(() => { iThread = Environment.CurrentManagedThreadId; done.Set(); throw new Exception("swallowed"); });
            worker.Start();
            Assert.True(done.WaitOne(5000));
            worker.Stop();
            Assert.NotEqual(Environment.CurrentManagedThreadId, iThread);
        }

        [Fact]
        public void AsyncCallRunsOnThePoolWithItsArgument()
        {
            ManualResetEvent done = new ManualResetEvent(false);
            string strReceived = null;
            // Checks that an exception in a pool call does not reach the test; only the second
            // call is waited for.
            CAsyncCall.Proceed(() => { throw new Exception("swallowed"); });
            CAsyncCall<string>.Proceed(s => { strReceived = s; done.Set(); }, "value");
            Assert.True(done.WaitOne(5000));
            Assert.Equal("value", strReceived);
        }

        [Fact]
        public void AsynchronousCallerReturnsTheResultOrGivesUpAtTheTimeout()
        {
            // Proceed returns true and sets ReturnValue when the function finishes within the
            // timeout; on a timeout or an exception it returns false, and ReturnValue stays null
            // after a timeout.
            CAsynchronousCaller caller = new CAsynchronousCaller(p => (int)p * 2, TimeSpan.FromSeconds(5));
            Assert.True(caller.Proceed(21));
            Assert.Equal(42, caller.ReturnValue);

            CAsynchronousCaller slow = new CAsynchronousCaller(p => { Thread.Sleep(5000); return 1; }, TimeSpan.FromMilliseconds(100));
            Assert.False(slow.Proceed(null));
            Assert.Null(slow.ReturnValue);

            Assert.False(new CAsynchronousCaller(p => { throw new InvalidOperationException(); }, TimeSpan.FromSeconds(5)).Proceed(null));
        }

        [Fact]
        public void SingleThreadCallerRunsEveryActionOnOneThreadUntilATimeout()
        {
            CSingleThreadAsynchronousCaller caller = new CSingleThreadAsynchronousCaller(TimeSpan.FromSeconds(5));
            try
            {
                // Both actions return the same thread id, different from the test's, so every
                // action runs on one dedicated thread.
                Assert.True(caller.ExecuteAction(p => Environment.CurrentManagedThreadId, null));
                object first = caller.ReturnValue;
                Assert.True(caller.ExecuteAction(p => Environment.CurrentManagedThreadId, null));
                Assert.Equal(first, caller.ReturnValue);
                Assert.NotEqual(Environment.CurrentManagedThreadId, first);
            }
            finally
            {
                // In finally, so the caller is disposed even when an assertion fails.
                caller.Dispose();
            }

            CSingleThreadAsynchronousCaller slow = new CSingleThreadAsynchronousCaller(TimeSpan.FromMilliseconds(100));
            // After one action times out, a quick later action also returns false, as the second
            // assertion expects.
            Assert.False(slow.ExecuteAction(p => { Thread.Sleep(5000); return null; }, null));
            Assert.False(slow.ExecuteAction(p => 1, null));
        }
    }
}
