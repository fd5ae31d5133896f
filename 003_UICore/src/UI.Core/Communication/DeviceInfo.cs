/*
 * Builds a read-only snapshot of a device's identity, versions, SIM state and feature flags from
 * key/value response pairs. The constructor first filters the pairs into printable values keyed by
 * integer, then derives the subset of values that parse as integers. It walks the integer set for
 * numeric and flag properties, then the string set for versions, identifiers and feature blobs.
 * Keys that neither switch handles are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SerialPortWrapper;
using UI.Core.Helpers;

namespace UI.Core.Communication
{
    public class DeviceInfo
    {
        public string HwVersion { get; }

        public string Imei { get; }

        public Version ConfigurationVersion { get; }

        public Version FirmwareVersion { get; }

        public string FirmwareRevision { get; }

        public int ActiveSim { get; }

        public string Sim1Status { get; }

        public string Sim2Status { get; }

        public int ActiveSimRetryLeft { get; }

        public bool InfoAvailable { get; }

        public bool KeywordSupported { get; }

        public bool Authorized { get; }

        public bool ActiveSimLockEnabled { get; }

        public bool ReadRecordsEnabled { get; }

        public int SpecId { get; }

        public Configuration.Generator.FwHwFeatures FwHwFeatures { get; }

        public Configuration.Generator.HardwareInformation HardwareInformation { get; }

        /// <summary>
        /// Needs both SIM status strings, so a reply without keys 5 and 6 is invalid even when
        /// InfoAvailable is true.
        /// </summary>
        public bool Valid => !string.IsNullOrEmpty(Sim1Status) && !string.IsNullOrEmpty(Sim2Status);

        public bool SupportXimMinification { get; }

        public string BlueFirmwareVersion { get; set; }

        public DeviceInfo(IEnumerable<ResponseValue> responseValues)
        {
            // A null input leaves every property at its default: InfoAvailable is false, SpecId is
            // 0, and FwHwFeatures, HardwareInformation and BlueFirmwareVersion are null.
            if (responseValues == null)
                return;

            FwHwFeatures = new Configuration.Generator.FwHwFeatures();
            HardwareInformation = new Configuration.Generator.HardwareInformation();
            InfoAvailable = true;
            SpecId = 1;
            // SpecId keeps 1 unless the reply has key 11. BlueFirmwareVersion is never read from
            // the reply, so it stays "-" until something uses its public setter.
            BlueFirmwareVersion = "-";

            Dictionary<int, string> validValues = GetValidValues(responseValues);
            // A numeric value lands in both dictionaries. For example, key "4" with value "2" sets
            // ActiveSim to 2 here, and the string switch then ignores it.
            Dictionary<int, int> intValues = GetIntValues(validValues);

            foreach (var pair in intValues)
            {
                switch (pair.Key)
                {
                    case 4:
                        ActiveSim = pair.Value;
                        break;
                    case 7:
                        ActiveSimRetryLeft = pair.Value;
                        break;
                    case 8:
                        // Any integer value under key 8 marks keywords as supported, but only the
                        // value 1 sets Authorized. So 0 gives supported and not authorized.
                        KeywordSupported = true;
                        Authorized = pair.Value.Equals(1);
                        break;
                    case 9:
                        ActiveSimLockEnabled = pair.Value.Equals(1);
                        break;
                    case 10:
                        ReadRecordsEnabled = pair.Value.Equals(1);
                        break;
                    case 11:
                        SpecId = pair.Value;
                        break;
                    case 16:
                        SupportXimMinification = pair.Value.Equals(1);
                        break;
                }
            }

            foreach (var pair in validValues)
            {
                switch (pair.Key)
                {
                    case 0:
                        // Both new Version and Version.Parse throw on a malformed string such as
                        // "abc", so a bad value under key 0 or 1 fails the whole constructor.
                        FirmwareVersion = new Version(pair.Value);
                        break;
                    case 1:
                        ConfigurationVersion = Version.Parse(pair.Value);
                        break;
                    case 2:
                        HwVersion = pair.Value;
                        break;
                    case 3:
                        Imei = pair.Value;
                        break;
                    case 5:
                        Sim1Status = pair.Value;
                        break;
                    case 6:
                        Sim2Status = pair.Value;
                        break;
                    case 12:
                        // A mask that does not parse as an unsigned 64-bit number is skipped, and
                        // FwHwFeatures stays as freshly created.
                        if (ulong.TryParse(pair.Value, out ulong result))
                        {
                            FwHwFeatures.Set(result);
                        }
                        break;
                    case 13:
                        FirmwareRevision = pair.Value;
                        break;
                    case 14:
                        // Empty segments are dropped, so "A:B::C" passes the three items A, B and
                        // C.
                        string[] items = pair.Value.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                        HardwareInformation.Set(items);
                        break;
                }
            }
        }

        private Dictionary<int, string> GetValidValues(IEnumerable<ResponseValue> responseValues)
        {
            // Keeps a pair only when its value is non-null and fully printable and its key text
            // parses as an int. ToDictionary throws if two keys parse to the same number, such as
            // "1" and "01".
            Dictionary<int, string> validValues = responseValues
                .Where(r => r.Value != null)
                .Where(r => r.Value.ToString().All(AsciiHelper.IsPrintableCharacter))
                .Where(r => int.TryParse(r.Key.ToString(), out int _))
                .ToDictionary(k => int.Parse(k.Key.ToString()), v => v.Value.ToString());

            return validValues;
        }

        private Dictionary<int, int> GetIntValues(Dictionary<int, string> responseValues)
        {
            Dictionary<int, int> intValues = responseValues
                .Where(v => int.TryParse(v.Value.ToString(), out int _))
                .ToDictionary(k => int.Parse(k.Key.ToString()), v => int.Parse(v.Value.ToString()));

            return intValues;
        }
    }
}
