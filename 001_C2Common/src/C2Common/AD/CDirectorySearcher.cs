/*
 * Runs one LDAP filter against Global Catalog roots and collects every hit into a single list of
 * CSearchResult. The first Proceed call builds the roots lazily: first the default naming context
 * read from RootDSE, then one GC root for each extra domain given to the constructor. These
 * DirectoryEntry roots are kept across calls and released only by Dispose. Each root is searched
 * in turn with its own paged DirectorySearcher, and the hits are copied out before the native
 * result collection is freed.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;

namespace C2Common.AD
{


    public class CDirectorySearcher : IDisposable
    {
        /// <summary>
        /// With a page size set, FindAll walks through all pages of this many entries instead of
        /// stopping at the server's size limit.
        /// </summary>
        protected const int m_iPageSize = 100;

        protected List<DirectoryEntry>  m_listStartingPoints   = new List<DirectoryEntry>();
        /// <summary>
        /// Stays null with the default constructor or a null argument, and then only the default
        /// naming context is searched.
        /// </summary>
        protected List<string>          m_listAdditionalDomains;


        public CDirectorySearcher()
        {
        }


        public CDirectorySearcher(IEnumerable<string> listAdditionalDomains)
        {
            if (null != listAdditionalDomains)
                m_listAdditionalDomains = new List<string>(listAdditionalDomains);
        }


        /// <summary>
        /// Adds to the list and never clears it, so it relies on Proceed calling it only while the
        /// list is empty.
        /// </summary>
        private void InitializeStartingPointEntries()
        {
            using (var entry = new DirectoryEntry("LDAP://RootDSE"))
            {
                var strDefaultNaming = entry.Properties["defaultNamingContext"].Value as string;
                var srv = new DirectoryEntry("GC://" + strDefaultNaming);

                m_listStartingPoints.Add(srv);
            }


            if (null != m_listAdditionalDomains)
                foreach (var strDomain in m_listAdditionalDomains)
                {
                    var srv = new DirectoryEntry("GC://" + strDomain);
                    m_listStartingPoints.Add(srv);
                }
        }


        public IEnumerable<CSearchResult> Proceed(string strLdapQuery, IEnumerable<EnumLdapPropertyNames> propertiesToLoad)
        {
            return Proceed(strLdapQuery, propertiesToLoad.Select(x => x.ToString()));
        }

        public IEnumerable<CSearchResult> Proceed(string strLdapQuery, IEnumerable<string> propertiesToLoad)
        {
            // Roots are built on the first call only, and later calls reuse the same entries.
            if (m_listStartingPoints.Count < 1)
                this.InitializeStartingPointEntries();


            List<CSearchResult> listResults = new List<CSearchResult>();

            // Hits from all roots go into one list, so an object found under two roots appears
            // twice.
            foreach(var srv in m_listStartingPoints)
            using (var searcher = new DirectorySearcher(srv))
            {
                searcher.SearchScope = SearchScope.Subtree;
                searcher.CacheResults = false;

                // propertiesToLoad is enumerated again for each root, so a lazy sequence is
                // re-evaluated every time.
                searcher.PropertiesToLoad.AddRange(propertiesToLoad.ToArray());
                

                searcher.PageSize = m_iPageSize;
                searcher.Filter   = strLdapQuery;

                // The SearchResultCollection holds unmanaged resources and is disposed here. The
                // SearchResult objects wrapped below stay in the returned list.
                using (var results = searcher.FindAll())
                {
                    foreach (SearchResult result in results)
                        listResults.Add(new CSearchResult(result));
                }
            }

            return (listResults);
        }

        /// <summary>
        /// Releases every root entry. The list is not cleared, so a later Proceed would reuse these
        /// disposed entries instead of building new ones.
        /// </summary>
        public void Dispose()
        {
            foreach (var entry in m_listStartingPoints)
            {
                if (null != entry)
                    entry.Dispose();
            }
        }
    }
}
