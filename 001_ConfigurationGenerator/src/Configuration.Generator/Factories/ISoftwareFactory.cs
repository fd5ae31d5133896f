/*
 * Declares building software models from their XML elements, given the spec and exp files they
 * refer to.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Configuration.Generator.Models;

namespace Configuration.Generator.Factories
{
    public interface ISoftwareFactory
    {
        List<Software> BuildSoftwares(ICollection<XElement> softwareElements, List<SpecFile> specFiles, List<SpecFile> expFiles);
    }
}
