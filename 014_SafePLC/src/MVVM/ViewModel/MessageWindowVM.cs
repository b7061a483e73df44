#region Using Directives
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLCBase.Core.Utilities;
using static AlneZo.SharedEnums;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;
using Xceed.Wpf.Toolkit;
using GalaSoft.MvvmLight;
using Utils = SafePLC.Core.Utilities.Utils;
#endregion

namespace SafePLC.MVVM.ViewModel
{
    internal class MessageWindowVM : ViewModelBase, IMessageWindowVM
    {
        /// <summary>
        /// The brush to use when highlighting a text in the message window search panel.
        /// </summary>
        private readonly SolidColorBrush _highlightedTextColor = Application.Current.TryFindResource("HighlightedTextInMessageWindowColor") as SolidColorBrush ?? new SolidColorBrush(Colors.DarkOrange);

        /// <summary>
        /// Defines a <see cref="KeyGesture"/> to copy chars.
        /// </summary>
        private readonly KeyGesture _copyKeyGesture = new KeyGesture(Key.C, ModifierKeys.Control, $"{LocalizationMgr.GetString("IDS_Key_Ctrl", true)}+C");

        /// <summary>
        /// Defines a <see cref="KeyGesture"/> to select all chars.
        /// </summary>
        private readonly KeyGesture _selectAllKeyGesture = new KeyGesture(Key.A, ModifierKeys.Control, $"{LocalizationMgr.GetString("IDS_Key_Ctrl", true)}+A");

        /// <summary>
        /// Defines a <see cref="KeyGesture"/> to toggle the search panel visibility.
        /// </summary>
        private readonly KeyGesture _showHideSearchPanelKeyGesture = new KeyGesture(Key.F, ModifierKeys.Control, $"{LocalizationMgr.GetString("IDS_Key_Ctrl", true)}+F");

        /// <summary>
        /// If true then while searching the same case should match when highlight the search result.
        /// </summary>
        private bool _isMatchCaseMode;

        /// <summary>
        /// If true then while searching the same word should match when highlight the search result.
        /// </summary>
        private bool _isMatchWholeWordMode;

        /// <summary>
        /// If true then the search panel is visible.
        /// </summary>
        private bool _isSearchPanelVisible;

        /// <summary>
        /// The current highlighted text.
        /// </summary>
        private TextRange _highlightedText;

        /// <summary>
        /// A list of message window outputs.
        /// </summary>
        private List<MessageWindowOutputVM> _outputs;

        /// <summary>
        /// The selected output.
        /// </summary>
        private MessageWindowOutputVM _selectedOutput;

        /// <summary>
        /// If true then the message window will autoscroll when a text is sent to the window.
        /// </summary>
        private bool _isAutoscroll;

        /// <summary>
        /// Copies chars if <see cref="TextSelection"/> is not empty.
        /// </summary>
        public RelayCommand CopyTextCommand { get; private set; }

        /// <summary>
        /// Selects all chars.
        /// </summary>
        public RelayCommand SelectAllTextCommand { get; private set; }

        /// <summary>
        /// Deletes all chars.
        /// </summary>
        public RelayCommand ClearWindowContentCommand { get; private set; }

        /// <summary>
        /// Opens/closes the search panel.
        /// </summary>
        public RelayCommand ToggleSearchPanelVisibilityCommand { get; private set; }

        /// <summary>
        /// Executes the find next click event.
        /// </summary>
        public RelayCommand<KeyEventArgs> KeyInSearchPanelPressedCommand { get; private set; }

        /// <summary>
        /// Finds the next result.
        /// </summary>
        public RelayCommand FindNextCommand { get; private set; }

        /// <summary>
        /// Closes the search panel.
        /// </summary>
        public RelayCommand CloseSearchPanelCommand { get; private set; }

        /// <summary>
        /// Saves the output as a txt file.
        /// </summary>
        public RelayCommand SaveToFileCommand { get; private set; }

