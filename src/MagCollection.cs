/*
 * Holds one configured magazine's name and collection URL plus per-run state: the issues found, a
 * duplicate-URL set and progress counters.
 */
using System.Collections.Generic;

namespace DownloadArchivedMags
{    
    public class MagCollection
    {
        public string MagName;
        public string CollectionUrl;

        public HashSet<string> ArticleUrls;     // for detecting dups -- Clollections Pages
        internal List<MagIssue>Issues;

        public int CurrentIssueNumber;              // for globaliz info

        // Diagnostic progress measures
        public int TotalNumberOfDownloads;
        public int DownloadsFinishedSoFar;

        /// <summary>
        /// Resets per-run state; Issues is not touched here and is replaced when page 1 of the
        /// collection is scraped.
        /// </summary>
        public void Init()
        {
            ArticleUrls = new HashSet<string>();

            CurrentIssueNumber = 0;

            TotalNumberOfDownloads = 0;
            DownloadsFinishedSoFar = 0;
        }

        public override string ToString()
        {
            return MagName;
        }
    }
}
