/*
 * Hosts a tree-style grid whose DataContext is a properties sheet built from the bound PmtModel,
 * and exposes PmtModel, PmtFilter and ResetAllValuesCommand as bindable properties. Setting
 * PmtModel rebuilds the sheet, recreates the reset command and moves a PropertyChanged
 * subscription from the old model to the new one, so later model changes refresh the sheet's
 * property groups. Setting PmtFilter marks exportable properties active or inactive by library id,
 * then triggers the same refresh.
 */
using SafePLC.MVVM.View.DataTreeViewScheme;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SafePmt.Application.Core.Pmt.Model;
using SafePmt.Application.SafePlcAdapter.Helpers;
using SafePmt.Model;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.DataView
{
    /// <summary>
    /// Interaction logic for DataHierarchyView.xaml
    /// </summary>
    public partial class DataHierarchyView : UserControl
    {
        public static readonly DependencyProperty PmtModelProperty = DependencyProperty.Register(
            "PmtModel", typeof(IPmtModel), typeof(DataHierarchyView), new PropertyMetadata(default(IPmtModel), PmtModelProperty_OnChanged));

        /// <summary>
        /// The callback fires only when a different value is set, so changing the same collection
        /// in place does not re-filter.
        /// </summary>
        public static readonly DependencyProperty PmtFilterProperty = DependencyProperty.Register(
            "PmtFilter", typeof(IEnumerable<string>), typeof(DataHierarchyView), new PropertyMetadata(default(IEnumerable<string>), PmtFilterProperty_OnChanged));

        public static readonly DependencyProperty ResetAllValuesCommandProperty =
            DependencyProperty.Register("ResetAllValuesCommand", typeof(ICommand), typeof(DataHierarchyView),
                new PropertyMetadata(null));

        public IPmtModel PmtModel
        {
            get { return (IPmtModel)GetValue(PmtModelProperty); }
            set { SetValue(PmtModelProperty, value); }
        }

        public IEnumerable<string> PmtFilter
        {
            get { return (IEnumerable<string>)GetValue(PmtFilterProperty); }
            set { SetValue(PmtFilterProperty, value); }
        }

        public ICommand ResetAllValuesCommand
        {
            get { return (ICommand)GetValue(ResetAllValuesCommandProperty); }
            set { SetValue(ResetAllValuesCommandProperty, value); }
        }

        /// <summary>
        /// Holds the handler last attached to a model so it can be detached when PmtModel is
        /// replaced; being static, it is one field for all instances.
        /// </summary>
        private static PropertyChangedEventHandler _propertyChangedEventHandler;
        public DataHierarchyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the sheet for the new model first, then detaches the stored handler from the
        /// old model and attaches a fresh one to the new model; a null new model leaves nothing
        /// attached.
        /// </summary>
        private static void PmtModelProperty_OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DataHierarchyView).PmtModelProperty_OnChanged(e);

            if (e.OldValue != null)
            {
                if (e.OldValue is INotifyPropertyChanged notifyPropertyChanged && _propertyChangedEventHandler != null)
                {
                    notifyPropertyChanged.PropertyChanged -= _propertyChangedEventHandler;
            }
        }
            if (e.NewValue is INotifyPropertyChanged newVal)
            {
                _propertyChangedEventHandler = (o, ev) => ModelUpdated(d as DataHierarchyView);
                newVal.PropertyChanged += _propertyChangedEventHandler;
            }
        }


        private static void PmtFilterProperty_OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DataHierarchyView).PmtFilterProperty_OnChanged(e);
        }

        private void PmtFilterProperty_OnChanged(DependencyPropertyChangedEventArgs c)
        {
            UpdateCategoryDataGridHierarchyFilter();
        }
        /// <summary>
        /// Acts only when the grid's data context is a sheet; a null model yields a null sheet, so
        /// nothing is refreshed.
        /// </summary>
        private static void ModelUpdated(DataHierarchyView hierarchyView)
        {
            if (hierarchyView.CategoryDataGridHierarchy.DataContext is TreeViewPropertiesSheet sheet)
            {
                sheet.UpdatePropertyGroups();
            }
        }

        private void PmtModelProperty_OnChanged(DependencyPropertyChangedEventArgs c)
        {
            // A new view model and sheet are built on every model change, so state held by the
            // previous sheet is dropped.
            CategoryDataGridHierarchy.DataContext = new DataHierarchyViewModel(PmtModel).Sheet;

            // The command reads the data context when executed, not when created, and runs the
            // sheet's reset only if that command allows it.
            ResetAllValuesCommand = new RelayCommand(() =>
            {
                if (CategoryDataGridHierarchy.DataContext is TreeViewPropertiesSheet sheet &&
                    sheet.ResetAllValuesToDefaultCommand.CanExecute(null))
                {
                    sheet?.ResetAllValuesToDefaultCommand?.Execute(null);
                }
            }, null);
        }

        /// <summary>
        /// Clears every exportable property first, so elements dropped from the filter end up
        /// inactive, then activates properties of elements whose LibraryId is listed. Example:
        /// filter {"A"} with elements "A" and "B" leaves only the properties of "A" active.
        /// </summary>
        private void UpdateCategoryDataGridHierarchyFilter()
        {
            if (PmtModel == null)
            {
                return;
            }

            foreach (var property in PmtModel.MetaDataView.ExportableProperties)
            {
                property.IsActived = false;
            }
            // PmtFilter must be non-null whenever a sheet has logical elements, because Contains
            // is called on it for each element.
            foreach (var prop in PmtModel.MetaDataView.ExportableSheets
                .SelectMany(s => s.LogicalElements.Where(e => PmtFilter.Contains(e.LibraryId)))
                .SelectMany(e => e.ExportableProperties))
            {
                prop.IsActived = true;
            }

            ModelUpdated(this);
        }
    }
}
