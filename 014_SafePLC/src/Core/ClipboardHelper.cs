/*
 * Copies the selected canvas items of the active sheet to the Windows clipboard and pastes them
 * back, either by moving the originals or by rebuilding clones. SetToClipboard stores two formats:
 * a lightweight record of ids, process, document, sheet, version and branding, and a byte array of
 * model clones. Those clones are filtered through CloneFilter, which reads the _filteredSel and
 * _fullConnections state that SetToClipboard fills before cloning starts. PlaceFromClipboard reads
 * both formats. A cut pasted into the same document and process, whose items all still exist, goes
 * to PasteOptimized, which moves them; any other paste goes to PasteFull, which clones the stored
 * models again, builds view models, attaches and positions them. CanPasteTo and ResetClipboard are
 * static helpers keyed on the lightweight format.
 */
using System;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Collections.Generic;
using SafePLC.MVVM.Model;
using System.Windows;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using SafePLC.MVVM.Model.Document;
using SafePLC.Core.Utilities;

namespace SafePLC.Core
{
    /// <summary>
    /// ActiveSheet and SelSet must be set by the caller before SetToClipboard or PlaceFromClipboard
    /// are used.
    /// </summary>
    internal class ClipboardHelper
    {
        /// <summary>
        /// Selection left after CanCopyObject; filled by SetToClipboard and read by CloneFilter
        /// while cloning, so it must be set before any clone is made.
        /// </summary>
        protected List<ISelectionObj> _filteredSel;

        #region ClipboardCutNotifier
        /// <summary>
        /// Clipboard format name placed on its own, with an empty string, right after a cut has
        /// been pasted.
        /// </summary>
        public static string CutPastedCBFormat { get { return "SafePLCCutPasted"; } }
        #endregion ClipboardCutNotifier


        public SheetVM ActiveSheet { get; set; }
        public List<ISelectionObj> SelSet { get; set; }

        /// <summary>
        /// Segments of the connections whose source and target connectors both belong to selected
        /// items; CloneFilter keeps only these segments and their points.
        /// </summary>
        protected List<ConSegmentM> _fullConnections = new List<ConSegmentM>();

        public ClipboardHelper()
        {
            SelSet = new List<ISelectionObj>();
        }


