/*
 * Declares the steps from family settings to firmware families. These fill each family's hardware
 * types, gather the configurations and hardware types of all families, and check the gathered
 * hardware versions for duplicates.
 */
using System.Collections.Generic;

namespace Configuration.Generator.Families
{
    public interface IConfigurationFamilyCreator
    {
        ICollection<FirmwareFamily> CreateFamilies(IEnumerable<FamilySettings> familiesSettings);
        void SetFamilyHardwareTypes(FirmwareFamily firmwareFamily);
        ICollection<ExistingConfigurationVersion> GetFamiliesConfigurations(IEnumerable<FirmwareFamily> firmwareFamilies);
        ICollection<HardwareVersionType> GetFamiliesHardwareTypes(IEnumerable<FirmwareFamily> firmwareFamilies);
        void ValidateFamiliesDuplicateHardwareVersions(ICollection<HardwareVersionType> allFamiliesHardwareVersions);
    }
}
