/*
 * Batches changes to schematic view models between command executions and, when a post-execute or
 * force-update event arrives, re-lays them out in one pass. Added, removed and changed objects are
 * recorded through OnObjectAdded, OnObjectRemoved and OnPropertyChanged into lists of new and
 * dirty logical elements, deleted connector sets and sheets that need arranging. Events from the
 * VisualUpdateDispatcher singleton set per-batch flags such as forced or skipped arranging. Update
 * then sorts logical chains, builds one SheetArranger per affected sheet, spills overflowing items
 * onto sibling or new sheets, deletes emptied wiring sheets, reorders sheets and navigates to the
 * newly added item. Clear always runs afterwards and resets every list and flag, including the two
 * static ones shared by all instances.
 */
using SafePLC.Core.Arranger;
using SafePLC.Core.Commands;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SafePLC.Core.Observers
{
#pragma warning disable 612
    /// <summary>
    /// Observer that turns property and membership notifications into one batched layout update per
    /// command.
    /// </summary>
    class VisualItemUpdaterObserver : BasePropertyObserverVM
    {
        /// <summary>
        /// Document whose active scheme and active sheet decide which sheets count as active and
        /// where navigation ends.
        /// </summary>
        protected DocumentVM _owner;

        /// <summary>
        /// Static, so shared by every instance; true only while Update runs, during which
        /// OnPropertyChanged returns at once and added or removed visuals are not recorded as new
        /// or dirty.
        /// </summary>
        protected static bool _isExecuting = false;

        /// <summary>
        /// Static; while true OnPropertyChanged ignores every notification, including post-execute,
        /// and Clear sets it back to false after each pass.
        /// </summary>
        protected static bool _suspendUpdt = false;

        /// <summary>
        /// Set by EventSkipLogicalUpdate; makes UpdtLogicalChain return without sorting.
        /// </summary>
        protected bool _skipLogUpdate = false;

        /// <summary>
        /// Set by EventVisualRearrange; with auto-arrange on, Update first compresses the device of
        /// each affected scheme's active sheet.
        /// </summary>
        protected bool _visualRearrange = false;

        /// <summary>
        /// Set by EventForceArrange; makes IsAutoArrange true even when the global setting is off,
        /// unless _skipArrange is also set.
        /// </summary>
        protected bool _forceArrange = false;

        /// <summary>
        /// Set by EventSkipArrange; overrides both the forced and the global arrange setting.
        /// </summary>
        protected bool _skipArrange = false;

        /// <summary>
        /// Raised whenever a device item is added, removed or changed; Update then re-sorts the
        /// wiring and terminal sheets of the affected owners.
        /// </summary>
        protected bool _sheetOrder = false;

        /// <summary>
        /// Logical elements whose visuals were added outside an update and outside document
        /// opening; each is also put in _dirtyElements, and the first one drives navigation at the
        /// end of Update.
        /// </summary>
        protected List<LogicalElementVM> _newElements = new List<LogicalElementVM>();

        /// <summary>
        /// Logical elements to lay out again; Contains checks before each Add keep it free of
        /// duplicates. Every arranger receives all of them.
        /// </summary>
        protected List<LogicalElementVM> _dirtyElements = new List<LogicalElementVM>();

        /// <summary>
        /// Connector sets reported as deleted; a set sharing a connector with a pending one is
        /// merged into it instead of being added.
        /// </summary>
        protected List<ConnectorSet> _delConSets = new List<ConnectorSet>();

        /// <summary>
        /// Sheets that need an arranger even without a dirty element: target sheets of new items
        /// placed outside the active scheme, SDBus group sheets and sheets of deleted connectors.
        /// </summary>
        private readonly List<SheetVM> _manualSheetsVM = new List<SheetVM>();

        /// <summary>
        /// Sheets of the terminal, wiring, network, global network and SDBus group types on which a
        /// visual element was removed; each gets an arranger, and wiring ones left empty are
        /// deleted.
        /// </summary>
        protected List<SheetVM> _delOnSheetsVM = new List<SheetVM>();
        /// <summary>
        /// Accepts only the listed object types, registers the dispatcher singleton so its events
        /// arrive here, and sets the property names to watch; OnObjectAdded can extend that list
        /// later.
        /// </summary>
        public VisualItemUpdaterObserver(DocumentVM owner)
        {
            _owner = owner;

            // add valid types
            _validTypeList.Add(typeof(VisualUpdateDispatcher));
            _validTypeList.Add(typeof(VisualItemVM));
            _validTypeList.Add(typeof(VisualChildItemVM));
            _validTypeList.Add(typeof(LogicalElementVM));
            _validTypeList.Add(typeof(ConnectorSet));

            // register singleton
            RegisterObject(VisualUpdateDispatcher.Singleton);

            // define properties we need to watch
            _allProperties.Add(VisualUpdateDispatcher.EventPostExecute);
            _allProperties.Add(VisualUpdateDispatcher.EventForceUpdate);
            _allProperties.Add(VisualUpdateDispatcher.EventForceArrange);
            _allProperties.Add(VisualUpdateDispatcher.EventSkipArrange);
            _allProperties.Add(VisualUpdateDispatcher.EventSkipLogicalUpdate);
            _allProperties.Add(VisualUpdateDispatcher.EventVisualRearrange);
            _allProperties.Add(VisualUpdateDispatcher.EventDirty);
            _allProperties.Add(VisualUpdateDispatcher.EventConnectionDelete);
            _allProperties.Add(VisualUpdateDispatcher.EventDeleteOnSheet);
            _allProperties.Add("AbsLeft");
            _allProperties.Add("AbsTop");
            _allProperties.Add("IDP_Width");
            _allProperties.Add("IDP_Height");
            _allProperties.Add("IDP_Number_Connectors");
            _allProperties.Add("IDP_Number_Monitored_Connectors");
            _allProperties.Add("IDP_Number_Loop_Connectors");
            _allProperties.Add("IDP_CrossCircuitCheck1");
            _allProperties.Add("IDP_CrossCircuitCheck2");
            _allProperties.Add("IDP_CrossCircuitCheck3");
            _allProperties.Add("IDP_Supply_Voltage");
            _allProperties.Add("IDP_Axis_Count");
            _allProperties.Add("IDP_Network_Enabled");
            _allProperties.Add("ConnectionsVM");
            _allProperties.Add("ConnectedElementsVM");
            _allProperties.Add("IDP_AXIS_AND_DEVICE_FOR_ENCODER_COMB");
        }

        /// <summary>
        /// Gets true if an update is being executed
        /// </summary>
        public static bool IsExecuting
        {
            get { return _isExecuting; }
        }

        /// <summary>
        /// Gets or sets if the visual update should be suspended
        /// </summary>
        public static bool IsSuspendUpdt
        {
            get { return _suspendUpdt; }
            set { _suspendUpdt = value; }
        }

        /// <summary>
        /// Gets the list of the dirty sheets in the active scheme
        /// </summary>
        public List<SheetVM> DirtyActiveSheets
        {
            // Maps each dirty element to its visual in the active scheme's type, drops elements
            // without such a visual or sheet and removes repeats; three dirty elements on one
            // wiring sheet give one sheet. Used only by UpdtLogicalChain.
            get
            {
                // Empty result instead of null when there is no list.
                if (_dirtyElements == null)
                    return new List<SheetVM>();

                return
                    _dirtyElements
                        .Select(obj => obj.GetVisualElementForSchemeType(_owner.ActiveSchemeVM.SchemeType))
                        .Where(obj => obj != null)
                        .Select(obj => obj.ParentSheetVM)
                        .Where(obj => obj != null)
                        .Distinct()
                        .ToList();
            }
        }

        /// <summary>
        /// Gets the list of the dirty sheets
        /// </summary>
        public List<SheetVM> AllDirtySheets
        {
            // Computed fresh on each read, so Update's two reads see the lists as they are at that
            // moment.
            get
            {
                if (_dirtyElements == null)
                    return new List<SheetVM>();

                // Collects parent sheets in five scheme types for every dirty element; the single
                // Distinct at the end removes sheets found more than once.
                List<SheetVM> ret =
                    _dirtyElements
                        .Select(obj => obj.GetVisualElementForSchemeType(SchemeTypeM.Terminal))
                        .Where(obj => obj != null)
                        .Select(obj => obj.ParentSheetVM)
                        .Where(obj => obj != null)
                        .ToList();

                ret.AddRange(
                    _dirtyElements
                        .Select(obj => obj.GetVisualElementForSchemeType(SchemeTypeM.Wiring))
                        .Where(obj => obj != null)
                        .Select(obj => obj.ParentSheetVM)
                        .Where(obj => obj != null)
                    );

                ret.AddRange(
                    _dirtyElements
                        .Select(obj => obj.GetVisualElementForSchemeType(SchemeTypeM.Network))
                        .Where(obj => obj != null)
                        .Select(obj => obj.ParentSheetVM)
                        .Where(obj => obj != null)
                    );

                ret.AddRange(
                    _dirtyElements
                        .Select(obj => obj.GetVisualElementForSchemeType(SchemeTypeM.GlobalNetwork))
                        .Where(obj => obj != null)
                        .Select(obj => obj.ParentSheetVM)
                        .Where(obj => obj != null)
                    );

                ret.AddRange(
                    _dirtyElements
                        .Select(obj => obj.GetVisualElementForSchemeType(SchemeTypeM.SDBusGroups))
                        .Where(obj => obj != null)
                        .Select(obj => obj.ParentSheetVM)
                        .Where(obj => obj != null)
                    );

                // Functional and fast channel sheets count only for encoder combination items,
                // matching the filter applied when items are added or changed.
                ret.AddRange(
                    _dirtyElements
                        .OfType<LogicalEncoderCombItemVM>()
                        .Select(obj => obj.GetVisualElementForSchemeType(SchemeTypeM.Functional))
                        .Where(obj => obj != null)
                        .Select(obj => obj.ParentSheetVM)
                        .Where(obj => obj != null)
                    );

                ret.AddRange(
                    _dirtyElements
                        .OfType<LogicalEncoderCombItemVM>()
                        .Select(obj => obj.GetVisualElementForSchemeType(SchemeTypeM.FastChannel))
                        .Where(obj => obj != null)
                        .Select(obj => obj.ParentSheetVM)
                        .Where(obj => obj != null)
                    );

                return ret.Distinct().ToList();
            }
        }

        /// <summary>
        /// Returns true if the fast channel scheme is enabled
        /// </summary>
        public bool IsFastChannelEnabled()
        {
            // Judged by the parent device of the first dirty element only; false when the list is
            // empty or that element has no parent device.
            return _dirtyElements != null && _dirtyElements.Count > 0 && _dirtyElements.FirstOrDefault().ParentDeviceVM != null && _dirtyElements.FirstOrDefault().ParentDeviceVM.IsFastChannelSchemeEnabled();
        }

        public bool IsAutoArrange
        {
            // Example: global setting off and EventForceArrange received gives true; any
            // EventSkipArrange in the batch gives false whatever else is set.
            get { return (_forceArrange || MainVM.Singleton.IsAutoArrange) && !_skipArrange; }
        }

        /// <summary>
        /// Runs the layout stages in a fixed order; each stage reads lists filled by the
        /// notifications of the current batch and may add arrangers used by the later stages.
        /// </summary>
        protected void Update()
        {
            // Logical chain sorting runs before any arranger is built from the dirty sheets.
            UpdtLogicalChain();

            if (_visualRearrange && IsAutoArrange)
            {
                // For each scheme that holds a dirty sheet, the owner device of that scheme's
                // active sheet plus all its descendant logical elements, device first, are
                // compressed onto the active sheet.
                foreach (var scheme in AllDirtySheets.Select(obj => obj.ParentAsScheme).Distinct())
                {
                    // A null owner skips the scheme.
                    var dev = (LogicalElementVM)((SheetVM)scheme.ActiveSheet).Owner;

                    if (dev != null)
                    {
                        var elements = dev.GetAllDescendantsAs<LogicalElementVM>().ToList();
                        elements.Insert(0, dev);

                        DeviceRestructure.CompressedArrangeDevToSheet((SheetVM)scheme.ActiveSheet, elements);
                    }
                }
            }

            #region find new elements

            // Maps wiring and terminal visuals of new elements lying outside the active scheme to
            // the sheet of their first connected device item; that sheet is also queued in
            // _manualSheetsVM so it gets an arranger.
            var mappedElements = new Dictionary<VisualElementVM, SheetVM>();
            foreach (var logElement in _newElements)
            {
                // wiring
                var element = logElement.GetVisualElementForSchemeType(SchemeTypeM.Wiring);

                if (element != null && element.ParentSchemeVM != _owner.ActiveSchemeVM)
                {
                    var boxVMOnActive = element.ConnectedElements.FirstOrDefault(obj => obj.IsDevice);

                    if (boxVMOnActive != null)
                    {
                        // The visual is the key, so a later mapping for the same visual replaces
                        // the earlier one.
                        mappedElements[element] = boxVMOnActive.ParentSheetVM;

                        if (!_manualSheetsVM.Contains(boxVMOnActive.ParentSheetVM))
                        {
                            _manualSheetsVM.Add(boxVMOnActive.ParentSheetVM);
                        }
                    }
                }

                // terminal
                element = logElement.GetVisualElementForSchemeType(SchemeTypeM.Terminal);

                if (element != null && element.ParentSchemeVM != _owner.ActiveSchemeVM)
                {
                    var boxVMOnActive = element.ConnectedElements.FirstOrDefault(obj => obj.IsDevice);

                    if (boxVMOnActive != null)
                    {
                        mappedElements[element] = boxVMOnActive.ParentSheetVM;

                        if (!_manualSheetsVM.Contains(boxVMOnActive.ParentSheetVM))
                        {
                            _manualSheetsVM.Add(boxVMOnActive.ParentSheetVM);
                        }
                    }
                }
            }

            #endregion

            #region move connectors

            // Groups deleted connector sets into one DeleteConHandler per scheme, using the scheme
            // of each set's first logged element; sets without such an element, or whose handler
            // cannot be created, are skipped.
            var delConHandlers = new List<DeleteConHandler>();
            foreach (var conSet in _delConSets)
            {
                var element = conSet.ElementsWithLog.FirstOrDefault();

                if (element != null)
                {
                    var delConHandler = delConHandlers.FirstOrDefault(obj => obj.Scheme == element.ParentSchemeVM);

                    if (delConHandler == null)
                    {
                        delConHandler = DeleteConHandler.Create(element.ParentSchemeVM);

                        if (delConHandler != null)
                        {
                            delConHandlers.Add(delConHandler);
                        }
                    }

                    if (delConHandler != null)
                    {
                        delConHandler.AddConSet(conSet);
                        // Sheets of all elements of a handled set are queued so they get
                        // arrangers.
                        _manualSheetsVM.AddRange(conSet.ElementsWithLog.Select(obj => obj.ParentSheetVM).Where(obj => !_manualSheetsVM.Contains(obj)));
                    }
                }
            }
            // Handlers run only after all sets are grouped, using the batch's auto-arrange state.
            delConHandlers.ForEach(obj => obj.OnHandle(IsAutoArrange));

            #endregion

            #region setup arranger

            // Arrangers come first from dirty sheets, then from manual and deletion sheets not yet
            // covered; a null from SheetArranger.Create leaves the sheet without an arranger.
            var arrangers = new List<SheetArranger>();
            foreach (var sheet in AllDirtySheets)
            {
                var arranger = SheetArranger.Create(sheet);

                if (arranger != null)
                {
                    arrangers.Add(arranger);
                }
            }

            foreach (SheetVM manualSheet in _manualSheetsVM.Except(arrangers.Select(obj => obj.SheetVM)))
            {
                var arranger = SheetArranger.Create(manualSheet);

                if (arranger != null)
                {
                    arrangers.Add(arranger);
                }
            }

            foreach (var sheet in _delOnSheetsVM.Except(arrangers.Select(obj => obj.SheetVM)))
            {
                var arranger = SheetArranger.Create(sheet);

                if (arranger != null)
                {
                    arrangers.Add(arranger);
                }
            }

            foreach (var arranger in arrangers)
            {
                // Every dirty element is offered to every arranger.
                _dirtyElements.ForEach(obj => arranger.AddElement(obj, true));
            }
            // Each arranger's own auto-arrange state combines its CanArrange answer with the
            // batch-wide setting.
            arrangers.ForEach(obj => obj.IsAutoArrange = obj.CanArrange(IsAutoArrange));

            #endregion

            #region move elements between sheets

            // When the arranger that currently holds a mapped visual belongs to a different sheet,
            // the box is removed there and added as a new ItemBoxElement to the arranger of the
            // mapped sheet.
            foreach (var pair in mappedElements)
            {
                var arranger = arrangers.FirstOrDefault(obj => obj.BoxElements.Any(obj2 => obj2.Element == pair.Key));

                if (arranger != null && arranger.SheetVM != pair.Value)
                {
                    arranger.RemoveElement(pair.Key);

                    arranger = arrangers.FirstOrDefault(obj => obj.SheetVM == pair.Value);
                    var boxElement = new ItemBoxElement(pair.Key, false);
                    arranger.AddBoxElement(boxElement, true);
                }
            }

            #endregion

            #region layer left

            // Sheets that the arrangers depend on, but that have none yet, get pre-initialized
            // arrangers so they take part in the overflow pass.
            var tmpArrangerReset = new List<SheetVM>();
            foreach (var arranger in arrangers)
            {
                tmpArrangerReset.AddRange(arranger.GetDependentSheets());
            }
            foreach (var sheetVM in tmpArrangerReset.Distinct().Except(arrangers.Select(obj => obj.SheetVM)))
            {
                var arranger = SheetArranger.Create(sheetVM);
                if (arranger != null)
                {
                    arranger.PreInitialize();
                    arrangers.Add(arranger);
                }
            }

            // Sorts by scheme type in descending order, then by position within the scheme; two
            // sheets of one scheme at indices 4 and 2 are ordered 2 before 4.
            arrangers.Sort(
                (arr1, arr2) =>
                {
                    int ret = -arr1.SheetVM.SchemeType.CompareTo(arr2.SheetVM.SchemeType);

                    if (ret != 0)
                        return ret;

                    SchemeVM scheme = arr1.SheetVM.ParentAsScheme;
                    int idx1 = scheme.ChildrenVM.IndexOf(arr1.SheetVM);
                    int idx2 = scheme.ChildrenVM.IndexOf(arr2.SheetVM);
                    return idx1.CompareTo(idx2);
                });

            // Work queue of arrangers; SetupArranger returns items that no longer fit their sheet,
            // which are then spread over the other sheets of the same owner and, if needed, a new
            // sheet.
            var toArrange = arrangers.ToList();
            while (toArrange.Count != 0)
            {
                var arranger = toArrange.First();
                toArrange.Remove(arranger);

                var kickedItems = arranger.SetupArranger(arranger.CanArrange(IsAutoArrange));
                if (kickedItems.Count != 0)
                {
                    var scheme = arranger.SheetVM.ParentAsScheme;
                    var curIndex = scheme.ChildrenVM.IndexOf(arranger.SheetVM);

                    // Sibling sheets are those in the same scheme with the same owner, visited in
                    // scheme order.
                    foreach (var curSheet in scheme.ChildrenVM.OfType<SheetVM>().Where(obj => obj != arranger.SheetVM && obj.Owner == arranger.SheetVM.Owner))
                    {
                        // A sibling already queued is reused; one that exists but was already set
                        // up goes back to the front of the queue; otherwise a temporary arranger
                        // is created and kept only if it accepts items.
                        var sheetArranger = toArrange.FirstOrDefault(obj => obj.SheetVM == curSheet);
                        if (sheetArranger == null)
                        {
                            sheetArranger = arrangers.FirstOrDefault(obj => obj.SheetVM == curSheet);

                            if (sheetArranger != null)
                            {
                                toArrange.Insert(0, sheetArranger);
                            }
                            else
                            {
                                sheetArranger = SheetArranger.Create(curSheet);
                                sheetArranger.PreInitialize();
                            }

                        }

                        // Example: 5 items kicked and the sibling accepts 2, so 3 come back; the
                        // counts differ, so a new arranger is inserted next to the source (after
                        // it when its sheet lies later) and queued first, and the 3 go on to the
                        // next sibling.
                        var nonKickedItems = sheetArranger.AcceptKickedElements(kickedItems);

                        if (nonKickedItems.Count != kickedItems.Count && !arrangers.Contains(sheetArranger))
                        {
                            int newIndex = arrangers.IndexOf(arranger);
                            if (scheme.ChildrenVM.IndexOf(curSheet) > curIndex)
                                newIndex++;
                            arrangers.Insert(newIndex, sheetArranger);
                            toArrange.Insert(0, sheetArranger);
                        }

                        kickedItems = nonKickedItems;
                    }

                    if (kickedItems.Count != 0)
                    {
                        // Items no sibling accepts go to a new sheet with the same owner, attached
                        // right after the overflowing sheet; its arranger is queued first and
                        // inserted after the source arranger.
                        var newSheet = new SheetVM { Owner = arranger.SheetVM.Owner };
                        scheme.AttachChild(newSheet, false, curIndex + 1);
                        var otherArranger = SheetArranger.Create(newSheet);
                        int newIndex = arrangers.IndexOf(arranger);
                        arrangers.Insert(newIndex + 1, otherArranger);
                        toArrange.Insert(0, otherArranger);

                        kickedItems.ForEach(obj => otherArranger.AddBoxElement(obj, true));
                        otherArranger.PreInitialize();
                    }
                }
            }

            #endregion

            #region execute arranger
            // Every arranger is pre-initialized, only auto-arranging ones arrange, and post-setup
            // and connection updates run for all of them after every arrange call.
            arrangers.ForEach(obj => obj.PreInitialize());

            arrangers.Where(obj => obj.IsAutoArrange)
                .ToList()
                .ForEach(obj => obj.Arrange());

            arrangers.ForEach(obj => obj.PostSetupArranger());

            arrangers.ForEach(obj => obj.UpdateConnections());
            #endregion

            #region remove sheets without wiring items anymore

            // Wiring sheets on which something was removed and that hold no VisualItemVM any more
            // lose their arranger and are deleted.
            foreach (var sheet in _delOnSheetsVM.Where(obj => obj.SchemeType == SchemeTypeM.Wiring && !obj.GetAllDescendantsAs<VisualItemVM>().Any()))
            {
                var arranger = arrangers.First(obj => obj.SheetVM == sheet);
                arrangers.Remove(arranger);

                sheet.DoDelete();
            }

            #endregion

            #region sort visual sheet ordner

            // Runs once per owner for each wiring or terminal sheet that had an arranger; the
            // owner's sheets are collected and marked processed together.
            if (_sheetOrder)
            {
                var processedSheets = new List<SheetVM>();
                foreach (var ent in arrangers.Select(obj => obj.SheetVM))
                {
                    if (ent.SchemeType == SchemeTypeM.Wiring || ent.SchemeType == SchemeTypeM.Terminal)
                    {
                        if (!processedSheets.Contains(ent))
                        {
                            var owner = (ObjectVM)ent.Owner;
                            var scheme = ent.ParentAsScheme;
                            var relatedSheets = scheme.ChildrenVM.OfType<SheetVM>().Where(obj => obj.Owner == owner).ToList();
                            processedSheets.AddRange(relatedSheets);

                            if (relatedSheets.Count > 1)
                            {
                                // Sheets holding a device item come before those without; two with
                                // devices follow the position of their device's logical element
                                // among the owner's children; two without keep their current
                                // scheme order.
                                relatedSheets.Sort((sheet1, sheet2) =>
                                {
                                    var dev1 = sheet1.GetAllDescendantsAs<VisualItemVM>().FirstOrDefault(obj => obj.IsDevice);
                                    var dev2 = sheet2.GetAllDescendantsAs<VisualItemVM>().FirstOrDefault(obj => obj.IsDevice);

                                    if (dev1 != null && dev2 == null)
                                        return -1;
                                    else if (dev1 == null && dev2 != null)
                                        return 1;
                                    else if (dev1 != null && dev2 != null)
                                    {
                                        int idx1 = owner.ChildrenVM.IndexOf(dev1.LogicalElementVM);
                                        int idx2 = owner.ChildrenVM.IndexOf(dev2.LogicalElementVM);
                                        return idx1.CompareTo(idx2);
                                    }

                                    int curIndex1 = scheme.ChildrenVM.IndexOf(sheet1);
                                    int curIndex2 = scheme.ChildrenVM.IndexOf(sheet2);
                                    return curIndex1.CompareTo(curIndex2);
                                });
                                // Compares the sorted list with the scheme's children from index
                                // 0; at the first mismatch the sheet is moved to that index and
                                // the scan starts again, ending after a pass with no move.
                                // Example: sorted B, A against children A, B moves B to 0 and the
                                // next pass finds a match.
                                bool retry;
                                do
                                {
                                    retry = true;
                                    for (int i = 0; i < relatedSheets.Count; ++i)
                                    {
                                        var sheet = relatedSheets[i];
                                        var curSheet = scheme.ChildrenVM[i];
                                        if (sheet != curSheet)
                                        {
                                            scheme.ChildrenVM.Move(scheme.ChildrenVM.IndexOf(sheet), i);
                                            retry = false;
                                            break;
                                        }
                                    }
                                }
                                while (!retry);
                            }
                        }
                    }
                }
            }

            #endregion

            #region shall we show the contents of the sheet (kind of hack)

            // Navigation uses only the first new element; with none, Update ends here.
            var item = _newElements.FirstOrDefault();
            if (item == null)
            {
                return;
            }

            // Skipped entirely when the element is a terminal logical item.
            if (!(item is LogicalItemVM) || !((LogicalItemVM)item).IsTerminal)
            {
                var visualItem = item.GetVisualChildForSchemeType(SchemeTypeM.Terminal);
                if (visualItem != null && visualItem.ParentSheetVM != null)
                {
                    // Centers the view when the sheet holds exactly one non-terminal item, as with
                    // a device alone on a fresh sheet.
                    bool scrollToCenter = visualItem.ParentSheetVM.ChildrenVM.OfType<VisualItemVM>().Count(obj => !obj.IsTerminal) == 1;

                    visualItem.ParentSheetVM.NavigateToVisualCanvasItem(visualItem, scrollToCenter);
                }

                visualItem = item.GetVisualChildForSchemeType(SchemeTypeM.Wiring);
                if (visualItem != null && visualItem.ParentSheetVM != null)
                {
                    bool scrollToCenter = visualItem.ParentSheetVM.ChildrenVM.OfType<VisualItemVM>().Count(obj => !obj.IsTerminal) == 1;

                    visualItem.ParentSheetVM.NavigateToVisualCanvasItem(visualItem, scrollToCenter);
                }

                visualItem = item.GetVisualChildForSchemeType(SchemeTypeM.Network);
                if (visualItem != null && visualItem.ParentSheetVM != null)
                {
                    visualItem.ParentSheetVM.ChildrenVM.OfType<VisualItemVM>().Count(obj => !obj.IsTerminal);
                    visualItem.ParentSheetVM.NavigateToVisualCanvasItem(visualItem, false);
                }

                visualItem = item.GetVisualChildForSchemeType(SchemeTypeM.GlobalNetwork);
                if (visualItem != null && visualItem.ParentSheetVM != null)
                {
                    visualItem.ParentSheetVM.ChildrenVM.OfType<VisualItemVM>().Count(obj => !obj.IsTerminal);
                    visualItem.ParentSheetVM.NavigateToVisualCanvasItem(visualItem, false);
                }

                visualItem = item.GetVisualChildForSchemeType(SchemeTypeM.SDBusGroups);
                if (visualItem != null && visualItem.ParentSheetVM != null)
                {
                    visualItem.ParentSheetVM.ChildrenVM.OfType<VisualItemVM>().Count(obj => !obj.IsTerminal);
                    visualItem.ParentSheetVM.NavigateToVisualCanvasItem(visualItem, false);
                }

                // When the new element has no visual on the active sheet, the sheet holding its
                // visual of the active sheet's scheme type is activated instead.
                if (_owner.ActiveSheetVM != null)
                {
                    if (item.GetVisualChildInSheet(_owner.ActiveSheetVM) == null)
                    {
                        visualItem = item.GetVisualChildForSchemeType(_owner.ActiveSheetVM.SchemeType);
                        if (visualItem != null && visualItem.ParentSheetVM != null)
                        {
                            visualItem.ParentSheetVM.IsActive = true;
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Resets every batch list and flag, including the static _isExecuting and _suspendUpdt;
        /// OnPropertyChanged calls it in a finally block, so it runs even when Update throws or is
        /// skipped.
        /// </summary>
        protected void Clear()
        {
            _delConSets.Clear();
            _dirtyElements.Clear();
            _manualSheetsVM.Clear();
            _delOnSheetsVM.Clear();
            _newElements.Clear();

            _isExecuting = false;
            _suspendUpdt = false;
            _skipLogUpdate = false;
            _visualRearrange = false;
            _forceArrange = false;
            _skipArrange = false;
            _sheetOrder = false;
        }

        /// <summary>
        /// Updates the logical chain
        /// </summary>
        protected bool UpdtLogicalChain()
        {
            if (_skipLogUpdate || !IsAutoArrange)
                return false;

            bool hasChanged = false;

            foreach (SheetVM dirtySheet in DirtyActiveSheets)
            {
                LogChainSorter sorter = LogChainSorter.Create(dirtySheet);
                sorter.AddNewElements(_newElements);
                sorter.AddDirtyElements(_dirtyElements);
                hasChanged |= sorter.Sort();
            }

            return hasChanged;
        }

        #region Base

        /// <summary>
        /// Rejects null and anything the base rejects; a VisualItemVM is accepted only as that
        /// exact type with a parent sheet, a VisualChildItemVM only with both a logical element and
        /// a parent sheet, and other valid types pass.
        /// </summary>
        protected override bool OnCanAddObject(INotifyPropertyChanged obj)
        {
            if (obj == null || !base.OnCanAddObject(obj))
            {
                return false;
            }

            if (obj is VisualItemVM)
            {
                if (obj.GetType() != typeof(VisualItemVM))
                {
                    return false;
                }

                if (((VisualItemVM)obj).ParentSheetVM == null)
                {
                    return false;
                }
            }
            else if (obj is VisualChildItemVM)
            {
                var visChild = (VisualChildItemVM)(obj);

                if (visChild.LogicalElementVM == null)
                {
                    return false;
                }

                if (visChild.ParentSheetVM == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For visuals on relevant sheets, records and registers their logical element; for logical
        /// elements, registers all their visuals, so objects of both kinds become watched.
        /// </summary>
        protected override void OnObjectAdded(INotifyPropertyChanged obj)
        {
            if (obj == null)
            {
                return;
            }

            base.OnObjectAdded(obj);

            VisualElementVM visObj = obj as VisualElementVM;

            if (visObj != null && visObj.ParentSheetVM != null)
            {
                SheetVM sheetVM = visObj.ParentSheetVM;

                // On functional sheets an element with no wiring visual is ignored unless it is an
                // encoder combination item; fast channel and other scheme types outside the five
                // listed return here.
                if (sheetVM.SchemeType == SchemeTypeM.Functional)
                {
                    if (visObj.LogicalElementVM != null && !(visObj.LogicalElementVM is LogicalEncoderCombItemVM) && visObj.LogicalElementVM.GetVisualElementForSchemeType(SchemeTypeM.Wiring) == null)
                    {
                        return;
                    }
                }
                else if (sheetVM.SchemeType != SchemeTypeM.Terminal && sheetVM.SchemeType != SchemeTypeM.Wiring && sheetVM.SchemeType != SchemeTypeM.Network && sheetVM.SchemeType != SchemeTypeM.GlobalNetwork && sheetVM.SchemeType != SchemeTypeM.SDBusGroups)
                {
                    return;
                }

                // An element already in the dirty list skips recording, watch-list extension and
                // registration.
                if (visObj.LogicalElementVM != null && !_dirtyElements.Contains(visObj.LogicalElementVM))
                {
                    // During document opening or an update pass the element is not recorded as new
                    // or dirty, but it is still registered below.
                    if (!_isExecuting && !DocumentVM.IsOpening)
                    {
                        _newElements.Add(visObj.LogicalElementVM);
                        _dirtyElements.Add(visObj.LogicalElementVM);
                        _sheetOrder |= visObj.IsDevice;
                    }

                    if (!_isExecuting && !DocumentVM.IsOpening && visObj.LogicalElementVM is LogicalSDBusGroupVM && !_manualSheetsVM.Contains((visObj.LogicalElementVM as LogicalSDBusGroupVM).Sheet))
                    {
                        _manualSheetsVM.Add((visObj.LogicalElementVM as LogicalSDBusGroupVM).Sheet);
                    }

                    // Properties the library element needs for connection updates are appended to
                    // the watch list, each name once.
                    var libraryElement = SafePlcApi.Current.LibraryProvider.GetLibraryObject(visObj.LogicalElementVM.LibraryId) as LibraryElement;
                    if (libraryElement != null)
                    {
                        libraryElement.GetPropertiesNeededForConnectionsUpdate().Where(
                            iter => !_allProperties.Contains(iter)).ToList().ForEach(
                                iter =>
                                {
                                    _allProperties.Add(iter);
                                });
                    }

                    RegisterObject(visObj.LogicalElementVM);
                }
            }

            LogicalElementVM logElemObj = obj as LogicalElementVM;
            if (logElemObj != null)
            {
                logElemObj.VisualElementsVM.ToList().ForEach(
                    iter =>
                    {
                        RegisterObject(iter);
                    });
            }
        }

        /// <summary>
        /// For functional and fast channel items only children with a logical element are
        /// unregistered; for other items the logical element is unregistered and, outside an
        /// update, dropped from the new and dirty lists.
        /// </summary>
        protected override void OnObjectRemoved(INotifyPropertyChanged obj)
        {
            VisualItemVM visItemVM = obj as VisualItemVM;

            if (visItemVM != null)
            {
                if (visItemVM.ParentSheetVM != null && (visItemVM.ParentSheetVM.SchemeType == SchemeTypeM.Functional || visItemVM.ParentSheetVM.SchemeType == SchemeTypeM.FastChannel))
                {
                    foreach (VisualChildItemVM visibleChild in visItemVM.ChildrenVM.OfType<VisualChildItemVM>().Where(iter2 => iter2.LogicalElementVM != null))
                    {
                        UnregisterObject(visibleChild);
                    }
                }
                else
                {
                    if (visItemVM.LogicalElementVM != null)
                    {
                        UnregisterObject(visItemVM.LogicalElementVM);

                        if (!_isExecuting)
                        {
                            if (_newElements.Contains(visItemVM.LogicalElementVM))
                            {
                                _newElements.Remove(visItemVM.LogicalElementVM);
                            }

                            if (_dirtyElements.Contains(visItemVM.LogicalElementVM))
                            {
                                _dirtyElements.Remove(visItemVM.LogicalElementVM);
                            }

                            _sheetOrder |= visItemVM.IsDevice;
                        }
                    }
                }
            }

            // Parent sheet is read before the base call; sheets of the five layout scheme types
            // are queued once for arranging or deletion.
            SheetVM sheetVM = obj is VisualElementVM ? (obj as VisualElementVM).ParentSheetVM : null;
            if (sheetVM != null && !_delOnSheetsVM.Contains(sheetVM))
            {
                if (sheetVM.SchemeType == SchemeTypeM.Terminal || sheetVM.SchemeType == SchemeTypeM.Wiring || sheetVM.SchemeType == SchemeTypeM.Network || sheetVM.SchemeType == SchemeTypeM.GlobalNetwork || sheetVM.SchemeType == SchemeTypeM.SDBusGroups)
                {
                    _delOnSheetsVM.Add(sheetVM);
                }
            }

            base.OnObjectRemoved(obj);
        }

        /// <summary>
        /// The base runs first; notifications are then ignored while an update runs or updates are
        /// suspended.
        /// </summary>
        protected override void OnPropertyChanged(object sender, string propertyName)
        {
            base.OnPropertyChanged(sender, propertyName);

            if (_isExecuting || _suspendUpdt)
            {
                return;
            }

            // Commands or a null sender carry dispatcher events; any other sender is a watched
            // view model.
            if (sender is BaseCommand || sender == null)
            {
                if (propertyName == VisualUpdateDispatcher.EventPostExecute || propertyName == VisualUpdateDispatcher.EventForceUpdate)
                {
                    try
                    {
                        // With nothing pending Update is skipped, but Clear still runs, so flags
                        // set for an empty batch do not carry over.
                        if (_dirtyElements.Count != 0 || _manualSheetsVM.Any() || _delOnSheetsVM.Any())
                        {
                            _isExecuting = true;
                            Update();
                        }
                    }
                    finally
                    {
                        Clear();
                    }
                }
                else if (propertyName == VisualUpdateDispatcher.EventForceArrange)
                {
                    _forceArrange = true;
                }
                else if (propertyName == VisualUpdateDispatcher.EventSkipArrange)
                {
                    _skipArrange = true;
                }
                else if (propertyName == VisualUpdateDispatcher.EventSkipLogicalUpdate)
                {
                    _skipLogUpdate = true;
                }
                else if (propertyName == VisualUpdateDispatcher.EventVisualRearrange)
                {
                    _visualRearrange = true;
                }
            }
            else
            {
                VisualItemVM visItemVM = null;

                // A deleted connector set is merged into the first pending set sharing a
                // connector, adding only the connectors not yet there; otherwise it is queued as
                // is.
                if (propertyName == VisualUpdateDispatcher.EventConnectionDelete && !ConnectionUpdtSuspender.SuspendUpdate)
                {
                    ConnectorSet conSet = sender as ConnectorSet;

                    if (conSet == null)
                    {
                        return;
                    }

                    var findConSet = _delConSets.FirstOrDefault(
                        obj => obj.ConnectorsVM.Intersect(conSet.ConnectorsVM).Any());

                    if (findConSet != null)
                    {
                        conSet.ConnectorsVM.Except(findConSet.ConnectorsVM).ToList().ForEach(
                            obj =>
                            {
                                findConSet.AddConnector(obj);
                            });
                    }
                    else
                    {
                        _delConSets.Add(conSet);
                    }
                }

                // Delete-on-sheet only unregisters the sender and stops.
                if (propertyName == VisualUpdateDispatcher.EventDeleteOnSheet)
                {
                    VisualElementVM visElemVM = sender as VisualElementVM;

                    if (visElemVM == null)
                    {
                        return;
                    }

                    UnregisterObject(visElemVM);
                    return;
                }

                visItemVM = sender as VisualItemVM;

                if (visItemVM != null && visItemVM.ParentSheetVM != null)
                {
                    SheetVM sheetVM = visItemVM.ParentSheetVM;

                    // On functional and fast channel sheets only encoder combination items count;
                    // scheme types outside the five layout types are ignored.
                    if (sheetVM.SchemeType == SchemeTypeM.Functional || sheetVM.SchemeType == SchemeTypeM.FastChannel)
                    {
                        if (!(visItemVM.LogicalElementVM is LogicalEncoderCombItemVM))
                            return;
                    }
                    else if (sheetVM.SchemeType != SchemeTypeM.Terminal && sheetVM.SchemeType != SchemeTypeM.Wiring && sheetVM.SchemeType != SchemeTypeM.Network && sheetVM.SchemeType != SchemeTypeM.GlobalNetwork && sheetVM.SchemeType != SchemeTypeM.SDBusGroups)
                    {
                        return;
                    }

                    if (visItemVM.LogicalElementVM != null)
                    {
                        if (!_dirtyElements.Contains(visItemVM.LogicalElementVM))
                        {
                            _dirtyElements.Add(visItemVM.LogicalElementVM);
                        }

                        _sheetOrder |= visItemVM.IsDevice;
                    }
                }
                else
                {
                    // A change raised by a logical element itself marks it dirty directly.
                    LogicalElementVM logElemVM = sender as LogicalElementVM;

                    if (logElemVM != null)
                    {
                        if (!_dirtyElements.Contains(logElemVM))
                        {
                            _dirtyElements.Add(logElemVM);
                        }

                        _sheetOrder |= logElemVM.IsDevice;
                    }
                }
            }
        }
        #endregion
    }
#pragma warning restore 612
}
