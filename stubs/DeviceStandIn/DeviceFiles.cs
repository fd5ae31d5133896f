// Part of the stand-in for the FMB tracker (see Program.cs): the files kept on the device (dumps, certificates, uploads).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    // The device's files: dumps, certificates and files on the SD card, with one download and one upload at a time.
    internal sealed class DeviceFiles
    {
        private const int ChunkSize = 512;
        private const string DumpFolder = "/dump/";
        private const string SdFolder = "/sd/";
        private const int Space = 64 * 1024;

        private readonly Dictionary<string, (byte[] Content, uint Time)> _files = new Dictionary<string, (byte[] Content, uint Time)>
        {
            { DumpFolder + "crash_01.bin", (Enumerable.Range(0, 700).Select(x => (byte)x).ToArray(), 1700000000) },
            { "/cert/root.pem", (Encoding.ASCII.GetBytes("-----BEGIN CERTIFICATE-----\nROOT\n-----END CERTIFICATE-----\n"), 1700000100) },
            { SdFolder + "trip.csv", (Encoding.ASCII.GetBytes("time;speed\n0;0\n60;50\n"), 1700000200) }
        };

        private byte[] _download = new byte[0];
        private Upload _upload;

        public byte PacketsBeforeAck => 4;

        public int ChunkCount => (_download.Length + ChunkSize - 1) / ChunkSize;

        public bool Exists(string path) => _files.ContainsKey(path);

        public byte[] Content(string path) => _files[path].Content;

        public uint Time(string path) => _files[path].Time;

        public string CertificatePath(byte download)
        {
            switch (download)
            {
                case 2:
                    return "/cert/root.pem";
                case 3:
                    return "/cert/device.pem";
                default:
                    return "/cert/device.key";
            }
        }

        // The dump folder, then its files: [type: 1 folder, 0 file][size u32][name].
        public IList<byte[]> DumpList()
        {
            return new[] { Item(1, 0, DumpFolder) }
                .Concat(_files.Where(x => x.Key.StartsWith(DumpFolder)).Select(x => Item(0, x.Value.Content.Length, x.Key.Substring(DumpFolder.Length))))
                .ToList();
        }

        public bool StartDownload(string path)
        {
            if (!Exists(path))
            {
                return false;
            }

            _download = Content(path);
            return true;
        }

        // [chunk number u32, from 1][data]
        public byte[] Chunk(int number)
        {
            return Tracker.Int32(number).Concat(_download.Skip((number - 1) * ChunkSize).Take(ChunkSize)).ToArray();
        }

        public byte StartUpload(string path, uint size, uint packets, ushort packetSize, ushort crc)
        {
            if (Exists(path))
            {
                return 2;
            }

            if (packetSize == 0 || packets != Math.Max(1, (size + packetSize - 1) / packetSize))
            {
                return 5;
            }

            if (size > Space - _files.Values.Sum(x => x.Content.Length))
            {
                return 6;
            }

            _upload = new Upload(path, new byte[size], packets, packetSize, crc);
            return 0;
        }

        // A data packet [packet number int32][data]; the acknowledgement when one is due, else null.
        public byte[] Packet(byte[] payload)
        {
            const byte ok = 0, ack = 1, nack = 2, dataError = 3;
            if (_upload == null)
            {
                return new[] { dataError }.Concat(payload.Take(4)).ToArray();
            }

            int number = BitConverter.ToInt32(Tracker.BigEndian(payload.Take(4).ToArray()), 0);
            if (number >= 1 && number <= _upload.Packets)
            {
                Array.Copy(payload, 4, _upload.Content, (number - 1) * _upload.PacketSize, Math.Min(payload.Length - 4, _upload.Content.Length - (number - 1) * _upload.PacketSize));
                _upload.Received.Add(number);
            }

            if (number != _upload.Packets && number % PacketsBeforeAck != 0)
            {
                return null;
            }

            int missing = Enumerable.Range(1, number).FirstOrDefault(x => !_upload.Received.Contains(x));
            if (missing != 0)
            {
                return new[] { nack }.Concat(Tracker.Int32(missing)).ToArray();
            }

            if (number != _upload.Packets)
            {
                return new[] { ack }.Concat(Tracker.Int32(number)).ToArray();
            }

            var upload = _upload;
            _upload = null;
            if (Tracker.Crc16(upload.Content) != upload.Crc)
            {
                return new[] { dataError }.Concat(Tracker.Int32(number)).ToArray();
            }

            _files[upload.Path] = (upload.Content, (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
            return new[] { ok }.Concat(Tracker.Int32(number)).ToArray();
        }

        public bool Remove(string path) => _files.Remove(path);

        public void FormatSd()
        {
            foreach (string path in _files.Keys.Where(x => x.StartsWith(SdFolder)).ToList())
            {
                _files.Remove(path);
            }
        }

        private static byte[] Item(byte type, int size, string name)
        {
            return new[] { type }.Concat(Tracker.Int32(size)).Concat(Encoding.ASCII.GetBytes(name)).ToArray();
        }

        private sealed class Upload
        {
            public Upload(string path, byte[] content, uint packets, ushort packetSize, ushort crc)
            {
                Path = path;
                Content = content;
                Packets = packets;
                PacketSize = packetSize;
                Crc = crc;
            }

            public string Path { get; }

            public byte[] Content { get; }

            public uint Packets { get; }

            public ushort PacketSize { get; }

            public ushort Crc { get; }

            public HashSet<int> Received { get; } = new HashSet<int>();
        }
    }
}
