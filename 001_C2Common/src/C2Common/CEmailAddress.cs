using System;
using System.Text.RegularExpressions;
using System.Globalization;


namespace C2Common
{
    #region CEmailAddress
	/// 
	///	Email Address
	/// 
	public class CEmailAddress
	{
		/// <summary>
		/// Set by DomainMapper during the replace in IsValidFormat and read back straight after it.
		/// </summary>
		private bool   m_bInvalid;
		private string m_strEmail = "";

		public CEmailAddress()
		{
		}
		
		public CEmailAddress(string strEmail)
		{
			Value = strEmail;
		}

		public bool IsNullOrEmpty()
		{
			return String.IsNullOrEmpty(m_strEmail);
		}
		
		/// 
		/// Overridden method, returns email string
		/// 
		public override string ToString()
		{
			return m_strEmail;
		}

		
		public override int GetHashCode()
		{
			return m_strEmail.ToLower().GetHashCode();
		}


		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			CEmailAddress email = obj as CEmailAddress;
			if (Object.ReferenceEquals(email, null))
			{
				// A plain string is compared as if it were an address, after the same trimming.
				if (obj is string)
				{
					email = new CEmailAddress(obj as string);
				}
				else
				{
					return false;
				}
			}
			
			return ToString().ToLower() == email.ToString().ToLower();
		}

		/// 
		/// Email
		/// 
		public string Value
		{
			get
			{
				return m_strEmail;
			}

			set
			{
				m_strEmail = value;
				// Assigning null throws here, so the stored text is never null.
				m_strEmail = m_strEmail.Trim();
			}
		}

		/// 
		/// User name
		/// 
		public string UserName
		{
			get
			{
				int at = m_strEmail.IndexOf('@');
				if (-1 == at)
				{
					return "";
				}
				return m_strEmail.Substring(0, at);
			}
		}

		/// 
		/// Domain name
		/// 
		public string Domain
		{
			get
			{
				int at = m_strEmail.IndexOf('@');
				// Covers text without '@' and text ending in '@'; for "a@b" the result is "b".
				// With several '@' signs the split is at the first one.
				if (-1 == at ||
					at + 1 >= m_strEmail.Length)
				{
					return "";
				}
				return m_strEmail.Substring(at+1);
			}
		}
		
		/// 
		///	Validates email address format
		/// 
		public bool IsValidFormat()
		{
			try
			{
				// ambiguity between a quoted-string and the other sections, which is resolved by placing the quoted-string test first
                m_bInvalid = false;
                if (IsNullOrEmpty())
                {
                    return false;
                }
                // The domain is turned into its ASCII (IDN) form before the pattern check, so a
                // non-ASCII domain can still pass. The greedy match runs from the first '@' to the
                // end.
                string strCheckDomain = Regex.Replace(m_strEmail, "(@)(.+)$", new MatchEvaluator(DomainMapper), RegexOptions.None);
                // DomainMapper sets this when IdnMapping rejects the domain.
                if (m_bInvalid)
				{
					return false;
				}
				// A quoted local part is tested first; after '@' comes either a bracketed dotted
				// IPv4 literal or dotted labels ending in a 2 to 17 character label.
				return Regex.IsMatch(strCheckDomain,
									 @"^(?("")(""[^""]+?""@)|" +
									 @"(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
									 @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
									 RegexOptions.IgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}


		/// 
		///	Match evaluator used to properly IDN format email address domain part
		/// 
		private string DomainMapper(Match match)
		{
			// IdnMapping class with default property values.
			IdnMapping idn = new IdnMapping();

            string strDomain = match.Groups[2].Value;

			try
			{
				strDomain = idn.GetAscii(strDomain);
			}
			catch (ArgumentException )
			{
				m_bInvalid = true;
			}
            // Keeps the '@' from group 1 so only the domain text is changed.
            return match.Groups[1].Value + strDomain;
		}
		
		#region Operators
		
		/// 
		/// Returns true if the values of its operands are equal, false otherwise. 
		/// Override
		/// 
		public static bool operator ==(CEmailAddress email1, CEmailAddress email2) 
		{
			if (Object.ReferenceEquals(email1, email2))
			{
				return true;
			}

			if (((object)email1 == null) || ((object)email2 == null))
			{
				return false;
			}

			return email1.Equals(email2);
		}

		public static bool operator ==(CEmailAddress email1, string email2)
		{
			// A null CEmailAddress equals only a null string, as with the operator that takes two
			// addresses.
			return ((object)email1 == null) ? (email2 == null) : email1.Equals(email2);
		}

		public static bool operator ==(string email1, CEmailAddress email2)
		{
			return ((object)email2 == null) ? (email1 == null) : email2.Equals(email1);
		}

		public static bool operator !=(CEmailAddress email1, string email2) 
		{
			return !(email1 == email2);
		}

		public static bool operator !=(string email1, CEmailAddress email2)
		{
			return !(email1 == email2);
		}

		public static bool operator !=(CEmailAddress email1, CEmailAddress email2) 
		{
			return !(email1 == email2);
		}

		#endregion //Operators


	}
	#endregion
}
