/*
 * Creates firmware families from their settings and gathers data across them. CreateFamilies loads
 * each family's documents and its spec and exp files. SetFamilyHardwareTypes must then run for
 * each family, because the configuration and hardware-type queries read the HardwareTypes it fills
 * from the hardware document. The last method rejects any hardware version that appears more than
 * once across all families.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Configuration.Generator.Exceptions;

namespace Configuration.Generator.Families
{
    public class ConfigurationFamilyCreator : IConfigurationFamilyCreator
    {
        public ICollection<FirmwareFamily> CreateFamilies(IEnumerable<FamilySettings> familiesSettings)
        {
            // ToList materializes the families, so the loop below updates the same objects that
            // are returned instead of re-running the lazy Select.
            var families = familiesSettings.Select(familySetting => new FirmwareFamily(familySetting)).ToList();

            foreach (var family in families)
            {
                var documents = new FamilyDocuments(family.Settings)
                    .LoadDocuments()
                    .LoadSpecAndExpFiles();

                family.Documents = documents;
            }

            return families;
        }

        public void SetFamilyHardwareTypes(FirmwareFamily firmwareFamily)
        {
            var serializer = new XmlSerializer(typeof(HardwareVersionTypes));
            // XmlSerializer reads the hardware document through an XmlReader; content that does
            // not match HardwareVersionTypes makes Deserialize throw InvalidOperationException.
            var configurationHardware = (HardwareVersionTypes)serializer.Deserialize(firmwareFamily.Documents.HardwareDoc.CreateReader());
            firmwareFamily.HardwareTypes = configurationHardware.Types;
        }

        public ICollection<ExistingConfigurationVersion> GetFamiliesConfigurations(IEnumerable<FirmwareFamily> firmwareFamilies)
        {
            var existingConfigurations = new List<ExistingConfigurationVersion>();
            foreach (var family in firmwareFamilies)
            {
                // A configuration is kept when its FmType equals a hardware type's FmType or its
                // BaseOf, ignoring case; a null BaseOf counts as no match.
                var familyExistingConfigurations = family.Configurations.Where(configuration =>
                    family.HardwareTypes.Any(x =>
                        x.FmType.Equals(configuration.FmType, StringComparison.InvariantCultureIgnoreCase) || (x.BaseOf?.Equals(configuration.FmType, StringComparison.InvariantCultureIgnoreCase) ?? false))).ToList();
                existingConfigurations.AddRange(familyExistingConfigurations);
            }

            return existingConfigurations;
        }

        public ICollection<HardwareVersionType> GetFamiliesHardwareTypes(IEnumerable<FirmwareFamily> firmwareFamilies)
        {
            var hardwares = new List<HardwareVersionType>();
            foreach (var family in firmwareFamilies)
            {
                hardwares.AddRange(family.HardwareTypes);
            }

            return hardwares;
        }

        public void ValidateFamiliesDuplicateHardwareVersions(ICollection<HardwareVersionType> allFamiliesHardwareVersions)
        {
            //Check for duplicates
            foreach (var hardwareType in allFamiliesHardwareVersions)
            {
                // The count includes the element itself, so a count above 1 marks a real
                // duplicate, and the first repeated version found throws.
                if (allFamiliesHardwareVersions.Count(hw => hw.Version == hardwareType.Version) > 1)
                {
                    throw new InvalidConfigurationException("Duplicate FM versions " + hardwareType.Version + " found in families.");
                }
            }
        }
    }
}
