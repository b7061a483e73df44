using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;


namespace SafePLC.Core
{
    /// <summary>
    /// Copies the selection of the active sheet to the clipboard in two formats: a lightweight
    /// record of ids and settings, and serialized clones. Paste either moves the cut items or
    /// recreates the clones.
    /// </summary>
    class ClipboardHelper
    {
        #region Constructors

        public ClipboardHelper()
        {
            SelSet = new List<ISelectionObj>();
        }

        #endregion Constructors

        #region Public Properties

        public static string CutPastedCBFormat { get { return "SafePLCCutPasted"; } }

        public SheetVM ActiveSheet { get; set; }

        public List<ISelectionObj> SelSet { get; set; }

        #endregion Public Properties

        #region Private Fields

        protected List<ConSegmentM> _fullConnections = new List<ConSegmentM>();

        protected List<ISelectionObj> _filteredSel;

        #endregion Private Fields

        #region Public Methods

        public bool SetToClipboard(bool isCutMode)
        {
            if (ActiveSheet == null)
                return false;

            // Only canvas items are copied, title items excluded.
            _filteredSel = SelSet.Where(obj => CanCopyObject(obj)).ToList();

            if (_filteredSel.Count == 0)
                return false;

            DataObject dataObj = new DataObject();

            var exeAssembly = System.Reflection.Assembly.GetEntryAssembly();
            string progVersion = exeAssembly.GetName().Version.ToString();

            // заполняем объект легкого копирования
            ClipboardLWData dataLW = new ClipboardLWData()
            {
                AppId = Process.GetCurrentProcess().Id,
                DocId = ActiveSheet.RootDocument.Id,
                IsCutMode = isCutMode,
                Sheet = ActiveSheet.Id,

                ProgramVersion = progVersion,
                ProgramBranding = AppInfo.BrandingNameOrDefault
            };

            if (ActiveSheet.Owner != null)
                dataLW.SheetOwner = ((ObjectVM)ActiveSheet.Owner).Id;

            dataLW.SchemeType = ActiveSheet.SchemeType;

            // заполняем объект полного копирования
            ClipboardFullData dataFull = new ClipboardFullData();

            #region Заполнение коллекции полных соединений

            var conVisualStartItems = new List<VisualConnectorVM>();
            foreach (var iter in _filteredSel.OfType<VisualItemVM>())
            {
                conVisualStartItems.AddRange(iter.GetAllConnectors().Where(obj => obj.ConnectionVM != null));
            }

            var connectors = conVisualStartItems; // уже не требуется указывать условие ConnectionVM != null, так как у всех conVisualStartItems оно есть
            // Keeps only connections whose output connector belongs to a selected item. Branches
            // are then built only to inputs that are also selected.
            var connections = connectors.Select(obj => obj.ConnectionVM).Distinct().Where(obj => connectors.Contains(obj.OutConnectorVM)).ToList();

            foreach (ConnectionVM fullCon in connections)
            {
                foreach (VisualConnectorVM inCon in fullCon.InConnectorsVM.Where(obj => connectors.Contains(obj)))
                {
                    Branch branch = Branch.CreateFrom(fullCon.OutConnectorVM.ModelAsConnector, inCon.ModelAsConnector);
                    _fullConnections = _fullConnections.Union(branch.Segments).ToList();
                }
            }

            #endregion Заполнение коллекции полных соединений

            // CloneFilter reads _filteredSel and _fullConnections, so both must be filled before
            // any Clone call. One manager is used for the whole copy so that ClonedObjs and
            // CloneOf below see every clone made here.
            CloneMgr cloneMgr = new CloneMgr(null, true);
            cloneMgr.CloneFilter = CloneFilter;

            // сначала клонируем логические элементы драйвера,
            // при этом заодно заполняем массив соединений
            foreach (LogicalElementM logE in _filteredSel.OfType<VisualItemVM>().Select(obj => obj.LogicalElementVM.ModelAsLogicalElementM))
            {
                dataLW.LogElements.Add(logE.Id);

                // клонируем лог. элемент
                LogicalElementM clone = (LogicalElementM)cloneMgr.Clone(logE);
                if (clone != null)
                {
                    // добавляем его в список на вставку
                    dataFull.LogElements.Add(clone);

                    // если мастер - добавляем все его сети
                    if (logE is LogicalDeviceM && (logE as LogicalDeviceM).IsMaster)
                    {
                        // A master's sheets are copied with it, together with their scheme type,
                        // so paste can find a matching scheme.
                        foreach (SheetM sheet in (logE as LogicalDeviceM).GetAllMySheets())
                        {
                            SheetM cloneS = (SheetM)cloneMgr.Clone(sheet);
                            if (cloneS != null)
                                dataFull.MasterSheets.Add(new Tuple<SheetM, SchemeTypeM>(cloneS, sheet.ParentAsScheme.SchemeTypeM));
                        }
                    }
                }
            }

            // далее клонируем визуальные элементы
            foreach (VisualCanvasItemM vis in _filteredSel.OfType<VisualCanvasItemVM>().Select(obj => obj.ModelAsVisualCanvasItemM))
            {
                dataLW.VisualItems.Add(vis.Id);

                VisualCanvasItemM clone = (VisualCanvasItemM)cloneMgr.Clone(vis);
                if (clone != null)
                {
                    dataFull.VisualItems.Add(clone);
                }
            }

            // добавляем коллекцию полных соединений
            dataFull.AddFullConnections(cloneMgr.ClonedObjs.OfType<ConnectionM>());

            // перебираем все подсоединения
            foreach (VisualConnectorVM partialCon in connectors.Where(obj => !_fullConnections.Any(obj2 => obj2.HasPoint(obj.ModelAsConnector))))
            {
                var dataFullCon = (VisualConnectorM)cloneMgr.CloneOf(partialCon.ModelAsConnector);
                var otherCon = partialCon.IsInput 
                    ? partialCon.ConnectionVM.OutConnectorVM 
                    : partialCon.ConnectionVM.InConnectorsVM.FirstOrDefault();

                // Example key: item "K1" with connector "In2" gives "K1\In2".
                string key = otherCon.ParentVisualItemVM.Name + @"\" + otherCon.Name;
                dataFull.PartialConnections.Add(dataFullCon, key);
            }

            // The lightweight data goes in as an object and the full data as a byte array. Both
            // formats are set on one DataObject.
            dataObj.SetData(ClipboardLWData.CBFormat, dataLW);

            byte[] fullData = dataFull.SaveToByteArray();
            // If serialization fails, nothing has been put on the clipboard yet, so its previous
            // content stays.
            if (fullData == null)
            {
                return false;
            }

            dataObj.SetData(ClipboardFullData.CBFormat, fullData);
            Clipboard.SetDataObject(dataObj);

            return true;
        }

