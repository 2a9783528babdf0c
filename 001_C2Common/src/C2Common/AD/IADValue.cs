using Containers;
using System.DirectoryServices;

namespace C2Common.AD
{
    /// <summary>
    /// This interface has been built to abstract (unify) every AD  value -
    /// attribute, property\method, field and so no. 
    /// </summary>
    /// <remarks>
    /// Every class implementing the interface must be serializable.
    /// </remarks>
    public interface IADValue
    {
        /// <summary>
        /// Every attrib must know if it's empty or not.
        /// </summary>
        bool Empty { get;}
    }
}
