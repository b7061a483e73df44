/*
 * Lays out one schematic sheet and rebuilds its wiring. Create picks a subclass by the sheet's
 * scheme type, and the base class keeps a list of box elements that wrap the sheet's visual items.
 * The stages run in this order: PreInitialize or AddElement fills the box list; SetupArranger
 * sorts it, builds the box tree and pushes out elements that make the tree too wide;
 * PostSetupArranger sorts leftover items of sibling sheets; Arrange moves items into place;
 * UpdateConnections rebuilds connections through connector sets and connection builders.
 * Subclasses hook into each stage through the protected virtual On... methods, and the box list,
 * kicked list and root box tree are the state those stages share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Arranger
{
    using System.Windows;
    using SafePLC.MVVM.ViewModel.Document;
    using SafePLC.MVVM.ViewModel.Document.Base;

    // общие вещи для всех видов схем
    internal class SheetArranger
    {
        // родительский лист
        protected SheetVM _sheet;
        // корневой "боксовый" элемент
        protected RootBoxElement _rootBoxElement;

        // связь с дочерней / с родительской периферией
        protected const string decSlaveBusType = "DecentralSlaveBus";

        /// <summary>
        /// Working list of boxes for this sheet. Its order, set by OnSortBoxElements, is the order
        /// subclasses see when building the tree, and AddBoxElement refuses a second box for an
        /// element already present.
        /// </summary>
        protected List<ItemBoxElement> _boxElements = new List<ItemBoxElement>();
        /// <summary>
        /// Boxes pushed off this sheet by SetupArranger. The same list instance is returned to the
        /// caller and is also what OnCanAcceptKickedElement checks to refuse taking a box back.
        /// </summary>
        protected List<ItemBoxElement> _kickedElements = new List<ItemBoxElement>();

        /// <summary>
        /// Items of sibling sheets, and items of kicked boxes, whose sheet comes before this sheet
        /// in the scheme's child order; filled by PostSetupArranger.
        /// </summary>
        protected List<VisualItemVM> _prevSheetItems = new List<VisualItemVM>();
        /// <summary>
        /// Items whose sheet is this sheet or comes after it in the scheme's child order; filled by
        /// PostSetupArranger.
        /// </summary>
        protected List<VisualItemVM> _nextSheetItems = new List<VisualItemVM>();

        /// <summary>
        /// Only reachable from subclasses, so Create is the public way in; auto-arrangement starts
        /// enabled.
        /// </summary>
        protected SheetArranger(SheetVM sheet)
        {
            _sheet = sheet;
            IsAutoArrange = true;
        }

        public SheetVM SheetVM
        {
            get { return _sheet; }
        }

        public static Size SheetSize
        {
            get
            {
                // Fixed sheet extent in layout units; OnGetKickedElement compares the root box
                // width against the 1980 width.
                return new Size(1980d, 1440d);
            }
        }

        public static double Square
        {
            get
            {
                // Grid step used for margins and offsets. Three of them (180) are the free width
                // OnGetKickedElement demands, one shifts bus terminals sideways, and half of one
                // spaces the slave bus below its master.
                return 60d;
            }
        }

        /// <summary>
        /// Read by OnCreateTerminal and OnCreateBuilders; when false, OnCreateBuilders leaves alone
        /// connector sets whose connectors are all already connected.
        /// </summary>
        public bool IsAutoArrange { get; set; }

        public IEnumerable<ItemBoxElement> BoxElements
        {
            get
            {
                return _boxElements;
            }
        }
        
        // создатель арранжера под определённый тип схемы
        public static SheetArranger Create(SheetVM sheet)
        {
            // Returns null both for a null sheet and for any scheme type not matched below, so
            // callers must check the result.
            if (sheet == null)
            {
                return null;
            }
            if (sheet.SchemeType == SchemeTypeM.Terminal)
            {
                return new TerminalSheetArranger(sheet);
            }
            if (sheet.SchemeType == SchemeTypeM.Wiring)
            {
                return new WiringSheetArranger(sheet);
            }
            if (sheet.SchemeType == SchemeTypeM.Network) 
            {
                return new NetworkSheetArranger(sheet);
            }
            if (sheet.SchemeType == SchemeTypeM.FastChannel)
            {
                return new FastChannelSheetArranger(sheet);
            }
            if (sheet.SchemeType == SchemeTypeM.GlobalNetwork) 
            {
                return new GlobalNetworkSheetArranger(sheet);
            }
            if (sheet.SchemeType == SchemeTypeM.Functional)
            {
                return new FunctionalSheetArranger(sheet);
            }
            if (sheet.SchemeType == SchemeTypeM.SDBusGroups)
            {
                return new SDBusGroupSheetArranger(sheet);
            }
            return null;
        }

        /// <summary>
        /// Resolves the logical element to its visual for this sheet's scheme type and forwards to
        /// the visual overload; returns false when either one is missing.
        /// </summary>
        public bool AddElement(LogicalElementVM logElement, bool isDirty = true)
        {
            if (logElement == null) return false;

            var vis = logElement.GetVisualElementForSchemeType(_sheet.SchemeType);
            if (vis == null) return false;

            return AddElement(vis, isDirty);
        }

        /// <summary>
        /// Returns true only when a new box was created and stored. A non-item element such as a
        /// connector is replaced by its parent item, and terminals are always marked as helpers.
        /// Items living on another sheet are refused.
        /// </summary>
        public bool AddElement(VisualElementVM element, bool isDirty = true, bool isHelper = false)
        {
            var item = element as VisualItemVM;
            if (item == null && element != null)
            {
                item = element.ParentVM as VisualItemVM;
            }
            if (item == null)
            {
                return false;
            }
            // The element is non-null here, because a null element leaves item null and returns
            // above.
            if (element.IsTerminal)
            {
                isHelper = true;
            }
            var pred = _boxElements .FirstOrDefault(obj => obj.Element == item);
            if (pred != null)
            {
                // For an element that already has a box, the flags are raised by OR and never
                // lowered, and false is returned. For example, a box added dirty and later
                // re-added with isDirty false stays dirty.
                pred.IsDirty |= isDirty;
                pred.IsHelper |= isHelper;
                return false;
            }

            // This is checked after the duplicate test, so the flags of an existing box are
            // updated even for an item on another sheet.
            if (item.ParentSheetVM != SheetVM)
            {
                return false;
            }

            ItemBoxElement itemBox = new ItemBoxElement(item, isHelper);
            itemBox.IsDirty = isDirty;
            return AddBoxElement(itemBox, isDirty);
        }

        /// <summary>
        /// Refuses both the same box instance and a different box wrapping an element already
        /// present. On success it appends to the end of the box list and calls the OnBoxAdded hook
        /// with isDirty, which this method does not copy onto the box itself.
        /// </summary>
        public bool AddBoxElement(ItemBoxElement boxElement, bool isDirty = true)
        {
            if (_boxElements.Contains(boxElement) || _boxElements.Any(obj => obj.Element == boxElement.Element))
            {
                return false;
            }

            _boxElements.Add(boxElement);
            OnBoxAdded(boxElement, isDirty);

            return true;
        }

        /// <summary>
        /// Matches the box by its element directly, so unlike AddElement a connector is not mapped
        /// to its parent item; an unknown element is ignored.
        /// </summary>
        public void RemoveElement(VisualElementVM element)
        {
            var pred = _boxElements.FirstOrDefault(obj => obj.Element == element);
            if (pred != null)
            {
                _boxElements.Remove(pred);
            }
        }

        /// <summary>
        /// Offers boxes kicked from another sheet's arranger to this one; the returned list holds
        /// only the boxes refused by OnCanAcceptKickedElement. Accepted boxes that AddBoxElement
        /// turns down as duplicates are neither added nor reported.
        /// </summary>
        public List<ItemBoxElement> AcceptKickedElements(List<ItemBoxElement> kickedBoxes)
        {
            List<ItemBoxElement> rejected = new List<ItemBoxElement>();
            foreach (var box in kickedBoxes)
            {
                if (OnCanAcceptKickedElement(box))
                {
                    AddBoxElement(box);
                }
                else
                {
                    rejected.Add(box);
                }
            }
            return rejected;
        }

        /// <summary>
        /// Collects the sheets linked to this one through terminal pairs. For each terminal-in item
        /// it takes the sheets of all its terminal-out children; for each terminal-out item whose
        /// logical parent is a terminal-in, it takes that terminal-in's sheet. The result has no
        /// duplicates and can include this sheet when both ends lie on it.
        /// </summary>
        public List<SheetVM> GetDependentSheets()
        {
            List<SheetVM> sheets = new List<SheetVM>();
            var items = SheetVM.GetAllDescendantsAs<VisualItemVM>().Where(obj => obj.IsTerminal).ToList();
            
            foreach (var logIn in items.Select(obj => obj.LogicalElementVM).OfType<LogicalTerminalInVM>())
            {
                sheets.AddRange(logIn.TerminalOutChildren.Select(obj => obj.VisualTerminalOut.ParentSheetVM));
            }

            foreach (var logOut in items.Select(obj => obj.LogicalElementVM).OfType<LogicalTerminalOutVM>())
            {
                LogicalTerminalInVM logTermIn = logOut.ParentVM as LogicalTerminalInVM;
                if (logTermIn != null)
                {
                    sheets.Add(logTermIn.VisualTerminalIn.ParentSheetVM);
                }
            }
            sheets = sheets.Distinct().ToList();

            return sheets;
        }

        // предварительное назначение элементов
        public void PreInitialize()
        {
            // Registers every visual item of the sheet except title items as non-dirty. Items
            // without a logical element and terminals are marked as helpers, and elements already
            // boxed keep their dirty flag because it is OR'ed.
            SheetVM.GetAllDescendantsAs<VisualItemVM>().Where(obj => !(obj is VisualTitleItemVM)).ToList().ForEach(obj => AddElement(obj, false, obj.LogicalElementVM == null || obj.IsTerminal));
        }

        // первоначальная установка параметров арранжера (без размещения)
        public List<ItemBoxElement> SetupArranger(bool isAutoArrange)
        {
            // сортировка бокс-элементов
            OnSortBoxElements();

            // предварительное отклонение бокс-элементов
            _kickedElements.Clear();
            // Iterates a copy because the loop removes from _boxElements. Boxes the hook picks out
            // move to the freshly cleared kicked list before the tree is built, so they never take
            // space in it.
            foreach (var boxElem in _boxElements.ToList())
            {
                if (OnPreKickElement(boxElem, isAutoArrange))
                {
                    _boxElements.Remove(boxElem);
                    _kickedElements.Add(boxElem);
                }
            }

            // создание дерева группирующих боксов 
            _rootBoxElement = new RootBoxElement();
            // The subclass fills the fresh root with its grouping boxes from the current box list.
            // CalculatePosition then gives the tree the Size that OnGetKickedElement measures.
            OnBuildArranger(_rootBoxElement, isAutoArrange);
            _rootBoxElement.CalculatePosition();

            // если авторасширение разрешено - отклоняются бокс-элементы, пока общая ширина дерева не станет приемлимой 
            if (isAutoArrange)
            {
                // Each pass removes one box, plus the boxes it carries as Kickables, and rebuilds
                // the whole tree from the reduced list. The loop ends only when OnGetKickedElement
                // returns null.
                var kickedElem = OnGetKickedElement();
                while (kickedElem != null)
                {
                    kickedElem.Disconnect();

                    // каждой связке с отклоняемым элементом будет только свой виток схемы
                    _kickedElements.AddRange(kickedElem.Kickables);
                    // This reassigns the field with a new list, so a reference to the old list
                    // keeps the pre-kick contents.
                    _boxElements = _boxElements.Except(kickedElem.Kickables).ToList();

                    var kickedItem = kickedElem as ItemBoxElement;
                    if (kickedItem != null)
                    {
                        // The kicked box may already have come in through its own or an earlier
                        // pass's Kickables, so it is added only once.
                        if (!_kickedElements.Contains(kickedItem))
                        {
                            _kickedElements.Add(kickedItem);
                        }
                        _boxElements.Remove(kickedItem);
                    }

                    kickedElem.ClearKickables();

                    if (kickedItem != null)
                    {
                        // убираем отклоняемый элемент из кандидатов на отклонение
                        List<BoxElement> boxes = new List<BoxElement>();
                        // Strips the kicked item from the Kickables of every box still listing it,
                        // so a later pass cannot pick it again through another box.
                        _rootBoxElement.Collect(boxes, obj => obj.Kickables.Contains(kickedElem));
                        boxes.ForEach(obj => obj.RemoveKickable(kickedItem));
                    }

                    // A new root is built on each pass rather than adjusting the old tree, because
                    // the set of boxes has changed.
                    _rootBoxElement = new RootBoxElement();
                    OnBuildArranger(_rootBoxElement, isAutoArrange);
                    _rootBoxElement.CalculatePosition();

                    kickedElem = OnGetKickedElement();
                }
                // When anything was kicked, positions are recalculated once more on the last tree.
                // Afterwards every kicked box is marked dirty so it is placed again wherever it
                // lands.
                if (_kickedElements.Count > 0)
                {
                    // окончательный пересчёт дерева, с учётом бывшихся отклоняемых элементов
                    _rootBoxElement.CalculatePosition();
                }

                // переразмещение элементов-соединителей
                _kickedElements.ForEach(obj => obj.IsDirty = true);
            }

            // Returns the field itself, not a copy. The next call to SetupArranger clears this
            // same list, which empties any reference a caller kept.
            return _kickedElements;
        }

        // второй этап настройки арранжера - учёт соседних схем
        public void PostSetupArranger()
        {
            List<VisualItemVM> otherItems = new List<VisualItemVM>();

            // Sibling sheets are those under the same scheme with the same Owner, excluding this
            // one. Their items not already boxed here, minus title items, become candidates, and
            // the elements of kicked boxes are added unless already present.
            var otherSheets = SheetVM.ParentAsScheme.ChildrenVM.OfType<SheetVM>().Where(obj => obj != SheetVM && obj.Owner == SheetVM.Owner).ToList();
            // рассортировка элементов соседних схем - пропущенных в списке боксовых элементов
            foreach (var otherSheet in otherSheets)
            {
                foreach (var item in otherSheet.GetAllDescendantsAs<VisualItemVM>().Where(obj => !_boxElements.Any(obj2 => obj2.Element == obj)))
                {
                    if (!(item is VisualTitleItemVM))
                    {
                        otherItems.Add(item);
                    }
                }
            }
            // проверка отклоняемых элементов
            otherItems.AddRange(_kickedElements.Where(obj => !otherItems.Contains(obj.Element)).Select(obj => (VisualItemVM)obj.Element));

            // рассортировка отбирнутых элементов по предыдущим и последующим схемам
            if (otherItems.Count > 0)
            {
                // Candidates are split by where their sheet sits among the scheme's children:
                // earlier sheets go to _prevSheetItems, all others to _nextSheetItems. A kicked
                // item still on this sheet shares this sheet's index and so goes to the next list.
                // For example, with this sheet at index 2, items from indices 0 and 1 are previous
                // and items from 2 and 3 are next.
                int sheetIdx = SheetVM.ParentAsScheme.ChildrenVM.IndexOf(SheetVM);
                foreach (var other in otherItems)
                {
                    if (SheetVM.ParentAsScheme.ChildrenVM.IndexOf(other.ParentSheetVM) < sheetIdx)
                    {
                        _prevSheetItems.Add(other);
                    }
                    else
                    {
                        _nextSheetItems.Add(other);
                    }
                }
                OnSortOtherItems();
            }
        }

        #region SheetArranger's virtual methods
        /// <summary>
        /// By default arrangement runs only in auto mode; subclasses can override this decision.
        /// </summary>
        public virtual bool CanArrange(bool isAutoArrange)
        {
            return isAutoArrange;
        }

        // общие шаги выполняемые арранжером - перенос элементов, расстановка связей
        public virtual void Arrange()
        {
            // перемещение элементов, не принадлежащих данной схеме
            var otherBoxes = _boxElements.Where(obj => obj.Element.ParentSheetVM != SheetVM && !obj.IsHelper).ToList();
            // Boxes whose elements still live on another sheet and are not helpers are moved onto
            // this sheet first. The pre-move and post-move hooks run inside the
            // HarmonizerSuspender scope around the move.
            if (otherBoxes.Count > 0)
            {
                using (new HarmonizerSuspender())
                {
                    OnArrangePreMove();
                    foreach (var item in otherBoxes.Select(obj => obj.Element).OfType<VisualItemVM>())
                    {
                        // Terminal items connected to the moving item are deleted and the item is
                        // disconnected before it is detached, so it arrives here without
                        // connections. The selection flag is read first and set again after
                        // AttachChild.
                        item.ConnectedElementsByConnection.Where(obj => obj.IsTerminal).ToList().ForEach(obj => obj.DoDelete());
                        item.Disconnect();

                        bool isSelected = item.IsSelected;

                        var sVM = item.ParentSheetVM;
                        if (sVM != null)
                        {
                            sVM.DetachChild(item);
                        }
                        SheetVM.AttachChild(item, false);

                        if (isSelected)
                        {
                            item.IsSelected = true;
                        }
                    }
                    OnArrangePostMove();
                }
            }

            // установка положения элементов - сохранение сверки только с текущей схемой
            otherBoxes = _boxElements.Where(obj => !obj.IsHelper && obj.ElementPos != obj.Element.AbsPos).ToList();
            
            // перемещение подвижных объектов в нужные позиции
            if (otherBoxes.Any(obj => obj.IsDirty))
            {
                // Only non-helper boxes whose target differs from the current AbsPos are
                // positioned. Dirty ones are moved inside a ConnectionUpdtSuspender scope on this
                // sheet's connection manager; non-dirty ones that still moved are positioned
                // afterwards, outside that scope.
                using (new ConnectionUpdtSuspender(SheetVM.ConnectionManagerVM.ModelAsConnectionManager))
                {
                    otherBoxes.Where(obj => obj.IsDirty).ToList().ForEach(obj => obj.Element.SetFinalPosition(obj.ElementPos));
                }
            }
            otherBoxes.Where(obj => !obj.IsDirty).ToList().ForEach(obj => obj.Element.SetFinalPosition(obj.ElementPos));

            // This hook is called last, after all positions are applied.
            OnPostArrange();
        }

        // общие шаги выполняемые арранжером - обновление и установка соединений
        public virtual void UpdateConnections()
        {
            // исключение бокс-элементов других схем (наследников коннекторов, вне зоны, коннекторов без соединений)
            _boxElements = _boxElements.Except(_boxElements.Where(obj => obj.Element.ParentSheetVM == null || obj.Element.ParentSheetVM != SheetVM)).ToList();

            #region Работа с соединениями
            // Boxes whose elements are on no sheet or on another sheet were dropped just before,
            // so every later step works only on this sheet's boxes. The steps run in a fixed
            // order: gather sets, delete stale terminals, create missing terminals, delete
            // connections the sets no longer justify, replace manually covered sets, then build.
            // Helper sets must replace their originals before builders read the list.
            List<ConnectorSet> conSets = new List<ConnectorSet>();
            // сбор информации о наборах коннекторов в каждом соединении и создание недостающих терминальных элементов
            OnGatherConnectorSets(conSets);

            // Runs before OnUpdateHelpers, so terminals judged stale are gone before new ones are
            // inserted for sets that need them.
            OnDeleteTerminalItems(conSets);

            // создание недостающих терминалов
            OnUpdateHelpers(conSets);

            // удаление прошлых соединений
            var conDels = SheetVM.ConnectionManagerVM.ConnectionsVM.Where(obj => OnCanDeleteConnection(obj, conSets)).ToList();
            // Candidates are collected into a list first, so deletions do not run while
            // ConnectionsVM is being enumerated; all deletions share one ConnectionUpdtSuspender
            // scope.
            if (conDels .Any())
            {
                using (new ConnectionUpdtSuspender(SheetVM.ConnectionManagerVM.ModelAsConnectionManager))
                {
                    conDels.ForEach(obj =>
                    {
                        OnDeleteConnection(obj, conSets);
                    });
                }
            }

            // создание бандлов соединителей для будующих связей
            OnPreCreateBuilders(conSets);

            // создание менеджеров создания связей между имеющимися в схеме соединителями
            List<ConnectionBuilder> builders = new List<ConnectionBuilder>();
            // Builders come from the subclass and are reordered by OnSortBuilders. That call also
            // drops empty builders and any builder type it does not list, and the result is
            // filtered once more for empty sets.
            OnCreateBuilders(conSets, builders);
            // сортировка бандлов - сначала вертикальные, потом горизонтальные
            builders = OnSortBuilders(builders);

            // удаление пустых связей
            builders = builders.Where(obj => obj.Sets.Any()).ToList();

            // создание связей
            if (builders.Any())
            {
                // PreBuild runs for every builder before any Build. The set check is repeated
                // after PreBuild, so a builder left with no sets at that point is not built.
                builders.ForEach(obj => obj.PreBuild());
                using (new ConnectionUpdtSuspender(SheetVM.ConnectionManagerVM.ModelAsConnectionManager))
                {
                    builders.Where(obj => obj.Sets.Any()).ToList().ForEach(obj => obj.Build());
                }

                // For each set whose first connector sits on another sheet, that sheet's
                // connection manager is notified with the set's first connection, which may be
                // null. Any NullReferenceException in that chain is swallowed so the remaining
                // sheets are still notified.
                foreach (var set in conSets.Where(obj => obj.ConnectorsVM.First().ParentSheetVM != SheetVM))
                {
                    try
                    {
                        set.ConnectorsVM.First().ParentSheetVM.ConnectionManagerVM.ModelAsConnectionManager.OnChanged(set.Connections.FirstOrDefault());
                    }
                    catch (NullReferenceException)
                    {
                        // когда на листе нет менеджера соединений, появляется эта ошибка
                        continue;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region SheetArranger's event handlers

        // вызывается при добавлении нового бокс-элемента
        protected virtual void OnBoxAdded(BoxElement boxElement, bool isDirty)
        {
        }

        // вызывается перед размещением арранжера боках в занимаемый ими контейнер - для выявления элементов, которые остануться за пределом схемы
        protected virtual bool OnPreKickElement(ItemBoxElement boxElem, bool isAutoArrange)
        {
            // The default keeps every box; subclasses return true to move a box to the kicked list
            // before the tree is built.
            return false;
        }

        // вызывается при получении авторасширением элементов, вытесненающихся из текущего листа; только для логгических листов
        protected virtual bool OnCanAcceptKickedElement(ItemBoxElement boxElem)
        {
            // если вытеснить уже являлся вытесненным - то вернёт false
            if (_kickedElements.Contains(boxElem))
            {
                return false;
            }
            return true;
        }

        // выбраться все элементы, за исключением соединителей и бокс элементов, принадлежавших соседним схемам
        protected virtual void OnSortBoxElements()
        {
            // соединители, боксы без логики, бокс элементы из других листов идут в начало
            var noLogElems = _boxElements.Where(obj => obj.IsHelper || obj.Element.IsTerminal || obj.Element.LogicalElementVM == null).ToList();
            // Helpers, terminals and boxes without a logical element are held aside and appended
            // after all logical boxes, so they end up at the end of the list.
            var logElems = _boxElements.Except(noLogElems).ToList();

            _boxElements.Clear();
            ObjectVM owner = SheetVM.RootDocument.LogicalTreeVM;
            // Groups logical boxes by their logical parent. The first pass takes children of the
            // document's logical tree root; each later pass takes the parent of the first
            // remaining box, and each group is ordered by position among that parent's children.
            // For example, A and B under the root and C under X give [A, B] then [C]. A pass can
            // take nothing; owner is then reset, and the next pass always removes at least the
            // first remaining box, so the loop ends.
            while (logElems.Count != 0)
            {
                // поиск дерева на новом уровнене, стартуется снизу вверх на одном уровне
                if (owner == null)
                {
                    owner = logElems.First().Element.LogicalElementVM.ParentVM;
                }

                List<ItemBoxElement> chain = logElems.Where(obj => obj.Element.LogicalElementVM.ParentVM == owner).ToList();
                // убираем охваченные бокс-элементы
                logElems = logElems.Except(chain).ToList();
                // сортируем элементы одного уровня
                chain.Sort((box1, box2) => owner.ChildrenVM.IndexOf(box1.Element.LogicalElementVM).CompareTo(owner.ChildrenVM.IndexOf(box2.Element.LogicalElementVM)));

                _boxElements.AddRange(chain);

                owner = null;
            }
            _boxElements.AddRange(noLogElems);
        }

        // поулчение элемента, который будет отсуцнут к элементам, которые все не вмещаются в текущую схему
        protected virtual BoxElement OnGetKickedElement()
        {
            // At least three grid steps of spare width are required. With the 1980 sheet, a root
            // 1750 wide (below 1800) returns null and stops kicking, while a root 1850 wide picks
            // a box.
            double minFreeSpace = 3 * Square;
            Size sizeSheet = SheetArranger.SheetSize;

            Size size = _rootBoxElement.Size;
            if (size.Width < sizeSheet.Width - minFreeSpace)
            {
                return null;
            }

            // помещаем крайние элементы ниже (так колонны схемы выглядят более визуально приятно)
            List<BoxElement> boxes = new List<BoxElement>();
            _rootBoxElement.Collect(boxes, obj => obj.IsKickable);
            // Kickable boxes are ordered by right edge (X plus width); when there are at least
            // two, the one reaching furthest right is kicked.
            boxes.Sort((obj1, obj2) => (obj1.Pos.X + obj1.Size.Width).CompareTo(obj2.Pos.X + obj2.Size.Width));
            if (boxes.Count > 1)
            {
                return boxes.Last();
            }

            // если все элементы встали друг к другу вертикально - помещаем те, что без потоков ниже
            // без потоков ниже
            var itemBoxes2 = _boxElements.Where(obj => !obj.IsHelper && obj.Element.IsDevice).ToList();
            // With one or no kickable box, non-helper boxes are used instead. Device boxes are
            // sorted by right edge, and non-device boxes sorted the same way are appended behind
            // them. The last entry is therefore the rightmost non-device box if one exists,
            // otherwise the rightmost device box.
            itemBoxes2.Sort((obj1, obj2) => (obj1.Pos.X + obj1.Size.Width).CompareTo(obj2.Pos.X + obj2.Size.Width));
            var itemBoxes = _boxElements.Where(obj => !obj.IsHelper && !obj.Element.IsDevice).ToList();
            itemBoxes.Sort((obj1, obj2) => (obj1.Pos.X + obj1.Size.Width).CompareTo(obj2.Pos.X + obj2.Size.Width));
            // все элементы без потоков ниже потоков
            itemBoxes2.AddRange(itemBoxes);

            return itemBoxes2.Last();
        }

        // сортировка неразмещённых элементов, поступающих из соседних схем
        protected virtual void OnSortOtherItems()
        {
            // The sort key is position among the children of the sheet's Owner, falling back to
            // the document's logical tree when Owner is not an ObjectVM. Items without a logical
            // element are dropped from both lists, and items whose logical element is not a child
            // of that owner get index -1 and sort to the front.
            ObjectVM owner = SheetVM.Owner as ObjectVM;
            if (owner == null)
            {
                owner = SheetVM.RootDocument.LogicalTreeVM;
            }

            var noLogElems = _prevSheetItems.Where(obj => obj.LogicalElementVM == null).ToList();
            _prevSheetItems = _prevSheetItems.Except(noLogElems).ToList();
            _prevSheetItems.Sort((obj1, obj2) => owner.ChildrenVM.IndexOf(obj1.LogicalElementVM).CompareTo(owner.ChildrenVM.IndexOf(obj2.LogicalElementVM)));
            noLogElems = _nextSheetItems.Where(obj => obj.LogicalElementVM == null).ToList();
            _nextSheetItems = _nextSheetItems.Except(noLogElems).ToList();
            _nextSheetItems.Sort((obj1, obj2) => owner.ChildrenVM.IndexOf(obj1.LogicalElementVM).CompareTo(owner.ChildrenVM.IndexOf(obj2.LogicalElementVM)));
        }

        // создание внутренней структуры данных для расстановки элементов разных колонн
        protected virtual void OnBuildArranger(RootBoxElement rootBoxElement, bool isAutoArrange)
        {
        }
                
        // методы, вызываемые в момент закачки элементов в другой док
        protected virtual void OnArrangePreMove()
        {
        }

        protected virtual void OnArrangePostMove()
        {
        }

        // вызывается после расстановки элементов, до распаковки арранжера и размещения соединений
        protected virtual void OnPostArrange() 
        {
        }

        // создание наборов версток для дальнейшей установки соединений
        protected virtual void OnGatherConnectorSets(List<ConnectorSet> conSets)
        {
        }

        // поверка возможности удаления соединения
        protected virtual bool OnCanDeleteConnection(ConnectionVM connection, List<ConnectorSet>  conSets)
        {
            // The connection is matched to a set through its first connector, and no match means
            // it is deleted. For a multi-connector set it is kept only if all its connectors
            // belong to that set. For a single-connector set, every connector must belong to some
            // set with the same Name and Attribute: c1 and c2 in sets (X, A) and (X, A) are kept,
            // but (X, A) and (X, B) delete the connection.
            var conSet = conSets.FirstOrDefault(obj => obj.ConnectorsVM.Contains(connection.Connectors.FirstOrDefault()));
            if (conSet == null)
            {
                // в соединении есть коннекторы, не использующиеся при создании связок
                return true;
            }

            if (conSet.ConnectorsVM.Count() != 1)
            {
                if (!connection.Connectors.All(obj => conSet.ConnectorsVM.Contains(obj)))
                {
                    // в соединении есть коннекторы, не использующиеся при создании связок
                    return true;
                }
            }
            else
            {
                foreach (var con in connection.Connectors)
                {
                    ConnectorSet findSet = conSets.FirstOrDefault(obj => obj.ConnectorsVM.Contains(con));
                    if (findSet == null || findSet.Name != conSet.Name || findSet.Attribute != conSet.Attribute)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        // удаление устаревших соединений
        protected virtual void OnDeleteConnection(ConnectionVM connection, List<ConnectorSet>  conSets)
        {
            // Terminals and connection-end items on this sheet are listed before the connection
            // model is deleted. Afterwards, those not referenced by any remaining set lose their
            // box and are deleted, so set members survive to be reconnected.
            var terms = connection.ConnectedItems.Where(obj => obj.ParentSheetVM == SheetVM && (obj.IsTerminal || obj.LibraryId == "IDE_ConnectionEnd")).ToList();

            connection.ModelAsConnectionM.Delete();

            foreach (var term in terms.Where(obj => !conSets.Any(obj2 => obj2.Elements.Contains(obj))))
            {
                ItemBoxElement findBox = _boxElements.FirstOrDefault(obj => obj.Element == term);
                if (findBox != null)
                {
                    _boxElements.Remove(findBox);
                }
                term.DoDelete();
            }
        }

        // поверка возможности удаления терминальных и коннекторных элементов
        protected virtual bool OnCanDeleteTerminalItems(ConnectionVM connection, List<ConnectorSet> conSets)
        {
            // отбор внутренних соединителей - используются для установки связи с другим листом или создания перемычек
            var conns = connection.RealConnectors.Where(obj => !obj.ParentVisualElementVMWithLogElement.IsTerminal).ToList();
            // Deleting requires more than one internal connector and no connector already wired by
            // a manual connection; otherwise the result is false at once. Even then, the result
            // becomes false when a set needing a terminal covers all these connectors, or when
            // removing the connectors of same-name, same-attribute single sets leaves none.
            bool check = conns.Count > 1;
            // при создании соединения вручную - работает по старому - исходя из связок, через которые соединитель когда - то использовался
            check &= !conns.Any(obj => obj.ConnectionVM != null && obj.ConnectionVM.ModelAsConnectionM.Attribs.OfType<ManualConnectionAttrib>().Any());
            if (check)
            {
                // проверка всех используемых связок - у них все соединители остались на местах
                foreach (var conSet in conSets.Where(obj => obj.NeedTerminalItem))
                {
                    if (!conns.Except(conSet.ConnectorsVM).Any())
                    {
                        return false;
                    }
                }
                // проверка одиночных связок
                foreach (var conSetId in conSets.Where(obj => obj.ConnectorsVM.Count() == 1).Select(obj => obj.Name).Distinct().ToList())
                {
                    foreach (var attr in conSets.Where(obj => obj.Name == conSetId).Select(obj => obj.Attribute).Distinct().ToList())
                    {
                        var newConns = conns.ToList();
                        foreach (var conM in conSets.Where(obj => obj.Name == conSetId && obj.Attribute == attr).Select(obj => obj.ConnectorsVM.First()).ToList())
                        {
                            // For a terminal-owned connector, every connector on connections
                            // reaching the terminal's other side is subtracted; otherwise only
                            // that connector is removed. An empty list means the single sets still
                            // account for the connection, so the terminals are kept.
                            var parVis = conM.ParentVisualItemVM;
                            if (parVis != null && parVis.IsTerminal)
                            {
                                // ищем соединения со стороны терминальных элементов
                                List<VisualConnectorVM> termCons = new List<VisualConnectorVM>();
                                parVis.TerminalOtherSide.Select(obj => obj.ConnectionsVM.FirstOrDefault()).Where(obj => obj != null).Distinct().ToList().ForEach(obj => termCons.AddRange(obj.Connectors));
                                newConns = newConns.Except(termCons.Distinct()).ToList();
                            }
                            else
                            {
                                newConns.Remove(conM);
                            }

                            if (!newConns.Any())
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            
            return check;
        }

        // удаление устаревших элементов, положение которых не задано при закачке из библиотеки
        protected virtual void OnDeleteTerminalItems(List<ConnectorSet> conSets)
        {
            // сбор данных о связках для поиска устаревших терминалов
            List<VisualElementVM> terms = new List<VisualElementVM>();
            // Each terminal is checked together with its other-side partners. When any of their
            // first connections passes OnCanDeleteTerminalItems, the whole group is marked, and
            // terminals already marked through an earlier partner are skipped.
            foreach (var term in _boxElements.Select(obj => obj.Element).Where(obj => obj.IsTerminal))
            {
                if (!terms.Contains(term))
                {
                    List<VisualElementVM> elements = new List<VisualElementVM>();
                    elements.Add(term);
                    elements.AddRange(term.TerminalOtherSide);

                    foreach (var connection in elements.Select(obj => obj.ConnectionsVM.FirstOrDefault()).Where(obj => obj != null))
                    {
                        if (OnCanDeleteTerminalItems(connection, conSets))
                        {
                            terms.AddRange(elements);
                        }
                    }
                }
            }

            // удаление терминалов
            terms.Distinct().ToList().ForEach(obj => obj.DoDelete());
            
            // удаление одиночных элементов соединения без подключений
            foreach (var tConVM in SheetVM.GetAllDescendantsAs<VisualItemVM>().Where(obj => obj.LibraryId == "IDE_ConnectionEnd").ToList().Where(obj => obj.GetAllConnectors().First().ConnectionVM == null))
            {
                // Connection-end items whose first connector has no connection are removed along
                // with their box. The descendant list is copied first, so deleting items does not
                // change what is being iterated.
                ItemBoxElement findBox = _boxElements.FirstOrDefault(obj => obj.Element == tConVM);
                if (findBox != null)
                {
                    _boxElements.Remove(findBox);
                }
                tConVM.DoDelete();
            }
        }

        // добавление невразмещнных терминалов
        protected virtual void OnUpdateHelpers(List<ConnectorSet> conSets)
        {
            // Iterates a copy so sets can be replaced inside the loop. A set is swapped for its
            // helper sets only if OnCreateTerminal produced at least one; otherwise it stays for
            // the builders.
            foreach (var conSet in conSets.Where(obj => obj.NeedTerminalItem).ToList())
            {
                var helpers = OnCreateTerminal(conSet);
                if (helpers.Count > 0)
                {
                    conSets.AddRange(helpers);
                    conSets.Remove(conSet);
                }
            }
        }

        // создание и размещение терминальных элементов, позиция которых не была сохранена при закачке
        protected virtual List<ConnectorSet> OnCreateTerminal(ConnectorSet conSet)
        {
            List<ConnectorSet> helpers = new List<ConnectorSet>();
            // Output connectors are handled before input ones. Each gets a terminal inserted
            // through ItemRestructure, registered as a non-dirty helper, and a terminal-type set
            // pairing the connector with the terminal's first connector.
            ItemRestructure restructurer = new ItemRestructure(null);

            LogicalTerminalInVM logTermIn = null;

            foreach (var connector in conSet.ConnectorsVM.Where(obj => !obj.IsInput))
            {
                var termItem = restructurer.InsertTerminal(connector, null, null, IsAutoArrange);
                if (termItem != null)
                {
                    termItem.ParentSheetVM.CheckOverlapping1ToAll(termItem);
                    AddElement(termItem, false, true);
                    // Overwritten on each output, so the terminal-in used for attaching below
                    // comes from the last output that produced a terminal.
                    logTermIn = termItem.LogicalElementVM as LogicalTerminalInVM;

                    ConnectorSet conSetter = new ConnectorSet(ConnectorSet.TerminalType);
                    conSetter.AddConnector(connector);
                    conSetter.AddConnector(termItem.GetAllConnectors().FirstOrDefault());
                    helpers.Add(conSetter);
                }
            }
            
            List<LogicalTerminalOutVM> logTermOuts = new List<LogicalTerminalOutVM>();
            foreach (var connector in conSet.ConnectorsVM.Where(obj => obj.IsInput))
            {
                var termItem = restructurer.InsertTerminal(connector, null, null, IsAutoArrange);
                if (termItem != null)
                {
                    termItem.ParentSheetVM.CheckOverlapping1ToAll(termItem);
                    AddElement(termItem, false, true);
                    logTermOuts.Add(termItem.LogicalElementVM as LogicalTerminalOutVM);

                    ConnectorSet conSetter = new ConnectorSet(ConnectorSet.TerminalType);
                    conSetter.AddConnector(connector);
                    conSetter.AddConnector(termItem.GetAllConnectors().FirstOrDefault());
                    helpers.Add(conSetter);
                }
            }

            // All input-side terminal-outs are attached to that terminal-in; if no output terminal
            // was created, they stay unattached.
            if (logTermIn != null)
            {
                logTermOuts.ForEach(obj => logTermIn.AttachTerminalOutToMe(obj));
            }

            return helpers;
        }

        // замена наборов связок, полностью покрытых ручными соединениями
        protected virtual void OnPreCreateBuilders(List<ConnectorSet> conSets)
        {
            // Iterates a copy because sets are removed and added while looping.
            foreach (var conSet in conSets.ToList())
            {
                // Only manual connections on the set's connectors count. The set is replaced when
                // every such connection joins all of the set's logically backed elements. For
                // example, elements {A, B} and a manual connection joining A, B and a terminal
                // give an intersection of 2, equal to 2. The set then becomes one TerminalManual
                // set per manual connection, holding that connection's connectors.
                var connections = conSet.ConnectorsVM.Select(obj => obj.ConnectionVM).Where(obj => obj != null && obj.ModelAsConnectionM.Attribs.OfType<ManualConnectionAttrib>().Any()).ToList();
                if (connections.Count() != 0)
                {
                    var logEls = conSet.ElementsWithLog;

                    bool check = false;
                    foreach (var connection in connections)
                    {
                        check |= connection.ConnectedRealElements.Intersect(logEls).Count() != logEls.Count();
                    }
                    if (!check)
                    {
                        conSets.Remove(conSet);
                        foreach (var connection in connections)
                        {
                            ConnectorSet newConSet = new ConnectorSet(ConnectorSet.TerminalManualType);
                            connection.Connectors.ToList().ForEach(obj => newConSet.AddConnector(obj));
                            conSets.Add(newConSet);
                        }
                    }
                }
            }
        }

        // создание последовательности создания связей между свободными соединителями
        protected virtual void OnCreateBuilders(List<ConnectorSet> conSets, List<ConnectionBuilder> builders)
        {            
            // Two default builders are used: TerminalManual sets go to one carrying a
            // ManualConnectionAttrib, and all other sets go to the SimplePeripheral one. Sets that
            // already have builders are skipped. Both builders are added even when empty, and
            // UpdateConnections drops the empty ones.
            SimpleConnectionBuilder verBuilder = new SimpleConnectionBuilder("SimplePeripheral", SheetVM);
            SimpleConnectionBuilder terBuilder = new SimpleConnectionBuilder("TerminalManual", SheetVM);
            terBuilder.AddConAttrib(new ManualConnectionAttrib());

            foreach (var conSet in conSets.Where(obj => !obj.Builders.Any()))
            {
                // In manual mode, a set whose connectors are all already connected is left as it
                // is.
                if (!IsAutoArrange)
                {
                    if (!conSet.ConnectorsVM.Any(obj => obj.ConnectionVM == null))
                    {
                        // поток без изменений
                        continue;
                    }
                }
                if (conSet.Name == ConnectorSet.TerminalManualType)
                {
                    terBuilder.AddSet(conSet);
                }
                else
                {
                    verBuilder.AddSet(conSet);
                }
            }
            builders.Add(terBuilder);
            builders.Add(verBuilder);
        }

        // сортировка последовательности создания связей между свободными соединителями
        protected virtual List<ConnectionBuilder> OnSortBuilders(List<ConnectionBuilder> builders)
        {
            // сначала массовые связи, переходные, горизонтальные потоки, вертикальные, шины, S-связи, T-шины, простые связи
            List<ConnectionBuilder> newBuilders = new List<ConnectionBuilder>();
            
            // Builders are collected into a new list in a fixed type order, with horizontal pipes
            // before vertical ones. Empty builders and builders of types not listed here are left
            // out of the result.
            newBuilders.AddRange(builders.OfType<MassConnectionBuilder>().Where(obj => obj.Sets.Any()));
            newBuilders.AddRange(builders.OfType<BridgeConnectionBuilder>().Where(obj => obj.Sets.Any()));
            newBuilders.AddRange(builders.OfType<PipeConnectionBuilder>().Where(obj => obj.IsHorizontal && obj.Sets.Any()));
            newBuilders.AddRange(builders.OfType<PipeConnectionBuilder>().Where(obj => !obj.IsHorizontal && obj.Sets.Any()));
            newBuilders.AddRange(builders.OfType<BusConnectionBuilder>().Where(obj => obj.Sets.Any()));
            newBuilders.AddRange(builders.OfType<SConnectionBuilder>().Where(obj => obj.Sets.Any()));
            newBuilders.AddRange(builders.OfType<TBusConnectionBuilder>().Where(obj => obj.Sets.Any()));
            newBuilders.AddRange(builders.OfType<SimpleConnectionBuilder>().Where(obj => obj.Sets.Any()));

            return newBuilders;
        }
        
        // создание соединителя для терминального элемента
        protected VisualConnectorVM BuildEndConnector(string type, string label, Point pos, Orientation orient, bool isInput = false, bool isCircleVisible = false, bool isLabelHidden = false, Predicate<VisualItemVM> accepter = null)
        {
            // An orientation outside the four cases leaves the value empty.
            string orientValue = "";
            switch (orient)
            {
                case Orientation.Left:
                    orientValue = "Left";
                    break;
                case Orientation.Right:
                    orientValue = "Right";
                    break;
                case Orientation.Top:
                    orientValue = "Top";
                    break;
                case Orientation.Bottom:
                    orientValue = "Bottom";
                    break;
            }

            var inputValue = isInput ? "Input" : "Output";
            // An existing connection-end box is reused only when signal type, direction,
            // orientation, label, circle visibility, label visibility and the optional accepter
            // all match. Label visibility is stored as the inverse of isLabelHidden.
            var findBox = _boxElements.FirstOrDefault(obj => obj.Element.LibraryId == "IDE_ConnectionEnd" && (string)obj.Element["IDP_Type_Of_Signal"] == type && (string)obj.Element["IDP_Input_Output"] == inputValue && (string)obj.Element["IDP_Connector_Orientation"] == orientValue && (string)obj.Element["IDP_Label"] == label && (bool)obj.Element["IDP_Is_Circle_Visible"] == isCircleVisible && (bool)obj.Element["IDP_Is_Label_Visible"] == !isLabelHidden && (accepter == null || accepter((VisualItemVM)obj.Element)));
            VisualItemVM termItem = null;
            if (findBox == null)
            {
                // Otherwise a new connection end is dropped from the library at pos, configured
                // and registered as a non-dirty helper.
                termItem = (VisualItemVM)(_sheet.DoLibraryDrop("IDE_ConnectionEnd", pos).First());
                termItem["IDP_Connector_Orientation"] = orientValue;
                termItem["IDP_Type_Of_Signal"] = type;
                termItem["IDP_Input_Output"] = inputValue;
                termItem["IDP_Is_Circle_Visible"] = isCircleVisible;
                termItem["IDP_Label"] = label;
                termItem["IDP_Is_Label_Visible"] = !isLabelHidden;
                AddElement(termItem, false, true);
            }
            else
            {
                termItem = (VisualItemVM)(findBox.Element);
            }
            var resCon = termItem.GetAllConnectors().FirstOrDefault();
            // The item is shifted so its first connector lands exactly on pos. For example, an
            // item at (100, 100) with its connector at (130, 110) and pos (300, 200) moves to
            // (270, 190). This also runs for reused items, so they move to the new point.
            var absPoint = termItem.AbsPos + (Vector)pos - (Vector)resCon.AbsPos;
            termItem.AbsLeft = absPoint.X;
            termItem.AbsTop = absPoint.Y;

            return resCon;
        }

        // поиск соединителя на элементе по типу
        protected VisualConnectorVM GetItemConnector(VisualItemVM itemVM, bool isInput, string type, Orientation location, Predicate<VisualConnectorVM> filter = null)
        {
            // A null or empty type falls back to Digital.
            if (String.IsNullOrEmpty(type))
            {
                type = "Digital";
            }

            // The filter excludes connectors for which it returns true. When no existing connector
            // matches, the item is asked through AddConnectorsToChildrenArray for one matching
            // connector, and the first entry is returned, or null if none was supplied.
            var connect = itemVM.GetAllConnectors().FirstOrDefault(obj => obj.IsInput == isInput && obj.ConnectionType == type && obj.Orientation == location && (filter == null || !filter(obj)));
            if (connect != null)
            {
                return connect;
            }
            
            List<ObjectVM> conList = new List<ObjectVM>();
            itemVM.AddConnectorsToChildrenArray(ref conList, 1, isInput, type, location);
            return (VisualConnectorVM)conList.FirstOrDefault();
        }

        // сортировка коннекторов во внутренней последовательности - в порядке "сортированного списка"
        protected void DoSortConnectors(VisualElementVM itemVM, List<VisualConnectorVM> sortedCons)
        {
            // Target slots are the current indices of the given connectors, in ascending order;
            // each connector in sortedCons moves into the slot of the same rank. The connectors
            // thus reuse their original slots but in the given order. For example, c and a at
            // indices 4 and 0, passed as [c, a], get slots [0, 4]: c goes to 0 and a to 4.
            List<int> findInds = sortedCons.Select(obj => itemVM.ChildrenVM.IndexOf(obj)).OrderBy(obj => obj).ToList();
            for (int idx = 0; idx < sortedCons.Count; idx++)
            {
                // The index is looked up again on each step because earlier moves shift positions.
                int prev = itemVM.ChildrenVM.IndexOf(sortedCons[idx]);
                int find = findInds[idx];
                if (prev != find)
                {
                    itemVM.ChildrenVM.Move(prev, find);
                }
            }
        }

        // построение подключений переходного типа - достаёт вертикальные провода на горизонтальную шину
        protected List<ConnectorSet> BuildBusBetween(string conType, string label, double busPos, VisualItemVM primItem, Orientation primOrient, List<VisualItemVM> busItems, Orientation itemsOrient, List<ConnectorSet> conSets)
        {
            List<ConnectorSet> newConSets = new List<ConnectorSet>();

            List<VisualItemVM> ordItems = new List<VisualItemVM>();
            ordItems.Add(primItem);
            ordItems.AddRange(busItems.Where(obj => obj.ParentSheetVM == primItem.ParentSheetVM));
            // ordItems always starts with primItem, so this branch depends only on whether some
            // bus item lies on a sheet other than primItem's.
            if (!(ordItems.Any() && busItems.Except(ordItems).Any()))
            {
                // все ведомые элементы на схеме, подключаем их шину через вертикальные провода - отличие от магистральных подключений в том, что провода уходят вых низ, а не идут к первичному элементу - так трассы красивше выглядят
                if (primItem.ParentSheetVM == SheetVM)
                {
                    // When everything is on primItem's sheet and that sheet is this one, each item
                    // gets its own single-connector set under label: primItem with its output
                    // connector, the others with input connectors. If primItem is on another
                    // sheet, an empty list is returned.
                    foreach (var item in ordItems)
                    {
                        ConnectorSet conSet = new ConnectorSet(label);
                        var itemCon = item == primItem ? GetItemConnector(item, false, conType, primOrient) : GetItemConnector(item, true, conType, itemsOrient);
                        conSet.AddConnector(itemCon);
                        newConSets.Add(conSet);
                    }
                }
            }
            else
            {
                LogicalTerminalInVM logTermIn = null;
                List<LogicalTerminalOutVM> logTermOuts = new List<LogicalTerminalOutVM>();

                // крайний автомат уходит выше, остальные - сбоку
                var lastItem = ordItems.Last();
                // The terminal position comes from the last item on primItem's sheet: one grid
                // step right of its connector, at bus height. For example, a connector at (600,
                // 420) with busPos 900 gives (660, 900). The terminal itself is inserted on
                // primItem's output connector, and a failed insert returns null rather than a
                // list.
                var itemCon = lastItem == primItem ? GetItemConnector(lastItem, false, conType, primOrient) : GetItemConnector(lastItem, true, conType, itemsOrient);
                var pos = itemCon.AbsolutePos;
                pos.X += Square;
                pos.Y = busPos;
                var isUsable = itemCon.ConnectionVM != null && itemCon.ConnectionVM.ConnectedItems.Any(obj => obj.IsTerminal);
                var fromCon = GetItemConnector(primItem, false, conType, primOrient);
                ItemRestructure restructure = new ItemRestructure(null);
                var termItem = restructure.InsertTerminal(fromCon, Orientation.Right, pos, true);
                if (termItem == null) return null;

                logTermIn = termItem.LogicalElementVM as LogicalTerminalInVM;

                itemCon = termItem.GetAllConnectors().FirstOrDefault();

                // isUsable is true when the last item's connector already sits on a connection
                // with a terminal. Only otherwise are sets created for the new terminal and for
                // the items on primItem's sheet, all tagged with that sheet's name as Attribute.
                if (!isUsable)
                {
                    ConnectorSet fstSign = new ConnectorSet(label);
                    fstSign.Attribute = primItem.ParentSheetVM.Name;
                    fstSign.AddConnector(itemCon);
                    newConSets.Add(fstSign);
                    foreach (var item in ordItems)
                    {
                        fstSign = new ConnectorSet(label);
                        fstSign.Attribute = primItem.ParentSheetVM.Name;
                        itemCon = item == primItem ? GetItemConnector(item, false, conType, primOrient) : GetItemConnector(item, true, conType, itemsOrient);
                        fstSign.AddConnector(itemCon);
                        newConSets.Add(fstSign);
                    }
                }
                // оставшиеся автоматы принадлежат другим схемам - с ними так же как с первым (primItem)
                foreach (var otherSheet in busItems.Select(obj => obj.ParentSheetVM).Distinct().Where(obj => obj != primItem.ParentSheetVM).ToList())
                {
                    // Each other sheet is handled from its first bus item. When that item's input
                    // is not already wired to a terminal, or the sheet is this one, a left-facing
                    // terminal goes one grid step to its left at bus height, followed by one set
                    // per item of that sheet tagged with the sheet's name. A failed insert skips
                    // only that sheet.
                    var otherItems = busItems.Where(obj => obj.ParentSheetVM == otherSheet).ToList();

                    var firstItem = otherItems.First();
                    itemCon = GetItemConnector(firstItem, true, conType, itemsOrient);
                    isUsable = itemCon.ConnectionVM != null && itemCon.ConnectionVM.ConnectedItems.Any(obj => obj.IsTerminal);
                    if (!isUsable || otherSheet == SheetVM)
                    {
                        pos = itemCon.AbsolutePos;
                        pos.X -= Square;
                        pos.Y = busPos;
                        termItem = restructure.InsertTerminal(itemCon, Orientation.Left, pos, true);
                        if (termItem == null) continue;
                        logTermOuts.Add(termItem.LogicalElementVM as LogicalTerminalOutVM);

                        itemCon = termItem.GetAllConnectors().FirstOrDefault();

                        ConnectorSet fstSign = new ConnectorSet(label);
                        fstSign.Attribute = otherSheet.Name;
                        fstSign.AddConnector(itemCon);
                        newConSets.Add(fstSign);
                        
                        foreach (var item in otherItems)
                        {
                            fstSign = new ConnectorSet(label);
                            fstSign.Attribute = otherSheet.Name;

                            itemCon = GetItemConnector(item, true, conType, itemsOrient);
                            fstSign.AddConnector(itemCon);
                            newConSets.Add(fstSign);
                        }
                    }
                }

                // Terminal-outs from the other sheets are attached to the terminal-in placed on
                // primItem's side.
                logTermOuts.ForEach(obj => logTermIn.AttachTerminalOutToMe(obj));
            }

            return newConSets;
        }

        // создание бандлов работы с шинами периферии
        protected void CreateBusBuilders(IEnumerable<ConnectorSet> conSets, List<ConnectionBuilder> builders)
        {
            // Nothing is built unless some set carries the slave bus name.
            if (!conSets.Any(obj => obj.Name == decSlaveBusType))
            {
                // нет ведомой периферии - возвращаемся
                return;
            }

            // One dashed TBusConnectionBuilder is created per distinct Attribute among the slave
            // bus sets, placed on the master's sheet.
            foreach (var conSetID in conSets.Where(obj => obj.Name == decSlaveBusType).Select(obj => obj.Attribute).Distinct().ToList())
            {
                var busSets = conSets.Where(obj => obj.Name == decSlaveBusType && obj.Attribute == conSetID).ToList();
                // The master is the first non-terminal element among the first logically backed
                // elements of those sets.
                VisualItemVM busMaster = (VisualItemVM)busSets.Select(obj => obj.ElementsWithLog.FirstOrDefault()).Where(obj => obj != null).Where(obj => !obj.IsTerminal).FirstOrDefault();

                // The bus runs half a grid step below the master's expanded bounding box, so a
                // bottom at 480 gives 510.
                double busDiff = busMaster.BoundingBoxExpanded.Bottom + 0.5 * Square;
                
                // создание шин прерывистой линии
                TBusConnectionBuilder busBuilder = new TBusConnectionBuilder(decSlaveBusType, busDiff, true, busMaster.ParentSheetVM);
                busBuilder.Style = ConnectionStyle.eDashed;
                busSets.ForEach(obj => busBuilder.AddSet(obj));
                builders.Add(busBuilder);
            }
        }
        #endregion
    }
}
