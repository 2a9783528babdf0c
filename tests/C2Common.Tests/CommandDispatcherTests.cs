/*
 * Tests the per-key command dispatchers as a caller uses them. Tasks handed to the same key must
 * run one at a time, in arrival order, on one background thread that is not the caller's. A task
 * on another key must not wait for a held key. An exception from a task must reach the caller of
 * Proceed without stopping later tasks, and a plain queue must return items first-in first-out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using C2Common.Patterns;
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
            // iRunning counts tasks inside the body at the same moment; iMaxRunning keeps the
            // peak, which stays 1 only if the queue runs its tasks one after another.
            int iRunning = 0, iMaxRunning = 0;
            // Keeps task A blocked so that B, C and D are all queued behind it before anything
            // else runs.
            ManualResetEvent gate = new ManualResetEvent(false);

            Action<string, bool> attach = (strName, bWait) =>
            {
                lock (callerThreads) callerThreads.Add(Environment.CurrentManagedThreadId);
                dispatchers["queue"].Proceed(() =>
                {
                    // Increment returns the new count, so a second task running alongside would
                    // push the peak to 2.
                    iMaxRunning = Math.Max(iMaxRunning, Interlocked.Increment(ref iRunning));
                    if (bWait) gate.WaitOne();
                    Thread.Sleep(10);
                    lock (aRun) aRun.Add(strName);
                    workerThreads.Add(Environment.CurrentManagedThreadId);
                    Interlocked.Decrement(ref iRunning);
                });
            };

            // The first task holds the queue while three more are attached one after another;
            // each next caller starts once the previous one waits in Proceed, its task queued.
            List<Thread> callers = new List<Thread>();
            foreach (string strName in new[] { "A", "B", "C", "D" })
            {
                // foreach gives each lambda its own strName; only A waits on the gate.
                Thread caller = new Thread(() => attach(strName, strName == "A"));
                caller.Start();
                callers.Add(caller);
                // Spins until the caller blocks inside Proceed or ends, so callers reach the queue
                // strictly as A, B, C, D; without this the run order asserted below would depend
                // on thread scheduling.
                while ((caller.ThreadState & (ThreadState.WaitSleepJoin | ThreadState.Stopped)) == 0)
                    Thread.Sleep(1);
            }
            // A is released only after all four are queued, so the run-order check proves queuing
            // rather than calls that happened to come in sequence.
            gate.Set();
            // The 5-second limit turns a deadlock into a failed assertion instead of a hung test
            // run.
            callers.ForEach(t => Assert.True(t.Join(5000)));

            Assert.Equal(new[] { "A", "B", "C", "D" }, aRun);
            Assert.Equal(1, iMaxRunning);
            Assert.Single(workerThreads);
            // The one worker thread must differ from every caller thread, so tasks run on the
            // queue's own thread.
            Assert.DoesNotContain(workerThreads.Single(), callerThreads);
            // Proceed hands back the task's return value, here whether the queue thread is a
            // background thread.
            Assert.True(dispatchers["queue"].Proceed(() => Thread.CurrentThread.IsBackground));
        }

        [Fact]
        public void TaskOfAnotherKeyRunsWhileOneKeyIsHeld()
        {
            C2CommandDispatchers<string> dispatchers = new C2CommandDispatchers<string>();
            ManualResetEvent gate = new ManualResetEvent(false);
            Thread held = new Thread(() => dispatchers["a"].Proceed(() => gate.WaitOne()));
            held.Start();
            try
            {
                while ((held.ThreadState & (ThreadState.WaitSleepJoin | ThreadState.Stopped)) == 0)
                    Thread.Sleep(1);
                int iResult = 0;
                // Key "b" must finish within five seconds while "a" is still held, which shows the
                // keys do not share one queue.
                Thread other = new Thread(() => iResult = dispatchers["b"].Proceed(() => 5));
                other.Start();
                Assert.True(other.Join(5000));
                Assert.Equal(5, iResult);
            }
            finally
            {
                // Opened in finally so the held thread ends even when an assertion above fails.
                gate.Set();
            }
            Assert.True(held.Join(5000));
        }

        [Fact]
        public void QueueGivesItemsBackInTheOrderTheyCame()
        {
            CQueuedCommandsQueueT<string> queue = new CQueuedCommandsQueueT<string>();
            queue.Add("a");
            queue.Add("b");
            Assert.Equal("a", queue.PopItem());
            Assert.Equal("b", queue.PopItem());
        }

        [Fact]
        public void ThrowingTaskReportsToItsCallerAndTheNextStillRuns()
        {
            C2CommandsDispatcher dispatcher = new C2CommandDispatchers<string>()["queue"];
            // The task's own exception type and message come back to the caller of Proceed.
            InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => dispatcher.Proceed(() => { throw new InvalidOperationException("task failed"); }));
            Assert.Equal("task failed", ex.Message);
            // After a failing task the same dispatcher still runs the next one and returns its
            // value.
            Assert.Equal(5, dispatcher.Proceed(() => 5));
        }
    }
}
