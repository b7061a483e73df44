using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Arranger;
using SafePLC.Core.Commands;
using SafePLC.Core.Observers;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using Xunit;

namespace SafePLC.Tests
{
    using MathUtils = SafePLC.Core.Utilities.MathUtils;
    using Utils = SafePLC.Core.Utilities.Utils;

    // A new document with its schemes, and devices and items put in as a loaded document holds them
    // (undo off, DocumentVM.IsOpening while they are attached); the arrangers and sorters then run on
    // it as the visual item updater runs them after a command.
    [Collection("UndoRoot")]
    public class ArrangerTests : IDisposable
    {
        private readonly DocumentVM _doc;

        public ArrangerTests()
        {
            // The core started as the program starts it (settings, user rights, library); the
            // documents here are the tests' own, made with no application, and the program's
            // updater of the open document does not take their changes as its own.
            CoreSession.Enter();
            CoreSession.Leave();
            VisualItemUpdaterObserver.IsSuspendUpdt = true;
            UndoRoot.Current.IsUndoEnabled = false;
            DocumentVM.IsOpening = true;
            _doc = new DocumentVM(null, new DocumentM("", "", null), null);
        }

        public void Dispose()
        {
            DocumentVM.IsOpening = false;
            UndoRoot.Current.IsUndoEnabled = true;
            VisualItemUpdaterObserver.IsSuspendUpdt = false;
        }

        // The view model the program's factory makes for the model, attached under parent.
        private static T Logical<T>(ObjectVM parent, ObjectM model) where T : LogicalElementVM
        {
            var log = (T)ObjectVM.CreateInstance(model, parent);
            parent.AttachChild(log);
            return log;
        }

        private static LogicalDeviceVM Device(ObjectVM parent, string logType)
        {
            return Logical<LogicalDeviceVM>(parent, new LogicalDeviceM(1, new ElementData(), logType));
        }

        private static LogicalItemVM Element(ObjectVM parent, string logType)
        {
            return Logical<LogicalItemVM>(parent, new LogicalItemM(1, new ElementData(), logType));
        }

        private static BaseProperty Size(string id, double value)
        {
            var prop = (PropertyFloat)Utils.CreateProperty(new LibraryBaseProperty { Id = id }, PropertyType.PropertyFloat);
            prop.ValueDouble = value;
            return prop;
        }

        // A symbol of log on the sheet, 120 x 60 at (left, top).
        private static VisualItemVM Item(SheetVM sheet, LogicalElementVM log, double left, double top)
        {
            var data = new ElementData();
            data.AddProperty(Size("IDP_Width", 120));
            data.AddProperty(Size("IDP_Height", 60));
            var model = new VisualItemM(1, data, new VisualData()) { DropTarget = sheet.SchemeType };
            model.VisualData.AbsPosField = new Vector(left, top);
            var vis = new VisualItemVM(model, null);
            log.AddVisualChild(vis);
            sheet.AttachChild(vis);
            return vis;
        }

        private SheetVM Sheet(SchemeTypeM type, ISheetOwnerVM owner)
        {
            var sheet = new SheetVM();
            _doc.GetSchemeChildByType(type).AttachChild(sheet);
            sheet.Owner = owner;
            return sheet;
        }

        // A bus group of the master, its own sheet in the SD bus groups scheme (as dropping it does).
        private LogicalSDBusGroupVM Group(LogicalDeviceVM master)
        {
            var group = Logical<LogicalSDBusGroupVM>(master, new LogicalSDBusGroupM(1, new ElementData(), "SDBusGroupPeripheral"));
            _doc.GetSchemeChildByType(SchemeTypeM.SDBusGroups).AttachChild(group.Sheet);
            return group;
        }

        // The arranger the program picks for the sheet, given the changed elements as the visual item
        // updater gives them; SetupArranger computes where Arrange then moves each item (these items
        // are made without a library definition, which Arrange asks whether they snap to the grid).
        private static SheetArranger SetUp(SheetVM sheet, out List<ItemBoxElement> kicked, params LogicalElementVM[] changed)
        {
            DocumentVM.IsOpening = false;
            var arranger = SheetArranger.Create(sheet);
            foreach (var log in changed)
                arranger.AddElement(log, true);
            arranger.IsAutoArrange = arranger.CanArrange(true);
            kicked = arranger.SetupArranger(arranger.IsAutoArrange);
            return arranger;
        }

        private static Point PlaceOf(SheetArranger arranger, VisualItemVM item)
        {
            return arranger.BoxElements.Single(obj => obj.Element == item).ElementPos;
        }

