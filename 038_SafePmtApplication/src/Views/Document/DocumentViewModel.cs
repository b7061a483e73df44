/*
 * View model for the document region that tracks the current PMT model and a string filter, and
 * reacts to events from the aggregator. The constructor subscribes to model changes, user edits,
 * reset requests and created reports, then builds its state from the service's current model.
 * Navigation applies the filter parameters and, while no PDF view is active, opens one on the
 * existing report output files. User edits are written back into the PMT file after the property
 * is looked up in an index built from the first exportable sheet. A created report is saved to
 * disk and shown in a PDF view, after any earlier non-original PDF views are closed.
 */
using Prism.Mvvm;
using SafePlc.Common.Localization.Extensions;
using SafePLC.Common.Logger.Interfaces;
using SafePmt.Application.Core;
using SafePmt.Application.Core.Infrastructure.Extensions;
using SafePmt.Application.Core.Pmt;
using SafePmt.Application.Core.Pmt.Model;
using SafePmt.Application.Regions;
using SafePmt.Application.SafePlcAdapter.PubSubEvents;
using SafePmt.Application.Views.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace SafePmt.Application.Views.Document
{
    public class DocumentViewModel : BindableBase, Prism.Regions.INavigationAware
    {
        private IPmtModel _pmt;
        private IEnumerable<string> _pmtFilter;
        private readonly Prism.Regions.IRegionManager _regionManager;
        private readonly ILogger _logger;
        /// <summary>
        /// Maps each element id, parsed as a Guid, to those of its exportable properties that also
        /// appear in the metadata view's list. It is null when the model has no exportable sheet
        /// and is rebuilt on every model change.
        /// </summary>
        private Dictionary<Guid, IEnumerable<SafePmt.Model.PmtExportableProperty>> _elementsAndProperties;

        public DocumentViewModel(Prism.Events.IEventAggregator eventAggregator, IPmtService pmtService, ILoggerFactory loggerFactory, Prism.Regions.IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _pmt = pmtService.Pmt;
            _logger = loggerFactory.Create("PMT Application");

            eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelChanged>().Subscribe(OnPmtModelChanged);
            // Only edits that carry both an owner id and a non-empty property id reach
            // OnPmtModelUserEdited. Any other edit is dropped here without a log entry.
            eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelUserEdited>().Subscribe((modelEditedTuple) =>
            {
                if (modelEditedTuple.propertyOwnerId.HasValue && !String.IsNullOrEmpty(modelEditedTuple.propertyId))
                {
                    OnPmtModelUserEdited(modelEditedTuple.propertyOwnerId, modelEditedTuple.propertyId);
                }
            });
            // ResetAllValuesCommand is only set from outside through its public setter; the ?.
            // turns the event into a no-op while it is null.
            eventAggregator.GetEvent<ResetAllDataViewValuesToDefaultEvent>().Subscribe(() => ResetAllValuesCommand?.Execute(null));
            eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtReportCreated>().Subscribe(OnPmtReportCreated);
            // Building Pmt and the index here lets edits that arrive before any PmtModelChanged
            // event still be resolved.
            OnPmtModelChanged(pmtService.Pmt);
        }

        public ICommand ResetAllValuesCommand { get; set; }

        public IPmtModel Pmt
        {
            get => _pmt;
            set
            {
                _pmt = value;
                RaisePropertyChanged();
            }
        }

        public IEnumerable<string> PmtFilter
        {
            get => _pmtFilter;
            set
            {
                // Skips the notification when the new filter holds the same items, whatever their
                // order.
                if (IsFiltersEqual(_pmtFilter, value)) { return; }

                _pmtFilter = value;
                RaisePropertyChanged();
            }
        }

        public void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            var parameters = navigationContext.Parameters;
            // Navigation without parameters leaves both the filter and the views as they are.
            if (parameters == null || !parameters.Any())
            {
                return;
            }

            var forceFilterDataUpdate = parameters.TryGetValue("ForceFilterDataUpdate", out bool result) && result;
            // When ForceFilterDataUpdate is true, the backing field is cleared without a
            // notification. The PmtFilter assignment below then compares against null and raises
            // PropertyChanged even if the new filter equals the old one.
            _pmtFilter = forceFilterDataUpdate ? null : _pmtFilter;

            // A missing DocumentFilterData parameter sets an empty filter rather than keeping the
            // previous one.
            PmtFilter = parameters.TryGetValue("DocumentFilterData", out IEnumerable<string> data_result) ? data_result : Enumerable.Empty<string>();
            if (!IsPdfReportsPresented())
            {
                NavigateToReportOutputView(Pmt.ReportOutputsDirectoryPath);
            }
        }

        public bool IsNavigationTarget(Prism.Regions.NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to the view.
            return true;
        }

        public void OnNavigatedFrom(Prism.Regions.NavigationContext navigationContext)
        { }

        private void OnPmtModelChanged(IPmtModel pmt)
        {
            Pmt = pmt;
            _elementsAndProperties = GetElementsAndProperties(pmt);
        }

        private static Dictionary<Guid, IEnumerable<SafePmt.Model.PmtExportableProperty>> GetElementsAndProperties(IPmtModel pmt)
        {
            // Only the first exportable sheet is indexed, so properties on other sheets can't be
            // resolved for edits.
            var firstSheet = pmt.MetaDataView.ExportableSheets.FirstOrDefault();

            // Each element keeps only the properties found in the metadata view's
            // ExportableProperties (compared with ==), and elements left with none are dropped.
            // The property sequences stay lazy, so the filter runs again on every lookup. Element
            // ids must parse as Guids.
            return firstSheet == null ? null : firstSheet.LogicalElements
                .Select(e => new
                {
                    Element = e,
                    Properties = e.ExportableProperties.Where(ep => pmt.MetaDataView.ExportableProperties.Any(s => s == ep))
                })
                .Where(r => r.Properties.Any())
                .ToDictionary(d => Guid.Parse(d.Element.Id), s => s.Properties);
        }

        private static bool IsFiltersEqual(IEnumerable<string> a, IEnumerable<string> b)
        {
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            var list1 = a.ToList();
            var list2 = b.ToList();

            // Counts must match and every item of a must occur in b. For example, [x,y] equals
            // [y,x], and [x,x,y] also equals [x,y,y] because repeats aren't counted.
            return list1.Count == list2.Count && list1.All(list2.Contains);
        }

        private void OnPmtModelUserEdited(Guid? propertyOwnerId, string propertyId)
        {
            // The checks run in this order, and the first one that fails logs its own localized
            // reason and leaves the file unchanged.
            if (_elementsAndProperties == null)
            {
                _logger.LogError($"{"IDS_Pmt_File_Property_Unable_To_Set".L()}. Reason: {"IDS_Pmt_File_Property_Unable_To_Set_Reason_1".L()}");
                return;
            }

            if (!propertyOwnerId.HasValue)
            {
                _logger.LogError($"{"IDS_Pmt_File_Property_Unable_To_Set".L()}. Reason: {"IDS_Pmt_File_Property_Unable_To_Set_Reason_2".L()}");
                return;
            }

            if (propertyId == null)
            {
                _logger.LogError($"{"IDS_Pmt_File_Property_Unable_To_Set".L()}. Reason: {"IDS_Pmt_File_Property_Unable_To_Set_Reason_3".L()}");
                return;
            }

            if (Pmt.PmtFile == null)
            {
                _logger.LogError($"{"IDS_Pmt_File_Property_Unable_To_Set".L()}. Reason: {"IDS_Pmt_File_Property_Unable_To_Set_Reason_4".L()}");
                return;
            }

            // This finds the index entry for the owner Guid, then the property with the matching
            // Id. A missing owner gives a default pair whose null Value short-circuits the lookup
            // to null.
            var element = _elementsAndProperties?.SingleOrDefault(s => s.Key.Equals(propertyOwnerId.Value))
                            .Value?.SingleOrDefault(a => a.Id == propertyId);
            if (element == null)
            {
                _logger.LogError($"{"IDS_Pmt_File_Property_Unable_To_Set".L()}. Reason: {"IDS_Pmt_File_Property_Unable_To_Set_Reason_5".L()}");
                return;
            }

            // The Guid is turned into "N" format (32 hex digits, no hyphens), so file element ids
            // match only when they are stored that way.
            var id = propertyOwnerId.Value.ToString("N");

            var editableProperty = Pmt.PmtFile.Elements.SingleOrDefault(s => s.Id == id)
                                        ?.Properties.SingleOrDefault(a => a.Id == propertyId);

            if (editableProperty == null)
            {
                _logger.LogError($"{"IDS_Pmt_File_Property_Unable_To_Set".L()}. Reason: {"IDS_Pmt_File_Property_Unable_To_Set_Reason_6".L()}");
                return;
            }

            // The new value comes from the edited metadata property, not from the event. A null
            // value skips SetValue but is still logged as a change, written as "null".
            var value = element.TryGetCustomValue();

            if (value != null)
            {
                try
                {
                    editableProperty.SetValue(value, true);
                }
                catch (IxbeNor.SafePmt.Compiler.Core.Exceptions.SetValueException)
                {
                    _logger.LogError($"{"IDS_Pmt_File_Property_Unable_To_Set".L()}. Reason: {"IDS_Pmt_File_Property_Unable_To_Set_Reason_7".L()}");
                    return;
                }
            }

            var logMessage = String.Format("IDS_Pmt_File_Property_Value_Changed".L(), element.UserName.L(), value == null ? "null" : value.ToString());
            _logger.LogInfo(logMessage);
        }

        private void NavigateToReportOutputView(string pmtReportOutputsDirectoryPath)
        {
            // Returns without navigating when the folder is missing or empty. Only its top-level
            // files are listed, of any type.
            if (!Directory.Exists(pmtReportOutputsDirectoryPath) ||
                !Directory.GetFiles(pmtReportOutputsDirectoryPath).Any())
            {
                return;
            }

            // The PDF view receives every file path in the folder under ReportOutputFilesPaths.
            var navigationParameters = new Prism.Regions.NavigationParameters
            {
                { "ReportOutputFilesPaths", Directory.GetFiles(pmtReportOutputsDirectoryPath).ToList() }
            };
            _regionManager.RequestNavigate(ViewRegions.DocumentRegion, NavigationUris.PdfView, navigationParameters);
        }

        private void OnPmtReportCreated(Stream stream)
        {
            // Closing the earlier non-original PDF views first keeps a single validation report
            // open alongside the original reports.
            CloseExistingValidationReport();

            // The file name is the localized validation title plus .pdf, so it changes with the UI
            // language.
            var fileName = "IDS_Pmt_PMT_Validation".L() + ".pdf";
            var reportPath = SafePmt.Application.Core.Infrastructure.Extensions.FileExtensions.WriteToDirectory(stream, _pmt.ReportOutputsDirectoryPath, fileName, false);

            // Navigation happens only if the path returned by the write exists on disk.
            if (File.Exists(reportPath))
            {
                var navigationParameters = new Prism.Regions.NavigationParameters
                {
                    { "ReportOutputFilesPaths", new List<string> { reportPath } }
                };
                _regionManager.RequestNavigate(ViewRegions.DocumentRegion, NavigationUris.PdfView, navigationParameters);
            }
        }

        private void CloseExistingValidationReport()
        {
            // Only views whose DataContext is a PdfViewModel with IsOriginalReport false are
            // closed; original reports stay open.
            foreach (var pdfViewModel in _regionManager.Regions[ViewRegions.DocumentRegion].ActiveViews.OfType<PdfView>().Select(d => d.DataContext)
                .OfType<PdfViewModel>().Where(s => !s.IsOriginalReport))
            {
                pdfViewModel.CloseCommand.Execute(null);
            }
        }

        private bool IsPdfReportsPresented()
        {
            // OnNavigatedTo uses this to open report files only while no PdfView is active in the
            // document region.
            return _regionManager.Regions[ViewRegions.DocumentRegion].ActiveViews.OfType<PdfView>().Any();
        }
    }
}
