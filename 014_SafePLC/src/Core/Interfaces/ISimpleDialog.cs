/*
 * Dialog helpers added on top of the public OK and OK/Cancel set. They cover message boxes tied to
 * an action mode, text and password edit boxes, single-selection lists, a tree picker, an
 * auto-recovery list, and group and timer dialogs. Results come back as return values, and extra
 * answers come back through out and ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using SafePLCBase.Interfaces;

namespace SafePLC.Core.Interfaces
{
    public interface ISimpleDialog : ISimpleDialogPublic
    {
        void OnAppLaunched();
        MessageBoxResult ShowMessageBoxInActionMode(string idsMessage, ActionModes actionMode, UIElement sender);
        string ShowEditBox(string idsTitle, string idsLabel, string defaultEditboxText);
        /// <summary>
        /// This overload adds changePicture and returns an image path through imgPath besides the
        /// entered text.
        /// </summary>
        string ShowEditBox(string idsTitle, string idsLabel,
            string defaultEditboxText, bool changePicture, out string imgPath);
        /// <summary>
        /// The checkbox flag and the property dictionary are optional. The dictionary has the same
        /// type that ILockableObjectM.GetDictionaryOfProperties returns.
        /// </summary>
        string ShowPasswordEditBox(string idsTitle, string idsLabel,
            string defaultText, bool checkboxShowPassword = false,
            Dictionary<string, List<IBaseProperty>> dict = null);
        /// <summary>
        /// Also offers a lock-for-user checkbox, whose final state comes back through LockForUser.
        /// </summary>
        string ShowPasswordEditBox(string idsTitle, string idsLabel, string defaultText, bool checkboxShowPassword, bool checkboxLockForUser, out bool LockForUser, Dictionary<string, List<IBaseProperty>> dict = null);
        /// <summary>
        /// Both the preselection and the result are nullable ints.
        /// </summary>
        int? ShowSingleSelectionListBox(string idsTitle, string idsLabel, IEnumerable<string> stringItems, int? preselectedIndex);
        int? ShowSingleSelectionListBox(string idsTitle, string idsLabel, IEnumerable<Tuple<string, ImageSource>> nameIconList, int? preselectedIndex, [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")] string itemTemplateName);
        /// <summary>
        /// checkboxValue is a ref bool?, so the caller's value goes in and the dialog's value comes
        /// back.
        /// </summary>
        int? ShowSingleSelectionListBoxWithCheckbox(string idsTitle, string idsLabel, IEnumerable<Tuple<string, ImageSource>> nameIconList, int? preselectedIndex, [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")] string itemTemplateName, string checkboxLabel, ref bool? checkboxValue);
        /// <summary>
        /// Items below the roots are reached through ISimpleDialogTreeItem.Children, and expandAll
        /// is false unless it is given.
        /// </summary>
        ISimpleDialogTreeItem ShowTreeView(string idsTitle, string idsLabel, IEnumerable<ISimpleDialogTreeItem> rootItems, ISimpleDialogTreeItem preselectedItem, string itemTemplateName, bool expandAll = false);
        void ShowAutoRecoveryListBox(IEnumerable<Tuple<string, DateTime>> items);
        int ShowGroupOptionsMessageBox(string idsTitle, string name, string descPath, string groupname, string picpath);
        /// <summary>
        /// selectAll is passed by ref, so the dialog can change the caller's value.
        /// </summary>
        int ShowSetTimerBox(string idsTitle, string name, string val1, string val2, string val3, string unit, ref bool selectAll, int cnt, int toevcnt);
    }
}
