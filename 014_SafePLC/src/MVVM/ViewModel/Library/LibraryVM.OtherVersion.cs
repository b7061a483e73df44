using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Messaging;
using SafePLC.Core.ProjectComments.DataRepresentation;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Exceptions;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLCBase.Core.Utilities;
using Xceed.Wpf.Toolkit;
using Parser = SafePLC.Core.XamlParser.Parser;
using Strings = SafePLC.Resources.Strings;

namespace SafePLC.MVVM.ViewModel.Library
{
  /// <summary>
  /// inside of Libarary window only one object can be selected
  /// </summary>
  internal class LibraryVM : ViewModelUndo, ILibraryVM
  {
    #region Fields

    private string _usedDeviceGroup;
    private LibraryObjectVM _currentSelectedObjectVM;
    private FrameworkElement _descriptionContent;
    private bool _enabledUpdating = true;

    private readonly ObservableDictionary<SchemeTypeM, ObservableCollection<LibraryObjectVM>> _schemesRootLibObjects =
      new ObservableDictionary<SchemeTypeM, ObservableCollection<LibraryObjectVM>>();
    #endregion

    #region Constructors

    public LibraryVM()
    {
      InitRootObjectVMs(null);
    }
    #endregion

    #region Properties
    public bool EnabledUpdating
    {
      get{ return _enabledUpdating; }
      set
      {
        if (_enabledUpdating != value)
        {
          // The field is named by a string for undo, so a rename has to update this string too.
          Undo.OnChangingField(this, "_enabledUpdating", _enabledUpdating, value);
          _enabledUpdating = value;
        }
      }
    }
    public string UsedDeviceGroup
    {
      get { return _usedDeviceGroup; }
      set { _usedDeviceGroup = value; }
    }
    public LibraryObjectVM CurrentSelectedObjectVM
    {
      get { return _currentSelectedObjectVM; }
      set
      {
        // Setting the same object again raises no notifications.
        if (_currentSelectedObjectVM == value)
          return;

        _currentSelectedObjectVM = value;
        // These properties are all derived from the selected object and must be refreshed with it.
        RaisePropertyChanged("CurrentComboSelectedItem");
        RaisePropertyChanged("CurrentSelectedObjectVM");
        RaisePropertyChanged("IsSelectionComboVisible");
        RaisePropertyChanged("SelectionComboTitle");
      }
    }
    public ObservableDictionary<SchemeTypeM, ObservableCollection<LibraryObjectVM>> SchemesRootLibObjects
    {
      get { return _schemesRootLibObjects; }
    }
    public FrameworkElement DescriptionContent
    {
      get { return _descriptionContent; }
      private set
      {
        _descriptionContent = value;
        RaisePropertyChanged("DescriptionContent");
        RaisePropertyChanged("ShowDescriptionContent");
      }
    }
    #endregion

    #region ILibraryVM properties

    public LibraryProvider LibraryProvider
    {
      get { return SafePlcApi.Current.LibraryProvider; }
    }
    public bool ShowDescriptionContent
    {
      get { return DescriptionContent != null; }
    }
    public string RootPath
    {
      get { return LibraryProvider.LibrarySystem.RootPath; }
    }
    public bool IsSelectionComboVisible
    {
      get { return CurrentSelectedObjectVM is LibraryComboFolderVM; }
    }
    public string SelectionComboTitle
    {
      get
      {
        var comboVM = CurrentSelectedObjectVM as LibraryComboFolderVM;
        // Placeholder only. IsSelectionComboVisible is false in exactly this case.
        if (comboVM == null)
          return "Should not visible";
        return comboVM.ComboTitle;
      }
    }
    public LibraryObjectVM CurrentComboSelectedItem
    {
      get
      {
        var comboVM = CurrentSelectedObjectVM as LibraryComboFolderVM;
        return comboVM == null ? null : comboVM.CurrentItem;
      }
      set
      {
        var comboVM = CurrentSelectedObjectVM as LibraryComboFolderVM;
        // Ignored when the selection is not a combo folder.
        if (comboVM != null)
          comboVM.CurrentItem = value;
      }
    }
    #endregion

