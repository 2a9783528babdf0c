namespace C2Common.Patterns
{
    /// <summary>
    /// The empty value an action proxy returns, so that void calls go through IFuncProxy&lt;TResult&gt;.
    /// </summary>
    public class CNullType
    {
    }
}
