// Part of the stand-in for the FMB tracker (see Program.cs): the device's own state of info fields, parameters, keyword, SIM and status values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    // What the stand-in tracker knows and keeps between commands.
    internal sealed class State
    {
        private const int Retries = 5;
        private const string Imei = "352093081234567";
        private const string Pin = "1234";
        private const string BtPin = "1234";
        private const string IccidActivationCode = "ACT-4711";

        private static readonly Dictionary<int, string> DefaultParameters = new Dictionary<int, string>
        {
            { 101, "0" }, { 102, "FMB" }, { 103, "1" }, { 104, "0" }, { 105, "0" }, { 106, "0" },
            { 107, "5" }, { 108, "1" }, { 109, "nested" }, { 110, "0" }, { 111, "0" }
        };

        private static readonly Dictionary<string, string> NearbyBluetooth = new Dictionary<string, string>
        {
            { "A1B2C3D4E5F6", "Phone" }, { "0A0B0C0D0E0F", "Headset" }
        };

        private static readonly string[] NearbyLocks = { "AABBCCDDEEFF" };

        private readonly string[] _simStatus = { "WORKING", "ABSENT" };
        private readonly uint[] _counters = { 5120, 2048, 3, 1 };
        private readonly Dictionary<string, string> _discovered = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _paired = new Dictionary<string, string>();
        private readonly Dictionary<byte, string> _lockPasswords = new Dictionary<byte, string>();
        private string _pin = Pin;
        private int _activeSim = 1;
        private bool _scanning;
        private int _pairingState;
        private string _pairingAddress;
        private int _programNumberRequests;

        public State()
        {
            ResetParameters();
        }

        public string BlueNrgVersion => "1.4.2";

        public string UnlockCode => "5A3C91E7";

        public byte[] SimLockCode => new byte[] { 0x12, 0x34, 0xAB, 0xCD };

        public SortedDictionary<int, string> Parameters { get; } = new SortedDictionary<int, string>();

        public string Keyword { get; private set; }

        public bool Authorized { get; set; }

        public bool Open => Keyword == null || Authorized;

        public bool Locked { get; private set; }

        public int RetriesLeft { get; private set; } = Retries;

        public List<byte[]> Records { get; } = Enumerable.Range(0, 3).Select(Record).ToList();

        public int RecordsRead { get; set; }

        public byte[] LlsSensors => new byte[] { 1, 2 };

        public byte[] DallasSensors => new byte[] { 0x28, 0xFF, 0x4C, 0x21, 0x61, 0x16, 0x03, 0x5A };

        public ulong[] LoginIds => new ulong[] { 0x0000_0012_3456_789A, 0x0000_00AB_CDEF_0123 };

        public List<BleDevice> BleDevices { get; } = new List<BleDevice>
        {
            new BleDevice(new byte[] { 0x7C, 0xEC, 0x79, 0x01, 0x02, 0x03 }, -60, "EYE SENSOR", "0000180f-0000-1000-8000-00805f9b34fb", "0000181a-0000-1000-8000-00805f9b34fb"),
            new BleDevice(new byte[] { 0x7C, 0xEC, 0x79, 0x04, 0x05, 0x06 }, -75, "EYE BEACON", "0000180a-0000-1000-8000-00805f9b34fb")
        };

        public Dictionary<byte, byte> Douts { get; } = new Dictionary<byte, byte> { { 1, 0 }, { 2, 0 } };

        public int AccSeconds { get; set; }

        public DateTime AccStarted { get; set; }

        public Dictionary<short, long> SingleParameters { get; } = new Dictionary<short, long>
        {
            // status transfer protocol features: every feature the configurator knows
            { 0x0310, 0x0000_0000_07A3_EF1F }
        };

        public byte IccidBindStatus { get; private set; }

        public DeviceFiles Files { get; } = new DeviceFiles();

        public IEnumerable<KeyValuePair<int, string>> Info()
        {
            // The info fields are fixed strings apart from the active SIM, the two SIM statuses
            // and the authorized flag, whereas a real tracker reports its own firmware, hardware
            // and IMEI.
            return new Dictionary<int, string>
            {
                { 0, "03.27.07" }, { 1, "1.1.0" }, { 2, "FMB920-X" }, { 3, Imei }, { 4, _activeSim.ToString() },
                { 5, _simStatus[0] }, { 6, _simStatus[1] }, { 7, "3" }, { 8, Open ? "1" : "0" },
                { 9, "0" }, { 10, "1" }, { 11, "1" }, { 12, (1UL << 14).ToString() }, { 13, "Rev.5" }, { 14, "ble:can" }, { 16, "0" }
            };
        }

        public void ResetParameters()
        {
            Parameters.Clear();
            foreach (var parameter in DefaultParameters)
            {
                Parameters.Add(parameter.Key, parameter.Value);
            }
        }

        public int SetParameters(string items)
        {
            if (!Open)
            {
                return 0;
            }

            int applied = 0;
            foreach (string item in items.Split(';'))
            {
                int separator = item.IndexOf(':');
                if (separator > 0 && int.TryParse(item.Substring(0, separator), out int id) && Parameters.ContainsKey(id))
                {
                    Parameters[id] = item.Substring(separator + 1);
                    applied++;
                }
            }

            return applied;
        }

        public bool Security(string command, string[] arguments)
        {
            string first = arguments[0];
            string second = arguments.Length > 1 ? arguments[1] : null;
            switch (command)
            {
                case ":sec_status":
                    return true;
                case ":sec_login":
                    if (Locked || Keyword == null)
                    {
                        return false;
                    }

                    if (first == Keyword)
                    {
                        Authorized = true;
                        RetriesLeft = Retries;
                        return true;
                    }

                    RetriesLeft--;
                    Locked = RetriesLeft == 0;
                    return false;
                case ":sec_setkey":
                    if (Keyword != null || first.Length == 0 || first != second)
                    {
                        return false;
                    }

                    Keyword = first;
                    Authorized = true;
                    return true;
                case ":sec_changekey":
                    if (Keyword == null || Locked || first.Length == 0 || second != Keyword)
                    {
                        return false;
                    }

                    Keyword = first;
                    return true;
                case ":sec_removekey":
                    if (Keyword == null || !Authorized)
                    {
                        return false;
                    }

                    Keyword = null;
                    return true;
                case ":sec_unlock":
                    if (first != UnlockCode)
                    {
                        return false;
                    }

                    Keyword = null;
                    Locked = false;
                    RetriesLeft = Retries;
                    return true;
                default:
                    return false;
            }
        }

        public int PinOperation(string[] arguments)
        {
            string current = arguments.Length > 1 ? arguments[1] : string.Empty;
            string next = arguments.Length > 2 ? arguments[2] : string.Empty;
            if (!int.TryParse(arguments[0], out int operation) || operation < 0 || operation > 4)
            {
                return 1;
            }

            if (operation == 4)
            {
                _activeSim = 3 - _activeSim;
                return 0;
            }

            if (operation == 2 && (next.Length < 4 || next.Length > 8 || !next.All(char.IsDigit)))
            {
                return 1;
            }

            if (current != _pin)
            {
                return 3;
            }

            if (operation == 2)
            {
                _pin = next;
            }

            if (operation == 3)
            {
                _simStatus[_activeSim - 1] = "WORKING";
            }

            return 0;
        }

        public string Bluetooth(string[] arguments)
        {
            string parameter = arguments.Length > 2 ? arguments[2] : null;
            switch (arguments[0] + "," + arguments[1])
            {
                case "0,0":
                    _scanning = false;
                    return "1";
                case "0,1":
                    _scanning = true;
                    foreach (var device in NearbyBluetooth)
                    {
                        _discovered[device.Key] = device.Value;
                    }

                    return "1";
                case "0,2":
                    return _scanning ? "1" : "0";
                case "0,3":
                    return parameter != null ? "1" : "0";
                case "1,0":
                    return List(_discovered);
                case "1,1":
                    return List(_paired);
                case "1,2":
                    _paired.Clear();
                    return "1";
                case "1,3":
                    return parameter != null && _paired.Remove(parameter) ? "1" : "0";
                case "2,0":
                    return _pairingState.ToString();
                case "2,1":
                    if (parameter == null || !_discovered.ContainsKey(parameter))
                    {
                        return "0";
                    }

                    _pairingAddress = parameter;
                    _pairingState = 1;
                    return "1";
                case "2,2":
                    if (_pairingState != 1 || parameter != BtPin)
                    {
                        return "0";
                    }

                    _paired[_pairingAddress] = _discovered[_pairingAddress];
                    _pairingState = 2;
                    return "1";
                default:
                    return "0";
            }
        }

        // The status elements, one list per frame, by the status command that asks for them.
        public List<List<KeyValuePair<uint, object>>> Status(ushort commandId)
        {
            switch (commandId)
            {
                case 0x0002:
                    return new List<List<KeyValuePair<uint, object>>>
                    {
                        Elements((1, (byte)3), (2, (byte)9), (3, "24602")),
                        Elements((10, _counters[0]), (11, _counters[1]), (12, _counters[2]), (13, _counters[3]))
                    };
                case 0x0022:
                    return new List<List<KeyValuePair<uint, object>>> { BaseIo() };
                case 0x0024:
                    return new List<List<KeyValuePair<uint, object>>> { Elements((30, (byte)0), (31, (byte)35), (36, (ushort)850)) };
                case 0x0026:
                    return new List<List<KeyValuePair<uint, object>>> { Elements((81, (byte)0), (85, (ushort)0), (87, (uint)123456)) };
                default:
                    return new List<List<KeyValuePair<uint, object>>>();
            }
        }

        // The extended status groups the device has, by group bit.
        public Dictionary<int, List<KeyValuePair<uint, object>>> ExtendedStatus()
        {
            return new Dictionary<int, List<KeyValuePair<uint, object>>>
            {
                { 0, Elements((0x0001, "03.27.07"), (0x0002, Imei)) },
                { 1, Elements((0x0101, (byte)3), (0x0102, (byte)9)) },
                { 2, Elements((0x0201, "24602"), (0x0202, (byte)4)) },
                { 3, BaseIo() },
                { 4, Status(0x0024)[0] },
                { 5, Status(0x0026)[0] }
            };
        }

        public void ResetCounter(int index)
        {
            _counters[index] = 0;
        }

        public IList<byte[]> AccFrames()
        {
            const int samplesPerSecond = 25;
            long start = (long)(AccStarted - new DateTime(1970, 1, 1)).TotalSeconds;
            return Enumerable.Range(0, AccSeconds)
                .Select(second => Tracker.Int64(start + second)
                    .Concat(Enumerable.Range(0, samplesPerSecond).SelectMany(sample =>
                        Tracker.Int16((short)(second * samplesPerSecond + sample)).Concat(Tracker.Int16((short)-sample)).Concat(Tracker.Int16(1000))))
                    .ToArray())
                .ToList();
        }

        public byte[] NextProgramNumbers()
        {
            switch (_programNumberRequests++ % 3)
            {
                case 0:
                    return new byte[] { 1 };
                case 1:
                    return new byte[] { 2 };
                default:
                    return new byte[] { 0x01, 0x01, 0x02, 0x03, 0xFF, 0xFF };
            }
        }

        public byte Iccid(bool bind, string code)
        {
            if (code != IccidActivationCode)
            {
                return 1;
            }

            IccidBindStatus = bind ? (byte)2 : (byte)0;
            return 0;
        }

        public byte Lock(ushort commandId, byte[] payload)
        {
            const byte ok = 0x10, notDiscovered = 1, noResponse = 2, invalidPassword = 3;
            byte number = payload[0];
            if (commandId == 0x0066)
            {
                if (!NearbyLocks.Contains(Encoding.ASCII.GetString(payload, 2, payload.Length - 2)))
                {
                    return notDiscovered;
                }

                _lockPasswords[number] = "000000";
                return ok;
            }

            if (!_lockPasswords.TryGetValue(number, out string password))
            {
                return noResponse;
            }

            if (commandId == 0x0064)
            {
                string passwords = Encoding.ASCII.GetString(payload, 1, payload.Length - 1);
                if (!passwords.StartsWith(password) || passwords.Length == password.Length)
                {
                    return invalidPassword;
                }

                _lockPasswords[number] = passwords.Substring(password.Length);
            }

            return ok;
        }

        private List<KeyValuePair<uint, object>> BaseIo()
        {
            return Elements((1, (byte)1), (9, (ushort)12000), (66, (ushort)12850), (67, (ushort)4100), (179, Douts[1]), (180, Douts[2]), (200, (byte)0));
        }

        private static List<KeyValuePair<uint, object>> Elements(params (uint Id, object Value)[] elements)
        {
            return elements.Select(x => new KeyValuePair<uint, object>(x.Id, x.Value)).ToList();
        }

        // One Codec-8 AVL record: 26-byte header, one 1-byte IO (239 ignition), one 2-byte IO (66 external voltage).
        private static byte[] Record(int index)
        {
            var header = new List<byte>();
            header.AddRange(Tracker.Int64(1700000000000L + index * 60000L));
            header.Add(0);
            header.AddRange(Tracker.Int32(254000000 + index * 1000));
            header.AddRange(Tracker.Int32(546000000 + index * 1000));
            header.AddRange(Tracker.Int16(120));
            header.AddRange(Tracker.Int16(90));
            header.Add(9);
            header.AddRange(Tracker.Int16(50));
            header.Add(0);
            header.Add(2);
            return header.Concat(new byte[] { 1, 239, 1 }).Concat(new byte[] { 1, 66 }).Concat(Tracker.Int16(12850)).Concat(new byte[] { 0, 0 }).ToArray();
        }

        private static string List(Dictionary<string, string> devices)
        {
            var slots = devices.Take(10).Select(x => x.Key + "," + x.Value)
                .Concat(Enumerable.Repeat("000000000000,", 10 - Math.Min(10, devices.Count)));
            return devices.Count + "," + string.Join(",", slots);
        }
    }

    internal sealed class BleDevice
    {
        public BleDevice(byte[] address, sbyte rssi, string name, params string[] services)
        {
            Address = address;
            Rssi = rssi;
            Name = name;
            Services = services.Select(x => x.Replace("-", "")).Select(x => Enumerable.Range(0, 16).Select(i => Convert.ToByte(x.Substring(i * 2, 2), 16)).ToArray()).ToList(); // as the UUID is written
        }

        public byte[] Address { get; }

        public sbyte Rssi { get; }

        public string Name { get; }

        public List<byte[]> Services { get; }
    }
}
