using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core
{
  /// <summary>
  /// Runs a property dialog implemented by a static function in an external DLL and records its
  /// changes as one undo batch.
  /// </summary>
  internal class PropertyDialogHelper
  {
    private readonly ElementObjectVM _owner;
    private readonly string _dialogTitle;
    private readonly ImageSource _dialogIcon;
    private readonly Dictionary<string, string> _providedDataDef;
    private Dictionary<string, object> _providedData;
    private readonly string _dllPath;
    private readonly string _dllFunction;
    private MethodInfo _methodInfo;

    public Dictionary<string, object> ProvidedData
    {
      get
      {
        // Built once on first access, which also creates the dialog window.
        return _providedData ?? (_providedData = FillProvidedData());
      }
    }

    private MethodInfo MethodInfo
    {
      get
      {
        // Only a found method is cached; a failed load is retried on the next access.
        if (_methodInfo == null)
        {
          string returnMsgText = "";
          _methodInfo = BaseFunction.LoadDllFunction(_dllPath, _dllFunction, null, ref returnMsgText);
        }
        return _methodInfo;
      }
    }

    public PropertyDialogHelper(Dictionary<string, string> providedDataDef, ElementObjectVM owner, string propId, string dialogTitle, ImageSource dialogIcon)
    {
      _providedDataDef = providedDataDef;
      _owner = owner;
      _dialogTitle = dialogTitle;
      _dialogIcon = dialogIcon;
      _dllPath = ((PropertyDialog) owner.ModelAsElementObjectM.Property(propId)).DllPath;
      _dllFunction = ((PropertyDialog) owner.ModelAsElementObjectM.Property(propId)).DllFunction;
    }

    public void ShowDialog()
    {
      // The batch is opened before the call so every change made inside the dialog lands in the
      // same undo step.
      if (MethodInfo == null)
      {
        return;
      }
      DialogOnOpened();
      // The function receives the ProvidedData dictionary as its only argument and must return a
      // boxed bool.
      object result;
      try
      {
        result = MethodInfo.Invoke(null, new object[] { ProvidedData });
        if (result != null && !(result is bool?))
        {
          throw new NotSupportedException("Method from dll must return Nullable<bool> type!");
        }
      }
      catch
      {
        DialogOnClosed(false);
        throw;
      }
      DialogOnClosed((bool?)result);
    }

    private Window GetWindow()
    {
      Window win = SafePlcApi.Current.WindowProvider.GetWindow();
      win.Owner = Application.Current.MainWindow;
      win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      win.Title = _dialogTitle;
      win.Icon = _dialogIcon;
      win.SizeToContent = SizeToContent.WidthAndHeight;
      win.MinWidth = 350;
      win.MinHeight = 300;
      return win;
    }

    private void DialogOnOpened()
    {
      Undo.BeginCommandBatch("IDS_Undo_Changes_In_Dialog");
    }

    private void DialogOnClosed(bool? result)
    {
      bool somethingWasRecorded = Undo.EndCommandBatch();
      // Anything other than true counts as cancel. Recorded changes are undone and the redo stack
      // is cleared, so they cannot be reapplied.
      if (result != true)
      {
        if (somethingWasRecorded) UndoRoot.Current.UndoAndClearRedo();
      }
    }

    private Dictionary<string, object> FillProvidedData()
    {
      var data = new Dictionary<string, object>
      {
        { "Window", GetWindow() },
        { "Culture", SafePlcApi.Current.LocalizationMgr.CurrentCultureName }
      };
      foreach (var provData in _providedDataDef)
      {
        // A value in braces, e.g. "{A.B}", is the property path "A.B" and is passed as a wrapper
        // bound to the resolved target, or null if it is not found. Any other value is passed as a
        // literal string. The keys "Window" and "Culture" are already taken, and Add throws on a
        // duplicate.
        if (provData.Value.StartsWith("{") && provData.Value.EndsWith("}"))
        {
          ElementObjectVM target;
          BaseProperty prop = _owner.GetPropertyFromPropertyPath(provData.Value.Substring(1, provData.Value.Length - 2), out target);
          data.Add(provData.Key, prop != null ? prop.GetWrapper(target) : null);
        }
        else
        {
          data.Add(provData.Key, provData.Value);
        }
      }
      return data;
    }
  }
}
