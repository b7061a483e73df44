/*
 * Runs a property dialog implemented by a static method in an external DLL and wraps its edits in
 * one undo batch. The constructor reads the DLL path and function name from the owner's
 * PropertyDialog property. ShowDialog loads the method lazily, opens the batch, invokes the method
 * with the provided-data dictionary and closes the batch. The batch's changes are reverted unless
 * the method returns true. The provided data holds a prepared owner window, the culture name and
 * caller-defined entries, where "{path}" values become property wrappers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core
{
    class PropertyDialogHelper
    {
        #region Private Members

        private readonly ElementObjectVM _owner;
        private readonly string _dialogTitle;
        private readonly ImageSource _dialogIcon;
        private readonly Dictionary<string, string> _providedDataDef;
        private Dictionary<string, object> _providedData;

        private readonly string _dllPath;
        private readonly string _dllFunction;
        /// <summary>
        /// Cached once loaded; a failed load leaves null, so the load is retried on the next
        /// access.
        /// </summary>
        private MethodInfo _methodInfo;

        #endregion

        #region Public Properties

        public Dictionary<string, object> ProvidedData
        {
            // Built on first access and reused, so later ShowDialog calls on this helper get the
            // same Window and wrappers.
            get { return _providedData ?? (_providedData = FillProvidedData()); }
        }
        
        #endregion

        #region Private Properties

        private MethodInfo MethodInfo
        {
            get
            {
                if(_methodInfo == null)
                {
                    string error = "";
                    // The error text is discarded; a null result makes ShowDialog return silently.
                    _methodInfo = BaseFunction.LoadDllFunction(_dllPath, _dllFunction, null, ref error);
                }
                return _methodInfo;
            }
        }

        #endregion

        #region Constructor

        public PropertyDialogHelper(Dictionary<string, string> providedDataDef, ElementObjectVM owner, string propId, string dialogTitle, ImageSource dialogIcon)
        {
            _providedDataDef = providedDataDef;
            _owner = owner;
            _dialogTitle = dialogTitle;
            _dialogIcon = dialogIcon;
            // The property under propId must be a PropertyDialog, otherwise the cast throws
            // InvalidCastException.
            _dllPath = ((PropertyDialog)owner.ModelAsElementObjectM.Property(propId)).DllPath;
            _dllFunction = ((PropertyDialog)owner.ModelAsElementObjectM.Property(propId)).DllFunction;
        }

        #endregion

        #region Public Methods

        public void ShowDialog()
        {
            // Returning here happens before the undo batch begins, so no batch is left open.
            if (MethodInfo == null) return;
            DialogOnOpened();
            object result;
            try
            {
                // Invoked with a null target and one argument, so the DLL method must be static
                // and take the dictionary; only null, true or false are accepted as results.
                result = MethodInfo.Invoke(null, new object[] { ProvidedData });
                if (result != null && !(result is bool?))
                    throw new NotSupportedException("Method from dll must return Nullable<bool> type!");
            }
            catch
            {
                // A failure in the method or in the return check still closes the batch and
                // reverts its changes before rethrowing.
                DialogOnClosed(false);
                throw;
            }
            DialogOnClosed((bool?)result);


        }

        #endregion

        #region Private methods
        /// <summary>
        /// Owned by the main window and centered on it, sized to content with a minimum size of 350
        /// by 300.
        /// </summary>
        private Window GetWindow()
        {
            Window win = SafePlcApi.Current.WindowProvider.GetWindow();

            win.Owner = Application.Current.MainWindow;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Title = _dialogTitle;
            win.Icon = _dialogIcon;
            win.SizeToContent = SizeToContent.WidthAndHeight;
            win.MinWidth = 350d;
            win.MinHeight = 300d;

            return win;
        }

        private void DialogOnOpened()
        {
            Undo.BeginCommandBatch("IDS_Undo_Changes_In_Dialog");
        }

        private void DialogOnClosed(bool? result)
        {
            bool changed = Undo.EndCommandBatch();
            // A null or false result with recorded changes undoes the whole batch and clears redo;
            // true keeps the edits.
            if (result.HasValue == false || result.Value == false)
                if (changed)
                    UndoRoot.Current.UndoAndClearRedo();
        }

        private Dictionary<string, object> FillProvidedData()
        {
            // Caller-defined keys must not repeat "Window" or "Culture", because Dictionary.Add
            // throws on duplicates.
            Dictionary<string, object> data = new Dictionary<string, object>
                                {
                                    {"Window", GetWindow()},
                                    {"Culture", SafePlcApi.Current.LocalizationMgr.CurrentCultureName},
                                };
            foreach(KeyValuePair<string, string> kvp in _providedDataDef)
            {
                // Example: "{Motor.Speed}" resolves the path "Motor.Speed" from the owner and adds
                // the wrapper for the found object, or null if nothing is found; any other value
                // is passed as a literal string.
                if(kvp.Value.StartsWith("{") && kvp.Value.EndsWith("}"))
                {
                    ElementObjectVM o;
                    BaseProperty prop = _owner.GetPropertyFromPropertyPath(kvp.Value.Substring(1, kvp.Value.Length - 2), out o, false);
                    data.Add(kvp.Key, prop != null ? prop.GetWrapper(o) : null);
                }
                else
                {
                    data.Add(kvp.Key, kvp.Value);
                }
            }

            return data;
        }


        #endregion

    }
}
