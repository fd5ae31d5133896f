/*
 * Turns firmware family documents into finished configuration XML and tracks which generated
 * configuration is currently selected for a connected device. Setup must run first, because it
 * loads the configurator version and builds FirmwareFamilies, which the generation, initialization
 * and update-document methods read. InitializeExistingConfigurations then generates every family's
 * configuration variations and fills ExistingConfigurationVersions and AvailableHardwareTypes;
 * SetExistingConfigurationVersions can also replace the versions. GetSupportedConfigurationVersion
 * matches a device's reported versions and spec id to one of those entries.
 * SetCurrentConfigurationByIdentity builds that entry's document through GenerateConfiguration and
 * deserializes it into the current configuration, which Provide and
 * GetUpdateConfigurationXDocument read back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Configuration.Generator.Exceptions;
using Configuration.Generator.Extensions;
using Configuration.Generator.Factories;
using Configuration.Generator.Families;
using Configuration.Generator.Models;
using Configuration.Generator.Shared;
using Configuration.Generator.Shared.Services;
using Configuration.Generator.Shared.XmlModels;
using Configuration.Generator.Spec;
using Configuration.Generator.Utilities;
using Configuration.Generator.Validation;
using Teltonika.Functional;
using Version = System.Version;

namespace Configuration.Generator
{
    public class ConfigurationProvider : IConfigurationProvider
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private readonly IConfigurationSettings _configurationSettings;
        private readonly IBaseExtensionFactory _baseExtensionFactory;
        private readonly IConfigurationCompiler _configurationCompiler;
        private readonly IExtensionsService _extensionsService;
        private readonly IConfigurationVariationGenerator _configurationVariationGenerator;
        private readonly IConfigurationParser _configurationParser;
        private readonly IConfigurationValidation _configurationValidation;

        /// <summary>
        /// Built by Setup and null until then, so GenerateConfiguration and
        /// InitializeExistingConfigurations need Setup to have run.
        /// </summary>
        private ICollection<FirmwareFamily> FirmwareFamilies { get; set; }
        /// <summary>
        /// Filled by InitializeExistingConfigurations or SetExistingConfigurationVersions, then
        /// searched both by identity and by device-reported versions.
        /// </summary>
        public ICollection<ExistingConfigurationVersion> ExistingConfigurationVersions { get; set; }

        private readonly IConfigurationFamilyCreator _configurationFamilyCreator;
        /// <summary>
        /// Null until SetCurrentConfigurationByIdentity runs, and null again after
        /// UnSelectAllConfigurations; Provide fails while it is null.
        /// </summary>
        private Shared.XmlModels.Configuration? _currentConfiguration;
        /// <summary>
        /// Null until InitializeExistingConfigurations runs; in that state GetHardwareBase returns
        /// its input unchanged.
        /// </summary>
        public ICollection<HardwareVersionType> AvailableHardwareTypes { get; set; }
        /// <summary>
        /// Copied from settings in Setup and passed to FilterValidSoftwares together with the
        /// requested software version.
        /// </summary>
        public Version ConfiguratorVersion { get; set; }

        /// <summary>
        /// Sets only the extensions service and leaves every other dependency field null.
        /// </summary>
        public ConfigurationProvider(IExtensionsService extensionsService)
        {
            _extensionsService = extensionsService;
        }

        public ConfigurationProvider(IConfigurationSettings configurationSettings,
            IBaseExtensionFactory baseExtensionFactory,
            IConfigurationCompiler configurationCompiler,
            IConfigurationVariationGenerator configurationVariationGenerator,
            IConfigurationParser configurationParser,
            IConfigurationValidation configurationValidation,
            IExtensionsService extensionsService,
            IConfigurationFamilyCreator configurationFamilyCreator)
        {
            _configurationSettings = configurationSettings;
            _baseExtensionFactory = baseExtensionFactory;
            _configurationCompiler = configurationCompiler;
            _configurationVariationGenerator = configurationVariationGenerator;
            _configurationParser = configurationParser;
            _configurationValidation = configurationValidation;
            _extensionsService = extensionsService;
            _configurationFamilyCreator = configurationFamilyCreator;
        }

        /// <summary>
        /// Must run before generation or initialization; the families are created from the family
        /// settings held in the configuration settings.
        /// </summary>
        public void Setup()
        {
            ConfiguratorVersion = _configurationSettings.ConfiguratorVersion;
            FirmwareFamilies = _configurationFamilyCreator.CreateFamilies(_configurationSettings.FamiliesSettings);
        }

        /// <summary>
        /// Builds the document for one hardware, software version, feature set and spec id of a
        /// family. Items are collected first, then added, modified and removed in that order. The
        /// remaining calls prune the base and collections, merge in templates, collections and
        /// lists, strip placeholders, comments and unmatched feature or hardware-option elements,
        /// write the header and finally validate parameter regexes.
        /// </summary>
        public XDocument GenerateConfiguration(
            HardwareVersion hardwareVersion,
            string fmType,
            Version softwareVersion,
            IEnumerable<int> featureSet,
            string familyName,
            HardwareInformation hardwareInformation,
            int specId = 1)
        {
            var family = FirmwareFamilies.FirstOrDefault(x => x.Settings.FamilyName == familyName);
            // An unknown family name raises InvalidConfigurationException instead of producing an
            // empty document.
            if (family == null)
            {
                throw new InvalidConfigurationException($"Unable to find {familyName} family in generated configurations");
            }

            var baseDoc = new XDocument(family.Documents.BaseDoc);
            var baseExtensionDoc = family.Documents.BaseExtensionDoc;
            var collectionsDoc = family.Documents.CollectionsDoc;
            var listsDoc = family.Documents.ListsDoc;
            var baseExtension = _baseExtensionFactory.BuildBaseExtension(baseExtensionDoc.Root, family.Documents.SpecFiles, family.Documents.ExpFiles);
            var templatesDoc = family.Documents.TemplatesDoc;

            // Softwares are narrowed by the requested software version and ConfiguratorVersion
            // before any item is gathered.
            var softwares = _configurationCompiler.FilterValidSoftwares(baseExtension.Softwares, softwareVersion, ConfiguratorVersion);

            (ICollection<XElement>, ICollection<XElement>) addRemoveItems;

            // With inheritance on, add and remove items follow the chain from
            // ParseHardwareInheritanceHierarchy, so older softwares are read under the hardware
            // the subject version extends. Modify items below are always collected for the subject
            // hardware version only.
            if (_configurationSettings.InheritanceEnabled)
            {
                var hardwareInheritanceHierarchy = _configurationParser.ParseHardwareInheritanceHierarchy(softwares, hardwareVersion.Version).ToList();
                addRemoveItems = _configurationCompiler.CollectAddRemoveItems(hardwareInheritanceHierarchy, specId);
            }
            else
            {
                addRemoveItems = _configurationCompiler.CollectAddRemoveItems(softwares, hardwareVersion.Version, specId);
            }

            var modifyItems = _configurationCompiler.CollectModifyItems(softwares, hardwareVersion.Version, specId);
            var simplifiedItems = _configurationCompiler.SimplifyAddItems(addRemoveItems.Item1, true);
            // Only elements that carry a Guid attribute can receive added, modified or removed
            // items.
            var elementsToAddValuesTo = baseDoc.Descendants()
                                                .Where(d => (string?)d.Attribute("Guid") != null)
                                                .ToList();
            var addedChildren = _configurationCompiler.AddElements(elementsToAddValuesTo, simplifiedItems);
            // Without this step, elements inserted by AddElements would be outside the list that
            // ModifyElements and RemoveElements search.
            elementsToAddValuesTo.AddRange(addedChildren);
            _configurationCompiler.ModifyElements(elementsToAddValuesTo, modifyItems);

            _configurationCompiler.RemoveElements(elementsToAddValuesTo, addRemoveItems.Item2);
            _configurationCompiler.RemoveBaseDuplicates(baseDoc.Root, specId);
            // Collection items are filtered by hardware version and hidden by spec id before the
            // collections are merged into the base.
            _configurationCompiler.RemoveCollectionItemsByAttributes(collectionsDoc.Root, hardwareVersion);
            _configurationCompiler.HideCollectionItemsBySpecIdAttributes(collectionsDoc.Root, specId);
            _configurationCompiler.AddTemplates(baseDoc.Root, templatesDoc.Root);
            _configurationCompiler.AddCollectionsAndLists(baseDoc.Root, collectionsDoc.Root, listsDoc.Root);
            _configurationCompiler.RemovePlaceholdersAndComments(baseDoc.Root);
            _configurationCompiler.RemoveElementsIfFeaturesDoNotMatch(baseDoc.Root, featureSet.ToList());
            _configurationCompiler.RemoveElementsIfHardwareOptionsDoNotMatch(baseDoc.Root, hardwareInformation.HardwareOptionValues);

            // The header title comes from the last software in the filtered sequence; if no
            // software is left, no header is written.
            var appliedSoftware = softwares.LastOrDefault();
            if (appliedSoftware != null)
            {
                _configurationCompiler.AddHeaderElements(baseDoc.Root,
                    softwareVersion.ToString(),
                    appliedSoftware.Title,
                    hardwareVersion.Header,
                    fmType,
                    specId);
            }

            // Runs on the finished document, after every structural change.
            _configurationValidation.ValidateRegexByParameterType(baseDoc);

            return baseDoc;
        }

        /// <summary>
        /// Fails until a configuration has been selected, and again after
        /// UnSelectAllConfigurations.
        /// </summary>
        public Result<Shared.XmlModels.Configuration> Provide()
        {
            if (_currentConfiguration == null)
            {
                return Result.Fail<Shared.XmlModels.Configuration>("Failed to parse configuration");
            }

            return Result.Ok(_currentConfiguration);
        }

        public void UnSelectAllConfigurations()
        {
            _currentConfiguration = null;
        }
        
        /// <summary>
        /// Selects the existing configuration with the given identity, generates its document with
        /// the device's features and hardware information, deserializes it into the configuration
        /// model and stores it as current.
        /// </summary>
        public Result<ExistingConfigurationVersion> SetCurrentConfigurationByIdentity(
            System.Guid deviceConfigurationIdentity, 
            FwHwFeatures deviceAvailableFeatures, 
            HardwareInformation hardwareInfo)
        {
            var targetGeneratedConfiguration = ExistingConfigurationVersions.FirstOrDefault(config => config.Identity == deviceConfigurationIdentity);
            if (targetGeneratedConfiguration == null)
            {
                // Not set config is a valid use case where device hasn't been fully initialized
                _currentConfiguration = new Shared.XmlModels.Configuration();
                // The returned placeholder has a freshly generated Identity and no other values
                // set.
                return Result.Ok(new ExistingConfigurationVersion());
            }

            // Base configurations have no Key and are generated with spec id 1; variations use
            // their key's SpecId. Version.Parse throws on a malformed SoftwareVersion.
            var configDoc = GenerateConfiguration(targetGeneratedConfiguration.HardwareVersion, targetGeneratedConfiguration.FmType, Version.Parse(targetGeneratedConfiguration.SoftwareVersion),
                deviceAvailableFeatures.GetFeatures(),
                targetGeneratedConfiguration.FamilyName,
                hardwareInfo,
                targetGeneratedConfiguration.Key?.SpecId ?? 1);

            var deserializer = new XmlSerializer(typeof(Shared.XmlModels.Configuration));
            // XmlSerializer reads the generated XML directly into the model type.
            var configuration = (Shared.XmlModels.Configuration)(deserializer.Deserialize(configDoc.CreateReader()));

            // Set after deserialization because GetUpdateConfigurationXDocument uses it to find
            // the family.
            configuration.FamilyName = targetGeneratedConfiguration.FamilyName;

            // Runs after deserialization because the rewrite takes the deserialized FmType.
            AdaptWikiUrls(configuration);
            
            _currentConfiguration = configuration;
            
            return Result.Ok(targetGeneratedConfiguration);
        }

        /// <summary>
        /// Passes every non-empty wiki URL in view UI controls, IO configurations and geozone
        /// collections through WikiUrlAdapter with the configuration's FmType; null or empty URLs
        /// are left as they are.
        /// </summary>
        private void AdaptWikiUrls(Shared.XmlModels.Configuration configuration)
        {
            foreach (var uiControl in configuration.ViewConfigurations
                                                  .SelectMany(x=>x.UiControls)
                                                  .Where(x=>!string.IsNullOrEmpty(x.WikiUrl)))
            {
                uiControl.WikiUrl = WikiUrlAdapter.Change(uiControl.WikiUrl, configuration.FmType);
            }

            foreach (var ioConfiguration in configuration.IoConfigurations.Where(x => !string.IsNullOrEmpty(x.WikiUrl)))
            {
                ioConfiguration.WikiUrl = WikiUrlAdapter.Change(ioConfiguration.WikiUrl, configuration.FmType);
            }

            foreach (var geozoneCollection in configuration.GeofencingConfigurations
                                                              .Select(x=>x.GeozoneCollection)
                                                              .Where(x=>!string.IsNullOrEmpty(x.WikiUrl)))
            {
                geozoneCollection.WikiUrl = WikiUrlAdapter.Change(geozoneCollection.WikiUrl, configuration.FmType);
            }
        }

        /// <summary>
        /// Returns configuration, specId and title by software and hardware verison taken from the device
        /// </summary>
        /// <param name="infoConfigurationVersion">Configuration version reported by device</param>
        /// <param name="infoHwVersion">Hardware version reported by device</param>
        /// <param name="infoSpecId">Spec id reported by device; a spec id above 1 that cannot be used restricts the device.</param>
        /// <returns>Result containing ExistingConfigurationVersion if found otherwise a failed result</returns>
        public Result<ExistingConfigurationVersion> GetSupportedConfigurationVersion(Version infoConfigurationVersion, string infoHwVersion, int infoSpecId)
        {
            // CanUse is called for every spec id, but only a spec id above 1 with a null result
            // fails here; spec ids of 1 or less always pass this step.
            if(_extensionsService.CanUse(infoSpecId) == null && infoSpecId > 1)
            {
                Log.Error($"Device usage is restricted. Could not find spec Id: {infoSpecId}");
                return Result.Fail<ExistingConfigurationVersion>($"Device usage is restricted. Could not find spec Id: {infoSpecId}");
            }

            if (string.IsNullOrEmpty(infoHwVersion))
            {
                Log.Error("Device did not provide either lowest configuration version or it's hardware version.");
                return Result.Fail<ExistingConfigurationVersion>("Device did not provide either lowest configuration version or it's hardware version.");
            }

            // Sometimes the device can report different hw versions for different iterations
            infoHwVersion = GetHardwareBase(infoHwVersion);

            var supportedByExistingConfigurationVersions = new List<ExistingConfigurationVersion>();
            // A spec id above 1 selects variations keyed with that spec id; otherwise only base
            // configurations without a Key qualify. Both filters compare the hardware header with
            // the mapped version using ordinal, case-sensitive equality.
            if (infoSpecId > 1)
            {
                supportedByExistingConfigurationVersions = ExistingConfigurationVersions.Where(configVersion => configVersion.HardwareVersion.Header.Equals(infoHwVersion)
                    && configVersion.Key?.SpecId == infoSpecId).ToList();

            }
            else
            {
                supportedByExistingConfigurationVersions = ExistingConfigurationVersions.Where(configVersion => configVersion.HardwareVersion.Header.Equals(infoHwVersion)
                                                                                                                && configVersion.Key == null).ToList();
            }

            // Newest first, so the loop returns the highest configuration version that is not
            // above the installed one. Example: installed 1.2 with candidates 1.3 and 1.1 skips
            // 1.3 and returns 1.1.
            var softwareVersions = supportedByExistingConfigurationVersions.OrderByDescending(sc => Version.Parse(sc.SoftwareVersion));

            var zeroedInstalledVersion = infoConfigurationVersion.ZeroOutUndefinedNumbers();
            foreach (var configVersion in softwareVersions)
            {
                if (Version.Parse(configVersion.SoftwareVersion).ZeroOutUndefinedNumbers() <= zeroedInstalledVersion)
                {
                    return Result.Ok(configVersion);
                }
            }

            // Reached when no candidate matched the hardware and spec, or every candidate is newer
            // than the installed version.
            Log.Error($"No supported configurations were found.");
            return Result.Fail<ExistingConfigurationVersion>("No supported configurations were found.");
        }

        /// <summary>
        /// For each family, serializes the base extension and hardware documents into memory
        /// streams, generates the configuration variations from them and records the family's
        /// hardware types. Afterwards it gathers every family's configurations and hardware types,
        /// and duplicate hardware versions across families are validated before
        /// AvailableHardwareTypes is assigned.
        /// </summary>
        public void InitializeExistingConfigurations(bool denormalizeHardwares = false, bool allowUnauthorizedSpecs = false)
        {
            foreach (var family in FirmwareFamilies)
            {
                using (var stream = new MemoryStream())
                using (var hardwareDocStream = new MemoryStream())
                {
                    family.Documents.BaseExtensionDoc.Save(stream);
                    family.Documents.HardwareDoc.Save(hardwareDocStream);

                    // Save leaves each stream positioned at its end, so both are rewound before
                    // the generator reads them.
                    stream.Seek(0, SeekOrigin.Begin);
                    hardwareDocStream.Seek(0, SeekOrigin.Begin);

                    var familyConfigurations = _configurationVariationGenerator.GenerateConfigurationVariations(
                        stream,
                        hardwareDocStream,
                        _configurationSettings.ConfiguratorVersion,
                        family.Settings.FamilyName,
                        true,
                        allowUnauthorizedSpecs).ToList();

                    family.Configurations = familyConfigurations;
                    Log.Info($"{family.Settings.FamilyName} Configuration variations generated: {familyConfigurations.Count}");
                }

                _configurationFamilyCreator.SetFamilyHardwareTypes(family);
            }

            ExistingConfigurationVersions = _configurationFamilyCreator.GetFamiliesConfigurations(FirmwareFamilies);
            var hardwareTypes = _configurationFamilyCreator.GetFamiliesHardwareTypes(FirmwareFamilies);
            _configurationFamilyCreator.ValidateFamiliesDuplicateHardwareVersions(hardwareTypes);
            AvailableHardwareTypes = hardwareTypes;
        }

        public XDocument? GetUpdateConfigurationXDocument()
        {
            // Needs a current configuration, because it is dereferenced with the null-forgiving
            // operator; returns null when no family has the current FamilyName.
            return FirmwareFamilies.FirstOrDefault(x => x.Settings.FamilyName == _currentConfiguration!.FamilyName)?.Documents.UpdateConfigurationDoc;
        }

        public void SetExistingConfigurationVersions(IEnumerable<ExistingConfigurationVersion> versions)
        {
            // Replaces the whole list with a new ObservableCollection built from the given
            // sequence.
            ExistingConfigurationVersions = new ObservableCollection<ExistingConfigurationVersion>(versions);
        }

        /// <summary>
        /// Some configurator iterations can report different hardware versions for the same configurator
        /// One of the hw versions is base hw version and it's denormalized but other iterations include the same hw version
        /// it just extends the base one -- in that case we need to map it back to the base one and denormalize it to use in configurator.
        /// </summary>
        private string GetHardwareBase(string hardwareVersion)
        {
            // Before InitializeExistingConfigurations there is nothing to map against.
            if (AvailableHardwareTypes == null) return hardwareVersion;

            // Looks for a hardware type whose BaseOf equals the reported version, ignoring case,
            // and returns that type's Version; with no match, the reported version is kept.
            // Example: a type with Version "B" and BaseOf "A" turns a reported "a" into "B".
            var hardwareBase = AvailableHardwareTypes.FirstOrDefault(h => h.BaseOf?.Equals(hardwareVersion, System.StringComparison.InvariantCultureIgnoreCase) == true);

            return hardwareBase == null ? hardwareVersion : hardwareBase.Version;
        }
    }

    public sealed class ExistingConfigurationVersion
    {
        /// <summary>
        /// Each instance gets its own new Identity, which SetCurrentConfigurationByIdentity later
        /// looks up.
        /// </summary>
        public ExistingConfigurationVersion()
        {
            Identity = System.Guid.NewGuid();
        }

        /// <summary>
        /// General purpose identification for existing configuration allows ungrouping by hw and fw and identifying equal versions for collections
        /// </summary>
        public System.Guid Identity { get; set; }

        /// <summary>
        /// Version of latest software - highest max bound defined on configure element
        /// </summary>
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Its Header is compared with the device's reported hardware version, and the whole value
        /// is passed to GenerateConfiguration.
        /// </summary>
        public HardwareVersion HardwareVersion { get; set; }

        /// <summary>
        /// The given configuration id/type. Used in conjunction with the specId to distinct base configurations from variations
        /// </summary>
        public string FmType { get; set; }

        /// <summary>
        /// A specId rule key identifying a variation; base configurations have none.
        /// If the variation id is not found incoming device connection should be blocked.
        /// </summary>
        public IKey Key { get; set; }

        /// <summary>
        /// Configuration display name retrieved from software - can be overriden by spec rule or target hardware rule.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Firmware family
        /// </summary>
        public string FamilyName { get; set; }

        /// <summary>
        /// Marks a connected configuration that was received from the device.
        /// </summary>
        public bool IsConnected { get; set; }
    }
}
