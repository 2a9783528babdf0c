using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using C2Common.Patterns;

namespace C2Common
{
    /// <summary>
    /// A command queue: the tasks attached through Proceed run one at a time, in the order they
    /// were attached, on the dispatcher's own worker thread. Proceed returns the task's result
    /// once it has run, or throws the task's exception to its caller.
    /// </summary>
    public class C2CommandsDispatcher : CFuncCaller
    {
        /// <summary>
        /// A task waiting in the queue; the caller waits on m_eventDone.
        /// </summary>
        abstract class CCommand
        {
            public ManualResetEvent m_eventDone = new ManualResetEvent( false );
            public ExceptionDispatchInfo m_exception;
            public abstract void Execute();
        }

        class CCommand<TResult> : CCommand
        {
            IFuncProxy<TResult> m_callable;
            public TResult m_result;
            public CCommand( IFuncProxy<TResult> callable ) { m_callable = callable; }
            public override void Execute() { m_result = m_callable.Proceed(); }
        }

        class CCommandsThread : CQueuedCommandsProcessingThread<CCommand>
        {
            public CCommandsThread( CQueuedCommandsQueueT<CCommand> queue ) : base( queue, Timeout.Infinite )
            {
            }

            /// <summary>
            /// The worker must not keep the process alive at exit.
            /// </summary>
            protected override void OnThreadStart()
            {
                Thread.CurrentThread.IsBackground = true;
            }

            protected override bool OnThreadLoop()
            {
                return true;
            }

            /// <summary>
            /// GetAllItems returns the tasks oldest first, the order PopItem takes them in. A task
            /// that throws hands its exception to its caller and the next task still runs.
            /// </summary>
            protected override void ProcessQueue()
            {
                foreach ( CCommand command in m_queue.GetAllItems() )
                {
                    try
                    {
                        command.Execute();
                    }
                    catch ( Exception ex )
                    {
                        command.m_exception = ExceptionDispatchInfo.Capture( ex );
                    }
                    command.m_eventDone.Set();
                }
            }
        }

        CQueuedCommandsQueueT<CCommand> m_queue = new CQueuedCommandsQueueT<CCommand>();
        CCommandsThread m_thread;

        public C2CommandsDispatcher()
        {
            m_thread = new CCommandsThread( m_queue );
            m_thread.Start();
        }

        protected override TResult ProceedInternal<TResult>( IFuncProxy<TResult> callable )
        {
            CCommand<TResult> command = new CCommand<TResult>( callable );
            m_queue.Add( command );
            command.m_eventDone.WaitOne();

            if ( command.m_exception != null )
            {
                command.m_exception.Throw();
            }
            return command.m_result;
        }
    }
}
