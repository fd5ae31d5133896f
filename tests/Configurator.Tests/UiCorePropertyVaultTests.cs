/*
 * Follows PropertyVault as it tracks values against a baseline. Device values become the baseline,
 * and later edits are clamped to the property's bounds. ResolveChanges reports each differing
 * value by parameter id until CommitAll, ResetProperty brings back the default, and SetProperties
 * applies a ConfigurationPortation. CreateVault gives each test a fresh vault: uint16 100 limited
 * to 0–10, string 101 limited to 6 characters, and int32 138.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Configuration.Generator.Shared.XmlModels;
using FMB.Portation;
using SerialPortWrapper;
using UI.Core.Factory;
using UI.Core.Factory.DynamicProperties;
using Xunit;

namespace Configurator.Tests
{
    public class UiCorePropertyVaultTests
    {
        // The vault as GenerateProperty fills it, without the view's bindings: one typed property per parameter.
        private static PropertyVault CreateVault()
        {
            Composition.EnsureRegistered();
            var vault = new PropertyVault();
            vault.Add(PropertyObjectCreator.CreateUInt16DynamicProperty(
                new UiControl { ParameterId = 100, ParameterType = "uint16", Default = "5", Min = 0, Max = 10 }));
            vault.Add(PropertyObjectCreator.CreateStringDynamicProperty(
                new UiControl { ParameterId = 101, ParameterType = "string", Default = "apn", TextMaxLength = 6 }));
            vault.Add(PropertyObjectCreator.CreateInt32DynamicProperty(
                new UiControl { ParameterId = 138, ParameterType = "int32", Default = "0" }));
            return vault;
        }

        private static Dictionary<int, object> Changes(PropertyVault vault) => vault.ResolveChanges().Value;

        [Fact]
        public async Task KeepsDeviceValuesAndReportsWhatChanged()
        {
            var vault = CreateVault();
            // With no device values loaded, all three ids are reported as changes.
            Assert.Equal(new[] { 100, 101, 138 }, Changes(vault).Keys.OrderBy(x => x));

            Assert.True((await vault.UpdatePropertyVaultWithNewValues(new[]
            {
                new ResponseValue("100", "7"), new ResponseValue("101", "internet"), new ResponseValue("138", "1")
            })).IsSuccess);
            Assert.Empty(Changes(vault));
            // "internet" is cut to TextMaxLength 6, giving "intern"; after loading, nothing
            // differs from the baseline.
            Assert.Equal("intern", vault.GetProperty(101).Value.GetValue());

            vault.UpdateProperty(100, 12);
            // 12 is above Max 10, so the stored and reported value is (ushort)10.
            Assert.Equal(new Dictionary<int, object> { [100] = (ushort)10 }, Changes(vault));

            vault.CommitAll();
            Assert.Empty(Changes(vault));

            // The reset restores Default "5", which differs from the committed 10, so it is
            // reported.
            vault.ResetProperty(100);
            Assert.Equal(new Dictionary<int, object> { [100] = (ushort)5 }, Changes(vault));

            var portation = new ConfigurationPortation();
            portation.ConfigurationPortationItems.Add(new ConfigurationPortationItem { Id = 100, Value = "3" });
            Assert.True(vault.SetProperties(portation).IsSuccess);
            var values = vault.GetCurrentValues().Value;
            Assert.Equal((ushort)3, values[100]);
            // Parameter 101 is absent from the portation and reads its default "apn", not the
            // device value "intern".
            Assert.Equal("apn", values[101]);
            Assert.Equal(1 << 3, values[138]);
        }

        [Fact]
        public async Task StringWithoutDefaultDoesNotStopResolvingChanges()
        {
            var vault = CreateVault();
            // Parameter 102 has no Default and gets no device value, yet ResolveChanges still
            // succeeds and lists only the edited 101.
            vault.Add(PropertyObjectCreator.CreateStringDynamicProperty(new UiControl { ParameterId = 102, ParameterType = "string" }));
            await vault.UpdatePropertyVaultWithNewValues(new[] { new ResponseValue("100", "7") });
            vault.UpdateProperty(101, "web");

            Assert.Equal(new Dictionary<int, object> { [101] = "web" }, Changes(vault));
        }

        [Fact]
        public void TypedPropertyKeepsItsBounds()
        {
            var property = new UInt32DynamicProperty(5, maxValue: 10);
            // The update is clamped to maxValue, so 12 becomes 10.
            property.UpdateValue(12);
            Assert.Equal(10u, property.Value);
        }
    }
}