    #region ILibraryVM methods

    public void UpdateView(ResourceCheckerM masterResChecker, ResourceCheckerM logTreeResChecker, string masterLogicalType,
      IEnumerable<string> supportedLogChildrenOfMaster)
    {
      // While updating is disabled, visibility and requirement flags keep their values from the
      // last filtering.
      if (!EnabledUpdating)
        return;

      FilterObjects(masterResChecker, logTreeResChecker, masterLogicalType, supportedLogChildrenOfMaster);
    }
    public void OnLanguageChanged()
    {
      RaisePropertyChanged("Name");
      // Folders are included but combo folders are not, because returnComboFolders keeps its
      // default of false.
      IEnumerable<LibraryObjectVM> allVMs = GetAllLibraryObjectsVMs(SchemeTypeM.NotDefined, true);
      foreach (LibraryObjectVM libVM in allVMs)
      {
        libVM.OnLanguageChanged();
      }
    }

    /// <summary>
    /// Lazy iterator. Filtering on NotDefined yields every scheme. Roots and descendants are
    /// filtered one by one, so the children of an excluded folder are still returned.
    /// </summary>
    public IEnumerable<LibraryObjectVM> GetAllLibraryObjectsVMs(
      SchemeTypeM filterSchemeType = SchemeTypeM.NotDefined, bool returnFolders = false, bool returnComboFolders = false)
    {
      if (SchemesRootLibObjects == null)
        yield break;

      var pairs = SchemesRootLibObjects.Where(pair => filterSchemeType == SchemeTypeM.NotDefined || pair.Key == filterSchemeType);
      foreach (var pair in pairs)
      {
        ObservableCollection<LibraryObjectVM> libObjVMs = pair.Value;
        foreach (var libObjVM in libObjVMs)
        {
          if ((libObjVM.IsFolder == false || returnFolders) && (libObjVM.IsComboFolder == false || returnComboFolders))
            yield return libObjVM;

          foreach (LibraryObjectVM childObjVM in libObjVM.GetDescendants())
          {
            if ((childObjVM.IsFolder == false || returnFolders) && (childObjVM.IsComboFolder == false || returnComboFolders))
              yield return childObjVM;
          }
        }
      }
    }
    public void OnLibraryObjectDeleted(LibraryObject deletedLibObject)
    {
      IEnumerable<LibraryObjectVM> delLibObjVMs = GetAllLibraryObjectsVMs().Where(obj => obj.LibObject == deletedLibObject);
      // ToArray takes a snapshot before DeleteMe changes the tree, because the query is lazy.
      foreach (LibraryObjectVM libObjVM in delLibObjVMs.ToArray())
      {
        // When DeleteMe returns false, the entry is removed directly from every scheme's root
        // collection instead.
        if (libObjVM.DeleteMe() == false)
        {
          foreach (var schemeLibVMsPair in SchemesRootLibObjects.Values.ToArray())
          {
            IEnumerable<LibraryObjectVM> rootElems = schemeLibVMsPair.Where(obj => obj.LibObject == deletedLibObject);
            foreach (LibraryObjectVM rootLibObjVM in rootElems.ToArray())
            {
              schemeLibVMsPair.Remove(rootLibObjVM);
            }
          }
        }
      }
    }
    public IEnumerable<LibraryObjectVM> ReloadUserStoredObjects(Type forStoredObjectType)
    {
      // The library system is reloaded first, so CreateStoredObjectsVM reads the fresh
      // LibDictionary.
      LibraryProvider.LibrarySystem.ReloadUserStoredObjects();
      // This query is lazy. The returned sequence walks the tree again each time the caller
      // enumerates it.
      IEnumerable<LibraryObjectVM> userStoredFolders = GetAllLibraryObjectsVMs(SchemeTypeM.NotDefined, true)
        .Where(libObj => libObj.UserStoredFolderType != null && libObj.UserStoredFolderType == forStoredObjectType);

      foreach (LibraryObjectVM userStoredFolder in userStoredFolders)
      {
        // Children is copied first, so the loop does not depend on DeleteMe leaving the collection
        // unchanged.
        foreach (var childVM in userStoredFolder.Children.ToArray())
        {
          childVM.DeleteMe();
        }
        var newChildren = new List<LibraryObjectVM>();
        LibraryObjectVM.CreateStoredObjectsVM(userStoredFolder.UserStoredFolderType,
          LibraryProvider.LibrarySystem.LibDictionary, newChildren, true, userStoredFolder);
        userStoredFolder.AddChildren(newChildren.ToArray());
      }
      return userStoredFolders;
    }
    public FrameworkElement GetDescriptionContent(string path)
    {
      ILibrarySystem libSys = SafePlcApi.Current.LibraryProvider.LibrarySystem;
      if (libSys == null)
        return null;
      var errorMessage = "";
      FrameworkElement parsedXaml = libSys.ParseXaml<FrameworkElement>(path, ref errorMessage);
      // An empty errorMessage means success. Otherwise the message is shown and the parse result
      // is still returned.
      if (errorMessage != "")
      {
        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(errorMessage);
      }
      return parsedXaml;
    }

