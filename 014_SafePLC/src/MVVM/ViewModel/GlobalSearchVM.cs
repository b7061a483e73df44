/*
 * Drives a global search panel. It holds the search text and option flags bound from the view,
 * finds logical elements in the current document whose name and/or comment match, and lists each
 * of their visual occurrences as a result line. FindExecute builds a predicate from the field
 * mode, gathers matching descendants of the document, and adds a ResultLine for each visual item
 * on a visible scheme that passes the scope filter in FulfillsSchemesSelection. Every scheme-type
 * flag reads and writes one shared list, SelectedSchemeTypes, which only the custom scope
 * consults. The document is fetched anew through a ViewModelLocator on each search and navigation,
 * and NavigateToVisualCommand maps a result's Guid back to its visual item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

using GalaSoft.MvvmLight.Command;

using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Commands;

using SafePLC.MVVM.Model;

using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using GalaSoft.MvvmLight;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;

namespace SafePLC.MVVM.ViewModel
{
    internal class GlobalSearchVM : ViewModelBase, IGlobalSearchVM
    {
        #region Properties

        /// <summary>
        /// Pressing Return in the panel triggers FindCommand, as KeyInSearchPanelPressedExecute
        /// shows.
        /// </summary>
        public RelayCommand<KeyEventArgs> KeyInSearchPanelPressedCommand { get; private set; }
        /// <summary>
        /// Enabled only while SearchedText is non-empty.
        /// </summary>
        public RelayCommand FindCommand { get; private set; }
        /// <summary>
        /// Receives the Guid of a ResultLine, which is the Id of a visual item.
        /// </summary>
        public RelayCommand<Guid> NavigateToVisualCommand { get; set; }

        #region Model

        /// <summary>
        /// Field modes. GetPredicate tests All, then Name, then Comment, so if several are true the
        /// first one wins.
        /// </summary>
        private bool _isSearchByAllMode;
        private bool _isSearchByNameMode;
        private bool _isSearchByCommentMode;

        /// <summary>
        /// The same collection is cleared and refilled on each search, so the view can keep its
        /// binding to it.
        /// </summary>
        public ObservableCollection<ResultLine> Results { get; private set; }

        /// <summary>
        /// The setter raises no notification; findSearchedText raises one itself after assigning
        /// the text.
        /// </summary>
        public string SearchedText { get; set; }

        public bool IsSearchByAllMode
        {
            get { return _isSearchByAllMode; }
            set 
            { 
                _isSearchByAllMode = value;
                RaisePropertyChanged("IsSearchByAllMode");
            }
        }
        public bool IsSearchByNameMode
        {
            get { return _isSearchByNameMode; }
            set
            {
                _isSearchByNameMode = value;
                RaisePropertyChanged("IsSearchByNameMode");
            }
        }
        public bool IsSearchByCommentMode
        {
            get { return _isSearchByCommentMode; }
            set
            {
                _isSearchByCommentMode = value;
                RaisePropertyChanged("IsSearchByCommentMode");
            }
        }

        /// <summary>
        /// Both flags are read by CompareWithSearchedText at match time, so they apply to whichever
        /// predicate is in use.
        /// </summary>
        private bool _isMatchCaseMode;
        private bool _isMatchWholeWordMode;

        public bool IsMatchCaseMode
        {
            get { return _isMatchCaseMode; }
            set
            {
                _isMatchCaseMode = value;
                RaisePropertyChanged("IsMatchCaseMode");
            }
        }
        public bool IsMatchWholeWordMode
        {
            get { return _isMatchWholeWordMode; }
            set
            {
                _isMatchWholeWordMode = value;
                RaisePropertyChanged("IsMatchWholeWordMode");
            }
        }

        /// <summary>
        /// Scope modes, tested by FulfillsSchemesSelection in the order all schemes, current
        /// scheme, current sheet, custom.
        /// </summary>
        private bool _isAllSchemesMode;
        private bool _isCurrentSchemeMode;
        private bool _isCurrentSheetMode;
        private bool _isCustomSchemeMode;

        public bool IsAllSchemesMode
        {
            get { return _isAllSchemesMode; }
            set
            {
                _isAllSchemesMode = value;
                RaisePropertyChanged("IsAllSchemesMode");
            }
        }
        public bool IsCurrentSchemeMode
        {
            get { return _isCurrentSchemeMode; }
            set
            {
                _isCurrentSchemeMode = value;
                RaisePropertyChanged("IsCurrentSchemeMode");
            }
        }
        public bool IsCurrentSheetMode
        {
            get { return _isCurrentSheetMode; }
            set
            {
                _isCurrentSheetMode = value;
                RaisePropertyChanged("IsCurrentSheetMode");
            }
        }
        public bool IsCustomSchemeMode
        {
            get { return _isCustomSchemeMode; }
            set
            {
                _isCustomSchemeMode = value;
                RaisePropertyChanged("IsCustomSchemeMode");
            }
        }

        private List<SchemeTypeM> _selectedSchemes;

        public List<SchemeTypeM> SelectedSchemeTypes
        {
            // Created on first access, so callers never see null.
            get { return _selectedSchemes ?? (_selectedSchemes = new List<SchemeTypeM>()); }
        }

        /// <summary>
        /// Each of the seven scheme flags maps one SchemeTypeM to membership in
        /// SelectedSchemeTypes. The getter checks the list, and the setter adds or removes the type
        /// without duplicates. Setting true twice leaves one entry.
        /// </summary>
        public bool IsGlobalNetworkMode
        {
            get { return SelectedSchemeTypes.Contains(SchemeTypeM.GlobalNetwork); }
            set
            {
                if (value)
                {
                    if (!SelectedSchemeTypes.Contains(SchemeTypeM.GlobalNetwork))
                    {
                        SelectedSchemeTypes.Add(SchemeTypeM.GlobalNetwork);
                    }
                }
                else
                {
                    if (SelectedSchemeTypes.Contains(SchemeTypeM.GlobalNetwork))
                    {
                        SelectedSchemeTypes.Remove(SchemeTypeM.GlobalNetwork);                        
                    }
                }

                // Raised even when the list did not change.
                RaisePropertyChanged("IsGlobalNetworkMode");
            }
        }
        public bool IsNetworkMode
        {
            get { return SelectedSchemeTypes.Contains(SchemeTypeM.Network); }
            set
            {
                if (value)
                {
                    if (!SelectedSchemeTypes.Contains(SchemeTypeM.Network))
                    {
                        SelectedSchemeTypes.Add(SchemeTypeM.Network);
                    }
                }
                else
                {
                    if (SelectedSchemeTypes.Contains(SchemeTypeM.Network))
                    {
                        SelectedSchemeTypes.Remove(SchemeTypeM.Network);
                    }
                }

                RaisePropertyChanged("IsNetworkMode");
            }
        }
        public bool IsTerminalMode
        {
            get { return SelectedSchemeTypes.Contains(SchemeTypeM.Terminal); }
            set
            {
                if (value)
                {
                    if (!SelectedSchemeTypes.Contains(SchemeTypeM.Terminal))
                    {
                        SelectedSchemeTypes.Add(SchemeTypeM.Terminal);
                    }
                }
                else
                {
                    if (SelectedSchemeTypes.Contains(SchemeTypeM.Terminal))
                    {
                        SelectedSchemeTypes.Remove(SchemeTypeM.Terminal);
                    }
                }

                RaisePropertyChanged("IsTerminalMode");
            }
        }
        public bool IsWiringMode
        {
            get { return SelectedSchemeTypes.Contains(SchemeTypeM.Wiring); }
            set
            {
                if (value)
                {
                    if (!SelectedSchemeTypes.Contains(SchemeTypeM.Wiring))
                    {
                        SelectedSchemeTypes.Add(SchemeTypeM.Wiring);
                    }
                }
                else
                {
                    if (SelectedSchemeTypes.Contains(SchemeTypeM.Wiring))
                    {
                        SelectedSchemeTypes.Remove(SchemeTypeM.Wiring);
                    }
                }

                RaisePropertyChanged("IsWiringMode");
            }
        }
        public bool IsFunctionalMode
        {
            get { return SelectedSchemeTypes.Contains(SchemeTypeM.Functional); }
            set
            {
                if (value)
                {
                    if (!SelectedSchemeTypes.Contains(SchemeTypeM.Functional))
                    {
                        SelectedSchemeTypes.Add(SchemeTypeM.Functional);
                    }
                }
                else
                {
                    if (SelectedSchemeTypes.Contains(SchemeTypeM.Functional))
                    {
                        SelectedSchemeTypes.Remove(SchemeTypeM.Functional);
                    }
                }

                RaisePropertyChanged("IsFunctionalMode");
            }
        }
        public bool IsGroupsMode
        {
            get { return SelectedSchemeTypes.Contains(SchemeTypeM.Groups); }
            set
            {
                if (value)
                {
                    if (!SelectedSchemeTypes.Contains(SchemeTypeM.Groups))
                    {
                        SelectedSchemeTypes.Add(SchemeTypeM.Groups);
                    }
                }
                else
                {
                    if (SelectedSchemeTypes.Contains(SchemeTypeM.Groups))
                    {
                        SelectedSchemeTypes.Remove(SchemeTypeM.Groups);
                    }
                }

                RaisePropertyChanged("IsGroupsMode");
            }
        }
        public bool IsSDBusGroupsMode
        {
            get { return SelectedSchemeTypes.Contains(SchemeTypeM.SDBusGroups); }
            set
            {
                if (value)
                {
                    if (!SelectedSchemeTypes.Contains(SchemeTypeM.SDBusGroups))
                    {
                        SelectedSchemeTypes.Add(SchemeTypeM.SDBusGroups);
                    }
                }
                else
                {
                    if (SelectedSchemeTypes.Contains(SchemeTypeM.SDBusGroups))
                    {
                        SelectedSchemeTypes.Remove(SchemeTypeM.SDBusGroups);
                    }
                }

                RaisePropertyChanged("IsSDBusGroupsMode");
            }
        }
        #endregion Model

        #endregion Properties

        #region Construction

        /// <summary>
        /// Starts with search by name and comment, all schemes, and all seven scheme types listed,
        /// so switching to the custom scope at first matches every listed type.
        /// </summary>
        public GlobalSearchVM()
        {
            KeyInSearchPanelPressedCommand = new RelayCommand<KeyEventArgs>(this.KeyInSearchPanelPressedExecute);
            FindCommand = new RelayCommand(this.FindExecute, this.CanFindExecute);
            NavigateToVisualCommand = new RelayCommand<Guid>(this.NavigateToVisualExecute);
            
            IsSearchByAllMode = true;
            IsAllSchemesMode = true;
            IsGlobalNetworkMode = true;
            IsNetworkMode = true;
            IsTerminalMode = true;
            IsWiringMode = true;
            IsFunctionalMode = true;
            IsGroupsMode = true;
            IsSDBusGroupsMode = true;

            // The setters above never touch Results, so it can safely be created last.
            Results = new ObservableCollection<ResultLine>();
        }

        #endregion Construction

        #region Methods

        private void KeyInSearchPanelPressedExecute(KeyEventArgs e)
        {
            // Only Return does anything, and only when Find is enabled; other keys are ignored and
            // the event is not marked handled.
            if (e.Key == Key.Return && FindCommand.CanExecute(null))
            {
                FindCommand.Execute(null);
            }
        }

        /// <summary>
        /// Searches for the given text (as if typed into the search box and Find pressed).
        /// </summary>
        public void findSearchedText(string text)
        {
            // Notification is raised by hand because the SearchedText setter has none.
            SearchedText = text;
            RaisePropertyChanged("SearchedText");
            // A null or empty text is stored but starts no search, so the previous results stay.
            if (CanFindExecute())
                FindExecute();
        }

        private bool CanFindExecute()
        {
            // Null and empty text disable Find, while whitespace-only text is allowed.
            return !string.IsNullOrEmpty(SearchedText);
        }

        private void FindExecute()
        {
            #region Preprocesing

            //
            // Gets predicate.
            //
            Predicate<ObjectVM> predicate = GetPredicate();

            //
            // Gets document.
            //
            MainVM mainVM = new ViewModelLocator().MainVM;
            // A new locator is built on each call, and MainVM or its document may be null.
            DocumentVM doc = mainVM != null ? mainVM.DocVM : null;

            // Returns before Results.Clear, so with no document the old results remain visible.
            if (doc == null) return;

            #endregion Preprocesing

            Results.Clear();

            List<ObjectVM> allDescs = new List<ObjectVM>();
            // The list is filled with descendants of the document that satisfy the predicate.
            doc.GetAllDescendants(allDescs, predicate);

            // Only logical elements yield rows, and one element with several visual items produces
            // one row per visual item.
            foreach (LogicalElementVM log in allDescs.OfType<LogicalElementVM>())
            {
                foreach (VisualItemVM vis in log.VisualItemsVM)
                {
                    // Visual items whose sheet has no scheme, or whose scheme is hidden, are
                    // skipped.
                    if (vis.ParentSheetVM != null && vis.ParentSheetVM.ParentAsScheme != null && vis.ParentSheetVM.ParentAsScheme.IsVisible)
                    {
                        if (!FulfillsSchemesSelection(vis)) continue;

                        // The shown comment is read from the visual item, with an empty string
                        // when it has none, even though the match was made on the logical element.
                        Results.Add(new ResultLine(vis.Id, vis.Name, vis.ParentSheetVM.ParentAsScheme.Name, vis.ParentSheetVM.Name, vis.HasDynamicProperty("IDP_Comment") ? (string)vis["IDP_Comment"] : string.Empty));
                    }
                }
            }
        }

        private bool FulfillsSchemesSelection(VisualItemVM visItem)
        {
            // The all-schemes scope accepts every item without looking up the document.
            if (IsAllSchemesMode) return true;

            MainVM mainVM = new ViewModelLocator().MainVM;
            DocumentVM doc = mainVM != null ? mainVM.DocVM : null;

            if (doc == null) return false;

            // If this mode is set but no scheme is active, the check falls through to the next
            // modes instead of failing.
            if (IsCurrentSchemeMode && doc.ActiveSchemeVM != null)
            {
                return doc.ActiveSchemeVM == visItem.GetFirstAncestorAs<SchemeVM>(false);
            }
            if (IsCurrentSheetMode && doc.ActiveSchemeVM != null && doc.ActiveSchemeVM.ActiveSheetVM != null)
            {
                // The item matches only when its parent sheet is the active sheet of the active
                // scheme.
                return doc.ActiveSchemeVM.ActiveSheetVM == visItem.ParentSheetVM;
            }
            if (IsCustomSchemeMode)
            {
                // Uses the scheme type of the item's sheet, so the item matches only if that type
                // is still in SelectedSchemeTypes.
                return SelectedSchemeTypes.Contains(visItem.ParentSheetVM.SchemeType);
            }
 
            // Reached when no scope mode applies, and the item is then excluded.
            return false;
        }


        /// <summary>
        /// The returned delegate reads SearchedText and the match flags at each call, not when it
        /// is built.
        /// </summary>
        private Predicate<ObjectVM> GetPredicate()
        {
            if (IsSearchByAllMode)
            {
                // Matches a logical element by its name, or by its comment when it has one.
                return delegate(ObjectVM o) { return o is LogicalElementVM && (CompareWithSearchedText(o.Name) || (((LogicalElementVM)o).HasDynamicProperty("IDP_Comment") && CompareWithSearchedText((string)((LogicalElementVM)o)["IDP_Comment"]))); };
            }

            if (IsSearchByNameMode)
            {
                return delegate(ObjectVM o) { return o is LogicalElementVM && CompareWithSearchedText(o.Name); };
            }

            if (IsSearchByCommentMode)
            {
                return delegate(ObjectVM o) { return o is LogicalElementVM && ((LogicalElementVM)o).HasDynamicProperty("IDP_Comment") && CompareWithSearchedText((string)((LogicalElementVM)o)["IDP_Comment"]); };
            }

            // With no field mode set, nothing matches and the search returns no rows.
            return delegate(ObjectVM o) { return false; };
        }

        /// <summary>
        /// Four combinations of case and whole-word matching. For text "pump", "Pump 2" matches
        /// without match-case, with or without whole word. "Pumps" fails whole word because \b
        /// needs a boundary after the final p, and Regex.Escape makes characters such as "."
        /// literal.
        /// </summary>
        private bool CompareWithSearchedText(string s)
        {
            if (IsMatchCaseMode)
            {
                if (IsMatchWholeWordMode)
                {
                    // if match both - case sensitive search, regex with match whole word
                    return Regex.IsMatch(s, @"\b" + Regex.Escape(SearchedText) + @"\b");
                }
                else
                {
                    // if match case only - simple case sensitive search
                    return s.Contains(SearchedText);
                }
            }
            else
            {
                if (IsMatchWholeWordMode)
                {
                    // if match whole word only - case insensitive search
                    return Regex.IsMatch(s, @"\b" + Regex.Escape(SearchedText) + @"\b", RegexOptions.IgnoreCase);
                }
                else
                {
                    // if no matches - simple case insensitive simle string search
                    return s.ToLowerInvariant().Contains(SearchedText.ToLowerInvariant());
                }
            }
        }

        private void NavigateToVisualExecute(Guid guid)
        {
            //
            // Gets document.
            //
            MainVM mainVM = new ViewModelLocator().MainVM;
            // The document is fetched through the locator, in the same way as in FindExecute.
            DocumentVM doc = mainVM != null ? mainVM.DocVM : null;

            if (doc == null) return;
            
            List<ObjectVM> list = new List<ObjectVM>();

            // The visual tree is searched for a visual item whose Id equals the Guid; if several
            // match, the first one found is used.
            doc.VisualTreeVM.GetAllDescendants(list, delegate(ObjectVM o) { return o is VisualItemVM && o.Id == guid; });

            ObjectVM obj = list.FirstOrDefault();
            VisualItemVM visItem = obj != null ? obj as VisualItemVM : null;
            if (visItem != null)
            {
                // Navigates in the scheme type of the item's sheet, then clears the selection so
                // that only the item's logical element ends up selected.
                doc.NavigateToLogElement(visItem.LogicalElementVM, false, visItem.ParentSheetVM.SchemeType);

                doc.ClearSelSet();
                visItem.LogicalElementVM.IsSelected = true;
            }
            else
            {
                // Shown when no visual item has the Guid, for example when the item no longer
                // exists since the results were built.
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                "IDS_Global_Search_Element_Not_Found",
                "IDS_Global_Search",
                MessageBoxButton.OK,
                MessageBoxImage.Asterisk);
            }
        }

        #endregion Methods

        #region Help structures

        /// <summary>
        /// Row shown in the results list. Its Guid is the visual item's Id, which
        /// NavigateToVisualCommand later looks up.
        /// </summary>
        internal class ResultLine
        {
            public Guid Guid { get; private set; }
            public string Name { get; private set; }
            public string Scheme { get; private set; }
            public string Sheet { get; private set; }
            public string Comment { get; private set; }

            public ResultLine(Guid guid, string name, string scheme, string sheet, string comment)
            {
                Guid = guid;
                Name = name;
                Scheme = scheme;
                Sheet = sheet;
                Comment = comment;
            }
        }

        #endregion Help structures
    }
}
