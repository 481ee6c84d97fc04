/*
 * Scrapes one magazine issue's pages for article file links and turns each new link into a
 * download job. ScrapeIssueForTocArticleUrls reads the issue's own page, and
 * ScrapeIssueForIndexArticleUrls reads a directory listing built from the issue's id. Both pass
 * links through IsOneOfOurFileFormats and hand the ones that survive to AddNewArticle.
 * AddNewArticle removes duplicates using the collection-wide ArticleUrls set, under a lock on the
 * collection, then records the article in this issue's Articles and enqueues it on g.SyncMon. The
 * TOC scrape also advances the collection's shared issue counter for progress notes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using HtmlAgilityPack;

namespace DownloadArchivedMags
{
    public class MagIssue : IComparable
    {
        public MagCollection Collection { get; private set; }
        public string TocUrl { get; private set; }
        public string Title { get; private set; }
        /// <summary>
        /// Filled by AddNewArticle without a lock; a URL already claimed by another issue of the
        /// collection is rejected before it gets here, so each article lands in one issue's set.
        /// </summary>
        internal HashSet<MagArticle> Articles { get; private set; }
        
        public MagIssue(MagCollection Collection,
                 string Url,
                 string Title)
        {
            this.Collection = Collection;
            this.TocUrl = Url;
            this.Title = Title; 
            this.Articles = new HashSet<MagArticle>();
        }
 
        internal void ScrapeIssueForTocArticleUrls()
        {
            HtmlWeb web = new HtmlWeb();
            HtmlAgilityPack.HtmlDocument doc = g.GetDoc(web, this.TocUrl);

            // A page that failed to download, or has no div at all, gives no nodes.
            var rootNodes = doc?.DocumentNode.SelectNodes("//div")?.Where(node => (node.GetAttributeValue("class", string.Empty) == "summary-rite"))
                            ?? Enumerable.Empty<HtmlAgilityPack.HtmlNode>();
            // Only divs whose class attribute is exactly "summary-rite" count; a div carrying
            // extra classes won't match, because the whole attribute string is compared.
            foreach (HtmlAgilityPack.HtmlNode root in rootNodes)
            {
                HtmlAgilityPack.HtmlNodeCollection anchorNodes = root.SelectNodes("a");
                if (anchorNodes != null)
                {
                    // Only the first anchor of each such div is examined, inside ProcessTocLink.
                    this.ProcessTocLink(anchorNodes, g.UrlDownloadPrefix);
                }
            }

            // Interlocked because issues of one collection are scraped on parallel pool threads
            // and all bump this shared counter.
            Interlocked.Increment(ref this.Collection.CurrentIssueNumber);

            // Progress note every GotEvery_n_Issues issues, e.g. with 25 it fires after the 25th,
            // 50th and so on.
            if (this.Collection.CurrentIssueNumber % g.GotEvery_n_Issues == 0)
            {
                g.Note($"Got issue info for first {this.Collection.CurrentIssueNumber} issues of {this.Collection.Issues.Count} for {this.Collection.MagName}",
                       g.MsgLevel.Always);
            }
        }

        internal void ScrapeIssueForIndexArticleUrls()
        {
            HtmlWeb web = new HtmlWeb();
            // The fixed details prefix is 27 characters; TocUrl must start with it for the
            // Substring below to leave just the issue id.
            int PrefixLen = "http://archive.org/details/".Length;
            // Swaps the details prefix for the download prefix and adds a slash, e.g. a TocUrl
            // ending in "details/abc" gives UrlDownloadPrefix + "abc/".
            string UrlPrefix = g.UrlDownloadPrefix + this.TocUrl.Substring(PrefixLen) + "/";
            HtmlAgilityPack.HtmlDocument doc = g.GetDoc(web, UrlPrefix);

            if(doc == null)
            {
                g.Note($"Error: Could not download {UrlPrefix}. Try again later.", g.MsgLevel.Always);
                return;
            }
            // Links are read from the first pre element only.
            HtmlAgilityPack.HtmlNode rootNode = doc.DocumentNode.SelectSingleNode("//pre");
            if (rootNode == null)
            {
                return; // No index for this issue.
            }
            // A pre block with no links gives an empty collection.
            foreach (HtmlAgilityPack.HtmlNode anchorNode in rootNode.SelectNodes("a") ?? new HtmlNodeCollection(rootNode))
            {
                if (anchorNode.InnerText == "../")
                {
                    continue;   // Don't want to process the link for the parent.
                }
                // Listing hrefs are joined onto UrlPrefix exactly as they appear.
                this.ProcessIndexLink(anchorNode, UrlPrefix);
            }
        }


        /// <summary>
        /// Keeps the first anchor only if its href starts with "/download/" and ends in a requested
        /// format, then strips that 10-character prefix.
        /// </summary>
        private void ProcessTocLink(HtmlAgilityPack.HtmlNodeCollection aNodes, string UrlPrefix)
        {
            string href = aNodes[0].Attributes["href"].Value;

            if (!href.StartsWith("/download/"))
            {
                return;
            }

            string Suffix = IsOneOfOurFileFormats(href);
            if (Suffix == null)
            {
                return;
            }

            // Remove "/download/" from Url

            href = href.Substring(10);
            // Example: "/download/abc/p1.pdf" became "abc/p1.pdf" above, so the article URL is
            // UrlPrefix + "abc/p1.pdf".
            this.AddNewArticle(UrlPrefix, href, Suffix);
        }


 

        /// <summary>
        /// Listing links get no prefix check; the format filter alone decides.
        /// </summary>
        private void ProcessIndexLink(HtmlAgilityPack.HtmlNode aNode, string UrlPrefix)
        {
            string href = aNode.Attributes["href"].Value;
            string Suffix = IsOneOfOurFileFormats(href);
            if (Suffix == null)
            {
                return;
            }
            this.AddNewArticle(UrlPrefix, href, Suffix);
        }

        private void AddNewArticle(string UrlPrefix, string url, string Suffix)
        {
            string FullUrl = UrlPrefix + url;
            // The lock is needed because issues of one collection run on parallel threads and
            // share ArticleUrls; HashSet.Add returns false for a URL any of them already claimed,
            // so each full URL yields at most one MagArticle.
            lock (this.Collection)
            {
                if (!this.Collection.ArticleUrls.Add(FullUrl))
                {
                    return;    // We already have this in our ArtclueUrls collection
                }
            }

            // Creation and queueing happen outside the lock, since the URL is already claimed.
            MagArticle a = new MagArticle(Collection, Suffix, this.TocUrl, FullUrl);
            this.Articles.Add(a);
            g.SyncMon.Add(a);
        }


        /// <summary>
        /// Returns the first suffix, in g.RequestedFormats order, that the URL ends with, or null;
        /// the match is case-sensitive, so "x.PDF" does not match ".pdf".
        /// </summary>
        private static string IsOneOfOurFileFormats(string Url)
        {
            string Suffix = (from fmt in g.RequestedFormats
                             where Url.EndsWith(fmt.Suffix)
                             select fmt.Suffix).FirstOrDefault();
            if (Suffix == null)
            {
                return null; // Nope, not one of out suffixes
            }
            // PDF links ending in "_text.pdf" are rejected: "issue_text.pdf" gives null, while
            // "issue.pdf" gives ".pdf".
            if (Suffix == ".pdf" && Url.EndsWith("_text.pdf"))
            {
                return null;
            }
            return Suffix;
        }

        public override string ToString()
        {
            return $"MagIssue -- {this.Collection.MagName} - {this.Title}";
        }

        /// <summary>
        /// Orders issues by TocUrl using string.CompareTo, which is culture-sensitive; obj must be
        /// a MagIssue or the cast throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.TocUrl.CompareTo(((MagIssue)obj).TocUrl);
        }
   }
}