    #region Titles for project description

    public IEnumerable<LibraryElement> GetAllTitles()
    {
      // Returns null when there is no provider, but an empty sequence when the titles folder is
      // missing. Only LibraryElement children are returned.
      if (LibraryProvider == null)
        return null;

      if(!LibraryProvider.ContainsLibraryObjectId("ID_Titles"))
        return Enumerable.Empty<LibraryElement>();

      var titlesLibFolder = LibraryProvider.GetLibraryObject("ID_Titles") as LibraryFolder;
      if(titlesLibFolder != null)
       return titlesLibFolder.Children.OfType<LibraryElement>();
      return Enumerable.Empty<LibraryElement>();
    }

    public Dictionary<String,String> GetAllConnectorTypes()
    {
      // Returns null when there is no provider, no root folder or no connector type definition.
      if (LibraryProvider == null)
        return null;

      var root = LibraryProvider.LibrarySystem.RootObject as LibraryFolder;
      if (root == null)
        return null;

      BaseProperty pd;
      if (!root.PropertyDefinitions.TryGetValue("IDP_Connector_Type", out pd))
        return null;
      
      // A direct cast, so a definition that is not a PropertyEnum throws InvalidCastException.
      var pe = (PropertyEnum) pd;
      return pe.GetAllListedValues();
    }

    #endregion


