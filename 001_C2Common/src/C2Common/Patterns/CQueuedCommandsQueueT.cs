/*
 * Thread-safe FIFO of commands shared between producers and a processing thread. Every access to
 * the list happens under one lock. EventDataReady is raised only after that lock is released, so
 * handlers never run while it is held. PopItem takes the oldest item, or null when the queue is
 * empty. GetAllItems takes a snapshot and empties the queue in one locked step.
 */
using System;
using System.Collections.Generic;

namespace C2Common.Patterns
{
	public class CQueuedCommandsQueueT<T> where T : class
	{
		public event Action EventDataReady;

		protected LinkedList<T> m_data = new LinkedList<T>();
		protected Object m_syncRoot = new Object();

		public bool Empty
		{
			get
			{
				bool bEmpty;

				lock ( m_syncRoot )
				{
					bEmpty = ( m_data.Count < 1 );    
				}

				return bEmpty;
			}
		}

		public void Flush()
		{
			lock ( m_syncRoot )
			{
				m_data.Clear();
			}
		}

		public T PopItem()
		{
			T item;

			lock ( m_syncRoot )
			{
				if ( m_data.Count < 1 )
					return default( T );

				item = m_data.First.Value;
				m_data.RemoveFirst();				
			}

			return item;
		}

		public void Add( T item )
		{
			lock ( m_syncRoot )
			{
				m_data.AddLast( item );
			}
			if ( EventDataReady != null )
				EventDataReady();
        }

		public void AddRange( IEnumerable<T> items )
		{
			bool bAdded = false;

			lock ( m_syncRoot )
			{
				foreach ( T item in items )
				{
					m_data.AddLast( item );
					bAdded = true;
				}
			}

			// An empty sequence adds nothing and raises no event.
			if ( bAdded && EventDataReady != null )
				EventDataReady();
		}

		public IEnumerable<T> GetAllItems()
		{
			IEnumerable<T> arr;

			lock ( m_syncRoot )
			{
				List<T> items = new List<T>();
				items.AddRange( m_data );

				m_data.Clear();
				arr = items;
			}

			return arr;
		}
	}
}
