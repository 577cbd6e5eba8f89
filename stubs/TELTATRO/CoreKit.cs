// Stands in for the strings, property bag, logging and runtime classes of the maker's TELTATRO.CoreKit library.
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

#endregion (Using directives)

namespace TELTATRO.CoreKit
{
public class StringList
    :   List<string>
    {
    }

public abstract class StringManager
    {
    public static string Get(Type module, int id, string s)
        {
        return s;
        }

    public static string Get(StringList languages, Type module, int id, string s)
        {
        return s;
        }

    public static string GetSL(Type module, int id, string s)
        {
        return s;
        }
    }

public static class StringExtensions
    {
    public static bool EqualsIgnoreCase(this string s, string other)
        {
        return string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
        }
    }

public class PropertyBag
    :   Dictionary<string, object>
    {
    public string GetString(string key, string defaultValue)
        {
        object value;

        return TryGetValue(key, out value) && value != null ? value.ToString() : defaultValue;
        }
    }

public class LogEntry
    {
    public LogEntry()
        {
        }

    public LogEntry(string subsystem, string message, int errorID)
        {
        Subsystem = subsystem;
        Message   = message;
        ErrorID   = errorID;
        }

    public int ErrorID { get; set; }
    public string Message { get; set; }
    public string Subsystem { get; set; }
    public string Target { get; set; }
    public string File { get; set; }
    }

public class LogEntryException
    :   Exception
    {
    public LogEntryException(LogEntry entry)
        : base(entry.Message)
        {
        LogEntry = entry;
        }

    public LogEntry LogEntry { get; private set; }
    }

public interface ILogController
    {
    void LogWarning(LogEntry entry);
    }

public class ExecContext
    {
    public virtual bool CheckAborted()
        {
        return false;
        }

    public void ThrowOnAborted()
        {
        if (CheckAborted())
            throw new OperationCanceledException();
        }

    public virtual void SetProgress2(int position, int maximum)
        {
        }

    public void LogStandard(string message)
        {
        Console.Out.WriteLine(message);
        }

    public void LogWarning(LogEntry entry)
        {
        Console.Error.WriteLine("Warning {0}: {1}: {2}", entry.ErrorID, entry.Subsystem, entry.Message);
        }
    }

public static class GlobalVariables
    {
    public static bool IsJavaRuntimeAvailable(Version minimum)
        {
        var si = new ProcessStartInfo("java", "-version");

        si.UseShellExecute        = false;
        si.RedirectStandardError  = true;
        si.RedirectStandardOutput = true;

        try
            {
            using (Process p = Process.Start(si))
                {
                Match m = Regex.Match(p.StandardError.ReadToEnd() + p.StandardOutput.ReadToEnd(), "version \"(\\d+(\\.\\d+)*)");
                p.WaitForExit();

                return m.Success && new Version(m.Groups[1].Value + (m.Groups[2].Success ? "" : ".0")) >= minimum;
                }
            }
        catch (System.ComponentModel.Win32Exception)
            {
            return false;
            }
        }
    }
}
