/*
 * Thin wrappers over LINQ to XML that read direct child elements and typed attributes. Strict
 * methods throw InvalidConfigurationException carrying the element when an attribute is absent or
 * does not parse. Loose methods return null for an absent attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Configuration.Generator.Exceptions;

namespace Configuration.Generator.Factories
{
    public class XElementParser : IXElementParser
    {
        public List<XElement> ParseElements(XElement element, string elementName)
        {
            // Returns an empty list, not null, when no child matches.
            return element.Elements(elementName).ToList();
        }

        public List<XElement> ParseElementsElements(XElement element, string firstChildName, string secondChildName)
        {
            // Results are flattened across every first-level match: two Add blocks with three
            // Items each give six elements.
            return element.Elements(firstChildName).Elements(secondChildName).ToList();
        }

        public Version ParseVersionStrict(XElement element, string versionAttribute)
        {
            // Casting an XAttribute to string returns null for a missing attribute, and that null
            // triggers the throw.
            var versionString = (string)element.Attribute(versionAttribute) ?? throw new InvalidConfigurationException($"Attribute '{versionAttribute}' is not specified for the element.", element);

            // Version.TryParse needs two to four numeric parts: 1 fails, while 1.2 passes with
            // Build and Revision left at -1.
            if (!Version.TryParse(versionString, out var version))
            {
                throw new InvalidConfigurationException($"Failed to parse '{versionAttribute}' attribute. Value '{versionString}' is not of type Version.", element);
            }

            return version;
        }

        public Version ParseVersionLoose(XElement element, string versionAttribute)
        {
            var versionString = (string)element.Attribute(versionAttribute);
            if (versionString == null)
            {
                // Only a missing attribute gives null; an empty or malformed value still throws
                // below.
                return null;
            }

            if (!Version.TryParse(versionString, out var version))
            {
                throw new InvalidConfigurationException($"Failed to parse '{versionAttribute}' attribute. Value '{versionString}' is not of type Version.", element);
            }

            return version;
        }

        public int ParseIntStrict(XElement element, string attributeName)
        {
            var attributeValue = (string)element.Attribute(attributeName) ?? throw new InvalidConfigurationException("Attribute '" + attributeName + "' is not specified for the element.", element);

            // int.TryParse also fails on values outside the int range, such as 99999999999.
            if (!int.TryParse(attributeValue, out var value))
            {
                throw new InvalidConfigurationException($"Failed to parse '{attributeName}' int attribute.", element);
            }

            return value;
        }

        public string ParseAttributeLoose(XElement element, string attribute)
        {
            return (string) element.Attribute(attribute);
        }

        public string ParseAttributeStrict(XElement element, string attribute)
        {
            return (string) element.Attribute(attribute) ?? throw new InvalidConfigurationException($"Attribute '{attribute}' not specified for the element.", element);
        }
    }
}
