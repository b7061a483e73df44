/*
 * Checks the PMT export indexes of a master device's exportable properties and warns about
 * conflicts. For each logical-element property that has a PMTExportParameter, it evaluates the
 * parameter, stores a new PmtOffsetTable on the property, and records the property under the
 * table's TOC index. A null device or a device that is not a master is ignored.
 */
namespace SafePLC.Core.Compiler
{
    using System.Collections.Generic;
    using System.Linq;
    using MVVM.Model;
    using MVVM.ViewModel.Document;
    using MVVM.ViewModel.Document.Base;
    using SafePmt.Export.Model.Interfaces;
    using SafePmt.Model;
    using Extensions = SafePlc.Common.Localization.Extensions.LocalizationManagerExtensions;

    internal static class ExportPMTCompiler
    {
        public static void Compile(LogicalDeviceVM masterDevice)
        {
            if (masterDevice == null || !masterDevice.IsMaster)
            {
                return;
            }

            // The same expression string is passed by ref to every Evaluate call, so each call
            // sees whatever the earlier calls left in it.
            string expression = string.Empty;
            var dict = new Dictionary<ushort, BaseProperty>();

            foreach (var elementVm in masterDevice.GetExportablePmtProperties())
            {
                var element = elementVm.Key as LogicalElementVM;

                if (element == null)
                {
                    continue;
                }

                foreach (var prop in elementVm.Value.Where(it => it.PMTExportParameter != null))
                {
                    prop.PMTExportParameter.Evaluate(element, ref expression);

                    prop.PMTOffsetTable = new PmtOffsetTable(prop.PMTExportParameter);
                    var index = prop.PMTOffsetTable.TOCIndex;

                    // On a duplicate index the first property keeps the entry, and a warning names
                    // both properties.
                    if (dict.ContainsKey(index))
                    {
                        SafePlcApi.Current.SimpleDialogProvider.ShowWarning(
                            string.Format(
                                "Property {0} has the same PMT Index as {1}",
                                prop.DisplayName,
                                dict[index].DisplayName),
                            true);
                    }
                    else
                    {
                        dict.Add(index, prop);
                    }
                }
            }

            if (dict.Any())
            {
                ushort max = dict.Keys.Max();

                // The indexes must run from 0 to n-1 without gaps; keys {0,1,3} give a max of 3
                // against a count of 3, so the property at index 3 is reported.
                if (max != dict.Keys.Count - 1)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowWarning(
                        string.Format("Property {0} has the incorrect PMT Index", Extensions.L(dict[max].DisplayName)),
                        true);
                }
            }
        }
    }
}
