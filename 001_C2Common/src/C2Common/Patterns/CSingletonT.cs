/*
 * Lazily creates one shared T per closed generic type on first access, using double-checked
 * locking on a volatile field.
 */
namespace C2Common.Patterns
{
	public class CSingletonT<T> where T : class, new()
	{
		static private volatile T m_instance;
		static private object m_syncRoot = new object();

		public static T Instance
		{
			get
			{
				if ( m_instance == null )
				{
					lock ( m_syncRoot )
					{
						if ( m_instance == null )
							m_instance = new T();
					}
				}

				return m_instance;
			}
		}
	}
}
