/*
 * Sets up a fixed-size calculation dialog whose formula is an ObjectDataProvider named "Function"
 * in the window content's resources. The constructor writes a scale factor for the speed unit into
 * the provider's last method parameter and stores the culture in lower case. StoreCommand then
 * copies the provider's computed double into Result and closes the window with a true dialog
 * result.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using SafePLCBase;
using SafePLCBase.Core.RelayCommands;
using SafePLCBase.Interfaces;
using SafePLCDialogs.Interfaces;

namespace SafePLCDialogs.Dialogs
{
    public class BaseResolutionCalculationDialogVM : ICalculationDialogVM
    {
        private readonly Window _window;
        private readonly ObjectDataProvider _provider;

        public ICommand StoreCommand { get; private set; }

        public string Culture { get; private set; }

        public double Result { get; set; }

        public IDictionary<string, object> ProvidedData { get; private set; }

        #region Ctor

        public BaseResolutionCalculationDialogVM(Window window, IDictionary<string, object> providedData)
        {
            _window = window;
            _window.ResizeMode = ResizeMode.NoResize;
            ProvidedData = providedData;

            _provider = (_window.Content as FrameworkElement)?.Resources["Function"] as ObjectDataProvider;
            var speedUnit = ProvidedData["SpeedUnit"] as IPropertyWrapper;

            if (_provider != null && speedUnit != null)
            {
                // IDS_mm_s selects 1000; the other listed unit keys, and any unit not listed, keep
                // 1.
                double factor = 1;
                var unit = speedUnit.Value as string;
                // mm / s / m / s depending on speed unit
                if (unit == "IDS_mm_s")
                {
                    factor = 1000;
                }
                else if (unit == "IDS_m_s" || unit == "IDS_degr_s" || unit == "IDS_rev_s" || unit == "IDS_rpm")
                {
                    factor = 1;
                }
                // The factor always goes into the last parameter slot, so the provider declared in
                // the resources must have at least one method parameter.
                _provider.MethodParameters[_provider.MethodParameters.Count - 1] = factor;
            }

            var culture = ProvidedData?["Culture"] as string;
            Culture = culture?.ToLowerInvariant();

            StoreCommand = new SafePlcRelayCommand(StoreExecute);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Closes the window and saves the current value
        /// </summary>
        private void StoreExecute()
        {
            // If the provider has not produced a double, the command does nothing and the dialog
            // stays open.
            if (_provider != null && _provider.Data is double)
            {
                Result = (double) _provider.Data;
                CloseWindow(true);
            }
        }

        #endregion

        #region Helpers
        
        private void CloseWindow(bool? result)
        {
            // DialogResult is set before Close so the caller gets true back as the dialog result.
            _window.DialogResult = result;
            _window.Close();
        }

        #endregion
    }
}
