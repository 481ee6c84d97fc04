using System;
using HtmlAgilityPack;
using System.Collections.Generic;
using System.Threading;
using System.IO;

// Globals
namespace DownloadArchivedMags
{
    /// <summary>
    /// Process-wide state shared by the UI and worker threads.
    /// </summary>
    static class g
    {
        #region Public constants
        public const int MaxConcurrency = 30;
        public const int IssuesPerCollectionPage = 75;
        /// <summary>
        /// Also used as the page-fetch attempt count in GetDoc: ten tries, two seconds apart.
        /// </summary>
        public const int GotEvery_n_Issues = 10;

        // Debugging limits
        public const int DbgMaxCollectionPages = 1000002;
        public const int DbgMaxUrls = 1000020;

        #endregion

        #region Public stuff
        internal static DownloadArchivedMags Mainline;

        public static Dictionary<string, int> CollectionInfo;
        public static ConfigData Parms;
        #endregion Public stuff

        #region helpers
        public static HtmlDocument GetDoc(HtmlWeb web, string UrlPrefix)
        {
            // radically considered, we probably don't need the try/catch/retry crap here.
            // but it's mostly about getting the spacing and stuff figured out.
            for (int i = 0; i < g.GotEvery_n_Issues; i++)
            {
                try
                {
                    if (i > 0)
                        Note($"Retry #{i} for {UrlPrefix}", g.MsgLevel.Always);
                    return web.Load(UrlPrefix);
                }
                catch (Exception ex)
                {
                    Note($"Error {ex.Message} downloading {UrlPrefix}", g.MsgLevel.Always);

                    // while I'm tying the retry interval to use of the sempahores,
                    // in practice the occasional error or slow page leaves one or more
                    // semaphores free, so let's give a bit of time to recover.
                    Thread.Sleep(2000);
                }
            }

            return null;
        }
        #endregion

        #region Messaging helper
        public const string UrlDownloadPrefix = "http://archive.org/download/";

        public static List<FileFormat> RequestedFormats;

        public static SyncMonitor SyncMon;

        [Flags]
        public enum MsgLevel
        {
            Always = 1,
            Info = 2,
            DetailedInfo = 4,
            Debug = 8
        }

        public static MsgLevel MessageLevel = MsgLevel.Always;

        /// <summary>
        /// Posting makes Msg run on the UI thread; levels not enabled are dropped before any
        /// cross-thread call.
        /// </summary>
        internal static void Note(string s, MsgLevel Level = MsgLevel.Always)
        {
            if (MessageLevel.HasFlag(Level))
                DownloadArchivedMags.sc.Post(Mainline.Msg, s);
        }
        #endregion
        #region util
        // Cleansing filenames

        public static string CleanupBadFilenames(string Name)
        {
            // Two-step name cleansing.

            // First -- replace a few well-known deviant character combinations with normalized archive.org patterns.
            // This is pretty ugly, but as far as I can tell, this is the only way a more than 4(?) character substitution 
            //  can be done.

            // 1/22/2018  13:30 It handles "?" substitution now that we keep the HTML so URL-encoded.
            Name = Name.Replace(":", " --").Replace("?", "!Q!");

            // Second -- raw character substitution
            foreach (char x in Path.GetInvalidFileNameChars())
            Name = Name.Replace(x, '-');

            // Example: "Issue: 3?" becomes "Issue -- 3!Q!".
            return Name;
        }
        #endregion

        #region last one out
        /// <summary>
        /// Called when work is done; posts DoFinish so OnFinish runs on the UI thread.
        /// </summary>
        internal static void OKWereDone()
        {
            DownloadArchivedMags.sc.Post(Mainline.DoFinish, null);
        }
        #endregion
    }
}
