/*
 * Base for a worker thread that drains a shared command queue. The constructor subscribes to the
 * queue's EventDataReady, so each addition sets an auto-reset event. Run waits on the kill and
 * data events with a timeout: kill ends the loop, a data signal calls ProcessQueue, and a timeout
 * either processes leftover items or calls OnThreadLoop. On exit OnThreadExit always runs, and
 * m_eventKilled is set last.
 */
using System.Threading;

namespace C2Common.Patterns
{
	public abstract class CQueuedCommandsProcessingThread<T> : C2WorkerThreadBase where T : class
	{
		protected CQueuedCommandsQueueT<T> m_queue = null;
		protected abstract void ProcessQueue();
		protected AutoResetEvent m_eventDataReady = new AutoResetEvent( false );

		public CQueuedCommandsProcessingThread( CQueuedCommandsQueueT<T> queue, int iSleepTime ) : base( iSleepTime )
		{
			m_queue = queue;
			m_queue.EventDataReady += m_queue_EventDataReady;
		}

		private void m_queue_EventDataReady()
		{
			m_eventDataReady.Set();
		}

		protected override void Run()
		{
			try
			{
				m_eventStarted.Set();		
				OnThreadStart();

				bool bFirstLoop = true;
				while ( true )
				{
					WaitHandle[] waitHandles = new WaitHandle[] { m_eventKill, m_eventDataReady };
					// The kill event is at index 0, so WaitAny reports it first when both events
					// are signalled.
					int wait = WaitHandle.WaitAny( waitHandles, bFirstLoop ? m_iFirstLoopSleepTime : m_iSleepTime );		

					if ( wait == 0 ) break; // thread is killed
					bFirstLoop = false;
					
					if ( wait == WaitHandle.WaitTimeout )
					{
						if ( m_queue.Empty )
							OnThreadLoop();
						else
							ProcessQueue();

						continue;
					}
					
					if ( wait == 1 )
					{
						ProcessQueue();
						continue;
					}
				}

			}
			finally
			{
				OnThreadExit();			
				m_eventKilled.Set();
			}
		}
	}
}
