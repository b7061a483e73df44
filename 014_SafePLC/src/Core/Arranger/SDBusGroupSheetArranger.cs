using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// Arranges the sheet of one SD bus group: its elements stand in one row in their logical
    /// order, and neighbours that both carry SD bus connectors are linked left to right.
    /// </summary>
    internal class SDBusGroupSheetArranger : NetworkBaseSheetArranger
    {
        public SDBusGroupSheetArranger(SheetVM sheet)
            : base(sheet)
        {
        }

        protected override void OnBuildArranger(RootBoxElement rootBoxElement, bool isAutoArrange)
        {
            rootBoxElement.IsHorizontal = false;
            StackPanelBoxElement row = new StackPanelBoxElement(true);
            row.AlignH = BoxHAlignment.eLeft;
            rootBoxElement.AddChild(row);

            // _boxElements is already in logical order (OnSortBoxElements); helpers keep their place.
            foreach (var box in _boxElements.Where(obj => !obj.IsHelper))
            {
                box.SetMargin(0, 1, 1, 1);
                row.AddChild(box);
                row.AddKickable(box);
            }
        }

        protected override void OnGatherConnectorSets(List<ConnectorSet> conSets)
        {
            List<VisualItemVM> items = _boxElements.Where(obj => !obj.IsHelper).Select(obj => obj.Element).OfType<VisualItemVM>().ToList();
            for (int i = 0; i < items.Count - 1; i++)
            {
                // Only elements that have an SD bus output on the right and an SD bus input on the
                // left are chained; no connector is added to an element without the bus.
                if (items[i].IsExistChildrenArray(false, sdbusType, Orientation.Right) && items[i + 1].IsExistChildrenArray(true, sdbusType, Orientation.Left))
                {
                    BuildBridgeBetween(items[i], Orientation.Right, items[i + 1], Orientation.Left, sdbusType, sdbusType, conSets);
                }
            }

            base.OnGatherConnectorSets(conSets);
        }
    }
}