        /// <summary>
        /// Устанавливает данные объекта в буфер обмена.
        /// </summary>
        /// <param name="isCutMode"></param>
        /// <returns></returns>
        public bool SetToClipboard(bool isCutMode)
        {
            // Without an active sheet there is no document, sheet or scheme type to record, so
            // nothing is copied.
            if (this.ActiveSheet == null)
                return false;

            // Only canvas items other than the title block pass; if none are left, the clipboard
            // is not touched and false is returned.
            this._filteredSel = this.SelSet.Where(obj => this.CanCopyObject(obj)).ToList();
            if (this._filteredSel.Count == 0)
                return false;
            
            var data = new DataObject();

            // Lightweight данные.
            ClipboardLWData dataLW = new ClipboardLWData();
            // Process id and document id let PlaceFromClipboard detect a cut pasted back into the
            // same running instance and document.
            dataLW.AppId = Process.GetCurrentProcess().Id;
            dataLW.DocId = this.ActiveSheet.RootDocument.Id;
            dataLW.IsCutMode = isCutMode;
            dataLW.Sheet = this.ActiveSheet.Id;
            // Version and branding are compared by CanPasteTo, so data from another build or
            // branding is refused.
            dataLW.ProgramVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            dataLW.ProgramBranding = AppInfo.BrandingNameOrDefault;
            if (this.ActiveSheet.Owner != null)
                dataLW.SheetOwner = ((ObjectVM)this.ActiveSheet.Owner).Id;
            dataLW.SchemeType = this.ActiveSheet.SchemeType;

            // Подготавливаем полные данные.
            ClipboardFullData dataFull = new ClipboardFullData();

            //
            // Обрабатываем соединения объектов.
            //
            var connectors = new List<VisualConnectorVM>();
            // Gathers every connector of the selected items that is wired to something; these are
            // the candidates for full or partial connections.
            foreach (VisualItemVM visI in this._filteredSel.OfType<VisualItemVM>())
            {
                connectors.AddRange(visI.GetAllConnectors().Where(obj => obj.ConnectionVM != null));
            }
            this._fullConnections = new List<ConSegmentM>();
            // A connection counts only if its output connector is among the gathered ones; for
            // each of its inputs that is also gathered, the branch path between the two is added.
            // For example, an output on item A wired to inputs on selected B and unselected C adds
            // only the A-to-B branch segments.
            foreach (var obj in connectors.Select(obj => obj.ConnectionVM).Where(obj => connectors.Contains(obj.OutConnectorVM)).Distinct().ToList())
            {
                foreach (var obj2 in obj.InConnectorsVM.Where(obj2 => connectors.Contains(obj2)))
                {
                    var b = Branch.CreateFrom(obj.OutConnectorVM.ModelAsConnector, obj2.ModelAsConnector);
                    // Union keeps each segment once when several branches share it.
                    this._fullConnections = this._fullConnections.Union(b.Segments).ToList();
                }
            }

            // The filter has to be set before the first Clone call, because cloning children of
            // visuals consults it.
            CloneMgr cloneMgr = new CloneMgr(null, true);
            cloneMgr.CloneFilter = this.CloneFilter;

            // Each selected visual item contributes its logical element id to the lightweight data
            // and a clone to the full data.
            foreach (LogicalElementM logE in this._filteredSel.OfType<VisualItemVM>().Select(obj => obj.LogicalElementVM.ModelAsLogicalElementM))
            {
                dataLW.LogElements.Add(logE.Id);
                var clone = (LogicalElementM) cloneMgr.Clone(logE);
                if (clone != null)
                {
                    dataFull.LogElements.Add(clone);
                    LogicalDeviceM dev = logE as LogicalDeviceM;
                    // A master device also carries its own sheets, each stored with the scheme
                    // type of its parent scheme so PasteFull can attach it to the matching scheme.
                    if (dev != null && dev.IsMaster)
                    {
                        foreach (var sheet in dev.GetAllMySheets())
                        {
                            var sheetDup = (SheetM) cloneMgr.Clone(sheet);
                            if (sheetDup != null)
                                dataFull.MasterSheets.Add(new Tuple<SheetM, SchemeTypeM>(sheetDup, sheet.ParentAsScheme.SchemeTypeM));
                        }
                    }
                }
            }

            // Ids and clones of all selected canvas items are recorded separately from their
            // logical elements.
            foreach (VisualCanvasItemM vci in this._filteredSel.OfType<VisualCanvasItemVM>().Select(obj => obj.ModelAsVisualCanvasItemM))
            {
                dataLW.VisualItems.Add(vci.Id);
                var clone = (VisualCanvasItemM) cloneMgr.Clone(vci);
                if (clone != null)
                    dataFull.VisualItems.Add(clone);
            }

            // Full connections are the ConnectionM objects the clone manager actually cloned,
            // which the filter limited to the branches gathered above.
            dataFull.AddFullConnections(cloneMgr.ClonedObjs.OfType<ConnectionM>());

            // Connectors not lying on any full-connection segment are partial. Each one is stored
            // as its clone together with the name of its partner connector.
            foreach (VisualConnectorVM visC in connectors.Where(obj => !this._fullConnections.Any(obj2 => obj2.HasPoint(obj.ModelAsConnector))))
            {
                var model = (VisualConnectorM) cloneMgr.CloneOf(visC.ModelAsConnector);
                // For an input, the partner is the connection's output; for an output, it is the
                // first input of the connection.
                var otherConn = visC.IsInput ? visC.ConnectionVM.OutConnectorVM : visC.ConnectionVM.InConnectorsVM.FirstOrDefault();
                // The partner is written as the parent item name and the connector name joined by
                // a backslash.
                string partner = otherConn.ParentVisualItemVM.Name + "\\" + otherConn.Name;
                dataFull.PartialConnections.Add(model, partner);
            }

            
            data.SetData(ClipboardLWData.CBFormat, dataLW);
            var array = dataFull.SaveToByteArray();
            // If the full data cannot be serialized, the clipboard is left unchanged and the copy
            // reports failure.
            if (array == null)
                return false;
            data.SetData(ClipboardFullData.CBFormat, array);

            Clipboard.SetDataObject(data);

            return true;
        }

