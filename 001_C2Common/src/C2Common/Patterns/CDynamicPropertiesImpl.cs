/*
 * Gives get and set access by name to an object's public properties that carry
 * DynamicPropertyAttribute. The properties are found by reflection on the first call and cached in
 * m_properties.
 */
using System;
using System.Collections.Generic;

using System.Reflection;
using System.Xml.Serialization;

namespace C2Common.Patterns
{
	#region CDynamicPropertiesImpl
	public class CDynamicPropertiesImpl
	{
        /// <summary>
        /// Filled once from the type of the first object passed in and never refreshed. Later calls
        /// with an object of another type still use this list, so one instance serves one type.
        /// </summary>
        protected List<PropertyInfo> m_properties = null;

		#region constructor again:	---------------------------------------------- construction/destruction
		public CDynamicPropertiesImpl()
		{
		}
		#endregion



		#region API PropertyNames: -------------------------------------------API
		public string[] PropertyNames(object parentObject)
        {
            GetPropertiesInfoInternal(parentObject);

            List<string> names = new List<string>(m_properties.Count);
            foreach (PropertyInfo info in m_properties)
            {
                names.Add(info.Name);
            }
            string[] arrNames = new string[names.Count];
            names.CopyTo(arrNames);
            return arrNames;
        }
		#endregion



		#region API GetPropertyValue: -------------------------------------------API
		public object GetPropertyValue(object parentObject, string strPropertyName)
		{
            GetPropertiesInfoInternal(parentObject);

            // Names match exactly and case-sensitively. An unknown or unmarked name gives null
            // here and makes SetPropertyValue do nothing.
            PropertyInfo info = m_properties.Find(p => p.Name == strPropertyName);
            if (info == null)
            {
                return null;
            }

            return info.GetValue(parentObject, null);
		}
		#endregion



		#region API SetPropertyValue: -------------------------------------------API
		public void SetPropertyValue(object parentObject, string strPropertyName, Object value)
		{
            GetPropertiesInfoInternal(parentObject);

            PropertyInfo info = m_properties.Find(p => p.Name == strPropertyName);
            if (info == null)
            {
                return;
            }
			
            info.SetValue(parentObject, value, null);
		}
		#endregion


        protected void GetPropertiesInfoInternal(object parentObject)
        {
            if (m_properties != null)
            {
                return;
            }
            Type type = parentObject.GetType();
            // GetProperties with no flags returns only public properties. The attribute check
            // below then keeps the ones that are exposed, in the order reflection returns them,
            // which is also the order PropertyNames reports.
            PropertyInfo[] props = type.GetProperties();
            m_properties = new List<PropertyInfo>(props.Length);
            foreach (PropertyInfo info in props)
            {
                object []attributes = info.GetCustomAttributes(typeof(DynamicPropertyAttribute), true);
                if (attributes != null && attributes.Length >= 1)
                {
                    m_properties.Add(info);
                }
            }
        }
	}
	#endregion
}
