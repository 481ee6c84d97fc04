/*
 * Builds the form from a given DownloadMags.xml, or with none at all, and checks what the two
 * checked lists show at startup. The form reads its config from the working folder that WithForm
 * sets up, so each test controls that config through the string it passes in.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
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
            TestBed.WithForm(TestBed.Config(("Byte", "byte-magazine"), ("Kilobaud", "kilobaud")), (form, Dir) =>
            {
                var Collections = TestBed.Find<CheckedListBox>(form, "ChkLbCollections");
                var Formats = TestBed.Find<CheckedListBox>(form, "ChkLbFormats");

                // Collections are listed by MagName and formats by FormatName, both in config
                // order.
                Assert.Equal(new[] { "Byte", "Kilobaud" }, Collections.Items.Cast<object>().Select(o => o.ToString()));
                Assert.Equal(new[] { "PDF", "EPUB" }, Formats.Items.Cast<object>().Select(o => o.ToString()));
                Assert.Equal("PDF", Assert.Single(Formats.CheckedItems.Cast<object>()).ToString());
            });
        }

        [Fact]
        public void FirstLaunch_WritesAConfigToEdit_AndAConfigWithoutItsElementsOpensAsEmpty()
        {
            // A null config writes no file, so this is a first launch. The form must write a
            // DownloadMags.xml with TargetDirectory, Mags and Formats in that order, and list
            // nothing.
            TestBed.WithForm(null, (form, Dir) =>
            {
                XElement Config = XElement.Load(Path.Combine(Dir, "DownloadMags.xml"));

                Assert.Equal(new[] { "TargetDirectory", "Mags", "Formats" }, Config.Elements().Select(e => e.Name.LocalName));
                Assert.Empty(TestBed.Find<CheckedListBox>(form, "ChkLbCollections").Items);
                Assert.Empty(TestBed.Find<CheckedListBox>(form, "ChkLbFormats").Items);
            });
            // A root element with none of those children must also open with both lists empty.
            TestBed.WithForm("<ConfigData />", (form, Dir) =>
            {
                Assert.Empty(TestBed.Find<CheckedListBox>(form, "ChkLbCollections").Items);
                Assert.Empty(TestBed.Find<CheckedListBox>(form, "ChkLbFormats").Items);
            });
        }
    }
}
