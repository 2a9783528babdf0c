/*
 * Holds a version number as a list of integers and compares two of them part by part. Missing
 * trailing parts count as zero, so 1.2 and 1.2.0 compare equal. The other ordering operators are
 * built from < and ==. Each comparison works on copies of the data, so neither operand is changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace C2Common
{
    public class CVersionNumber
    {
        private List<int> m_data = new List<int>();

        public CVersionNumber()
        { 
        }

        /// <summary>
        /// Splits on '.' and ',' unless other separators are given. Each part goes through
        /// Convert.ToInt32, so a non-numeric or empty part, as in 1..2, throws a FormatException.
        /// For example, "2,10" gives the parts 2 and 10 and prints back as 2.10.
        /// </summary>
        public CVersionNumber(string strNumber, char[] separators=null)
        {
            //
            // Parse strNumber
            //
            if (separators == null)
            {
                separators = new char[] {'.',','};
            }
            string[] strNumbers = strNumber.Split(separators);
            foreach (string str in strNumbers)
            {
                m_data.Add(Convert.ToInt32(str));
            }
        }

        public int Length
        {
            get
            {
                return m_data.Count;
            }
            set
            {
                // Setting it pads with zeros or cuts parts off the end, so 1.2.3 with Length 2
                // becomes 1.2.
                AdjustSize(ref m_data, value);
            }
        }

        public static bool operator <(CVersionNumber lhs, CVersionNumber rhs)
        {
            List<int> listLeft = lhs.Data;
            List<int> listRight = rhs.Data;
            // Both copies are padded to the longer length, then the first differing part decides.
            // For 1.10 against 1.9, 10 is compared with 9, so 1.10 is not less. Equal versions
            // return false.
            int iMaxSize = Math.Max(listLeft.Count, listRight.Count);           
            AdjustSize(ref listLeft, iMaxSize);
            AdjustSize(ref listRight, iMaxSize);
            for (int i = 0; i < iMaxSize; i++)
            {
                if (listLeft[i] != listRight[i])
                {
                    return listLeft[i] < listRight[i];
                }
            }
            return false;
        }

        public static bool operator ==(CVersionNumber lhs, CVersionNumber rhs)
        {
            List<int> listLeft = lhs.Data;
            List<int> listRight = rhs.Data;
            int iMaxSize = Math.Max(listLeft.Count, listRight.Count);
            AdjustSize(ref listLeft, iMaxSize);
            AdjustSize(ref listRight, iMaxSize);
            for (int i = 0; i < iMaxSize; i++)
            {
                if (listLeft[i] != listRight[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static bool operator !=(CVersionNumber lhs, CVersionNumber rhs)
        {
            return !(lhs == rhs);
        }

        public static bool operator <=(CVersionNumber lhs, CVersionNumber rhs)
        {
            return (lhs < rhs || lhs == rhs);
        }

        public static bool operator >(CVersionNumber lhs, CVersionNumber rhs)
        {
            return (!(lhs < rhs) && !(lhs == rhs));
        }

        public static bool operator >=(CVersionNumber lhs, CVersionNumber rhs)
        {
            return !(lhs < rhs);
        }

        /// <summary>
        /// Returns a fresh copy each time, so the operators can pad it with AdjustSize without
        /// changing this instance.
        /// </summary>
        protected List<int> Data
        {
            get
            {
                List<int> list = new List<int>();
                list.AddRange(m_data);
                return list;
            }
        }

        /// <summary>
        /// Pads the list with zeros or removes entries from its end until it holds exactly iSize
        /// entries; the list passed in is changed in place.
        /// </summary>
        protected static void AdjustSize(ref List<int> list, int iSize)
        {
            if (list.Count == iSize)
            {
                return;
            }
            if (list.Count < iSize)
            {
                //
                // Add elements until we reach iSize
                //
                for (int i = list.Count; i < iSize; i++)
                {
                    list.Add(0);
                }
                return;
            }
            if (list.Count > iSize)
            {
                int iDiff = list.Count - iSize;
                list.RemoveRange(list.Count - iDiff, iDiff);
            }
        }

        /// <summary>
        /// Always joins the parts with '.', whatever separator was used when parsing.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (int iValue in m_data)
            {
                if (sb.Length > 0)
                {
                    sb.Append('.');
                }
                sb.Append(iValue);
            }
            return sb.ToString();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
