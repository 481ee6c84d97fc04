using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// The program keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DownloadArchivedMags.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ListsCollectionsAndFormats_AndChecksOnlyPdf()
        {
            string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "DownloadMags.xml"),
@"<ConfigData>
  <TargetDirectory>Mags</TargetDirectory>
  <Mags>
    <MagCollection><MagName>Byte</MagName><CollectionUrl>http://archive.org/search.php?query=collection%3Abyte-magazine</CollectionUrl></MagCollection>
    <MagCollection><MagName>Kilobaud</MagName><CollectionUrl>http://archive.org/search.php?query=collection%3Akilobaud</CollectionUrl></MagCollection>
  </Mags>
  <Formats>
    <FileFormat><FormatName>PDF</FormatName><Suffix>.pdf</Suffix></FileFormat>
    <FileFormat><FormatName>EPUB</FormatName><Suffix>.epub</Suffix></FileFormat>
  </Formats>
</ConfigData>");
            string OldDir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Dir;
            try
            {
                using (var form = new DownloadArchivedMags())
                {
                    var Collections = (CheckedListBox)form.Controls.Find("ChkLbCollections", true)[0];
                    var Formats = (CheckedListBox)form.Controls.Find("ChkLbFormats", true)[0];

                    Assert.Equal(new[] { "Byte", "Kilobaud" }, new[] { Collections.Items[0].ToString(), Collections.Items[1].ToString() });
                    Assert.Equal(new[] { "PDF", "EPUB" }, new[] { Formats.Items[0].ToString(), Formats.Items[1].ToString() });
                    Assert.Equal("PDF", Assert.Single(Formats.CheckedItems.Cast<object>()).ToString());
                }
            }
            finally
            {
                Environment.CurrentDirectory = OldDir;
            }
        }
    }
}
