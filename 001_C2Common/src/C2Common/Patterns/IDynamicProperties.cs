using System;
using C2Common.AD;

namespace C2Common.Patterns
{
    /// <summary>
    /// Really not a perfect "mixture" for collaboration pattern where the main objects are LDAP 
    /// attributes. This interface resembles what IEvilDynamicProperty is for COM objects, but it
    /// just has nothing to do with COM.
    /// </summary>
    public interface IDynamicProperties
    {
        /// <summary>
        /// Names the properties a caller can pass to GetPropertyValue and SetPropertyValue on this
        /// object.
        /// </summary>
        String[] PropertyNames { get;}

        Object GetPropertyValue(String strPropertyName);

        /// <summary>
        /// Takes an untyped value, so each implementer decides which value types it accepts per
        /// name.
        /// </summary>
        void SetPropertyValue(String strPropertyName, Object value);
    }
}
