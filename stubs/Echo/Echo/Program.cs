// Stands in for TorbeTra Echo (Echo.exe): its installer's registration, its recorder and its editor's recent files.
#region Using directives

using System.IO;
using System.Linq;
using System.Reflection;

using Microsoft.Win32;

#endregion (Using directives)

namespace Echo
{
static class Program
    {
    const string EchoKey = "Software\\TorbeTra Software\\Echo";

    static void Main(string[] args)
        {
        if (args.Length > 0 && args[0] == "-register")
            {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EchoKey))
                key.SetValue("ApplicationPath", Assembly.GetExecutingAssembly().Location);
            }
        else if (args.Length > 1 && args[0] == "-record")
            {
            string file = Path.GetFullPath(args[1]);

            Directory.CreateDirectory(Path.GetDirectoryName(file));
            WriteSilentClip(file);
            AddRecentFile(file);
            }
        else if (args.Length > 0)
            {
            AddRecentFile(Path.GetFullPath(args[0]));
            }
        }

    static void WriteSilentClip(string file)
        {
        const int rate = 8000;

        using (var w = new BinaryWriter(File.Create(file)))
            {
            w.Write("RIFF".ToCharArray());
            w.Write(36 + rate);
            w.Write("WAVEfmt ".ToCharArray());
            w.Write(16);
            w.Write((short) 1);
            w.Write((short) 1);
            w.Write(rate);
            w.Write(rate);
            w.Write((short) 1);
            w.Write((short) 8);
            w.Write("data".ToCharArray());
            w.Write(rate);
            w.Write(Enumerable.Repeat((byte) 128, rate).ToArray());
            }
        }

    static void AddRecentFile(string file)
        {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EchoKey + "\\EchoEditor\\RecentFiles"))
            {
            var files = key.GetValueNames().OrderBy(n => int.Parse(n)).Select(n => (string) key.GetValue(n)).ToList();

            files.Remove(file);
            files.Add(file);

            for (int i = 0; i < files.Count; ++i)
                key.SetValue((i + 1).ToString(), files[i]);
            }
        }
    }
}
