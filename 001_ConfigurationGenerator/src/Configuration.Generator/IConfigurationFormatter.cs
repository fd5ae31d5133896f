/*
 * Declares four XML helpers. Two build dictionaries from an element tree: one maps a string key to
 * a single element, the other to a list of elements. The other two take a collection, a
 * string-keyed element dictionary and an attribute name, and return nothing.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Configuration.Generator
{
    public interface IConfigurationFormatter
    {
        Dictionary<string, XElement> ParseChildrenToDictionary(XElement rootElement, string arrayElementName, string keyAttribute);
        Dictionary<string, List<XElement>> ParseDescendantNodes(XElement rootElement, params string[] requiredAttributes);
        void MatchAndAddElements(ICollection<XElement> subjectCollection, Dictionary<string, XElement> searchDictionary, string attributeName);
        void MatchAndMergeElements(ICollection<XElement> subjectCollection, Dictionary<string, XElement> searchDictionary, string attributeName);
    }
}
