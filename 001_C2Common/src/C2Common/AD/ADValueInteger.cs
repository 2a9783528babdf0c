using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace C2Common.AD
{
	/// <summary>
	/// Integer value(s) of an Active Directory object's property
	/// </summary>
	[Serializable]
    [CollectionDataContract(Namespace = "http://www.calnelia.com", ItemName = "value")]
	public class ADValueInteger : List<int>, IADValue
	{
		/// <summary>
		/// Initializes an instance that represents an empty list
		/// </summary>
		public ADValueInteger() : base()
		{
		}

		/// <summary>
		/// Initializes an empty instance and adds the specified int
		/// </summary>
		/// <param name="iValue">int which will be added to the list</param>
		public ADValueInteger(int iValue)
		{
			Add(iValue);
		}

		/// <summary>
		/// Initializes an instance that represents an empty list, then adds the supplied items to it.
		/// </summary>
		/// <param name="aValues">specifies one or more items to add</param>
		public ADValueInteger(IEnumerable<int> aValues)
		{
			AddRange(aValues);
		}

        /// <summary>
        /// The first integer value of IADValue.
        /// </summary>
        public int FirstValue
		{
			get
			{
                // An empty list reads as 0, so a stored zero cannot be told apart from no value.
                if (Empty)
				{
                    return 0;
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
	}
}
