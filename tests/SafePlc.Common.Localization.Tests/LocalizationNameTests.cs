using SafePlc.Common.Localization.Manager;
using Xunit;

namespace SafePlc.Common.Localization.Tests
{
    public class LocalizationNameTests
    {
        [Fact]
        public void A_localization_file_name_becomes_the_internal_default_group_name()
        {
            Assert.Equal("Localization-Default-de-DE", "Localization.de-DE".GetInternalLocalizationResourceName());
            // When a file extension follows, the culture part comes out empty.
            Assert.Equal("Localization-Default-", "Localization.de-DE.xaml".GetInternalLocalizationResourceName());
        }
    }
}
