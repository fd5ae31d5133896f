/*
 * Resolves name-based references between XML elements. ParseChildrenToDictionary indexes named
 * definition elements, and ParseDescendantNodes finds the elements that carry given reference
 * attributes. MatchAndAddElements and MatchAndMergeElements pair each referencing element with its
 * definition by attribute value and copy the definition into it. Duplicate definition names and
 * unknown references raise InvalidConfigurationException carrying the offending element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Configuration.Generator.Exceptions;

namespace Configuration.Generator
{
    public class ConfigurationFormatter : IConfigurationFormatter
    {
        /// <summary>
        /// Indexes the direct children named arrayElementName by their keyAttribute value; deeper
        /// elements are ignored.
        /// </summary>
        public Dictionary<string, XElement> ParseChildrenToDictionary(
            XElement rootElement,
            string arrayElementName,
            string keyAttribute)
        {
            var childs = rootElement.Elements(arrayElementName);

            var childCollection = new Dictionary<string, XElement>();

            foreach (var child in childs)
            {
                var attributeValue = (string)child.Attribute(keyAttribute);

                try
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, which is turned
                    // into a configuration error naming the element. So two <ListConfiguration
                    // Name="A"> children stop parsing.
                    childCollection.Add(attributeValue, child);
                }
                catch (System.ArgumentException)
                {
                    throw new InvalidConfigurationException(
                        $@"Element '{arrayElementName}' with attribute '{keyAttribute}=""{attributeValue}""' is a duplicate.",
                        child);
                }
            }

            return childCollection;
        }

        /// <summary>
        /// The strings name attributes. Each descendant is added, in document order, to the list of
        /// every listed attribute it carries, so an element with both List and SourceBindToList
        /// appears in two lists.
        /// </summary>
        public Dictionary<string, List<XElement>> ParseDescendantNodes(
            XElement rootElement, params string[] requiredAttributes)
        {
            // Every requested name gets an empty list up front, so callers can index the result by
            // any requested name. A name repeated in the arguments makes ToDictionary throw.
            var descendantNodes = requiredAttributes.ToDictionary(attribute => attribute, attribute => new List<XElement>());

            foreach (var descendant in rootElement.Descendants())
            {
                for (var i = 0; i < requiredAttributes.Length; i++)
                {
                    var requiredAttribute = requiredAttributes[i];

                    if (descendant.Attribute(requiredAttribute) != null)
                    {
                        if (descendantNodes.TryGetValue(requiredAttribute, out var neededReferenceElements))
                        {
                            neededReferenceElements.Add(descendant);
                        }
                        else
                        {
                            descendantNodes.Add(requiredAttribute, new List<XElement> { descendant });
                        }
                    }
                }
            }

            return descendantNodes;
        }

        /// <summary>
        /// Appends to each subject element the definition whose key equals that element's
        /// attributeName value.
        /// </summary>
        public void MatchAndAddElements(
            ICollection<XElement> subjectCollection,
            Dictionary<string, XElement> searchDictionary,
            string attributeName)
        {
            foreach (var item in subjectCollection.ToList())
            {
                var key = (string)item.Attribute(attributeName);
                if (!searchDictionary.TryGetValue(key, out var itemCandidate))
                {
                    throw new InvalidConfigurationException(
                        $"Control specifies a non existent collection/list. {attributeName}=\"{key}\".", item);
                }

                // The definition stays parented by its source root, so LINQ to XML adds a copy,
                // and the same definition can be attached to any number of elements.
                item.Add(itemCandidate);
            }
        }

        /// <summary>
        /// Like MatchAndAddElements, but merges the definition's first child node into the subject
        /// instead of nesting the whole definition.
        /// </summary>
        public void MatchAndMergeElements(
            ICollection<XElement> subjectCollection,
            Dictionary<string, XElement> searchDictionary,
            string attributeName)
        {
            foreach (var item in subjectCollection.ToList())
            {
                var key = (string)item.Attribute(attributeName);
                if (!searchDictionary.TryGetValue(key, out var itemCandidate))
                {
                    throw new InvalidConfigurationException(
                        $"Control specifies a non existent collection/list. {attributeName}=\"{key}\".", item);
                }

                // Reparsing the first child's markup gives a detached copy, so the Default edits
                // in AddChilds never reach the shared definition. That first node must be an
                // element for Parse to succeed.
                var validItem = XElement.Parse(itemCandidate.FirstNode.ToString());

                AddAttributes(item, validItem);
                AddChilds(item, validItem);
            }
        }

        /// <summary>
        /// Appends copies of the template's child elements after the control's own children. When
        /// the control has a DefaultText, each Text child first gets its Default attribute set or
        /// overwritten with that value.
        /// </summary>
        private static void AddChilds(XElement collectionControl, XElement child)
        {
            foreach (var childChild in child.Elements())
            {
                if (collectionControl.Attribute("DefaultText") != null && childChild.Name == "Text")
                {
                    if (childChild.Attribute("Default") == null)
                    {
                        childChild.Add(new XAttribute("Default", collectionControl.Attribute("DefaultText").Value));
                    }
                    else
                    {
                        childChild.Attribute("Default").Value = collectionControl.Attribute("DefaultText").Value;
                    }
                }

                collectionControl.Add(childChild);
            }
        }

        /// <summary>
        /// Copies only attributes the target lacks, so values already on the control win: a control
        /// with Width="5" keeps it even if the template has Width="10".
        /// </summary>
        private static void AddAttributes(XElement targetElement, XElement childElement)
        {
            foreach (var childAttribute in childElement.Attributes())
            {
                if (targetElement.Attribute(childAttribute.Name) == null)
                {
                    targetElement.Add(childAttribute);
                }
            }
        }
    }
}
