/*
 * Declares mappings from softwares and a family name to ExistingConfigurationVersion collections.
 * The second variant also takes all hardware version types and an authorization flag that defaults
 * to false. A third method pairs version types with hardwares and returns nothing.
 */
using System.Collections.Generic;
using Configuration.Generator.Shared.XmlModels;

namespace Configuration.Generator.Shared.Mappers
{
    public interface IConfigurationMapper
    {
        ICollection<ExistingConfigurationVersion> MapHardwaresWithoutSpecIdToConfigurationVersions(IEnumerable<Software> softwares, string familyName);
        ICollection<ExistingConfigurationVersion> MapHardwaresWithSpecIdToConfigurationVersions(IEnumerable<Software> softwares, string familyName,
            HardwareVersionTypes allHardwares, bool ignoreAuthorization = false);
        void MapTypeToVersion(ICollection<HardwareVersionType> hardwareVersionTypes, ICollection<Hardware> hardwares);
    }
}
