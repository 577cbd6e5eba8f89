// Stands in for the controller, user assistant and control classes of the maker's TELTATRO.AppKit library.
// WebBrowserPanel stands in for its HTML view: it shows the page's text, since Mono's WebBrowser has no engine here.
#region Using directives

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using TELTATRO.CoreKit;

#endregion (Using directives)

namespace TELTATRO.AppKit
{
public class Controller
    {
    public void SetProgress2(int position, int maximum)
        {
        ExecContext.SetProgress2(position, maximum);
        }

    public ExecContext ExecContext
        {
        set { mExecContext = value; }
        get { return mExecContext; }
        }

    ExecContext mExecContext = new ExecContext();
    }

public class UserAssistent
    {
    public UserAssistent(Control owner)
        {
        mOwner = owner;
        }

    public void Format(string format, params object[] args)
        {
        mMessage = args.Length > 0 ? string.Format(format, args) : format;
        }

    public void ReportException()
        {
        MessageBox.Show(mOwner, mMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

    public bool TryOpenRemoteFile(string channel, IUrl program, IUrl url)
        {
        try
            {
            var si = new ProcessStartInfo(program.ToFileSystemPath(), url.IsEmpty ? "" : "\"" + url.ToFileSystemPath() + "\"");

            si.UseShellExecute = false;
            Process.Start(si).Dispose();
            return true;
            }
        catch (Exception e)
            {
            Format("{0}: {1}", program, e.Message);
            ReportException();
            return false;
            }
        }

    Control mOwner;
    string  mMessage;
    }

public static class SharedStrings
    {
    public static readonly string DialogOK     = "OK";
    public static readonly string DialogCancel = "Cancel";
    }

public class DataGridViewEx
    :   DataGridView
    {
    }
}

namespace TELTATRO.AppKit.WebBrowser
{
public class WebBrowserPanel
    :   TextBox
    {
    public WebBrowserPanel()
        {
        Multiline  = true;
        ReadOnly   = true;
        ScrollBars = ScrollBars.Vertical;
        }

    public void Navigate(string url)
        {
        string page = Regex.Replace(File.ReadAllText(new Url(url).ToFileSystemPath()), "<head>.*</head>|<[^>]*>", "", RegexOptions.Singleline);

        Text = string.Join(Environment.NewLine, Regex.Split(WebUtility.HtmlDecode(page).Trim(), "\\s*\\n\\s*"));
        }

    public WebBrowserPanel WebBrowser
        {
        get { return this; }
        }
    }
}