        // The job, in the program's core: a master dropped from the library onto the network sheet of
        // a new document (the program's scripted drop) is moved, after the command, by the sheet's
        // arranger to the place the arranger computes for it, rounded to the grid as its
        // definition asks, not left where it was dropped.
        [Fact]
        public void ADroppedDeviceEndsWhereTheNetworkArrangerPlacesIt()
        {
            Dispose();
            string library = PropertiesProvider.LibraryNewDocumentFullPath;
            MainVM main = CoreSession.Enter();
            CoreSession.Dialog.Answer = MessageBoxResult.No;
            try
            {
                PropertiesProvider.LibraryNewDocumentFullPath = Path.Combine(CoreSession.TestLibraryPath, "Compile");
                Assert.True(Commands.NewDocumentCommand.TryExecute(null));
                DocumentVM doc = main.DocVM;
                SchemeVM network = doc.GetSchemeChildByType(SchemeTypeM.Network);
                doc.SelectedSchemeIndex = doc.Schemes.IndexOf(network);

                Assert.True(Commands.DropCommand.TryExecute("Drop;Effects=Move;LibraryId=ID_Dev_Test;PositionX=137;PositionY=413"));

                SheetVM sheet = network.ActiveSheetVM;
                VisualItemVM master = sheet.GetAllDescendantsAs<VisualItemVM>().Single();
                Assert.True(master.IsRoundedToGrid);
                var arranger = SheetArranger.Create(sheet);
                arranger.AddElement(master.LogicalElementVM, true);
                arranger.SetupArranger(arranger.CanArrange(true));
                Point place = PlaceOf(arranger, master);
                Assert.Equal(new Point(MathUtils.RoundToSquareSize(place.X), MathUtils.RoundToSquareSize(place.Y)), master.AbsPos);
                // the drop alone leaves it at the grid point nearest to where it was dropped
                Assert.NotEqual(new Point(120, 420), master.AbsPos);
            }
            finally
            {
                // the next tests get a new document of the program's library again
                PropertiesProvider.LibraryNewDocumentFullPath = library;
                Commands.NewDocumentCommand.TryExecute(null);
                CoreSession.Dialog.Answer = MessageBoxResult.OK;
                CoreSession.Leave();
            }
        }

        // The job on the functional sheet: an encoder with the axis it measures, dropped from the
        // library under a master that takes encoders (the program's scripted drops), and put onto
        // the functional sheet as the drop of its browser item puts it (a drag, which has no data
        // without WPF). The sheet's arranger, run as the visual item updater runs it, connects the
        // encoder's output to the axis' input, once; the fast channel sheet does the same.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ArrangingAFunctionalSheetConnectsTheEncoderToItsAxis(bool fastChannel)
        {
            Dispose();
            string library = PropertiesProvider.LibraryNewDocumentFullPath;
            MainVM main = CoreSession.Enter();
            try
            {
                PropertiesProvider.LibraryNewDocumentFullPath = Path.Combine(CoreSession.TestLibraryPath, "Compile");
                Assert.True(Commands.NewDocumentCommand.TryExecute(null));
                DocumentVM doc = main.DocVM;
                doc.SelectedSchemeIndex = doc.Schemes.IndexOf(doc.GetSchemeChildByType(SchemeTypeM.Network));
                Assert.True(Commands.DropCommand.TryExecute("Drop;Effects=Move;LibraryId=ID_Dev_Encoder;PositionX=120;PositionY=120"));
                SchemeVM functional = doc.GetSchemeChildByType(fastChannel ? SchemeTypeM.FastChannel : SchemeTypeM.Functional);
                doc.SelectedSchemeIndex = doc.Schemes.IndexOf(functional);
                Assert.True(Commands.DropCommand.TryExecute("Drop;Effects=Move;LibraryId=ID_Enc_Comb;PositionX=300;PositionY=300"));

                // a peripheral's functional symbol waits for the drop of its browser item
                SheetVM sheet = functional.ActiveSheetVM;
                var combination = doc.LogicalTreeVM.GetAllDescendantsAs<LogicalItemVM>().Single(obj => obj.IsLogTypeOf("EncoderCombination"));
                Assert.True(combination.CanDropToFunctionalSheet(sheet.Owner));
                var item = (VisualItemVM)combination.GetVisualElementForSchemeType(sheet.SchemeType);
                Assert.True(sheet.AttachChild(item, true));
                VisualConnectorVM[] cons = item.GetAllConnectors().OrderBy(obj => obj.IsInput).ToArray();
                Assert.Null(cons[0].ConnectionVM);

                var arranger = SheetArranger.Create(sheet);
                arranger.PreInitialize();
                arranger.AddElement(combination, true);
                arranger.SetupArranger(arranger.CanArrange(true));
                int built = 0;
                ((INotifyCollectionChanged)sheet.ConnectionManagerVM.ModelAsConnectionManager.Connections).CollectionChanged += (s, e) => built += e.NewItems?.Count ?? 0;
                arranger.UpdateConnections();

                Assert.True(cons[0].ParentVisualElementVMWithLogElement.LogicalElementVM.IsLogTypeOf("EncoderPeripheral"));
                Assert.True(cons[1].ParentVisualElementVMWithLogElement.LogicalElementVM.IsLogTypeOf("Axis"));
                Assert.NotNull(cons[0].ConnectionVM);
                Assert.Equal(cons, cons[0].ConnectionVM.Connectors.OrderBy(obj => obj.IsInput));
                Assert.Equal(1, built);
            }
            finally
            {
                PropertiesProvider.LibraryNewDocumentFullPath = library;
                Commands.NewDocumentCommand.TryExecute(null);
                CoreSession.Leave();
            }
        }

