/*
 * Lets the user compute an offset in a calculator view and stores the rounded result in the
 * caller's "Offset" wrapper. BeforeOpen runs after the base has prepared the window: it finds the
 * "Function" ObjectDataProvider in the content's resources and fills the provider's last four
 * method parameters with FactorPos, NormPos, ShiftPos and SectionLength converted to double. The
 * provider's Data holds the computed value. StoreCommand rounds that value, writes it through
 * Offset and closes with a true result.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using SafePLCBase;
using SafePLCBase.Core.RelayCommands;
using SafePLCBase.Interfaces;
using static SafePLCBase.SafePlcBaseResources;
using SafePLCDialogs.Core.Enums;

#endregion

namespace SafePLCDialogs.Dialogs
{
    /// <summary>
    /// Viewmodel for Load Dialog of Offset calculation
    /// </summary>
    public class OffsetCalculationDialogVM : BaseDialogVM
    {
        #region Fields

        /// <summary>
        /// Set in BeforeOpen; without it StoreExecute does nothing.
        /// </summary>
        private ObjectDataProvider _provider;
        private DialogButtons _buttonsMode = DialogButtons.Custom;

        #endregion

        #region Ctor

        public OffsetCalculationDialogVM()
        {
            StoreCommand = new SafePlcRelayCommand(StoreExecute);
        }

        #endregion

        #region Commands

        public ICommand StoreCommand { get; private set; }

        #endregion

        #region Properties

        #region Overrides of BaseDialogVM

        public override DialogButtons ButtonsMode
        {
            get
            {
                return _buttonsMode;
            }
            protected set
            {
                SetProperty(ref _buttonsMode, value);
            }
        }

        public override string OkBtnText
        {
            get
            {
                return SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Resolution_Store_Result");
            }
        }

        #endregion

        public string Culture { get; private set; }

        /// <summary>
        /// Reads return 0 when the wrapper is missing or does not hold an int; writes are dropped
        /// when there is no wrapper.
        /// </summary>
        public int Offset
        {
            get
            {
                var propertyWrapper = ProvidedData["Offset"] as IPropertyWrapper;

                if (propertyWrapper == null || !(propertyWrapper.Value is int))
                {
                    return 0;
                }

                return (int)propertyWrapper.Value;
            }
            set 
            {
                var propertyWrapper = ProvidedData["Offset"] as IPropertyWrapper;

                if (propertyWrapper != null)
                {
                    propertyWrapper.Value = value;
                }
            }
        }

        #endregion

        #region Methods

        #region Overrides of BaseDialogVM

        protected override ContentControl GetContent()
        {
            var resource = SafePlcDialogsAdapter.GetResource("calc_offset_dialog") as FrameworkElement;

            if (resource == null)
            {
                // Missing content is treated as fatal, so the dialog never opens empty.
                throw new NullReferenceException("Content must not be null!");
            }

            return new ContentControl
            {
                Content = resource,
                Style = SafePlcDialogsAdapter.GetStyle("PropertyDialogStyle"),
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch
            };
        }

        protected override bool BeforeOpen(IDictionary<string, object> providedData)
        {
            // Base setup must succeed first; it provides Window and ProvidedData.
            if (!base.BeforeOpen(providedData))
            {
                return false;
            }

            // The window size is fixed. The provider comes from the resources of the element
            // inside the ContentControl that GetContent built.
            Window.ResizeMode = ResizeMode.NoResize;
            // ReSharper disable once PossibleNullReferenceException
            _provider = Window != null && Window.Content is FrameworkElement
                ? ((FrameworkElement)(Window.Content as ContentControl).Content)
                    .Resources["Function"] as ObjectDataProvider
                : null;

            var factorPos = ProvidedData["FactorPos"] as IPropertyWrapper;
            var normPos = ProvidedData["NormPos"] as IPropertyWrapper;
            var shiftPos = ProvidedData["ShiftPos"] as IPropertyWrapper;
            var SectionLength = ProvidedData["SectionLength"] as IPropertyWrapper;

            // All four wrappers and the provider must be present; otherwise the provider keeps
            // whatever parameters it was declared with.
            if (_provider != null && factorPos != null && normPos != null && shiftPos != null && SectionLength != null)
            {
                // Each value is unboxed as int and widened to double, so a wrapper holding any
                // other type throws InvalidCastException here.
                double factor = (int)factorPos.Value;
                double norm = (int)normPos.Value;
                double shift = (int)shiftPos.Value;
                double length = (int)SectionLength.Value;
                // Values fill the last four parameter slots in the order factor, norm, shift,
                // length, so the provider must declare at least four parameters.
                _provider.MethodParameters[_provider.MethodParameters.Count - 4] = factor;
                _provider.MethodParameters[_provider.MethodParameters.Count - 3] = norm;
                _provider.MethodParameters[_provider.MethodParameters.Count - 2] = shift;
                _provider.MethodParameters[_provider.MethodParameters.Count - 1] = length;
            }

            // Culture is stored lower-cased using invariant rules, or null when the entry is not a
            // string.
            Culture = ProvidedData != null ? ProvidedData["Culture"] as string : null;
            Culture = Culture != null ? Culture.ToLowerInvariant() : null;

            return true;
        }

        #endregion

        #region Command Delegates

        private void StoreExecute()
        {
            // Only a double result is stored; while Data holds anything else, pressing store
            // leaves the dialog open.
            if (_provider != null && _provider.Data is double)
            {
                // Rounding is away from zero: 2.5 becomes 3 and -2.5 becomes -3, where the default
                // banker's rounding would give 2 and -2.
                Offset = (int)Math.Round((double)_provider.Data, MidpointRounding.AwayFromZero);
                CloseWindow(true);
            }
        }

        #endregion

        #endregion
    }
}
