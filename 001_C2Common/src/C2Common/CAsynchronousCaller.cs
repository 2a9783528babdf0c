using System;
using System.Linq;
using System.Threading;

namespace C2Common
{
	/// <summary>
	/// This class was defined for calling COM objects from various threads as they must be called
	/// from same thread - this assure that they are used in same thread each time.
	/// </summary>
	public class CAsynchronousCaller
	{
        public delegate object AsynchronousAction( object param );
        
        private AsynchronousAction m_action;
		 
		private TimeSpan m_timeout;
		
		
		public CAsynchronousCaller( AsynchronousAction action, TimeSpan timeout )
        {
            m_action = action;
            m_timeout = timeout;
        }
            		
		public object ReturnValue;

		/// <summary>
		/// Set when the action of the current call threw.
		/// </summary>
		private bool m_bFailed;

		/// <summary>
		/// Each call runs the action on a new thread; it returns true only if it finished within
		/// the timeout without throwing.
		/// </summary>
		public bool Proceed( object param )
        {
            m_bFailed = false;
            // The thread is created without an apartment state set.
            Thread t = new Thread(() => CallBack( param ));

            t.Start();

            if (t.Join(m_timeout))
            {
                return !m_bFailed;
            }
            else
            {
                // After a timeout, ReturnValue may still hold the result from an earlier call.
                t.Abort();

                return false;
            }
        }

        private void CallBack( object param )
        {
            try
            {
                // ReturnValue is an instance field, so overlapping Proceed calls on one instance
                // overwrite each other's result.
                ReturnValue = m_action.Invoke( param );
            }
            catch (ThreadAbortException)
            {}
            catch (Exception)
            {
                // Caught here, as an exception left on this thread would end the process.
                m_bFailed = true;
            }
		}
	}
}
