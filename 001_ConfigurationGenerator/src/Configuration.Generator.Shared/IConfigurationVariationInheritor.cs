/*
 * Declares the two passes over parsed softwares: expanding hardware version patterns, then copying
 * base hardwares into diff softwares.
 */
using System.Collections.Generic;
using Configuration.Generator.Shared.XmlModels;

namespace Configuration.Generator.Shared
{
    public interface IConfigurationVariationInheritor
    {
        void DenormalizeHardwares(List<Software> softwares);
        void GenerateConfigurationWithInheritance(List<Software> softwares);
    }
}
