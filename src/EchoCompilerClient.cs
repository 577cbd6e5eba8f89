/*
 * Runs an external console compiler on one .ecsnd sound file as a hidden child process and reports
 * problems as log warnings. Compile first requires a licensed install and, for the "flash" type, a
 * Java runtime. It then builds a quoted argument line from the file and the OutputFolder,
 * TempFolder and InsertMOTW properties, which must be set beforehand. Standard output is read line
 * by line: "folder:" lines are collected, a line with the localized error prefix kills the process
 * and logs a warning, and other lines are logged. Standard error is gathered asynchronously and
 * logged after output ends. Warnings go to Logger when it is set and to ExecContext otherwise, and
 * hard failures throw through ThrowError.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
#endregion (Using directives)

namespace TELTATRO.EchoFlareIntegrationKit
{
public class EchoCompilerClient
    :	Controller
    {
    #region Static members

    /// <summary>
    /// Both overloads decide by the extension alone, compared without case against "ecsnd".
    /// </summary>
    public static bool HandlesLink(IUrl link)
        {
        return HandlesLink(link.Extension);
        }

    public static bool HandlesLink(string extension)
        {
        return (extension.EqualsIgnoreCase("ecsnd"));
        }

    #endregion

    /// <summary>
    /// Returns false after logging a warning for a missing install, a missing runtime or a
    /// compiler-reported error. It throws for a missing path or compiler executable.
    /// </summary>
    public bool Compile(IUrl file, string type)
        {
        if (string.IsNullOrEmpty(type))
            type = "flash";

		string subsystem = Strings.Get(35, "Echo Compiler");

		// A null control suppresses the purchase dialog, so the failure is reported only as
		// warning 10033.
		if (!EchoClient.TestIfEchoInstalled(null))
			{
            LogEntry warning = new LogEntry();

            warning.ErrorID    = 10033;
            warning.Message    = Strings.Get(34, "Echo is either not installed or the trial period has expired. Echo projects will not be generated without a registered copy of Echo on the system.");
            warning.Subsystem  = subsystem;

            LogWarning(warning);

            return false;
            }

        // The runtime check applies only to the "flash" type, and the version must be at least
        // 1.5.
        if (type == "flash" && !GlobalVariables.IsJavaRuntimeAvailable(new Version("1.5")))
            {
            LogEntry warning = new LogEntry();

            warning.ErrorID    = 10081;
            warning.Message    = Strings.Get(21, "Compiling Echo sound object: The latest 32-bit Java Runtime Environment is required to generate Flash. You can get the latest JRE from www.java.com or from TorbeTra's redistributables page.");
            warning.Subsystem  = subsystem;
            warning.Target     = "Flash";
            warning.File       = file.ToFileSystemPath();

            LogWarning(warning);

            return false;
            }

        // Each option is wrapped in quotes with a space on either side; for example, the file c:\a
        // b\x.ecsnd becomes ` -file "c:\a b\x.ecsnd" `.
        StringBuilder arguments = new StringBuilder();

        arguments.Append(
            string.Format(" -file \"{0}\" ",
                file.ToString()));

        if (!string.IsNullOrEmpty(type))
            {
            arguments.Append(
                string.Format(" -output-type \"{0}\" ",
                    type));
            }

        arguments.Append(
            string.Format(" -output-folder \"{0}\" ",
                (this.mOutputFolder.ToString())));

        arguments.Append(
            string.Format(" -temp-folder \"{0}\" ",
                (this.mTempFolder.ToString())));

        // The bool is written as "True" or "False".
        arguments.Append(
            string.Format(" -motw \"{0}\" ",
                (this.mInsertMOTW.ToString())));

        var echoPath = EchoClient.GetPath();

        // ThrowError always throws, so execution never continues past this point with a null path.
        if (echoPath == null)
            {
            this.ThrowError(Strings.Get(30, "Failed to locate TorbeTra Echo"), 10105);
            }

        // The compiler executable is expected in the same folder as the application executable.
        var compilerEXE = new Url(echoPath.ToFolder(), "Console.EchoCompiler.exe");
        if (!compilerEXE.DoesFileExist())
            {
            this.ThrowError(Strings.Get(33, "Can't find the Echo compiler \"{0}\""),
                    10104, compilerEXE);
            }

        // Paired with SetProgress2(0, 0), which runs only after a successful run.
        SetProgress2(-1, -1);

        var si = new ProcessStartInfo();

        // Runs in the source file's own folder.
        si.WorkingDirectory = file.ToFolder().ToFileSystemPath();
		// Shell execution must be off for output and error redirection to work.
		si.UseShellExecute = false;
		si.RedirectStandardOutput = true;
        si.RedirectStandardError = true;
        si.WindowStyle = ProcessWindowStyle.Hidden;
        si.CreateNoWindow = true;
        si.FileName = compilerEXE.ToFileSystemPath();

		si.Arguments = arguments.ToString();

		UrlList folders = new UrlList();

		using (Process p = new Process())
			{
			p.StartInfo = si;
			p.Start();

            StreamReader output = p.StandardOutput;
            // Error output is read to the end asynchronously while output is read synchronously
            // here, so neither pipe can fill up and stall the child.
            var errorText = p.StandardError.ReadToEndAsync();

            while (true)
                {
				string s = output.ReadLine();

                if (s == null)
                    break;

                // Abort is checked once per output line; the child is killed before
                // ThrowOnAborted, and the break runs only if that call returns.
                if (ExecContext.CheckAborted())
                    {
                    if (!p.HasExited)
                        p.Kill();

                    ExecContext.ThrowOnAborted();
                    break;
                    }


				if (!String.IsNullOrEmpty(s))
					{
					// "folder:" is seven characters long, so "folder:C:\out" yields C:\out;
					// AddUnique drops repeats.
					if (s.StartsWith("folder:"))
						{
						Url folder = new Url(s.Substring(7));
						folders.AddUnique(folder);
						}


					// The prefix is a localized string, so it matches compiler messages only when
					// they use the same wording.
					string errorString = Strings.Get(18, "Error:");

					if (s.StartsWith(errorString))
						{
						if (!p.HasExited)
							p.Kill();

						// Removes the prefix and then any leading colons; for example, "Error::
						// bad file" becomes ": bad file" and then "bad file". The length test
						// keeps a lone ":".
						s = s.Substring(errorString.Length).Trim();

						while (s.Length > 1 && s.StartsWith(":"))
							{
							s	= s.Substring(1).Trim();
							}

						LogEntry warning = new LogEntry();

						warning.ErrorID    = 10082;
						warning.Message    = Strings.Get(12, "Compiling Echo sound object") + ": " + s;
						warning.Subsystem  = subsystem;
						warning.File       = file.ToFileSystemPath();

						LogWarning(warning);

                        // Returning inside the using still disposes the process.
                        return false;
						}

					ExecContext.LogStandard("Echo: " + s);
					}
                }

            // Result blocks until the asynchronous read of error output finishes, which follows
            // the end of output.
            TextReader error = new StringReader(errorText.Result);

            while (true)
                {
				string s = error.ReadLine();

                if (s == null)
                    break;

                if (ExecContext.CheckAborted())
                    {
                    if (!p.HasExited)
                        p.Kill();

                    ExecContext.ThrowOnAborted();
                    break;
                    }


                if (!String.IsNullOrEmpty(s))
					{
                    ExecContext.LogStandard(Strings.Get(5, "TorbeTra Echo error: ") + s);
                    }
                }

			p.Close();
			}

		SetProgress2(0, 0);

		return true;
        }

    /// <summary>
    /// A format with no args is used unchanged, so braces in a plain message are never parsed. The
    /// resulting LogEntry carries the compiler subsystem label and the given error ID.
    /// </summary>
    protected void ThrowError(string format, int errorID, params object[] args)
        {
		string message = format;

        if (args != null && args.Length > 0)
			message = String.Format(format, args);

		LogEntry itemError = new LogEntry(Strings.Get(35, "Echo Compiler"), message, errorID);

		throw new LogEntryException(itemError);
        }

    #region Private Methods

    /// <summary>
    /// Sends warnings to the assigned Logger when one is set and to ExecContext otherwise.
    /// </summary>
    private void LogWarning(LogEntry e)
        {
        if (mLogger != null)
            {
            mLogger.LogWarning(e);
            }
        else
            {
            ExecContext.LogWarning(e);
            }
        }

    #endregion Private Methods

    #region Properties

    public IUrl ContentFolder
        {
        set { mContentFolder = value; }
        get { return mContentFolder;  }
        }

    public string FlareType
        {
        set { mFlareType = value; }
        get { return mFlareType; }
        }

    public UrlList GeneratedTopicFiles
        {
        set { mGeneratedTopicFiles = value; }
        get { return mGeneratedTopicFiles; }
        }

    public IUrl OutputFolder
        {
        set { mOutputFolder = value; }
        get { return mOutputFolder; }
        }

    public IUrl TempFolder
        {
        set { mTempFolder = value; }
        get { return mTempFolder; }
        }

    public bool InsertMOTW
        {
        set { mInsertMOTW = value; }
        get { return mInsertMOTW; }
        }

    public ILogController Logger
        {
        set { mLogger = value; }
        get { return mLogger; }
        }

    #endregion Properties

    #region Fields

    IUrl mContentFolder;
    string mFlareType;
    UrlList mGeneratedTopicFiles = new UrlList();
    IUrl mOutputFolder;
    IUrl mTempFolder;
    bool mInsertMOTW;

    private ILogController mLogger;

    #endregion Fields
    }
}
