/*
 * Runs delegates one at a time on a dedicated worker thread, making the caller wait up to a fixed
 * timeout for each. ExecuteAction hands the action and its parameter over through shared fields.
 * The worker polls every 10 ms, runs the action, stores the result in ReturnValue and clears the
 * in-progress flag that the caller is polling. A timeout or a throwing action ends the worker for
 * good, and every later call then returns false.
 */
using System;
using System.Threading;

namespace C2Common
{
	public class CSingleThreadAsynchronousCaller
	{
		public delegate Object CallerAction( Object param );

		Thread m_workerThread;
		CallerAction m_currentAction;
		Object m_param;
		TimeSpan m_timeout;
		/// <summary>
		/// Volatile so each polling thread sees the other's changes to these flags.
		/// </summary>
		volatile bool m_bActionInProgress;
		volatile bool m_bAlive = true;
		Object m_returnValue;

		public Object ReturnValue
		{
			get { return m_returnValue; }
		}

		public CSingleThreadAsynchronousCaller( TimeSpan timeout )
		{
			m_timeout = timeout;
			m_workerThread = new Thread( new ThreadStart( ThreadMain ) );
			m_workerThread.Start();
		}

		void ThreadMain()
		{
			try
			{
				while ( m_bAlive )
				{
					if ( m_currentAction != null )
					{
						m_returnValue = m_currentAction( m_param );
						m_currentAction = null;
						m_bActionInProgress = false;
					}

					Thread.Sleep( 10 );
				}
			}
			// An action that throws ends the worker as a timeout does: the call and every later
			// one return false.
			catch ( Exception )
			{
				m_bAlive = false;
			}
		}

		public bool ExecuteAction( CallerAction action, Object param )
		{
			if ( !m_bAlive ) return false;

			// A call made from inside an action already runs on the worker, so it runs inline;
			// waiting for the busy worker would only end in a timeout.
			if ( Thread.CurrentThread.ManagedThreadId == m_workerThread.ManagedThreadId )
			{
				m_returnValue = action( param );
				return true;
			}

			DateTime now = DateTime.Now;
			m_param = param;
			// The flag is raised before the worker can see the action, so a quick action cannot
			// clear it before it is set.
			m_bActionInProgress = true;
			m_currentAction = action;

			while ( m_bActionInProgress )
			{
				if ( DateTime.Now - now > m_timeout )
				{
					// Aborting raises ThreadAbortException in the worker. ThreadMain catches it
					// and clears m_bAlive.
					m_workerThread.Abort();
					return false;
				}

				Thread.Sleep( 10 );
			}

			return true;
		}

		public void Dispose()
		{
			m_workerThread.Abort();
		}
	}
}
