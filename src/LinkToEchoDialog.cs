using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.EchoFlareIntegrationKit
{
	/// <summary>
	/// Lets the user pick an .ecsnd file from a folder scan, a browse or a new recording, and edit
	/// link text and tooltip. The file path in the link box is what the dialog returns and
	/// validates.
	/// </summary>
	public class LinkToEchoDialog : TELTATRO.AppKit.Dialog
	{

#region Properties

		private PropertyBag mApiBag;
		/// <summary>
		/// Optional. When null, the text and tooltip boxes are neither filled at init nor written
		/// back.
		/// </summary>
		public PropertyBag ApiBag
		{
			get { return mApiBag; }
			set { mApiBag = value; }
		}

		private IUrl mDefaultFolder;
		/// <summary>
		/// Only passed on to the recording dialog.
		/// </summary>
		public IUrl DefaultFolder
		{
			get { return mDefaultFolder; }
			set { mDefaultFolder = value; }
		}

		private IUrl mRootFolder;
		/// <summary>
		/// Folder scanned recursively for .ecsnd files. When null, "My Echos" under the user
		/// documents path is scanned instead.
		/// </summary>
		public IUrl RootFolder
		{
			get { return mRootFolder; }
			set { mRootFolder = value; }
		}

		private IUrl mSourceUrl;
		/// <summary>
		/// Selected at init in place of the first table row. When null, the first row is used.
		/// </summary>
		public IUrl SourceUrl
		{
			get { return mSourceUrl; }
			set { mSourceUrl = value; }
		}
#endregion

		public LinkToEchoDialog()
		: base()
		{
			InitializeComponent();

			HelpSystemCSHID						= "TorbeTra_Echo_Audio_Link_Dialog";
			// Set up the value column of the table
			SetControlProperty( mTable, "valueColumn", "rowTag" );
		}

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();

			mCancel.Text = SharedStrings.DialogCancel;
			mOK.Text = SharedStrings.DialogOK;

			mNew.Text = Strings.Get(16,"Record New Audio Clip...");
			mClip.Text = Strings.Get(6,"Echo File:");
			mTextLabel.Text = Strings.Get(7,"Link Text:");
			mBrowse.Text = Strings.Get(19,"Browse...");
			label1.Text = Strings.Get(20,"Tooltip:");

			Text = Strings.Get(8,"TorbeTra Echo Audio Link");
		}

		protected override bool OnControlClicked( Control c )
		{
			// Record new audio clip
			if ( c == mNew )
			{
				using ( QuickRecordDialog dlg = new QuickRecordDialog() )
				{
					dlg.RootFolder		= mRootFolder;
					dlg.DefaultFolder	= mDefaultFolder;

					// A null GeneratedUrl is handled like a cancel, even after OK.
					if ( dlg.Run(this) == DialogResult.OK && dlg.GeneratedUrl != null )
					{
						// The table is reloaded first so the new clip has a row that can be
						// selected.
						LoadTable();
						SetControl( mTable, dlg.GeneratedUrl );
						SetControl( mLink, dlg.GeneratedUrl.ToFileSystemPath() );
					}
				}
				// Returning true means the base handler is not called for this button.
				return true;
			}
			// Browsing for file
			else if ( c == mBrowse )
			{
				using ( OpenFileDialog dlg = new OpenFileDialog() )
				{
					string itemType			= Strings.Get(9, "Echo");
					string extList			= "*.ecsnd";
					dlg.RestoreDirectory	= true;
					dlg.Filter				= "";
					// With itemType "Echo" this gives "Echo Files (*.ecsnd)|*.ecsnd".
					dlg.Filter				+= String.Format( Strings.Get(10, "{0} Files ({1})|{1}"), itemType, extList, extList );
					// The state is stored under the same key only after OK, so a cancelled browse
					// leaves it as it was.
					RestoreFileDialog( dlg, "SelectEchoFile" );

					// Show dlg
					if ( dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK )
					{
						Url fileUrl		= new Url(dlg.FileName);
						// A file outside the root folder has no row, but it still becomes the
						// result through the link box.
						mLink.Text		= fileUrl.ToFileSystemPath();
						StoreFileDialog( dlg, "SelectEchoFile" );

						// Select new link in list
						OnUpdateUI(mLink);
						SetControl( mTable, fileUrl );
						LoadPreview();
					}
				}
				return true;
			}

			return base.OnControlClicked( c );
		}

		protected override void OnDialogInit( System.EventArgs e )
		{
			base.OnDialogInit( e );

			// Init table
			mTable.AllowUserToDeleteRows		= false;
			mTable.AllowUserToResizeColumns		= false;
			mTable.AllowUserToAddRows			= false;
			mTable.AllowUserToResizeRows		= false;
			mTable.BorderStyle					= BorderStyle.Fixed3D;
			mTable.MultiSelect					= false;
			mTable.RowHeadersVisible			= false;
			mTable.BackgroundColor				= Color.White;
			// Grid lines in the background colour are invisible.
			mTable.GridColor					= mTable.BackgroundColor;
			mTable.SelectionMode				= DataGridViewSelectionMode.FullRowSelect;
			// Double-clicking a row accepts the dialog.
			mTable.CellDoubleClick				+= AcceptOnDoubleClick;

			// Add columns
			DataGridViewTextBoxColumn colFile	= new DataGridViewTextBoxColumn();
			colFile.Name						= "File";
			colFile.HeaderText					= Strings.Get(1,"File");
			colFile.ReadOnly					= true;
			colFile.AutoSizeMode				= DataGridViewAutoSizeColumnMode.AllCells;
			mTable.Columns.Add(colFile);

			DataGridViewTextBoxColumn colPath	= new DataGridViewTextBoxColumn();
			colPath.Name						= "Path";
			colPath.HeaderText					= Strings.Get(2,"Path");
			colPath.ReadOnly					= true;
			colPath.AutoSizeMode				= DataGridViewAutoSizeColumnMode.AllCells;
			mTable.Columns.Add(colPath);

			DataGridViewTextBoxColumn colFill	= new DataGridViewTextBoxColumn();
			colFill.Name						= "Filler";
			colFill.HeaderText					= "";
			colFill.ReadOnly					= true;
			// The filler column takes the leftover width, so File and Path keep their content
			// widths.
			colFill.AutoSizeMode				= DataGridViewAutoSizeColumnMode.Fill;
			mTable.Columns.Add(colFill);

			// Rows can only be added once the columns above exist. The table is then filled and
			// its first row selected.
			LoadTable();

			// Load into link box
			if ( mSourceUrl != null )
			{
				SetControl( mTable, mSourceUrl );
				SetControl( mLink, mSourceUrl.ToFileSystemPath() );
			}
			else
			{
				// Without a SourceUrl, the first row's value fills the link box. A null value
				// leaves the box empty.
				string linkStr	= GetControlString(mTable);
				if ( linkStr != null )
				{
					Url newUrl	= new Url(linkStr);
					SetControl( mLink, newUrl.ToFileSystemPath() );
				}
			}

			// Load from bag
			if ( mApiBag != null )
			{
				// "New Link" is used when the bag has no Text. Tooltip defaults to null.
				mText.Text		= mApiBag.GetString( "Text", Strings.Get(13,"New Link") );
				mTooltip.Text	= mApiBag.GetString( "Tooltip", null );
				
			}
		}

		protected override void OnDialogVisible( System.EventArgs e )
		{
			base.OnDialogVisible( e );
		}

		protected override void OnSelectedIndexChanged( Control c )
		{
			if ( c == mTable )
			{
				// A null value, as from the placeholder row, leaves the link box unchanged. For
				// the table, the base handler is not called.
				string linkStr	= GetControlString(mTable);
				if ( linkStr != null )
				{
					Url newUrl	= new Url(linkStr);
					SetControl( mLink, newUrl.ToFileSystemPath() );
				}

				LoadPreview();
			}
			else
			{
				base.OnSelectedIndexChanged( c );
			}
		}

		protected override void OnUpdateUI( Control c )
		{
			// This only checks that a path is present. Whether the file exists is checked at
			// validation.
			mOK.Enabled		= GetControlString(mLink) != null;
			base.OnUpdateUI( c );
		}

		protected override void OnValidateInput( System.ComponentModel.CancelEventArgs e )
		{
			// If the check fails, the dialog stays open and the bag is not touched.
			if ( !ValidateExistingFile(mLink, Strings.Get(14,"Source File")) )
			{
				e.Cancel	= true;
				return;
			}

			// Store into bag
			if ( mApiBag != null )
			{
				// The bag is written only after the file check passes, so Cancel leaves it
				// unchanged.
				mApiBag["Text"]		= mText.Text;
				mApiBag["Tooltip"]	= mTooltip.Text;
			}

			base.OnValidateInput( e );
		}

		public IUrl GetSelectedUrl()
		{
			// This is built from the link box, not the table, so typed or browsed paths are
			// returned too.
			return new Url( mLink.Text );
		}
		
		public void LoadPreview()
		{
		}

		/// <summary>
		/// Loads table
		/// </summary>
		protected void LoadTable()
		{
			// Collect echo files in root folder
			IUrl root		= mRootFolder;

			// Provide a default
			if ( root == null )
			{
				root		= new Url(Url.UserDocumentsPath.AddFolder("My Echos"));
			}

			// Files from all subfolders are sorted into one list.
			UrlList urls	= FileSystem.Shared.CollectFiles( root, Url.ExtensionListToPatternList("ecsnd"), FileTreeOperation.Recursive, 0 );
			urls.Sort();

			LoadUrls( urls );
		}

		/// <summary>
		/// Loads a list of urls into the table
		/// </summary>
		/// <param name="urls">List of urls</param>
		protected void LoadUrls( UrlList urls )
		{
			ClearList(mTable);
			foreach ( Url url in urls )
			{
				// Only add files that exist
				if ( url.DoesFileExist() )
				{
					// The row Tag holds the Url, and the table's value column reads it.
					DataGridViewRow row	= AddRow( mTable, new object[] {url.Name, url.ToFolder().ToFileSystemPath()} );
					row.Tag				= url;
				}
			}

			// If no urls were loaded, insert a dummy row
			if ( mTable.Rows.Count == 0 )
			{
				// The placeholder row has no Tag. It guarantees that Rows[0] below always exists.
				AddRow( mTable, new object[] {Strings.Get(15,"(Found no audio files in project)")} );
			}

			// Select first file
			mTable.ClearSelection();
			mTable.Rows[0].Selected = true;
			LoadPreview();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mCancel = new System.Windows.Forms.Button();
			this.mOK = new System.Windows.Forms.Button();
			this.mTable = new TELTATRO.AppKit.DataGridViewEx();
			this.mNew = new System.Windows.Forms.Button();
			this.mClip = new System.Windows.Forms.Label();
			this.mTextLabel = new System.Windows.Forms.Label();
			this.mText = new System.Windows.Forms.TextBox();
			this.mBrowse = new System.Windows.Forms.Button();
			this.mTooltip = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.mLink = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
			this.SuspendLayout();
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(503, 287);
			this.mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(79, 23);
			this.mCancel.TabIndex = 10;
			this.mCancel.Text = "Cancel";
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.Location = new System.Drawing.Point(421, 287);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 23);
			this.mOK.TabIndex = 9;
			this.mOK.Text = "OK";
			// 
			// mTable
			// 
			this.mTable.AllowUserToAddRows = false;
			this.mTable.AllowUserToDeleteRows = false;
			this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mTable.Location = new System.Drawing.Point(12, 99);
			this.mTable.Name = "mTable";
			this.mTable.Size = new System.Drawing.Size(570, 182);
			this.mTable.TabIndex = 8;
			// 
			// mNew
			// 
			this.mNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mNew.Location = new System.Drawing.Point(385, 41);
			this.mNew.Name = "mNew";
			this.mNew.Size = new System.Drawing.Size(197, 23);
			this.mNew.TabIndex = 5;
			this.mNew.Text = "Record New Audio Clip...";
			this.mNew.UseVisualStyleBackColor = true;
			// 
			// mClip
			// 
			this.mClip.AutoSize = true;
			this.mClip.Location = new System.Drawing.Point(12, 17);
			this.mClip.Name = "mClip";
			this.mClip.Size = new System.Drawing.Size(54, 13);
			this.mClip.TabIndex = 0;
			this.mClip.Text = "Echo File:";
			// 
			// mTextLabel
			// 
			this.mTextLabel.AutoSize = true;
			this.mTextLabel.Location = new System.Drawing.Point(12, 46);
			this.mTextLabel.Name = "mTextLabel";
			this.mTextLabel.Size = new System.Drawing.Size(54, 13);
			this.mTextLabel.TabIndex = 3;
			this.mTextLabel.Text = "Link Text:";
			// 
			// mText
			// 
			this.mText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mText.Location = new System.Drawing.Point(103, 41);
			this.mText.Name = "mText";
			this.mText.Size = new System.Drawing.Size(276, 20);
			this.mText.TabIndex = 4;
			// 
			// mBrowse
			// 
			this.mBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mBrowse.Location = new System.Drawing.Point(385, 12);
			this.mBrowse.Name = "mBrowse";
			this.mBrowse.Size = new System.Drawing.Size(197, 23);
			this.mBrowse.TabIndex = 2;
			this.mBrowse.Text = "Browse...";
			this.mBrowse.UseVisualStyleBackColor = true;
			// 
			// mTooltip
			// 
			this.mTooltip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.mTooltip.Location = new System.Drawing.Point(103, 67);
			this.mTooltip.Name = "mTooltip";
			this.mTooltip.Size = new System.Drawing.Size(276, 20);
			this.mTooltip.TabIndex = 7;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 70);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(42, 13);
			this.label1.TabIndex = 6;
			this.label1.Text = "Tooltip:";
			// 
			// mLink
			// 
			this.mLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mLink.Location = new System.Drawing.Point(103, 14);
			this.mLink.Name = "mLink";
			this.mLink.Size = new System.Drawing.Size(276, 20);
			this.mLink.TabIndex = 1;
			// 
			// LinkToEchoDialog
			// 
			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(594, 320);
			this.Controls.Add(this.mLink);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mTooltip);
			this.Controls.Add(this.mBrowse);
			this.Controls.Add(this.mText);
			this.Controls.Add(this.mTextLabel);
			this.Controls.Add(this.mClip);
			this.Controls.Add(this.mNew);
			this.Controls.Add(this.mTable);
			this.Controls.Add(this.mOK);
			this.Controls.Add(this.mCancel);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(501, 268);
			this.Name = "LinkToEchoDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "TorbeTra Echo Audio Link";
			((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button mCancel;
		private System.Windows.Forms.Button mOK;
		private System.Windows.Forms.DataGridView mTable;
		private System.Windows.Forms.Button mNew;
		private System.Windows.Forms.Label mClip;
		private System.Windows.Forms.Label mTextLabel;
		private System.Windows.Forms.TextBox mText;
		private System.Windows.Forms.Button mBrowse;
		private System.Windows.Forms.TextBox mTooltip;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox mLink;
	}
}
