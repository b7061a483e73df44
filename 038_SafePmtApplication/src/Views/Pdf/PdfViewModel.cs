using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using SafePlc.Common.Localization.Extensions;
using SafePmt.Application.Core;
using SafePmt.Application.Extensions;
using SafePmt.Application.Views.Common;

namespace SafePmt.Application.Views.Pdf
{
    /// <summary>
    /// View model of the PDF view: the report files it shows, whether they are the reports of the
    /// opened file or a newly generated validation report, and whether a report is signed.
    /// </summary>
    public class PdfViewModel : BindableBase, INavigationAware, IClosableViewModel, INameable
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private IList<string> _reportOutputFilesPaths = new List<string>();

        public PdfViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            CloseCommand = new DelegateCommand(() => _regionManager.CloseAssociatedView(this));
        }

        public IList<string> ReportOutputFilesPaths
        {
            get => _reportOutputFilesPaths;
            private set
            {
                _reportOutputFilesPaths = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// False for the validation report that Validate writes under its fixed name; such a view
        /// is closed when the next report is generated.
        /// </summary>
        public bool IsOriginalReport => !ReportOutputFilesPaths.Any(p => Path.GetFileName(p) == "IDS_Pmt_PMT_Validation".L() + ".pdf");

        public string Name => string.Join(", ", ReportOutputFilesPaths.Select(Path.GetFileNameWithoutExtension));

        public ICommand CloseCommand { get; }

        public bool CanClose => true;

        /// <summary>
        /// Every navigation opens a view of its own.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => false;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Locking the configuration needs a signed report, so the signed state of the shown
        /// reports is published.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (!navigationContext.Parameters.TryGetValue("ReportOutputFilesPaths", out List<string> paths))
            {
                return;
            }

            ReportOutputFilesPaths = paths;
            _eventAggregator.GetEvent<ApplicationCoreModuleEvents.PdfReportSignedChanged>().Publish(paths.Any(IsSigned));
        }

        /// <summary>
        /// A digitally signed PDF holds a signature dictionary, which alone carries a /ByteRange.
        /// </summary>
        private static bool IsSigned(string path)
        {
            return File.Exists(path) && Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(path)).Contains("/ByteRange");
        }
    }
}