        /// <summary>
        /// Gets or sets the value whether the search panel is visible.
        /// </summary>
        public bool IsSearchPanelVisible
        {
            get
            {
                return _isSearchPanelVisible;
            }

            set
            {
                _isSearchPanelVisible = value;
                RaisePropertyChanged(nameof(IsSearchPanelVisible));

                //If closing the search panel
                if(SelectedOutputVM != null &&
                   SelectedOutputVM.FdScrollViewer != null &&
                   _isSearchPanelVisible == false)
                {
                    ResetHighlightedText();
                    SelectedOutputVM.FdScrollViewer.Focus();
                }
            }
        }

        /// <summary>
        /// Gets or sets if searching for text matches case.
        /// </summary>
        public bool IsMatchCaseMode
        {
            get
            {
                return _isMatchCaseMode;
            }

            set
            {
                _isMatchCaseMode = value;
                RaisePropertyChanged(nameof(IsMatchCaseMode));
            }
        }

        /// <summary>
        /// Gets or sets if searching for text matches complete words.
        /// </summary>
        public bool IsMatchWholeWordMode
        {
            get
            {
                return _isMatchWholeWordMode;
            }

            set
            {
                _isMatchWholeWordMode = value;
                RaisePropertyChanged(nameof(IsMatchWholeWordMode));
            }
        }

        /// <summary>
        /// Gets or sets if the message window will autoscroll when a text is sent to the window.
        /// </summary>
        public bool IsAutoscroll
        {
            get
            {
                return _isAutoscroll;
            }

            set
            {
                // Setting the same value is ignored, which avoids needless settings saves and
                // scrolling.
                if (value == _isAutoscroll)
                    return;

                _isAutoscroll = value;
                RaisePropertyChanged(nameof(IsAutoscroll));

                PropertiesProvider.IsAutoscrollInMessageWindow = value;
                PropertiesProvider.SaveSettings();

                //Execute scrolling
                if (value)
                    OutputsVM.ForEach(ScrollToBottom);
            }
        }

        /// <summary>
        /// Gets or sets the string to search for.
        /// </summary>
        public string SearchedText { get; set; }

        /// <summary>
        /// Gets or sets the current highlighted range.
        /// </summary>
        private TextRange HighlightedText
        {
            // The range is created lazily as an empty range at the document start. Code that reads
            // Start, End or Text then works without a null check whenever an output with a
            // document is selected. Its empty text never equals a non-empty search string.
            get
            {
                //Get the flow document of the currently selected output
                FlowDocument fDocument = SelectedOutputVM != null ? SelectedOutputVM.FlowDocument : null;

                //Create a new range if it's not there
                if (_highlightedText == null && fDocument != null)
                    _highlightedText = new TextRange(fDocument.ContentStart, fDocument.ContentStart);

                return _highlightedText;
            }

            set
            {
                _highlightedText = value;
            }
        }

        /// <summary>
        /// Gets the available view model for a message window output.
        /// </summary>
        public List<MessageWindowOutputVM> OutputsVM
        {
            get { return _outputs ?? (_outputs = new List<MessageWindowOutputVM>()); }
        }

        /// <summary>
        /// The currently selected output type.
        /// </summary>
        public MessageWindowOutputVM SelectedOutputVM
        {
            get
            {
                // When nothing is selected, the first output is returned and remembered. Callers
                // get null only when the output list itself is empty.
                return _selectedOutput ?? (_selectedOutput = OutputsVM.FirstOrDefault());
            }
            set
            {
                _selectedOutput = value;
                RaisePropertyChanged(nameof(SelectedOutputVM));

                //Open-closing the search panel depends on the availability of the message window output, therefore it must be refreshed, too.
                RaisePropertyChanged(nameof(IsSearchPanelVisible));

                //Highlighted text depends on the currently selected output
                ResetHighlightedText();

                //Save the type to the settings
                if(value != null)
                {
                    PropertiesProvider.MessageWindowOutputType = value.Type;
                    PropertiesProvider.SaveSettings();
                }
            }
        }


