/*
 * Declares how configuration versions are produced for one family from a base extension stream and
 * a hardware document stream, given a configurator version.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Configuration.Generator.Shared
{
    public interface IConfigurationVariationGenerator
    {
        IEnumerable<ExistingConfigurationVersion> GenerateConfigurationVariations(Stream baseExtension, Stream hardwareDoc,
            Version configuratorVersion, string familyName, bool denormalizeHardwares = false, bool allowUnauthorizedSpecs = false);
    }
}
