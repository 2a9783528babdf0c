using System.Collections.Generic;
using System.Windows.Forms;

namespace C2Common
{
    /// <summary>
    /// Class containing multiple dispatchers
    /// </summary>
    public class C2CommandDispatchers<T>
    {
        /// <summary>
        /// Mapping between a key and a command chain.
        /// </summary>
        Dictionary<T, C2CommandsDispatcher> m_dispatchers = new Dictionary<T, C2CommandsDispatcher>();

        /// <summary>
        /// Creates instance of the collection of dispatchers.
        /// </summary>
        public C2CommandDispatchers()
        {
        }

        /// <summary>
        /// Operation retrieving created or creates new dispatchers (command queues).
        /// </summary>
        /// <param name="selector">The key to be searched.</param>
        /// <returns>An object which can be used to attach new tasks.</returns>
        public C2CommandsDispatcher this[T selector]
        {
            // Creates a dispatcher the first time a key is used, and also replaces a stored null.
            // Access is not synchronized, so concurrent first use of a key can create two
            // dispatchers.
            get
            {
                C2CommandsDispatcher dispatcher;
                if (m_dispatchers.TryGetValue(selector, out dispatcher) && dispatcher != null)
                {
                    return dispatcher;
                }

                dispatcher = new C2CommandsDispatcher();
                m_dispatchers[selector] = dispatcher;
                return dispatcher;
            }
        }
    }
}