        /// <summary>
        /// Initializes the <see cref="MessageWindowVM"/> instance.
        /// </summary>
        public MessageWindowVM()
        {
            //Instantiate the commands
            CopyTextCommand = new RelayCommand(CopyTextExecute, CanCopyTextExecute);
            // The commands are created before the outputs because GetContextMenu, passed to each
            // output, places these command instances into the menu items.
            SelectAllTextCommand = new RelayCommand(SelectAllTextExecute, CanSelectAllTextExecute);
            ClearWindowContentCommand = new RelayCommand(ClearWindowContentExecute, CanClearWindowContentExecute);
            ToggleSearchPanelVisibilityCommand = new RelayCommand(ToggleSearchPanelVisibilityExecute);
            KeyInSearchPanelPressedCommand = new RelayCommand<KeyEventArgs>(KeyInSearchPanelPressedExecute);
            FindNextCommand = new RelayCommand(FindNextExecute, CanFindNextExecute);
            CloseSearchPanelCommand = new RelayCommand(CloseSearchPanelExecute);
            SaveToFileCommand = new RelayCommand(SaveToFileExecute, CanSaveToFileExecute);

            //Populate the outputs based on enum
            Utils.GetValuesOfEnum<MessageWindowOutputType>().ForEach(t =>
            {
                // One output is created per enum value, each with its own context-menu item
                // sequence built by the iterator below.
                OutputsVM.Add(new MessageWindowOutputVM(t, GetContextMenu()));
            });

            //Reinstantiate the output selection
            SelectedOutputVM = OutputsVM.FirstOrDefault(o => o.Type == PropertiesProvider.MessageWindowOutputType);

            //Initialize the highlighted text range
            if(SelectedOutputVM != null)
            {
                HighlightedText = new TextRange(SelectedOutputVM.FlowDocument.ContentStart, 
                    SelectedOutputVM.FlowDocument.ContentStart);
            }

            //Update autoscroll property in settings
            IsAutoscroll = PropertiesProvider.IsAutoscrollInMessageWindow;

            //Create key bindings
            var copyKeyBinding = new KeyBinding(CopyTextCommand, _copyKeyGesture);
            var selectAllKeyBinding = new KeyBinding(SelectAllTextCommand, _selectAllKeyGesture);
            var showHideSearchPanelKeyBinding = new KeyBinding(ToggleSearchPanelVisibilityCommand, _showHideSearchPanelKeyGesture);

            // The same three KeyBinding instances are shared by every output's viewer, so Ctrl+C,
            // Ctrl+A and Ctrl+F always act on the selected output.
            foreach (var vm in OutputsVM)
            {
                //Add key bindings
                vm.FdScrollViewer.InputBindings.Add(copyKeyBinding);
                vm.FdScrollViewer.InputBindings.Add(selectAllKeyBinding);
                vm.FdScrollViewer.InputBindings.Add(showHideSearchPanelKeyBinding);
            }
        }

        /// <summary>
        /// Adds a text line in the application output.
        /// </summary>
        public void AddApplicationLine(string text, MessageKind kind)
        {
            var vm = OutputsVM.FirstOrDefault(o => o.Type == MessageWindowOutputType.Application);
            if(vm != null)
            {
                vm.AddLine(text, kind);

                //Handle autoscroll
                if(IsAutoscroll)
                    ScrollToBottom(vm);
            }
        }

        /// <summary>
        /// Overwrites the compilation message window output in details mode.
        /// </summary>
        public void SetCompilationContent(List<Inline> inlines)
        {
            var vm = OutputsVM.FirstOrDefault(o => o.Type == MessageWindowOutputType.Compilation);
            if (vm != null)
            {
                // The compilation output is replaced as a whole rather than appended to, and is
                // scrolled the same way as the other outputs when autoscroll is on.
                vm.SetInlines(inlines);

                //Handle autoscroll
                if (IsAutoscroll)
                    ScrollToBottom(vm);
            }
        }

        /// <summary>
        /// Adds a text line in the device interface output.
        /// </summary>
        public void AddDiLine(string text, MessageKind kind = MessageKind.None)
        {
            var vm = OutputsVM.FirstOrDefault(o => o.Type == MessageWindowOutputType.DeviceInterface);
            if (vm != null)
            {
                vm.AddLine(text, kind);

                //Handle autoscroll
                if(IsAutoscroll)
                    ScrollToBottom(vm);
            }
        }

