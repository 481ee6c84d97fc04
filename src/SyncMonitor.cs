/*
 * Dispatches all scraping and download work through five typed queues and a semaphore that caps
 * how many handlers run at once. Add sorts work items into queues by type. Run is a single
 * dispatcher loop: it takes items in a fixed priority order, waits on SemSlim for a free slot, and
 * hands each item to a thread-pool handler. Each handler must call Release when it finishes,
 * either directly or inside the article and track download methods. Because handlers enqueue new
 * work as they find it, Run ends only when every queue is empty and the semaphore count is back at
 * ConcurrencyLevel, then calls g.OKWereDone.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace DownloadArchivedMags
{
    class SyncMonitor
    {
        const int MaxRetries = 10;
        const int RetryDelay = 2000;        // number of milliseconds between retries


        /// <summary>
        /// Semaphore capacity; when SemSlim.CurrentCount equals it, no handler is running.
        /// </summary>
        private readonly int ConcurrencyLevel;

        internal ConcurrentQueue<MagCollection> MagCollectionQueue;
        internal ConcurrentQueue<MagArticle> MagArticleQueue;
        internal ConcurrentQueue<MagCollectionPage> MagCollectionPageQueue;
        internal ConcurrentQueue<MagIssue> MagIssueQueue;
        internal ConcurrentQueue<MusicTrack> MusicTrackQueue;
        /// <summary>
        /// Counts free handler slots: Run takes one before each dispatch, and the handler that
        /// received the item gives it back.
        /// </summary>
        public SemaphoreSlim SemSlim;

        public SyncMonitor(int ConcurrencyLevel)
        {
            this.ConcurrencyLevel = ConcurrencyLevel;
            this.MagCollectionQueue = new ConcurrentQueue<MagCollection>();
            this.MagArticleQueue = new ConcurrentQueue<MagArticle>();
            this.MagIssueQueue = new ConcurrentQueue<MagIssue>();
            this.MagCollectionPageQueue = new ConcurrentQueue<MagCollectionPage>();
            this.MusicTrackQueue = new ConcurrentQueue<MusicTrack>();
            this.SemSlim = new SemaphoreSlim(ConcurrencyLevel, ConcurrencyLevel);
            ThreadPool.SetMaxThreads(ConcurrencyLevel, 0);
        }


        /// <summary>
        /// Pool threads call this while scraping, and ConcurrentQueue lets them enqueue at the same
        /// time without a lock.
        /// </summary>
        public void Add(object obj)
        {
            g.Note($"Adding to queue {obj} -- class {obj.GetType().Name}", g.MsgLevel.Debug);

            switch (obj)
            {
                case MagArticle a:
                    this.MagArticleQueue.Enqueue(a);
                    break;
                case MagIssue i:
                    this.MagIssueQueue.Enqueue(i);
                    break;
                case MusicTrack t:
                    this.MusicTrackQueue.Enqueue(t);
                    break;
                case MagCollection c:
                    this.MagCollectionQueue.Enqueue(c);
                    break;
                case MagCollectionPage p:
                    this.MagCollectionPageQueue.Enqueue(p);
                    break;
                default:
                    // Any other type is an internal error and throws.
                    throw new ArgumentOutOfRangeException($"Internal error: Invalid type ({obj.GetType().Name}) passed to SyncMonitor.Add");
            }
        }

        public void Release(string msg)
        {
            g.Note($"About to SyncMonitor.Release(\"{msg}\", Sem Count = {SemSlim.CurrentCount}", g.MsgLevel.Debug);
            // The dispatcher, not the worker, sees that every slot is back and reports the run done.
            SemSlim.Release();
            g.Note($"Released: SyncMonitor.Release(\"{msg}\", Sem Count = {SemSlim.CurrentCount}", g.MsgLevel.Debug);
        }

        /// <summary>
        /// Takes an object only so it matches a delegate with one object argument; the argument is
        /// ignored, and the loop exits only through the completion branch.
        /// </summary>
        public void Run(object NotUsed)
        {
            for (; ; )
            {
                object WorkItem = GetNextQueueItem();
                // Every empty pass starts a fresh round of up to MaxRetries checks, so a
                // long-running handler keeps Run polling for as long as it runs.
                if (WorkItem == null)
                {
                    // Waits up to MaxRetries × RetryDelay (10 × 2 s = 20 s) for running workers to
                    // enqueue more work; the run is over only once no worker is running either.
                    for (int Retry = 1; Retry <= MaxRetries; ++Retry)
                    {
                        g.Note($"Queue empty -- Retry # {Retry} of {MaxRetries}", g.MsgLevel.DetailedInfo);
                        if (!AreAllQueuesEmpty())
                        {
                            break;
                        }
                        Thread.Sleep(RetryDelay);
                    }
                    // Both checks are needed, because a running handler can still enqueue work:
                    // e.g. with ConcurrencyLevel 4 and a count of 3, one handler is still active,
                    // so Run keeps going.
                    if (SemSlim.CurrentCount == ConcurrencyLevel && AreAllQueuesEmpty())
                    {
                        g.Note("All outstanding operations have begun. " +
                            "Please wait while the active ones finish", g.MsgLevel.Always);

                        // Every worker has released by now, so this is the one completion report.
                        g.OKWereDone();
                        return;
                    }
                    else
                    {
                        // Picks up whatever a handler enqueued during the retries.
                        WorkItem = GetNextQueueItem();
                        if (WorkItem == null)
                            continue;   // Workers are still running
                    }
                }

                g.Note($"Got WorkItem from queue -- {WorkItem}", g.MsgLevel.Debug);
                // Blocks until a slot is free, so at most ConcurrencyLevel handlers run; the slot
                // stays taken until that handler's work releases it.
                this.SemSlim.Wait();
                switch (WorkItem)
                {
                    case MagCollection c:
                        // Init runs on the dispatcher thread before page 1 of the collection is
                        // handed to a pool thread.
                        c.Init();
                        MagCollectionPage mcp = new MagCollectionPage(c, 1);
                        ThreadPool.QueueUserWorkItem(GetCollectionPageThread, mcp);
                        break;
                    case MagCollectionPage p:
                        ThreadPool.QueueUserWorkItem(GetCollectionPageThread, p);
                        break;
                    case MagIssue i:
                        ThreadPool.QueueUserWorkItem(GetIssuesThread, i);
                        break;
                    case MusicTrack t:
                        ThreadPool.QueueUserWorkItem(GetMusicTrack, t);
                        break;
                    case MagArticle a:
                        ThreadPool.QueueUserWorkItem(GetArticleThread, a);
                        break;
                }
            }
        }

        private bool AreAllQueuesEmpty()
        {
            if (this.MagCollectionQueue.IsEmpty &&
                this.MagCollectionPageQueue.IsEmpty &&
                this.MagIssueQueue.IsEmpty &&
                this.MagArticleQueue.IsEmpty &&
                this.MusicTrackQueue.IsEmpty)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fixed priority order: collections, collection pages, issues, articles, music tracks, so
        /// discovery work is dispatched ahead of queued downloads.
        /// </summary>
        private object GetNextQueueItem()
        {
            MagCollection c;
            if (this.MagCollectionQueue.TryDequeue(out c))
            {
                return c;
            }

            MagCollectionPage p;
            if (this.MagCollectionPageQueue.TryDequeue(out p))
            {
                return p;
            }

            MagIssue i;
            if (this.MagIssueQueue.TryDequeue(out i))
            {
                return i;
            }

            MagArticle a;
            if (this.MagArticleQueue.TryDequeue(out a))
            {
                return a;
            }

            MusicTrack t;
            if (this.MusicTrackQueue.TryDequeue(out t))
            {
                return t;
            }

            return null;
        }

        /// <summary>
        /// Pages numbered at or above g.DbgMaxCollectionPages are not scraped (a limit of 3 scrapes
        /// pages 1 and 2), but the slot is released either way.
        /// </summary>
        private void GetCollectionPageThread(object WorkItem)
        {
            MagCollectionPage p = (MagCollectionPage)WorkItem;
            if (p.PageNo < g.DbgMaxCollectionPages)
            {
                p.ScrapePageForIssueUrls();
            }
            else
            {
                g.Note($"Error -- PageNo > 1", g.MsgLevel.Always);
            }
            this.Release($"Finished scraping Collection page {p.PageNo}");
        }

        /// <summary>
        /// Lowers its thread priority, then runs the TOC scrape and the index scrape for one issue
        /// on this thread; a link found by both becomes one article, thanks to the collection-wide
        /// URL set.
        /// </summary>
        private void GetIssuesThread(object WorkItem)
        {
            MagIssue i = (MagIssue)WorkItem;
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

            g.Note($"About to get info for issue {i.Collection.CurrentIssueNumber} of {i.Collection.Issues.Count} -- {WorkItem}",
                g.MsgLevel.Debug);

            i.ScrapeIssueForTocArticleUrls();
            i.ScrapeIssueForIndexArticleUrls();
            this.Release($"Finished ish.GetIssueArticleUrls - {WorkItem}");
        }

        private void GetArticleThread(object WorkItem)
        {
            // Unlike the other handlers, this one releases no slot itself, so the release has to
            // happen inside DoDownloadArticle, or here when it throws before its download starts.
            MagArticle a = (MagArticle)WorkItem;
            try
            {
                a.DoDownloadArticle();
            }
            catch (Exception ex)
            {
                g.Note($"Error: {ex.Message} -- Can't download article {a.UrlArticle} for {a.Collection.MagName}", g.MsgLevel.Always);
                this.Release($"Finished failing {WorkItem}");
            }
        }

        /// <summary>
        /// No Release here: DoDownloadMusicTrack releases the slot in its finally block.
        /// </summary>
        private void GetMusicTrack(object WorkItem)
        {
            MusicTrack t = (MusicTrack)WorkItem;
            t.DoDownloadMusicTrack();
        }
      }
}
