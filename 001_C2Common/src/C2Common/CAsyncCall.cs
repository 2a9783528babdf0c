/*
 * Queues an action on the thread pool and returns at once; any exception is swallowed, so callers
 * get neither result nor error. The generic form captures param1 for the call.
 */
using System;
using System.Threading;

namespace C2Common
{
    public class CAsyncCall
    {
        public static void Proceed(Action action)
        {
            ThreadPool.QueueUserWorkItem(
                (state) =>
                {
                    try { action(); }
                    catch { }
                }, null);
        }
    }

    public class CAsyncCall< T >
    {
        public static void Proceed( Action< T > action , T param1 )
        {
            ThreadPool.QueueUserWorkItem(
                ( state ) =>
                {
                    try { action( param1 ); }
                    catch { }
                }, null );
        }
    }
}
