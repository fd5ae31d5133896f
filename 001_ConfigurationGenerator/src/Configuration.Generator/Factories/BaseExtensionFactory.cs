/*
 * Builds the BaseExtension model from its XML element. It takes every direct Software child and
 * hands them, with the spec and exp file lists, to the software factory, which builds the nested
 * hardware and specs.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Configuration.Generator.Models;

namespace Configuration.Generator.Factories
{
    public class BaseExtensionFactory : IBaseExtensionFactory
    {
        private readonly ISoftwareFactory _softwareFactory;
        private readonly IXElementParser _configurationElementFactory;

        public BaseExtensionFactory(
            ISoftwareFactory softwareFactory, IXElementParser configurationElementFactory)
        {
            _softwareFactory = softwareFactory;
            _configurationElementFactory = configurationElementFactory;
        }

        public BaseExtension BuildBaseExtension(XElement baseExtensionsElement, List<SpecFile> specFiles, List<SpecFile> expFiles)
        {
            var softwareElements = _configurationElementFactory.ParseElements(baseExtensionsElement, "Software");
            // Both file lists are passed on unchanged; this factory reads nothing from them
            // itself.
            var softwares = _softwareFactory.BuildSoftwares(softwareElements, specFiles, expFiles);
            return new BaseExtension(softwares);
        }
    }
}
