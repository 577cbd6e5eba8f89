// Stands in for the registry classes of the maker's TELTATRO.CoreKit library; hands on to Microsoft.Win32.Registry.
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Win32;

#endregion (Using directives)

namespace TELTATRO.CoreKit
{
public class PropertyPath
    :   List<string>
    {
    }

public class Registry
    :   IDisposable
    {
    #region Construction

    public Registry(PropertyPath path)
        : this(RegistryKey.OpenBaseKey((RegistryHive) Enum.Parse(typeof(RegistryHive), path[0]), RegistryView.Default)
                          .OpenSubKey(string.Join("\\", path.Skip(1))))
        {
        }

    protected Registry(RegistryKey key)
        {
        mKey = key;
        }

    public void Dispose()
        {
        if (mKey != null)
            mKey.Close();
        }

    #endregion Construction

    #region Methods

    public static IUrl GetTorbeTraApplicationPath(string application)
        {
        PropertyPath pp = new PropertyPath { "CurrentUser", "Software", "TorbeTra Software", application };

        using (var registry = new Registry(pp))
            return new Url(registry.GetValue("ApplicationPath"));
        }

    public string[] GetValueNames()
        {
        return mKey == null ? new string[0] : mKey.GetValueNames();
        }

    public bool GetBool(string name, bool defaultValue)
        {
        string value = GetValue(name);
        bool result;

        if (value == null)
            return defaultValue;

        return bool.TryParse(value, out result) ? result : Value.GetIntValue(value, 0) != 0;
        }

    public string[] GetStringList()
        {
        var list = new List<string>();
        string value;

        while ((value = GetValue((list.Count + 1).ToString())) != null)
            list.Add(value);

        return list.ToArray();
        }

    string GetValue(string name)
        {
        return mKey == null ? null : mKey.GetValue(name)?.ToString();
        }

    #endregion Methods

    #region Fields

    internal RegistryKey mKey;

    #endregion Fields
    }

public class ReadOnlyRegistry
    :   Registry
    {
    public ReadOnlyRegistry(PropertyPath path)
        : base(path)
        {
        }

    public ReadOnlyRegistry(Registry parent, string subKey)
        : base(parent.mKey == null ? null : parent.mKey.OpenSubKey(subKey))
        {
        }
    }

public static class Value
    {
    public static int GetIntValue(string s, int defaultValue)
        {
        int result;

        return int.TryParse(s, out result) ? result : defaultValue;
        }
    }
}
