/*
 * Declares helpers for reading an XML element. They return the named children, the children of
 * named children, and version, integer and string attributes. The version and string readers each
 * come in a strict and a loose form.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Configuration.Generator.Factories
{
    public interface IXElementParser
    {
        List<XElement> ParseElements(XElement element, string elementName);
        List<XElement> ParseElementsElements(XElement element, string firstChildName, string secondChildName);
        Version ParseVersionStrict(XElement element, string versionAttribute);
        Version ParseVersionLoose(XElement element, string versionAttribute);
        int ParseIntStrict(XElement element, string attributeName);
        string ParseAttributeLoose(XElement element, string attribute);
        string ParseAttributeStrict(XElement element, string attribute);
    }
}
