/*
 * Declares a parsed software: its version, its add, remove and modify items, its specs and
 * hardwares, and lookup of one hardware by version string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Configuration.Generator
{
    public interface ISoftware
    {
        Version Version { get; }
        List<XElement> AddItems { get; }
        List<XElement> RemoveItems { get; }
        List<XElement> ModifyItems { get; }
        List<Models.Spec> Specs { get; }
        List<Models.Hardware> Hardwares { get; }
        bool TryGetHardware(string hardwareVersion, out IHardware hardware);
    }
}
