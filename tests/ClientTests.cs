/*
 * Tests the Echo client classes against the Echo stubs: recognising clip links, refusing when Echo
 * is not installed, compiling a clip into an output folder, warning on unreadable clips and on a
 * missing licence, opening a clip into Echo's recent files, and listing skins. The class
 * implements ILogController and passes itself as the compiler's Logger, so every warning the
 * compiler logs ends up in mWarnings, where the tests count it. Every test except the link test
 * first sets up the environment through TestEcho (Install, InstallVerbose or Uninstall) and works
 * in fresh folders from TestEcho.NewFolder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TELTATRO.CoreKit;
using Xunit;

namespace TELTATRO.EchoFlareIntegrationKit.Tests
{
public class ClientTests
    :   ILogController
    {
    /// <summary>
    /// xUnit creates a new instance of the test class for each test, so this list starts empty in
    /// every test and Single() finds only that test's warnings.
    /// </summary>
    List<LogEntry> mWarnings = new List<LogEntry>();

    /// <summary>
    /// The interface is implemented explicitly, so warnings are collected only when the test class
    /// is used through ILogController, as it is when assigned to Logger.
    /// </summary>
    void ILogController.LogWarning(LogEntry entry)
        {
        mWarnings.Add(entry);
        }

    [Fact]
    public void OnlyEcsndLinksAreEchoClips()
        {
        // The second call uses mixed case, so a link counts only by its .ecsnd extension, ignoring
        // case; the .wav case shows that the compiler's output type is not accepted as a clip.
        Assert.True(EchoCompilerClient.HandlesLink(new Url("/p/clip.ecsnd")));
        Assert.True(EchoCompilerClient.HandlesLink(new Url("/p/CLIP.EcSnd")));
        Assert.False(EchoCompilerClient.HandlesLink(new Url("/p/clip.wav")));
        }

    [Fact]
    public void NotInstalledIsRefusedWithoutAWindow()
        {
        // Uninstall runs before the checks because the other tests install Echo and may leave it
        // installed.
        TestEcho.Uninstall();

        // No TestEcho.Drive wraps this call, so it must return false without showing a modal
        // dialog, or the test would block. With a Form as owner, as in
        // PurchaseDialogShowsTheNoLicencePage, the purchase dialog appears instead.
        Assert.False(EchoClient.TestIfEchoInstalled(null));
        Assert.Empty(EchoClient.GetSkins());
        }

    /// <summary>
    /// Shared setup for the compile tests. It routes warnings into mWarnings, gives each compile
    /// its own temporary folder, and returns the compiler's own success flag for the "html" target.
    /// </summary>
    bool Compile(string clip, string output)
        {
        var compiler = new EchoCompilerClient();

        compiler.Logger       = this;
        compiler.OutputFolder = new Url(output);
        compiler.TempFolder   = new Url(TestEcho.NewFolder());
        return compiler.Compile(new Url(clip), "html");
        }

    [Fact]
    public void CompileWritesTheClipIntoTheOutput()
        {
        TestEcho.Install(true);
        // The Output subfolder does not exist yet; the compiler stub creates it with
        // Directory.CreateDirectory before writing.
        string project = TestEcho.NewFolder(), output = Path.Combine(project, "Output");
        TestEcho.Clip(Path.Combine(project, "Hello.ecsnd"));

        Assert.True(Compile(Path.Combine(project, "Hello.ecsnd"), output));
        Assert.Empty(mWarnings);
        // The expected names follow the compiler stub, which writes <clip name>.wav and a <clip
        // name>.htm page whose audio tag refers to that .wav.
        Assert.True(File.Exists(Path.Combine(output, "Hello.wav")));
        Assert.Contains("Hello.wav", File.ReadAllText(Path.Combine(output, "Hello.htm")));
        }

    [Fact]
    public void CompileWarnsOfAClipTheCompilerCannotRead()
        {
        TestEcho.Install(true);
        string clip = Path.Combine(TestEcho.NewFolder(), "Broken.ecsnd");
        // Plain text does not start with "RIFF", so the compiler stub prints an error quoting the
        // file's path and exits with 1.
        File.WriteAllText(clip, "not a clip");

        Assert.False(Compile(clip, TestEcho.NewFolder()));
        // Exactly one warning is expected. Its message carries the clip's name, which the stub's
        // quoted path supplies.
        Assert.Equal(10082, mWarnings.Single().ErrorID);
        Assert.Contains("Broken.ecsnd", mWarnings.Single().Message);
        }

    [Fact]
    public async Task CompileReadsAVerboseCompilersErrorStream()
        {
        TestEcho.InstallVerbose();
        string clip = Path.Combine(TestEcho.NewFolder(), "Hello.ecsnd");
        // The clip here is an empty file, yet the compile is still expected to succeed under the
        // verbose install.
        File.WriteAllText(clip, "");
        var compile = Task.Run(() => Compile(clip, TestEcho.NewFolder()));

        // Racing the compile against a 30-second delay turns a compile that never returns into a
        // failed assertion instead of a hung test run.
        Assert.Same(compile, await Task.WhenAny(compile, Task.Delay(30000)));
        Assert.True(await compile);
        }

    [Fact]
    public void CompileWarnsWithoutALicence()
        {
        // Install(false) is the same setup the purchase-dialog test uses to reach its no-licence
        // page; here the compile must fail with a single warning 10033.
        TestEcho.Install(false);
        string clip = Path.Combine(TestEcho.NewFolder(), "Hello.ecsnd");
        TestEcho.Clip(clip);

        Assert.False(Compile(clip, TestEcho.NewFolder()));
        Assert.Equal(10033, mWarnings.Single().ErrorID);
        }

    [Fact]
    public void OpenPutsTheClipIntoEchosRecentFiles()
        {
        TestEcho.Install(true);
        string clip = Path.Combine(TestEcho.NewFolder(), "Opened.ecsnd");
        // The clip is empty because opening only records its path.
        File.WriteAllText(clip, "");

        Assert.True(EchoClient.Open(null, new Url(clip)));
        // Open can return before the recent files are updated, so the list is polled up to 100
        // times, 100 ms apart (about 10 seconds), until the clip is its last entry.
        for (int i = 0; i < 100 && TestEcho.RecentFiles().LastOrDefault() != clip; ++i)
            Thread.Sleep(100);
        Assert.Equal(clip, TestEcho.RecentFiles().Last());
        }

    [Fact]
    public void SkinsListsThePlaceholder()
        {
        TestEcho.Install(false);

        // Even without a licence exactly one skin, Default.skin, is expected. Cast<Url> requires
        // the entries to be Url instances and throws otherwise.
        Assert.Equal("Default.skin", EchoClient.GetSkins().Cast<Url>().Single().Name);
        }
    }
}
