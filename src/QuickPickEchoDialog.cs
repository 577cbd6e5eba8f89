/*
 * Shows a dialog that lists recently used files, read as a string list from a registry key under
 * CurrentUser, and lets the user pick one as a URL. OnDialogInit builds the table's columns and
 * then calls LoadTable. LoadTable reads the list, reverses it and hands it to LoadUrls. LoadUrls
 * keeps only files that exist, stores each Url in its row's Tag and selects the first row.
 * OnUpdateUI enables OK only while the table yields a URL, and GetSelectedUrl returns that URL.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;

namespace TELTATRO.EchoFlareIntegrationKit
{
	public class QuickPickEchoDialog : TELTATRO.AppKit.Dialog
	{

#region Properties
		private IUrl mSourceUrl;
		public IUrl SourceUrl
		{
			get { return mSourceUrl; }
			set { mSourceUrl = value; }
		}
#endregion

		public QuickPickEchoDialog()
		: base()
		{
			// Creates mTable and the other controls; this must run before SetControlProperty
			// below, which needs mTable to exist.
			InitializeComponent();

			// Set up the value column of the table
			SetControlProperty( mTable, "valueColumn", "rowTag" );
		}

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();

			mCancel.Text = SharedStrings.DialogCancel;
			mOK.Text = SharedStrings.DialogOK;

			// Each Strings.Get pairs a numeric string id with fallback text, and these values
			// replace the texts set in InitializeComponent.
			groupBox1.Text = Strings.Get(4,"Preview");
			mNew.Text = Strings.Get(16,"Record New Audio Clip...");
			mClip.Text = Strings.Get(6,"Echo File:");
			mTextLabel.Text = Strings.Get(7,"Link Text:");

			Text = Strings.Get(8,"TorbeTra Echo Audio Link");
		}

		protected override bool OnControlClicked( Control c )
		{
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
			// Giving the grid the background color hides the cell lines.
			mTable.GridColor					= mTable.BackgroundColor;
			mTable.SelectionMode				= DataGridViewSelectionMode.FullRowSelect;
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

			// The Filler column takes the width left after File and Path size to their contents,
			// so the rows span the whole table.
			DataGridViewTextBoxColumn colFill	= new DataGridViewTextBoxColumn();
			colFill.Name						= "Filler";
			colFill.HeaderText					= "";
			colFill.ReadOnly					= true;
			colFill.AutoSizeMode				= DataGridViewAutoSizeColumnMode.Fill;
			mTable.Columns.Add(colFill);

			// The columns must exist before LoadTable, because AddRow fills cells by position:
			// file name first, then folder path.
			LoadTable();
		}

		protected override void OnDialogVisible( System.EventArgs e )
		{
			base.OnDialogVisible( e );
		}

		protected override void OnSelectedIndexChanged( Control c )
		{
			if ( c == mTable )
			{
				LoadPreview();
			}

			base.OnSelectedIndexChanged( c );
		}

		protected override void OnUpdateUI( Control c )
		{
			// OK is enabled only when both the table's value and GetSelectedUrl are non-null, so
			// the placeholder row, which has no Tag, should leave OK disabled.
			mOK.Enabled		= GetControl(mTable)!= null && GetSelectedUrl() != null;
			base.OnUpdateUI( c );
		}

		protected override void OnValidateInput( System.ComponentModel.CancelEventArgs e )
		{
			base.OnValidateInput( e );
		}

		public IUrl GetSelectedUrl()
		{
			// This is a direct cast, so a null table value gives null, while a value that is not a
			// Url throws InvalidCastException.
			return (Url)GetControl(mTable);
		}
		
		protected void LoadPreview()
		{
		}

		/// <summary>
		/// Loads table from TorbeTra Echo recent files entry
		/// </summary>
		protected void LoadTable()
		{
			// Grab urls from the TorbeTra Echo registry settings
			PropertyPath keyPath = new PropertyPath();
			keyPath.Add( "CurrentUser" );
			keyPath.Add( "Software" );
			keyPath.Add( "TorbeTra Software" );
			keyPath.Add( "Echo" );
			keyPath.Add( "EchoEditor" );
			keyPath.Add( "RecentFiles" );

			// Load files
			using ( Registry registry = new Registry(keyPath) )
			{
				UrlList urls = new UrlList(registry.GetStringList());
				// Reversing the list puts the last stored string at the top of the table.
				urls.Reverse();

				LoadUrls( urls );
			}
		}

		/// <summary>
		/// Loads a list of urls into the table
		/// </summary>
		/// <param name="urls">List of urls</param>
		protected void LoadUrls( UrlList urls )
		{
			ClearList(mTable);
			// Entries whose file no longer exists are dropped without notice; for example, five
			// stored paths with two missing files give three rows.
			foreach ( Url url in urls )
			{
				// Only add files that exist
				if ( url.DoesFileExist() )
				{
					DataGridViewRow row	= AddRow( mTable, new object[] {url.Name, url.ToFolder().ToFileSystemPath()} );
					// The Url is kept on the row's Tag so that a selected row can be mapped back
					// to its URL.
					row.Tag				= url;
				}
			}

			// If no urls were loaded, insert a dummy row
			if ( mTable.Rows.Count == 0 )
			{
				// The placeholder fills only the first cell and gets no Tag.
				AddRow( mTable, new object[] {Strings.Get(3,"(Found no recent files)")} );
			}

			// Select first file
			mTable.ClearSelection();
			// Indexing row 0 cannot fail, because the placeholder guarantees at least one row;
			// when files exist, this selects the first entry after the reversal.
			mTable.Rows[0].Selected = true;
			LoadPreview();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer container if one was created, then lets the base dialog
			// dispose itself.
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.mPreview = new System.Windows.Forms.PictureBox();
			this.mTable = new TELTATRO.AppKit.DataGridViewEx();
			this.mNew = new System.Windows.Forms.Button();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.mClip = new System.Windows.Forms.Label();
			this.mTextLabel = new System.Windows.Forms.Label();
			this.mText = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mPreview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
			this.SuspendLayout();
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(503, 455);
			this.mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(79, 23);
			this.mCancel.TabIndex = 8;
			this.mCancel.Text = "Cancel";
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.Location = new System.Drawing.Point(421, 455);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 23);
			this.mOK.TabIndex = 7;
			this.mOK.Text = "OK";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.mPreview);
			this.groupBox1.Location = new System.Drawing.Point(13, 283);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(572, 156);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Preview";
			// 
			// mPreview
			// 
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.Location = new System.Drawing.Point(22, 32);
			this.mPreview.Name = "mPreview";
			this.mPreview.Size = new System.Drawing.Size(533, 106);
			this.mPreview.TabIndex = 0;
			this.mPreview.TabStop = false;
			// 
			// mTable
			// 
			this.mTable.AllowUserToAddRows = false;
			this.mTable.AllowUserToDeleteRows = false;
			this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mTable.Location = new System.Drawing.Point(13, 83);
			this.mTable.Name = "mTable";
			this.mTable.Size = new System.Drawing.Size(569, 183);
			this.mTable.TabIndex = 5;
			// 
			// mNew
			// 
			this.mNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mNew.Location = new System.Drawing.Point(379, 14);
			this.mNew.Name = "mNew";
			this.mNew.Size = new System.Drawing.Size(206, 23);
			this.mNew.TabIndex = 2;
			this.mNew.Text = "Record New Audio Clip...";
			this.mNew.UseVisualStyleBackColor = true;
			// 
			// comboBox1
			// 
			this.comboBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Location = new System.Drawing.Point(94, 14);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(279, 21);
			this.comboBox1.TabIndex = 1;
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
			this.mTextLabel.Location = new System.Drawing.Point(12, 47);
			this.mTextLabel.Name = "mTextLabel";
			this.mTextLabel.Size = new System.Drawing.Size(54, 13);
			this.mTextLabel.TabIndex = 3;
			this.mTextLabel.Text = "Link Text:";
			// 
			// mText
			// 
			this.mText.Location = new System.Drawing.Point(94, 44);
			this.mText.Name = "mText";
			this.mText.Size = new System.Drawing.Size(279, 20);
			this.mText.TabIndex = 4;
			// 
			// QuickPickEchoDialog
			// 
			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(594, 488);
			this.Controls.Add(this.mText);
			this.Controls.Add(this.mTextLabel);
			this.Controls.Add(this.mClip);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.mNew);
			this.Controls.Add(this.mTable);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.mOK);
			this.Controls.Add(this.mCancel);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(610, 433);
			this.Name = "QuickPickEchoDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "TorbeTra Echo Audio Link";
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mPreview)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button mCancel;
		private System.Windows.Forms.Button mOK;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.PictureBox mPreview;
		/// <summary>
		/// The field is declared as DataGridView, although InitializeComponent stores a
		/// DataGridViewEx in it.
		/// </summary>
		private System.Windows.Forms.DataGridView mTable;
		private System.Windows.Forms.Button mNew;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label mClip;
		private System.Windows.Forms.Label mTextLabel;
		private System.Windows.Forms.TextBox mText;
    }
}
