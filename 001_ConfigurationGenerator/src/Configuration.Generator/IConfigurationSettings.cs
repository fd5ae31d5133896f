/*
 * Declares the configurator version, the settings of each family and whether inheritance is on.
 */
using System;
using System.Collections.Generic;

namespace Configuration.Generator
{
    public interface IConfigurationSettings
    {
        Version ConfiguratorVersion { get; }
        IEnumerable<FamilySettings> FamiliesSettings { get; }
        bool InheritanceEnabled { get; }
    }
}
