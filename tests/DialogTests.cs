/*
 * Drives the Echo dialogs end to end through TestEcho.Drive. Each test gives Drive a call that
 * shows a dialog modally and returns its DialogResult, plus a callback that receives the open
 * dialog, reads or sets its controls and clicks a button. Controls are reached by their field
 * names through TestEcho.Find. After the dialog closes, the tests check the result and what the
 * dialog produced: the recorded file, the selected clip URL or the filled PropertyBag.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using TELTATRO.AppKit.WebBrowser;
using TELTATRO.CoreKit;
using Xunit;

namespace TELTATRO.EchoFlareIntegrationKit.Tests
{
public class DialogTests
    {
    [Fact]
    public void PurchaseDialogShowsTheNoLicencePage()
        {
        TestEcho.Install(false);
        string page = null;

        // Drive expects a call that returns a DialogResult, so the bool from TestIfEchoInstalled
        // is mapped to Yes or No. The dialog is created inside TestIfEchoInstalled with the Form
        // as its owner.
        TestEcho.Drive<PurchaseEchoDialog>(() => EchoClient.TestIfEchoInstalled(new Form()) ? DialogResult.Yes : DialogResult.No, d =>
            {
            // Here mBrowserPanel is the WebBrowserPanel stub, a TextBox whose Text is the page
            // with its head and tags stripped and its entities decoded, so a plain substring check
            // on Text works.
            page = TestEcho.Find<WebBrowserPanel>(d, "mBrowserPanel").Text;
            TestEcho.Find<Button>(d, "mOK").PerformClick();
            });

        Assert.Contains("TorbeTra Echo is not licensed", page);
        }

    [Fact]
    public void RecordAudioMakesAUniqueNameAndRecordsOnOK()
        {
        TestEcho.Install(true);
        string project = TestEcho.NewFolder();
        // With Audio.ecsnd present, Audio1 matches how Dialog.GenerateAndSetUniqueFile numbers a
        // taken name. Trailing digits are stripped to give the base Audio; Audio.ecsnd exists, so
        // i = 1 tries Audio1.ecsnd, which does not, and the loop stops.
        File.WriteAllText(Path.Combine(project, "Audio.ecsnd"), "");
        string name = null;

        using (var dialog = new QuickRecordDialog { RootFolder = new Url(project) })
            {
            DialogResult result = TestEcho.Drive<QuickRecordDialog>(() => dialog.Run(null), d =>
                {
                // The name is read before OK is clicked, so it shows what the dialog proposed, not
                // what it accepted.
                name = d.FileName;
                TestEcho.Find<Button>(d, "mOK").PerformClick();
                });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("Audio1", name);
            // The generated URL joins the root folder, the accepted name and the .ecsnd extension;
            // the file must exist once OK has been accepted.
            Assert.Equal(Path.Combine(project, "Audio1.ecsnd"), dialog.GeneratedUrl.ToFileSystemPath());
            Assert.True(dialog.GeneratedUrl.DoesFileExist());
            }
        }

    [Fact]
    public void RecordAudioRefusesANameWhoseFileExists()
        {
        // No TestEcho.Install runs here. The test depends only on the taken file, which is empty
        // so that any write to it would show in its length.
        string taken = Path.Combine(TestEcho.NewFolder(), "Taken.ecsnd");
        File.WriteAllText(taken, "");

        bool stayedOpen = false;

        using (var dialog = new QuickRecordDialog { RootFolder = new Url(Path.GetDirectoryName(taken)) })
            {
            DialogResult result = TestEcho.Drive<QuickRecordDialog>(() => dialog.Run(null), d =>
                {
                d.FileName = "Taken";
                TestEcho.Find<Button>(d, "mOK").PerformClick();
                // BeginInvoke queues this check behind the OK click's handling on the dialog's
                // thread, so Visible shows whether the rejected OK left the dialog open. Cancel is
                // then clicked to close it, so Drive can return.
                d.BeginInvoke((MethodInvoker) (() =>
                    {
                    stayedOpen = d.Visible;
                    TestEcho.Find<Button>(d, "mCancel").PerformClick();
                    }));
                });

            Assert.True(stayedOpen);
            Assert.Equal(DialogResult.Cancel, result);
            // A length of 0 shows the taken file was not recorded over.
            Assert.Equal(0, new FileInfo(taken).Length);
            }
        }

    [Fact]
    public async Task RecordingReadsAVerboseRecordersOutput()
        {
        TestEcho.InstallVerbose();
        // The controller gets a null argument and a clip path in a fresh folder. Record runs on a
        // background task so it can be raced against a 30-second delay, as in the verbose compile
        // test.
        var controller = new EchoRecordingController(null) { File = new Url(Path.Combine(TestEcho.NewFolder(), "Loud.ecsnd")) };
        var record = Task.Run(() => controller.Record());

        Assert.Same(record, await Task.WhenAny(record, Task.Delay(30000)));
        Assert.True(await record);
        }

    [Fact]
    public void EchoAudioLinkListsTheProjectsClipsAndFillsTheBag()
        {
        string project = TestEcho.NewFolder();
        // One clip lies at the top level and one in a Sounds subfolder, so a count of two rows
        // requires the listing to include subfolders.
        TestEcho.Clip(Path.Combine(project, "b.ecsnd"));
        TestEcho.Clip(Path.Combine(project, "Sounds", "a.ecsnd"));
        int rows = 0;

        using (var dialog = new LinkToEchoDialog { RootFolder = new Url(project), ApiBag = new PropertyBag() })
            {
            DialogResult result = TestEcho.Drive<LinkToEchoDialog>(() => dialog.Run(null), d =>
                {
                rows = TestEcho.Find<DataGridView>(d, "mTable").Rows.Count;
                TestEcho.Find<TextBox>(d, "mText").Text = "Listen";
                TestEcho.Find<TextBox>(d, "mTooltip").Text = "Play the clip";
                TestEcho.Find<Button>(d, "mOK").PerformClick();
                });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(2, rows);
            // No row is selected by the test, so b.ecsnd is the row the dialog selects by itself.
            Assert.Equal(Path.Combine(project, "b.ecsnd"), dialog.GetSelectedUrl().ToFileSystemPath());
            // Accepting the dialog copies the mText and mTooltip boxes into ApiBag under the keys
            // Text and Tooltip.
            Assert.Equal("Listen", dialog.ApiBag["Text"]);
            Assert.Equal("Play the clip", dialog.ApiBag["Tooltip"]);
            }
        }

    [Fact]
    public void QuickPickListsRecentClipsNewestFirst()
        {
        string folder = TestEcho.NewFolder();
        TestEcho.Clip(Path.Combine(folder, "old.ecsnd"));
        TestEcho.Clip(Path.Combine(folder, "new.ecsnd"));
        // gone.ecsnd is passed to Echo but never created, and it is recorded after the two clips.
        // If the dialog listed it, a newest-first list would put it in row 0, so expecting
        // new.ecsnd there means missing files are left out.
        TestEcho.Run("\"" + Path.Combine(folder, "gone.ecsnd") + "\"");
        string first = null, second = null;

        using (var dialog = new QuickPickEchoDialog())
            {
            DialogResult result = TestEcho.Drive<QuickPickEchoDialog>(() => dialog.Run(null), d =>
                {
                DataGridView table = TestEcho.Find<DataGridView>(d, "mTable");
                // Cells[0] holds only the file name, without its folder; GetSelectedUrl still
                // returns the full path.
                first  = (string) table.Rows[0].Cells[0].Value;
                second = (string) table.Rows[1].Cells[0].Value;
                TestEcho.Find<Button>(d, "mOK").PerformClick();
                });

            Assert.Equal(DialogResult.OK, result);
            // old.ecsnd is created before new.ecsnd, so new must come first in a newest-first
            // list.
            Assert.Equal("new.ecsnd", first);
            Assert.Equal("old.ecsnd", second);
            Assert.Equal(Path.Combine(folder, "new.ecsnd"), dialog.GetSelectedUrl().ToFileSystemPath());
            }
        }
    }
}