        /// <summary>
        /// Both formats must be present and readable; otherwise nothing is pasted.
        /// </summary>
        public bool PlaceFromClipboard(Point pos)
        {
            if (!Clipboard.ContainsData(ClipboardFullData.CBFormat))
                return false;

            byte[] dataBuff = Clipboard.GetData(ClipboardFullData.CBFormat) as byte[];
            var dataFull = ClipboardFullData.LoadFromByteArray(dataBuff);
            if (dataFull == null)
                return false;

            ClipboardLWData dataLW = Clipboard.GetData(ClipboardLWData.CBFormat) as ClipboardLWData;
            if (dataLW == null)
                return false;

            // проверяем, что вставка выполняется в тот же документ,
            // в тот же экземпляр процесса и в режиме Cut
            bool optimizedPaste = dataLW.IsCutMode
                && dataLW.DocId == ActiveSheet.RootDocument.Id
                && dataLW.AppId == Process.GetCurrentProcess().Id;

            if (optimizedPaste)
            {
                // проверка на то, что все iVisualItems присутствуют в документе
                var checkActiveSheet = new List<ObjectVM>();
                ActiveSheet.RootDocument.GetAllDescendants(checkActiveSheet, 
                    (obj => dataLW.VisualItems.Contains(obj.Id)));

                // If any cut item has since been deleted, the counts differ and the full clone
                // path is used instead.
                optimizedPaste = checkActiveSheet.Count == dataLW.VisualItems.Count;
            }


            bool bResult = true;
            if (optimizedPaste)
            {
                PasteOptimized(dataLW, pos);
            }
            else
            {
                bResult = PasteFull(dataLW, dataFull, pos);
            }


            // уничтожаем исходные объекты
            if (dataLW.IsCutMode && bResult)
            {
                // Serialized before the clipboard is overwritten, from the data that was loaded,
                // not from the pasted objects.
                byte[] fullData = dataFull.SaveToByteArray();

                Clipboard.SetData(CutPastedCBFormat, "");
                Thread.Sleep(500);

                var dataObj = new DataObject();
                dataObj.SetData(ClipboardLWData.CBFormat, dataLW);
                dataObj.SetData(ClipboardFullData.CBFormat, fullData);

                Clipboard.SetDataObject(dataObj);
            }

            return bResult;
        }

