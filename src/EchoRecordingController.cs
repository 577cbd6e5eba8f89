/*
 * Runs the external application in record mode on File, optionally with a Skin, waits for it to
 * exit, and reports success by whether File exists afterwards. Errors about a missing install or
 * executable go through the UserAssistent passed to the constructor, which formats and reports
 * them. File must be set before Record is called.
 */
#region Using directives

using System.Diagnostics;
using System.Text;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;

#endregion (Using directives)

namespace TELTATRO.EchoFlareIntegrationKit
{
public class EchoRecordingController
    :	Controller
    {
    #region Constructor

	public EchoRecordingController(UserAssistent ua)
		{
		mUA = ua;
		}

	#endregion Constructor

    public bool Record()
        {
        StringBuilder arguments = new StringBuilder();

        arguments.Append(
            string.Format(" -record \"{0}\" ",
                mFile.ToString()));

        if (this.mSkin != null)
            {
            arguments.Append(
                string.Format(" -skin \"{0}\" ",
                    this.mSkin.ToString()));
            }

        var echoPath = EchoClient.GetPath();

        // Unlike the compiler path, an empty path is also treated as missing here.
        if (echoPath == null || echoPath.IsEmpty)
            {
            this.ShowError(Strings.Get(30, "Failed to locate TorbeTra Echo"));
            return false;
            }

        var echoExe = new Url(echoPath.ToFolder(), "Echo.exe");

        if (!echoExe.DoesFileExist())
            {
            ShowError(Strings.Get(31, "Can't find the Echo program \"{0}\""), echoExe);
            return false;
            }

        SetProgress2(-1, -1);

        var si = new ProcessStartInfo();

		si.UseShellExecute = false;
		si.RedirectStandardOutput = true;
        si.RedirectStandardError = true;
        si.WindowStyle = ProcessWindowStyle.Hidden;
        si.CreateNoWindow = true;
        si.FileName = echoExe.ToFileSystemPath();

		si.Arguments = arguments.ToString();

		using (Process p = new Process())
			{
			p.StartInfo = si;
			p.Start();
			// Starts asynchronous reads of both redirected streams so the child does not block on
			// a full pipe.
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();

			// Waits by repeatedly polling HasExited until the recorder closes.
			do
				{
				}
			while (!p.HasExited);

			p.Close();
			}

        // The recorder's exit code is not consulted; success means the target file was created.
        return mFile.DoesFileExist();
        }

    protected void ShowError(string format, params object[] args)
        {
        mUA.Format(format, args);
        mUA.ReportException();
        }

    #region Properties

    public IUrl File
        {
        set { mFile = value; }
        get { return mFile;  }
        }

    public IUrl Skin
        {
        set { mSkin = value; }
        get { return mSkin;  }
        }

    #endregion Properties

    #region Fields

    IUrl mFile;
    IUrl mSkin;

    private UserAssistent mUA;

    #endregion
    }
}
