/*
 * Edits the exportable properties of one selected logical element shown in the document region. On
 * navigation it reads an associated object id and a selected node id from the parameters, then
 * finds that element on the first exportable sheet. It wraps each double, int, uint or string
 * property in an editable wrapper and selects the custom presentation whose associated object name
 * matches the id. An accepted edit writes a custom value into the underlying property and raises a
 * change, which is then reported to the open data. When a file starts opening, the view is removed
 * from the document region.
 */
using CustomPresentation.Core.Interfaces;
using CustomPresentation.Core.Model;
using CustomPresentation.Services.ViewModel;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using SafePlc.Common.Localization.Extensions;
using SafePmt.Application.Core;
using SafePmt.Application.Core.Common;
using SafePmt.Application.Core.Infrastructure;
using SafePmt.Application.Views.Common;
using Prism.Events;
using SafePmt.Application.Core.Pmt;
using SafePmt.Model;

namespace SafePmt.Application.Views.CustomDataView
{
    internal class CustomDataViewModel : BindableBase, INavigationAware, ICustomPresentationViewModel, INameable
    {
        private readonly IPmtService _pmtService;
        private readonly ICustomPresentationService _customPresentationService;
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Set from navigation, then overwritten with the presentation name when a presentation is
        /// selected, so Name follows whichever was set last.
        /// </summary>
        private string _associatedObjId;
        private KeyableObservableCollection<CustomProperty> _deviceInfoProperties;
        private string _activePresentation;

        public KeyableObservableCollection<CustomProperty> Properties
        {
            get { return _deviceInfoProperties; }
            set
            {
                _deviceInfoProperties = value;
                RaisePropertyChanged(nameof(Properties));
            }
        }

