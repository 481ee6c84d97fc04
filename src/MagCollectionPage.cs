using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace DownloadArchivedMags
{
    public class MagCollectionPage
    {
        public const int IssuesPerCollectionPage = 75;

        public MagCollection Collection { get; private set; }

        public int PageNo { get; private set; }    // to call this with

        private int nFoundUrls;

        public MagCollectionPage(MagCollection Collection, int PageNo)
        {
            this.Collection = Collection;
            this.PageNo = PageNo;
        }

        public void ScrapePageForIssueUrls()
        {
            // prevent race conditions
            HtmlAgilityPack.HtmlWeb web = new HtmlWeb();

            // Example: page 2 appends "&page=2" to the collection URL.
            string UrlString = Collection.CollectionUrl + $"&page={PageNo}";

            // Page 1 starts a fresh issue list; later pages append to it.
            if (PageNo == 1)
                Collection.Issues = new List<MagIssue>();


            // GetDoc returns null after all retries fail; that page, like one with no div, ends the
            // chain.
            HtmlDocument doc = g.GetDoc(web, UrlString);
            HtmlNodeCollection TocNodes = doc?.DocumentNode.SelectNodes("//div");
            if (TocNodes == null)
                return;
            // Only div elements with class "C234" are taken as issue entries.
            foreach(HtmlNode node in TocNodes.Where(node => node.GetAttributeValue("class", string.Empty) == "C234"))
            {
                // for debugging, limit the number of urls found
                if (nFoundUrls > g.DbgMaxUrls)
                    return;

                DoScrape(node);
            }

            // A full page of 75 entries, music and linkless ones included, hints there may be more,
            // so the next page is queued; a short page ends the chain.
            if(nFoundUrls == IssuesPerCollectionPage)
            {
                // spawn another one to detect the next IssuesPerPage issues (asynchronously)
                MagCollectionPage mcp = new MagCollectionPage(Collection, PageNo + 1);
                g.SyncMon.Add(mcp);
            }
        }

        void DoScrape(HtmlNode node)
        {
            // 1/24/2018  23:19 Added logic to handle music pages

            nFoundUrls++;    // bump this pages URL count

            HtmlNodeCollection AnchorNodes = node.ChildNodes[1].SelectNodes("a");

            // handle empty music nodes
            if (AnchorNodes == null)
                return;

            // The first anchor in the entry's second child holds both the link and the title.
            var firstAnchor = AnchorNodes[0];

            string UrlIsh = firstAnchor.Attributes[@"href"]?.Value;

            if (UrlIsh == null)
                return;

            if (UrlIsh.EndsWith(".shnf"))
            {
                // This issue is a music page, so download MP3s to local enclosing folder
                HandleMusicPage(UrlIsh);
                return;
            }

            string Title = firstAnchor.Attributes[@"title"]?.Value;

            // Substring(9) drops a fixed nine-character prefix from the href and rebuilds a
            // details URL.
            UrlIsh = "http://archive.org/details/" + UrlIsh.Substring(9);

            MagIssue newOne = new MagIssue(Collection, UrlIsh, Title);
            Collection.Issues.Add(newOne);

            // And queue up a request to get the file URL of the 1st issue and kick-start the downloading process
            g.SyncMon.Add(newOne);
        }

        void HandleMusicPage(string urlIsh)
        {
            // RUDIMENTARY for now
            string path = urlIsh.Substring(9);
            // Fetches the track playlist and queues one MusicTrack per non-empty line.
            string url = g.UrlDownloadPrefix + $"{path}/{path}_vbr.m3u";
            string v;
            try
            {
                using (PatientWebClient wc = new PatientWebClient())
                {
                    v = wc.DownloadString(url);
                }
            }
            catch (Exception ex)
            {
                g.Note($"Error: {ex.Message} -- Can't download playlist {url}", g.MsgLevel.Always);
                return;
            }
            string[] strs = v.Split('\n');
            foreach(string filename in strs)
            {
                if (string.IsNullOrEmpty(filename))
                    continue;

                g.SyncMon.Add(new MusicTrack(filename, Collection));
            }
        }

        public override string ToString()
        {
            return $@"MagCollectionPage -- " + Collection.CollectionUrl + $"&page={PageNo}";
        }
    }
}
