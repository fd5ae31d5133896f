/*
 * Declares building spec models from XML elements and the spec files.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Configuration.Generator.Factories
{
    public interface ISpecFactory
    {
        List<Models.Spec> BuildSpecs(ICollection<XElement> specElements, List<SpecFile> specFiles);
    }
}
