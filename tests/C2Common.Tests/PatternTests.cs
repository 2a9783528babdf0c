/*
 * Tests containers that pick a handler by the argument's runtime type, and a generic singleton. A
 * handler registered for one exact type is called only for that type. Invoke reports whether a
 * handler ran or, in the Ex variant, what the handler returned. The singleton test starts eight
 * threads at once against a constructor that sleeps, to show that only one instance is ever made.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using C2Common.Multimethods;
using C2Common.Patterns;
using Xunit;

namespace C2Common.Tests
{
    /// <summary>
    /// J5 dispatch by the argument's runtime type, J6 one shared instance per type.
    /// </summary>
    public class PatternTests
    {
        class CCommand { }
        class CSave : CCommand { }
        class CPrint : CCommand { }
        class CQuit : CCommand { }
        /// <summary>
        /// A generic command, used to check that CBatch&lt;int&gt; and CBatch&lt;string&gt; are
        /// told apart.
        /// </summary>
        class CBatch<T> : CCommand { }

        [Fact]
        public void ContainerCallsTheHandlerOfTheRuntimeType()
        {
            List<string> aCalled = new List<string>();
            CMethodsContainer<CCommand> container = new CMethodsContainer<CCommand>();
            container.Add(new CMethodPtr<CSave, CCommand>(c => aCalled.Add("save")));
            container.Add(new CMethodPtr<CPrint, CCommand>(c => aCalled.Add("print")));
            container.Add(new CMethodPtr<CBatch<int>, CCommand>(c => aCalled.Add("batch of int")));

            CCommand[] aCommands = { new CPrint(), new CSave(), new CQuit(), new CBatch<int>(), new CBatch<string>() };
            // Invoke returns false when no handler fits: CQuit has none, and CBatch<string> is a
            // different type from CBatch<int>.
            Assert.Equal(new[] { true, true, false, true, false }, aCommands.Select(container.Invoke));
            Assert.Equal(new[] { "print", "save", "batch of int" }, aCalled);
        }

        [Fact]
        public void ContainerExReturnsWhatTheHandlerReturns()
        {
            CMethodsContainerEx<CCommand> container = new CMethodsContainerEx<CCommand>();
            container.Add(new CMethodPtrEx<CSave, CCommand>(c => c != null));
            container.Add(new CMethodPtrEx<CPrint, CCommand>(c => false));

            Assert.True(container.Invoke(new CSave()));
            Assert.False(container.Invoke(new CPrint()));
            // A command with no handler also gives false.
            Assert.False(container.Invoke(new CQuit()));
        }

        class CShared
        {
            /// <summary>
            /// Counts constructor runs across all threads.
            /// </summary>
            public static int Created;

            public CShared()
            {
                Interlocked.Increment(ref Created);
                // The pause widens the window in which a second thread could start another
                // construction.
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void SingletonIsCreatedOnceForAllThreads()
        {
            CShared[] aSeen = new CShared[8];
            Thread[] aThreads = Enumerable.Range(0, aSeen.Length).Select(i => new Thread(() => aSeen[i] = CSingletonT<CShared>.Instance)).ToArray();
            foreach (Thread thread in aThreads) thread.Start();
            foreach (Thread thread in aThreads) thread.Join();

            // Exactly one construction, and every thread got that same instance.
            Assert.Equal(1, CShared.Created);
            Assert.All(aSeen, seen => Assert.Same(CSingletonT<CShared>.Instance, seen));
        }
    }
}