    public void SetDescriptionContent(FrameworkElement content, bool clearSelSet)
    {
      if (clearSelSet)
        SafePlcApi.Current.MainVM.DocVM.ClearSelSet();
      DescriptionContent = content;
    }
    public void OnLibraryObjectSelectionChanged(LibraryObjectVM o)
    {
      if (o.IsSelected)
      {
        //avoid scheme dropping on document if singleplug (not IO) is selected
        bool onlyOneInTerminSelected = MainVM.Singleton.DocVM.SelectionSet.OfType<LogicalTerminalInVM>().Count() != 1;
        // clearSelection is false when exactly one input or exactly one output terminal is
        // selected, so that selection survives. For example, one input terminal and no output
        // terminal gives false && true, which is false.
        bool onlyOneOutTerminSelected = !(MainVM.Singleton.DocVM.SelectionSet.OfType<LogicalTerminalOutVM>().Count() == 1);
        bool clearSelection = onlyOneInTerminSelected  && onlyOneOutTerminSelected;

        if (o.DescriptionContent == null)
        {
          // For a stored group, the user groups directory is tried before the example groups
          // directory, with a file name of the form desc_<Name>_EN.xml. The suffix does not always
          // match the culture: pt-BR uses PT, zh-CN uses CN and ja-JP uses JP. For any other
          // culture, or when no file exists, nothing is set and the previous description stays
          // shown.
          if(o.Id.Contains("IDE_StoredGroup_")) //group description
          {
            //show example description
            if (SafePlcApi.Current.LocalizationMgr.CurrentCultureName == "en-US")//english
            {
              if (System.IO.File.Exists(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_EN.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_EN.xml"), clearSelection);
              }
              else if (System.IO.File.Exists(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_EN.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_EN.xml"), clearSelection);
              }
            } 
            if (SafePlcApi.Current.LocalizationMgr.CurrentCultureName == "de-DE")//german
            {
              if (System.IO.File.Exists(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_DE.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_DE.xml"), clearSelection);
              }
              else if (System.IO.File.Exists(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_DE.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_DE.xml"), clearSelection);
              }
            }
            if (SafePlcApi.Current.LocalizationMgr.CurrentCultureName == "es-ES")//spanish
            {
              if (System.IO.File.Exists(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_ES.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_ES.xml"), clearSelection);
              }
              else if (System.IO.File.Exists(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_ES.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_ES.xml"), clearSelection);
              }
            }
            if (SafePlcApi.Current.LocalizationMgr.CurrentCultureName == "pt-BR")//portuguese
            {
              if (System.IO.File.Exists(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_PT.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_PT.xml"), clearSelection);
              }
              else if (System.IO.File.Exists(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_PT.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_PT.xml"), clearSelection);
              }
            }
            if (SafePlcApi.Current.LocalizationMgr.CurrentCultureName == "zh-CN")//chinese
            {
              if (System.IO.File.Exists(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_CN.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_CN.xml"), clearSelection);
              }
              else if (System.IO.File.Exists(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_CN.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_CN.xml"), clearSelection);
              }
            }
            if (SafePlcApi.Current.LocalizationMgr.CurrentCultureName == "ja-JP")//japanese
            {
              if (System.IO.File.Exists(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_JP.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultUserGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_JP.xml"), clearSelection);
              }
              else if (System.IO.File.Exists(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_JP.xml"))
              {
                SetDescriptionContent(GetDescriptionContent(AppInfo.Paths.DefaultExampleGroupsDir + @"\" + o.Name + @"\desc_" + o.Name + "_JP.xml"), clearSelection);
              }
            }          
          }
        }
        else
          SetDescriptionContent(o.DescriptionContent, clearSelection);

        // Set only on selection. Deselecting clears the description but keeps the current object.
        CurrentSelectedObjectVM = o;
      }
      else
      {
        SetDescriptionContent(null, false);
      }
    }
    public LibraryObjectVM GetLibraryObject(string id)
    {
      LibraryObject libElem = LibraryProvider.GetLibraryObject(id);
      if (libElem != null)
      {
        // A new view model with no parent on every call. It is not part of the displayed tree.
        var libObjVM = new LibraryObjectVM(libElem, null);
        return libObjVM;
      }
      return null;
    }

    public void OnLibraryForSchemeIsJustShowed(SchemeTypeM schemeType)
    {
      var selectedOFS = FindSelectedObjectForScheme(schemeType);
      // Becomes null when nothing in that scheme is selected.
      CurrentSelectedObjectVM = selectedOFS;
    }
    #endregion

    #region Local methods

    public void OnDeviceGroupChanged(string newDeviceGroup)
    {
      // The roots are rebuilt only when the group actually changes.
      if (UsedDeviceGroup != newDeviceGroup)
      {
        InitRootObjectVMs(newDeviceGroup);
        RaisePropertyChanged("SchemesRootLibObjects");
      }
    }
    public void OnLibrarySystemChanged()
    {
      InitRootObjectVMs(null);
      RaisePropertyChanged("SchemesRootLibObjects");
    }
    /// <summary>
    /// A null deviceGroupId makes sure DeviceGroupSetting names an existing group, falling back to
    /// the first definition. Structures are still filtered with null here.
    /// </summary>
    private void InitRootObjectVMs(string deviceGroupId)
    {
      if (deviceGroupId == null)
      {
        if (LibraryProvider.DeviceGroupDefinitions == null)
          return;

        if (!LibraryProvider.DeviceGroupDefinitions.Any(dg => dg.Id == PropertiesProvider.DeviceGroupSetting) &&
            LibraryProvider.DeviceGroupDefinitions.FirstOrDefault() != null)
        {
          PropertiesProvider.DeviceGroupSetting = LibraryProvider.DeviceGroupDefinitions.FirstOrDefault().Id;
        }
      }
      // Set before the library checks, so a later OnDeviceGroupChanged with the same group does
      // not rebuild even if this call returned early.
      UsedDeviceGroup = deviceGroupId;

      if (LibraryProvider.LibrarySystem == null ||
          LibraryProvider.LibrarySystem.LibraryStructures == null)
        return;

      var schemeStructures = new List<LibraryStructure>();
      foreach (SchemeTypeM schemeType in Utils.GetValuesOfEnum<SchemeTypeM>())
      {
        // NotDefined means "all schemes" in GetAllLibraryObjectsVMs and is never a key of its own.
        if (schemeType == SchemeTypeM.NotDefined)
          continue;
       schemeStructures.AddRange(LibraryProvider.LibrarySystem.LibraryStructures.Structures.Where(
         s => s.CheckForFilter(schemeType, deviceGroupId) && !schemeStructures.Contains(s)).ToList());
      }

      // Cleared only after the structures are collected. If the library system is missing, the old
      // roots remain.
      _schemesRootLibObjects.Clear();
      foreach (LibraryStructure structure in schemeStructures)
      {
        // Each structure is filed under the first scheme of its filter. Structures sharing that
        // scheme are appended to one collection.
        SchemeTypeM schemeType = structure.SchemeFilter.First();
        var libVMs = new ObservableCollection<LibraryObjectVM>();
        LibraryObjectVM.CreateFromStructure(structure.RootFolder, null, schemeType, libVMs,LibraryProvider.LibrarySystem.LibDictionary);
        if (_schemesRootLibObjects.ContainsKey(schemeType))
        {
          foreach (LibraryObjectVM t in libVMs)
          {
            _schemesRootLibObjects[schemeType].Add(t);
          }
        }
        else
        {
          _schemesRootLibObjects.Add(schemeType, libVMs);
        }
      }
    }
    private void FilterObjects(ResourceCheckerM masterResChecker, ResourceCheckerM logTreeResChecker, string masterLogicalType,
      IEnumerable<string> supportedLogChildrenOfMaster)
    {
      IEnumerable<LibraryObjectVM> allSchemesVMs = GetAllLibraryObjectsVMs();

      foreach (LibraryObjectVM libVM in allSchemesVMs)
      {
        LibraryObject libObj = libVM.LibObject;
        // A null supportedLogChildrenOfMaster makes everything visible and, through the
        // short-circuit, keeps the last clause from ever calling Any on null.
        bool isVisible = supportedLogChildrenOfMaster == null || libObj.HasAnyLogicalType(supportedLogChildrenOfMaster) ||
                         libObj.CanBeMasterDevice() ||
                         (libObj.LogicalTypes != null && libObj.LogicalTypes.Any(Constants.IsFunctionalBlock)) ||
                         (libObj.LogicalTypes != null && libObj.LogicalTypes.Any(Constants.IsStoredObject)) ||
                         supportedLogChildrenOfMaster.Any(logC => logC.Contains("SDBusGroupPeripheral") && libObj.ContainsAnyLogicalType("SDBusElement"));

        var meetRequirements = true;
        var libLogE = libObj as LibraryLogicalElement;
        // Only logical elements are checked against resources; other objects keep MeetRequirements
        // true.
        if (isVisible && libLogE != null)
        {
          bool? canBeEnabled = CheckRequirements(libLogE, masterResChecker, logTreeResChecker, masterLogicalType);
          if (canBeEnabled == null)
          {
            isVisible = false;
            meetRequirements = false;
          }
          else
          {
            meetRequirements = (bool) canBeEnabled;
          }
        }
        libVM.IsVisible = isVisible;
        libVM.MeetRequirements = (meetRequirements);
      }
    }
    /// <summary>
    /// Returns null when a required resource is missing, or must be connected at drop but has no
    /// owner user slots; the caller then hides the entry. Returns false when the resource exists
    /// but lacks free slots, so the entry stays visible but is marked as not meeting requirements.
    /// Returns true otherwise.
    /// </summary>
    private static bool? CheckRequirements(LibraryLogicalElement libLogE, ResourceCheckerM masterResChecker, ResourceCheckerM logTreeResChecker,
      string masterLogicalType)
    {
      IEnumerable<LibraryRequirement> libElRequirements = libLogE.GetAllMyAndChildrenRequirements();
      var stackableReqs = new List<LibraryRequirement>();
      foreach (LibraryRequirement libReq in libElRequirements)
      {
        // Requirements with the same ResourceName and Type and no NumberPropertyId are merged
        // through AddNewSlots, so their slots are checked together rather than one by one.
        LibraryRequirement approp = stackableReqs.FirstOrDefault(req => req.ResourceName == libReq.ResourceName && req.Type == libReq.Type);
        if (approp != null && string.IsNullOrEmpty(approp.NumberPropertyId) && string.IsNullOrEmpty(libReq.NumberPropertyId))
        {
          approp.AddNewSlots(libReq.Number);
        }
        else
        {
          // Only clones go into stackableReqs, so AddNewSlots never changes the library's own
          // requirement objects.
          stackableReqs.Add((LibraryRequirement) libReq.Clone());
        }
      }
      // A requirement is left out if it only consumes, is excluded from library filtering, is
      // limited to other master logical types, or depends on a number or enabled property, since
      // those need property values the library does not have.
      var reqsToCheck = stackableReqs.Where(
        req =>
          req.OnlyConsume == false &&
          req.IgnoreInLibraryFiltering == false &&
          (!req.OnlyForMasterLogTypes.Any() || req.OnlyForMasterLogTypes.Contains(masterLogicalType)) &&
          string.IsNullOrEmpty(req.NumberPropertyId) &&
          string.IsNullOrEmpty(req.EnabledPropertyId));

      foreach (LibraryRequirement libReq in reqsToCheck)
      {
        ResourceCheckerM resChecker = libReq.CheckOnRootLogicalTree ? logTreeResChecker : masterResChecker;
        // A missing checker skips the requirement instead of failing it.
        if (resChecker == null)
          continue;

        bool containsResource = resChecker.ContainsResource(libReq.ResourceName, libReq.Type);
        // Also looks for the typed form of the resource, e.g. Type "In" with
        // ElementTypeForConnectors "X" looks up "In{X}".
        bool containsTypeRefResource = libLogE.ElementTypeForConnectors != null &&
                                       resChecker.ContainsResource(libReq.ResourceName, libReq.Type + "{" + libLogE.ElementTypeForConnectors + "}");
        if (containsResource || containsTypeRefResource)
        {
          ResourceCheckerM.Resource resInDictionary = resChecker.GetResource(libReq.ResourceName);
          if (libReq.MustBeConnectedAtDrop && !resInDictionary.OwnerUserSlots.Any())
            return null; // @SelectItemForCreatingConnection

          if ((containsResource && !resChecker.HasResourceFreeSlots(libReq.ResourceName, libReq.Type, libReq.Number, requireOnlyIfResourceExists: libReq.OnlyIfResourceExists))
            || (containsTypeRefResource && !resChecker.HasResourceFreeSlots(libReq.ResourceName, libReq.Type + "{" + libLogE.ElementTypeForConnectors + "}", libReq.Number, requireOnlyIfResourceExists: libReq.OnlyIfResourceExists))
            )
            return false; //@CanBeEnabled
        }
        else
        {
          // An optional requirement whose resource is absent is not an error.
          if (libReq.OnlyIfResourceExists)
            continue;

          return null; // @SelectItemForCreatingConnection
        }
      }
      return true; //@CanBeEnabled
    }
    private LibraryObjectVM FindSelectedObjectForScheme(SchemeTypeM schemeType)
    {
      IEnumerable<LibraryObjectVM> objVMsWithScheme = GetAllLibraryObjectsVMs(schemeType, true);
      // Folders are searched but combo folders are not. The first selected entry wins.
      return objVMsWithScheme.FirstOrDefault(libObjVM => libObjVM.IsSelected);
    }
    #endregion
  }
}
