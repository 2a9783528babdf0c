/*
 * Wraps a handler for one concrete argument type whose Function returns a bool, and Proceed passes
 * that result through. The argument is downcast with as, so an argument of another type reaches
 * the handler as null.
 */
namespace C2Common.Multimethods
{
    public class CMethodPtrEx<TArg, TArgBase> : IMethodPtrEx<TArgBase>
        where TArg : class
    {
        private Function<TArg, bool> m_action;


        public CMethodPtrEx(Function<TArg, bool> action)
        {
            m_action = action;
        }


        /// <summary>
        /// The key rule matches CMethodsContainerEx.Invoke: simple name for non-generic types, full
        /// name for generic ones.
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

        public bool Proceed(TArgBase arg)
        {
            var cmd = arg as TArg;

            return m_action.Invoke(cmd);
        }
    }
}
