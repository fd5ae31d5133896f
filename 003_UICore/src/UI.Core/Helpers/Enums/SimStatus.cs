/*
 * Maps raw SIM status strings to shared instances with localized display text. Each static field
 * registers itself in a dictionary keyed by its raw string during type initialization, and the
 * explicit string cast looks instances up there. Status text received as a string therefore
 * becomes one of these six objects.
 */
using System;
using System.Collections.Generic;
using Teltonika.Wpf.Localization;

namespace UI.Core.Helpers
{
    public sealed class SimStatus
    {
        /// <summary>
        /// This must stay declared above the status fields, because static initializers run in text
        /// order and the constructor writes into this dictionary.
        /// </summary>
        private static readonly Dictionary<string, SimStatus> Instance = new Dictionary<string, SimStatus>();

        public static readonly SimStatus Absent = new SimStatus("ABSENT", LanguageDictionary.Current.Translate<string>("SimStatus.not_present", null, "Not present"));
        public static readonly SimStatus Init = new SimStatus("INIT", LanguageDictionary.Current.Translate<string>("SimStatus.initializing", null, "Initializing"));
        public static readonly SimStatus PinNeed = new SimStatus("NEED PIN", LanguageDictionary.Current.Translate<string>("SimStatus.requirePIN", null, "Require PIN"));
        public static readonly SimStatus Entering = new SimStatus("ENTERING", LanguageDictionary.Current.Translate<string>("SimStatus.enteringPIN", null, "Entering PIN"));
        public static readonly SimStatus Working = new SimStatus("WORKING", LanguageDictionary.Current.Translate<string>("SimStatus.ready", null, "Ready"));
        public static readonly SimStatus PukNeed = new SimStatus("NEED PUK", LanguageDictionary.Current.Translate<string>("SimStatus.requirePUK", null, "Require PUK"));

        private readonly string _readable;
        private SimStatus(string name, string readable = null)
        {
            // The display text falls back to the raw name when the translation is null or empty.
            _readable = string.IsNullOrEmpty(readable) ? name : readable;
            Instance[name] = this;
        }

        public override string ToString()
        {
            return _readable;
        }

        public static explicit operator SimStatus(string str)
        {
            // The lookup is exact and case-sensitive, and an unknown string throws
            // InvalidCastException.
            if (Instance.TryGetValue(str, out SimStatus result))
            {
                return result;
            }

            throw new InvalidCastException();
        }
    }
}
