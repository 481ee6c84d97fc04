using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DownloadArchivedMags.Tests
{
    /// <summary>
    /// Runs the program's form as Program.Main does, in a temporary working folder, and the
    /// archive.org stand-in that Go reads.
    /// </summary>
    internal static class TestBed
    {
        /// <summary>
        /// The shipped config, copied beside the program by its build.
        /// </summary>
        internal static readonly string ShippedConfig = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DownloadMags.xml"));

        internal static readonly string StubsDir = FindStubsDir(AppDomain.CurrentDomain.BaseDirectory);

        private static readonly BlockingCollection<Action> UiWork = new BlockingCollection<Action>();

        static TestBed()
        {
            // Mono's WinForms posts every message to the first thread that made a control, so all
            // the tests' forms live on one UI thread, as the program's do.
            Thread UiThread = new Thread(() =>
            {
                foreach (Action Work in UiWork.GetConsumingEnumerable())
                    Work();
            });
            UiThread.IsBackground = true;
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.Start();
        }

        /// <summary>
        /// Makes the form on the UI thread, in a new working folder holding Config as
        /// DownloadMags.xml (none when Config is null), and hands both to Act.
        /// </summary>
        internal static void WithForm(string Config, Action<DownloadArchivedMags, string> Act)
        {
            string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Dir);
            if (Config != null)
                File.WriteAllText(Path.Combine(Dir, "DownloadMags.xml"), Config);

            Exception Failure = null;
            ManualResetEventSlim Done = new ManualResetEventSlim();
            UiWork.Add(() =>
            {
                string OldDir = Environment.CurrentDirectory;
                Environment.CurrentDirectory = Dir;
                DownloadArchivedMags form = null;
                try
                {
                    form = new DownloadArchivedMags();
                    Act(form, Dir);
                }
                catch (Exception ex)
                {
                    Failure = ex;
                }
                finally
                {
                    // FinishEvent is static: a later Go must not reach this form.
                    if (form != null)
                    {
                        DownloadArchivedMags.FinishEvent -= form.OnFinish;
                        form.Dispose();
                    }
                    Environment.CurrentDirectory = OldDir;
                    Directory.Delete(Dir, true);
                    Done.Set();
                }
            });
            Done.Wait();
            if (Failure != null)
                throw new Exception("Test failed on the UI thread", Failure);
        }

        /// <summary>
        /// A DownloadMags.xml that downloads into Mags/ from the given archive.org collections, in
        /// the formats PDF and EPUB.
        /// </summary>
        internal static string Config(params (string MagName, string Collection)[] Mags)
        {
            return new XElement("ConfigData",
                new XElement("TargetDirectory", "Mags"),
                new XElement("Mags", Mags.Select(m => new XElement("MagCollection",
                    new XElement("MagName", m.MagName),
                    new XElement("CollectionUrl", "http://archive.org/search.php?query=collection%3A" + m.Collection)))),
                new XElement("Formats",
                    new XElement("FileFormat", new XElement("FormatName", "PDF"), new XElement("Suffix", ".pdf")),
                    new XElement("FileFormat", new XElement("FormatName", "EPUB"), new XElement("Suffix", ".epub")))).ToString();
        }

        internal static T Find<T>(Form form, string Name) where T : Control
        {
            return (T)form.Controls.Find(Name, true)[0];
        }

        internal static List<string> Messages(Form form)
        {
            return Find<ListBox>(form, "LbMsgs").Items.Cast<object>().Select(o => o.ToString()).ToList();
        }

        /// <summary>
        /// Checks the named collections and formats, shows the form, clicks Go and runs the
        /// message loop until the run is finished. Returns the messages, newest first.
        /// </summary>
        internal static List<string> Go(DownloadArchivedMags form, string[] Collections, string[] Formats)
        {
            Check(Find<CheckedListBox>(form, "ChkLbCollections"), Collections);
            Check(Find<CheckedListBox>(form, "ChkLbFormats"), Formats);

            bool Finished = false;
            // Posted, so that the messages that OnFinish posts come out first.
            DownloadArchivedMags.FinishDelegate Stop = () => SynchronizationContext.Current.Post(_ => Finished = true, null);
            DownloadArchivedMags.FinishEvent += Stop;
            try
            {
                form.Show();
                Find<Button>(form, "BtnGo").PerformClick();
                DateTime Deadline = DateTime.Now.AddMinutes(2);
                while (!Finished)
                {
                    if (DateTime.Now > Deadline)
                        throw new TimeoutException("Go did not finish");
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            finally
            {
                DownloadArchivedMags.FinishEvent -= Stop;
            }
            return Messages(form);
        }

        private static void Check(CheckedListBox List, string[] Names)
        {
            for (int i = 0; i < List.Items.Count; i++)
                List.SetItemChecked(i, Names.Contains(List.Items[i].ToString()));
        }

        private static string FindStubsDir(string Dir)
        {
            while (!File.Exists(Path.Combine(Dir, "stubs", "archive_org.py")))
                Dir = Path.GetDirectoryName(Dir.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(Dir, "stubs");
        }
    }

    /// <summary>
    /// stubs/archive_org.py serving DataFolder on a free loopback port, reached as the program
    /// reaches archive.org: through the default web proxy.
    /// </summary>
    internal sealed class StandIn : IDisposable
    {
        private readonly Process Server;

        public StandIn(string DataFolder)
        {
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            int Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            Listener.Stop();

            Server = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(TestBed.StubsDir, "archive_org.py")}\" \"{DataFolder}\" {Port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            Server.ErrorDataReceived += (s, e) => { };
            Server.BeginErrorReadLine();
            // The stand-in says so once it listens.
            Server.StandardOutput.ReadLine();

            WebRequest.DefaultWebProxy = new WebProxy($"http://127.0.0.1:{Port}");
        }

        /// <summary>
        /// Stops the stand-in for the given time, as a server that is slow to answer: requests
        /// wait meanwhile.
        /// </summary>
        internal void Stall(int Milliseconds)
        {
            Process.Start("kill", $"-STOP {Server.Id}").WaitForExit();
            Task.Delay(Milliseconds).ContinueWith(t => Process.Start("kill", $"-CONT {Server.Id}").WaitForExit());
        }

        public void Dispose()
        {
            Server.Kill();
            Server.WaitForExit();
        }
    }
}
