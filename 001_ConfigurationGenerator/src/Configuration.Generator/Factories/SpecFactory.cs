/*
 * Builds Spec models whose Add, Remove and Modify items come from a numbered patch in a separate
 * spec file, not from the element's own children. Each element names a file by Id and a patch
 * within it by PatchNo. An unknown file or patch stops the build with
 * InvalidConfigurationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Configuration.Generator.Extensions;
using Configuration.Generator.Models;
using Configuration.Generator.Exceptions;

namespace Configuration.Generator.Factories
{
    public class SpecFactory : ISpecFactory
    {
        private readonly IXElementParser _configurationElementFactory;

        public SpecFactory(IXElementParser configurationElementFactory)
        {
            _configurationElementFactory = configurationElementFactory ??
                                           throw new ArgumentNullException(nameof(configurationElementFactory));
        }

        public List<Models.Spec> BuildSpecs(System.Collections.Generic.ICollection<XElement> specElements, List<SpecFile> specFiles)
        {
            var specs = new List<Models.Spec>(specElements.Count);
            foreach (var specElement in specElements)
            {
                var id = _configurationElementFactory.ParseIntStrict(specElement, "Id");
                var patchNoAttribute = _configurationElementFactory.ParseAttributeLoose(specElement, "PatchNo");

                // A null, empty or whitespace PatchNo skips the element without error, so the
                // result can be shorter than the input.
                if (string.IsNullOrWhiteSpace(patchNoAttribute))
                {
                    continue;
                }
            
                if (!int.TryParse(patchNoAttribute, out var patchNo))
                {
                    throw new InvalidConfigurationException("Unable to parse patchNo.", specElement);
                }
            
                // If several files share an Id, the first one wins; the same holds for duplicate
                // patch numbers below.
                var specFile = specFiles.FirstOrDefault(x => x.Id == id);
                if (specFile == null)
                {
                    throw new InvalidConfigurationException($"Unable to find spec id({id}) configuration file");
                }
            
                var patch = specFile.Patches.FirstOrDefault(x => x.No == patchNo);
                if (patch == null)
                {
                    throw new InvalidConfigurationException($"Unable to find spec id({id}) patch({patchNo})");
                }

                 // For example, Id 3 with PatchNo 2 takes the item lists of patch 2 in spec file
                 // 3.
                 var spec = new Models.Spec(specElement, patch.AddItems, patch.RemoveItems, patch.ModifyItems) {Id = id, PatchNo = patchNo};
                 specs.Add(spec);
            }

            return specs;
        }
    }
}
