/*
 * Turns each Hardware XML element under a software entry into a Hardware model. For every element
 * it expands the required Version pattern into concrete version strings, reads the optional
 * Extends attribute, and collects the Item children of the Add, Remove and Modify blocks. It then
 * builds Spec and Exp models through the spec factory, each against its own file list. Every
 * result keeps a reference to the Software passed in, so the parent must exist before this runs.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Configuration.Generator.Exceptions;
using Configuration.Generator.Interpreters;
using Configuration.Generator.Models;

namespace Configuration.Generator.Factories
{
    public class HardwareFactory : IHardwareFactory
    {
        private readonly ISpecFactory _specFactory;
        private readonly IXElementParser _configurationElementFactory;
        private readonly IHardwareVersionInterpreter _hardwareVersionInterpreter;

        public HardwareFactory(ISpecFactory specFactory, IXElementParser configurationElementFactory,
            IHardwareVersionInterpreter hardwareVersionInterpreter)
        {
            _specFactory = specFactory;
            _configurationElementFactory = configurationElementFactory;
            _hardwareVersionInterpreter = hardwareVersionInterpreter;
        }

        public List<Hardware> BuildHardwares(System.Collections.Generic.ICollection<XElement> hardwareElements, Software parentSoftware, List<SpecFile> specFiles,
            List<SpecFile> expFiles)
        {
            var hardwares = new List<Hardware>(hardwareElements.Count);
            foreach (var hardwareElement in hardwareElements)
            {
                // A missing Version throws InvalidConfigurationException carrying this element; a
                // pattern with no valid tokens throws inside the interpreter.
                var hardwareVersionPattern = _configurationElementFactory.ParseAttributeStrict(hardwareElement, "Version");
                var hardwareVersions = _hardwareVersionInterpreter.ParseHardwareVersions(hardwareVersionPattern);

                var extendsVersion = _configurationElementFactory.ParseAttributeLoose(hardwareElement, "Extends");
                // A hardware entry may not extend one of its own expanded versions: pattern
                // HW:[1-3] with Extends HW:2 is rejected. A missing Extends skips the check, and
                // the comparison is an exact string match.
                if(extendsVersion != null && hardwareVersions.Contains(extendsVersion))
                {
                    throw new InvalidConfigurationException($"Hardware version '{hardwareVersionPattern}' contains the extend version '{extendsVersion}'.");
                }

                //Add
                var hardwareAddItems = _configurationElementFactory.ParseElementsElements(hardwareElement, "Add", "Item");
                //Remove
                var hardwareRemoveItems = _configurationElementFactory.ParseElementsElements(hardwareElement, "Remove", "Item");
                //Modify
                var hardwareModifyItems = _configurationElementFactory.ParseElementsElements(hardwareElement, "Modify", "Item");
                
                // Only direct Spec and Exp children are read; deeper elements are not searched.
                var specElements = _configurationElementFactory.ParseElements(hardwareElement, "Spec");
                var expElements = _configurationElementFactory.ParseElements(hardwareElement, "Exp");

                var specs = _specFactory.BuildSpecs(specElements, specFiles);
                // Exp elements go through the same spec factory but resolve against expFiles
                // instead of specFiles.
                var exp = _specFactory.BuildSpecs(expElements, expFiles);

                var hardware = new Hardware(hardwareElement, hardwareAddItems, hardwareRemoveItems, hardwareModifyItems)
                {
                    FullVersion = hardwareVersionPattern,
                    Specs = specs,
                    Extends = extendsVersion,
                    ParentSoftware = parentSoftware,
                    Versions = hardwareVersions,
                    Exp = exp,
                };

                hardwares.Add(hardware);
            }

            return hardwares;
        }
    }
}