        /// <summary>
        /// Sets the active output type.
        /// </summary>
        /// <param name="type">The new output type to use.</param>
        public void SetActiveOutputType(MessageWindowOutputType type)
        {
            var vm = OutputsVM.FirstOrDefault(o => o.Type == type);
            if(vm != null)
            {
                SelectedOutputVM = vm;
            }
            else
            {
                // An unknown type leaves the current selection unchanged and only shows a warning.
                SafePlcApi.Current.SimpleDialogProvider.ShowWarning($"Could not find given message window output type: {type.ToString()}", true);
            }
        }

        private bool CanCopyTextExecute()
        {
            //Get the scrollviewer of the active output vm
            FlowDocumentScrollViewer scrollViewer = SelectedOutputVM != null ? SelectedOutputVM.FdScrollViewer : null;

            // Copy is enabled only for a non-empty selection in the selected output's viewer.
            return scrollViewer != null && scrollViewer.Selection != null && !scrollViewer.Selection.IsEmpty;
        }

        private void CopyTextExecute()
        {
            //Get the scrollviewer of the active output vm
            FlowDocumentScrollViewer scrollViewer = SelectedOutputVM != null ? SelectedOutputVM.FdScrollViewer : null;
            if (scrollViewer == null) return;

            if (scrollViewer.Selection != null)
            {
                //Get the selection
                TextPointer selectionStart = scrollViewer.Selection.Start;
                TextPointer selectionEnd = scrollViewer.Selection.End;

                //Create a range
                TextRange range = new TextRange(selectionStart, selectionEnd);

                //Copy the selected text to the clipboard
                Clipboard.SetText(range.Text);
            }
        }

        private bool CanSelectAllTextExecute()
        {
            //Get the flowdocument of the active output vm
            FlowDocument document = SelectedOutputVM != null ? SelectedOutputVM.FlowDocument : null;

            // Select all, clear, save and find all require the selected document to contain some
            // text.
            return document != null && !new TextRange(document.ContentStart, document.ContentEnd).IsEmpty;
        }

        private void SelectAllTextExecute()
        {
            if (SelectedOutputVM != null && SelectedOutputVM.FdScrollViewer.Selection != null && SelectedOutputVM.FlowDocument != null)
            {
                SelectedOutputVM.FdScrollViewer.Selection.Select(SelectedOutputVM.FlowDocument.ContentStart, SelectedOutputVM.FlowDocument.ContentEnd);
            }
        }

        private bool CanClearWindowContentExecute()
        {
            //Get the flowdocument of the active output vm
            FlowDocument document = SelectedOutputVM != null ? SelectedOutputVM.FlowDocument : null;

            return document != null && !new TextRange(document.ContentStart, document.ContentEnd).IsEmpty;
        }

        private void ClearWindowContentExecute()
        {
            if (SelectedOutputVM != null)
            {
                // Clearing affects only the selected output; the other outputs keep their lines.
                SelectedOutputVM.Clear();
            }
        }

        private void ToggleSearchPanelVisibilityExecute()
        {
            IsSearchPanelVisible = !IsSearchPanelVisible;
        }

        private bool CanFindNextExecute()
        {
            //Get the flowdocument of the active output vm
            FlowDocument document = SelectedOutputVM != null ? SelectedOutputVM.FlowDocument : null;

            return document != null
                && !new TextRange(document.ContentStart, document.ContentEnd).IsEmpty
                && !string.IsNullOrEmpty(SearchedText);
        }

