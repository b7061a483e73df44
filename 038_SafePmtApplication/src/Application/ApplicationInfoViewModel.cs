using System;
using System.IO;
using Prism.Events;
using Prism.Mvvm;
using SafePlc.Common.Localization.Extensions;
using SafePmt.Application.Core;
using SafePmt.Application.Core.Pmt;

namespace SafePmt.Application.Application
{
    /// <summary>
    /// Holds the window title and size. The title is the project name plus the default title, with
    /// an asterisk added while there are unsaved edits.
    /// </summary>
    public class ApplicationInfoViewModel : BindableBase
    {
        /// <summary>
        /// The file service is taken only when the callback runs: building it opens the file named on
        /// the command line, whose path this view model must already be subscribed to hear.
        /// </summary>
        public ApplicationInfoViewModel(IEventAggregator eventAggregator, Lazy<IPmtService> pmtService)
        {
            // A Yes to the question on closing with unsaved edits saves the open file.
            SaveProjectCallback = isSave =>
            {
                if (isSave && pmtService.Value.SavePmtCommand.CanExecute(null))
                {
                    pmtService.Value.SavePmtCommand.Execute(null);
                }
            };
            eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtFilePathChanged>()
                           .Subscribe(OnPmtProjectPathChanged);
            eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelUserEdited>()
                           .Subscribe(OnPmtModelUserEdited);
        }

        public string Title
        {
            // If no title has been set yet, the default application title is shown.
            get => _title ?? Const.DefaultApplicationTitle;
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public bool IsEdited
        {
            get => _isEdited;
            private set
            {
                _isEdited = value;
                RaisePropertyChanged(nameof(IsEdited));
            }
        }

        public Action<bool> SaveProjectCallback { get; }

        /// <summary>
        /// The question asked on closing with unsaved edits, as the file commands ask it.
        /// </summary>
        public string ClosingCaption => "IDS_Application_Title".L();

        public string ClosingMessage => "IDS_Save_Changes".L();

        public double Height => 900;

        public double Width => 1400;

        private void OnPmtProjectPathChanged(string newProjectPath)
        {
            UpdateApplicationTitle(newProjectPath);
        }

        private void UpdateApplicationTitle(string pmtFilePath)
        {
            Title = GetCurrentApplicationTitle(pmtFilePath);
        }

        /// <summary>
        /// For example, a path like "C:\p\Line1.pmt" gives "Line1 - SafePMT2". A null or empty path
        /// gives just "SafePMT2".
        /// </summary>
        private static string GetCurrentApplicationTitle(string pmtFilePath)
        {
            if (!string.IsNullOrEmpty(pmtFilePath))
            {
                var currentProjectName = Path.GetFileNameWithoutExtension(pmtFilePath);
                return $"{currentProjectName} - {Const.DefaultApplicationTitle}";
            }

            return Const.DefaultApplicationTitle;
        }

        /// <summary>
        /// Trimming first means the asterisk appears only once, even if the edit event fires
        /// several times.
        /// </summary>
        private void OnPmtModelUserEdited((bool isModelEdited, Guid? guid, string identifiersChain) valueTuple)
        {
            // A new path also clears the asterisk, because the title is rebuilt from scratch.
            Title = Title.TrimEnd(_userEditedCharacter);
            IsEdited = valueTuple.isModelEdited;
            if (valueTuple.isModelEdited)
            {
                Title += _userEditedCharacter;
            }
        }

        private static class Const
        {
            public const string DefaultApplicationTitle = "SafePMT2";
        }

        private const char _userEditedCharacter = '*';

        private string _title;

        private bool _isEdited;
    }
}
