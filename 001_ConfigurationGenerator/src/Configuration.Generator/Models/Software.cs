/*
 * Model of one software version with its own item lists, hardware entries and specs. Version and
 * DiffFor are typed System.Version properties that the serializer ignores. Their setters write the
 * matching string attributes, so the XML form stays in step with the typed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Configuration.Generator.Models
{
    public class Software : ItemHolder, ISoftware
    {
        private Version _diffFor;
        private Version _version;

        public Software(XElement element, List<XElement> addItems, List<XElement> removeItems,
            List<XElement> modifyItems) : base(element, addItems, removeItems, modifyItems)
        {
        }

        public Software()
        {
        }

        [XmlAttribute(AttributeName = "Version")]
        public string VersionString { get; set; }

        [XmlAttribute(AttributeName = "DiffFor")]
        public string DiffForString { get; set; }

        [XmlElement(ElementName = "Spec")]
        public List<Spec> Specs { get; set; }

        [XmlElement(ElementName = "Hardware")]
        public List<Hardware> Hardwares { get; set; }

        [XmlAttribute]
        public string Title { get; set; }

        [XmlIgnore]
        public Version Version
        {
            get => _version;
            set
            {
                _version = value;
                // The sync runs one way only: assigning VersionString directly, as deserialization
                // does, leaves Version unset.
                VersionString = _version != null ? _version.ToString() : string.Empty;
            }
        }

        [XmlIgnore]
        public Version DiffFor
        {
            get => _diffFor;
            set
            {
                _diffFor = value;
                DiffForString = _diffFor != null ? _diffFor.ToString() : string.Empty;
            }
        }

        public bool HasDiffFor => DiffFor != null;

        /// <summary>
        /// Scans the hardware in list order and returns the first entry whose expanded Versions
        /// contain the exact string, so HW:2 matches an entry built from HW:[1-3]. Hardwares and
        /// each entry's Versions must be non-null.
        /// </summary>
        public bool TryGetHardware(string hardwareVersion, out IHardware hardware)
        {
            foreach (var hw in Hardwares)
            {
                if (hw.Versions.Contains(hardwareVersion))
                {
                    hardware = hw;
                    return true;
                }
            }

            hardware = null;
            return false;
        }
    }
}