        private static VisualConnectorVM Connector()
        {
            return new VisualConnectorVM(new VisualConnectorM(1, new ElementData(), null), null);
        }

        // The arrangers gather one set for each connector pair and leave out a pair they hold
        // already (conSets.Contains): two peripherals on one device terminal are two pairs.
        [Fact]
        public void APairSharingOneConnectorWithAGatheredPairIsGatheredToo()
        {
            VisualConnectorVM dev = Connector(), first = Connector(), second = Connector();
            var conSets = new List<ConnectorSet>();
            foreach (var pair in new[] { new[] { first, dev }, new[] { second, dev }, new[] { dev, first } })
            {
                var set = new ConnectorSet("TopPeripheral");
                set.AddConnector(pair[0]);
                set.AddConnector(pair[1]);
                if (!conSets.Contains(set))
                    conSets.Add(set);
            }

            Assert.Equal(new[] { first, second }, conSets.Select(obj => obj.ConnectorsVM.First()));
        }

        [Fact]
        public void AutoArrangeOfABusGroupSheetPutsItsElementsInOneRowInLogicalOrder()
        {
            var group = Group(Device(_doc.LogicalTreeVM, "MasterDevice"));
            var a = Element(group, "SDBusElement");
            var b = Element(group, "SDBusElement");
            var c = Element(group, "SDBusElement");
            var visB = Item(group.Sheet, b, 900, 600);
            var visA = Item(group.Sheet, a, 300, 120);
            var visC = Item(group.Sheet, c, 60, 900);

            List<ItemBoxElement> kicked;
            var arranger = SetUp(group.Sheet, out kicked, a, b, c);

            Assert.IsType<SDBusGroupSheetArranger>(arranger);
            Assert.Empty(kicked);
            Point pa = PlaceOf(arranger, visA), pb = PlaceOf(arranger, visB), pc = PlaceOf(arranger, visC);
            Assert.Equal(new[] { pa.Y, pa.Y }, new[] { pb.Y, pc.Y });
            // two squares wide, one square between neighbours
            Assert.Equal(new[] { 180.0, 180 }, new[] { pb.X - pa.X, pc.X - pb.X });
        }

        [Fact]
        public void ARowWiderThanTheSheetGivesItsLastElementsToAnotherSheet()
        {
            var group = Group(Device(_doc.LogicalTreeVM, "MasterDevice"));
            var elements = Enumerable.Range(0, 10).Select(i => Element(group, "SDBusElement")).ToArray();
            var items = elements.Select((log, i) => Item(group.Sheet, log, 60 * i, 60)).ToArray();

            List<ItemBoxElement> kicked;
            var arranger = SetUp(group.Sheet, out kicked, elements);

            // ten elements of three squares fill 1800 of the sheet's 1980, more than it keeps free
            Assert.Equal(new[] { items[9] }, kicked.Select(obj => obj.Element));
            Assert.Equal(9, arranger.BoxElements.Count());
        }

