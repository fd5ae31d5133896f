/*
 * Declares building the base extension model from its XML element, using the given spec and exp
 * files.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Configuration.Generator.Models;

namespace Configuration.Generator.Factories
{
    public interface IBaseExtensionFactory
    {
        BaseExtension BuildBaseExtension(XElement baseExtensionsElement, List<SpecFile> specFiles, List<SpecFile> expFiles);
    }
}
