/*
 * Wires up the predefined connections that a library definition declares between an object and its
 * visual children. For each object view model, the code follows its model to a library logical
 * element and takes that element's first LibraryVisualItem. It matches each visual child to a
 * ChildCategory by library id, then looks up the parent and child connectors named in that
 * category's ConnectionData. Any pair found is handed to the shared ConnectionManagerVM.
 */
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    internal class PredefinedConnectionsCreator
    {
        private readonly ConnectionManagerVM _connectionManager;

        public PredefinedConnectionsCreator(ConnectionManagerVM connectionManager)
        {
            _connectionManager = connectionManager;
        }

        public void CreateConnections(List<ObjectVM> viewModels)
        {
            foreach (var objectVM in viewModels)
            {
                CreateConnections(objectVM);
            }
        }

        private void CreateConnections(ObjectVM viewModel)
        {
            // A null anywhere along this chain means the object has no library definition, and it
            // is skipped silently.
            var libLogElem = GetLibraryLogicalElement(viewModel);
            var libVisItem = libLogElem?.Children.OfType<LibraryVisualItem>().FirstOrDefault();

            if (libVisItem == null)
                return;

            var childCategories = libVisItem.CanvasChildren.OfType<ChildCategory>().ToList();
            var visualChildItems = viewModel.ChildrenVM.OfType<VisualChildItemVM>().ToList();
            var visualConnectors = viewModel.ChildrenVM.OfType<VisualConnectorVM>().ToList();

            foreach (var visualChild in visualChildItems)
            {
                // If several categories share an id, the first one wins; static string.Equals also
                // matches two null ids.
                var childCategory = childCategories.FirstOrDefault(x => string.Equals(x.LibraryObjectId, visualChild.LibraryId));

                var targetConnectionData = childCategory?.ConnectionData;
                if (targetConnectionData == null)
                    continue;


                // The parent connector is searched only among the object's direct connectors, and
                // the child connector only among that visual child's. If either is missing, no
                // connection is made.
                var parentVisualConnector = visualConnectors.FirstOrDefault(x => string.Equals(x.VisualConnectorId, targetConnectionData.ParentConnector));
                var childVisualConnector = visualChild.ChildrenVM.OfType<VisualConnectorVM>().ToList().FirstOrDefault(x => string.Equals(x.VisualConnectorId, targetConnectionData.ChildConnector));

                if (parentVisualConnector == null || childVisualConnector == null)
                    continue;

                _connectionManager.CreateConnection(parentVisualConnector, childVisualConnector);
            }
        }

        private static LibraryLogicalElement GetLibraryLogicalElement(IObjectVM viewModel)
        {
            // Models that are not VisualItemM yield null here rather than throwing.
            var viewModelM = viewModel.Model as VisualItemM;
            var logicalElement = viewModelM?.LogicalElementM;
            return logicalElement?.LibraryLogElement;
        }
    }
}