        [Fact]
        public void NetworkSheetStacksBusGroupsThenMasterAndSlavesThenComplexUnits()
        {
            var master = Device(_doc.LogicalTreeVM, "MasterDevice");
            var group = Group(master);
            var s1 = Device(master, "SlaveDevice");
            var s2 = Device(master, "SlaveDevice");
            var unit = Device(master, "ComplexDevice");
            var sheet = Sheet(SchemeTypeM.Network, master);
            var visUnit = Item(sheet, unit, 60, 60);
            var visS2 = Item(sheet, s2, 300, 600);
            var visS1 = Item(sheet, s1, 900, 600);
            var visMaster = Item(sheet, master, 1200, 60);
            var visGroup = Item(sheet, group, 600, 900);

            List<ItemBoxElement> kicked;
            var arranger = SetUp(sheet, out kicked, master, group, s1, s2, unit);

            Point pg = PlaceOf(arranger, visGroup), pm = PlaceOf(arranger, visMaster), pu = PlaceOf(arranger, visUnit);
            Point p1 = PlaceOf(arranger, visS1), p2 = PlaceOf(arranger, visS2);
            Assert.True(pg.Y < pm.Y && pm.Y < pu.Y);
            Assert.Equal(new[] { pm.Y, pm.Y }, new[] { p1.Y, p2.Y });
            Assert.True(pm.X < p1.X && p1.X < p2.X);
            // the complex units start right of the master's column
            Assert.True(pu.X > pm.X);
        }

        [Fact]
        public void GlobalNetworkSheetPutsTheComplexUnitsInARowBelowTheirMaster()
        {
            var master = Device(_doc.LogicalTreeVM, "MasterDevice");
            var unit = Device(master, "ComplexDevice");
            var sheet = Sheet(SchemeTypeM.GlobalNetwork, null);
            var visMaster = Item(sheet, master, 60, 60);
            var visUnit = Item(sheet, unit, 600, 60);

            List<ItemBoxElement> kicked;
            var arranger = SetUp(sheet, out kicked, master, unit);

            Point pm = PlaceOf(arranger, visMaster), pu = PlaceOf(arranger, visUnit);
            // below the master's row, right of its column
            Assert.True(pu.Y >= pm.Y + 60);
            Assert.True(pu.X > pm.X + 120);
        }

        [Fact]
        public void NetworkSortGivesSlavesTheOrderOfTheirPlacesUnderTheirMaster()
        {
            var master = Device(_doc.LogicalTreeVM, "MasterDevice");
            var s1 = Device(master, "SlaveDevice");
            var s2 = Device(master, "SlaveDevice");
            var s3 = Device(master, "SlaveDevice");
            var sheet = Sheet(SchemeTypeM.Network, master);
            Item(sheet, master, 0, 300);
            Item(sheet, s1, 600, 300);
            Item(sheet, s2, 900, 300);
            Item(sheet, s3, 300, 300);
            DocumentVM.IsOpening = false;

            Assert.True(LogChainSorter.Create(sheet).Sort());
            Assert.Equal(new[] { s3, s1, s2 }, master.ChildrenVM);
            // once in order, nothing changes
            Assert.False(LogChainSorter.Create(sheet).Sort());
        }

        [Fact]
        public void GlobalNetworkSortOrdersTheMastersTopToBottom()
        {
            var m1 = Device(_doc.LogicalTreeVM, "MasterDevice");
            var m2 = Device(_doc.LogicalTreeVM, "MasterDevice");
            var sheet = Sheet(SchemeTypeM.GlobalNetwork, null);
            Item(sheet, m1, 0, 600);
            Item(sheet, m2, 600, 120);
            DocumentVM.IsOpening = false;

            Assert.True(LogChainSorter.Create(sheet).Sort());
            Assert.Equal(new[] { m2, m1 }, _doc.LogicalTreeVM.ChildrenVM.OfType<LogicalDeviceVM>());
        }

        [Fact]
        public void FastChannelSortReadsTheSheetRowByRow()
        {
            var master = Device(_doc.LogicalTreeVM, "MasterDevice");
            var a = Element(master, "EncoderPeripheral");
            var b = Element(master, "EncoderPeripheral");
            var c = Element(master, "EncoderPeripheral");
            var sheet = Sheet(SchemeTypeM.FastChannel, master);
            // b and c share the upper row (tops within one square), a is below
            Item(sheet, a, 60, 600);
            Item(sheet, b, 900, 130);
            Item(sheet, c, 300, 150);
            DocumentVM.IsOpening = false;

            Assert.True(LogChainSorter.Create(sheet).Sort());
            Assert.Equal(new LogicalElementVM[] { c, b, a }, master.ChildrenVM.OfType<LogicalElementVM>());
        }

        [Fact]
        public void BusGroupSortOrdersTheElementsLeftToRight()
        {
            var group = Group(Device(_doc.LogicalTreeVM, "MasterDevice"));
            var a = Element(group, "SDBusElement");
            var b = Element(group, "SDBusElement");
            Item(group.Sheet, a, 600, 60);
            Item(group.Sheet, b, 60, 600);
            DocumentVM.IsOpening = false;

            Assert.True(LogChainSorter.Create(group.Sheet).Sort());
            Assert.Equal(new LogicalElementVM[] { b, a }, group.ChildrenVM.OfType<LogicalElementVM>());
        }
    }
}