        public bool PlaceFromClipboard(Point pos)
        {
            // Both formats are required; the byte array is checked first, then the lightweight
            // record.
            if (!Clipboard.ContainsData(ClipboardFullData.CBFormat))
                return false;

            var dataFull = ClipboardFullData.LoadFromByteArray(Clipboard.GetData(ClipboardFullData.CBFormat) as byte[]);
            if (dataFull == null)
                return false;
            
            ClipboardLWData dataLW = Clipboard.GetData(ClipboardLWData.CBFormat) as ClipboardLWData;
            if (dataLW == null)
                return false;

            // Оптимизация вставки: режим вырезания, тот же документ и тот же AppId.
            bool isOptimized = dataLW.IsCutMode && dataLW.DocId == this.ActiveSheet.RootDocument.Id && dataLW.AppId == Process.GetCurrentProcess().Id;
            // Even in the same document, a cut is only moved in place if every recorded visual id
            // is still found. For example, if 3 ids were recorded but only 2 are found, the paste
            // falls back to a full clone paste.
            if (isOptimized)
            {
                List<ObjectVM> all = new List<ObjectVM>();
                this.ActiveSheet.RootDocument.GetAllDescendants(all, obj => dataLW.VisualItems.Contains(obj.Id));
                isOptimized = all.Count == dataLW.VisualItems.Count;
            }

            // PasteOptimized has no result, so the optimized path always counts as success.
            bool res = true;
            if (isOptimized)
                this.PasteOptimized(dataLW, pos);
            else
                res = this.PasteFull(dataLW, dataFull, pos);

            // After a successful cut paste, the clipboard is replaced by the marker format alone.
            // Then, after half a second, the same data is put back so it can still be pasted.
            if (dataLW.IsCutMode && res)
            {
                var fullDataArray = dataFull.SaveToByteArray();
                // Clipboard.SetData replaces the whole clipboard content, so at this point only
                // the marker is present.
                Clipboard.SetData(ClipboardHelper.CutPastedCBFormat, string.Empty);

                System.Threading.Thread.Sleep(500);
                var data = new DataObject();
                // The restored lightweight data still has IsCutMode set, so a later paste is again
                // treated as a cut.
                data.SetData(ClipboardLWData.CBFormat, dataLW);
                data.SetData(ClipboardFullData.CBFormat, fullDataArray);
                Clipboard.SetDataObject(data);
            }

            return res;
        }

        public static void ResetClipboard(DocumentVM doc)
        {
            // The clipboard is cleared only when it holds this program's lightweight format;
            // anything else is left alone.
            if (!Clipboard.ContainsData(ClipboardLWData.CBFormat))
                return;

            Clipboard.Clear();
        }

