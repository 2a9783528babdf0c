/*
 * Wraps a handler for one concrete argument type so it can be stored under the base type and found
 * by TypeName. Proceed downcasts with as, so an argument of another type reaches the handler as
 * null.
 */
using System;



namespace C2Common.Multimethods
{
    public class CMethodPtr<TArg, TArgBase> : IMethodPtr<TArgBase>
        where TArg : class
    {
        private Action<TArg> m_action;


        public CMethodPtr(Action<TArg> action)
        {
            m_action = action;
        }


        /// <summary>
        /// Simple name for non-generic types, full name for generic ones. This is the same key
        /// CMethodsContainer.Invoke computes, and closed generics with different arguments get
        /// different keys.
        /// </summary>
        public string TypeName
        {
            get 
            {
                var type = typeof(TArg);

                if (!type.IsGenericType)
                    return type.Name;

                return type.FullName;
            }
        }

        public void Proceed(TArgBase command)
        {
            var cmd = command as TArg;

            m_action.Invoke(cmd);
        }
    }
}
