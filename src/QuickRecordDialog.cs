/*
 * Dialog that asks for a name and folder for a new audio clip and, on OK, records into the
 * resulting .ecsnd file through EchoRecordingController. When RootFolder is set, the folder list
 * holds every folder under it, shown relative to it, with a default folder in the user's
 * documents. Validation rejects bad names and existing files, stores GeneratedUrl, and keeps the
 * dialog open if recording fails. GetTargetUrl turns the name and folder text into a full file URL
 * relative to RootFolder and handles a {n} numbering placeholder.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

#endregion (Using directives)

namespace TELTATRO.EchoFlareIntegrationKit {
public class QuickRecordDialog
	:	TELTATRO.AppKit.Dialog
	{
	#region Fields

	IUrl           mDefaultFolder;
    IUrl           mGeneratedUrl;
	PropertyBag    mImagePropertyBag = new PropertyBag();
    IUrl           mRootFolder;

	IContainer     components;
	Button         mOK;
	Button         mCancel;
	Label          label2;
	ComboBox       mName;
	Label          label3;
	ComboBox       mFolder;
	Label          label1;

	#endregion (Fields)

	#region (Construction/destruction)

	public QuickRecordDialog()
		{
		InitializeComponent();

        HelpSystemCSHID = "Record_Audio_Dialog";

        // The default folder need not exist yet; OnDialogVisible can list it anyway.
        mDefaultFolder = Url.UserDocumentsPath.AddFolder("My Echos");

		SetControlProperty(mName,		"savevalue",     true);
		SetControlProperty(mName,		"saveitems",     true);
		SetControlProperty(mFolder,		"savevalue",     true);
		SetControlProperty(mFolder,		"saveitems" ,    true);
		}

	protected override void Dispose(bool disposing)
		{
		if (disposing && components != null)
			components.Dispose();

		base.Dispose(disposing);
		}

	private void InitializeComponent()
		{
		mOK     = new Button();
		mCancel = new Button();
		label2  = new Label();
		mName   = new ComboBox();
		label3  = new Label();
		mFolder = new ComboBox();
		label1  = new Label();
		SuspendLayout();

		mOK.Anchor       = AnchorStyles.Bottom | AnchorStyles.Right;
		mOK.DialogResult = DialogResult.OK;
		mOK.Location     = new Point(154, 116);
		mOK.Name         = "mOK";
		mOK.Size         = new Size(146, 23);
		mOK.TabIndex     = 6;
		mOK.Text         = "Launch Recorder...";

		mCancel.Anchor       = AnchorStyles.Bottom | AnchorStyles.Right;
		mCancel.DialogResult = DialogResult.Cancel;
		mCancel.Location     = new Point(306, 116);
		mCancel.Name         = "mCancel";
		mCancel.Size         = new Size(79, 23);
		mCancel.TabIndex     = 9;
		mCancel.Text         = "Cancel";

		label2.AutoSize = true;
		label2.Location = new Point(12, 42);
		label2.Name     = "label2";
		label2.Size     = new Size(55, 13);
		label2.TabIndex = 0;
		label2.Text     = "File name:";

		mName.Anchor            = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		mName.FormattingEnabled = true;
		mName.Location          = new Point(99, 39);
		mName.Name              = "mName";
		mName.Size              = new Size(286, 21);
		mName.TabIndex          = 1;

		label3.AutoSize = true;
		label3.Location = new Point(12, 69);
		label3.Name     = "label3";
		label3.Size     = new Size(39, 13);
		label3.TabIndex = 2;
		label3.Text     = "Folder:";

		mFolder.Anchor            = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		mFolder.FormattingEnabled = true;
		mFolder.Location          = new Point(99, 67);
		mFolder.Name              = "mFolder";
		mFolder.Size              = new Size(286, 21);
		mFolder.TabIndex          = 3;

		label1.AutoSize = true;
		label1.Location = new Point(12, 9);
		label1.Name     = "label1";
		label1.Size     = new Size(177, 13);
		label1.TabIndex = 10;
		label1.Text     = "Enter a name for the new audio clip:";

		CancelButton = mCancel;
		ClientSize   = new Size(397, 152);
		Controls.Add(label1);
		Controls.Add(mFolder);
		Controls.Add(label3);
		Controls.Add(mName);
		Controls.Add(label2);
		Controls.Add(mCancel);
		Controls.Add(mOK);
		MinimizeBox   = false;
		MinimumSize   = new Size(358, 173);
		Name          = "QuickRecordDialog";
		SizeGripStyle = SizeGripStyle.Show;
		Text          = "Record Audio";
		ResumeLayout(false);
		PerformLayout();
		}
	#endregion (Construction/destruction)

	#region Methods

	public override void InitLocalizedStrings()
		{
		base.InitLocalizedStrings();

		mOK.Text	    = Strings.Get(24, "Launch Recorder...");
		mCancel.Text    = SharedStrings.DialogCancel;

		label2.Text     = Strings.Get(25, "File name:");
		label3.Text     = Strings.Get(26, "Folder:");
        label1.Text     = Strings.Get(27, "Enter a name for the new audio clip:");
        Text            = Strings.Get(28, "Record Audio");
		}

    protected override void OnDialogInit(EventArgs e)
        {
        base.OnDialogInit(e);

        // Fills only blank fields, so text already present in either box is kept.
        if (mFolder.Text == "" && mDefaultFolder != null)
            mFolder.Text = mDefaultFolder.ToFileSystemPath();

        if (mName.Text == "")
            mName.Text = "Audio";
        }

    /// <summary>
    /// With no RootFolder, the folder list is left as it is.
    /// </summary>
    protected override void OnDialogVisible(EventArgs e)
        {
        base.OnDialogVisible(e);

        if (mRootFolder != null)
            {
			UrlList folders = new UrlList();
            FileSystem.Shared.CollectFolders(mRootFolder, folders, "*", FileTreeOperation.Recursive);

			mFolder.Items.Clear();

            // The default folder is added only when it lies under the root, is not yet on disk and
            // is not already in the list.
            if (mRootFolder.IsPrefixOf(mDefaultFolder)
                &&
                !mDefaultFolder.DoesDirectoryExist()
                &&
                folders.IndexOf(mDefaultFolder) == -1)
                {
                folders.Add(mDefaultFolder.ToUrl());
                }

            folders.Sort();

            foreach (IUrl f in folders)
                {
                // Each item shows the path relative to the root and carries the full folder URL.
                IUrl relativePath = f.ToRelative(mRootFolder);
                AddList(mFolder, f, relativePath.ToString());
                }

            // Preselects the default folder as a relative path when it lies under the root;
            // otherwise the folder box is cleared.
            if (mDefaultFolder != null &&
                    mRootFolder.IsPrefixOf(mDefaultFolder))
                {
                Url relUrl = mDefaultFolder.ToRelative(mRootFolder);

				mFolder.Text = relUrl.ToString();
                }
            else
                mFolder.Text = "";
            }

        GenerateAndSetUniqueFile(mName, mFolder, mRootFolder, mDefaultFolder, "ecsnd");

        mName.Select();
		}

	protected override bool OnControlClicked(Control c)
		{
		return base.OnControlClicked(c);
		}
	protected override void OnSelectedIndexChanged(Control c)
		{
		base.OnSelectedIndexChanged(c);
		}

	protected override void OnAcceptInput(EventArgs e)
		{
		base.OnAcceptInput(e);
		}

	/// <summary>
	/// The checks run in order: name, existing file, base validation, and then recording only when
	/// DialogResult is OK. Any failure sets Cancel, so the dialog stays open.
	/// </summary>
	protected override void OnValidateInput(CancelEventArgs e)
		{
		if (!ValidateFileName(mName, Strings.Get(22, "File name"), false))
			{
			e.Cancel = true;
			return;
			}

        IUrl newUrl = this.GetTargetUrl();
        if (newUrl.DoesFileExist())
            {
            UA.Format(Strings.Get(23, "The file {0} already exists.\n\nPlease enter another name."),
                      newUrl.ToFileSystemPath());
            UA.ReportException();
			ShowValidationError(mName);
			e.Cancel = true;
			return;
            }

        mGeneratedUrl = newUrl;


		base.OnValidateInput(e);

		if (e.Cancel)
			return;


		if (DialogResult == DialogResult.OK)
			{
            var controller = new EchoRecordingController(UA);
            controller.ExecContext = this.ExecContext;
            // GetTargetUrl runs again here; with {n} it again picks the first unused number.
            controller.File = this.GetTargetUrl();

		    if (!controller.Record())
				{
				e.Cancel = true;
				}
			}
		}

	protected override void OnUpdateUI(Control c)
		{
		base.OnUpdateUI(c);

		// OK stays disabled while the name box is empty.
		mOK.Enabled = (FileName.Length > 0);
		}

    /// <summary>
    /// Resolves the folder text against RootFolder, appends the entered name and forces the "ecsnd"
    /// extension. The first candidate drops {n}, so "Audio{n}" tries Audio.ecsnd first; if that
    /// exists, it tries Audio1.ecsnd, Audio2.ecsnd and so on until a name is free.
    /// </summary>
    public IUrl GetTargetUrl()
        {
        string enteredName = mName.Text;

        string extension = "ecsnd";

        string folder = mFolder.Text;

        Url enteredUrl = new Url(extension);
        string enteredExtension = enteredUrl.Extension;

        if (enteredExtension != extension)
            {
            // mismatch, fix!
            extension = "ecsnd";
            }

        string fileName = enteredName;
        enteredName = enteredName.Replace("{n}", "");

        Url targetDirectory = new Url(mRootFolder, folder);
        Url result = new Url(targetDirectory, enteredName);
        result.Extension = extension;

        if (fileName.Contains("{n}"))
            {
			int i = 1;

			while (result.DoesFileExist())
				{
				enteredName = fileName.Replace("{n}", (i++).ToString());
                result = new Url(targetDirectory, enteredName);
                result.Extension = extension;
				}
			}
        return result;
        }

	#endregion (Methods)

	#region Properties

	public IUrl DefaultFolder
		{
		get { return mDefaultFolder; }
		set	{ mDefaultFolder = value; }
		}

    public string FileName
        {
        get { return mName.Text; }
        set { mName.Text = value; }
        }
    public IUrl Folder
        {
        // Builds the Url from the raw text, which is a path relative to RootFolder after
        // OnDialogVisible has run.
        get { return new Url(mFolder.Text); }
        set { mFolder.Text = value.ToFileSystemPath(); }
        }
    /// <summary>
    /// Set only after the name and existing-file checks pass in OnValidateInput, otherwise null.
    /// </summary>
    public IUrl GeneratedUrl
        {
        get { return mGeneratedUrl; }
        }
    
    public PropertyBag ImagePropertyBag
		{
		get { return mImagePropertyBag; }
		set { mImagePropertyBag = value; }
		}
    public IUrl RootFolder
		{
		get { return mRootFolder; }
		set { mRootFolder = value; }
		}

	#endregion (Properties)
	}
}
