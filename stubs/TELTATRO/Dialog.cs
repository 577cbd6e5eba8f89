// Stands in for the dialog base class of the maker's TELTATRO.AppKit library.
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Microsoft.Win32;

using TELTATRO.CoreKit;

#endregion (Using directives)

namespace TELTATRO.AppKit
{
public class Dialog
    :   Form
    {
    #region Life cycle

    public DialogResult Run(IWin32Window owner)
        {
        return ShowDialog(owner);
        }

    protected override void OnLoad(EventArgs e)
        {
        base.OnLoad(e);

        InitLocalizedStrings();
        RestoreValues();
        OnDialogInit(e);
        Connect(Controls);
        OnUpdateUI(null);
        }

    protected override void OnShown(EventArgs e)
        {
        base.OnShown(e);
        OnDialogVisible(e);
        }

    protected override void OnFormClosing(FormClosingEventArgs e)
        {
        base.OnFormClosing(e);

        if (DialogResult != DialogResult.OK)
            return;

        var validate = new CancelEventArgs();
        OnValidateInput(validate);

        if (validate.Cancel)
            {
            e.Cancel     = true;
            DialogResult = DialogResult.None;
            return;
            }

        OnAcceptInput(e);
        StoreValues();
        }

    void Connect(Control.ControlCollection controls)
        {
        foreach (Control c in controls)
            {
            if (c is ButtonBase)
                c.Click += (s, e) => OnControlClicked(c);
            else if (c is ComboBox)
                ((ComboBox) c).SelectedIndexChanged += (s, e) => OnSelectedIndexChanged(c);
            else if (c is DataGridView)
                ((DataGridView) c).SelectionChanged += (s, e) => OnSelectedIndexChanged(c);

            c.TextChanged += (s, e) => OnUpdateUI(c);
            Connect(c.Controls);
            }
        }

    public virtual void InitLocalizedStrings()
        {
        }

    protected virtual void OnDialogInit(EventArgs e)
        {
        }

    protected virtual void OnDialogVisible(EventArgs e)
        {
        }

    protected virtual bool OnControlClicked(Control c)
        {
        if (c == CancelButton)
            DialogResult = DialogResult.Cancel;
        else if (c == AcceptButton)
            DialogResult = DialogResult.OK;
        else
            return false;

        return true;
        }

    protected virtual void OnSelectedIndexChanged(Control c)
        {
        OnUpdateUI(c);
        }

    protected virtual void OnUpdateUI(Control c)
        {
        }

    protected virtual void OnValidateInput(CancelEventArgs e)
        {
        }

    protected virtual void OnAcceptInput(EventArgs e)
        {
        }

    protected void AcceptOnDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
        if (e.RowIndex >= 0 && ((Control) AcceptButton).Enabled)
            OnControlClicked((Control) AcceptButton);
        }

    #endregion Life cycle

    #region Controls

    public void SetControlProperty(Control c, string name, object value)
        {
        mControlProperties[c.Name + "/" + name] = value;
        }

    bool HasControlProperty(Control c, string name, object value)
        {
        object set;

        return mControlProperties.TryGetValue(c.Name + "/" + name, out set) && set.Equals(value);
        }

    public void SetControl(Control c, object value)
        {
        var table = c as DataGridView;

        if (table == null)
            {
            c.Text = Convert.ToString(value);
            return;
            }

        table.ClearSelection();

        foreach (DataGridViewRow row in table.Rows)
            {
            if (Equals(GetRowValue(c, row), value))
                {
                row.Selected = true;
                table.CurrentCell = row.Cells[0];
                }
            }
        }

    public object GetControl(Control c)
        {
        var table = c as DataGridView;

        if (table == null)
            return c.Text;

        return table.SelectedRows.Count == 0 ? null : GetRowValue(c, table.SelectedRows[0]);
        }

    object GetRowValue(Control table, DataGridViewRow row)
        {
        return HasControlProperty(table, "valueColumn", "rowTag") ? row.Tag : row.Cells[0].Value;
        }

    public string GetControlString(Control c)
        {
        string s = Convert.ToString(GetControl(c));

        return s.Length == 0 ? null : s;
        }

