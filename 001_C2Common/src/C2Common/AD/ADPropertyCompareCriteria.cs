using System;
using System.Collections.Generic;

namespace C2Common.AD
{
	/// <summary>
	/// Sets of conditions to be compared
	/// </summary>
	[Serializable]
    public class ADPropertyCompareCriteria : List<ADPropertyCompareCriterion>
	{
		protected bool m_bAndCondition;

		/// <summary>
		/// Creates an empty instance of the collection
		/// </summary>
		public ADPropertyCompareCriteria()
		{
		}

		/// <summary>
		/// True if the relation between criteria is AND, false otherwise.
		/// </summary>
		public bool AndCondition
		{
			get
			{
				return m_bAndCondition;
			}
			set
			{
				m_bAndCondition = value;
			}
		}

        /// <summary>
        /// Joins the non-null criteria with AND or OR, so "a", null, "b" under OR gives "a OR b".
        /// An empty list gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string strDisplayString = "";

            string strConditionSeparator = m_bAndCondition ? " AND " : " OR ";

            foreach (ADPropertyCompareCriterion criterion in this)
            {
                if (criterion != null)
                {
                    // A criterion whose text is empty is skipped, so it leaves no doubled
                    // separator behind.
                    strDisplayString = Concatenate(strDisplayString, criterion.ToString(), strConditionSeparator);
                }
            }

            return strDisplayString;
        }

        private string Concatenate(string strExistingText, string strAppendedText, string strSeparator)
        {
            if (strAppendedText.Length < 1)
            {
                return strExistingText;
            }

            if (strExistingText.Length > 0)
            {
                strExistingText += strSeparator;
            }
            strExistingText += strAppendedText;

            return strExistingText;
        }
    }
}
