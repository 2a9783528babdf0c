/*
 * Turns the contents of a DirectoryServices property into the matching IADValue wrapper, returning
 * null when the property is empty or its value type is not handled.
 */
using System;
using System.Linq;

namespace C2Common.AD
{
    public static class ADValueFactory
    {
        public static IADValue Proceed(System.DirectoryServices.PropertyValueCollection values)
        {
            if (values.Count < 1)
            {
                return null;
            }

            // Value yields the single object when the property has one entry and an object array
            // when it has several, so both shapes are checked below.
            object objData = values.Value;
            if (objData is string)
            {
                return new ADValueString(objData as string);
            }

            if (objData is string[])
            {
                return new ADValueString(objData as string[]);
            }

            if (objData is byte[])
            {
                return new ADValueBinary(objData as byte[]);
            }

            if (objData is Int32 || objData is Int64)
            {
                // An Int64 value is converted; one outside the Int32 range throws
                // OverflowException.
                return new ADValueInteger(Convert.ToInt32(objData));
            }

            // Only arrays whose first element is a string are wrapped; non-strings are skipped,
            // and the ADValueString constructor also drops null or empty items.
            if (objData is object[])
            {
                object[] arrObjects = objData as object[];
                if (arrObjects != null && arrObjects.Length > 0 && arrObjects[0] is string)
                {
                    return new ADValueString(arrObjects.Where(x => x is string).Select(x => x as string));
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null both when nothing was built and when the built value is not a T.
        /// </summary>
        public static T Proceed<T>(System.DirectoryServices.PropertyValueCollection values) where T : class, IADValue
        {
            return Proceed(values) as T;
        }
    }
}
