/*
 * Works as a two-step chooser. "AxisType" picks a rotary or linear selection layout and title, and
 * OpenNewWindowCommand opens a modal calculation window of the same type that shares ProvidedData.
 * When that window returns true, the calculation's Result times BitShift is stored, as a
 * non-negative double, in the "Resolution" wrapper, and this dialog closes with a true result.
 * Rounding is used only for the range check, so the stored value keeps its fractional part.
 * BitShift is set in GetContent, which must therefore run before the command fires.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SafePLCBase;
using SafePLCBase.Core.RelayCommands;
using SafePLCBase.Interfaces;

#endregion

namespace SafePLCDialogs.Dialogs
{
    /// <summary>
    /// Viewmodel for Resolution Dialog
    /// </summary>
    public class ResolverResolutionDialogVM : BaseDialogVM
    {
        /// <summary>
        /// Multiplier parsed in GetContent from the "BitShift" string; 1 when that key is absent.
        /// </summary>
        public int BitShift;
        #region Properties

        /// <summary>
        /// Reads give 0 unless the wrapper holds a double; writes are dropped when the wrapper is
        /// missing.
        /// </summary>
        public double Resolution
        {
            get
            {
                var propertyWrapper = ProvidedData["Resolution"] as IPropertyWrapper;

                if (propertyWrapper == null || !(propertyWrapper.Value is double))
                {
                    return 0;
                }

                return (double)propertyWrapper.Value;
            }
            set
            {
                var propertyWrapper = ProvidedData["Resolution"] as IPropertyWrapper;

                if (propertyWrapper != null)
                {
                    propertyWrapper.Value = value;
                }
            }
        }

        #endregion

        #region Commands

        public SafePlcRelayCommand<string> OpenNewWindowCommand { get; private set; }

        #endregion

        #region Constructor

        public ResolverResolutionDialogVM()
        {
            OpenNewWindowCommand = new SafePlcRelayCommand<string>(OpenNewWindowExecute);
        }

        #endregion

        #region Methods

        #region Overrides of BaseDialogVM

        protected override ContentControl GetContent()
        {
            // With no "AxisType" wrapper the resource stays null and the check further down
            // throws; unknown axis values throw NotSupportedException.
            FrameworkElement resource = null;
            //Resolution selection dialog decider.
            if (ProvidedData.ContainsKey("AxisType") && ProvidedData["AxisType"] is IPropertyWrapper)
            {
                var axisType = (ProvidedData["AxisType"] as IPropertyWrapper).Value as string;
                if (axisType == "Rotatory")
                {
                    resource = SafePlcDialogsAdapter.GetResource("selection_of_calculation_rotatory_dialog") as FrameworkElement;
                }
                else if (axisType == "Linear")
                {
                    resource = SafePlcDialogsAdapter.GetResource("selection_of_calculation_linear_dialog") as FrameworkElement;
                }
                else
                {
                    throw new NotSupportedException("AxisType must be either Rotatory or Linear!");
                }
            }

                // A non-string entry fails the cast, and text that is not an integer makes
                // Int32.Parse throw.
                if (ProvidedData.ContainsKey("BitShift"))
                {
                    BitShift = Int32.Parse((string)ProvidedData["BitShift"]);
                }
                else
                {
                    BitShift = 1;
                }
           
            

            if (resource == null)
            {
                throw new NullReferenceException("Content must not be null!");
            }
            return new ContentControl
            {
                Content = resource,
                Style = SafePlcDialogsAdapter.GetStyle("PropertyDialogStyle")
            };
        }

        protected override bool BeforeOpen(IDictionary<string, object> providedData)
        {
            if (!base.BeforeOpen(providedData))
            {
                return false;
            }
            // Same axis rules as GetContent; the title is a resource reference, so it follows the
            // localized string.
            if (ProvidedData.ContainsKey("AxisType") && ProvidedData["AxisType"] is IPropertyWrapper)
            {
                var axisType = (ProvidedData["AxisType"] as IPropertyWrapper).Value as string;
                if (axisType == "Rotatory")
                {
                    Window.SetResourceReference(System.Windows.Window.TitleProperty, "IDS_Resolution_Rotational_Measuring_Length");
                }
                else if (axisType == "Linear")
                {
                    Window.SetResourceReference(System.Windows.Window.TitleProperty, "IDS_Resolution_Linear_Measuring_Length");
                }
                else
                {
                    throw new NotSupportedException("AxisType must be either Rotatory or Linear!");
                }
            }
            return true;
        }

        #endregion

        #region Command Delegates

        private void OpenNewWindowExecute(string dialogName)
        {
            // Creates another instance of this dialog's Window type via its parameterless
            // constructor and gives up if that is not a Window.
            var newDialog = Activator.CreateInstance(Window.GetType()) as Window;

            if (newDialog == null)
            {
                return;
            }

            // A name with no matching FrameworkElement resource makes the command do nothing.
            var resource = SafePlcDialogsAdapter.GetResource(dialogName) as FrameworkElement;

            if (resource == null)
            {
                return;
            }
            ;
            newDialog.Content = resource;
            // Owner, icon and title are copied, and the window is centred on the owner with a 350
            // by 350 minimum size.
            newDialog.Owner = Window.Owner;
            newDialog.Icon = Window.Icon;
            newDialog.Title = Window.Title;
            newDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            newDialog.SizeToContent = SizeToContent.WidthAndHeight;
            newDialog.MinWidth = 350;
            newDialog.MinHeight = 350;
            // The Tag of the resource is taken as the localized title key and overrides the copied
            // title.
            newDialog.SetResourceReference(System.Windows.Window.TitleProperty, resource.Tag as string);

            // Passing the same ProvidedData lets the calculation read and write the same wrappers
            // as this dialog.
            var
                calculationDialog = new BaseResolutionCalculationDialogVM(newDialog, ProvidedData);
            newDialog.DataContext = calculationDialog;

            // Modal; execution resumes only after the calculation window closes.
            bool? result = newDialog.ShowDialog();

            if (result != null && result.Value)
            {
                double multiplicationValue = 1;
                // The check uses the rounded product but the stored value does not. For example,
                // Result 2.4 with BitShift 8 passes the check (2 x 8 = 16) and stores 19.2. If the
                // rounded product exceeds Int32.MaxValue, the value stays 1.
                if (Math.Abs((Math.Round(calculationDialog.Result, MidpointRounding.AwayFromZero) * BitShift)) <= Int32.MaxValue)
                {
                    multiplicationValue = Math.Abs(calculationDialog.Result * BitShift);
                }
                Resolution = multiplicationValue;
                Window.DialogResult = true;
                Window.Close();
            }
        }

        #endregion

        #endregion
    }
}
