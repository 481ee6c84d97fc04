using TELTEFEN;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using static TELTEFEN.Lib;

namespace DownloadArchivedMags
{
    public partial class DownloadArchivedMags : Form
    {
        internal static SynchronizationContext sc;
        public int MsgNo = 0;

        #region Public events

        public delegate void FinishDelegate();
        public static event FinishDelegate FinishEvent;
        #endregion

        #region Private data
        private string ParmsFilename = "DownloadMags.xml";
        private DateTime StartTime;
        #endregion

        #region Constructor
        public DownloadArchivedMags()
        {
            InitializeComponent();

            WindowState = FormWindowState.Maximized;

            // Captured on the UI thread so worker threads can post messages and the finish call
            // back to it.
            sc = SynchronizationContext.Current;

            g.Parms = LoadParms();          // Read local config file

            // For name and file length restrictions, strip newline nonsense from initial XML settings
            g.Parms.TargetDirectory = g.Parms.TargetDirectory
                                          .Replace("\t", "")
                                          .Replace("\x0d", "")
                                          .Replace("\n", "");
            PopulateFileFormats();
            PopulateCollections();
            FinishEvent += OnFinish;
        }
        #endregion 

        /// <summary>
        /// Runs on the UI thread via DoFinish, posted by g.OKWereDone.
        /// </summary>
        public void OnFinish()
        {
            // Called when all subordinate threads have finished
            // Handle any extra UI stuff of interest here

            DoFinalStuff();
            BtnGo.Enabled = true;

            g.Note($"Elapsed time = {DateTime.Now - StartTime}", g.MsgLevel.Always);
            Msg(" ");
            Msg(@"******** Done");
            Msg(" ");
        }

        private void DoFinalStuff()
        {
            // Report on any issues that didn't produce one or more articles
            foreach (MagCollection mc in ChkLbCollections.CheckedItems)
            {
                // An issue with an empty Articles list is reported rather than treated as an
                // error.
                var URLsForBadIssues = from p in mc.Issues where p.Articles.Count == 0 select p;
                foreach (var Issue in URLsForBadIssues)
                {
                    Msg($"Note: No articles found for {Issue.Title}");
                }
            }
        }

        // This function calls the static event op in the main UI thread
        internal void DoFinish(object obj)
        {
            FinishEvent();
        }

        #region Control initializers
        private void PopulateFileFormats()
        {
            foreach (FileFormat ff in g.Parms.Formats)
            {
                int i = ChkLbFormats.Items.Add(ff);
                // Only the .pdf format starts checked; the comparison is exact and case-sensitive.
                if (ff.Suffix == @".pdf") ChkLbFormats.SetItemChecked(i, true);
            }
        }
        private void PopulateCollections()
        {
            foreach (MagCollection mc in g.Parms.Mags)
            {
                ChkLbCollections.Items.Add(mc);
            }
        }
        #endregion

        #region UI stuff
        // Deliberately not putting much eroor trapping in here. It's a personal utility.

        // Post a message for display on our UI
        // Runs on the main UI thread; subordinate threads reach it through g.Note
        internal void Msg(object obj)
        {
            String s = obj as string;

            // Elapsed time since Go, e.g. 83.5 seconds shows as 00:01:23.500.
            string ElapsedTime = (DateTime.Now - StartTime).ToString(@"hh\:mm\:ss\.fff");

            // Newest message goes on top; the "[n]   time: " prefix is what LbMsgs_DrawItem splits
            // on ": " to find the colour key.
            LbMsgs.Items.Insert(0, $"[{++MsgNo}]   {ElapsedTime}: {s}");
        }

        // BTnGo Click starter stuff, mostly moved to methods.
        private void BtnGo_Click(object sender, EventArgs e)
        {
            LbMsgs.Items.Clear();
            // Numbering restarts on every run.
            MsgNo = 0;

            if(ChkLbCollections.CheckedItems.Count == 0)
            {
                Msg("No magazine collections checked. Try again");
                return;
            }

            // Must run before any work is queued, since workers write into CollectionInfo.
            InitGlobals();

            // Copy checked items over to globals
            g.RequestedFormats = new List<FileFormat>();
            foreach (FileFormat ff in ChkLbFormats.CheckedItems)
                g.RequestedFormats.Add(ff);

            if (g.RequestedFormats.Count == 0)
            {
                Msg("No file formats checked. Try again");
                return;
            }

            g.Mainline = this;

            // Created per run with at most MaxConcurrency (30) operations in flight.
            g.SyncMon = new SyncMonitor(g.MaxConcurrency);

            // Messages before this point show times measured from the previous run's start.
            StartTime = DateTime.Now;

            Msg("Hang in there -- the first messages may take several seconds to come out!");
            // One run at a time: the workers of a run share g.SyncMon until OnFinish.
            BtnGo.Enabled = false;
            DoTheDownloads();
        }

