// Stands in for the URL, URL list and file system classes of the maker's TELTATRO.CoreKit library.
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion (Using directives)

namespace TELTATRO.CoreKit
{
public interface IUrl
    {
    string Extension { get; }
    bool IsEmpty { get; }

    IUrl ToFolder();
    string ToFileSystemPath();
    Url ToUrl();
    bool DoesFileExist();
    bool DoesDirectoryExist();
    bool IsPrefixOf(IUrl url);
    Url ToRelative(IUrl root);
    }

public class Url
    :   IUrl, IComparable
    {
    #region Construction

    public Url()
        : this("")
        {
        }

    public Url(string path)
        {
        mPath = path ?? "";
        }

    public Url(IUrl url)
        : this(url == null ? null : url.ToString())
        {
        }

    public Url(IUrl folder, string name)
        : this(folder == null || folder.IsEmpty ? name : Path.Combine(folder.ToFileSystemPath(), name))
        {
        }

    #endregion Construction

    #region Static members

    public static Url UserDocumentsPath
        {
        get { return new Url(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)); }
        }

    public static string ExtensionListToPatternList(string extensions)
        {
        return string.Join(";", extensions.Split(';').Select(e => "*." + e.Trim()));
        }

    static string FullPath(IUrl url)
        {
        return url == null || url.IsEmpty ? "" : Path.GetFullPath(url.ToFileSystemPath()).TrimEnd('/', '\\');
        }

    #endregion Static members

    #region Methods

    public Url AddFolder(string name)
        {
        return new Url(this, name);
        }

    public IUrl ToFolder()
        {
        return new Url(IsEmpty ? "" : Path.GetDirectoryName(FullPath(this)));
        }

    public string ToFileSystemPath()
        {
        if (mPath.StartsWith(AppLanguageScheme))
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mPath.Substring(AppLanguageScheme.Length));

        return mPath;
        }

    public Url ToUrl()
        {
        return this;
        }

    public bool DoesFileExist()
        {
        return !IsEmpty && File.Exists(ToFileSystemPath());
        }

    public bool DoesDirectoryExist()
        {
        return !IsEmpty && Directory.Exists(ToFileSystemPath());
        }

    public bool IsPrefixOf(IUrl url)
        {
        return url != null && !IsEmpty && (FullPath(url) + "/").StartsWith(FullPath(this) + "/");
        }

    public Url ToRelative(IUrl root)
        {
        if (root == null || !root.IsPrefixOf(this))
            return this;

        return new Url(FullPath(this).Substring(FullPath(root).Length).TrimStart('/', '\\'));
        }

    public override string ToString()
        {
        return mPath;
        }

    public override bool Equals(object obj)
        {
        return obj is IUrl && FullPath(this) == FullPath((IUrl) obj);
        }

    public override int GetHashCode()
        {
        return FullPath(this).GetHashCode();
        }

    public int CompareTo(object obj)
        {
        return string.Compare(mPath, Convert.ToString(obj), StringComparison.OrdinalIgnoreCase);
        }

    #endregion Methods

    #region Properties

    public string Extension
        {
        get { return Path.GetExtension(mPath).TrimStart('.'); }
        set { mPath = Path.ChangeExtension(mPath, value); }
        }

    public string Name
        {
        get { return Path.GetFileName(mPath); }
        }

    public bool IsEmpty
        {
        get { return mPath.Length == 0; }
        }

    #endregion Properties

    #region Fields

    const string AppLanguageScheme = "applanguage:";

    string mPath;

    #endregion Fields
    }

public class UrlList
    :   List<IUrl>
    {
    public UrlList()
        {
        }

    public UrlList(IEnumerable<string> paths)
        : base(paths.Select(p => (IUrl) new Url(p)))
        {
        }

    public void AddUnique(IUrl url)
        {
        if (!Contains(url))
            Add(url);
        }
    }

public enum FileTreeOperation
    {
    TopLevel,
    Recursive
    }

public class FileSystem
    {
    public static readonly FileSystem Shared = new FileSystem();

    public UrlList CollectFiles(IUrl root, string patterns, FileTreeOperation operation, int flags)
        {
        UrlList files = new UrlList();

        if (root.DoesDirectoryExist())
            {
            foreach (string pattern in patterns.Split(';'))
                files.AddRange(new UrlList(Directory.GetFiles(root.ToFileSystemPath(), pattern, ToSearchOption(operation))));
            }

        return files;
        }

    public void CollectFolders(IUrl root, UrlList folders, string pattern, FileTreeOperation operation)
        {
        if (root.DoesDirectoryExist())
            folders.AddRange(new UrlList(Directory.GetDirectories(root.ToFileSystemPath(), pattern, ToSearchOption(operation))));
        }

    static SearchOption ToSearchOption(FileTreeOperation operation)
        {
        return operation == FileTreeOperation.Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
        }
    }
}