        /// <summary>
        /// A paste is allowed only with lightweight data from the same program version and
        /// branding. A cut must also target a sheet of the same scheme type and the same owner, and
        /// a sheet with no owner is matched against Guid.Empty.
        /// </summary>
        public static bool CanPasteTo(SheetVM sheet)
        {
            if (!Clipboard.ContainsData(ClipboardLWData.CBFormat) || sheet == null)
                return false;

            ClipboardLWData dataLW = Clipboard.GetData(ClipboardLWData.CBFormat) as ClipboardLWData;
            if (dataLW == null)
                return false;

            if (dataLW.ProgramVersion != Assembly.GetEntryAssembly().GetName().Version.ToString() || dataLW.ProgramBranding != AppInfo.BrandingNameOrDefault)
                return false;

            if (dataLW.IsCutMode)
            {
                if (dataLW.SchemeType != sheet.SchemeType)
                    return false;
                if (dataLW.SheetOwner != (sheet.Owner == null ? Guid.Empty : ((ObjectVM)sheet.Owner).Id))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only canvas items are copyable, and the title block item is excluded.
        /// </summary>
        protected bool CanCopyObject(ISelectionObj sel)
        {
            if (!(sel is VisualCanvasItemVM))
                return false;

            // Не копируем заглавную надпись.
            if (sel is VisualTitleItemVM)
                return false;

            return true;
        }

         /// <summary>
        /// Фильтр для CloneMgr, несмотря на то, что сортировка выбранных объектов и соединений уже выполнена, данный фильтр необходим для фильтрации клонов объектов, которые клонируются как дети копируемых визуалов.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected bool CloneFilter(ICloneableObj obj)
        {
            // Connection items other than visual connectors are first narrowed to the logical
            // elements or full connections that justify them. Text items are then accepted
            // outright. Every other object must belong to a logical element that is selected or
            // has a selected ancestor.
            if (obj == null)
                return false;

            List<LogicalElementM> logEList = new List<LogicalElementM>();
            
            if (obj is IConItem && !(obj is VisualConnectorM))
            {
                var item = (IConItem)obj;

                // The sheet is the nearest SheetM above the connection's owner; a connection item
                // with no connection gets no sheet and goes to the segment and point checks.
                var sheet = (item.ConnectionM != null)? item.ConnectionM.Owner.GetFirstAncestorAs<SheetM>(false) : null;

                // Если мы копируем провод сети сразу с мастером, то делаем допустимыми все провода сети на копируемом листе.
                if (sheet != null && sheet.Owner != null && (sheet.Owner is LogicalGroupM || this._filteredSel.OfType<VisualItemVM>().Any(visI => visI.LogicalElementVM != null && visI.LogicalElementVM.Model == sheet.Owner)))
                    logEList = item.ConnectionM.Connectors.Select(iter => iter.GetFirstAncestorAs<VisualItemM>(false).LogicalElementM).Distinct().ToList();
                else
                {
                    // Outside that case, a segment must be one of the full-connection segments and
                    // a point must lie on one, so wires leading to unselected items are dropped.
                    if (obj is ConSegmentM)
                    {
                        if (!this._fullConnections.Contains((ConSegmentM)obj))
                            return false;
                    }
                    else if (obj is ConPointM && !this._fullConnections.Any(iter => iter.HasPoint((ConPointM)obj)))
                        return false;
                }         
            }
            // Visual text items pass regardless of logical elements, provided they passed the
            // connection checks above.
            if (obj is VisualTextItemM)
                return true;

            if (logEList.Count == 0 && obj is ObjectM)
            {
                var obj2 = (ObjectM)obj;
                // The owning logical element is taken from the nearest visual item, including the
                // object itself. If there is none, it comes from the sheet's logical owner or from
                // the nearest logical element ancestor.
                var visI = obj2.GetFirstAncestorAs<VisualItemM>(true);
                if (visI != null)
                    logEList.Add(visI.LogicalElementM);
                else
                {
                    var sheet = obj as SheetM;
                    if (sheet != null && sheet.Owner is LogicalElementM)
                        logEList.Add((LogicalElementM)sheet.Owner);
                    else
                        logEList.Add(obj2.GetFirstAncestorAs<LogicalElementM>(true));
                }
            }

            // Network elements are skipped. Any other logical element, or one of its logical
            // ancestors, must be the element of a selected visual item; otherwise the object is
            // not cloned.
            if (logEList.Count > 0)
            {
                // Фактически нам необходимо убрать частичное копирование - частичное присутствие визуалов и логов.
                foreach (LogicalElementM log in logEList.Where(logE => !(logE is NetworkM)))
                {
                    bool isLogMet = false;
                    var iter = log;
                    // Walks up through logical element ancestors until a selected one is met or
                    // the chain ends; a null entry ends the walk at once and rejects the object.
                    while (!isLogMet && iter != null)
                    {
                        isLogMet = this._filteredSel.OfType<VisualItemVM>().Any(sel => sel.LogicalElementVM.ModelAsLogicalElementM == iter);
                        if (!isLogMet)
                            iter = iter.GetFirstAncestorAs<LogicalElementM>(false);
                    }
                    if (!isLogMet)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Полная вставка из clipboard с клонированием объектов.
        /// </summary>
        /// <param name="dataLW"></param>
        /// <param name="dataFull"></param>
        /// <param name="pos"></param>
        protected bool PasteFull(ClipboardLWData dataLW, ClipboardFullData dataFull, Point? pos = null)
        {            
            // This clone manager has no filter; the stored data was already filtered when copied,
            // and each paste makes fresh copies of it.
            CloneMgr clone = new CloneMgr(null, true);
            DocumentVM doc = this.ActiveSheet.RootDocument;

            // Maps each cloned model to its view model. CreateInstance fills it for child objects
            // too, so a model built as a child is found here instead of being created twice.
            var modelToViewModelMap = new Dictionary<ICloneableObj, IObjectVM>();
            List<ObjectVM> objs = new List<ObjectVM>();

            // Logical elements are cloned, relinked to library objects and wrapped in view models
            // first, so visuals already created as their children are reused below.
            foreach (LogicalElementM logE in dataFull.LogElements)
            {
                var logE2 = (LogicalElementM) clone.Clone(logE);
                logE2.SetReferencesToLibraryObjects();
                IObjectVM vm;
                if (modelToViewModelMap.TryGetValue(logE2, out vm))
                    objs.Add((ObjectVM) vm);
                else
                    objs.Add(ObjectVM.CreateInstance(logE2, null, modelToViewModelMap));
            }
            foreach (VisualCanvasItemM visI in ((IEnumerable<VisualCanvasItemM>) dataFull.VisualItems).Where(obj => !modelToViewModelMap.ContainsKey(obj)))
            {
                var visI2 = (VisualCanvasItemM) clone.Clone(visI);
                visI2.SetReferencesToLibraryObjects();
                IObjectVM vm;
                if (modelToViewModelMap.TryGetValue(visI2, out vm))
                    objs.Add((ObjectVM) vm);
                else
                    objs.Add(ObjectVM.CreateInstance(visI2, null, modelToViewModelMap));
            }

            // Master sheets keep their scheme type beside the new SheetVM so each sheet can be
            // attached to the scheme of that type.
            List<Tuple<SheetVM, SchemeTypeM>> cachedMaster = new List<Tuple<SheetVM, SchemeTypeM>>(dataFull.MasterSheets.Count);
            foreach (Tuple<SheetM, SchemeTypeM> data in dataFull.MasterSheets)
            {
                SheetM model = data.Item1;
                SchemeTypeM scheme = data.Item2;
                var obj2 = (SheetM) clone.Clone(model);
                obj2.SetReferencesToLibraryObjects();
                IObjectVM vm;
                if (!modelToViewModelMap.TryGetValue(obj2, out vm))
                    vm = ObjectVM.CreateInstance(obj2, null, modelToViewModelMap);
                objs.Add((ObjectVM) vm);
                cachedMaster.Add(new Tuple<SheetVM, SchemeTypeM>((SheetVM) vm, scheme));
            }
            

            // Берем только logE верхнего уровня и сортируем их по зависимостям ресурсов.
            List<LogicalElementVM> sortedLogE = new List<LogicalElementVM>();
            // Only logical elements whose parent is not itself among the copied elements are
            // attached directly. Calling Clone again on the same manager is used here to look up
            // the copy made in the first loop.
            foreach (LogicalElementM logE in dataFull.LogElements)
            {
                if (!dataFull.LogElements.Contains<ObjectM>(logE.ParentM))
                {
                    LogicalElementVM vm = (LogicalElementVM) modelToViewModelMap[clone.Clone(logE)];
                    sortedLogE.Add(vm);
                }
            }
            // With an owner, the top-level elements are ordered by resource dependencies within
            // the owner's master or complex device before being attached.
            if (this.ActiveSheet.Owner != null)
                sortedLogE = LogicalElementVM.SortObjectsByResourceDependencies(this.ActiveSheet.Owner.GetParentMasterOrComplexDevice(), sortedLogE).OfType<LogicalElementVM>().ToList();

            List<SheetVM> attachedSheetVMs = new List<SheetVM>();
            // Sheets go into the document scheme matching their recorded type; only those that
            // attached are later loaded and kept in place when positions are shifted.
            foreach (SheetVM sheet in objs.OfType<SheetVM>())
            {
                SchemeTypeM type = cachedMaster.First(pair => pair.Item1 == sheet).Item2;
                SchemeVM target = doc.GetSchemeChildByType(type);
                if (target != null && target.AttachChild(sheet, false))
                    attachedSheetVMs.Add(sheet);
            }

            string errorMessage = string.Empty;
            // Each element is updated and its connectors handled before being attached. Masters go
            // to the logical tree and everything else to the active sheet's owner; if a non-master
            // has no owner to go to, the paste stops with false.
            foreach (LogicalElementVM logE in sortedLogE)
            {
                logE.UpdateProperties(false);
                logE.HandleConnectors();

                #region LogDevAttach
                ObjectVM parentVM;
                LogicalDeviceVM logDevVM = logE as LogicalDeviceVM;
                if (logDevVM != null && logDevVM.DevType == LogicalDeviceTypeM.Master)
                    parentVM = doc.LogicalTreeVM;
                else
                {
                    parentVM = this.ActiveSheet.Owner as ObjectVM;
                    if (parentVM == null)
                        return false;
                }

                // A refusal from CheckChildForAttach is collected rather than shown at once, and
                // the loop goes on with the next element.
                string error = parentVM.CheckChildForAttach(logE);
                if (!string.IsNullOrEmpty(error))
                    errorMessage += error + "\n";
                else if (parentVM.AttachChild(logE))
                {
                    logE.AttachVisualChildrenToSheets();
                    logE.OnCapturedByNewDevice();
                }

                // A master that did not attach has its sheets deleted from every scheme, since
                // they were attached earlier.
                if (logE.ParentVM == null) // Если не attached
                {
                    if (logDevVM != null && logDevVM.DevType == LogicalDeviceTypeM.Master)
                    {
                        // Удаляем листы, принадлежащие неприсоединенному мастеру.
                        foreach (var scheme in doc.VisualTreeVM.ChildrenVMReadOnly.OfType<SchemeVM>())
                        {
                            foreach (SheetVM sheet in scheme.SheetsVM.Where(s => s.Owner == logDevVM).ToArray())
                                sheet.DoDelete();
                        }
                    }
                }
                else if (logDevVM != null && logDevVM.DevType == LogicalDeviceTypeM.Master)
                {
                    var logTree = doc.LogicalTreeVM;

                    // В первую очередь проверяем, не является ли имеющийся мастер по-умолчанию Dummy.
                    if (!doc.IsGlobalNetworkMode)
                    {
                        LogicalDeviceVM dummyMaster = null;
                        // Outside global network mode, a dummy master placed first is removed
                        // together with its sheets to make room for the pasted master.
                        if (logTree.MasterDevicesVMWithDummy.Any() && logTree.MasterDevicesVMWithDummy.First().IsDummyDevice) // Если есть dummy.
                            dummyMaster = logTree.MasterDevicesVMWithDummy.First();
                        if (dummyMaster != null)
                        {
                            foreach (var obj in dummyMaster.GetAllMySheets())
                                obj.DoDelete();
                            dummyMaster.DoDelete();
                        }
                        else if (logTree.RealMasterDevicesVM.Count() == 2) // Если master один и с ним попытались вставить мастер, то предложить замену или network.
                        {
                            // Two real masters here means one was already present beside the
                            // pasted one; the user is asked what to do with the old one.
                            var old = logTree.RealMasterDevicesVM.FirstOrDefault(dev => dev != logDevVM);
                            if (old != null)
                            {
                                bool doReplace = true;
                                // Если оба девайса поддерживают MasterToMaster, то предлагать сделать документ глобалом.
                                if (logTree.RealMasterDevicesVM.All(dev => dev.IsNetworkSupported("MasterToMaster")))
                                {
                                    // Choice 0 replaces the old master, choice 1 switches the
                                    // document to global network mode, and cancelling aborts the
                                    // paste.
                                    string[] variants = new[] { LocalizationMgr.GetString("IDS_Replace", true) + " " + old.Name, LocalizationMgr.GetString("IDS_Enable_Global_Network", true) };
                                    var userChoice = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox("IDS_Select_The_Action", "IDS_Select_The_Action_You_Want_Perform", variants, 1);
                                    if (userChoice == null)
                                        return false;
                                    else if (userChoice == 1)
                                    {
                                        // If global network mode cannot be enabled the paste
                                        // stops; when it succeeds, the old master is kept.
                                        if (!doc.SetGlobalNetworkMode(true))
                                            return false;
                                        doReplace = false;
                                    }
                                }
                                else
                                {
                                    string question = LocalizationMgr.GetString("IDS_Sure_About_Replace", true) + "\n\n" + old.Name;
                                    var messageResult = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(question, "IDS_Replace", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                                    // When masters cannot be networked, only a Yes or OK answer
                                    // lets the replacement go ahead.
                                    if (messageResult != System.Windows.MessageBoxResult.Yes && messageResult != System.Windows.MessageBoxResult.OK)
                                        return false;
                                }

                                // Replacement deletes the old master's sheets before the master
                                // itself.
                                if (doReplace)
                                {
                                    foreach (var obj in old.GetAllMySheets())
                                        obj.DoDelete();
                                    old.DoDelete();
                                }
                            }
                        }
                    }
                }
                #endregion LogDevAttach
            }
            // Collected attach errors are shown together in one warning, and the paste then
            // reports failure.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(errorMessage, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            List<VisualCanvasItemVM> visItems = new List<VisualCanvasItemVM>();
            // Visuals that were not already placed through their logical elements are inserted
            // into their target scheme.
            foreach (VisualCanvasItemM visI in dataFull.VisualItems)
            {
                VisualCanvasItemVM vis = (VisualCanvasItemVM) modelToViewModelMap[clone.Clone(visI)];
                visItems.Add(vis);
                if (vis.ParentVM == null)
                {
                    vis.UpdateProperties(false);
                    this.ActiveSheet.RootDocument.InsertVisualChildTo(vis, vis.TargetScheme);
                }
            }

            // Only objects that ended up in a tree resolve references through the map, refresh
            // their properties and get OnPasted.
            var objsWithParents = objs.Where(obj => obj.ParentVM != null).ToList();
            objsWithParents.ForEach(obj => obj.ResolveViewModelReferences(modelToViewModelMap));
            objsWithParents.OfType<ElementObjectVM>().ToList().ForEach(obj => obj.UpdateProperties(false));
            foreach (IPastableVM vm in objsWithParents.OfType<IPastableVM>())
            {
                vm.OnPasted();
            }

            foreach (SheetVM sheetVM in attachedSheetVMs)
            {
                sheetVM.OnLoaded();
            }
            
            // Each cloned full connection is reported to the connection manager of the sheet
            // holding its first connector.
            foreach (ConnectionM conM in dataFull.FullConnections)
            {
                var conM2 = (ConnectionM)clone.Clone(conM);
                conM2.Connectors.First().GetFirstAncestorAs<SheetM>(false).ConnectionManagerM.OnChanged(conM2);
            }

            if (pos != null)
            {
                // The pasted items are shifted so their top-left corner lands on pos. For example,
                // items at (100,40) and (60,80) give a corner of (60,40); with pos at (200,200)
                // the delta is (140,160).
                Point topLeft = new Point(visItems.Any() ? visItems.Min(obj => obj.AbsLeft) : 0, visItems.Any() ? visItems.Min(obj => obj.AbsTop) : 0);
                Point move = new Point(pos.Value.X, pos.Value.Y);
                Vector delta = move - topLeft;

                // Перемещаем клонированные элементы, кроме лежащих на присоединенных листах.
                List<VisualElementM> elementsForMoving = (clone.ClonedObjs.OfType<VisualElementM>().Where(visE => attachedSheetVMs.All(s => s.Model != visE.ParentSheetM)).ToList());
                // Cloned visual elements are moved through the mover between Start and Finish,
                // except those on sheets that were attached above.
                ConnectionItemMover.Singleton.Start(elementsForMoving);
                visItems.ForEach(obj => obj.SetFinalPosition(obj.AbsPos + delta));
                ConnectionItemMover.Singleton.Move(delta);
                ConnectionItemMover.Singleton.Finish(false);
            }

            // Пере-Harmonize полные соединения.
            dataFull.FullConnections.Select(obj => (ConnectionM) clone.Clone(obj)).ToList().ForEach(obj => Harmonizer.Singleton.Harmonize(obj));

            // After the paste, the selection holds exactly the pasted objects that have a parent,
            // leaving out sheets.
            doc.ClearSelSet();
            objsWithParents.Where(obj => !(obj is SheetVM)).ForEach(obj => obj.IsSelected = true);

            return true;
        }

        /// <summary>
        /// Вставка из clipboard, optimized.
        /// </summary>
        /// <param name="dataLW"></param>
        /// <param name="pos"></param>
        protected void PasteOptimized(ClipboardLWData dataLW, Point pos)
        {
            // The cut originals are found again by their recorded visual ids and moved to pos
            // without cloning; the items returned by the move become selected.
            if (dataLW == null)
                return;

            List<ObjectVM> objs = new List<ObjectVM>();
            this.ActiveSheet.RootDocument.GetAllDescendants(objs, obj => dataLW.VisualItems.Contains(obj.Id));

            // Делаем релокацию выделенных объектов. Для этого клонировать визуалы не нужно.
            var paster = new ItemRestructure(this.ActiveSheet);
            paster.MoveItems(objs.OfType<VisualCanvasItemVM>().ToList(), pos).ForEach(obj => obj.IsSelected = true);
        }
    }
}