        /// <summary>
        /// Clears the whole clipboard, including other applications' formats, but only when it
        /// holds this application's data.
        /// </summary>
        public static void ResetClipboard(DocumentVM doc)
        {
            if (!Clipboard.ContainsData(ClipboardLWData.CBFormat))
                return;

            Clipboard.Clear();
        }

        /// <summary>
        /// Only the lightweight format is checked here. A copy may be pasted onto any sheet. A cut
        /// must match the scheme type and, for an owned sheet, the owner id.
        /// </summary>
        public static bool CanPasteTo(SheetVM sheet)
        {
            if (!Clipboard.ContainsData(ClipboardLWData.CBFormat))
                return false;

            var clipboardLWData = Clipboard.GetData(ClipboardLWData.CBFormat) as ClipboardLWData;
            if (clipboardLWData == null)
                return false;

            // проверка на совпадение версии программы и брендинга
            var exeAssembly = System.Reflection.Assembly.GetEntryAssembly();
            string progVersion = exeAssembly.GetName().Version.ToString();
            if (clipboardLWData.ProgramVersion != progVersion
                || clipboardLWData.ProgramBranding != AppInfo.BrandingNameOrDefault)
            {
                return false;
            }

            // проверяем, что это возможно вообще,
            // то есть использован режим Cut (при обычном копировании не проверяем)
            if (clipboardLWData.IsCutMode)
            {
                // проверяем на совпадение типа схемы
                if (clipboardLWData.SchemeType != sheet.SchemeType)
                    return false;

                // если это не основная схема, то проверяем на совпадения владельца + его тип
                if ((ObjectVM)sheet.Owner != null)
                {
                    if (clipboardLWData.SheetOwner != ((ObjectVM)sheet.Owner).Id)
                        return false;
                }
                else
                {
                    return true;
                }
            }

            return true;
        }

        #endregion Public Methods

        #region Clone Filters

        protected bool CanCopyObject(ISelectionObj sel)
        {
            var visItemVM = sel as VisualCanvasItemVM;
            if (visItemVM == null)
                return false;

            if (sel is VisualTitleItemVM)
                return false;

            return true;
        }

        /// <summary>
        /// Decides whether CloneMgr may clone obj. Segments and points are kept only when they
        /// belong to a full connection, unless the connection lies on the inner sheet of a logical
        /// group or of a selected element. Anything else is kept only if its owning logical
        /// element, or one of that element's ancestors, is selected.
        /// </summary>
        protected bool CloneFilter(ICloneableObj obj)
        {
            List<LogicalElementM> logElems = new List<LogicalElementM>();

            // если это соединение или сегмент
            if (obj is IConItem && !(obj is VisualConnectorM))
            {
                IConItem iconItem = (IConItem)obj;
                SheetM sheet = iconItem.ConnectionM != null
                    ? iconItem.ConnectionM.Owner.GetFirstAncestorAs<SheetM>(false)
                    : null;

                // проверяем, что соединение не деталей комплексного устр-ва
                if (sheet != null && sheet.Owner != null
                    && (sheet.Owner is LogicalGroupM
                        || _filteredSel.OfType<VisualItemVM>().Any(visI => visI.LogicalElementVM != null && visI.LogicalElementVM.Model == sheet.Owner)))
                {
                    logElems = iconItem.ConnectionM.Connectors
                        .Select(iter => iter.GetFirstAncestorAs<VisualItemM>(false).LogicalElementM)
                        .Distinct()
                        .ToList();
                }
                else // общая проверка на соответствие сегмента или точки полным соединениям
                {
                    if (obj is ConSegmentM && !_fullConnections.Contains((ConSegmentM)obj))
                        return false;
                    else if (obj is ConPointM && !_fullConnections.Any(iter => iter.HasPoint((ConPointM)obj)))
                        return false;
                }
            }

            // если это текстовый блок
            if (obj is VisualTextItemM)
                return true;

            // Runs only when the connection branch above found no logical elements.
            if (logElems.Count == 0 && obj is ObjectM)
            {
                // если это визуальный элемент (напр.устройство)
                ObjectM element = (ObjectM)obj;

                var visItem = element.GetFirstAncestorAs<VisualItemM>(true);
                if (visItem != null)
                {
                    logElems.Add(visItem.LogicalElementM);
                }
                else // если схема устр-ва комплексного то использовать соответствующее устройство
                {
                    var sheet = obj as SheetM;
                    if (sheet != null && sheet.Owner is LogicalElementM)
                    {
                        logElems.Add((LogicalElementM)sheet.Owner);
                    }
                    else
                    {
                        logElems.Add(element.GetFirstAncestorAs<LogicalElementM>(true));
                    }
                }
            }

            if (logElems.Count != 0)
            {
                // проверяется, что родитель каждого log.элемента присутствует в выборке
                foreach (var logE in logElems.Where(logE => !(logE is NetworkM)))
                {
                    bool bFound = false;
                    {
                        LogicalElementM iter = logE;
                        // Walks up the logical tree. An element inside a selected complex device
                        // passes even though the element itself is not selected.
                        while (!bFound && iter != null)
                        {
                            bFound = _filteredSel.OfType<VisualItemVM>()
                                .Any(sel => sel.LogicalElementVM.ModelAsLogicalElementM == iter);
                            iter = iter.GetFirstAncestorAs<LogicalElementM>(false) as LogicalElementM;
                        }
                    }

                    if (!bFound)
                        return false;
                }
            }

            return true;
        }

