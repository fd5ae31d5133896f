/*
 * Declares reading of a software's XML for one hardware version. It yields the chain of hardware
 * and software pairs the hardware inherits through, and the add, modify and remove items for a
 * spec id. Add and remove items are also available together as one tuple.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Configuration.Generator
{
    public interface IConfigurationParser
    {
        IEnumerable<HardwareSoftwarePair> ParseHardwareInheritanceHierarchy(IEnumerable<ISoftware> softwares, string subjectHardwareVersion);
        Tuple<ICollection<XElement>, ICollection<XElement>> CollectAddRemoveItems(ISoftware software, string hardwareVersion, int specId);
        ICollection<XElement> CollectAddItems(ISoftware software, string hardwareVersion, int specId);
        ICollection<XElement> CollectModifyItems(ISoftware software, string hardwareVersion, int specId);
        ICollection<XElement> CollectRemoveItems(ISoftware software, string hardwareVersion, int specId);
    }
}
