/*
 * Builds one FamilySettings per family directory and lists the Specs and Exp XML files found under
 * each directory. Everything is read from disk once, in the constructor. The properties only
 * return what was captured then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Configuration.Generator
{
    /// <summary>
    /// Settings of the configurations on disk: one folder per family, with its Specs and Exp files.
    /// </summary>
    public class ConfigurationSettings : IConfigurationSettings
    {
        public ConfigurationSettings(Version configuratorVersion, bool inheritanceEnabled, params string[] familyDirectories)
        {
            ConfiguratorVersion = configuratorVersion;
            InheritanceEnabled = inheritanceEnabled;
            // ToList runs the directory scan now, so files added later are not seen. Trailing
            // separators are trimmed, so "C:\F\FMB\" and "C:\F\FMB" give the same directory
            // string. With no directories passed, the list is empty.
            FamiliesSettings = familyDirectories
                .Select(dir => dir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
                .Select(dir => new FamilySettings(dir, ListFiles(dir, "Specs"), ListFiles(dir, "Exp")))
                .ToList();
        }

        public Version ConfiguratorVersion { get; }

        public IEnumerable<FamilySettings> FamiliesSettings { get; }

        public bool InheritanceEnabled { get; }

        private static string[] ListFiles(string familyDirectory, string folder)
        {
            var path = Path.Combine(familyDirectory, folder);
            // A missing Specs or Exp folder gives an empty array instead of an exception from
            // Directory.GetFiles.
            return Directory.Exists(path) ? Directory.GetFiles(path, "*.xml") : new string[0];
        }
    }
}
