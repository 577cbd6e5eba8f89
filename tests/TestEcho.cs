/*
 * Test helpers that prepare Echo's per-user registry state and drive its WinForms dialogs. Install
 * registers Echo and sets or clears the trial flag. InstallVerbose also points ApplicationPath at
 * generated shell scripts, and Uninstall removes that path. Drive runs a modal call while two
 * timers find the expected dialog, close any others and enforce a timeout. Parallel test runs are
 * off because every test shares one registry key.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELTATRO.EchoFlareIntegrationKit.Tests
{
static class TestEcho
    {
    const string EchoKey = "Software\\TorbeTra Software\\Echo";

    public static void Install(bool inTrial)
        {
        Run("-register");

        // Passing false to DeleteValue means nothing happens when InTrial is already absent, so a
        // non-trial install also works on a fresh key.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EchoKey + "\\License"))
            {
            if (inTrial)
                key.SetValue("InTrial", 1);
            else
                key.DeleteValue("InTrial", false);
            }
        }

    public static void InstallVerbose()
        {
        Install(true);
        string folder = NewFolder();

        foreach (string exe in new[] { "Echo.exe", "Console.EchoCompiler.exe" })
            {
            // Each script prints 30000 lines to standard error and, when called as -record FILE,
            // creates an empty FILE.
            File.WriteAllText(Path.Combine(folder, exe), "#!/bin/sh\nseq 30000 >&2\n[ \"$1\" = -record ] && : > \"$2\"\n");
            Process.Start("chmod", "+x \"" + Path.Combine(folder, exe) + "\"").WaitForExit();
            }

        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EchoKey))
            key.SetValue("ApplicationPath", Path.Combine(folder, "Echo.exe"));
        }

    public static void Uninstall()
        {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EchoKey))
            key.DeleteValue("ApplicationPath", false);
        }

    public static void Run(string arguments)
        {
        string echo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "Echo", "Echo.exe");

        using (Process p = Process.Start(new ProcessStartInfo(echo, arguments) { UseShellExecute = false }))
            p.WaitForExit();
        }

    public static string[] RecentFiles()
        {
        // Value names sort as integers, so "10" comes after "2"; any non-numeric name makes
        // int.Parse throw.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EchoKey + "\\EchoEditor\\RecentFiles"))
            return key.GetValueNames().OrderBy(n => int.Parse(n)).Select(n => (string) key.GetValue(n)).ToArray();
        }

    public static string NewFolder()
        {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        Directory.CreateDirectory(folder);
        return folder;
        }

    public static void Clip(string file)
        {
        Run("-record \"" + file + "\"");
        }

    public static DialogResult Drive<T>(Func<DialogResult> run, Action<T> drive)
        where T : Form
        {
        Exception error = null;
        int ticks = 0;

        using (var driver = new Timer { Interval = 100 })
        using (var answerer = new Timer { Interval = 100 })
            {
            driver.Tick += (s, e) =>
                {
                // Every 100 ms, look for a visible T; once found, the timer stops so drive runs
                // only once.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(d => d.Visible);

                if (dialog == null)
                    return;

                driver.Stop();
                try
                    {
                    drive(dialog);
                    }
                catch (Exception x)
                    {
                    // The exception is kept for Drive to rethrow, and closing the dialog lets run
                    // return.
                    error = x;
                    dialog.Close();
                    }
                };
            answerer.Tick += (s, e) =>
                {
                // At 100 ms per tick, 150 ticks is about 15 seconds. After that, a timeout is
                // recorded and T is closed too.
                if (++ticks > 150)
                    error = new TimeoutException(typeof(T).Name + " did not close");

                // Close forms in reverse OpenForms order, from a copied array, because closing a
                // form changes OpenForms.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && (ticks > 150 || !(f is T))).Reverse().ToArray())
                    f.Close();
                };
            driver.Start();
            answerer.Start();

            // The timers tick only while this thread pumps messages, so run must show a modal
            // dialog or otherwise run the message loop.
            DialogResult result = run();

            if (error != null)
                throw error;

            return result;
            }
        }

    public static T Find<T>(Form form, string name)
        where T : Control
        {
        // Single throws unless exactly one control with this name exists anywhere under the form.
        return (T) form.Controls.Find(name, true).Single();
        }
    }
}
