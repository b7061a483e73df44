/*
 * Acts as a chooser. The axis type in ProvidedData selects a rotary or linear selection layout and
 * window title, and OpenNewWindowCommand takes the name of a calculation resource. That command
 * opens a second modal window of the same type, backed by a BaseResolutionCalculationDialogVM that
 * shares ProvidedData. On a true result the calculation's Result is rounded, multiplied by
 * BitShift and stored as a non-negative int in "Resolution", and this window closes too. BitShift
 * is parsed in GetContent, so GetContent must run before the command.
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
    public class ResolutionSelectionDialogVM : BaseDialogVM
    {
        /// <summary>
        /// Multiplier for the calculated resolution, set in GetContent from the "BitShift" entry;
        /// defaults to 1.
        /// </summary>
        public int BitShift;
        #region Properties

        /// <summary>
        /// Reads give 0 when the wrapper is missing or does not hold an int; writes are dropped
        /// without a wrapper.
        /// </summary>
        public int Resolution
        {
            get
            {
                var propertyWrapper = ProvidedData["Resolution"] as IPropertyWrapper;

                if (propertyWrapper == null || !(propertyWrapper.Value is int))
                {
                    return 0;
                }

                return (int)propertyWrapper.Value;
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

        public ResolutionSelectionDialogVM()
        {
            OpenNewWindowCommand = new SafePlcRelayCommand<string>(OpenNewWindowExecute);
        }

        #endregion

        #region Commands

        #endregion

        #region Methods

        #region Overrides of BaseDialogVM

        protected override ContentControl GetContent()
        {
            // Without an "AxisType" wrapper no resource is chosen and the null check below throws;
            // any value other than "Rotatory" or "Linear" throws NotSupportedException.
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

            // The entry must be a string holding an integer; a non-string throws on the cast, and
            // bad text makes Int32.Parse throw FormatException.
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
            // The title follows the same axis rules as GetContent and is bound by resource
            // reference, so it tracks the localized string.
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
            // The calculation window is a new instance of this dialog's own Window type, created
            // through its parameterless constructor; a result that is not a Window ends the
            // command.
            var newDialog = Activator.CreateInstance(Window.GetType()) as Window;

            if (newDialog == null)
            {
                return;
            }

            // An unknown resource name also ends the command without any message.
            var resource = SafePlcDialogsAdapter.GetResource(dialogName) as FrameworkElement;

            if (resource == null)
            {
                return;
            }
            ;
            newDialog.Content = resource;
            // The new window inherits owner, icon and title, is centred on the owner, and sizes to
            // its content with a 350 minimum each way.
            newDialog.Owner = Window.Owner;
            newDialog.Icon = Window.Icon;
            newDialog.Title = Window.Title;
            newDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            newDialog.SizeToContent = SizeToContent.WidthAndHeight;
            newDialog.MinWidth = 350;
            newDialog.MinHeight = 350;
            // The resource's Tag names the localized title key, which replaces the copied title.
            newDialog.SetResourceReference(System.Windows.Window.TitleProperty, resource.Tag as string);

            // The calculation view model receives the same ProvidedData dictionary reference, so
            // both windows work on the same wrappers.
            var calculationDialog = new BaseResolutionCalculationDialogVM(newDialog, ProvidedData);
            newDialog.DataContext = calculationDialog;


            // Blocks until the calculation window closes.
            bool? result = newDialog.ShowDialog();

            if (result != null && result.Value)
            {
                int multiplicationValue = 1;
                // The rounded product is range-checked before the int cast. For example, Result
                // 12.5 with BitShift 4 rounds to 13 and stores 52, while a product above
                // Int32.MaxValue leaves the value at 1. Math.Abs makes the stored value
                // non-negative.
                if (Math.Abs((Math.Round(calculationDialog.Result, MidpointRounding.AwayFromZero) * BitShift)) <= Int32.MaxValue)
                {
                    multiplicationValue = Math.Abs((int)(Math.Round(calculationDialog.Result, MidpointRounding.AwayFromZero) * BitShift));
                }
                Resolution = multiplicationValue;
                // Setting DialogResult reports success to whoever opened this dialog.
                Window.DialogResult = true;
                Window.Close();
            }
        }
        #endregion

        #endregion
    }
}
