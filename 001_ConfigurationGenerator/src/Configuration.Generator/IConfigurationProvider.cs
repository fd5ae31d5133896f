/*
 * Declares the configuration entry point. It exposes the known configuration versions and hardware
 * types, and generates one configuration document for a hardware, FM type, software version,
 * feature set and family. It also picks the current configuration by identity or by version,
 * hardware and spec id, and provides it as a result.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Teltonika.Functional;

namespace Configuration.Generator
{
    public interface IConfigurationProvider
    {
        ICollection<ExistingConfigurationVersion> ExistingConfigurationVersions { get; }
        ICollection<HardwareVersionType> AvailableHardwareTypes { get; }
        XDocument GenerateConfiguration(HardwareVersion hardwareVersion, string fmType, Version softwareVersion, IEnumerable<int> featureSet,
            string familyName, HardwareInformation hardwareInformation, int specId = 1);
        Result<Shared.XmlModels.Configuration> Provide();
        Result<ExistingConfigurationVersion> SetCurrentConfigurationByIdentity(Guid deviceConfigurationIdentity,
            FwHwFeatures deviceAvailableFeatures, HardwareInformation hardwareInfo);
        Result<ExistingConfigurationVersion> GetSupportedConfigurationVersion(Version infoConfigurationVersion, string infoHwVersion, int infoSpecId);
        /// <summary>
        /// Both flags default to false. They match the flags of
        /// IConfigurationVariationGenerator.GenerateConfigurationVariations.
        /// </summary>
        void InitializeExistingConfigurations(bool denormalizeHardwares = false, bool allowUnauthorizedSpecs = false);
    }
}