        private static void InitGlobals()
        {
            g.CollectionInfo = new Dictionary<string, int>();
        }

        private void DoTheDownloads()
        {
            foreach (MagCollection mc in ChkLbCollections.CheckedItems)
                g.SyncMon.Add(mc);

            // And then hopefully get the whole thing rolling
            ThreadPool.QueueUserWorkItem(g.SyncMon.Run);
        }

        // Config.xml thigs.
        private ConfigData LoadParms()
        {
            // On first launch an empty config is written out so the user has a file to edit.
            if (!File.Exists(ParmsFilename))
            {
                g.Parms = new ConfigData();
                SaveParms();
            }
            else
            {
                // Read config parameters from XML configuration file; one that fails to load, once
                // its error is shown, gives an empty config
                g.Parms = GenericSerialization<ConfigData>.Load(ParmsFilename) ?? new ConfigData();
            }

            return g.Parms;
        }

        private void SaveParms()
        {
            GenericSerialization<ConfigData>.Save(ParmsFilename, g.Parms);
        }
        
        // And the rest of the trivial control handlers

        private void BtnCopyMessages_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            foreach (object obj in LbMsgs.Items)
                sb.AppendLine(obj.ToString());

            // SetText refuses an empty string, so an empty list copies nothing
            if (sb.Length > 0)
                Clipboard.SetText(sb.ToString());
        }

        private void LbMsgs_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Break out and colorize special pre-canned messages
            if (e.Index < 0)
                return;

            // Draws the plain colours first, then each matching prefix repaints over it, so when
            // several prefixes match the last match wins.
            string InputText = LbMsgs.Items[e.Index].ToString();

            string UnadornedText = "";
            // The first ": " is the one after the timestamp, because the time format uses bare
            // colons.
            int index = InputText.IndexOf(": ");
            if (index >= 0)
                UnadornedText = InputText.Substring(index + 2);

            DrawMsg(e, InputText, SystemBrushes.Window, SystemBrushes.WindowText);


            // a happy clutch of macros
            void DrawIfPrefixed(Brush BG, Brush FG, string Prefix)
            {
                if (UnadornedText.StartsWith(Prefix))
                    DrawMsg(e, InputText, BG, FG);
            }

            DrawIfPrefixed(Brushes.Purple, Brushes.White, @"Hang in there ");
            DrawIfPrefixed(Brushes.Red, Brushes.White, @"Error");
            DrawIfPrefixed(Brushes.MistyRose, Brushes.Black, @"Note:");
            DrawIfPrefixed(Brushes.Red, Brushes.White, @"Retry #");
            DrawIfPrefixed(Brushes.Violet, Brushes.Black, @"About to SemSlim.Wait");
            DrawIfPrefixed(Brushes.Yellow, Brushes.Black, @"Got issue info for first");
            DrawIfPrefixed(Brushes.LightGreen, Brushes.Black, @"Copying music ");
            DrawIfPrefixed(Brushes.Green, Brushes.White, @"Finished ");
            DrawIfPrefixed(Brushes.Pink, Brushes.Black, @"Starting download ");
            DrawIfPrefixed(Brushes.Cyan, Brushes.Black, @"Skipping ");
            DrawIfPrefixed(Brushes.Bisque, Brushes.Black, @"Got TOC URL");
            DrawIfPrefixed(Brushes.Chocolate, Brushes.White, @"Processing Collection page ");
            DrawIfPrefixed(Brushes.Blue, Brushes.White, @"All outstanding operations have begun.");
        }

        internal void DrawMsg(DrawItemEventArgs e, string txt, Brush BgColor, Brush FgColor)
        {

                e.Graphics.FillRectangle(BgColor, e.Bounds);

                e.Graphics.DrawString(txt,
                                    e.Font,
                                    FgColor,
                                    e.Bounds,
                                    StringFormat.GenericDefault);
        }


        private void LbMsgs_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = LbMsgs.Font.Height;
        }


        private void infoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Yes - all this could be done with a shorter routine, but condensing it that much
            //      would cloud the code.
            g.MsgLevel level = 0;
            ToolStripMenuItem TM = sender as ToolStripMenuItem;
            // All three menu items share this handler and are told apart by their text, so
            // renaming an item silently gives level 0.
            switch (TM.Text)
            {
                case "Info":
                    level = g.MsgLevel.Info;
                    break;
                case "Detailed Info":
                    level = g.MsgLevel.DetailedInfo;
                    break;
                case "Debug":
                    level = g.MsgLevel.Debug;
                    break;
            }

            // MsgLevel is a flags enum, so each item toggles just its own bit.
            if (TM.Checked)
                g.MessageLevel |= level;
            else
                g.MessageLevel &= ~level;
        }


        #endregion
    }
}
