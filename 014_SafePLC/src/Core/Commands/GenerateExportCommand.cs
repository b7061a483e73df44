/*
 * Rebuilds the export tree of the active master device from its stored configuration. It reads the
 * "Compact" block through a ConfigurationMgr mapping and stops unless the general flags equal 1.
 * It then gives the device an empty export tree and scans 64 timer slots. For each slot with a
 * non-zero assignment, it creates an export timer element from the library, indexes it by slot,
 * attaches it and loads its settings from the configuration. Any failure returns false, and
 * elements already attached stay in the new tree.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using System;
using System.Linq;
using SafePLC.MVVM.Model.Document.Export;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Export;
using System.Windows;
using SafePLC.Core.Configuration;

namespace SafePLC.Core.Commands
{
    class GenerateExportCommand : BaseCommand
    {
        
        #region Constructors

        public GenerateExportCommand()
        {

        }

        #endregion

        #region Override Methods

        protected override bool OnExecute(object parameter)
        {
            // pobieramy Device
            var lDevVm = MainVM.DocVM.ActiveMasterDevice;
            if (lDevVm == null)
                return false;

            var devConfig = lDevVm.ModelAsLogicalDeviceM.DeviceConfiguration;
            if (devConfig == null)
                return false;

            string errors = null;
            // Any error text reported while building the mapping aborts before the configuration
            // is read.
            var cm = new ConfigurationMgr(lDevVm, "", ref errors);
            if (!string.IsNullOrEmpty(errors))
                return false;

            // sprawdzenie, czy sa dane do Export
            string blockName = "Compact";
            var mapping = cm[blockName];
            if (mapping == null)
                return false;

            var data = devConfig[blockName];
            if (data == null)
                return false;

            errors = null;
            // Only a general flags value of 1 enables generation. Any other value returns before
            // the device's export tree is touched.
            var generalFlags = mapping.GetShort(data, "SMXTransfer.Config.PLC_Timer.General_flags", ref errors);
            if (generalFlags != 1)
                return false;

            // pobieramy Export plug (bezposrdnio - tlumaczenie z base...)
            var exTreeVm = new ExportTreeVM(new ExportTreeM(), null);
            // The device receives a fresh, empty tree before the slots are scanned. Later children
            // are attached through lDevVm.ExportTreeVM.
            lDevVm.SetExportTreeVM(exTreeVm);

            // uaktualniamy Device wartosciami z configu
            for (int i = 0; i < 64; i++)
            {
                errors = null;
                var assigned = mapping.GetInt(data, string.Format("SMXTransfer.Config.PLC_Timer.PLC_Timer[{0}]", i), ref errors);
                if (assigned != 0)
                {
                    // dodajemy obiekt
                    // pobieramy parsedLibraryObject
                    var llo = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject("IDE_Export_Timer", ref errors);
                    if (llo == null)
                        return false;
                    if (!string.IsNullOrEmpty(errors))
                        return false;

                    // zamieniamy na model koncentratora tworzenia projektu
                    var libEx = llo as LibraryExportElement;
                    if (libEx == null)
                        return false;

                    // Instances are created at the origin point with no scheme type. Exactly one
                    // instance is expected, otherwise the command fails.
                    var newObjM = libEx.CreateInstances(SafePlcApi.Current.LibraryProvider, new Point(),
                        SchemeTypeM.NotDefined, false, null, null, null, null);
                    if (newObjM.Count() != 1)
                        return false;

                    var exM = newObjM.First() as ExportElementM;
                    if (exM == null)
                        return false;

                    // konwertujemy obiekt modelu na obiekt wizualny
                    var exVM = ObjectVM.CreateInstance(exM, null, null) as ExportElementVM;
                    if (exM == null)
                        return false;

                    // Local properties are refreshed before the slot index is set and before
                    // configuration data is read into the element.
                    exVM.UpdateLocalProperties();

                    // aktualizujemy przypisanie wywolania
                    exVM["IDP_Index"] = i;

                    // podpinamy obiekt
                    if (!lDevVm.ExportTreeVM.AttachChild(exVM))
                        return false;

                    // aktualizujemy charakterystyki timera
                    errors = null;
                    // Fills the timer's characteristics from the same block data and mapping. This
                    // runs after the element is attached and indexed.
                    if (!exVM.GetDataFromConfiguration(lDevVm, blockName, data, mapping, ref errors))
                        return false;
                }
            }

            return true;
        }
        #endregion
    }
}