    public void ClearList(Control c)
        {
        if (c is DataGridView)
            ((DataGridView) c).Rows.Clear();
        else
            ((ComboBox) c).Items.Clear();
        }

    public DataGridViewRow AddRow(DataGridView table, object[] cells)
        {
        return table.Rows[table.Rows.Add(cells)];
        }

    public void AddList(ComboBox c, object value, string text)
        {
        c.Items.Add(text);
        }

    #endregion Controls

    #region Validation

    public bool ValidateFileName(Control c, string field, bool allowPath)
        {
        char[] invalid = allowPath ? Path.GetInvalidPathChars() : Path.GetInvalidFileNameChars().Concat(new[] { '\\', ':' }).ToArray();

        if (c.Text.Trim().Length == 0)
            UA.Format("Please enter a {0}.", field);
        else if (c.Text.IndexOfAny(invalid) >= 0)
            UA.Format("The {0} \"{1}\" contains characters that are not allowed.", field, c.Text);
        else
            return true;

        UA.ReportException();
        ShowValidationError(c);
        return false;
        }

    public bool ValidateExistingFile(Control c, string field)
        {
        if (new Url(c.Text).DoesFileExist())
            return true;

        UA.Format("The {0} \"{1}\" does not exist.", field, c.Text);
        UA.ReportException();
        ShowValidationError(c);
        return false;
        }

    public void ShowValidationError(Control c)
        {
        c.Select();

        if (c is TextBoxBase)
            ((TextBoxBase) c).SelectAll();
        else if (c is ComboBox)
            ((ComboBox) c).SelectAll();
        }

    public void GenerateAndSetUniqueFile(Control name, Control folder, IUrl root, IUrl defaultFolder, string extension)
        {
        IUrl targetFolder = new Url(root, folder.Text);
        string baseName = Regex.Replace(name.Text, "\\d+$", "");
        string unique = name.Text;

        for (int i = 1; new Url(targetFolder, unique + "." + extension).DoesFileExist(); ++i)
            unique = baseName + i;

        name.Text = unique;
        }

    #endregion Validation

    #region Saved values

    RegistryKey OpenSettings()
        {
        return Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\TELTATRO\\Dialogs\\" + Name);
        }

    void RestoreValues()
        {
        using (RegistryKey key = OpenSettings())
            {
            foreach (ComboBox c in SavedControls())
                {
                if (HasControlProperty(c, "saveitems", true))
                    c.Items.AddRange((string[]) key.GetValue(c.Name + ".items", new string[0]));

                if (HasControlProperty(c, "savevalue", true))
                    c.Text = (string) key.GetValue(c.Name, c.Text);
                }
            }
        }

    void StoreValues()
        {
        using (RegistryKey key = OpenSettings())
            {
            foreach (ComboBox c in SavedControls())
                {
                if (HasControlProperty(c, "saveitems", true))
                    key.SetValue(c.Name + ".items", c.Items.Cast<object>().Select(i => i.ToString()).Union(new[] { c.Text }).Where(t => t.Length > 0).ToArray());

                if (HasControlProperty(c, "savevalue", true))
                    key.SetValue(c.Name, c.Text);
                }
            }
        }

    IEnumerable<ComboBox> SavedControls()
        {
        return Controls.OfType<ComboBox>();
        }

    public void RestoreFileDialog(FileDialog dlg, string name)
        {
        using (RegistryKey key = OpenSettings())
            dlg.InitialDirectory = (string) key.GetValue(name, "");
        }

    public void StoreFileDialog(FileDialog dlg, string name)
        {
        using (RegistryKey key = OpenSettings())
            key.SetValue(name, Path.GetDirectoryName(dlg.FileName));
        }

    #endregion Saved values

    #region Properties

    public string HelpSystemCSHID { get; set; }

    public UserAssistent UA
        {
        get { return mUA ?? (mUA = new UserAssistent(this)); }
        }

    public ExecContext ExecContext
        {
        set { mExecContext = value; }
        get { return mExecContext; }
        }

    #endregion Properties

    #region Fields

    Dictionary<string, object> mControlProperties = new Dictionary<string, object>();
    ExecContext                mExecContext       = new ExecContext();
    UserAssistent              mUA;

    #endregion Fields
    }
}
