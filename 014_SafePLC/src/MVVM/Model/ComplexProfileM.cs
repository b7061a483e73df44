/*
 * Captures a logical device, together with the sheets it owns in the terminal, wiring, functional
 * and fast-channel schemes, as one self-contained copy that can be exported to a library as a
 * profile. The constructor deep-copies the device and those sheets through a single CloneMgr and
 * points each copied sheet at the copied device. Name, icon, library id, locking, passwords and
 * hiding are all forwarded to the copied device, so the profile holds none of that state itself.
 * Clone and BeforeSave both walk the device and then the four sheet lists in the same fixed order.
 */
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Printing;

namespace SafePLC.MVVM.Model
{
  [DataContract(IsReference = false)]
  internal class ComplexProfileM : IHasLibraryObject, ILibExportableObjectM, ICloneableObj, ILockableObjectM
  {
    [DataMember]
    private LogicalDeviceM _complexDevice;
    /// <summary>
    /// Filled by the constructor with sheet copies whose Owner is set to _complexDevice, not to the
    /// source device.
    /// </summary>
    [DataMember]
    private List<SheetM> _terminalSheets = new List<SheetM>();
    [DataMember]
    private List<SheetM> _wiringSheets = new List<SheetM>();
    [DataMember]
    private List<SheetM> _functionalSheets = new List<SheetM>();
    [DataMember]
    private List<SheetM> _fastChannelSheets = new List<SheetM>();
    public LogicalDeviceM ComplexDevice { get { return _complexDevice; } }
    public IEnumerable<SheetM> TerminalSheets { get { return _terminalSheets; } }
    public IEnumerable<SheetM> WiringSheets { get { return _wiringSheets; } }
    public IEnumerable<SheetM> FunctionalSheets { get { return _functionalSheets; } }
    public IEnumerable<SheetM> FastChannelSheets { get { return _fastChannelSheets; } }
    #region lockable object implementation
    public string Name
    {
      get { return _complexDevice.Name; }
      set { _complexDevice.Name = value; }
    }
    public bool IsCreatingFromStoredObject { get { return _complexDevice.IsCreatingFromStoredObject; } set { _complexDevice.IsCreatingFromStoredObject = value; } }
    #endregion lockable object implementation

    public bool CanExportToLibrary { get { return true; } }

    #region IHasCutomIcon
    public string CustomIconName { get { return _complexDevice.CustomIconName; } set { _complexDevice.CustomIconName = value; } }
    #endregion IHasCutomIcon

    #region IHasLibraryObject
    public string CreatedFromLibStoredObjectId { get { return _complexDevice.CreatedFromLibStoredObjectId; } set { _complexDevice.CreatedFromLibStoredObjectId = value; } }
    #endregion
    public ComplexProfileM(LogicalDeviceM complexDevice, VisualTreeM visualTree)
    {
      // First throws InvalidOperationException when the device has no visual item with a Network
      // drop target. The connectors of the first such item are collected so that the copy leaves
      // them out.
      VisualItemM networkConnector = complexDevice.VisualItemsM.First(visChild => visChild.DropTarget == SchemeTypeM.Network);
      var networkConnectors = networkConnector.GetAllVisualConnectors().ToList();
      // The filter drops title items and those network connectors. The same manager is reused for
      // the sheets below, so the filter applies to their copies as well.
      CloneMgr mgrComplexDevice = new CloneMgr(null, true) { CloneFilter = obj => !(obj is VisualTitleItemM) && !networkConnectors.Contains(obj) };
      _complexDevice = (LogicalDeviceM)mgrComplexDevice.Clone(complexDevice);
      //only for schemes that has a sheet part of this device
      foreach (var scheme in visualTree.ChildrenM.OfType<SchemeM>().Where(sch => sch.SchemeTypeM == SchemeTypeM.Terminal || sch.SchemeTypeM == SchemeTypeM.Wiring || sch.SchemeTypeM == SchemeTypeM.Functional || sch.SchemeTypeM == SchemeTypeM.FastChannel))
      {
        IList<SheetM> sheetList = null;
        // The Where clause above lets through only the four scheme types this switch handles, so
        // sheetList is set for every scheme that reaches it.
        switch (scheme.SchemeTypeM)
        {
          case SchemeTypeM.Terminal:
            sheetList = _terminalSheets;
            break;
          case SchemeTypeM.Wiring:
            sheetList = _wiringSheets;
            break;
          case SchemeTypeM.Functional:
            sheetList = _functionalSheets;
            break;
          case SchemeTypeM.FastChannel:
            sheetList = _fastChannelSheets;
            break;
        }
        if (sheetList != null)
        {
          // Only sheets whose Owner is the source device passed in are copied; sheets of other
          // devices in the same scheme are ignored.
          foreach (SheetM sheet in scheme.ChildrenM.OfType<SheetM>().Where(sheet => sheet.Owner == complexDevice))
          {
            SheetM sheetClone = (SheetM)mgrComplexDevice.Clone(sheet);
            // Set explicitly so the copied sheet belongs to the copied device.
            sheetClone.Owner = _complexDevice;
            sheetList.Add(sheetClone);
          }
        }
      }
    }

