/*
 * Derives every document location of one firmware family from a single argument, as either
 * embedded-resource names or file paths. When loadedFromAssembly is true, dirPath is the family
 * name itself and each location is a dotted resource name. Otherwise dirPath is a directory, its
 * last segment is the family name, and each location is a file inside it. FamilyDocuments reads
 * these values to decide where and how to load.
 */
using System.IO;

namespace Configuration.Generator
{
    public class FamilySettings
    {
        public string FamilyName { get; }
        public string BasePath { get; }
        public string BaseExtensionsPath { get; }
        public string CollectionsPath { get; }
        public string HardwarePath { get; }
        public string ListsPath { get; }
        public string PresetsPath { get; }
        public string UpdateConfigurationPath { get; }
        public string TemplatesPath { get; }
        public string[] SpecFilesPaths { get; }
        public string[] ExpFilesPaths { get; }
        public bool LoadedFromAssembly { get; }

        public FamilySettings(string dirPath, string[] specFilesPaths, string[] expFilesPaths, bool loadedFromAssembly = false)
        {
            // For example, dirPath C:\cfg\Fam1 on disk gives FamilyName Fam1 and BasePath
            // C:\cfg\Fam1\Base.xml.
            FamilyName = loadedFromAssembly ? dirPath : Path.GetFileName(dirPath);
            BasePath = loadedFromAssembly ? $"Brand.Configurations.{FamilyName}.Base.xml" : Path.Combine(dirPath, "Base.xml");
            BaseExtensionsPath = loadedFromAssembly ? $"Brand.Configurations.{FamilyName}.BaseExtension.xml" : Path.Combine(dirPath, "BaseExtension.xml");
            CollectionsPath = loadedFromAssembly ? $"Brand.Configurations.{FamilyName}.Collections.xml" : Path.Combine(dirPath, "Collections.xml");
            HardwarePath = loadedFromAssembly ? $"Brand.Configurations.{FamilyName}.Hardware.xml" : Path.Combine(dirPath, "Hardware.xml");
            ListsPath = loadedFromAssembly ? $"Brand.Configurations.{FamilyName}.Lists.xml" : Path.Combine(dirPath, "Lists.xml");
            // Unlike the other locations, PresetsPath names a folder or resource prefix without an
            // .xml extension.
            PresetsPath = loadedFromAssembly ? $"Brand.Configurations.{FamilyName}.Presets" : Path.Combine(dirPath, "Presets");
            UpdateConfigurationPath = loadedFromAssembly ? $"Brand.Configurations.{FamilyName}.UpdateConfiguration.xml" : Path.Combine(dirPath, "UpdateConfiguration.xml");
            TemplatesPath = loadedFromAssembly ? $"Brand.Configurations.{FamilyName}.Templates.xml" : Path.Combine(dirPath, "Templates.xml");
            // Add-on paths are stored exactly as given and are not derived from dirPath.
            SpecFilesPaths = specFilesPaths;
            ExpFilesPaths = expFilesPaths;
            LoadedFromAssembly = loadedFromAssembly;
        }
    }
}
