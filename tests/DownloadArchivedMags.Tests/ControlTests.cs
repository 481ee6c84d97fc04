/*
 * Drives the form's Go button, its message-type menu and its copy button, each test inside
 * TestBed.WithForm with the shipped config, and checks the messages and state that each click
 * leaves. The form, its controls and the working folder Dir exist only for the length of that
 * callback on the shared UI thread.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DownloadArchivedMags.Tests
{
    public class ControlTests
    {
        [Fact]
        public void Go_WithNothingChecked_SaysSoAndDownloadsNothing()
        {
            TestBed.WithForm(TestBed.ShippedConfig, (form, Dir) =>
            {
                var Collections = TestBed.Find<CheckedListBox>(form, "ChkLbCollections");
                var Formats = TestBed.Find<CheckedListBox>(form, "ChkLbFormats");
                var Go = TestBed.Find<Button>(form, "BtnGo");
                form.Show();

                // No collection is checked yet, so unchecking format 0 and clicking Go must give
                // the missing-collections refusal as the only message.
                Formats.SetItemChecked(0, false);
                Go.PerformClick();
                Assert.EndsWith(": No magazine collections checked. Try again", Assert.Single(TestBed.Messages(form)));

                // Once a collection is checked, the missing formats are what Go refuses.
                // Assert.Single also shows that the first refusal is gone, so each click starts a
                // fresh message list.
                Collections.SetItemChecked(0, true);
                Go.PerformClick();
                Assert.EndsWith(": No file formats checked. Try again", Assert.Single(TestBed.Messages(form)));
                // Neither refused click may create the Mags target folder under the working
                // folder.
                Assert.False(Directory.Exists(Path.Combine(Dir, "Mags")));
            });
        }

        [Fact]
        public void MessageTypes_EachItemSwitchesItsOwnLevelOnAndOff()
        {
            TestBed.WithForm(TestBed.ShippedConfig, (form, Dir) =>
            {
                // The menu items are looked up by their control names in the form's MainMenuStrip.
                var Menu = (ToolStripMenuItem)form.MainMenuStrip.Items["messageTypesToolStripMenuItem"];
                var Items = new[]
                {
                    ("infoToolStripMenuItem", g.MsgLevel.Info),
                    ("detailedInfoToolStripMenuItem", g.MsgLevel.DetailedInfo),
                    ("debugToolStripMenuItem", g.MsgLevel.Debug),
                };
                // Each pass clicks one item twice. The first click must add only that item's level
                // to Always, and the second must take it off again, so the levels never pile up
                // from one pass to the next.
                foreach (var (Name, Level) in Items)
                {
                    Menu.DropDownItems[Name].PerformClick();
                    Assert.Equal(g.MsgLevel.Always | Level, g.MessageLevel);
                    Menu.DropDownItems[Name].PerformClick();
                    Assert.Equal(g.MsgLevel.Always, g.MessageLevel);
                }
            });
        }

        [Fact]
        public void CopyMessages_PutsTheMessageListOnTheClipboard()
        {
            TestBed.WithForm(TestBed.ShippedConfig, (form, Dir) =>
            {
                form.Show();
                // The same refusal as above, with no collection checked, gives a known list of
                // exactly one message to copy.
                TestBed.Find<CheckedListBox>(form, "ChkLbFormats").SetItemChecked(0, false);
                TestBed.Find<Button>(form, "BtnGo").PerformClick();

                TestBed.Find<Button>(form, "BtnCopyMessages").PerformClick();

                // The clipboard must hold each message followed by a newline, which here is the
                // single message plus Environment.NewLine.
                Assert.Equal(Assert.Single(TestBed.Messages(form)) + System.Environment.NewLine, Clipboard.GetText());
            });
        }
    }
}
