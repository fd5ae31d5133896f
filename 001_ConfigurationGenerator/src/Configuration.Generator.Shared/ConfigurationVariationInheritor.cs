using System;
using System.Collections.Generic;
using System.Linq;
using Configuration.Generator.Interpreters;
using Configuration.Generator.Shared.XmlModels;

namespace Configuration.Generator.Shared
{
    public class ConfigurationVariationInheritor : IConfigurationVariationInheritor
    {
        private readonly IHardwareVersionInterpreter _hardwareVersionInterpreter;

        public ConfigurationVariationInheritor(IHardwareVersionInterpreter hardwareVersionInterpreter)
        {
            _hardwareVersionInterpreter = hardwareVersionInterpreter;
        }

        /// <summary>
        /// Replaces every hardware whose version is a pattern (FMB920:[1-2]) with one hardware per version.
        /// </summary>
        public void DenormalizeHardwares(List<Software> softwares)
        {
            foreach (var software in softwares)
            {
                software.Hardwares = software.Hardwares
                    .SelectMany(hardware => _hardwareVersionInterpreter.ParseHardwareVersions(hardware.Version)
                        .Select(version => new Hardware
                        {
                            Version = version,
                            Extends = hardware.Extends,
                            Specs = hardware.Specs,
                            Exp = hardware.Exp
                        }))
                    .ToList();
            }
        }

        /// <summary>
        /// A software that is a diff for an older one also supports the hardwares of that one that it does not name again.
        /// </summary>
        /// <param name="softwares">Softwares sorted by version, ascending.</param>
        public void GenerateConfigurationWithInheritance(List<Software> softwares)
        {
            foreach (var software in softwares.Where(sw => !string.IsNullOrEmpty(sw.DiffFor)))
            {
                var baseSoftware = softwares.FirstOrDefault(sw => Version.Parse(sw.Version) == Version.Parse(software.DiffFor));
                if (baseSoftware == null)
                {
                    continue;
                }

                software.Hardwares.AddRange(baseSoftware.Hardwares.Where(hardware =>
                    software.Hardwares.All(own => own.Version != hardware.Version)));
            }
        }
    }
}
