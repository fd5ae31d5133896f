/*
 * Turns Software and Hardware models into ExistingConfigurationVersion records for one family.
 * MapTypeToVersion first copies Alias, FmType and Attributes from the hardware-type list onto each
 * hardware entry. The two Map methods then emit one record per software version and FmType, or one
 * per authorised spec. Spec records take their key from the extensions service unless
 * authorisation is ignored, and records with no usable key are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configuration.Generator.Shared.Services;
using Configuration.Generator.Shared.XmlModels;
using Configuration.Generator.Spec;
using NLog;

namespace Configuration.Generator.Shared.Mappers
{
    public class ConfigurationMapper : IConfigurationMapper
    {
        private readonly IExtensionsService _extensionsService;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public ConfigurationMapper(IExtensionsService extensionsService)
        {
            _extensionsService = extensionsService ?? throw new ArgumentNullException(nameof(extensionsService), $"{nameof(extensionsService)} must be specified");
        }

        /// <summary>
        /// Yields at most one record per software version and FmType pair, compared ignoring case,
        /// and the first hardware seen wins. Example: hardwares with FmType A, a and B under
        /// version 1.0 give two records, built from the first and third. Stored FmType values are
        /// dereferenced, so they must not be null.
        /// </summary>
        public ICollection<ExistingConfigurationVersion> MapHardwaresWithoutSpecIdToConfigurationVersions(
            IEnumerable<Software> softwares,
            string familyName)
        {
            var configurations = new List<ExistingConfigurationVersion>();

            foreach (var software in softwares)
            {
                foreach (var hardware in software.Hardwares)
                {
                    if (!configurations.Exists(c => c.SoftwareVersion.Equals(software.Version, StringComparison.InvariantCultureIgnoreCase) &&
                                                    c.FmType.Equals(hardware.FmType, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var newConfiguration = new ExistingConfigurationVersion
                        {
                            SoftwareVersion = software.Version,
                            Title = software.Title,
                            HardwareVersion = new HardwareVersion(hardware.Version, hardware.Alias, hardware.Attributes),
                            FmType = hardware.FmType,
                            FamilyName = familyName
                        };

                        configurations.Add(newConfiguration);
                    }
                }
            }

            return configurations;
        }

        /// <summary>
        /// Software-level specs are expanded over every type in allHardwares before hardware-level
        /// specs are added. The order matters: a hardware whose version and FmType already got a
        /// record in the first step is skipped in the second.
        /// </summary>
        public ICollection<ExistingConfigurationVersion> MapHardwaresWithSpecIdToConfigurationVersions(
            IEnumerable<Software> softwares,
            string familyName,
            HardwareVersionTypes allHardwares,
            bool ignoreAuthorization = false)
        {
            var configurations = new List<ExistingConfigurationVersion>();

            foreach (var software in softwares)
            {
                AddSpecElements(familyName, allHardwares, ignoreAuthorization, configurations, software);
                AddSoftwaresHardwareElements(familyName, ignoreAuthorization, configurations, software);
            }

            return configurations;
        }

        private void AddSpecElements(string familyName, HardwareVersionTypes allHardwares, bool ignoreAuthorization, List<ExistingConfigurationVersion> configurations, Software software)
        {
            // Software without a Specs list adds nothing here; each spec pairs with each hardware
            // type, so 2 specs and 3 types give up to 6 records.
            if (software.Specs != null)
            {
                foreach (var spec in software.Specs)
                {
                    foreach (var hardware in allHardwares.Types)
                    {
                        var config = PrepareConfigObject(software, hardware, spec, familyName, ignoreAuthorization);

                        if (config != null)
                        {
                            configurations.Add(config);
                        }
                    }
                }
            }
        }

        private void AddSoftwaresHardwareElements(string familyName, bool ignoreAuthorization, List<ExistingConfigurationVersion> configurations, Software software)
        {
            foreach (var hardware in software.Hardwares)
            {
                // The check also sees records this call just added, so a later hardware that
                // shares an FmType with an earlier one is skipped. If every spec of the earlier
                // hardware was unauthorised, nothing was added and the later hardware is still
                // processed.
                if (!configurations.Exists(c => c.SoftwareVersion.Equals(software.Version, StringComparison.InvariantCultureIgnoreCase) &&
                                                c.FmType.Equals(hardware.FmType, StringComparison.InvariantCultureIgnoreCase)))
                {
                    foreach (var spec in hardware.Specs)
                    {
                        var config = PrepareConfigObject(software, hardware, spec, familyName, ignoreAuthorization);

                        if (config != null)
                        {
                            configurations.Add(config);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a record from the hardware entry and attaches a key. It returns null when
        /// authorisation is checked and CanUse finds no key, so callers skip the record.
        /// </summary>
        private ExistingConfigurationVersion PrepareConfigObject(
            Software software,
            Hardware hardware,
            XmlModels.Spec spec,
            string familyName,
            bool ignoreAuthorization)
        {
            var newConfiguration = new ExistingConfigurationVersion
            {
                SoftwareVersion = software.Version,
                Title = software.Title,
                HardwareVersion = new HardwareVersion(hardware.Version, hardware.Alias, hardware.Attributes),
                FmType = hardware.FmType,
                FamilyName = familyName
            };

            if (ignoreAuthorization)
            {
                // With authorisation ignored, a SimpleKey is built from the spec id alone, with no
                // lookup in the extensions service.
                newConfiguration.Key = new SimpleKey(spec.Id);
            }
            else
            {
                var canUse = _extensionsService.CanUse(spec.Id);
                if (canUse is null)
                {
                    return null;
                }

                newConfiguration.Key = canUse;
            }

            return newConfiguration;
        }

        /// <summary>
        /// Same as the Hardware overload, but takes version, alias, attributes and FmType from a
        /// HardwareVersionType.
        /// </summary>
        private ExistingConfigurationVersion PrepareConfigObject(
            Software software,
            HardwareVersionType hardware,
            XmlModels.Spec spec,
            string familyName,
            bool ignoreAuthorization)
        {
            var newConfiguration = new ExistingConfigurationVersion
            {
                SoftwareVersion = software.Version,
                Title = software.Title,
                HardwareVersion = new HardwareVersion(hardware.Version, hardware.Alias, hardware.Attributes),
                FmType = hardware.FmType,
                FamilyName = familyName
            };

            if (ignoreAuthorization)
            {
                newConfiguration.Key = new SimpleKey(spec.Id);
            }
            else
            {
                var canUse = _extensionsService.CanUse(spec.Id);
                if (canUse is null)
                {
                    return null;
                }

                newConfiguration.Key = canUse;
            }

            return newConfiguration;
        }

        /// <summary>
        /// Copies type data onto each hardware entry from the first entry whose Version is equal.
        /// Hardware with no match still gets an FmType and has Attributes set to null.
        /// </summary>
        public void MapTypeToVersion(
            ICollection<HardwareVersionType> hardwareVersionTypes,
            ICollection<Hardware> hardwares)
        {
            foreach (var hardware in hardwares)
            {
                var hardwareVersion = hardware.Version;
                var hardwareVersionType = hardwareVersionTypes
                    .FirstOrDefault(hwt => hwt.Version == hardwareVersion);

                // Alias is overwritten only by a non-null value, so an alias already on the
                // hardware survives when the type has none.
                if (hardwareVersionType?.Alias != null)
                {
                    hardware.Alias = hardwareVersionType.Alias;
                }

                var fmType = hardwareVersionType?.FmType;
                // FmType is never left null: a missing type or FmType becomes the Placeholder
                // value and logs a warning.
                if (fmType is null)
                {
                    fmType = "Placeholder";
                    Log.Warn($"FmType not defined for hardware version {hardwareVersion} in Hardwares.xml. FmType set to 'Placeholder'.");
                }

                hardware.FmType = fmType;
                // Attributes is assigned even when null, which replaces any earlier value.
                hardware.Attributes = hardwareVersionType?.Attributes;
            }
        }
    }
}
