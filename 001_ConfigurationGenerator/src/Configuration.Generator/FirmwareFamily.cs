/*
 * Groups one family's settings with the documents, configuration versions and hardware types built
 * from them; only Settings is set at construction, and the other properties are filled later
 * through their setters.
 */
using System.Collections.Generic;
using Configuration.Generator.Shared;

namespace Configuration.Generator
{
    public class FirmwareFamily
    {
        public FirmwareFamily(FamilySettings familySettings)
        {
            Settings = familySettings;
        }

        public FamilySettings Settings { get; }
        public FamilyDocuments Documents { get; set; }

        public List<ExistingConfigurationVersion> Configurations { get; set; }

        public HardwareVersionType[] HardwareTypes { get; set; }
    }
}