        public string ActivePresentationKey
        {
            get { return _activePresentation; }
            set
            {
                _activePresentation = value;
                // Copying the key here is why Name is raised as well: Name localizes this field.
                _associatedObjId = value;
                RaisePropertyChanged(nameof(ActivePresentationKey));
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string Name
        {
            get { return _associatedObjId.L(); }
        }

        #region .ctor
        public CustomDataViewModel(IPmtService pmtService, ICustomPresentationService customPresentationService, IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _pmtService = pmtService;
            _regionManager = regionManager;
            _customPresentationService = customPresentationService;
            // The subscription lives as long as this instance, so every opening event closes the
            // view.
            eventAggregator.GetEvent<ApplicationCoreModuleEvents.PmtOpening>().Subscribe(OnPmtOpeningEvent);
        }
        #endregion

        /// <summary>
        /// The region reuses this instance for any navigation; when OnNavigatedTo returns early,
        /// the previous Properties stay in place.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Both parameters become null when they are missing or are not strings.
            _associatedObjId = navigationContext.Parameters["AssociatedObjectId"] as string;
            string selectedNodeId = navigationContext.Parameters["SelectedNodeId"] as string;
            // Only the first sheet is searched. A null service, data or sheet collection ends
            // navigation here, while an empty sheet collection makes First throw.
            var pmtExportableSheet = _pmtService?.Pmt?.MetaDataView.ExportableSheets?.First();
            if (pmtExportableSheet == null)
                return;
            
            // SingleOrDefault returns null when no element matches, and navigation then ends
            // here; duplicate ids throw.
            var selectedLogicalElementParams = pmtExportableSheet.LogicalElements.SingleOrDefault(le => le.Id == selectedNodeId)?.ExportableProperties;
            if (selectedLogicalElementParams == null)
                return;
            // Without an associated object id, the properties are not rebuilt and no presentation
            // is selected.
            if (!string.IsNullOrEmpty(_associatedObjId))
            {
                // Properties whose type has no wrapper are left out, and the rest keep their
                // source order.
                Properties = new KeyableObservableCollection<CustomProperty>(ToCustomProperties(selectedLogicalElementParams).Where(p => p != null));
                // An edit reaches the compiler file and marks the project edited, as the data view's do.
                foreach (var property in Properties)
                {
                    // selectedNodeId is parsed as a Guid only when a change fires, so an id that
                    // is not a Guid fails on the first edit rather than here.
                    property.PropertyChanged += (s, e) => _pmtService.Pmt?.OnUserChangedPmtData(true, Guid.Parse(selectedNodeId), ((CustomProperty)s).Key);
                }
                // Runs after Properties is set; a match then replaces _associatedObjId with the
                // presentation name through ActivePresentationKey.
                SelectCustomPresentation(_associatedObjId);
            }
        }

        private void SelectCustomPresentation(string customPresentationAssociatedObjId)
        {
            // A duplicate associated object name throws. With no match, the active key and Name
            // stay unchanged.
            CustomPresentation.Core.Model.CustomPresentation customPresentation = _customPresentationService.GetCustomPresentations().SingleOrDefault(p => p.AssociatedObjectName == customPresentationAssociatedObjId);
            if (customPresentation != null)
            {
                ActivePresentationKey = customPresentation.Name;
            }
        }
        
        /// <summary>
        /// A deferred iterator, consumed by the collection constructor. A property that matches
        /// none of the four type checks yields nothing.
        /// </summary>
        private static IEnumerable<CustomProperty> ToCustomProperties(IEnumerable<PmtExportableProperty> pmtExportableProperties)
        {
            foreach (var pmtExportableProperty in pmtExportableProperties)
            {
                if (pmtExportableProperty is PmtExportablePropertyNumeric<double?> pmtNumericDouble)
                    yield return new CustomPropertyDouble(pmtNumericDouble);

                if (pmtExportableProperty is PmtExportablePropertyNumeric<uint?> pmtExportableUint)
                    yield return new CustomPropertyUInt(pmtExportableUint);

                if (pmtExportableProperty is PmtExportablePropertyNumeric<int?> pmtExportableInt)
                    yield return new CustomPropertyInt(pmtExportableInt);

                if (pmtExportableProperty is PmtExportablePropertyString pmtExportableString)
                    yield return new CustomPropertyString(pmtExportableString);
            }
        }

        private void OnPmtOpeningEvent()
        {
            CloseCustomView();
        }
        private void CloseCustomView()
        {
            // SingleOrDefault throws if more than one custom data view is active, and returns null
            // when there is none, in which case nothing is removed.
            var customDataView = _regionManager.Regions["DocumentRegion"].ActiveViews.SingleOrDefault(f => f is CustomDataView) as CustomDataView;
            if (customDataView != null)
            {
                _regionManager.Regions["DocumentRegion"].Remove(customDataView);
            }
        }

        /// <summary>
        /// Base for the editable wrappers. Input is the text shown and edited, and Key is the
        /// wrapped property's id, which the change handler reports as the edited key.
        /// </summary>
        internal abstract class CustomProperty : BindableBase, IKeyable
        {
            protected readonly PmtExportableProperty _exportableProperty;

            public abstract string Input { get; set; }

            public string Key => _exportableProperty?.Id;

            public CustomProperty(PmtExportableProperty pmtExportableProperty)
            {
                _exportableProperty = pmtExportableProperty;
            }
            
        }

        /// <summary>
        /// Keeps a typed reference next to the base one so the numeric getters and setters reach
        /// CustomValue without a cast.
        /// </summary>
        internal abstract class CustomPropertyNumeric<T> : CustomProperty
        {
            protected PmtExportablePropertyNumeric<T> _pmtExportableProperty;

            public CustomPropertyNumeric(PmtExportablePropertyNumeric<T> pmtExportableProperty) : base(pmtExportableProperty)
            {
                _pmtExportableProperty = pmtExportableProperty;
            }
        }

        internal class CustomPropertyDouble : CustomPropertyNumeric<double?>
        {
            public override string Input
            {
                // A custom value wins. For example, CustomValue 2.5 gives "2.5" in the current
                // culture, and with no custom value the original is shown. If the original is also
                // null, the result is an empty string.
                get => _pmtExportableProperty.CustomValue.HasValue ? _pmtExportableProperty.CustomValue.ToString() : _pmtExportableProperty.OriginalValue.ToString();
                set
                {
                    // Parsing uses the current culture. Text that fails, such as "abc", changes
                    // nothing and raises no event, so no edit is reported.
                    if (double.TryParse(value, out double result))
                    {
                        _pmtExportableProperty.CustomValue = result;
                        _pmtExportableProperty.IsCustomValueProvided = true;
                        RaisePropertyChanged();
                    }
                }
            }

            public CustomPropertyDouble(PmtExportablePropertyNumeric<double?> pmtExportableProperty) : base(pmtExportableProperty)
            {
            }
        }

        internal class CustomPropertyInt : CustomPropertyNumeric<int?>
        {
            public override string Input
            {
                get => _pmtExportableProperty.CustomValue.HasValue ? _pmtExportableProperty.CustomValue.ToString() : _pmtExportableProperty.OriginalValue.ToString();
                set
                {
                    // Text with a fraction, such as "12.5", fails to parse here and is ignored.
                    if (int.TryParse(value, out int result))
                    {
                        _pmtExportableProperty.CustomValue = result;
                        _pmtExportableProperty.IsCustomValueProvided = true;
                        RaisePropertyChanged();
                    }
                }
            }

            public CustomPropertyInt(PmtExportablePropertyNumeric<int?> pmtExportableProperty) : base(pmtExportableProperty)
            {
            }
        }

        internal class CustomPropertyUInt : CustomPropertyNumeric<uint?>
        {
            public override string Input
            {
                get => _pmtExportableProperty.CustomValue.HasValue ? _pmtExportableProperty.CustomValue.ToString() : _pmtExportableProperty.OriginalValue.ToString();
                set
                {
                    // Negative text such as "-1" fails to parse as uint and is ignored, so only
                    // values from 0 to uint.MaxValue are stored.
                    if (uint.TryParse(value, out uint result))
                    {
                        _pmtExportableProperty.CustomValue = result;
                        _pmtExportableProperty.IsCustomValueProvided = true;
                        RaisePropertyChanged();
                    }
                }
            }

            public CustomPropertyUInt(PmtExportablePropertyNumeric<uint?> pmtExportableProperty) : base(pmtExportableProperty)
            {
            }
        }

        internal class CustomPropertyString : CustomProperty
        {
            public override string Input
            {
                // Shows the custom text when set, otherwise ValueString.
                get => ((PmtExportablePropertyString)_exportableProperty).CustomValue ?? ((PmtExportablePropertyString)_exportableProperty).ValueString;
                // Any text is accepted, null included. After null, the getter falls back to
                // ValueString while IsCustomValueProvided stays true.
                set
                {
                    ((PmtExportablePropertyString)_exportableProperty).CustomValue = value;
                    ((PmtExportablePropertyString)_exportableProperty).IsCustomValueProvided = true;
                    RaisePropertyChanged();
                }
            }


            public CustomPropertyString(PmtExportablePropertyString pmtExportableProperty) : base(pmtExportableProperty)
            {
            }
        }
    }
}
