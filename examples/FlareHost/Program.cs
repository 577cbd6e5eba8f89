// Stands in for TorbeTra Flare, the host program: creates the kit's classes and calls them, one verb a job.
#region Using directives

using System;
using System.IO;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.EchoFlareIntegrationKit;

#endregion (Using directives)

namespace FlareHost
{
/// <summary>
/// Runs one kit operation chosen by the first command-line argument and prints its result to the
/// console. It returns 0 when the operation runs, and 1 for an unknown verb or a clip that the
/// compiler does not accept. Each case creates its own kit objects, so no state carries over
/// between verbs.
/// </summary>
static class Program
    {
    [STAThread]
    static int Main(string[] args)
        {
        // With no arguments the verb is an empty string, which falls through to the usage message.
        string verb = args.Length > 0 ? args[0] : "";
        // The second argument is resolved against the current directory into an absolute path;
        // when it is absent, null is passed on as is.
        Url argument = args.Length > 1 ? new Url(Path.GetFullPath(args[1])) : null;

        switch (verb)
            {
            case "compile":
                if (!EchoCompilerClient.HandlesLink(argument))
                    {
                    Console.WriteLine("Not an Echo clip: " + argument);
                    return 1;
                    }

                var compiler = new EchoCompilerClient();
                compiler.OutputFolder = new Url(Path.GetFullPath(args[2]));
                // Each run gets a fresh, randomly named subfolder under the system temp path.
                compiler.TempFolder   = new Url(Path.GetTempPath()).AddFolder(Path.GetRandomFileName());
                // The optional fourth argument is passed to Compile as its second parameter, or
                // null when it is omitted.
                Console.WriteLine("Compiled: " + compiler.Compile(argument, args.Length > 3 ? args[3] : null));
                break;

            case "check":
                Console.WriteLine("Installed and licensed: " + EchoClient.TestIfEchoInstalled(new Form()));
                break;

            case "open":
                Console.WriteLine("Opened: " + EchoClient.Open(new Form(), argument));
                break;

            case "launch":
                EchoClient.Launch(new Form());
                break;

            case "skins":
                foreach (IUrl skin in EchoClient.GetSkins())
                    Console.WriteLine(skin.ToFileSystemPath());
                break;

            case "record":
                // The results must be read inside the using block, because the dialog is disposed
                // when the block ends.
                using (var dialog = new QuickRecordDialog())
                    {
                    dialog.RootFolder = argument;
                    Console.WriteLine(dialog.Run(new Form()) + " " + dialog.GeneratedUrl);
                    }
                break;

            case "insert":
                using (var dialog = new LinkToEchoDialog())
                    {
                    dialog.RootFolder = argument;
                    // The dialog receives an empty bag. After Run, its Text and Tooltip entries
                    // are read, with an empty string when an entry is missing.
                    dialog.ApiBag     = new PropertyBag();
                    Console.WriteLine(dialog.Run(new Form()) + " " + dialog.GetSelectedUrl());
                    Console.WriteLine("Text: " + dialog.ApiBag.GetString("Text", "") + ", tooltip: " + dialog.ApiBag.GetString("Tooltip", ""));
                    }
                break;

            case "pick":
                using (var dialog = new QuickPickEchoDialog())
                    Console.WriteLine(dialog.Run(new Form()) + " " + dialog.GetSelectedUrl());
                break;

            default:
                Console.WriteLine("FlareHost compile <clip> <outputFolder> [type] | check | open <clip> | launch | skins | record <projectFolder> | insert <projectFolder> | pick");
                return 1;
            }

        return 0;
        }
    }
}
