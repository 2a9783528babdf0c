/*
 * Lets enum fields carry one or more text descriptions through EnumDescription, and converts
 * between enum values and those texts by reflection over the enum's fields.
 */
using System;
using System.Reflection;

namespace C2Common.EnumExtensions
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=true)]
    public class EnumDescription : Attribute
    {
        private string m_strDescription;

        public string Description
        { 
            get
            {
                return m_strDescription;
            }
        }

        public EnumDescription(string strName)
        {
            this.m_strDescription = strName;    
        }

        public override string ToString()
        {
            return this.m_strDescription;
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// Uses e only for its runtime type. It scans the enum's names in Enum.GetNames order and
        /// returns the first field with any description equal to strValue, ignoring case when
        /// bIgnoreCase is set. If two fields share a description, the earlier one wins. Throws when
        /// no field matches.
        /// </summary>
        public static T FromDescription<T>(this T e, string strValue, bool bIgnoreCase = false)
        {
            Type type = e.GetType();
            string[] names = Enum.GetNames(type);
            foreach (String strName in names)
            {
                FieldInfo fieldInfo = type.GetField(strName);
                var attribs = fieldInfo.GetCustomAttributes(typeof(EnumDescription), false) as EnumDescription[];
                if (attribs != null && (attribs.Length >= 1))
                {
                    foreach (var curAttrib in attribs)
                    {
                        if (curAttrib != null)
                        {
                            if (string.Compare(strValue, curAttrib.Description, bIgnoreCase) == 0)
                            {
                                return (T)Enum.Parse(type, strName);
                            }
                        }
                    }
                }
            }
            throw new Exception(string.Format("Unknown value '{0}'", strValue));
        }

        /// <summary>
        /// Returns the first description reflection gives for the value's field, or an empty string
        /// when the field has none.
        /// </summary>
        public static string ToDescription(this Enum e)
        {
            Type type = e.GetType();
            FieldInfo fieldInfo = type.GetField(e.ToString());
            var attribs = fieldInfo.GetCustomAttributes(typeof(EnumDescription), false) as EnumDescription[];
            if (attribs != null && (attribs.Length >= 1) && attribs[0] != null)
            {
                return attribs[0].Description;
            }
            return "";
        }
    }
}
