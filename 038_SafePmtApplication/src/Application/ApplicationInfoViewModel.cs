using System;
using System.IO;
using Prism.Events;
using Prism.Mvvm;
using SafePmt.Application.Core;

namespace SafePmt.Application.Application
{
    /// <summary>
    /// Holds the window title and size. The title is the project name plus the default title, with
    /// an asterisk added while there are unsaved edits.
    /// </summary>
    public class ApplicationInfoViewModel : BindableBase
    {
        public ApplicationInfoViewModel(IEventAggregator eventAggregator)
        {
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
    }
}
