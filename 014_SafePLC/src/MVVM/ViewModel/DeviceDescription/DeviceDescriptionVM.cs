/*
 * Builds the description entries of one element: for each main category, it wraps each
 * sub-category's description value property and optional lock property into a DescCategoryVM. The
 * lists are stored by main category display name. GetDynamicDescriptions then flattens them into
 * interface records whose values are invariant-formatted text.
 */
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;

namespace SafePLC.MVVM.ViewModel.DeviceDescription
{
    internal class DeviceDescriptionVM : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read of DescriptionsVM.
        /// </summary>
        private Dictionary<string, IEnumerable<DescCategoryVM>> _descriptions;
        public Dictionary<string, IEnumerable<DescCategoryVM>> DescriptionsVM
        {
            get { return _descriptions ?? (_descriptions = new Dictionary<string, IEnumerable<DescCategoryVM>>()); }
        }

        public DeviceDescriptionVM(ElementObjectVM owner, IEnumerable<DescriptionGridCategory> mainCategories)
        {
            if (owner == null) { throw new ArgumentNullException("owner"); }

            foreach (DescriptionGridCategory mainCat in mainCategories)
            {
                var descCats = new List<DescCategoryVM>();
                // Only sub-categories that are themselves DescriptionGridCategory are read.
                foreach (var subCat in mainCat.SubCategories.OfType<DescriptionGridCategory>())
                {
                    // Lock ids also begin with "IDP_DESC_", so the value id is whichever matching
                    // id comes first in PropertiesIds.
                    var valueId = subCat.PropertiesIds.FirstOrDefault(id => id.PropertyId.StartsWith("IDP_DESC_"));
                    var lockId = subCat.PropertiesIds.FirstOrDefault(id => id.PropertyId.StartsWith("IDP_DESC_LOCK_"));
                    // A sub-category without a value id gets no entry; the lock wrapper stays null
                    // when there is no lock id.
                    if (valueId != null)
                    {
                        var valueWrapper = new PropertyWrapper(owner, valueId.PropertyId);
                        var lockWrapper = lockId != null ? new PropertyWrapper(owner, lockId.PropertyId) : null;
                        var descCategoryVM = new DescCategoryVM(subCat.DisplayName, valueWrapper, lockWrapper, subCat.ReportKey, subCat.XmlValueKey, 
                            subCat.XmlLockKey, subCat.Width, subCat.Height, subCat.WrapText, subCat.AcceptsReturn);
                        descCats.Add(descCategoryVM);
                    }
                }
                // Main categories with no entries are left out; Dictionary.Add throws if two main
                // categories share a display name.
                if (descCats.Any())
                {
                    DescriptionsVM.Add(mainCat.DisplayName, descCats);
                }
            }
        }

        /// <summary>
        /// Yields lazily in dictionary order; a null value or lock gives an empty string, and
        /// otherwise ToStringInvariant is used.
        /// </summary>
        public IEnumerable<SMXDeviceInterface.DynamicDescription> GetDynamicDescriptions()
        {
            var descriptionsVM = DescriptionsVM.Values;
            foreach (var descVMs in descriptionsVM)
            {
                foreach (var descVM in descVMs)
                {
                    var lockValue = descVM.LockWrapper != null ? descVM.LockWrapper.Value : null;
                    yield return new SMXDeviceInterface.DynamicDescription
                                    {
                                        Value = descVM.ValueWrapper.Value == null ? string.Empty : descVM.ValueWrapper.Value.ToStringInvariant(),
                                        IsLocked = lockValue == null ? string.Empty : lockValue.ToStringInvariant(),
                                        ReportKey = descVM.ReportKey,
                                        XmlValueKey = descVM.XmlValueKey,
                                        XmlLockKey = descVM.XmlLockKey
                                    };
                }
            }
        }
    }
}
