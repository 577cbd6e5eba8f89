/*
 * Modal dialog with an embedded browser that shows the HTML page at MessageUrl, plus one button to
 * close it. The constructor sets a default page; callers can replace it before Run, and
 * OnDialogInit navigates to whichever URL is set at that point.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.AppKit.WebBrowser;

#endregion (Using directives)

namespace TELTATRO.EchoFlareIntegrationKit {
public class PurchaseEchoDialog
	:	TELTATRO.AppKit.Dialog
	{
	#region Fields

	IUrl	mMessageUrl;

	IContainer      components;
	Button          mOK;
	WebBrowserPanel mBrowserPanel;

	#endregion (Fields)

	#region (Construction/destruction)

	public PurchaseEchoDialog()
		{
		InitializeComponent();

        // EchoClient replaces this default with the no-license page when no license value exists.
        mMessageUrl = new Url("applanguage:Misc/TorbeTraEchoIntegration.htm");
		}

	protected override void Dispose(bool disposing)
		{
		if (disposing && components != null)
			components.Dispose();

		base.Dispose(disposing);
		}

	/// <summary>
	/// The single button has DialogResult.Cancel and serves as both AcceptButton and CancelButton,
	/// so Enter and Esc both close the dialog.
	/// </summary>
	private void InitializeComponent()
		{
		mOK           = new Button();
		mBrowserPanel = new WebBrowserPanel();
		SuspendLayout();

		mOK.Anchor       = AnchorStyles.Bottom | AnchorStyles.Right;
		mOK.DialogResult = DialogResult.Cancel;
		mOK.Location     = new Point(479, 318);
		mOK.Name         = "mOK";
		mOK.Size         = new Size(75, 23);
		mOK.TabIndex     = 15;
		mOK.Text         = "OK";

		mBrowserPanel.Anchor      = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		mBrowserPanel.Location    = new Point(13, 13);
		mBrowserPanel.MinimumSize = new Size(20, 20);
		mBrowserPanel.Name        = "mBrowserPanel";
		mBrowserPanel.Size        = new Size(541, 293);
		mBrowserPanel.TabIndex    = 16;

		AcceptButton = mOK;
		CancelButton = mOK;
		ClientSize   = new Size(566, 353);
		Controls.Add(mBrowserPanel);
		Controls.Add(mOK);
		MinimizeBox   = false;
		MinimumSize   = new Size(434, 176);
		Name          = "PurchaseEchoDialog";
		SizeGripStyle = SizeGripStyle.Show;
		Text          = "TorbeTra Echo";
		ResumeLayout(false);
		}
	#endregion (Construction/destruction)

	#region Methods

	public override void InitLocalizedStrings()
		{
		base.InitLocalizedStrings();

        mOK.Text	    = SharedStrings.DialogOK;
        Text            = Strings.Get(29, "TorbeTra Echo");
		}

	protected override bool OnControlClicked(Control c)
		{
		return base.OnControlClicked(c);
		}
    protected override void OnDialogInit(EventArgs e)
        {
        base.OnDialogInit(e);

        // Navigation happens once at init, so changing MessageUrl after the dialog opens has no
        // effect.
        mBrowserPanel.WebBrowser.Navigate(mMessageUrl.ToString());
        }

	protected override void OnDialogVisible(EventArgs e)
		{
		base.OnDialogVisible(e);
		}
	protected override void OnSelectedIndexChanged(Control c)
		{
		base.OnSelectedIndexChanged(c);
		}

	protected override void OnUpdateUI(Control c)
		{
		base.OnUpdateUI(c);
		}

	protected override void OnValidateInput(CancelEventArgs e)
		{
		base.OnValidateInput(e);
		}

	#endregion (Methods)

	#region Properties

	public IUrl MessageUrl
		{
		get { return mMessageUrl; }
		set	{ mMessageUrl = value; }
		}

	#endregion (Properties)
	}
}
