using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace C2Common.Tests
{
    /// <summary>
    /// J4: command queues by key, through C2CommandDispatchers as a caller uses them.
    /// </summary>
    public class CommandDispatcherTests
    {
        [Fact]
        public void TasksOfOneKeyRunOneAtATimeInOrderOnTheQueuesThread()
        {
            C2CommandDispatchers<string> dispatchers = new C2CommandDispatchers<string>();
            List<string> aRun = new List<string>();
            HashSet<int> workerThreads = new HashSet<int>();
            HashSet<int> callerThreads = new HashSet<int>();
            int iRunning = 0, iMaxRunning = 0;
            ManualResetEvent gate = new ManualResetEvent(false);

            Action<string, bool> attach = (strName, bWait) =>
            {
                lock (callerThreads) callerThreads.Add(Environment.CurrentManagedThreadId);
                dispatchers["queue"].Proceed(() =>
                {
                    iMaxRunning = Math.Max(iMaxRunning, Interlocked.Increment(ref iRunning));
                    if (bWait) gate.WaitOne();
                    Thread.Sleep(10);
                    lock (aRun) aRun.Add(strName);
                    workerThreads.Add(Environment.CurrentManagedThreadId);
                    Interlocked.Decrement(ref iRunning);
                });
            };

            // The first task holds the queue while three more are attached one after another.
            List<Thread> callers = new List<Thread>();
            foreach (string strName in new[] { "A", "B", "C", "D" })
            {
                Thread caller = new Thread(() => attach(strName, strName == "A"));
                caller.Start();
                callers.Add(caller);
                Thread.Sleep(200);
            }
            gate.Set();
            callers.ForEach(t => Assert.True(t.Join(5000)));

            Assert.Equal(new[] { "A", "B", "C", "D" }, aRun);
            Assert.Equal(1, iMaxRunning);
            Assert.Single(workerThreads);
            Assert.DoesNotContain(workerThreads.Single(), callerThreads);
            Assert.True(dispatchers["queue"].Proceed(() => Thread.CurrentThread.IsBackground));
        }

        [Fact]
        public void FunctionsReturnTheirResults()
        {
            C2CommandsDispatcher dispatcher = new C2CommandDispatchers<int>()[1];
            Assert.Equal(42, dispatcher.Proceed((int a, int b) => a * b, 6, 7));
            Assert.Equal("123456", dispatcher.Proceed((int a, int b, int c, int d, int e, int f) => string.Concat(a, b, c, d, e, f), 1, 2, 3, 4, 5, 6));
        }

        [Fact]
        public void OneKeyGivesOneDispatcherAndTwoKeysTwo()
        {
            C2CommandDispatchers<string> dispatchers = new C2CommandDispatchers<string>();
            Assert.Same(dispatchers["a"], dispatchers["a"]);
            Assert.NotSame(dispatchers["a"], dispatchers["b"]);
        }

        [Fact]
        public void ThrowingTaskReportsToItsCallerAndTheNextStillRuns()
        {
            C2CommandsDispatcher dispatcher = new C2CommandDispatchers<string>()["queue"];
            InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => dispatcher.Proceed(() => { throw new InvalidOperationException("task failed"); }));
            Assert.Equal("task failed", ex.Message);
            Assert.Equal(5, dispatcher.Proceed(() => 5));
        }
    }
}
