/*
 * Builds the browser tree from the PMT model and turns tree selection into navigation of the
 * document region. The tree is rebuilt whenever a PmtModelChanged event arrives, and on
 * construction if a model is already loaded. Each rebuild also reloads the custom presentations
 * and refreshes the device information ribbon command. It also gives the browser service the
 * tree's logical element ids in display order. Selecting a node navigates the document view, with
 * the ids of that node's subtree as filter data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomPresentation.Core.Interfaces;
using CustomPresentation.Core.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.LibraryProvider.Model.Descriptors.PmtExport;
using SafePmt.Application.Core;
using SafePmt.Application.Core.Pmt;
using SafePmt.Application.Core.Pmt.Model;
using SafePmt.Application.Core.ShellInterfaces;
using SafePmt.Application.Regions;
using SafePmt.Model;
using SafePmt.Model.Interfaces;

namespace SafePmt.Application.Views.Browser;

public class BrowserViewModel : BindableBase
{
    private readonly IIconProvider _iconProvider;
    private readonly IRegionManager _regionManager;
    private IEnumerable<BrowserViewModelNode> _content;
    private BrowserViewModelNode _selectedNode;
    private readonly ICustomPresentationService _customPresentationService;
    private readonly ILogger _logger;
    private readonly IPmtService _pmtService;
    private readonly IRibbonService _ribbonService;
    private readonly IBrowserService _browserService;
    private const string _deviceInformationName = "IDS_Device_Information";

    public BrowserViewModel(IIconProvider iconProvider,
        IPmtService pmtService,
        IEventAggregator eventAggregator,
        IRegionManager regionManager,
        IRibbonService ribbonService,
        ICustomPresentationService customPresentationService,
        ILoggerFactory loggerFactory,
        IBrowserService browserService)
    {
        _iconProvider = iconProvider;
        _regionManager = regionManager;
        _pmtService = pmtService;
        _ribbonService = ribbonService;
        _customPresentationService = customPresentationService;
        _browserService = browserService;
        _logger = loggerFactory.Create(nameof(BrowserViewModel));
        // A model that is already loaded is shown at once; later models arrive through the
        // subscription below.
        if (pmtService.Pmt != null)
        {
            LoadPmtModel(pmtService.Pmt);
        }

        eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtModelChanged>().Subscribe(ApplicationCoreModuleEvents_OnPmtModelChanged);
    }

    public BrowserViewModelNode SelectedNode
    {
        get => _selectedNode;

        set
        {
            // Because of the reference comparison, selecting the same node again neither navigates
            // nor raises a change.
            if (ReferenceEquals(_selectedNode, value))
            {
                return;
            }

            _selectedNode = value;
            // Navigates with ForceFilterDataUpdate set to false; only a model load forces the
            // update.
            NavigateToDocument(false);
            RaisePropertyChanged();
        }
    }

    public IEnumerable<BrowserViewModelNode> Content
    {
        get => _content;

        set
        {
            _content = value;
            RaisePropertyChanged();
        }
    }

    private void ApplicationCoreModuleEvents_OnPmtModelChanged(IPmtModel pmtModel)
    {
        LoadPmtModel(pmtModel);
    }

    private void LoadPmtModel(IPmtModel pmtModel)
    {
        PmtExportNode exportNode = pmtModel.ExportTreeView.GetRoot();
        IPmtData meta = pmtModel.MetaDataView;

        // Custom presentations and the ribbon command are refreshed before the master check, so
        // they update even when the tree cannot be built.
        LoadCustomPresentations(_pmtService?.Pmt?.ViewsDirectoryPath);

        PmtExportableLogicalElement masterPmtExportableElement = GetMasterElement();
        // Without a master element, the previous Content and selection stay as they were.
        if (masterPmtExportableElement is null)
        {
            _logger.Log(LogLevels.Error, "Can't find master in pmt data.");
            return;
        }

        var folder = new BrowserViewModelMasterFolderNode(
            masterPmtExportableElement.LibraryId,
            exportNode,
            meta,
            _iconProvider,
            masterPmtExportableElement.Id);
        // Content holds a single root, the master folder.
        Content = new List<BrowserViewModelNode> { folder };
        if (_browserService is BrowserService castBrowserService)
        {
            // The ordered id list is pushed only when the service is the concrete BrowserService.
            castBrowserService.OrderedPmtElementsIds = Content.SelectMany(GetLogicalElementIds);
        }

        // The backing field is set directly, so the setter's unforced navigation is skipped; the
        // forced navigation and the change notification follow by hand.
        _selectedNode = Content.FirstOrDefault();
        NavigateToDocument(true);
        RaisePropertyChanged(nameof(SelectedNode));
    }

    /// <summary>
    /// Collects AssociatedLogicalElementId values depth-first: first the node's direct item
    /// children, then each child's subtree. For a root with item A and folder B holding item C, the
    /// result is A, C. The node's own id is not included.
    /// </summary>
    private IEnumerable<string> GetLogicalElementIds(BrowserViewModelNode browserViewModelNode)
    {
        var ids = new List<string>();
        ids.AddRange(browserViewModelNode?.Children?.OfType<BrowserViewModelItemNode>()
                         .Select(c => c.AssociatedLogicalElementId)
                     ?? Array.Empty<string>());

        if (browserViewModelNode?.Children == null)
        {
            return ids;
        }

        foreach (var child in browserViewModelNode.Children)
        {
            ids.AddRange(GetLogicalElementIds(child));
        }

        return ids;
    }

    private PmtExportableLogicalElement GetMasterElement()
    {
        var pmtSheet = GetSheet(_pmtService);

        if (pmtSheet is null)
        {
            return null;
        }

        // The master is the logical element whose LibraryId equals the sheet's NodeId;
        // SingleOrDefault throws if more than one element matches.
        return pmtSheet.LogicalElements.SingleOrDefault(f => f.LibraryId == pmtSheet.NodeId);
    }

    private PmtExportableSheet GetSheet(IPmtService pmtService)
    {
        // Only the first exportable sheet is looked at; a null at any step yields null.
        return pmtService?.Pmt?.MetaDataView?.ExportableSheets?.FirstOrDefault();
    }

    private void NavigateToDocument(bool forceUpdate)
    {
        // Takes the ids of the selected node and all its descendants, with nulls dropped; with no
        // selection, the filter is empty.
        IEnumerable<string> guids = _selectedNode?.GetDescendantsAndSelf()?.Select(x => x.Id).Where(x => x != null) ?? Enumerable.Empty<string>();

        var navigationParameter = new NavigationParameters
        {
            { "DocumentFilterData", guids },
            { "ForceFilterDataUpdate", forceUpdate }
        };

        _regionManager.RequestNavigate("DocumentRegion", NavigationUris.Document, navigationParameter);
    }

    private void LoadCustomPresentations(string presentationDirectoryPath)
    {
        try
        {
            IEnumerable<global::CustomPresentation.Core.Model.CustomPresentation> customPresentations = _customPresentationService.LoadCustomPresentations(presentationDirectoryPath);
            CreateRibbonForDeviceInformationPresentation(customPresentations);
        }
        catch (Exception e)
        {
            // Any load failure is logged and swallowed, so the browser tree is still built.
            _logger.Log(LogLevels.Error, e.Message);
        }
    }

    private void CreateRibbonForDeviceInformationPresentation(IEnumerable<global::CustomPresentation.Core.Model.CustomPresentation> presentations)
    {
        // Existing custom data views and the previous ribbon group are cleared first, so a reload
        // leaves no stale view or duplicate command, even when no device information presentation
        // exists.
        CloseExistingCustomDataViews();
        _ribbonService.UnregisterRibbonCommandGroup("IDS_Ribbon_Page_Home", _deviceInformationName);

        // Matching is by name; if more than one presentation has this name, SingleOrDefault
        // throws, and LoadCustomPresentations logs the exception.
        global::CustomPresentation.Core.Model.CustomPresentation deviceInformationPresentation = presentations.SingleOrDefault(f => f.Name == _deviceInformationName);
        if (deviceInformationPresentation is null)
        {
            return;
        }

        var ribbonCommand = new RibbonCommand
        {
            Title = deviceInformationPresentation.Name,
            TargetPlace = new RibbonCommandTargetPlace("IDS_Ribbon_Page_Home", _deviceInformationName),
            Command = new DelegateCommand(OnOpenDeviceInformationCommand)
        };
        _ribbonService.RegisterCommand(ribbonCommand);
    }

    private void OnOpenDeviceInformationCommand()
    {
        // The master is resolved again when the command runs, so the command follows the currently
        // loaded model.
        PmtExportableLogicalElement masterElement = GetMasterElement();
        if (masterElement == null)
        {
            return;
        }

        // The presentation must also be associated with the master's library id.
        global::CustomPresentation.Core.Model.CustomPresentation presentationData = _customPresentationService.GetCustomPresentations()
            .SingleOrDefault(g => g.Name == _deviceInformationName &&
                                  g.AssociatedObjectName == masterElement.LibraryId);
        if (presentationData == null)
        {
            return;
        }

        var navigationParameter = new NavigationParameters
        {
            { "AssociatedObjectId", presentationData.AssociatedObjectName }, { "SelectedNodeId", masterElement.Id }
        };

        _regionManager.RequestNavigate("DocumentRegion", NavigationUris.CustomView, navigationParameter);
    }

    private void CloseExistingCustomDataViews()
    {
        // Only one custom data view is expected in the region; SingleOrDefault throws if there are
        // several.
        var existingView = _regionManager.Regions["DocumentRegion"].ActiveViews.SingleOrDefault(f => f is CustomDataView.CustomDataView);
        var view = existingView as CustomDataView.CustomDataView;
        if (view != null)
        {
            _regionManager.Regions["DocumentRegion"].Remove(view);
        }
    }
}
