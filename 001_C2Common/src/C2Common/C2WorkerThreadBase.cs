/*
 * Runs a periodic job on a dedicated thread. After Start, the thread waits m_iFirstLoopSleepTime,
 * then m_iSleepTime, between calls to the subclass's OnThreadLoop. It stops when the kill event is
 * set, when OnThreadLoop returns false, or when OnError returns false. Three events coordinate it:
 * started marks entry into Run, kill asks the loop to end, and killed is set once Run has
 * finished, after OnThreadExit.
 */
using System;
using System.Linq;
using System.Threading;

namespace C2Common
{
	/// <summary>
	/// Klasa bazowa dla threadow wykonujacych prace cykliczna z wykorzystaniem czasu pracy co osiagniece timeout
	/// </summary>
    public abstract class C2WorkerThreadBase
    {
        protected Thread m_thread;
        /// <summary>
        /// Auto-reset, so one Set is consumed by a single wait; Start resets it before each launch.
        /// </summary>
        protected AutoResetEvent m_eventKill = new AutoResetEvent( false );
		protected ManualResetEvent m_eventStarted = new ManualResetEvent( false );
		/// <summary>
		/// Starts signalled, so WaitForKilledEvent returns at once before any Start; Start resets
		/// it.
		/// </summary>
		protected ManualResetEvent m_eventKilled = new ManualResetEvent( true );

        protected abstract bool OnThreadLoop();

        protected int m_iFirstLoopSleepTime = 1000;

        protected int m_iSleepTime = 2000;

		protected int m_iJoinWaitTime = 2000;

        public C2WorkerThreadBase()
        {        
        }

        public C2WorkerThreadBase(int iSleepTime)
        {
            m_iSleepTime = iSleepTime;
        }

        public void Start( ApartmentState apartment = ApartmentState.Unknown )
        {
            // A second Start while the thread is alive does nothing and leaves the events
            // untouched.
            if (m_thread !=null && m_thread.IsAlive)
                return;

            m_eventKilled.Reset();

			m_eventStarted.Reset();
            
			m_thread = new Thread(MainThreadProc);

            if (apartment != ApartmentState.Unknown)
                m_thread.SetApartmentState(apartment);
            
            // Reset before the thread starts, so a kill left from an earlier Stop does not end the
            // new loop at its first wait.
            m_eventKill.Reset();
            
			m_thread.Start();
        }

        public void Start( int iWaitMiliseconds, ApartmentState apartment = ApartmentState.Unknown )
        {
            Start( apartment );

            // Returns after the thread enters Run or after the timeout, whichever comes first; the
            // caller is not told which.
            m_eventStarted.WaitOne( iWaitMiliseconds );
        }

        public void Stop()
        {
            m_eventKill.Set();

            // The thread gets m_iJoinWaitTime ms (2000 by default) to leave after the kill; it is
            // aborted only if the join times out and it is still alive, and any exception from
            // Abort is dropped.
            if ( m_thread != null && !m_thread.Join( m_iJoinWaitTime ) && m_thread.IsAlive )
            {
                try
                {
                   m_thread.Abort();
                }
                catch ( Exception )
                {
                }
            }

            // Cleared so IsRunning reports false and the next Start builds a new thread.
            m_thread = null;
        }

		public bool WaitForKilledEvent( int iWaitMiliseconds )
		{
			return m_eventKilled.WaitOne( iWaitMiliseconds );
		}

		public bool IsRunning()
		{
			if ( m_thread == null )
				return false;

			return m_thread.IsAlive;
		}

        /// <summary>
        /// True keeps the loop going after an exception from one iteration; false ends it. The
        /// default keeps going.
        /// </summary>
        protected virtual bool OnError( Exception ex )
        {
            return true;
        }

        private void MainThreadProc()
        {
            Run();
        }

        /// <summary>
        /// Use this function to run your test function in main thread.
        /// </summary>
        protected virtual void Run()
        {
            try
            {
                try
                {
                    // Set before OnThreadStart, so Start(int) may return while OnThreadStart is
                    // still running.
                    m_eventStarted.Set();

                    OnThreadStart();

                    bool bFirst = true;
                    while (true)
                    {
                        try
                        {
                            // With the defaults, the first OnThreadLoop runs 1000 ms after start
                            // and each later one 2000 ms after the previous returned; a kill
                            // during a wait ends the loop without another call.
                            if( m_eventKill.WaitOne( bFirst ? m_iFirstLoopSleepTime : m_iSleepTime, false ) )
                                break;
                        
                            bFirst = false;

                            if (!OnThreadLoop())
                                break;
                        }
                        catch (Exception ex)
                        {
                            if ( !OnError( ex ) )
                                break;
                        }
                    }
                }
                catch( ThreadInterruptedException )
                {
                }
                catch( ThreadAbortException )
                {
                }
                catch ( Exception ex )
                {
                    // Reached by exceptions from OnThreadStart; OnError's result is ignored here,
                    // as the loop is already left.
                    OnError(ex);
                }
            }
            finally
            {
                try
                {
                    OnThreadExit();
                }
                catch( ThreadInterruptedException )
                {
                }
                catch( ThreadAbortException )
                {
                }
                catch ( Exception )
                {
                }

                // Set last, even if OnThreadExit threw, so WaitForKilledEvent returns only after
                // the cleanup step.
                m_eventKilled.Set();
            }
        }

        protected virtual void OnThreadStart()
        {
        }

        protected virtual void OnThreadExit()
        {
        }
    }
}
