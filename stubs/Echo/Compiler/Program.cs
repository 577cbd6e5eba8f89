// Stands in for TorbeTra Echo's compiler (Console.EchoCompiler.exe): writes the clip and a page that plays it.
#region Using directives

using System;
using System.IO;
using System.Text;

#endregion (Using directives)

namespace Echo
{
static class Program
    {
    static int Main(string[] args)
        {
        string file = null, outputFolder = null, motw = null;

        for (int i = 0; i + 1 < args.Length; i += 2)
            {
            if (args[i] == "-file")
                file = args[i + 1];
            else if (args[i] == "-output-folder")
                outputFolder = args[i + 1];
            else if (args[i] == "-motw")
                motw = args[i + 1];
            }

        byte[] clip;

        try
            {
            clip = File.ReadAllBytes(file);
            if (clip.Length < 4 || Encoding.ASCII.GetString(clip, 0, 4) != "RIFF")
                throw new InvalidDataException("\"" + file + "\" is not an Echo clip.");
            }
        catch (Exception e)
            {
            Console.WriteLine("Error: " + e.Message);
            return 1;
            }

        string name = Path.GetFileNameWithoutExtension(file);
        string page = (motw == "True" ? "<!-- saved from url=(0014)about:internet -->\n" : "")
                    + "<html><body><audio controls src=\"" + name + ".wav\"></audio></body></html>\n";

        Directory.CreateDirectory(outputFolder);
        File.WriteAllBytes(Path.Combine(outputFolder, name + ".wav"), clip);
        File.WriteAllText(Path.Combine(outputFolder, name + ".htm"), page);

        Console.WriteLine("folder:" + outputFolder);
        Console.WriteLine(name + ".wav");
        Console.WriteLine(name + ".htm");
        return 0;
        }
    }
}
