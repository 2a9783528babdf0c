namespace C2Common.Patterns
{
    /// <summary>
    /// Description of combining 'Proxy' and 'Command' patterns. This interface provides access to any custom
    /// logic (like closed on some arguments method of user-defined type) as functional object behind the
    /// function proxy.
    /// </summary>
    public interface IFuncProxy<TResult>
    {
        /// <summary>
        /// Runs the wrapped logic, with any arguments bound in advance, and returns its result.
        /// </summary>
        TResult Proceed();
    }
}
