/*
 * Declares three operations on the software and hardware models: one on hardwares with no result,
 * one returning a software collection, and one yes-or-no test.
 */
using System.Collections.Generic;
using Configuration.Generator.Shared.XmlModels;

namespace Configuration.Generator.Shared.Filters
{
    public interface IConfigurationFilter
    {
        void RemoveUnauthorisedSpecIds(IEnumerable<Hardware> hardwares);
        ICollection<Software> RemoveDuplicateSoftwares(IEnumerable<Software> softwares);
        bool SoftwaresContainHardware(ISoftware[] softwares, string hardwareVersion, int offset);
    }
}
