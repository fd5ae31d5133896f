/*
 * One conditional variant of a localized string: its inner text applies only to devices matching
 * its optional Hardware list, Version and SpecId, which LocalizationTextPicker checks through the
 * Has* flags.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Configuration.Generator.Interpreters;

namespace UI.Core.Localization
{
    public class Text
    {
        private static readonly Version DefaultVersion = new Version(0, 0);

        /// <summary>
        /// Resolved from ResourceLocator whenever a Text is constructed, including during XML
        /// deserialization.
        /// </summary>
        private readonly IHardwareVersionInterpreter _hardwareVersionInterpreter =
            ResourceLocator.GetInstance<IHardwareVersionInterpreter>();

        private Version _version;

        public Text()
        {
            // Empty by default, so HasHardware is false when the attribute is absent.
            Hardware = string.Empty;
        }

        [XmlAttribute]
        public string Hardware { get; set; }

        [XmlIgnore]
        public IEnumerable<string> HardwareVersions
        {
            get
            {
                if (string.IsNullOrEmpty(Hardware))
                {
                    return new List<string>();
                }

                return _hardwareVersionInterpreter.ParseHardwareVersions(Hardware);
            }
        }

        [XmlAttribute("Version")]
        public string VersionString { get; set; }

        [XmlAttribute("SpecId")]
        public int SpecDependant { get; set; }

        [XmlIgnore]
        public Version Version
        {
            get
            {
                if (_version != null)
                    return _version;
                // A parsed version is cached; a missing or unparsable string yields 0.0 each time,
                // which HasVersion treats as no version.
                if (Version.TryParse(VersionString, out var resultVersion))
                {
                    _version = resultVersion;

                    return _version;
                }

                return new Version(0, 0);
            }
        }

        [XmlText]
        public string Value { get; set; }

        public override string ToString()
        {
            return $"Hardware: {Hardware}, Version: {Version}, Spec: {SpecDependant}";
        }

        /// <summary>
        /// SpecId 0, the value when the attribute is absent, means no spec condition.
        /// </summary>
        public bool HasSpec => SpecDependant != default;

        public bool HasHardware => !string.IsNullOrEmpty(Hardware);

        public bool HasVersion => Version != DefaultVersion;
    }
}
