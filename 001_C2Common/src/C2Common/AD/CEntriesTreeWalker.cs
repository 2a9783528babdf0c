using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace C2Common.AD
{
	/// <summary>
	/// Walks a directory entry and, depth first, every DN listed in its member attribute, by way of
	/// the global catalog.
	/// </summary>
	public class CEntriesTreeWalker : IDisposable
	{
        private DirectoryEntry m_entryRoot;
        /// <summary>
        /// The DNs met so far in this walk.
        /// </summary>
        private HashSet<string> m_visited;

        #region constructors
		public CEntriesTreeWalker(DirectoryEntry entryRoot)
		{
            m_entryRoot = entryRoot;
        }
		#endregion // constructors


        public void Proceed(Function<DirectoryEntry, bool> callback)
        {
            m_visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            TraverseEntry(m_entryRoot, callback);
        }

        /// <summary>
        /// Returns false as soon as the callback returns false, which stops the whole walk. An
        /// entry met again through nested groups is not walked a second time.
        /// </summary>
        private bool TraverseEntry(DirectoryEntry entry, Function<DirectoryEntry, bool> callback)
        {
            if (entry == null)
            {
                return true;
            }
            // call callback
            if (callback != null
                && !callback(entry))
            {
                return false;
            }


            CDirectoryEntry entryWrapper = new CDirectoryEntry(entry);
            m_visited.Add(entryWrapper.GetPropertyValueSimple<string>(EnumLdapPropertyNames.distinguishedName));
            // group has children
		    IEnumerable<string> members = entryWrapper.GetPropertyValues<string>(EnumLdapPropertyNames.member);
		    foreach (string member in members)
		    {
                if (!m_visited.Add(member))
                {
                    continue;
                }
                // Child entries made here are disposed once walked; the root is disposed by
                // Dispose.
                using (DirectoryEntry childEntry = new DirectoryEntry("GC://" + member))
                {
                    if (!TraverseEntry(childEntry, callback))
                    {
                        return false;
                    }
                }
            }


            return true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (m_entryRoot != null)
            {
                m_entryRoot.Dispose();
                m_entryRoot = null;
            }
        }

        #endregion
    }
}
