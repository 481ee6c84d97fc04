/*
 * Runs whole downloads through TestBed.Go against a StandIn server, reached through the default
 * web proxy, and then checks the files and messages left in the working folder. The first two
 * tests read the archive_org data under the stubs folder. The third builds its own temporary tree
 * of 76 issues plus unusual entries, stops the server for a while and clicks Go twice. This covers
 * following a next page, retries, rejected names, missing pages and skipping issues that are
 * already present.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace DownloadArchivedMags.Tests
{
    public class GoTests
    {
        /// <summary>
        /// The served data is laid out as collection folder, then item folder, then file, for
        /// example byte-magazine/byte-magazine-1975-09/byte-1975-09.pdf.
        /// </summary>
        private static readonly string Data = Path.Combine(TestBed.StubsDir, "archive_org");

        [Fact]
        public void Go_Magazines_DownloadsCheckedFormatsIntoVolumeAndYearFolders()
        {
            using (new StandIn(Data))
            {
                TestBed.WithForm(TestBed.ShippedConfig, (form, Dir) =>
                {
                    var Msgs = TestBed.Go(form, new[] { "Byte" }, new[] { "PDF", "EPUB" });

                    string Mag = Path.Combine(Dir, "Mags", "Byte");
                    string Source = Path.Combine(Data, "byte-magazine");
                    // An item whose name holds a year is filed in that year's folder:
                    // byte-magazine-1975-09 goes into Mag/1975, with the same content as the
                    // served file.
                    Assert.Equal(File.ReadAllText(Path.Combine(Source, "byte-magazine-1975-09", "byte-1975-09.pdf")),
                                 File.ReadAllText(Path.Combine(Mag, "1975", "byte-1975-09.pdf")));
                    Assert.True(File.Exists(Path.Combine(Mag, "1975", "byte-1975-09.epub")));
                    // byte-1975-09_text.pdf must not be saved, even though it ends in the checked
                    // .pdf suffix.
                    Assert.False(File.Exists(Path.Combine(Mag, "1975", "byte-1975-09_text.pdf")));
                    // Items without a year go into Volume folders with two-digit numbers, and keep
                    // the served file name, spaces and # included.
                    Assert.True(File.Exists(Path.Combine(Mag, "Volume02", "Byte Vol 02 #03.pdf")));
                    Assert.True(File.Exists(Path.Combine(Mag, "Volume03", "byte-v03n01.pdf")));
                    // Exactly four Finished messages are expected for this data.
                    Assert.Equal(4, Msgs.Count(m => m.Contains(": Finished ")));
                    Assert.Contains(Msgs, m => m.EndsWith(": Note: No articles found for byte-extras"));
                    Assert.Contains(Msgs, m => m.Contains(": Elapsed time = "));
                    Assert.Contains(Msgs, m => m.EndsWith(": ******** Done"));
                });
            }
        }

        [Fact]
        public void Go_Music_FilesTracksByAlbumAndSong_AndKeepsAnExistingTrack()
        {
            using (new StandIn(Data))
            {
                TestBed.WithForm(TestBed.ShippedConfig, (form, Dir) =>
                {
                    // A track already at its album/song path must be left as it is, not
                    // overwritten.
                    string Album = Path.Combine(Dir, "Mags", "Grateful Dead", "Cornell 77");
                    Directory.CreateDirectory(Album);
                    File.WriteAllText(Path.Combine(Album, "Morning Dew.mp3"), "kept");

                    // Only PDF is checked, yet the music item's mp3 track is still fetched.
                    var Msgs = TestBed.Go(form, new[] { "Grateful Dead" }, new[] { "PDF" });

                    string Item = Path.Combine(Data, "gd", "gd1977-05-08.sbd.shnf");
                    // The new track is filed in the album folder under its song name, and its
                    // bytes must match the served mp3.
                    Assert.Equal(File.ReadAllBytes(Path.Combine(Item, "gd77-05-08d2t01.mp3")),
                                 File.ReadAllBytes(Path.Combine(Album, "Scarlet Begonias -- Fire!Q!.mp3")));
                    Assert.Equal("kept", File.ReadAllText(Path.Combine(Album, "Morning Dew.mp3")));
                    // The album ends up with exactly two files: the kept track and the new one.
                    Assert.Equal(2, Directory.GetFiles(Album).Length);
                    Assert.Contains(Msgs, m => m.EndsWith(": ******** Done"));
                });
            }
        }

        /// <summary>
        /// symlink from libc creates the dangling link below, so this test needs a Unix libc.
        /// </summary>
        [DllImport("libc")]
        private static extern int symlink(string Target, string LinkPath);

        [Fact]
        public void Go_Rules_NextPage_Skipping_Retries_BadNamesAndPages_AndASlowServer()
        {
            // This fresh tree, deleted at the end, holds one collection, many. Each of its 76
            // issue-NNN folders holds issue-NNN.pdf, whose text is its number, for example
            // issue-007.pdf holding 7.
            string RulesData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            for (int i = 1; i <= 76; i++)
            {
                string Item = Directory.CreateDirectory(Path.Combine(RulesData, "many", $"issue-{i:D3}")).FullName;
                File.WriteAllText(Path.Combine(Item, $"issue-{i:D3}.pdf"), $"{i}");
            }
            // The link's target does not exist, so every fetch of broken.pdf fails until Go gives
            // up with Too many retries.
            symlink("nowhere", Path.Combine(RulesData, "many", "issue-001", "broken.pdf"));
            // This name must be saved under exactly the same literal name inside Many.
            File.WriteAllText(Path.Combine(RulesData, "many", "issue-002", "..%2F..%2Fevil.pdf"), "evil");
            // The plus sign must survive in the saved name.
            File.WriteAllText(Path.Combine(RulesData, "many", "issue-003", "notes+index.pdf"), "notes");
            // Music on the full first page counts toward it, as every entry does. gone.shnf has no
            // playlist, lost-issue no pages, and report-1999-01's year folder is a file.
            byte[] Track = new byte[128];
            // This is a 128-byte ID3v1 tag: the TAG marker, then the title field at offset 3 and
            // the album field at offset 63. The track's song is therefore Song and its album is
            // ../x, which Go must refuse as a folder name.
            Encoding.ASCII.GetBytes("TAG").CopyTo(Track, 0);
            Encoding.ASCII.GetBytes("Song").CopyTo(Track, 3);
            Encoding.ASCII.GetBytes("../x").CopyTo(Track, 63);
            File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(RulesData, "many", "bad.shnf")).FullName, "t.mp3"), Track);
            File.WriteAllText(Path.Combine(RulesData, "many", "gone.shnf"), "");
            File.WriteAllText(Path.Combine(RulesData, "many", "lost-issue"), "");
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(RulesData, "many", "report-1999-01")).FullName, "report.pdf"), "report");
            // A mistyped collection URL, whose search page is a 404 page.
            string Config = TestBed.Config(("Many", "many"), ("Gone", "gone")).Replace("search.php?query=collection%3Agone", "serch.php?query=collection%3Agone");

            using (StandIn Server = new StandIn(RulesData))
            {
                TestBed.WithForm(Config, (form, Dir) =>
                {
                    string Many = Directory.CreateDirectory(Path.Combine(Dir, "Mags", "Many")).FullName;
                    // Many/1999, the year folder for report-1999-01, is made a plain file, so
                    // saving report.pdf there fails and only a message reports it.
                    File.WriteAllText(Path.Combine(Many, "1999"), "");
                    // The stand-in answers nothing for longer than Go waits on empty queues, and Go
                    // is clicked again meanwhile.
                    Server.Stall(25000);
                    // The UI thread's context is captured so that the delayed task can post the
                    // second click back onto this thread, where the controls must be touched.
                    SynchronizationContext Ui = SynchronizationContext.Current;
                    // Five seconds in, while the server is stopped, Go is clicked again. The
                    // checks below show that the first run's results are still complete.
                    Task.Delay(5000).ContinueWith(t => Ui.Post(_ => TestBed.Find<Button>(form, "BtnGo").PerformClick(), null));
                    var First = TestBed.Go(form, new[] { "Many", "Gone" }, new[] { "PDF" });

                    // All 76 issues must arrive, which is more than the full first page holds, so
                    // Go must have followed the next page.
                    Assert.Equal(76, Directory.GetFiles(Many, "issue-*.pdf").Length);
                    Assert.Equal("notes", File.ReadAllText(Path.Combine(Many, "notes+index.pdf")));
                    Assert.Equal("evil", File.ReadAllText(Path.Combine(Many, "..%2F..%2Fevil.pdf")));
                    Assert.Contains(First, m => m.EndsWith(": Error: Too many retries -- aborting download of broken.pdf"));
                    Assert.Contains(First, m => m.Contains(": Album name \"../x\" ") && m.EndsWith(" is not a valid folder name. Skipping..."));
                    Assert.Contains(First, m => m.Contains(" -- Can't download playlist http://archive.org/download/gone.shnf/gone.shnf_vbr.m3u"));
                    Assert.Contains(First, m => m.EndsWith(": Note: No articles found for lost-issue"));
                    Assert.Contains(First, m => m.Contains(" -- Can't download article http://archive.org/download/report-1999-01/report.pdf"));
                    // Only the config and Mags sit in the working folder, and Mags holds only
                    // Many. So neither the mistyped Gone collection nor the ../x album created a
                    // folder.
                    Assert.Equal(new[] { "DownloadMags.xml", "Mags" }, Directory.GetFileSystemEntries(Dir).Select(Path.GetFileName).OrderBy(n => n));
                    Assert.Equal(new[] { "Many" }, Directory.GetFileSystemEntries(Path.Combine(Dir, "Mags")).Select(Path.GetFileName));

                    var Second = TestBed.Go(form, new[] { "Many", "Gone" }, new[] { "PDF" });

                    // Every issue already on disk is reported as skipped, 76 times, and none of
                    // them starts downloading again.
                    Assert.Equal(76, Second.Count(m => m.Contains(": Skipping issue-")));
                    Assert.DoesNotContain(Second, m => m.Contains(" downloads for issue-"));
                });
            }
            Directory.Delete(RulesData, true);
        }
    }
}
