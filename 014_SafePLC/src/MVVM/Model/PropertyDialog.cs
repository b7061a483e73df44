/*
 * A string property that is edited through a dialog. It carries a folder path, library-file
 * settings and a key-to-data map of provided data definitions, all of which are serialized with
 * the property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
  [DataContract(IsReference = false)]
  internal class PropertyDialog : PropertyString
  {
    [DataMember]
    private string _pathToFolder = null;

    [DataMember]
    private string _dllPath = null;

    [DataMember]
    private string _dllFunction = null;

    [DataMember]
    private Dictionary<string, string> _providedDataDef = new Dictionary<string, string>();

    #region constructors/destructor

    public PropertyDialog()
    {
    }

    #endregion constructors/destructor

    #region properties
    public string PathToFolder
    {
      get { return _pathToFolder; }
      set
      {
        //I have to remove path from here
        String appPath = AppInfo.PathSettings.LibraryPath;
        // A relative library path is resolved against the executable's directory before it is
        // compared with the value.
        if (!Path.IsPathRooted(appPath))
        {
          appPath = Path.Combine(AppInfo.Paths.ExecutingDir, appPath);
        }

        // The comparison is case-sensitive and needs a separator right after the prefix. With the
        // library at C:\App\Lib, the value C:\App\Lib\Icons is stored as Icons, while C:\App\LibX
        // is kept as given.
        if (value.IndexOf(appPath, StringComparison.InvariantCulture) == 0
          && value.Length > appPath.Length
          && (value[appPath.Length] == Path.DirectorySeparatorChar || value[appPath.Length] == Path.AltDirectorySeparatorChar))
        {
          value = value.Substring(appPath.Length + 1);
        }

        // Undo records a change only when the value, after stripping, differs from the stored one.
        if (_pathToFolder == value) { return; }
        Core.UndoFw.Undo.OnChangingField(this, "_pathToFolder", _pathToFolder, value, MakeDocumentDirty, MakeCompilationDirty);
        _pathToFolder = value;
      }
    }

    public string DllPath
    {
      get { return _dllPath; }
      set
      {
        _dllPath = value;
      }
    }

    public string DllFunction
    {
      get { return _dllFunction; }
      set
      {
        _dllFunction = value;
      }
    }

    public override string ValueString
    {
      // The grid shows the localized value followed by "...". Writes through ValueString are
      // ignored.
      get { return Core.LocalizationMgr.GetString(base.ValueString, true) + "..."; }
      set
      {
      }
    }

    public Dictionary<string, string> ProvidedDataDef
    {
      get { return _providedDataDef; }
    }
    #endregion properties

    #region methods

    public void AddProvidedDataDef(string key, string data)
    {
      // Null or empty keys are rejected, and a duplicate key makes Dictionary.Add throw.
      if (string.IsNullOrEmpty(key))
      {
        throw new ArgumentNullException(key);
      }
      _providedDataDef.Add(key, data);
    }

    #endregion methods
  }
}
