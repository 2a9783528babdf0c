/*
 * Dispatches an argument to the handler registered for its exact runtime type name and returns
 * that handler's bool result.
 */
using System.Collections.Generic;


namespace C2Common.Multimethods
{
    public class CMethodsContainerEx<TArgBase>
    {
        private Dictionary<string, IMethodPtrEx<TArgBase>> m_stubs = new Dictionary<string, IMethodPtrEx<TArgBase>>();


        public CMethodsContainerEx()
        {
        }


        public void Add(IMethodPtrEx<TArgBase> stub)
        {
            // A later registration with the same TypeName overwrites the earlier one.
            m_stubs[stub.TypeName] = stub;
        }


        public bool Invoke(TArgBase cmd)
        {

            var type = cmd.GetType();

            IMethodPtrEx<TArgBase> handler = null;

            bool bProceeded = false;

            // Returns false both when no handler exists and when the handler itself returns false,
            // so a caller cannot tell the two cases apart. A null cmd throws at GetType.
            if (m_stubs.TryGetValue(type.IsGenericType ? type.FullName : type.Name, out handler))
                bProceeded = handler.Proceed(cmd);


            return bProceeded;
        }
    }
}
