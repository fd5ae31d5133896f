/*
 * Declares building hardware models from their XML elements, each tied to its parent software and
 * to the spec and exp files.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Configuration.Generator.Models;

namespace Configuration.Generator.Factories
{
    public interface IHardwareFactory
    {
        List<Hardware> BuildHardwares(ICollection<XElement> hardwareElements, Software parentSoftware, List<SpecFile> specFiles,
            List<SpecFile> expFiles);
    }
}
