/*
 * Sets up an online device, loads a test language file as the static LanguageDictionary.Current,
 * then checks translations. These cover parameter names, tooltips with range text, option values,
 * control sizes, entries tied to a device, fallbacks and rule messages. LoadLanguage must run
 * before any translation or rule message is built.
 */
using System;
using System.Globalization;
using System.IO;
using Configuration.Generator.Shared.XmlModels;
using SerialPortWrapper;
using Teltonika.Wpf.Localization;
using UI.Core;
using UI.Core.Communication;
using UI.Core.Device;
using UI.Core.Factory;
using UI.Core.Localization;
using Xunit;

namespace Configurator.Tests
{
    // Both jobs use the current language dictionary, so they share one class and run one after the other.
    public class UiCoreLocalizationTests
    {
        /// <summary>
        /// Read from the Data/UiCore folder next to the test assemblies.
        /// </summary>
        private static readonly string LanguageFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "UiCore", "Language.xml");

        // As the window does it: the device in use is known (FMB920:2, configuration 3.25, spec 5), then the
        // language file is made the current dictionary.
        private static LanguageDictionary LoadLanguage()
        {
            Composition.EnsureRegistered();
            var info = new DeviceInfo(new[]
            {
                new ResponseValue("1", "03.25.00"), new ResponseValue("2", "FMB920:2"), new ResponseValue("5", "WORKING"),
                new ResponseValue("6", "ABSENT"), new ResponseValue("11", "5")
            });
            // Entries "110" to "112" expect this device: hardware FMB920, firmware 03.25.00, which
            // is at or after 3.20, and spec 5.
            ResourceLocator.GetInstance<CurrentDevice>().InitializeOnline(ConnectedDevice.Create("port", ConnectionType.SerialPort, info, null));

            LanguageDictionary.Current = new XmlLanguageDictionary(CultureInfo.GetCultureInfo("en-US"), LanguageFile, false);
            LanguageDictionary.Current.Load();
            return LanguageDictionary.Current;
        }

        [Fact]
        public void TranslatesParametersOptionsAndControlsForTheDeviceInUse()
        {
            var dictionary = LoadLanguage();
            var property = PropertyObjectCreator.CreateInt32DynamicProperty(
                new UiControl { ParameterId = 100, ParameterType = "int32", Default = "5", Min = 1, Max = 60 });

            // The third argument is the fallback for a missing key, so "999", "100.7" and an
            // unknown control return their defaults; typed overloads give width as double and
            // minwidth as int.
            Assert.Equal("Sleep timeout", dictionary.Translate(property.LocalizationKey, null, "-"));
            // Params fills the tooltip body; the range "from 1 to 60" matches the Min 1 and Max 60
            // on the control.
            var tooltip = dictionary.Translate<ToolTipObject>(property.TooltipLocalizationKey, null, null, property.Params);
            Assert.Equal("Sleep timeout", tooltip.ToolTipHeader);
            Assert.Equal("Minutes before sleep, from 1 to 60", tooltip.ToolTipBody);
            Assert.Equal("Deep sleep", dictionary.Translate("100.1", null, "-"));
            Assert.Equal("On", dictionary.Translate("102.1.OnOff", null, "-"));
            Assert.Equal(120.0, dictionary.Translate("Control.ParameterBox", "width", 0.0));
            Assert.Equal(80, dictionary.Translate("Control.ParameterBox", "minwidth", 0));

            Assert.Equal("FMB920 only", dictionary.Translate("110", null, "-"));
            Assert.Equal("Since 3.20", dictionary.Translate("111", null, "-"));
            Assert.Equal("Spec 5", dictionary.Translate("112", null, "-"));

            Assert.Equal("Unknown", dictionary.Translate("999", null, "Unknown"));
            Assert.Equal("Unknown", dictionary.Translate("100.7", null, "Unknown"));
            Assert.Equal(50.0, dictionary.Translate("Control.Missing", "width", 50.0));
        }

        [Fact]
        public void RuleMessageNamesTheRuleParameter()
        {
            LoadLanguage();

            // The error message contains "Sleep timeout", the translated name of parameter "100"
            // passed with the rule.
            var (actionMessage, errorMessage) = new RuleMessageCreator().Create("SleepWithoutGps", "100");

            Assert.Equal("Keep the GPS on while sleeping?", actionMessage);
            Assert.Equal("Sleep timeout turns GPS off", errorMessage);
        }
    }
}
