using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
    //
    // This handler will scale all the connected selected connectors.
    // The trick is to find out distances from the ConnCon point to each branch point,
    // and also compute the coefs, so when we scale, we move with the same step on one axis
    //
    // When a scale is applied, the I/O iteration point is moving first, and then it's dragging along 
    // all the connected points. 
    
    // Special handling is dealing with HV connections, which are also refreshing a reference point which is 
    // perpendicular to the ConnCon point.
    //
    internal class ScaleItemMoveHandler : BaseItemMoveHandler
    {
        #region Public Virtual Methods

        /// <summary>
        /// Connectors on an element that has a junction offset connection are marked, so that
        /// OnBuildHelper can give them the HV helper.
        /// </summary>
        public override void Start(object item)
        {
            foreach (VisualElementM elem in (List<VisualElementM>)item)
            {
                List<ObjectM> connectorList = new List<ObjectM>();
                elem.GetAllDescendants(connectorList, obj => obj is VisualConnectorM);
                // is there a Junction Offset connection on this element?
                if (connectorList.OfType<VisualConnectorM>().Any(obj => obj.GetOffsetPointM() != null && obj.GetOffsetPointM().IsJunction))
                {
                    _hvConnectors.AddRange(connectorList.OfType<VisualConnectorM>());
                }
            }

            base.Start(item);
        }

        protected override BaseConnectorMoveHelper OnBuildHelper(VisualConnectorM connector)
        {
            BaseConnectorMoveHelper helper = null;
            if (_hvConnectors.Contains(connector))
            {
                // for those inner connectors that are using a perpendicular reference 
                // point (segment), a special handling is provided
                helper = new HVConnectorMoveHelper();
            }
            else
            {
                helper = new ScaleConnectorMoveHelper();
            }

            // A helper that fails to initialise is discarded, and its connector is not moved.
            if (helper.Initialize(connector))
                return helper;

            return null;
        }

        public override void Finish(object item, bool abort, ReadOnlyCollection<ISelectionObj> highlightSet)
        {
            // Emptied so the next Start does not inherit connectors from this scale operation.
            _hvConnectors.Clear();

            base.Finish(item, abort, highlightSet);
        }

        #endregion

        #region Public Members

        protected List<VisualConnectorM> _hvConnectors = new List<VisualConnectorM>();
        #endregion
    }
}
