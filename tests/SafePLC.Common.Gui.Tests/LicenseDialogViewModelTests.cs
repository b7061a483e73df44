using System.Linq;
using SafePLC.Common.Gui.Dialogs.ViewModels;
using Xunit;

namespace SafePLC.Common.Gui.Tests
{
    public class LicenseDialogViewModelTests
    {
        [Fact]
        public void Apply_is_allowed_only_for_a_nonzero_numeric_key_and_keeps_the_last_valid_one()
        {
            var viewModel = new LicenseDialogViewModel(new LicenseDialogViewModel.LicenseDialogTranslations("Apply", "Cancel", "Not valid"));
            var apply = viewModel.GetCommands().OfType<LicenseDialogViewModel.ApplyUiCommand>().Single().Command;

            viewModel.LicenseInput = "42";
            Assert.False(viewModel.HasErrors);
            Assert.True(apply.CanExecute(null));
            Assert.Equal(42UL, viewModel.License);

            // Zero is rejected: the error is set, Apply is disabled and License keeps the last
            // valid 42.
            viewModel.LicenseInput = "0";
            Assert.True(viewModel.HasErrors);
            Assert.False(apply.CanExecute(null));
            Assert.Equal("Not valid", viewModel.GetErrors(nameof(viewModel.LicenseInput)).Cast<System.ComponentModel.DataAnnotations.ValidationResult>().Single().ErrorMessage);
            Assert.Equal(42UL, viewModel.License);
        }
    }
}