    #region ILibExportableObjectM
    public Dictionary<string, List<Core.Interfaces.IBaseProperty>> GetDictionaryOfProperties()
    {
      // Callers receive null here, not an empty dictionary.
      return null;
    }

    public List<string> AddProperties(Dictionary<string, List<Core.Interfaces.IBaseProperty>> props)
    {
      return null;
    }

    public void ResetProperties()
    {
      return;
    }
    #endregion
    #region ICloneableObj
    public ICloneableObj Clone(CloneMgr mgr)
    {
      // MemberwiseClone copies references, so the copy would share the device and the four lists
      // with this profile. Each field is therefore replaced with a fresh instance below.
      ComplexProfileM cloned = (ComplexProfileM)MemberwiseClone();
      mgr.AddMap(this, cloned);
      cloned._complexDevice = (LogicalDeviceM)mgr.Clone(_complexDevice);
      cloned._terminalSheets = new List<SheetM>();
      foreach (var sheet in _terminalSheets)
      {
        var clonedSheet = (SheetM)mgr.Clone(sheet);
        // A null result from the manager is skipped, so a copied list can be shorter than the
        // source list.
        if (clonedSheet != null)
        {
          cloned._terminalSheets.Add(clonedSheet);
        }
      }
      cloned._wiringSheets = new List<SheetM>();
      foreach (var sheet in _wiringSheets)
      {
        var clonedSheet = (SheetM)mgr.Clone(sheet);
        if (clonedSheet != null)
        {
          cloned._wiringSheets.Add(clonedSheet);
        }
      }
      cloned._functionalSheets = new List<SheetM>();
      foreach (var sheet in _functionalSheets)
      {
        var clonedSheet = (SheetM)mgr.Clone(sheet);
        if (clonedSheet != null)
        {
          cloned._functionalSheets.Add(clonedSheet);
        }
      }
      cloned._fastChannelSheets = new List<SheetM>();
      foreach (var sheet in _fastChannelSheets)
      {
        var clonedSheet = (SheetM)mgr.Clone(sheet);
        if (clonedSheet != null)
        {
          cloned._fastChannelSheets.Add(clonedSheet);
        }
      }
      return cloned;
    }
    #endregion ICloneableObj

    #region IPersist
    public void MigrateExportableObjectByLibrary()
    {
      _complexDevice.MigrateExportableObjectByLibrary();
    }

    public void BeforeSave()
    {
      // The device is prepared first, then the sheets in terminal, wiring, functional and
      // fast-channel order.
      _complexDevice.BeforeSave();
      foreach (var sheet in _terminalSheets)
      {
        sheet.BeforeSave();
      }
      foreach (var sheet in _wiringSheets)
      {
        sheet.BeforeSave();
      }
      foreach (var sheet in _functionalSheets)
      {
        sheet.BeforeSave();
      }
      foreach (var sheet in _fastChannelSheets)
      {
        sheet.BeforeSave();
      }
    }
    #endregion

    #region ILibExportableObjectM
    public bool ExportToLibrary(out Type exportedLibraryType, bool forceToOverrideExisting = false)
    {
      // The out type is assigned before the export runs, so it is set whether or not the export
      // succeeds.
      exportedLibraryType = typeof(LibraryStoredProfile);
      return LibraryStoredProfile.ExportToLibrary(this, forceToOverrideExisting);
    }

    public LibraryObject GetDefinition()
    {
      return _complexDevice.GetDefinition();
    }
    #endregion ILibExportableObjectM

    /// <summary>
    /// Lock, password and hide state all live on the copied device; these methods only forward to
    /// it.
    /// </summary>
    public bool IsLocked()
    {
      return _complexDevice.IsLocked();
    }
    public void SetPassword(string newPassword, string lockedBy)
    {
      _complexDevice.SetPassword(newPassword, lockedBy);
    }

    public bool ValidatePassword(string password)
    {
      return _complexDevice.ValidatePassword(password);
    }

    public void ResetPassword()
    {
      _complexDevice.ResetPassword();
    }

    public bool IsHide()
    {
      return _complexDevice.IsHide();
    }

    public void SetHide(bool val)
    {
      _complexDevice.SetHide(val);
    }
    public void SetCustomIconForVisuals(string pathToFolder, string nameWithExt)
    {
      _complexDevice.SetCustomIconForVisuals(pathToFolder, nameWithExt);
    }
    #region properties
    /// <summary>
    /// Both values are read from the copied device and cannot be set through the profile.
    /// </summary>
    public System.DateTime LockedTime
    {
      get { return _complexDevice.LockedTime; }
    }
    public string LockedBy
    {
      get { return _complexDevice.LockedBy; }
    }
    #endregion properties
  }
}