        private void FindNextExecute()
        {
            // DoSearch highlights and scrolls to the next match as a side effect. The block below
            // runs only when no further match exists from the current position.
            bool searchMismatch = !DoSearch(SearchedText);

            //Show OK dialog
            if (searchMismatch)
            {
                //Store if the last highlighted text is matching with the searched one
                bool isTextFound = IsHighlightedTextMatchingWith(SearchedText);

                //Doesn't matter what was found, the highlighted text is outdated afterwards
                ResetHighlightedText();

                //Found at least 1 match, but reached the end of the text
                if (isTextFound)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Message_Window_Find_Reached_End_Of_Message_Window", "IDS_Message_Window_Search_Panel", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                //Found nothing
                else
                {
                    string msg = $"{LocalizationMgr.GetString("IDS_Message_Window_The_Following_Specified_Text_Was_Not_Found", true)} {SearchedText}";
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msg, "IDS_Message_Window_Search_Panel", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        private void KeyInSearchPanelPressedExecute(KeyEventArgs e)
        {
            // Only the Return key triggers a search, and only when Find Next is currently enabled,
            // so an empty search text or an empty document does nothing.
            if (e.Key == Key.Return && FindNextCommand.CanExecute(null))
                FindNextCommand.Execute(null);
        }

        private void CloseSearchPanelExecute()
        {
            IsSearchPanelVisible = false;
        }

        private bool CanSaveToFileExecute()
        {
            //It can be saved if their is content for sure
            return CanClearWindowContentExecute();
        }

        private void SaveToFileExecute()
        {
            try
            {
                //Get the output filename
                string fileName = GetOutputFileName();

                // A null or empty name means the dialog was cancelled or no directory could be
                // resolved, so nothing is written.
                if (!string.IsNullOrEmpty(fileName))
                {
                    //Get selected range
                    string content = new TextRange(SelectedOutputVM.FlowDocument.ContentStart, SelectedOutputVM.FlowDocument.ContentEnd).Text;

                    //Write the content into the file
                    File.WriteAllText(fileName, content);
                }
            }
            catch (Exception ex)
            {
                // Any failure while choosing the file or writing it is reported in a dialog
                // instead of being passed to the caller.
                SafePlcApi.Current.SimpleDialogProvider.ShowError($"Could not save output file: {ex.Message}, {ex.StackTrace}", true);
            }
        }


        /// <summary>
        /// Determines the output filename depending on some conditions.
        /// </summary>
        private string GetOutputFileName()
        {
            string outputFilePath = AppInfo.PathSettings.MessageWindowFilePath;

            //If output file path is not set or file doesn't exist
            if (string.IsNullOrEmpty(outputFilePath) || !File.Exists(outputFilePath))
            {
                // If no path is stored, or the stored file no longer exists, "output.txt" in the
                // default document folder is offered instead.
                outputFilePath = Path.Combine(AppInfo.SettingFile.RecentFilesSettings.DefaultDocumentPath, "output.txt");
            }

            //File path must be abosulte
            if (!Path.IsPathRooted(outputFilePath))
            {
                // A relative path is resolved against the application data directory, so the
                // dialog always receives an absolute folder.
                outputFilePath = Path.Combine(AppInfo.Paths.ApplicationDataDir, outputFilePath);
            }

            string outputDirPath = Path.GetDirectoryName(outputFilePath);
            if (outputDirPath != null && Directory.Exists(outputDirPath))
            {
                SaveFileDialog fileDialog = new SaveFileDialog
                {
                    Title = LocalizationMgr.GetString("IDS_Message_Window_Save_Output_As", true),
                    Filter = $"{LocalizationMgr.GetString("IDS_Message_Window_Text_File", true)}|*.txt",
                    InitialDirectory = outputDirPath,
                    FileName = Path.GetFileName(outputFilePath)
                };
                // ShowDialog returns a nullable bool, so only an explicit false counts as a cancel
                // here.
                if (fileDialog.ShowDialog() == false)
                    return null;

                //Store the actual output path
                AppInfo.PathSettings.MessageWindowFilePath = fileDialog.FileName;

                return fileDialog.FileName;
            }
            else
            {
                // The dialog is shown only if the target folder exists; otherwise an error is
                // shown and null is returned.
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Failed to get output directory!", true);
            }
            return null;
        }

        /// <summary>
        /// Performes a string search.
        /// </summary>
        /// <param name="searchedText">The text to search for.</param>
        /// <returns>The search state. True if a string was found.</returns>
        private bool DoSearch(string searchedText)
        {
            //Get the scroll viewer
            FlowDocumentScrollViewer scrollViewer = SelectedOutputVM != null ? SelectedOutputVM.FdScrollViewer : null;

            //Return if no text specified or no scroll viewer found
            if (string.IsNullOrEmpty(searchedText) || scrollViewer == null) return false;

            //Initialize the text for the search
            TextRange searchRange;

            //If was found the previous text
            if (IsHighlightedTextMatchingWith(searchedText))
            {
                //Start from the end of the highlighted text
                searchRange = new TextRange(HighlightedText.End, scrollViewer.Document.ContentEnd);
            }
            else
            {
                //Search is needed from the start
                searchRange = new TextRange(scrollViewer.Document.ContentStart, scrollViewer.Document.ContentEnd);
            }

            //Search for the text
            TextRange found = FindTextInRange(searchRange, searchedText);
            // Returning false means nothing more was found from the chosen start. The caller uses
            // this to decide between the "end reached" message and the "not found" message.
            if (found == null)
                return false;

            //Highlight the found text
            SetHighlightedText(found.Start, found.End);

            //Scroll to it
            ScrollToHighlightedText();

            return true;
        }

        /// <summary>
        /// Highlights the found text.
        /// </summary>
        private void SetHighlightedText(TextPointer start, TextPointer end)
        {
            // The previous highlight is removed before the new range is stored, so at most one
            // match is coloured at a time.
            if (start == null || end == null)
                return;

            //Remove the highlight of the previous one if there is any
            ResetHighlightedText();

            //Get the new range
            HighlightedText = new TextRange(start, end);

            //Apply highlight to the new one
            HighlightedText.ApplyPropertyValue(TextElement.BackgroundProperty, _highlightedTextColor);
        }

        /// <summary>
        /// Removes the highlight from a previously highlighted text.
        /// </summary>
        private void ResetHighlightedText()
        {
            // Every output's whole document is reset to a transparent background, not only the
            // selected one. A highlight left in an output that is no longer selected is therefore
            // also removed.
            foreach(var vm in OutputsVM)
            {
                //Get the fdoc of the output
                FlowDocument document = vm.FlowDocument;
                if (document == null)
                    return;

                //Get the range of the text which should be freed from the highlighting
                TextRange rangeOfText = new TextRange(document.ContentStart, document.ContentEnd);

                //Free
                rangeOfText.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.Transparent));
            }


            //Reset the text too
            HighlightedText = null;
        }

        private TextRange FindTextInRange(TextRange searchRange, string searchText)
        {
            // Match case uses ordinal comparison; otherwise OrdinalIgnoreCase is used. Both are
            // culture independent, and the same mode is applied to the first IndexOf and to every
            // candidate check.
            StringComparison matchMode = IsMatchCaseMode ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            // If the plain-text search finds nothing, no range can match, so the position walk is
            // skipped entirely.
            int offset = searchRange.Text.IndexOf(searchText, matchMode); //find the starting point of the text
            if (offset < 0)
                return null; // Not found

            //Iterate all possible matches
            for (TextPointer start = searchRange.Start.GetPositionAtOffset(offset); start != searchRange.End; start = start.GetPositionAtOffset(1))
            {
                if (start == null)
                    break;

                // A candidate spans searchText.Length positions from start; if that runs past the
                // document, GetPositionAtOffset gives null and the search stops with no result.
                TextPointer end = start.GetPositionAtOffset(searchText.Length);
                if (end == null)
                    break;

                TextRange foundCandidate = new TextRange(start, end);

                //Check if the candidate text actually equals with the searched one
                if (foundCandidate.Text.Equals(searchText, matchMode))
                {
                    // In whole-word mode a candidate that starts at the start of the search range
                    // or ends at its end is never accepted; the loop moves on instead.
                    if (IsMatchWholeWordMode)
                    {
                        //If start of the candidate is after the start of the whole text
                        if (start != searchRange.Start && end != searchRange.End)
                        {
                            //Create a range with one larger than the candidate range
                            TextRange prefixAndPostfixRange = new TextRange(start.GetPositionAtOffset(-1), start.GetPositionAtOffset(searchText.Length + 1));

                            //If no match then getting positions caused to trim the text at start or end
                            if (char.IsWhiteSpace(prefixAndPostfixRange.Text.FirstOrDefault()))
                            {
                                prefixAndPostfixRange = new TextRange(prefixAndPostfixRange.Start.GetPositionAtOffset(1), prefixAndPostfixRange.End);
                            }
                            if (char.IsWhiteSpace(prefixAndPostfixRange.Text.LastOrDefault()))
                            {
                                prefixAndPostfixRange = new TextRange(prefixAndPostfixRange.Start, prefixAndPostfixRange.End.GetPositionAtOffset(-1));
                            }

                            //Check if the modified range equals the candidate
                            if(prefixAndPostfixRange.Text.Equals(searchText, matchMode))
                            {
                                return foundCandidate;
                            }
                        }
                    }
                    else
                    {
                        //Whole word is not needed
                        return foundCandidate;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Scrolls the flow document to the actual <see cref="HighlightedText"/>.
        /// </summary>
        private void ScrollToHighlightedText()
        {
            //Get the scroll viewer
            FlowDocumentScrollViewer scrollViewer = SelectedOutputVM != null ? SelectedOutputVM.FdScrollViewer : null;
            if (scrollViewer == null) return;

            //Get the flowdocument's scrollviewer to scroll to the found text if it is above or below
            ScrollViewer baseScrollViewer = scrollViewer.FindParentByName("BaseScrollViewer", true) as ScrollViewer;
            if (baseScrollViewer == null) return;

            //Get the rect of the text
            var point = HighlightedText.Start.GetCharacterRect(LogicalDirection.Forward);

            //Scroll to found text
            baseScrollViewer.ScrollToVerticalOffset(point.Top - baseScrollViewer.ActualHeight / 2);
        }

        /// <summary>
        /// Scrolls to the very bottom of the message window.
        /// </summary>
        /// <param name="outputVM">The output to scroll.</param>
        private void ScrollToBottom(MessageWindowOutputVM outputVM)
        {
            //Get the scroll viewer
            FlowDocumentScrollViewer scrollViewer = outputVM != null ? outputVM.FdScrollViewer : null;
            if (scrollViewer == null) return;

            //Scroll
            ScrollViewer baseScrollViewer = scrollViewer.FindParentByName("BaseScrollViewer", true) as ScrollViewer;
            if (baseScrollViewer == null) return;
            baseScrollViewer.ScrollToBottom();
        }


        /// <summary>
        /// Gets the context menu items available for the message window output window.
        /// </summary>
        private IEnumerable<ContextMenuItemVM> GetContextMenu()
        {
            //Search field
            Binding searchFieldBinding = new Binding(nameof(IsSearchPanelVisible)) { Source = this, Mode = BindingMode.TwoWay };
            yield return
                new ContextMenuItemVM(
                LocalizationMgr.GetString("IDS_Message_Window_Search_Panel", true),
                searchFieldBinding,
                Branding.Icon_Zoom_16,
                _showHideSearchPanelKeyGesture.DisplayString);

            //Copy
            yield return
                new ContextMenuItemVM(
                LocalizationMgr.GetString("IDS_Copy", true),
                CopyTextCommand,
                Branding.Icon_Copy_16,
                _copyKeyGesture.DisplayString);

            //Select all
            yield return
                new ContextMenuItemVM(
                LocalizationMgr.GetString("IDS_Select_All", true),
                SelectAllTextCommand,
                Branding.Icon_Copy_16,
                _selectAllKeyGesture.DisplayString);


            //Separator
            yield return new ContextMenuItemVM();


            //Save to file
            yield return
                new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Message_Window_Save_To_File", true),
                SaveToFileCommand,
                Branding.Icon_SaveDocument_16);

            //Clear
            yield return
                new ContextMenuItemVM(
                LocalizationMgr.GetString("IDS_Clear_All", true),
                ClearWindowContentCommand,
                Branding.Icon_Cut_16);
        }

        /// <summary>
        /// Determines if a given text match the <see cref="HighlightedText"/>. It considers the comparison mode.
        /// </summary>
        /// <param name="text">The string to compare with.</param>
        /// <returns>True if <see cref="HighlightedText"/> is matching with the given text, else false.</returns>
        private bool IsHighlightedTextMatchingWith(string text)
        {
            // A null search text never counts as matching the current highlight.
            if (text == null)
                return false;

            //Set comparison mode
            StringComparison comparisonMode = IsMatchCaseMode ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            return text.Equals(HighlightedText.Text, comparisonMode);
        }
    }
}
