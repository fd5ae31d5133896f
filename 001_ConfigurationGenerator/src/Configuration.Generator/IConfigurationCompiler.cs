/*
 * Declares the operations that build configuration XML. Most of them act in place on XElement
 * trees and return nothing, while the Collect, Simplify and AddElements members return element
 * collections.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Configuration.Generator.Extensions;
using Configuration.Generator.Models;

namespace Configuration.Generator
{
    public interface IConfigurationCompiler
    {
        void AddCollectionsAndLists(XElement baseRoot, XElement collectionsRoot, XElement listsRoot);
        void AddTemplates(XElement baseRoot, XElement templatesRoot);
        /// <summary>
        /// Returns a collection, unlike the void Remove and Modify members. The two
        /// CollectAddRemoveItems overloads that follow return an (addItems, removeItems) tuple, one
        /// built from a software list plus a hardware version string and one from hardware/software
        /// pairs.
        /// </summary>
        ICollection<XElement> AddElements(
            System.Collections.Generic.ICollection<XElement> guidElements,
            System.Collections.Generic.ICollection<XElement> addElements);

        (ICollection<XElement> addItems, ICollection<XElement> removeItems) CollectAddRemoveItems(
            IEnumerable<Software> softwares, string hardwareVersion, int specId);

        (ICollection<XElement> addItems, ICollection<XElement> removeItems) CollectAddRemoveItems(
            ICollection<HardwareSoftwarePair> hardwareSoftwarePairs, int specId);

        /// <summary>
        /// The explicit public modifier is permitted on interface members from C# 8 and does not
        /// change their accessibility.
        /// </summary>
        public ICollection<Software> FilterValidSoftwares(
            System.Collections.Generic.ICollection<Software> softwares,
            System.Version softwareVersion, System.Version configuratorVersion);

        public void AddHeaderElements(XElement baseRoot, string softwareVersion, string title,
            string hardwareVersion, string fmType, int specId);

        void RemoveElements(ICollection<XElement> guidElements, ICollection<XElement> removeElements);
        void ModifyElements(ICollection<XElement> guidElements, ICollection<XElement> modifyElements);

        void RemoveElementsIfFeaturesDoNotMatch(XElement baseRoot, System.Collections.Generic.ICollection<int> features);

        void RemoveElementsIfHardwareOptionsDoNotMatch(XElement baseRoot, System.Collections.Generic.ICollection<string> hardwareOptions);

        public void RemovePlaceholdersAndComments(XElement baseRoot);

        ICollection<XElement> SimplifyAddItems(ICollection<XElement> addItems, bool reverseAddOrder);
        void RemoveBaseDuplicates(XElement baseRoot, int specId);
        /// <summary>
        /// Takes a HardwareVersion object, unlike the Collect members, which take hardware versions
        /// as strings.
        /// </summary>
        void RemoveCollectionItemsByAttributes(XElement baseRoot, HardwareVersion hardwareVersion);
        void HideCollectionItemsBySpecIdAttributes(XElement baseRoot, int specId);
        ICollection<XElement> CollectModifyItems(IEnumerable<Software> softwares, string hardwareVersion, int specId);
    }
}
