/*
 * Builds the list of configuration versions for one firmware family from a base-extension XML
 * stream and a hardware-types XML stream. GenerateConfigurationVariations drives its four injected
 * collaborators in a fixed order. It deserializes, optionally denormalizes hardwares, maps
 * hardware types onto hardwares, sorts and deduplicates softwares, applies inheritance and
 * optionally drops unauthorized spec ids, then maps the result to configuration versions. The
 * results of the filter and inheritor calls are discarded, so their effect reaches later steps
 * only through the shared softwares list and its Software and Hardware objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Configuration.Generator.Shared.Filters;
using Configuration.Generator.Shared.Mappers;
using Configuration.Generator.Shared.XmlModels;
using FMB.Portation;
using NLog;

namespace Configuration.Generator.Shared
{
    public class ConfigurationVariationGenerator : IConfigurationVariationGenerator
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly IConfigurationFilter _configurationFilter;
        private readonly IConfigurationMapper _configurationMapper;
        private readonly IHardwareConfigurationProvider _hardwareConfigurationProvider;
        private readonly IConfigurationVariationInheritor _configurationVariationInheritor;

        public ConfigurationVariationGenerator(IConfigurationVariationInheritor configurationVariationInheritor, IHardwareConfigurationProvider hardwareConfigurationProvider, IConfigurationMapper configurationMapper, IConfigurationFilter configurationFilter)
        {
            _configurationVariationInheritor = configurationVariationInheritor;
            _hardwareConfigurationProvider = hardwareConfigurationProvider;
            _configurationMapper = configurationMapper;
            _configurationFilter = configurationFilter;
        }

        public IEnumerable<ExistingConfigurationVersion> GenerateConfigurationVariations(Stream baseExtension,
            Stream hardwareDoc, Version configuratorVersion, string familyName, bool denormalizeHardwares = false,
            bool allowUnauthorizedSpecs = false)
        {

            var baseExtensions = FileStore.Instance.XmlDeserializeUnsafe<BaseExtensions>(baseExtension);


            // Denormalizing runs before hardware types are mapped and before sorting, so both of
            // those steps see the denormalized hardware lists.
            if (denormalizeHardwares)
            {
                _configurationVariationInheritor.DenormalizeHardwares(baseExtensions.Softwares);
            }

            var hardwareVersionTypes = _hardwareConfigurationProvider.GetSerializedHardwareTypes(hardwareDoc);

            // SelectMany yields the same Hardware objects, so mapping types onto this flat list
            // changes the hardwares reached through each software.
            var hardwares = baseExtensions.Softwares.SelectMany((Software sw) => sw.Hardwares).ToList();

            _configurationMapper.MapTypeToVersion(hardwareVersionTypes.Types, hardwares);

            // Sorts by parsed Version rather than by text, so 1.10 comes after 1.9; a version
            // string that Version.Parse rejects throws here.
            List<Software> softwares =
                baseExtensions.Softwares.OrderBy((Software x) => Version.Parse(x.Version)).ToList();
            _configurationFilter.RemoveDuplicateSoftwares(softwares);

            // Inheritance runs on the sorted, deduplicated list, after type mapping and before
            // unauthorized spec ids are removed.
            _configurationVariationInheritor.GenerateConfigurationWithInheritance(softwares);

            // allowUnauthorizedSpecs both skips this removal and is passed on to the spec-id
            // mapping below.
            if (!allowUnauthorizedSpecs)
            {
                _configurationFilter.RemoveUnauthorisedSpecIds(softwares.SelectMany((Software sw) => sw.Hardwares));
            }

            ICollection<ExistingConfigurationVersion> confVersionsWithoutSpecIds =
                _configurationMapper.MapHardwaresWithoutSpecIdToConfigurationVersions(softwares, familyName);

            ICollection<ExistingConfigurationVersion> confVersionsWithSpecIds =
                _configurationMapper.MapHardwaresWithSpecIdToConfigurationVersions(softwares, familyName,
                    hardwareVersionTypes, allowUnauthorizedSpecs);

            // Versions with spec ids come first in the result, followed by those without.
            List<ExistingConfigurationVersion> existingConfigurationVersions =
                confVersionsWithSpecIds.Concat(confVersionsWithoutSpecIds).ToList();

            // The counts are taken after filtering and inheritance, so they describe the final
            // state.
            Log.Info($"Generated configuration version count:{existingConfigurationVersions.Count}");
            Log.Info($"Generated software count:{softwares.Count}");
            Log.Info($"Generated hardware count:{softwares.SelectMany((Software sw) => sw.Hardwares).Count()}");

            return existingConfigurationVersions;
        }
    }
}
