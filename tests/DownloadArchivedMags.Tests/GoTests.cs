using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace DownloadArchivedMags.Tests
{
    public class GoTests
    {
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
                    Assert.Equal(File.ReadAllText(Path.Combine(Source, "byte-magazine-1975-09", "byte-1975-09.pdf")),
                                 File.ReadAllText(Path.Combine(Mag, "1975", "byte-1975-09.pdf")));
                    Assert.True(File.Exists(Path.Combine(Mag, "1975", "byte-1975-09.epub")));
                    Assert.False(File.Exists(Path.Combine(Mag, "1975", "byte-1975-09_text.pdf")));
                    Assert.True(File.Exists(Path.Combine(Mag, "Volume02", "Byte Vol 02 #03.pdf")));
                    Assert.True(File.Exists(Path.Combine(Mag, "Volume03", "byte-v03n01.pdf")));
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
                    string Album = Path.Combine(Dir, "Mags", "Grateful Dead", "Cornell 77");
                    Directory.CreateDirectory(Album);
                    File.WriteAllText(Path.Combine(Album, "Morning Dew.mp3"), "kept");

                    var Msgs = TestBed.Go(form, new[] { "Grateful Dead" }, new[] { "PDF" });

                    string Item = Path.Combine(Data, "gd", "gd1977-05-08.sbd.shnf");
                    Assert.Equal(File.ReadAllBytes(Path.Combine(Item, "gd77-05-08d2t01.mp3")),
                                 File.ReadAllBytes(Path.Combine(Album, "Scarlet Begonias -- Fire!Q!.mp3")));
                    Assert.Equal("kept", File.ReadAllText(Path.Combine(Album, "Morning Dew.mp3")));
                    Assert.Equal(2, Directory.GetFiles(Album).Length);
                    Assert.Contains(Msgs, m => m.EndsWith(": ******** Done"));
                });
            }
        }

        [DllImport("libc")]
        private static extern int symlink(string Target, string LinkPath);

        [Fact]
        public void Go_Rules_NextPage_Skipping_Retries_AndNamesThatLeaveTheFolder()
        {
            string RulesData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            for (int i = 1; i <= 76; i++)
            {
                string Item = Directory.CreateDirectory(Path.Combine(RulesData, "many", $"issue-{i:D3}")).FullName;
                File.WriteAllText(Path.Combine(Item, $"issue-{i:D3}.pdf"), $"{i}");
            }
            symlink("nowhere", Path.Combine(RulesData, "many", "issue-001", "broken.pdf"));
            File.WriteAllText(Path.Combine(RulesData, "many", "issue-002", "..%2F..%2Fevil.pdf"), "evil");
            // Music in a collection of its own: a music link is not counted toward a full page.
            byte[] Track = new byte[128];
            Encoding.ASCII.GetBytes("TAG").CopyTo(Track, 0);
            Encoding.ASCII.GetBytes("Song").CopyTo(Track, 3);
            Encoding.ASCII.GetBytes("../x").CopyTo(Track, 63);
            File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(RulesData, "tunes", "bad.shnf")).FullName, "t.mp3"), Track);

            using (new StandIn(RulesData))
            {
                TestBed.WithForm(TestBed.Config(("Many", "many"), ("Tunes", "tunes")), (form, Dir) =>
                {
                    var First = TestBed.Go(form, new[] { "Many", "Tunes" }, new[] { "PDF" });

                    Assert.Equal(76, Directory.GetFiles(Path.Combine(Dir, "Mags", "Many"), "issue-*.pdf").Length);
                    Assert.Contains(First, m => m.EndsWith(": Error: Too many retries -- aborting download of broken.pdf"));
                    Assert.Contains(First, m => m.Contains(": Error: Target file ") && m.EndsWith("..%2F..%2Fevil.pdf"));
                    Assert.Contains(First, m => m.Contains(": Album name \"../x\" ") && m.EndsWith(" is not a valid folder name. Skipping..."));
                    Assert.Equal(new[] { "DownloadMags.xml", "Mags" }, Directory.GetFileSystemEntries(Dir).Select(Path.GetFileName).OrderBy(n => n));
                    Assert.Equal(new[] { "Many" }, Directory.GetFileSystemEntries(Path.Combine(Dir, "Mags")).Select(Path.GetFileName));

                    var Second = TestBed.Go(form, new[] { "Many", "Tunes" }, new[] { "PDF" });

                    Assert.Equal(76, Second.Count(m => m.Contains(": Skipping issue-")));
                    Assert.DoesNotContain(Second, m => m.Contains(" downloads for issue-"));
                });
            }
            Directory.Delete(RulesData, true);
        }
    }
}
