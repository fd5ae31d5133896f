/*
 * Tests the configuration generator on the FMB family folder under the output directory. The tests
 * cover listing versions, choosing a supported version, generating and parsing documents, template
 * merging, the Split helper, hardware version patterns and key checks. Each test builds a new
 * provider through Example.Program.CreateConfigurationProvider, and no device or port is used.
 * InitializeExistingConfigurations is called before any query of the existing versions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Configuration.Generator;
using Configuration.Generator.Exceptions;
using Configuration.Generator.Extensions;
using Configuration.Generator.Interpreters;
using Configuration.Generator.Spec;
using Xunit;

namespace Configurator.Tests
{
    public class GeneratorTests
    {
        /// <summary>
        /// The folder is resolved from the base directory, so the data files must be copied next to
        /// the test assembly.
        /// </summary>
        private static readonly string FamilyDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Generator", "FMB");

        // Wired as the example wires it: the real implementations, the family folder, inheritance switched on.
        private static IConfigurationProvider CreateProvider() => Example.Program.CreateConfigurationProvider(FamilyDirectory);

        [Fact]
        public void ListsTheSupportedConfigurationsOfTheFamily()
        {
            var provider = CreateProvider();
            provider.InitializeExistingConfigurations();

            // Each version is turned into a string and sorted, so the order in which the provider
            // lists them does not matter.
            var variations = provider.ExistingConfigurationVersions.Select(x => $"{x.SoftwareVersion} {x.FmType} {x.FamilyName}").OrderBy(x => x);
            Assert.Equal(new[] { "1.0.0 FMB920 FMB", "1.0.0 FMB920X FMB", "1.1.0 FMB920 FMB", "1.1.0 FMB920X FMB" }, variations);
            Assert.Equal(new[] { "FMB920:1", "FMB920:2" }, provider.AvailableHardwareTypes.Select(x => x.Version).OrderBy(x => x));

            // Firmware 1.1.5 resolves to 1.1.0 and 1.0.9 to 1.0.0, while 0.9 finds nothing. The
            // hardware name "FMB920-X" resolves to FmType FMB920X.
            var supported = provider.GetSupportedConfigurationVersion(new Version(1, 1, 5), "FMB920-X", 1);
            Assert.True(supported.IsSuccess);
            Assert.Equal("1.1.0", supported.Value.SoftwareVersion);
            Assert.Equal("FMB920X", supported.Value.FmType);
            Assert.Equal("1.0.0", provider.GetSupportedConfigurationVersion(new Version(1, 0, 9), "FMB920-X", 1).Value.SoftwareVersion);
            Assert.Equal("No supported configurations were found.",
                provider.GetSupportedConfigurationVersion(new Version(0, 9), "FMB920-X", 1).Error);
        }

        [Fact]
        public void GeneratesOneConfigurationDocument()
        {
            var provider = CreateProvider();
            // Generation works without InitializeExistingConfigurations; it takes the hardware
            // version, FmType, firmware version, an empty feature list, the family and empty
            // hardware information.
            var document = provider.GenerateConfiguration(new HardwareVersion("FMB920:2", "FMB920-X", null), "FMB920X", new Version(1, 1, 0),
                new int[0], "FMB", new HardwareInformation());
            var root = document.Root;
            // Control returns the first descendant whose ParameterId string equals the id, or null
            // when there is none. The match is on text, so "0107" would not match 107.
            XElement Control(int id) => root.Descendants().FirstOrDefault(x => (string)x.Attribute("ParameterId") == id.ToString());

            // The first four root elements must appear in exactly this order.
            Assert.Equal(new[] { "Version", "HwVersion", "Title", "FmType" }, root.Elements().Take(4).Select(x => x.Name.LocalName));
            Assert.Equal("FMB920-X", (string)root.Element("HwVersion"));
            Assert.Equal("FMB extended", (string)root.Element("Title"));
            Assert.NotNull(Control(107));
            // With no features and no hardware options, 104, 105, 106, 110 and 111 must all be
            // absent, while 107 remains.
            Assert.Null(Control(106));
            Assert.Null(Control(110));
            Assert.Null(Control(111));
            Assert.Null(Control(104));
            Assert.Null(Control(105));
            // Each of the two controls must have exactly one nested UiControl.
            Assert.Equal(new[] { "108" }, Control(101).Elements("UiControl").Select(x => (string)x.Attribute("ParameterId")));
            Assert.Equal(new[] { "109" }, Control(102).Elements("UiControl").Select(x => (string)x.Attribute("ParameterId")));
            Assert.Equal("OnOff", (string)Control(101).Element("CollectionConfiguration").Attribute("Name"));
            Assert.NotNull(Control(103).Element("ListConfiguration"));
            var ioItem = root.Descendants("IOItem").Single();
            Assert.Equal("V", (string)ioItem.Attribute("Units"));
            Assert.NotNull(ioItem.Element("Priority").Element("CollectionConfiguration"));
            // The output must keep no Placeholder elements and no XML comments.
            Assert.Empty(root.Descendants("Placeholder"));
            Assert.Empty(root.DescendantNodes().OfType<XComment>());
        }

        [Fact]
        public void KeepsFeatureAndHardwareOptionItemsThatMatchAndSpecItemsOfOtherHardware()
        {
            var provider = CreateProvider();
            var information = new HardwareInformation();
            // With the option "can", hardware FMB920:1 and the feature list {3}, parameters 104,
            // 105, 110 and 111, which the previous test found absent, must appear.
            information.Set(new[] { "can" });
            var root = provider.GenerateConfiguration(new HardwareVersion("FMB920:1"), "FMB920", new Version(1, 1, 0),
                new[] { 3 }, "FMB", information).Root;

            var ids = root.Descendants().Select(x => (string)x.Attribute("ParameterId")).Where(x => x != null).ToList();
            Assert.Contains("104", ids);
            Assert.Contains("105", ids);
            Assert.Contains("110", ids);
            Assert.Contains("111", ids);
        }

        [Fact]
        public void ParsesTheSelectedConfigurationIntoTheModels()
        {
            var provider = CreateProvider();
            provider.InitializeExistingConfigurations();
            // Provide fails until a configuration has been selected.
            Assert.Equal("Failed to parse configuration", provider.Provide().Error);

            var selected = provider.ExistingConfigurationVersions.Single(x => x.SoftwareVersion == "1.1.0" && x.FmType == "FMB920X");
            // A configuration is selected by its Identity, with empty features and empty hardware
            // information.
            Assert.True(provider.SetCurrentConfigurationByIdentity(selected.Identity, new FwHwFeatures(), new HardwareInformation()).IsSuccess);

            var configuration = provider.Provide().Value;
            Assert.Equal("FMB extended", configuration.Title);
            Assert.Equal("FMB", configuration.FamilyName);
            var sleep = configuration.ViewConfigurations.Single().UiControls.Single(x => x.ParameterId == 101);
            Assert.Equal("Byte", sleep.ParameterType);
            Assert.Equal(new[] { "Off", "On" }, sleep.CollectionConfiguration.CollectionItems.Select(x => x.Text));
            Assert.Equal(108, sleep.NestedControls.Single().ParameterId);
            // Parameter 102's list is expected to have double.MaxValue as its Max.
            Assert.Equal(double.MaxValue, configuration.ViewConfigurations.Single().UiControls.Single(x => x.ParameterId == 102).ListConfiguration.Max);
            var ioItem = configuration.IoConfigurations.Single().IoItems.Single();
            Assert.Equal(200, ioItem.IoId);
            Assert.Equal(2, ioItem.PriorityUiControl.CollectionConfiguration.CollectionItems.Count);
        }

        [Fact]
        public void GivesATemplateTextTheDefaultTextOfItsControl()
        {
            var control = XElement.Parse("<IOItem IOTemplate=\"Digital\" DefaultText=\"Ignition\" />");
            var template = XElement.Parse("<IOTemplate Name=\"Digital\"><IOItem><Text /></IOItem></IOTemplate>");

            // The merge changes control in place: it adds the template's Text child and fills in
            // its Default from the control's DefaultText.
            new ConfigurationFormatter().MatchAndMergeElements(new[] { control }, new Dictionary<string, XElement> { ["Digital"] = template }, "IOTemplate");

            Assert.Equal("Ignition", (string)control.Element("Text").Attribute("Default"));
        }

        [Fact]
        public void SplitsASequenceIntoChunksKeepingTheRest()
        {
            // Three items split into chunks of 2 give {1,2} and then the shorter remainder {3}.
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3 } }, new[] { 1, 2, 3 }.Split(2));
        }

        [Fact]
        public void InterpretsHardwareVersionPatterns()
        {
            var interpreter = new HardwareVersionInterpreter();

            // A bracketed range expands to one version per number, and space-separated entries are
            // expanded one after another. Input without the "NAME:number" form, or with a
            // descending range, throws.
            Assert.Equal(new[] { "FMB920:1", "FMB920:2", "FMB920:3" }, interpreter.ParseHardwareVersions("FMB920:[1-3]"));
            Assert.Equal(new[] { "FMB920:4", "FMB125:1", "FMB125:2" }, interpreter.ParseHardwareVersions("FMB920:4 FMB125:[1-2]"));
            Assert.Throws<InvalidConfigurationException>(() => interpreter.ParseHardwareVersions("fmb920"));
            Assert.Throws<InvalidConfigurationException>(() => interpreter.ParseHardwareVersions("FMB920:[3-1]"));
        }

        [Fact]
        public void RefusesAKeyWhoseSignatureDoesNotMatch()
        {
            var payload = Encoding.UTF8.GetBytes("<Extension><Id>5</Id><Name>Spec five</Name><Description>Forged</Description></Extension>");
            // The payload gets 32 bytes appended, the whole array is reversed, and the result is
            // Base64-encoded.
            var forged = Convert.ToBase64String(payload.Concat(new byte[32]).Reverse().ToArray());

            var key = Key.Create(forged);
            Assert.False(key.IsValid);
            // An invalid key reports SpecId -1.
            Assert.Equal(-1, key.SpecId);
            // A string that is not Base64 also gives an invalid key, with no exception.
            Assert.False(Key.Create("not a key").IsValid);

            var provider = CreateProvider();
            provider.InitializeExistingConfigurations();
            // Asking for spec 5 with no valid key fails with a restriction error instead of "not
            // found".
            Assert.StartsWith("Device usage is restricted", provider.GetSupportedConfigurationVersion(new Version(1, 1, 0), "FMB920-X", 5).Error);
        }
    }
}
