using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Collections.Specialized;

namespace C2Common.AD
{
	/// <summary>
	/// String value(s) of an Active Directory object's property.
	/// </summary>
	[Serializable]
    [CollectionDataContract(Namespace = "http://www.calnelia.com", ItemName = "value")]
	public class ADValueString : StringCollection, IADValue
	{
		/// <summary>
		/// Initializes an instance that represents an empty collection
		/// </summary>
		public ADValueString()
			: base()
		{
		}

		/// <summary>
		/// Initializes an instance that represents a collection with a given 
		/// string as the only item on the list.
		/// </summary>
		/// <param name="strValue">The string which will be added to the list</param>
		public ADValueString( string strValue )
			: base()
		{
			// Unlike the collection constructor, this one stores null or empty strings as they
			// are.
			Add(strValue);
		}

		/// <summary>
		/// Initializes an instance that represents a collection filled with
		/// the items given as a parameter.
		/// </summary>
		/// <param name="aValues">The items which will be added to the collection</param>
		public ADValueString( IEnumerable<string> aValues)
			: base()
		{
			foreach(string strItem in aValues)
			{
				// Null and empty items are skipped, so the Count can be smaller than the number of
				// inputs.
				if(!string.IsNullOrEmpty(strItem))
				{
					Add(strItem);
				}
			}
		}

        /// <summary>
        /// The first string value of IADValue
        /// </summary>
        public string FirstValue
		{
			get
			{
                if (Empty)
				{
                    return "";
				}
                return this[0];
			}
		}

        /// <summary>
        /// Checks if the value holds informations.
        /// </summary>
        public bool Empty
		{
			get
			{
				return Count < 1;
			}
		}

        /// <summary>
        /// Returns a string including all elements from the collection.
        /// </summary>
        /// <returns>A string including all elements from the collection.</returns>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            foreach (string strItem in this)
            {
                // Items are trimmed and blank ones are dropped. The separator is " ;", so "a", "
                // ", "b" becomes "a ;b". A null item throws on Trim.
                string strObjectItem = strItem.Trim();
                if(strObjectItem.Length > 0)
                {
                    if (result.Length > 0)
                    {
                        result.Append(" ;");
                    }
                    result.Append(strObjectItem);
                }
            }
            return result.ToString();
        }
	}
}
