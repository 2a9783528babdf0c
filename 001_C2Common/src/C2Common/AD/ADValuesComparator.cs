/*
 * Evaluates one ADPropertyCompareCriterion against a value read from the directory by dispatching
 * on the value's runtime type. The static constructor fills the dispatch table once, and Compare
 * looks up the exact type, so only ADValueString values, the one registered type, can produce
 * true.
 */
using System;
using System.Collections.Generic;

namespace C2Common.AD
{
    public static class ADValuesComparator
    {
        private delegate bool DelegateComparer(IADValue value, ADPropertyCompareCriterion criterion);

        private static Dictionary<Type, DelegateComparer> m_mapComparators;

        static ADValuesComparator()
        {
            m_mapComparators = new Dictionary<Type, DelegateComparer>();
            m_mapComparators[typeof(ADValueString)] = new DelegateComparer(InternComparatorString);
        }

        /// <summary>
        /// An unregistered type, such as ADValueInteger or ADValueBinary, yields false rather than
        /// an error.
        /// </summary>
        public static bool Compare(IADValue value, ADPropertyCompareCriterion criterion)
        {
            DelegateComparer deleg = null;
            m_mapComparators.TryGetValue(value.GetType(), out deleg);
            if (deleg == null)
            {
                return false;
            }

            return deleg(value, criterion);
        }

        public static bool InternComparatorString(IADValue value, ADPropertyCompareCriterion criterion)
        {
            if (value == null || criterion == null)
            {
                return false;
            }

            ADValueString valueOriginal = value as ADValueString;
            if (valueOriginal == null)
            {
                return false;
            }

            ADValueString valueCriterion = criterion.PropertyValue as ADValueString;
            if (valueCriterion == null || valueCriterion.Empty)
            {
                return false;
            }

            // Only the first criterion string is used, trimmed; a whitespace-only criterion
            // becomes empty and then matches every value under typeContains, since IndexOf of an
            // empty string returns 0.
            string strCriterion = valueCriterion[0].Trim();
            // The criterion holds when any one of the property's values matches; for values '
            // Admins ' and 'Users' with criterion 'admin', typeContains returns true on the first
            // value while typeEquals returns false.
            foreach (string strOriginal in valueOriginal)
            {
                string strOriginalNew = strOriginal.Trim();

                switch (criterion.ComparsionType)
                {
                    case EnumComparsionType.typeEquals:
                    {
                        if (string.Compare(strOriginalNew, strCriterion, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                                return true;
                        }
                    }
                    break;

                    case EnumComparsionType.typeContains:
                    {
                        string strOrigLower     = strOriginalNew.ToLowerInvariant();
                        string strCriterionLower  = strCriterion.ToLowerInvariant();

                        if (strOrigLower.IndexOf(strCriterionLower) >= 0 )
                        {
                            return true;
                        }
                    }
                    break;

                    default:
                        break;
                }
            }

            return false;
        }
    }
}
