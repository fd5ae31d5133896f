/*
 * Checks the messages Mac and Pin return from their indexer for "Value", where an empty string
 * means valid. For Mac, mixed-case hex of 12 characters passes, 10 characters fails the length
 * check and "G" fails the character check. For Pin, true as the third argument lets an empty value
 * pass, and the parameterless Pin counts as empty.
 */
using UI.Core.Helpers.Types;
using UI.Core.MvvmBuilder.Models;
using Xunit;

namespace Configurator.Tests
{
    public class UiCoreMvvmBuilderTests
    {
        [Fact]
        public void MacAndPinReportInvalidInput()
        {
            Assert.Equal(string.Empty, TypeConverter.Convert<Mac>("00A0b1C2d3E4")["Value"]);
            Assert.Equal("Mac address must be 12 characters.", TypeConverter.Convert<Mac>("00A0B1C2D3")["Value"]);
            Assert.Equal("Mac address has some invalid characters.", TypeConverter.Convert<Mac>("00A0B1C2D3G4")["Value"]);

            Assert.Equal(string.Empty, new Pin(4, "1234", false)["Value"]);
            Assert.Equal(string.Empty, new Pin(4, "", true)["Value"]);
            Assert.Equal("Pin must be filled.", new Pin(4, "", false)["Value"]);
            Assert.Equal("Pin must be filled.", new Pin()["Value"]);
            Assert.Equal("Pin is too short.", new Pin(4, "12", false)["Value"]);
            Assert.Equal("Pin must be only numbers.", new Pin(4, "12a4", false)["Value"]);
        }
    }
}
