/*
 * Backs a license entry dialog: the user picks a license type by index and types a license number,
 * which is validated on every assignment through a data-annotation attribute. Validation calls
 * Validator.TryValidateProperty with a ValidationContext whose Items carry the translated error
 * message in and the parsed number back out, so a valid entry also sets License. Errors are kept
 * per property in a dictionary that feeds INotifyDataErrorInfo, HasErrors and the apply command's
 * can-execute check. GetCommands builds the apply and cancel buttons for a DevExpress dialog, with
 * captions from the injected translations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using DevExpress.Mvvm;

namespace SafePLC.Common.Gui.Dialogs.ViewModels
{
    public class LicenseDialogViewModel : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Key under which the attribute stores the parsed UInt64 in ValidationContext.Items; it
        /// reaches the attribute through its constructor, so the attribute and the reader use the
        /// same key.
        /// </summary>
        private const string _validValueKey = "_validValueKey";
        /// <summary>
        /// Key under which the translated error text goes into ValidationContext.Items before
        /// validation, so the attribute, which has no access to the translations, can return it.
        /// </summary>
        private const string _licenseNotValidMessageKey = "_licenseNotValidMessageKey";

        /// <summary>
        /// Static list shared by every instance and exposed through LicenseTypeItems.
        /// </summary>
        private static readonly IEnumerable<string> _licenseTypeItems = new List<string>
        {
            "SARC Basic",
            "SARC Advanced"
        };

        private readonly LicenseDialogTranslations _translations;
        private int _licenseSelectedTypeIndex;
        private string _licenseInput;
        /// <summary>
        /// Apply button command, enabled only while HasErrors is false.
        /// </summary>
        private ICommand ApplyCommand { get; }

        public IEnumerable<string> LicenseTypeItems => _licenseTypeItems;

        public int SelectedLicenseTypeIndex
        {
            get => _licenseSelectedTypeIndex;
            set
            {
                _licenseSelectedTypeIndex = value;
                RaisePropertiesChanged(nameof(SelectedLicenseTypeIndex));
            }
        }

        /// <summary>
        /// Every assignment re-runs validation, so License follows the last accepted input; a
        /// rejected value leaves License at its previous value.
        /// </summary>
        [LicenseInputValidation(_validValueKey, _licenseNotValidMessageKey)]
        public string LicenseInput
        {
            get => _licenseInput;
            set
            {
                _licenseInput = value;
                RaisePropertiesChanged(nameof(LicenseInput));
                ValidateLicenseInput(value, nameof(LicenseInput));
            }
        }

        /// <summary>
        /// Parsed number from the most recent valid LicenseInput; it stays 0 until the first valid
        /// entry, since zero itself is rejected.
        /// </summary>
        public UInt64 License { get; private set; }

        public LicenseDialogViewModel(LicenseDialogTranslations translations)
        {
            if (translations == null)
            {
                throw new System.ComponentModel.InvalidEnumArgumentException(nameof(translations));
            }

            _translations = translations;
            void executeCommand()
            {
                
            }

            bool canExecuteCommand()
            {
                return !HasErrors;
            }

            // The can-execute delegate reads HasErrors each time it is queried, so the button
            // state follows the error dictionary.
            ApplyCommand = new DelegateCommand(executeCommand, canExecuteCommand);
        }

        /// <summary>
        /// Apply is marked as the default button and uses ApplyCommand; cancel is marked as the
        /// cancel button. The Id strings tell the two buttons apart.
        /// </summary>
        public UICommand[] GetCommands()
        {
            var applyCommand = new ApplyUiCommand
            {
                Id = "apply",
                Caption = _translations.ApplyButtonCaption,
                Command = ApplyCommand,
                IsDefault = true,
                IsCancel = false
            };

            var cancelCommand = new UICommand
            {
                Id = "cancel",
                Caption = _translations.CancelButtonCaption,
                Command = new DelegateCommand(() =>
                {
                    
                }),
                IsDefault = false,
                IsCancel = true
            };

            return new[] {applyCommand, cancelCommand};
        }

        #region INotifyDataErrorInfo

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Raises ErrorsChanged for one property so bound controls fetch GetErrors again, then
        /// raises a change notification for ApplyCommand.
        /// </summary>
        protected void NotifyErrorsChanged([CallerMemberName] string propertyName = "")
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            RaisePropertiesChanged(nameof(ApplyCommand));
        }

        /// <summary>
        /// An entry exists only after a failed validation, so any entry means an error.
        /// </summary>
        public bool HasErrors => _validationErrors.Any();


        /// <summary>
        /// Returns null when the name is null or the property has no errors, because TryGetValue
        /// leaves errors null on a miss.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (propertyName == null)
            {
                return null;
            }

            _validationErrors.TryGetValue(propertyName, out var errors);
            return errors;
        }

        private Dictionary<string, List<ValidationResult>> _validationErrors =
            new Dictionary<string, List<ValidationResult>>();

        /// <summary>
        /// Old errors are cleared first so a corrected value leaves no stale entry. A fresh context
        /// is built on each call, which matters because Items.Add throws on a duplicate key. On
        /// failure only the first message is kept; on success License is read back from Items.
        /// Example: "42" gives License 42 and no errors; "abc" or "0" store the translated message
        /// and leave License unchanged. ErrorsChanged fires in both cases.
        /// </summary>
        protected void ValidateLicenseInput(object ob, string propertyName)
        {
            _validationErrors.Remove(propertyName);
            var validationResults = new List<ValidationResult>();

            var validationContext = new ValidationContext(this)
            {
                MemberName = propertyName,
            };

            validationContext.Items.Add(_licenseNotValidMessageKey, _translations.LicenseNotValidMessage);

            if (!Validator.TryValidateProperty(ob, validationContext, validationResults) && validationResults.Count > 0)
            {
                _validationErrors.Add(propertyName,
                    new List<ValidationResult>
                    {
                        new ValidationResult(validationResults[0].ErrorMessage)
                    });
            }
            else
            {
                License = (UInt64)validationContext.Items[_validValueKey];
            }

            NotifyErrorsChanged(propertyName);
        }

        /// <summary>
        /// Accepts only text that parses as a non-zero UInt64 and writes the parsed value into
        /// Items under the supplied key for the caller to read back. The keys arrive through the
        /// constructor because attribute arguments must be constants.
        /// </summary>
        public class LicenseInputValidationAttribute : ValidationAttribute
        {
            private readonly string _validValueKey;

            private readonly string _licenseNotValidMessageKey;

            public LicenseInputValidationAttribute(string validValueKey, string licenseNotValidMessageKey)
            {
                _validValueKey = validValueKey;
                _licenseNotValidMessageKey = licenseNotValidMessageKey;
            }

            protected override ValidationResult IsValid(object value, ValidationContext validationContext)
            {
                var stringValue = value as string;
                // ValidateLicenseInput adds this entry before every validation.
                var licenseNotValidMessage = validationContext.Items[_licenseNotValidMessageKey] as string;
                // TryParse fails for null, empty, negative, non-numeric or out-of-range text such
                // as 18446744073709551616; a parsed 0 is rejected by the second test.
                if (UInt64.TryParse(stringValue, out var parsedValue) && parsedValue != default(UInt64))
                {
                    //This will be passed as output object to property changed callback
                    validationContext.Items.Add(_validValueKey, parsedValue);
                    return ValidationResult.Success;
                }

                return new ValidationResult(licenseNotValidMessage);
            }
        }

        #endregion

        /// <summary>
        /// Localized texts supplied by the caller: the two button captions and the message shown
        /// for a rejected license.
        /// </summary>
        public class LicenseDialogTranslations
        {
            public string ApplyButtonCaption { get; }

            public string CancelButtonCaption { get; }

            public string LicenseNotValidMessage { get; }

            public LicenseDialogTranslations(string applyButtonCaption, string cancelButtonCaption, string licenseNotValidMessage)
            {
                ApplyButtonCaption = applyButtonCaption;
                CancelButtonCaption = cancelButtonCaption;
                LicenseNotValidMessage = licenseNotValidMessage;
            }
        }

        /// <summary>
        /// Adds no members; it only gives the apply button its own UICommand type.
        /// </summary>
        public class ApplyUiCommand : UICommand
        {
            
        }
    }
}
