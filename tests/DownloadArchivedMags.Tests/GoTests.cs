using System.IO;
using System.Linq;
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
    }
}
