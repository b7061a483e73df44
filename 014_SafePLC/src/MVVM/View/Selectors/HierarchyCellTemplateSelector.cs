/*
 * Picks a cell template for a DevExpress grid cell by matching the runtime type of the cell's
 * value against the DataType of each DataTemplate in CellTemplatesDictionary.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.View.Selectors
{
    public class HierarchyCellTemplateSelector : DataTemplateSelector
    {
        public ResourceDictionary CellTemplatesDictionary { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // This throws on every call, before the item is looked at, so a selector declared
            // without its dictionary fails on the first cell it renders.
            if (CellTemplatesDictionary == null)
                throw new Exception("CellTemplatesDictionary not set.");

            if (!(item is GridCellData gridCellData))
                return null;

            var dataValue = gridCellData.Value;

            // The item must be GridCellData and its value IBaseProperty, otherwise null is returned.
            if (!(dataValue is IBaseProperty))
                return null;

            // Matching uses the exact runtime type, so a template keyed to a base type is not
            // chosen for a subclass. Two templates with the same DataType make SingleOrDefault
            // throw, and no match makes the ?? throw.
            return CellTemplatesDictionary.Values.OfType<DataTemplate>().SingleOrDefault(r => (Type)r.DataType == dataValue.GetType())
                ?? throw new Exception("Cell template doesn't found for " + dataValue.GetType().Name + ".");
        }
    }
}
