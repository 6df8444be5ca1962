using ICU4N.Globalization;
using Xunit;

namespace ICU4N.LanguageData.Tests
{
    public class LanguageDataTests
    {
        // ICU4N finds the add-on by name; without its tables a display name is only the code ("tr").
        [Fact]
        public void DisplayNamesComeFromTheAddOnTables()
        {
            var turkish = new UCultureInfo("tr");

            Assert.Equal("Turkish", turkish.GetDisplayName(new UCultureInfo("en")));
            Assert.Equal("Türkçe", turkish.GetDisplayName(new UCultureInfo("tr")));
        }
    }
}
