/*
 * Downloads one article file into a local folder built from the collection name and a volume or
 * year found in its directory URL. DoDownloadArticle builds and checks the target path, skips a
 * file already present with content, and otherwise downloads it, putting the same object back on
 * the queue after a failure until its retry limit is reached. Every path through DoDownloadArticle
 * ends with one g.SyncMon.Release call. The constructor and each finished or skipped download
 * update the collection's progress counters.
 */
using static TELTEFEN.Lib;
using TELTEFEN;
using System;
using System.Net;
using System.Threading;
using System.IO;
using System.Text.RegularExpressions;

namespace DownloadArchivedMags
{
    public class MagArticle
    {
        /// <summary>
        /// Captures a four-digit year followed by _ or - and two digits, e.g. "1985_07" gives Year
        /// "1985"; used only when no volume pattern matches.
        /// </summary>
        static Regex RegexYear = new Regex(@"(?<Year>\d\d\d\d)[_-]\d\d", RegexOptions.Compiled);
        /// <summary>
        /// Matches "Volume12Number03" (VolFull = "Volume12") or "v12n03" (Vol = "v12"), ignoring
        /// case; a match fills only one of the two groups.
        /// </summary>
        static Regex RegexVolxxNumberyy = new Regex(@"(?<VolFull>Volume\d\d)Number\d\d|((?<Vol>v\d\d)n\d\d)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public MagCollection Collection { get; private set; }

        public string FileType { get; private set; }    // I.e., PDF, Kindle, etc

        public string UrlDirectory { get; private set; }    // display-relevant portion.
        public string UrlArticle { get; private set; }      // URL for the article file.

        /// <summary>
        /// Three retries after the first failure, so at most four attempts in all.
        /// </summary>
        private const int MaxDownloadRetries = 3;

        public int RetryCount;

        // C'tor
        public MagArticle(MagCollection Collection, string FileType, string UrlDirectory, string UrlArticle)
        {
            this.Collection = Collection;
            this.FileType = FileType;
            this.UrlArticle = UrlArticle;
            this.UrlDirectory = UrlDirectory;

            RetryCount = 0;

            // Interlocked keeps concurrent constructions from losing counts; a retry reuses this
            // object, so the total counts each article once.
            Interlocked.Increment(ref Collection.TotalNumberOfDownloads);
        }

        internal void DoDownloadArticle()
        {
            // The name is the URL's last path segment, URL-decoded, e.g. ".../Mag_1985_07.pdf"
            // gives "Mag_1985_07.pdf"; with no '/' the whole URL is used.
            int index = UrlArticle.LastIndexOf('/');
            string ArticleName = WebUtility.UrlDecode(UrlArticle.Substring(index + 1));

            // Strip out the base archive.org URL, and rebuild the local path
            string TargetDir = Path.Combine(g.Parms.TargetDirectory, Collection.MagName);

            TargetDir = MakeArticleDir(TargetDir);

            string FileName = Path.Combine(TargetDir, ArticleName);

            // The decoded name may hold separators or ".." segments, so the resolved path is
            // checked against TargetDir before anything is written.
            if (!IsInDirectory(TargetDir, FileName))
            {
                g.Note($"Error: Article name {ArticleName} does not stay inside {TargetDir} -- not downloading, URL={UrlArticle}", g.MsgLevel.Always);
                g.SyncMon.Release("Finished rejecting " + ArticleName);
                return;
            }

            // Check to see if we've already downloaded this article
            FileInfo fi = new FileInfo(FileName);

            // A zero-length file is not treated as done and is downloaded again.
            if (fi.Exists && fi.Length > 0)
            {
                Collection.DownloadsFinishedSoFar++;

                g.Note($"Skipping {Path.GetFileName(FileName)}, {Collection.TotalNumberOfDownloads - Collection.DownloadsFinishedSoFar} left", g.MsgLevel.Always);
                g.SyncMon.Release("Finished Skipping " + FileName);
                return;
            }


            try
            {
                DownloadArticle(ArticleName, FileName); // This merely downloads it and bumps the counters;
                                                      // the release is in the finally block below
            }
            catch (Exception ex)
            {
                RetryCount++;

                g.Note($"Error downloading {ArticleName}, URL={UrlArticle}, msg = \"{ex.Message}\" -- Retrying", g.MsgLevel.Always);

                // Requeues this same object, so RetryCount carries over; the finally block still
                // releases for the failed attempt, so each attempt is paired with one Release.
                if(RetryCount <= MaxDownloadRetries)
                    g.SyncMon.MagArticleQueue.Enqueue(this);
                else
                    g.Note($"Error: Too many retries -- aborting download of {ArticleName}", g.MsgLevel.Always);

            }
            finally
            {
                g.SyncMon.Release("Finished downloading " + ArticleName);
            }
        }

        #region helpers

        /// <summary>
        /// Picks a subfolder from UrlDirectory: "v07n02" or "Volume07Number02" gives "Volume07",
        /// "1985-07" gives "1985"; with no match the year is empty and Path.Combine returns
        /// TargetDir unchanged.
        /// </summary>
        private string MakeArticleDir(string TargetDir)
        {
            string ArticleSubDir = "";

            Match match = RegexVolxxNumberyy.Match(UrlDirectory);
            if (match.Length > 0)
            {
                ArticleSubDir = match.Groups[@"VolFull"].Value;
                if (ArticleSubDir.Length == 0)
                {
                    // We probably got v##n## pattern
                    string Vol = match.Groups["Vol"].Value;
                    ArticleSubDir = @"Volume" + Vol.Substring(1);
                }
            }
            else
            {
                ArticleSubDir = RegexYear.Match(UrlDirectory).Groups["Year"].Value;
            }

            TargetDir = Path.Combine(TargetDir, ArticleSubDir);

            Directory.CreateDirectory(TargetDir);

            return TargetDir;
        }

        /// <summary>
        /// Trimming and then appending one separator makes the prefix test folder-exact: base
        /// "C:\Mags\X\" does not match "C:\Mags\XY\a.pdf"; the comparison ignores case.
        /// </summary>
        private static bool IsInDirectory(string Dir, string FilePath)
        {
            string BaseDir = Path.GetFullPath(Dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                             + Path.DirectorySeparatorChar;
            return Path.GetFullPath(FilePath).StartsWith(BaseDir, StringComparison.OrdinalIgnoreCase);
        }

        private void DownloadArticle(string ArticleName, string FileName)
        {
            string Txt = $"Starting download for {ArticleName}, URL={UrlArticle}";
            if (RetryCount > 0)
                Txt += $@", Retry #{RetryCount}";
            g.Note(Txt, g.MsgLevel.Info);

            PatientWebClient wc = new PatientWebClient();

            // FileName is built from the decoded ArticleName and checked by DoDownloadArticle.
            wc.DownloadFile(UrlArticle, FileName);

            // Reached only when DownloadFile returned without throwing, so failed attempts never
            // advance the count.
            Collection.DownloadsFinishedSoFar++;

            int doneSoFar = Collection.DownloadsFinishedSoFar;
            int Total = Collection.TotalNumberOfDownloads;
            g.Note($"Finished {doneSoFar} of {Total} ({Total - doneSoFar} left) downloads for {ArticleName}", g.MsgLevel.Always);
        }

        #endregion



        //------------ Required for Hashset to work properly
        public override bool Equals(object obj)
        {
            MagArticle art = obj as MagArticle;
            if (art == null) return false;

            // We can download multiple languages of the same article (ex. E-book of  DocDobbs)
            // AND we can also download multiple formats of the same article (differing only by file type)
            if (art.FileType == this.FileType 
                && art.UrlArticle == this.UrlArticle) 
                return true;

            return false;
        }

        /// <summary>
        /// Hashes the URL alone, so equal articles share a hash, and formats of one URL share a
        /// bucket yet stay distinct through Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return UrlArticle.GetHashCode();
        }

        public override string ToString()
        {
            return $"MagArticle -- {UrlDirectory}";
        }
    }
}
