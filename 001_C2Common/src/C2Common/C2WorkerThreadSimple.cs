/*
 * Runs one Action once on a dedicated thread, with the same started, kill and killed events as the
 * looping worker. Stop sets the kill event, which this class itself never waits on, so a
 * still-running function ends only through the abort after the join timeout.
 */
using System;
using System.Linq;
using System.Threading;

namespace C2Common
{
    public class C2WorkerThreadSimple
    {
		protected Thread m_thread;

		private Action m_threadFunction;

		protected AutoResetEvent m_eventKill = new AutoResetEvent( false );
		protected ManualResetEvent m_eventStarted = new ManualResetEvent( false );
		protected ManualResetEvent m_eventKilled = new ManualResetEvent( true );

		public C2WorkerThreadSimple( Action threadFunction  )
		{
			m_threadFunction = threadFunction;
		}

		public void Start( ApartmentState apartment = ApartmentState.Unknown )
		{
			if (m_thread !=null && m_thread.IsAlive)
				return;

			m_eventKilled.Reset();

			m_eventStarted.Reset();

			m_thread = new Thread(MainThreadProc);

			if (apartment != ApartmentState.Unknown)
				m_thread.SetApartmentState(apartment);

			m_eventKill.Reset();

			m_thread.Start();
		}


		public void Stop( int iWaitTime = 2000 )
		{
			m_eventKill.Set();

			// If the function has not returned within iWaitTime ms (2000 by default), the thread
			// is aborted.
			if ( m_thread != null && !m_thread.Join( iWaitTime ) && m_thread.IsAlive )
			{
				try
				{
					m_thread.Abort();
				}
				catch ( Exception )
				{
				}
			}

			m_thread = null;
		}

		public bool IsRunning()
		{
			if ( m_thread == null )
				return false;

			return m_thread.IsAlive;
		}

		private void MainThreadProc()
		{
			try
			{
				try
				{
					m_eventStarted.Set();

					// A null function just signals and exits; exceptions from the function are
					// discarded, and killed is set whether it returned or threw.
					if( m_threadFunction != null )
						m_threadFunction();
				}
				catch
				{
				}
			}
			finally
			{
				m_eventKilled.Set();
			}
		}

    }
}