        #endregion Clone Filters

        #region Paste Handling

        /// <summary>
        /// Order matters. View models are created first, then sheets and logical elements are
        /// attached. After the error report come free items, reference resolution, OnPasted, sheet
        /// loading, connections, positioning and selection.
        /// </summary>
        protected bool PasteFull(ClipboardLWData dataLW, ClipboardFullData dataFull, Point? pos = null)
        {
            CloneMgr cloneMgr = new CloneMgr(null, true);

            DocumentVM doc = ActiveSheet.RootDocument;

            Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap = new Dictionary<ICloneableObj, IObjectVM>();

            // список всех созданных объектов (главной панели-родителя)
            List<ObjectVM> createdObjects = new List<ObjectVM>();

            // список всех схем из записей MasterSheets
            var masterSchemesMap = new List<Tuple<SheetVM, SchemeTypeM>>(dataFull.MasterSheets.Count);

            #region Clone Model Objects and Convert to their View Models

            // сначала обрабатываем логические элементы
            foreach (var logE in dataFull.LogElements)
            {
                // clone a new copy of logE so we don't have ViewModel reference existing Model
                var logEClone = (LogicalElementM)cloneMgr.Clone(logE);
                logEClone.SetReferencesToLibraryObjects();

                IObjectVM newObjVM;
                // ObjectVM.CreateInstance also registers child view models in the map. An element
                // may already have a view model from an earlier, enclosing element.
                if (modelToViewModelMap.TryGetValue(logEClone, out newObjVM))
                {
                    createdObjects.Add((ObjectVM)newObjVM);
                }
                else
                {
                    createdObjects.Add(ObjectVM.CreateInstance(logEClone, null, modelToViewModelMap));
                }
            }

            // далее - визуальные
            foreach (VisualCanvasItemM visItem in dataFull.VisualItems.Where(obj => !modelToViewModelMap.ContainsKey(obj)))
            {
                // clone a new copy of visItem so we don't have ViewModel reference existing Model
                var visItemClone = (VisualCanvasItemM)cloneMgr.Clone(visItem);
                visItemClone.SetReferencesToLibraryObjects();

                IObjectVM newObjVM;
                if (modelToViewModelMap.TryGetValue(visItemClone, out newObjVM))
                {
                    createdObjects.Add((ObjectVM)newObjVM);
                }
                else
                {
                    createdObjects.Add(ObjectVM.CreateInstance(visItemClone, null, modelToViewModelMap));
                }
            }

            // создаем массив схем документа, связанных с проектом
            // тех, что ассоциированы с устройствами
            foreach (Tuple<SheetM, SchemeTypeM> mSchemeTuple in dataFull.MasterSheets)
            {
                SheetM sheet = mSchemeTuple.Item1;
                SchemeTypeM schemeType = mSchemeTuple.Item2;

                SheetM cloneS = (SheetM)cloneMgr.Clone(sheet);
                cloneS.SetReferencesToLibraryObjects();

                IObjectVM newObjVM;
                if (!modelToViewModelMap.TryGetValue(cloneS, out newObjVM))
                {
                    newObjVM = ObjectVM.CreateInstance(cloneS, null, modelToViewModelMap);
                }

                createdObjects.Add((ObjectVM)newObjVM);
                masterSchemesMap.Add(new Tuple<SheetVM, SchemeTypeM>((SheetVM)newObjVM, schemeType));
            }

            #endregion Clone Model Objects and Convert to their View Models

            List<LogicalElementVM> mapLogE = new List<LogicalElementVM>();
            foreach (var logE in dataFull.LogElements)
            {
                // если у этого элемента мастер был также скопирован, то 
                // присоединять его к владельцу не нужно
                if (dataFull.LogElements.Contains(logE.ParentM))
                    continue;

                // Relies on the shared cloneMgr returning the same clone for a source it has
                // already cloned. A fresh object would not be a key of modelToViewModelMap, and
                // the indexer would throw. The lookups further down that call cloneMgr.Clone on
                // dataFull items rely on this too.
                LogicalElementVM logEVM = (LogicalElementVM)modelToViewModelMap[cloneMgr.Clone(logE)];
                mapLogE.Add(logEVM);
            }

            // Sorting happens only on an owned sheet. On a root sheet the clipboard order is kept.
            if (ActiveSheet.Owner != null)
            {
                // устройства сортируются по связям ресурсов
                mapLogE = LogicalElementVM.SortObjectsByResourceDependencies(ActiveSheet.Owner.GetParentMasterOrComplexDevice(), mapLogE)
                            .OfType<LogicalElementVM>().ToList();
            }

            // присоединение схем
            var attachedSheetVMs = new List<SheetVM>();

            foreach (SheetVM sheetVM in createdObjects.OfType<SheetVM>())
            {
                SchemeTypeM schemeType = masterSchemesMap.First(pair => pair.Item1 == sheetVM).Item2;
                // When the document has no scheme of this type, the sheet stays unattached. It is
                // then not loaded, and it is excluded from positioning.
                SchemeVM docSchemeVM = doc.GetSchemeChildByType(schemeType);

                // схема с таким типом существует
                if (docSchemeVM != null)
                {
                    // присоединяем к активной панели
                    if (docSchemeVM.AttachChild(sheetVM))
                        attachedSheetVMs.Add(sheetVM);
                }
            }

            // присоединение логических элементов (и привязанных к ним визуальных)
            string invalidMsg = string.Empty;
            foreach (var logE in mapLogE)
            {
                logE.UpdateProperties();
                logE.HandleConnectors();

                // (1) проверка на возможность присоединения
                var logDevVM = logE as LogicalDeviceVM;
                ObjectVM targetParent;
                if (logDevVM != null && logDevVM.DevType == LogicalDeviceTypeM.Master)
                {
                    targetParent = doc.LogicalTreeVM;
                }
                else
                {
                    // A non-master element needs an owner of the active sheet. Returning here
                    // leaves attachments from earlier iterations in place.
                    targetParent = ActiveSheet.Owner as ObjectVM;
                    if (targetParent == null)
                        return false;
                }

                // Errors are collected so every element is tried. The paste then stops at the
                // message below, before free visual items and connections are inserted.
                string errMsg = targetParent.CheckChildForAttach(logE);
                if (!String.IsNullOrEmpty(errMsg))
                {
                    invalidMsg += errMsg + "\n";
                }
                else
                {
                    // (2) непосредственнно само присоединение
                    if (targetParent.AttachChild(logE))
                    {
                        logE.AttachVisualChildrenToSheets(null, false);
                        logE.OnCapturedByNewDevice();
                    }
                }

                // (3) если после всего лог.элемент остался без родителя, то
                // особая обработка для мастер-устройств ("запасное" устр-во)
                if (logE.ParentVM == null)
                {
                    if (logDevVM != null && logDevVM.DevType == LogicalDeviceTypeM.Master)
                    {
                        // удаляем все схемы устройства, которые только что были вставлены
                        foreach (var scheme in doc.VisualTreeVM.ChildrenVMReadOnly
                            .OfType<SchemeVM>())
                        {
                            foreach (var sheet in scheme.SheetsVM.Where(s => s.Owner == logDevVM)
                                .ToArray())
                            {
                                sheet.DoDelete();
                            }
                        }
                    }
                }
                else
                {
                    // для мастерских устройств - проверить, достаточно ли места для вставки 
                    // одного мастерского устройства на логич.поле - если нет - удалить дефолтное устр-во

                    // причем замену следует производить только в том случае
                    // если выбранное для удаления дефолтное устр-во не содержит соединений
                    if (logDevVM != null && logDevVM.DevType == LogicalDeviceTypeM.Master)
                    {
                        LogicalTreeVM ltVM = ActiveSheet.RootDocument.LogicalTreeVM;
                        bool isGlobalNetworkMode = ActiveSheet.RootDocument.IsGlobalNetworkMode;

                        // In global network mode, several masters may coexist and nothing is
                        // replaced.
                        if (!isGlobalNetworkMode)
                        {
                            LogicalDeviceVM defaultDeviceVM = null;
                            // если присутствует устройство по умолчанию и нет других реальных устройств-кандидатов
                            if (ltVM.MasterDevicesVMWithDummy.Any() && ltVM.MasterDevicesVMWithDummy.First().IsDummyDevice)
                            {
                                defaultDeviceVM = ltVM.MasterDevicesVMWithDummy.First();
                            }

                            if (defaultDeviceVM != null)
                            {
                                foreach (var sheet in defaultDeviceVM.GetAllMySheets())
                                    sheet.DoDelete();
                                defaultDeviceVM.DoDelete();
                            }
                            else
                            {
                                // Exactly two real masters means the pasted one plus one already
                                // in the document.
                                if (ltVM.RealMasterDevicesVM.Count() == 2)
                                {
                                    // теперь проверяем наличие перемещаемого посторонего устройства, 
                                    // если есть, и на листе заменяем только его
                                    LogicalDeviceVM otherRealMaster = ltVM.RealMasterDevicesVM.FirstOrDefault(dev => dev != logDevVM);

                                    if (otherRealMaster != null)
                                    {
                                        bool mustEnableMultiNetwork = true;
                                        // проверить, что все мастранно устр-ва поддерживают MasterToMaster тип связи
                                        if (ltVM.RealMasterDevicesVM.All(dev => dev.IsNetworkSupported("MasterToMaster")))
                                        {
                                            // показать выбор диалоговое окно - заменить или включить многосетъ
                                            string[] opts = 
                                        {
                                            string.Format("{0} {1}", LocalizationMgr.GetString("IDS_Replace"),
                                                otherRealMaster.Name),
                                            LocalizationMgr.GetString("IDS_Enable_Global_Network")
                                        };

                                            int? res = SafePlcApi.Current.SimpleDialogProvider.ShowSingleSelectionListBox(
                                                "IDS_Select_The_Action",
                                                "IDS_Select_The_Action_You_Want_Perform",
                                                opts, 1);

                                            // On cancel, the pasted master remains attached.
                                            if (res == null)
                                                return false;
                                            else
                                            {
                                                res = res.Value;
                                                // Index 1 is the second option, enabling the global
                                                // network. Index 0 replaces the other master.
                                                if (res == 1)
                                                {
                                                    if (!doc.SetGlobalNetworkMode(true, null))
                                                        return false;
                                                    mustEnableMultiNetwork = false;
                                                }
                                            }
                                        }
                                        else
                                        {

                                            string capt = LocalizationMgr.GetString("IDS_Sure_About_Replace") + "\n\n" + otherRealMaster.Name;
                                            var showRes = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                                                capt, "IDS_Replace",
                                                MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                            // Both Yes and OK count as confirmation.
                                            if (showRes != MessageBoxResult.Yes
                                                && showRes != MessageBoxResult.OK)
                                            {
                                                return false;
                                            }
                                        }

                                        // Still true on the replace path: the other master and its
                                        // sheets are deleted.
                                        if (mustEnableMultiNetwork)
                                        {
                                            // выполняем удаление от чужого мастра
                                            foreach (var sheet in otherRealMaster.GetAllMySheets())
                                                sheet.DoDelete();
                                            otherRealMaster.DoDelete();
                                        }
                                    }
                                } // if (ltVM.RealMasterDevicesVM.Count() == 2)
                            }
                        }
                    }
                }
            } // перебираем mapLogE

            if (!String.IsNullOrEmpty(invalidMsg))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(invalidMsg, "IDS_Warning", 
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // присоединение независимых элементов (непривязанных ни к какому устройству)
            List<VisualCanvasItemVM> mapVis = new List<VisualCanvasItemVM>();
            foreach (var vis in dataFull.VisualItems)
            {
                VisualCanvasItemVM visVM = (VisualCanvasItemVM)modelToViewModelMap[cloneMgr.Clone(vis)];
                mapVis.Add(visVM);

                // Items that are still parentless after the logical attach are not tied to any
                // device. They are inserted into their own target scheme.
                if (visVM.ParentVM == null)
                {
                    visVM.UpdateProperties();
                    ActiveSheet.RootDocument.InsertVisualChildTo(visVM, visVM.TargetScheme);
                }
            }

            // Only objects that actually got a parent are resolved, notified and selected.
            var parentStackObjects = createdObjects.Where(obj => obj.ParentVM != null).ToList();
            parentStackObjects.ForEach(obj => obj.ResolveViewModelReferences(modelToViewModelMap));
            parentStackObjects.OfType<ElementObjectVM>().ToList().ForEach(obj => obj.UpdateProperties());

            // (2) вызов обработчиков OnPasted
            foreach (IPastableVM pastObj in parentStackObjects.OfType<IPastableVM>())
            {
                pastObj.OnPasted();
            }

            // (3) загрузка присоединенных схем мастер-устройств
            foreach (SheetVM sheetVM in attachedSheetVMs)
            {
                sheetVM.OnLoaded();
            }

            // (4) вставка соединений
            foreach (var con in dataFull.FullConnections)
            {
                // Each connection is registered with the manager of the sheet holding its first
                // connector.
                ConnectionM conFresh = (ConnectionM)cloneMgr.Clone(con);
                SheetM sheetM = conFresh.Connectors.First().GetFirstAncestorAs<SheetM>(false);
                sheetM.ConnectionManagerM.OnChanged(conFresh);
            }


            // The clones keep their relative layout and are shifted as a group. Example: top-left
            // at (120, 80) and pos at (300, 200) give a delta of (180, 120). With no visual items,
            // the top-left is (0, 0), so the delta equals pos.
            if (pos != null)
            {
                Point leftTopOfClones = new Point(
                    mapVis.Any() ? mapVis.Min(obj => obj.AbsLeft) : 0,
                    mapVis.Any() ? mapVis.Min(obj => obj.AbsTop) : 0
                    );
                
                var destPos = new Point(pos.Value.X, pos.Value.Y);
                var delta = destPos - leftTopOfClones;

                // Elements on attached master sheets are left out of the move, so those sheets
                // keep their layout.
                var visParent = cloneMgr.ClonedObjs.OfType<VisualElementM>()
                                .Where(visE => attachedSheetVMs.All(s => s.Model != visE.ParentSheetM))
                                .ToList();

                ConnectionItemMover.Singleton.Start(visParent);

                mapVis.ForEach(obj => obj.SetFinalPosition(obj.AbsPos + delta));
                ConnectionItemMover.Singleton.Move(delta);

                ConnectionItemMover.Singleton.Finish(false);
            }

            var newConVM = dataFull.FullConnections.Select(obj => (ConnectionM)cloneMgr.Clone(obj)).ToList();
            // Harmonized after the move, so connections are adjusted to the final positions.
            newConVM.ForEach(obj => Harmonizer.Singleton.Harmonize(obj));

            // выделяем вставленные объекты - кроме листов
            doc.ClearSelSet();
            // Sheets are never selected.
            parentStackObjects.Where(obj => !(obj is SheetVM)).ForEach(obj => obj.IsSelected = true);

            return true;
        }

        /// <summary>
        /// Moves the existing cut items to pos instead of recreating them, so their ids are kept.
        /// </summary>
        protected void PasteOptimized(ClipboardLWData dataLW, Point pos)
        {
            List<ObjectVM> visitems = new List<ObjectVM>();
            ActiveSheet.RootDocument.GetAllDescendants(visitems,
                (obj => dataLW.VisualItems.Contains(obj.Id)));

            var move = new ItemRestructure(ActiveSheet);
            var vis = move.MoveItems(visitems.OfType<VisualCanvasItemVM>().ToList(), pos, true);
            vis.ForEach(obj => obj.IsSelected = true);
        }

        #endregion Paste Handling
    }
}
