/*
 * Walks an Active Directory group and every group nested in it, depth first, and hands each group
 * with its direct members to a caller's callback. Proceed resets the set of visited SIDs and
 * starts at the root given to the constructor. TraverseGroup skips groups it has already seen, so
 * cyclic nesting ends. The whole walk stops as soon as a callback calls Abort. The walker owns the
 * root group and disposes it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;

namespace C2Common.AD
{
    public class CGroupsTreeWalker : IDisposable
    {
        private GroupPrincipal m_entryRoot;
        /// <summary>
        /// The groups met so far in this walk.
        /// </summary>
        private HashSet<SecurityIdentifier> m_visited;

        public CGroupsTreeWalker(GroupPrincipal entryRoot)
        {
            m_entryRoot = entryRoot;
        }

        /// <summary>
        /// Each call starts with an empty visited set, so the same walker can be run more than
        /// once. A null callback still walks the tree but reports nothing.
        /// </summary>
        public void Proceed(Action<CGroupsTreeWalkerEventArgs> callback)
        {
            m_visited = new HashSet<SecurityIdentifier>();
            TraverseGroup(m_entryRoot, callback);
        }

        /// <summary>
        /// Returns false only when a callback aborted. That false is passed back up through every
        /// recursive level, so the walk ends at once.
        /// </summary>
        private bool TraverseGroup(GroupPrincipal group, Action<CGroupsTreeWalkerEventArgs> callback)
        {
            if (group == null)
                return true;

            // A group met again through nested membership is not walked a second time.
            if (!m_visited.Add(group.Sid))
                return true;

            // false means direct members only; nesting is followed here by recursion.
            using (PrincipalSearchResult<Principal> members = group.GetMembers(false) )
            {
                if (callback != null)
                {
                    CGroupsTreeWalkerEventArgs args = new CGroupsTreeWalkerEventArgs(group, members);
                    callback(args);
                    if (args.Aborted)
                        return false;
                }

                // Only group members are descended into; users and other principals are left to
                // the callback.
                foreach (Principal principal in members)
                {
                    if (principal as GroupPrincipal != null)
                    {
                        if (!TraverseGroup(principal as GroupPrincipal, callback))
                            return false;
                    }
                }
            }
            return true;
        }

        public class CGroupsTreeWalkerEventArgs : EventArgs
        {
            bool m_bAborted;
            GroupPrincipal m_group;
            PrincipalSearchResult<Principal> m_members;

            public CGroupsTreeWalkerEventArgs(GroupPrincipal group, PrincipalSearchResult<Principal> members)
            {
                m_group = group;
                m_members = members;
            }

            public GroupPrincipal Group { get { return m_group; } }
            public PrincipalSearchResult<Principal> Members { get { return m_members; } }

            public void Abort() { m_bAborted = true; }
            public bool Aborted { get { return m_bAborted; } }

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
