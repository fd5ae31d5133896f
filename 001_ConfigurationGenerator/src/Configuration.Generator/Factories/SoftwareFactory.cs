/*
 * Turns each Software XML element into a Software model, then fills in its hardware and specs
 * through the other factories. Version and Title are required, DiffFor is optional, and the Add,
 * Remove and Modify Item lists are read from the element itself. The Software object is created
 * before its hardware is built because each Hardware stores a reference to its parent. The spec
 * and exp file lists are passed down unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Configuration.Generator.Models;

namespace Configuration.Generator.Factories
{
    public class SoftwareFactory : ISoftwareFactory
    {
        private readonly IHardwareFactory _hardwareFactory;
        private readonly IXElementParser _configurationElementFactory;
        private readonly ISpecFactory _specFactory;


        public SoftwareFactory(IHardwareFactory hardwareFactory, IXElementParser configurationElementFactory,
            ISpecFactory specFactory)
        {
            _hardwareFactory = hardwareFactory;
            _configurationElementFactory = configurationElementFactory;
            _specFactory = specFactory;
        }

        public List<Software> BuildSoftwares(System.Collections.Generic.ICollection<XElement> softwareElements, List<SpecFile> specFiles,
            List<SpecFile> expFiles)
        {
            var softwares = new List<Software>(softwareElements.Count);

            foreach (var softwareElement in softwareElements)
            {
                // A missing or unparsable Version throws InvalidConfigurationException with this
                // element; assigning Version later also fills VersionString for XML output.
                var softwareVersion = _configurationElementFactory.ParseVersionStrict(
                    softwareElement,
                    "Version");

                // An absent DiffFor gives null, which leaves HasDiffFor false; a present but
                // malformed value still throws.
                var diffFor = _configurationElementFactory.ParseVersionLoose(
                    softwareElement,
                    "DiffFor");

                var title = _configurationElementFactory.ParseAttributeStrict(
                    softwareElement,
                    "Title");

                //Add
                var softwareAddItems = _configurationElementFactory.ParseElementsElements(softwareElement, "Add", "Item");
                //Remove
                var softwareRemoveItems = _configurationElementFactory.ParseElementsElements(softwareElement, "Remove", "Item");
                //Modify
                var softwareModifyItems = _configurationElementFactory.ParseElementsElements(softwareElement, "Modify", "Item");

                var hardwareElements = _configurationElementFactory.ParseElements(softwareElement, "Hardware");
                var specElements = _configurationElementFactory.ParseElements(softwareElement, "Spec");

                var software = new Software(softwareElement, softwareAddItems, softwareRemoveItems, softwareModifyItems)
                {
                    Version = softwareVersion,
                    Title = title,
                    DiffFor = diffFor
                };

                software.Hardwares = _hardwareFactory.BuildHardwares(hardwareElements, software, specFiles, expFiles);
                // Software-level specs resolve only against specFiles; expFiles are used only at
                // the hardware level.
                software.Specs = _specFactory.BuildSpecs(specElements, specFiles);

                softwares.Add(software);
            }

            return softwares;
        }
    }
}
