/*
 * Dispatches an argument to the handler registered for its exact runtime type, looked up by type
 * name. It reports whether a handler was found.
 */
using System.Collections.Generic;


namespace C2Common.Multimethods
{
    public class CMethodsContainer<TArgBase>
    {
        private Dictionary<string, IMethodPtr<TArgBase>> m_stubs = new Dictionary<string, IMethodPtr<TArgBase>>();


        public CMethodsContainer()
        {
        }


        public void Add(IMethodPtr<TArgBase> stub)
        {
            // A handler with the same TypeName replaces the earlier one. Non-generic types are
            // keyed by simple name, so same-named types from different namespaces share a single
            // slot.
            m_stubs[stub.TypeName] = stub;
        }


        public bool Invoke(TArgBase command)
        {

            // Matching uses the exact runtime type, so a handler registered for a base class is
            // not found for a derived argument. A null command throws here.
            var type = command.GetType();

            IMethodPtr<TArgBase> handler = null;


            if (m_stubs.TryGetValue(type.IsGenericType ? type.FullName : type.Name, out handler))
            {
                handler.Proceed(command);
                return true;
            }

            return false;
        }
    }
}
