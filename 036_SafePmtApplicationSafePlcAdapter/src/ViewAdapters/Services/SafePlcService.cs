/*
 * Bridges the application's PMT model to the SafePLC engine. Initialize marks the engine as
 * running inside the PMT application, gives it a service factory over the Prism container and
 * starts it. Each PmtModelChanged event then tears down the current device interfaces, loads the
 * file's XML documents into the engine's document view model, builds a logical device from the
 * file's first exportable sheet, makes that device the only child of the logical tree and
 * activates it. Destroy tears down the device interfaces again.
 */
using Prism.Events;
using Prism.Ioc;
using static SafePmt.Application.Core.ApplicationCoreModuleEvents;
using SafePmt.Application.Core.Pmt.Model;
using SafePLC;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.ServiceFactory;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Providers;
using ServiceFactory = SafePLC.Common.ServiceFactory.ServiceFactory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePmt.Model;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.Services
{
    class SafePlcService : ISafePlcService
    {
        private readonly ILogger _logger;

        // ReSharper disable once SuggestBaseTypeForParameter
        public SafePlcService(IEventAggregator eventAggregator, ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.Create("SafePlcService");

            // The constructor subscribes, so the handler is active as soon as the singleton is
            // resolved, even before Initialize runs.
            eventAggregator.GetEvent<PmtModelChanged>().Subscribe(ApplicationCoreModuleEvents_OnPmtModelChanged);
        }

        public void Initialize(IContainerRegistry registry, IContainerProvider provider)
        {
            ProviderHelper.IsPmtApplication = true;
            // The engine resolves its services through the same container registry and provider
            // that the application uses.
            SafePlcApi.Current.ServiceFactory = new ServiceFactory(registry, provider);
            SafePlcApi.Current.Initialize(System.Windows.Application.Current, null, null);
        }

        public void Destroy()
        {
            SafePlcApi.Current?.MainVM?.DestroyDeviceInterfaces();
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private void ApplicationCoreModuleEvents_OnPmtModelChanged(IPmtModel pmtModel)
        {
            // Existing device interfaces are destroyed first, and this happens even when the new
            // file is rejected below.
            SafePlcApi.Current?.MainVM?.DestroyDeviceInterfaces();

            // A null document means the file had no structure definition. The handler then stops,
            // leaving no device active.
            var documentViewModel = CreateDocument(pmtModel);

            if (documentViewModel == null)
            {
                return;
            }

            var logicalDeviceVm = CreateLogicalDevice(pmtModel);

            // This should never happen. LogicalDevice is a required element. And regardless we don't want to proceed if this happens.
            if (logicalDeviceVm == null)
            {
                return;
            }

            // Without a main view model the tree is left unchanged, but the device is still
            // activated on the document below.
            if (SafePlcApi.Current?.MainVM != null)
            {
                var logicalTreeChildren = SafePlcApi.Current.MainVM.DocVM.LogicalTreeVM.ChildrenVM;

                // The children are copied before removal, because removing items from the
                // collection while enumerating it would break the enumeration.
                var children = new List<ObjectVM>(logicalTreeChildren);

                children.ForEach(e => logicalTreeChildren.Remove(e));

                SafePlcApi.Current.MainVM.DocVM.LogicalTreeVM.ChildrenVM.Add(logicalDeviceVm);

                //This line should disable DocumentTabControl in main window.
                SafePlcApi.Current.MainVM.IsDeviceInterfaceMode = true;
            }

            documentViewModel.SetActiveDevices(logicalDeviceVm);
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private DocumentVM CreateDocument(IPmtModel pmtModel)
        {
            // A missing structure definition is logged with the file path and stops the load; the
            // normalization and dispatch data are optional.
            if (pmtModel.StructureDefinition == null)
            {
                _logger.Log(LogLevels.Error, "File {0} did not contain StructureDefinition to parse configuration", pmtModel.FilePath);
                return null;
            }

            var structureDefinition = pmtModel.StructureDefinition;
            var normalization = pmtModel.Normalization;

            var vm = SafePlcApi.Current.MainVM.DocVM;
            // The engine's existing document view model is reused, so the documents are added to
            // the one it already holds.
            vm.ModelAsDocumentM.SavedToFileFullPath = pmtModel.FilePath;
            vm.ModelAsDocumentM.AddDocument("StructureDefinition.xml", structureDefinition);

            if (!string.IsNullOrEmpty(normalization))
            {
                // Normalization arrives as text and is stored as UTF-8 bytes, while the structure
                // definition and dispatch file are passed on as given.
                vm.ModelAsDocumentM.AddDocument("Normalization.xml", System.Text.Encoding.UTF8.GetBytes(normalization));
            }

            if (pmtModel.DispatchFile != null)
            {
                vm.ModelAsDocumentM.AddDocument("Dispatch.xml", pmtModel.DispatchFile);
            }

            return vm;
        }

        private LogicalDeviceVM CreateLogicalDevice(IPmtModel pmtModel)
        {
            var opf = pmtModel.MetaDataView;
            var configuration = pmtModel.Configuration;
            var crcTable = pmtModel.CrcTable;

            // Only the first exportable sheet is used; a file with no sheet is logged as missing
            // PMT data values and yields no device.
            var pmtSheet = opf.ExportableSheets.FirstOrDefault();
            if (pmtSheet == null)
            {
                _logger.Log(LogLevels.Error, "File {0} did not contain PMT data values", pmtModel.FilePath);
                return null;
            }

            var nodeId = pmtSheet.NodeId;
            var name = pmtSheet.Name;

            var elementData = new ElementData()
            {
                LibraryObjectId = nodeId,
            };

            // The root element is the one whose library id equals the sheet's node id. If none
            // matches, the device is built with no properties.
            var rootPmtExportableLogicalElement = pmtSheet.LogicalElements.FirstOrDefault(el => el.LibraryId == pmtSheet.NodeId);

            if (rootPmtExportableLogicalElement != null)
            {
                foreach (var pmtExportableProperty in rootPmtExportableLogicalElement.ExportableProperties)
                {
                    // Properties of unsupported kinds come back null and are skipped.
                    var baseProperty = CreateProperty(pmtExportableProperty);
                    if (baseProperty != null)
                        elementData.AddProperty(baseProperty);
                }
            }

            var logicalDeviceM = new LogicalDeviceM(2, elementData, "MasterDevice")
            {
                Name = name
            };

            var logicalDeviceOrVmDictionary = new Dictionary<ICloneableObj, IObjectVM>();
            var logicalDeviceVm = new LogicalDeviceVM(logicalDeviceM, logicalDeviceOrVmDictionary, false);

            logicalDeviceM.DeviceConfiguration = new DeviceConfigurationM();
            // The configuration and CRC table are stored under fixed keys in a new device
            // configuration.
            logicalDeviceM.DeviceConfiguration["Modular200"] = configuration;
            logicalDeviceM.DeviceConfiguration["PMTHelper"] = crcTable;

            logicalDeviceVm.SetPmtData(opf);
            return logicalDeviceVm;
        }

        private BaseProperty CreateProperty(PmtExportableProperty pmtExportableProperty)
        {
            BaseProperty property;

            // Every converted property is linked to a library property that carries the exportable
            // property's id.
            var libraryBaseProperty = new LibraryBaseProperty()
            {
                Id = pmtExportableProperty.Id
            };

            // Cases are tried in order and the first matching interface wins. Nullable numerics
            // map double to float, int to int and uint to unsigned. A property that is neither
            // boolean, string nor one of these numerics returns null.
            switch (pmtExportableProperty)
            {
                case SafePmt.Model.Interfaces.IPmtExportablePropertyBoolean pmtPropertyBool:
                    property = new PropertyBool { Value = pmtPropertyBool.ValueBool };
                    break;
                case SafePmt.Model.Interfaces.IPmtExportablePropertyString pmtPropertyString:
                    property = new PropertyString { Value = pmtPropertyString.ValueString };
                    break;
                case SafePmt.Model.Interfaces.IExportablePropertyNumeric<double?> pmtPropertyNumeric:
                    property = new PropertyFloat { Value = pmtPropertyNumeric.OriginalValue };
                    break;
                case SafePmt.Model.Interfaces.IExportablePropertyNumeric<int?> pmtPropertyNumeric:
                    property = new PropertyInt { Value = pmtPropertyNumeric.OriginalValue };
                    break;
                case SafePmt.Model.Interfaces.IExportablePropertyNumeric<uint?> pmtPropertyNumeric:
                    property = new PropertyUInt { Value = pmtPropertyNumeric.OriginalValue };
                    break;
                default:
                    return null;
            }

            property.LibraryProperty = libraryBaseProperty;
            return property;
        }
    }
}
