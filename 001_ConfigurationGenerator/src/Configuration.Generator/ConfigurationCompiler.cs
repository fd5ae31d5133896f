/*
 * Applies software diffs to a base XML configuration and then filters and completes that tree for
 * given hardware, features and a spec id. FilterValidSoftwares follows the DiffFor chain to order
 * the software versions base-first. The Collect methods gather add, remove and modify items for
 * those versions through the injected parser. SimplifyAddItems, AddElements, RemoveElements and
 * ModifyElements apply those items to the elements whose Guid attribute matches. The remaining
 * methods edit the base tree in place: they resolve Collection, List and IOTemplate references
 * through the injected formatter, set Visible flags, prune by Feature and HardwareInformation,
 * drop duplicates, comments and placeholders, and prepend header elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Configuration.Generator.Exceptions;
using Configuration.Generator.Models;
using Configuration.Generator.Utilities;

namespace Configuration.Generator
{
    public class ConfigurationCompiler : IConfigurationCompiler
    {
        private readonly IConfigurationFormatter _configurationFormatter;
        private readonly IConfigurationParser _configurationParser;

        public ConfigurationCompiler(IConfigurationFormatter configurationFormatter,
            IConfigurationParser configurationParser)
        {
            _configurationFormatter = configurationFormatter;
            _configurationParser = configurationParser;
        }

        /// <summary>
        /// Starting at softwareVersion, looks up the software with the searched version, records it
        /// and moves on to its DiffFor version. It stops when no software has that version or the
        /// found one has no DiffFor. E.g. 3 diffs against 2, 2 against 1, and 1 has no DiffFor:
        /// they are collected as 3,2,1 and returned as 1,2,3. If softwareVersion itself is absent,
        /// the result is empty.
        /// </summary>
        public ICollection<Software> FilterValidSoftwares(
            ICollection<Software> softwares,
            Version softwareVersion,
            Version configuratorVersion)
        {
            var validSoftwares = new List<Software>();

            var softwareVersionInSearch = softwareVersion;


            while (true)
            {
                // FirstOrDefault means that when two softwares share a version, only the first one
                // in the collection is followed.
                var software = softwares.FirstOrDefault(sw => sw.Version == softwareVersionInSearch);

                if (software == null)
                {
                    break;
                }

                validSoftwares.Add(software);

                if (!software.HasDiffFor)
                {
                    break;
                }

                softwareVersionInSearch = software.DiffFor;
            }

            // Reversed so the base version comes first and each later entry is a diff on the one
            // before it.
            validSoftwares.Reverse();

            return validSoftwares.ToList();
        }

        /// <summary>
        /// Folds add items that target Guids defined inside other add items into those items, and
        /// returns only the add items that still have to be matched against the base. It works on
        /// deep copies, so the caller's elements are not changed, but the returned elements may
        /// carry children merged in from other items.
        /// </summary>
        public ICollection<XElement> SimplifyAddItems(ICollection<XElement> addItems, bool reverseAddOrder)
        {
            var result = new List<XElement>();

            var copyOfAddItems = addItems.Select(ai => new XElement(ai)).ToList();

            // Processing order decides placement when several items fold into the same target,
            // since each insertion lands directly before it. With X processed before Y, the parent
            // reads X's children, Y's children, then the target.
            if (reverseAddOrder)
            {
                copyOfAddItems.Reverse();
            }

            // Guid holders are gathered once, before any folding, so children inserted by a fold
            // cannot become fold targets in this call. Only descendants count, never an add item's
            // own root.
            var guidElements = copyOfAddItems.Descendants()
                .Where(e => (string)e.Attribute("Guid") != null)
                .ToList();

            foreach (var addItem in copyOfAddItems)
            {
                var addItemGuid = (string)addItem.Attribute("Guid");

                var targets = guidElements
                    .Where(c => (string)c.Attribute("Guid") == addItemGuid)
                    .ToList();

                // No other add item contains this Guid, so the item must still be matched against
                // the base.
                if (targets.Count == 0)
                {
                    result.Add(addItem);
                }
                else
                {
                    var children = addItem.Elements();

                    foreach (var target in targets)
                    {
                        // The children are still parented by addItem, so LINQ to XML inserts
                        // copies and each target gets its own set. The folded item itself is left
                        // out of the result.
                        target.AddBeforeSelf(children);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Within the base, keeps only the last of repeated elements that share both element name
        /// and ParameterId, provided at least one of them is unconditional. Spec id 1 is left
        /// untouched.
        /// </summary>
        public void RemoveBaseDuplicates(XElement baseRoot, int specId)
        {
            if (specId == 1)
                return;

            // Two <Param ParameterId="7"> elements form a group, while a <Param> and a <Label>
            // with the same id do not. GroupBy reads all descendants before yielding the first
            // group, so removals inside the loop do not disturb the grouping.
            var duplicateGroups = baseRoot.Descendants()
                .Where(d => (string)d.Attribute("ParameterId") != null)
                .GroupBy(x => new
                {
                    x.Attribute("ParameterId")?.Value,
                    x.Name
                })
                .Where(g => g.Count() > 1);

            foreach (var group in duplicateGroups)
            {
                // A member counts as unconditional when neither it nor its parent has
                // VisibilityDependOnId, it has no CanDublicate, VisibilityDependOn or ValueIs, and
                // it is not an If, DoAction or NoAction element. One such member is enough to
                // prune the whole group.
                var visibilityIndependent = group.Any(x =>
                    string.IsNullOrEmpty(x.Attribute("VisibilityDependOnId")?.Value)
                    && string.IsNullOrEmpty(x.Parent?.Attribute("VisibilityDependOnId")?.Value)
                    && string.IsNullOrEmpty(x.Attribute("CanDublicate")?.Value)
                    && string.IsNullOrEmpty(x.Attribute("VisibilityDependOn")?.Value)
                    && string.IsNullOrEmpty(x.Attribute("ValueIs")?.Value)
                    && !x.Name.LocalName.Equals("If", StringComparison.InvariantCultureIgnoreCase)
                    && !x.Name.LocalName.Equals("DoAction", StringComparison.InvariantCultureIgnoreCase)
                    && !x.Name.LocalName.Equals("NoAction", StringComparison.InvariantCultureIgnoreCase));

                if (visibilityIndependent)
                {
                    // Members come in document order, so the last occurrence survives: of three
                    // duplicates, the first two are removed.
                    group.Take(group.Count() - 1).Remove();
                }
            }
        }

        /// <summary>
        /// Inserts the children of each add element directly before every element with the same
        /// Guid, and returns the Guid-bearing elements that came in with them. Add elements whose
        /// Guid matches nothing are skipped.
        /// </summary>
        public ICollection<XElement> AddElements(ICollection<XElement> guidElements, ICollection<XElement> addElements)
        {
            // This private copy grows as elements are inserted, so a later add element can target
            // Guids introduced by an earlier one. The caller's collection is not changed.
            var newGuidElements = guidElements.ToList();
            var addedElements = new List<XElement>();

            foreach (var addElement in addElements)
            {
                var addElementGuid = (string)addElement.Attribute("Guid");

                // Targets are materialised before inserting, so an add element never targets the
                // nodes it inserts itself.
                var targets = newGuidElements.Where(
                        element => (string)element.Attribute("Guid") == addElementGuid)
                    .ToList();

                if (targets.Count == 0)
                {
                    continue;
                }

                foreach (var target in targets)
                {
                    // Read once per target: the children are parented by addElement, so each
                    // insertion receives fresh copies.
                    var children = addElement.Elements().ToList();

                    target.AddBeforeSelf(children);

                    // The inserted copies are the nearest preceding siblings of target. With
                    // children A and B, the parent reads …, A, B, target; reversing the preceding
                    // siblings and taking 2 yields B and A, and their whole subtrees are scanned
                    // for Guid attributes.
                    var guidInAddedElements = target.ElementsBeforeSelf().Reverse()
                        .Take(children.Count)
                        .DescendantsAndSelf()
                        .Where(d => (string)d.Attribute("Guid") != null)
                        .ToList();

                    addedElements.AddRange(guidInAddedElements);
                    newGuidElements.AddRange(guidInAddedElements);
                }
            }

            return addedElements;
        }

        /// <summary>
        /// Detaches every element of guidElements whose Guid equals that of a remove element.
        /// Remove elements are only read for their Guid.
        /// </summary>
        public void RemoveElements(ICollection<XElement> guidElements, ICollection<XElement> removeElements)
        {
            foreach (var removeElement in removeElements)
            {
                var removeItemGuid = (string)removeElement.Attribute("Guid");

                var elementsToRemove = guidElements
                    .Where(element => (string)element.Attribute("Guid") == removeItemGuid);

                foreach (var element in elementsToRemove)
                {
                    // Check if Element has been previously removed,
                    // which would happen if had a parent with the same Guid.
                    if (element.Parent != null)
                    {
                        element.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// For every element of guidElements that shares a modify element's Guid, replaces or
        /// appends the properties carried by that modify element.
        /// </summary>
        public void ModifyElements(ICollection<XElement> guidElements, ICollection<XElement> modifyElements)
        {
            foreach (var modifyElement in modifyElements)
            {
                var modifyElementGuid = (string)modifyElement.Attribute("Guid");

                var targets = guidElements
                    .Where(element => (string)element.Attribute("Guid") == modifyElementGuid);

                foreach (var target in targets)
                {
                    ModifyTargetElements(target, new[] { modifyElement });
                }
            }
        }

        /// <summary>
        /// Reads two levels down: the grandchildren of each modify element are the replacement
        /// properties. E.g. a modify element holding
        /// &lt;Set&gt;&lt;Width&gt;5&lt;/Width&gt;&lt;/Set&gt; removes the target's Width child and
        /// appends a copy of the new one, so a replaced property moves to the end of the target.
        /// </summary>
        private static void ModifyTargetElements(XElement target, ICollection<XElement> modifyElements)
        {
            foreach (var modifyElement in modifyElements.Elements())
            {
                foreach (var modifyChildElement in modifyElement.Elements())
                {
                    // Element returns only the first match, so when the target has two children
                    // with the same name, only the first is removed.
                    if (target.Element(modifyChildElement.Name) == null)
                    {
                        target.Add(modifyChildElement);
                    }
                    else
                    {
                        target.Element(modifyChildElement.Name).Remove();
                        target.Add(modifyChildElement);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the parser for the add and remove items of each hardware/software pair and
        /// concatenates them in pair order.
        /// </summary>
        public (
                ICollection<XElement> addItems,
                ICollection<XElement> removeItems
                ) CollectAddRemoveItems(
            ICollection<HardwareSoftwarePair> hardwareSoftwarePairs,
            int specId
        )
        {
            var addItems = new List<XElement>();
            var removeItems = new List<XElement>();

            foreach (var hwPair in hardwareSoftwarePairs)
            {
                var (addItem, removeItem) = _configurationParser.CollectAddRemoveItems(hwPair.Software,
                    hwPair.HardwareVersion, specId);

                addItems.AddRange(addItem);
                removeItems.AddRange(removeItem);
            }

            return (addItems, removeItems);
        }

        /// <summary>
        /// Like the pair-based overload, but with one hardware version for all softwares, and with
        /// add and remove items fetched by separate parser calls. The results follow the order of
        /// softwares.
        /// </summary>
        public (
                ICollection<XElement> addItems,
                ICollection<XElement> removeItems
                ) CollectAddRemoveItems(
            IEnumerable<Software> softwares,
            string hardwareVersion,
            int specId
        )
        {
            var addItems = new List<XElement>();
            var removeItems = new List<XElement>();

            foreach (var software in softwares)
            {
                addItems.AddRange(_configurationParser.CollectAddItems(software, hardwareVersion, specId));
                removeItems.AddRange(_configurationParser.CollectRemoveItems(software, hardwareVersion, specId));
            }

            return (addItems, removeItems);
        }

        /// <summary>
        /// Concatenates the parser's modify items for each software, in the order given.
        /// </summary>
        public ICollection<XElement> CollectModifyItems(
            IEnumerable<Software> softwares,
            string hardwareVersion,
            int specId
        )
        {
            var modifyItems = new List<XElement>();

            foreach (var software in softwares)
            {
                modifyItems.AddRange(_configurationParser.CollectModifyItems(software, hardwareVersion, specId));
            }

            return modifyItems;
        }

        /// <summary>
        /// Each base element carrying a Collection, List or SourceBindToList attribute receives a
        /// copy of the CollectionConfiguration or ListConfiguration whose Name equals that
        /// attribute's value. An unknown name throws InvalidConfigurationException from the
        /// formatter.
        /// </summary>
        public void AddCollectionsAndLists(
            XElement baseRoot,
            XElement collectionsRoot,
            XElement listsRoot
        )
        {
            var collectionCollection
                = _configurationFormatter.ParseChildrenToDictionary(collectionsRoot, "CollectionConfiguration", "Name");

            var listCollection
                = _configurationFormatter.ParseChildrenToDictionary(listsRoot, "ListConfiguration", "Name");

            // The formatter creates an entry for each requested name up front, so the three
            // lookups below succeed even when no element uses that attribute.
            var relevantElements = _configurationFormatter.ParseDescendantNodes(
                baseRoot,
                "Collection",
                "List",
                "SourceBindToList"
            );

            _configurationFormatter.MatchAndAddElements(relevantElements["Collection"], collectionCollection,
                "Collection");

            _configurationFormatter.MatchAndAddElements(relevantElements["List"], listCollection, "List");

            // List and SourceBindToList both resolve against the list configurations.
            _configurationFormatter.MatchAndAddElements(relevantElements["SourceBindToList"], listCollection,
                "SourceBindToList");
        }

        /// <summary>
        /// Each base element with an IOTemplate attribute is merged with the first child of the
        /// IOTemplate whose Name matches: attributes the element lacks and all of that child's
        /// elements are copied onto it.
        /// </summary>
        public void AddTemplates(XElement baseRoot, XElement templatesRoot)
        {
            var templateCollection
                = _configurationFormatter.ParseChildrenToDictionary(templatesRoot, "IOTemplate", "Name");

            var relevantElements = _configurationFormatter.ParseDescendantNodes(
                baseRoot,
                "IOTemplate");

            if (relevantElements.Count == 0)
            {
                return;
            }

            _configurationFormatter.MatchAndMergeElements(relevantElements["IOTemplate"], templateCollection,
                "IOTemplate");
        }

        /// <summary>
        /// For collection items uses attribute named HWAttribute.
        /// </summary>
        public void RemoveCollectionItemsByAttributes(
            XElement baseRoot,
            HardwareVersion hardwareVersion
        )
        {
            // Sets Visible on every descendant with an HWAttribute, depending on whether the
            // hardware version's parsed attributes contain that value exactly. No element is
            // detached.
            foreach (var descendant in baseRoot.Descendants().Where(
                d => d.Attribute("HWAttribute") != null))
            {
                var result = hardwareVersion.ParseAttributes().Any(y =>
                    y.Equals(descendant.Attribute("HWAttribute")?.Value));

                // bool.ToString gives "True" or "False", which is lowered to "true" or "false".
                descendant.SetAttributeValue("Visible", result.ToString().ToLower());
            }
        }

        public void HideCollectionItemsBySpecIdAttributes(
            XElement baseRoot,
            int specId
        )
        {
            // Only CollectionItem elements with a SpecId attribute are touched. The attribute is a
            // comma-separated list, and Visible becomes "true" when one entry equals specId
            // exactly: SpecId="1,3" is visible for 3, but "1, 3" is not, since entries are not
            // trimmed.
            foreach (var wildcardItem in baseRoot.Descendants().Where(
                d => d.Name.LocalName == "CollectionItem" && d.Attribute("SpecId") != null))
            {
                var result = wildcardItem.Attribute("SpecId")
                    .Value.Split(',')
                    .ToList()
                    .Contains(specId.ToString());

                wildcardItem.SetAttributeValue("Visible",
                    result.ToString().ToLower());
            }
        }

        public void RemovePlaceholdersAndComments(XElement baseRoot)
        {
            // Copied to a list first so that removing nodes does not disturb the lazy descendant
            // walk. Removing a Placeholder also takes its whole content out of the tree.
            foreach (var descendant in baseRoot.DescendantNodes().ToList())
            {
                if (descendant.NodeType == System.Xml.XmlNodeType.Comment
                    || ((descendant as XElement)?.Name == "Placeholder"))
                    descendant.Remove();
            }
        }

        public void AddHeaderElements(
            XElement baseRoot,
            string softwareVersion,
            string title,
            string hardwareVersion,
            string fmType,
            int specId
        )
        {
            // Each AddFirst goes in front of what is already there, so SpecId is added first in
            // order to end up after the other four. The result starts Version, HwVersion, Title,
            // FmType, then SpecId when specId is not 1.
            if (specId != 1)
            {
                baseRoot.AddFirst(new XElement("SpecId", specId));
            }

            baseRoot.AddFirst(
                new XElement("Version", softwareVersion),
                new XElement("HwVersion", hardwareVersion),
                new XElement("Title", title),
                new XElement("FmType", fmType)
            );
        }

        /// <summary>
        /// Removes each element whose Feature attribute is not one of the given feature numbers. An
        /// empty features collection removes every element that has a Feature attribute.
        /// </summary>
        public void RemoveElementsIfFeaturesDoNotMatch(XElement baseRoot, ICollection<int> features)
        {
            // Snapshot taken so removals do not disturb the walk. Elements inside a removed
            // element are still checked, so a non-integer Feature among them still throws.
            var removableByNoFeature = baseRoot.DescendantsAndSelf()
                .Where(e => e.Attribute("Feature") != null)
                .ToList();

            foreach (var element in removableByNoFeature)
            {
                // Feature must parse as an Int32, e.g. "12". A value such as "abc" stops the call
                // with InvalidConfigurationException, after any earlier elements have already been
                // removed.
                if (!int.TryParse((string)element.Attribute("Feature"), out var elementFeature))
                {
                    throw new InvalidConfigurationException("Element feature value is not of type Int32", element);
                }

                if (features.All(f => f != elementFeature))
                {
                    element.Remove();
                }
            }
        }

        /// <summary>
        /// A blank HardwareInformation keeps the element. With no hardware options, every element
        /// with a non-blank value is removed. Otherwise the element stays only if some option
        /// equals the value ignoring case, e.g. option "ext" keeps HardwareInformation="EXT".
        /// </summary>
        public void RemoveElementsIfHardwareOptionsDoNotMatch(XElement baseRoot, ICollection<string> hardwareOptions)
        {
            var removableByHardwareInformation = baseRoot.DescendantsAndSelf()
                .Where(e => e.Attribute("HardwareInformation") != null)
                .ToList();

            foreach (var element in removableByHardwareInformation)
            {
                var hardwareAttributeValue = (string)element.Attribute("HardwareInformation");

                // Skip if Hardware information is empty
                // that means that it does not matter which hardware information is provided
                if (string.IsNullOrWhiteSpace(hardwareAttributeValue))
                    continue;

                if (hardwareOptions.Count == 0)
                {
                    element.Remove();

                    continue;
                }

                if (hardwareOptions.All(f => !f.Equals(hardwareAttributeValue, StringComparison.InvariantCultureIgnoreCase)))
                {
                    element.Remove();
                }
            }
        }
    }
}
