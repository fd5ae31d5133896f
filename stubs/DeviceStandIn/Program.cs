// Stand-in for the FMB tracker (the device itself is not rebuilt here). Started with the path of its end of a
// pseudo-terminal pair made by `socat -d -d pty,rawer,link=A pty,rawer,link=B`; the configurator opens the other end.
// It answers the text commands and the FMBX frames that UI.Core's ConnectionManager sends, from a small state of its own.
//
// ================================ REPLY FORMATS (UI.Core's parsers read exactly these) ================================
//
// TEXT. A command is ASCII ending in CR; an LF after the CR is ignored. Every reply line ends in CR alone (no LF).
//   .log:0                 -> "LOG:0\r"; the log lines stop.
//   .log:1                 -> no reply; a log line "[LOG] uptime {seconds} s\r" follows every 500 ms until .log:0 or
//                             :cfg_connect. The device starts with its log on.
//   :cfg_info:?            -> one burst, one line per field: "cfg_info:{n}:{value}\r" for n = 0..16 as DeviceInfo reads them
//                             (0 FW version, 1 configuration version, 2 HW version, 3 IMEI, 4 active SIM, 5/6 SIM1/SIM2 status,
//                             7 retries left, 8 authorized (1 while no keyword is set or it was entered), 9 active SIM lock,
//                             10 read records enabled, 11 spec id, 12 FwHwFeatures (decimal ulong, bit 14 = BlueNRG),
//                             13 FW revision, 14 hardware options joined by ':', 16 XIM minification). Values are printable ASCII.
//                             Other lines in the burst (log lines, when the log is on) are not info and are skipped.
//   @asset_send:asset info -> "<ASSET_INFO>{BlueNRG firmware version}\r"
//   @asset_transp_off      -> "ASSET TRANSPARENT MODE OFF\r"
//   .run_uart_boot_mode?   -> "<UPDATEFWST>:{d}\r", d one digit (0 = ready)
//   :cfg_connect           -> "<CFG_CONNECT>\r"
//   :cfg_disconnect, .reset -> no reply; an entered keyword must be entered again
//   :cfg_getcfg            -> "{id}:{value}\r" for every parameter, ascending id, then the bytes 17 1C 14 00 0D.
//                             The value is everything after the first ':'.
//   :cfg_setparam:{id}:{v};{id}:{v}... -> "<SETPARAM_RESULT>{n}\r", n = the number of items applied. Items with an id the
//                             device does not have are not applied; nothing is applied while a keyword is set and not entered.
//   :cfg_save              -> "<CFG_SAVE_RESULT>1\r"
//   :cfg_default           -> the parameters go back to their defaults; "<DEFAULT_CFG_END>\r"
//   :sec_status, :sec_login:{kw}, :sec_setkey:{kw},{repeat}, :sec_changekey:{new},{old}, :sec_removekey, :sec_unlock:{code}
//                          -> "<SECSTAT>{result},{secured},{authorized},{locked},{retries}\r", each 0/1 except retries (int);
//                             result 1 = the command was accepted; authorized 1 while no keyword is set or it was entered.
//                             Five wrong keywords lock the device; the unlock code opens it and removes the keyword.
//   :sec_getunlock         -> "<UNLCKCODE>:{code}\r"
//   :cfg_pin_op:{op},{current},{new} -> "<SIMPINOP>{op},{result}\r", result 0 success, 1 bad arguments, 3 operation error
//                             (op 0 disable PIN, 1 enable PIN, 2 change PIN, 3 enter PIN, 4 toggle active SIM).
//   :cfg_btcmd:{g},{s}[,{p}] -> "<BTCMDRES>{g},{s},{v}\r"; lists (1,0 discovered / 1,1 paired):
//                             "<BTCMDRES>1,{s},{count},{addr1},{name1},...,{addr10},{name10}\r", empty slots "000000000000,";
//                             0,2 scan state v = 1 running; 2,0 pairing state v = 0 idle, 1 waiting for PIN, 2 paired;
//                             others v = 1 done / 0 refused.
//
// FMBX FRAMES, both ways, big-endian:
//   "FMBX" | request id (4) | command id or response id (2) | payload length (2) | payload | CRC (2)
//   CRC-16/ARC (poly 0xA001 reflected, init 0) over request id .. payload. A request with a bad CRC gets no reply.
//   Every reply frame echoes the request id. Response id = command id + 1, and Ack = 0x0001.
//   "Ack(N)": an Ack frame whose payload is N as int32: the number of frames that follow for that request.
//   Status element: [id][type][value]; id uint16 (uint32 in extended status), value by type code:
//     0 u8, 1 i8, 2 u16, 3 i16, 4 u32, 5 i32, 6 u64, 7 i64, 8 string = [length u8][ASCII].
//   0x0002 status / 0x0022 IO / 0x0024 OBD / 0x0026 LVCAN -> Ack(N), N frames 0x0003 / 0x0023 / 0x0025 / 0x0027 of status elements
//   0x0102 extended status, payload 8-byte group mask -> Ack(N), one 0x0103 frame per requested group the device has
//                             (bit 0 device info, 1 GNSS, 2 GSM, 3 base IO, 4 OBD IO, 5 LVCAN IO), elements with uint32 ids
//   0x0004 / 6 / 8 / A reset counters, 0x000C format SD, 0x0032 stop acc -> one frame (id + 1), empty payload
//   0x0010 records count    -> Ack(1), 0x0011 [int64 total records]
//   0x0012 get records      -> 0x0011 [int16 read so far][int16 total], Ack(n), 0x0013 [n Codec-8 AVL records]; Ack(0) when none left
//   0x0015 remove read records -> Ack(0)
//   0x0016 LLS ids          -> 0x0017 [one address byte per sensor]
//   0x0036 Dallas ids       -> 0x0037 [8-byte id per sensor]
//   0x0018 BLE scan         -> Ack(N), N frames 0x0019 [address 6][rssi i8][name length u8][name ASCII]
//   0x001A BLE services [address 6] -> Ack(N), N frames 0x001B [service UUID 16, bytes as the UUID is written]
//   0x002E DOUT [id][state] -> 0x002F [id][state]
//   0x0030 start acc [seconds] -> 0x0031 [1] (one byte; 0 would be "failed to allocate memory")
//   0x0034 acc data         -> Ack(N), N frames 0x0035 [int64 Unix seconds][25 samples of X,Y,Z int16], 40 ms apart
//   0x0038 single parameter [int16 id] -> 0x0039 [int16 id][type 7][int64 value] (0x0310 = status protocol features)
//   0x0042 login list ids   -> 0x0043 [uint64 per id]
//   0x004A LVCAN program numbers -> 0x004B [1] scan started, then [2] in progress, then [uint16 per number, 0xFFFF = none]
//   0x0050 TSM check        -> 0x0051 [0] connected
//   0x0056 ICCID bind status -> 0x0057 [status: 0 none, 2 bound]; 0x0058 bind / 0x005A unlock [ASCII code] -> 0x0059 / 0x005B [0 ok / 1 failed]
//   0x005E SIM-lock unlock [code bytes] -> 0x005F [0] when the code is right, else [1]
//   0x0066 connect lock [lock#][type][MAC ASCII], 0x0060 lock status [lock#], 0x0062 unlock [lock#],
//   0x0064 password change [lock#][current ASCII][new ASCII] -> id + 1, [lock#][code], code 0x10 ok, 1 not discovered,
//                             2 no response (not connected), 3 invalid password
//   FILES: 0x0028 request, payload [command u8][parameters]; parameter = [id int16][type u8][value by type code above].
//     Commands: 1 download, 2 upload, 3 remove, 4 file info. Request parameter ids: 1 download (u8: 1 dump list,
//     2 root certificate, 3 device certificate, 4 device private key), 2 path (string), 3 file size (u32), 4 packet count (u32),
//     5 packet size (u16), 6 file CRC (u16, CRC-16/ARC of the file), 7 upload (u8: the certificate kind, as for download).
//     Reply 0x0029, payload parameters [id int16][type u8][value]: 1 answer type (u8, 1), 2 return code (u8: 0 ok,
//     1 general error, 2 file already exists, 3 file not found, 5 wrong parameters, 6 not enough space),
//     3 packets before ack (u8), 4 file size (u32), 5 chunk count (u32), 6 file CRC (u16), 7 path (string), 8 time (u32 Unix s).
//       download by path -> 1, 2 and, when found, 4, 5, 6; then the chunks 0x002B [chunk# u32, from 1][up to 512 bytes]
//       certificate (download 2..4) -> 1, 2, 7 (its path, empty when absent); certificates live at /cert/root.pem,
//                           /cert/device.pem, /cert/device.key, and a certificate upload (parameter 7) goes to that path
//       dump list (download 1) -> Ack(N), N frames 0x0029 [type u8: 1 folder, 0 file][size u32][name ASCII], the folder first
//       upload (size, packet count, packet size, CRC, and path or certificate kind) -> 1, 2, 3
//       file info -> 1, 2, 8, 4;   remove -> 1, 2
//     0x002A data packet [packet# int32][data]: a reply only on every "packets before ack"-th packet and the last:
//       0x002D [code u8: 0 ok (file complete, CRC right), 1 ack, 2 nack (resend), 3 data error][packet# int32]
//     0x002C from the host: [0] download done, [3] download failed (no reply), [2][chunk# u32] -> that chunk again (0x002B)
//   Any other command id gets no reply.
// =======================================================================================================================
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: DeviceStandIn.exe <pty path>");
                return 2;
            }

            using (var input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            using (var output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                Console.WriteLine($"Device stand-in answering on {args[0]}");
                new Tracker(output).Run(input);
            }

            return 0;
        }
    }

    internal sealed class Tracker
    {
        private const ushort Ack = 0x0001;
        private static readonly byte[] Fmbx = Encoding.ASCII.GetBytes("FMBX");
        private static readonly byte[] ConfigurationEnd = { 0x17, 0x1C, 0x14, 0x00, 0x0D };

        private readonly Stream _output;
        private readonly object _writeLock = new object();
        private readonly DateTime _started = DateTime.UtcNow;
        private readonly State _state = new State();
        private volatile bool _log = true;

        public Tracker(Stream output)
        {
            _output = output;
        }

        public void Run(Stream input)
        {
            new Thread(LogLoop) { IsBackground = true }.Start();

            var received = new List<byte>();
            var buffer = new byte[4096];
            int count;
            while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                received.AddRange(buffer.Take(count));
                while (TakeRequest(received))
                {
                }
            }
        }

        private void LogLoop()
        {
            while (true)
            {
                Thread.Sleep(500);
                lock (_writeLock) // so that no log line follows the reply that turned the log off
                {
                    if (_log)
                    {
                        Send($"[LOG] uptime {(int)(DateTime.UtcNow - _started).TotalSeconds} s\r");
                    }
                }
            }
        }

        // Takes one complete text command or frame off the received bytes and answers it.
        private bool TakeRequest(List<byte> received)
        {
            while (received.Count > 0 && (received[0] == '\n' || received[0] == '\r'))
            {
                received.RemoveAt(0);
            }

            int prefix = Math.Min(received.Count, Fmbx.Length);
            if (prefix > 0 && received.Take(prefix).SequenceEqual(Fmbx.Take(prefix)))
            {
                if (received.Count < 12)
                {
                    return false;
                }

                int length = 12 + (received[10] << 8 | received[11]) + 2;
                if (received.Count < length)
                {
                    return false;
                }

                byte[] frame = received.GetRange(0, length).ToArray();
                received.RemoveRange(0, length);
                AnswerFrame(frame);
                return true;
            }

            int end = received.IndexOf((byte)'\r');
            if (end < 0)
            {
                return false;
            }

            string line = Encoding.ASCII.GetString(received.GetRange(0, end).ToArray());
            received.RemoveRange(0, end + 1);
            AnswerText(line);
            return true;
        }

        private void Send(string text) => Send(Encoding.ASCII.GetBytes(text));

        private void Send(byte[] bytes)
        {
            lock (_writeLock)
            {
                _output.Write(bytes, 0, bytes.Length);
                _output.Flush();
            }
        }

        #region text

        private void AnswerText(string line)
        {
            string command = line.Split(':').Length > 2 && line.StartsWith(":") ? line.Substring(0, line.IndexOf(':', 1)) : line;
            string argument = command.Length < line.Length ? line.Substring(command.Length + 1) : string.Empty;
            string[] arguments = argument.Split(',');

            switch (command)
            {
                case ".log:0":
                    _log = false;
                    Send("LOG:0\r");
                    break;
                case ".log:1":
                    _log = true;
                    break;
                case ":cfg_info":
                    Send(string.Concat(_state.Info().Select(x => $"cfg_info:{x.Key}:{x.Value}\r")));
                    break;
                case "@asset_send:asset info":
                    Send($"<ASSET_INFO>{_state.BlueNrgVersion}\r");
                    break;
                case "@asset_transp_off":
                    Send("ASSET TRANSPARENT MODE OFF\r");
                    break;
                case ".run_uart_boot_mode?":
                    Send("<UPDATEFWST>:0\r");
                    break;
                case ":cfg_connect":
                    _log = false;
                    Send("<CFG_CONNECT>\r");
                    break;
                case ":cfg_disconnect":
                    _state.Authorized = false;
                    break;
                case ".reset":
                    _state.Authorized = false;
                    _log = true;
                    break;
                case ":cfg_getcfg":
                    Send(Encoding.ASCII.GetBytes(string.Concat(_state.Parameters.Select(x => $"{x.Key}:{x.Value}\r"))).Concat(ConfigurationEnd).ToArray());
                    break;
                case ":cfg_setparam":
                    Send($"<SETPARAM_RESULT>{_state.SetParameters(argument)}\r");
                    break;
                case ":cfg_save":
                    Send("<CFG_SAVE_RESULT>1\r");
                    break;
                case ":cfg_default":
                    _state.ResetParameters();
                    Send("<DEFAULT_CFG_END>\r");
                    break;
                case ":sec_status":
                case ":sec_login":
                case ":sec_setkey":
                case ":sec_changekey":
                case ":sec_removekey":
                case ":sec_unlock":
                    bool accepted = _state.Security(command, arguments);
                    Send($"<SECSTAT>{Bit(accepted)},{Bit(_state.Keyword != null)},{Bit(_state.Open)},{Bit(_state.Locked)},{_state.RetriesLeft}\r");
                    break;
                case ":sec_getunlock":
                    Send($"<UNLCKCODE>:{_state.UnlockCode}\r");
                    break;
                case ":cfg_pin_op":
                    Send($"<SIMPINOP>{arguments[0]},{_state.PinOperation(arguments)}\r");
                    break;
                case ":cfg_btcmd":
                    Send($"<BTCMDRES>{arguments[0]},{arguments[1]},{_state.Bluetooth(arguments)}\r");
                    break;
                default:
                    Console.WriteLine($"Unknown command: {line}");
                    break;
            }
        }

        private static int Bit(bool value) => value ? 1 : 0;

        #endregion

        #region frames

        private void AnswerFrame(byte[] frame)
        {
            byte[] requestId = frame.Skip(4).Take(4).ToArray();
            ushort commandId = (ushort)(frame[8] << 8 | frame[9]);
            byte[] payload = frame.Skip(12).Take(frame.Length - 14).ToArray();
            ushort crc = (ushort)(frame[frame.Length - 2] << 8 | frame[frame.Length - 1]);
            if (Crc16(frame.Skip(4).Take(frame.Length - 6).ToArray()) != crc)
            {
                Console.WriteLine($"Frame 0x{commandId:X4} with a bad CRC ignored");
                return;
            }

            void Reply(ushort responseId, byte[] data) => Send(Frame(requestId, responseId, data));
            void Answer(byte[] data) => Reply((ushort)(commandId + 1), data);
            void Frames(IList<byte[]> frames)
            {
                Reply(Ack, Int32(frames.Count));
                foreach (byte[] data in frames)
                {
                    Answer(data);
                }
            }

            switch (commandId)
            {
                case 0x0002:
                case 0x0022:
                case 0x0024:
                case 0x0026:
                    Frames(_state.Status(commandId).Select(group => Elements(group, false)).ToList());
                    break;
                case 0x0102:
                    ulong mask = BitConverter.ToUInt64(payload.Reverse().ToArray(), 0);
                    Frames(_state.ExtendedStatus().Where(x => (mask & (1UL << x.Key)) != 0).Select(x => Elements(x.Value, true)).ToList());
                    break;
                case 0x0004:
                case 0x0006:
                case 0x0008:
                case 0x000A:
                    _state.ResetCounter((commandId - 0x0004) / 2);
                    Answer(new byte[0]);
                    break;
                case 0x000C:
                    _state.Files.FormatSd();
                    Answer(new byte[0]);
                    break;
                case 0x0032:
                    _state.AccSeconds = (int)Math.Min(_state.AccSeconds, (DateTime.UtcNow - _state.AccStarted).TotalSeconds);
                    Answer(new byte[0]);
                    break;
                case 0x0010:
                    _state.RecordsRead = 0;
                    Reply(Ack, Int32(1));
                    Answer(Int64(_state.Records.Count));
                    break;
                case 0x0012:
                    AnswerRecords(Reply);
                    break;
                case 0x0015:
                    _state.Records.RemoveRange(0, _state.RecordsRead);
                    _state.RecordsRead = 0;
                    Reply(Ack, Int32(0));
                    break;
                case 0x0016:
                    Answer(_state.LlsSensors);
                    break;
                case 0x0036:
                    Answer(_state.DallasSensors);
                    break;
                case 0x0018:
                    Frames(_state.BleDevices.Select(x => x.Address.Concat(new[] { (byte)x.Rssi, (byte)x.Name.Length }).Concat(Encoding.ASCII.GetBytes(x.Name)).ToArray()).ToList());
                    break;
                case 0x001A:
                    Frames(_state.BleDevices.Where(x => x.Address.SequenceEqual(payload)).SelectMany(x => x.Services).ToList());
                    break;
                case 0x002E:
                    _state.Douts[payload[0]] = payload[1];
                    Answer(payload);
                    break;
                case 0x0030:
                    _state.AccSeconds = payload[0];
                    _state.AccStarted = DateTime.UtcNow;
                    Answer(new byte[] { 1 });
                    break;
                case 0x0034:
                    Frames(_state.AccFrames());
                    break;
                case 0x0038:
                    short parameterId = (short)(payload[0] << 8 | payload[1]);
                    Answer(_state.SingleParameters.TryGetValue(parameterId, out long value) ? payload.Take(2).Concat(new byte[] { 7 }).Concat(Int64(value)).ToArray() : new byte[0]);
                    break;
                case 0x0042:
                    Answer(_state.LoginIds.SelectMany(x => Int64((long)x)).ToArray());
                    break;
                case 0x004A:
                    Answer(_state.NextProgramNumbers());
                    break;
                case 0x0050:
                    Answer(new byte[] { 0 });
                    break;
                case 0x0056:
                    Answer(new[] { _state.IccidBindStatus });
                    break;
                case 0x0058:
                case 0x005A:
                    Answer(new[] { _state.Iccid(commandId == 0x0058, Encoding.ASCII.GetString(payload)) });
                    break;
                case 0x005E:
                    Answer(new byte[] { payload.SequenceEqual(_state.SimLockCode) ? (byte)0 : (byte)1 });
                    break;
                case 0x0060:
                case 0x0062:
                case 0x0064:
                case 0x0066:
                    Answer(new[] { payload[0], _state.Lock(commandId, payload) });
                    break;
                case 0x0028:
                    AnswerFileRequest(payload, Reply, Answer, Frames);
                    break;
                case 0x002A:
                    byte[] packetAck = _state.Files.Packet(payload);
                    if (packetAck != null)
                    {
                        Reply(0x002D, packetAck);
                    }
                    break;
                case 0x002C:
                    if (payload[0] == 2)
                    {
                        Reply(0x002B, _state.Files.Chunk(BitConverter.ToInt32(payload.Skip(1).Take(4).Reverse().ToArray(), 0)));
                    }
                    break;
                default:
                    Console.WriteLine($"Unknown frame 0x{commandId:X4}");
                    break;
            }
        }

        private void AnswerRecords(Action<ushort, byte[]> reply)
        {
            const int batch = 2;
            var records = _state.Records.Skip(_state.RecordsRead).Take(batch).ToList();
            if (records.Count == 0)
            {
                reply(Ack, Int32(0));
                return;
            }

            _state.RecordsRead += records.Count;
            reply(0x0011, Int16((short)_state.RecordsRead).Concat(Int16((short)_state.Records.Count)).ToArray());
            reply(Ack, Int32(records.Count));
            reply(0x0013, records.SelectMany(x => x).ToArray());
        }

        private void AnswerFileRequest(byte[] payload, Action<ushort, byte[]> reply, Action<byte[]> answer, Action<IList<byte[]>> frames)
        {
            byte command = payload[0];
            var parameters = Parameters.Read(payload.Skip(1).ToArray());
            var files = _state.Files;

            var answerParameters = new Parameters().Add(1, (byte)1);
            switch (command)
            {
                case 1:
                    if (parameters.TryGetValue(1, out object download))
                    {
                        if ((byte)download == 1)
                        {
                            frames(files.DumpList());
                            return;
                        }

                        string certificate = files.CertificatePath((byte)download);
                        answer(answerParameters.Add(2, (byte)0).Add(7, files.Exists(certificate) ? certificate : string.Empty).ToBytes());
                        return;
                    }

                    string path = (string)parameters[2];
                    if (!files.StartDownload(path))
                    {
                        answer(answerParameters.Add(2, (byte)3).ToBytes());
                        return;
                    }

                    byte[] content = files.Content(path);
                    answer(answerParameters.Add(2, (byte)0).Add(4, (uint)content.Length).Add(5, (uint)files.ChunkCount).Add(6, Crc16(content)).ToBytes());
                    for (int chunk = 1; chunk <= files.ChunkCount; chunk++)
                    {
                        reply(0x002B, files.Chunk(chunk));
                    }
                    break;
                case 2:
                    string uploadPath = parameters.TryGetValue(7, out object kind) ? files.CertificatePath((byte)kind) : (string)parameters[2];
                    byte code = files.StartUpload(uploadPath, (uint)parameters[3], (uint)parameters[4], (ushort)parameters[5], (ushort)parameters[6]);
                    answer(answerParameters.Add(2, code).Add(3, files.PacketsBeforeAck).ToBytes());
                    break;
                case 3:
                    answer(answerParameters.Add(2, files.Remove((string)parameters[2]) ? (byte)0 : (byte)3).ToBytes());
                    break;
                case 4:
                    string infoPath = (string)parameters[2];
                    if (!files.Exists(infoPath))
                    {
                        answer(answerParameters.Add(2, (byte)3).ToBytes());
                        return;
                    }

                    answer(answerParameters.Add(2, (byte)0).Add(8, files.Time(infoPath)).Add(4, (uint)files.Content(infoPath).Length).ToBytes());
                    break;
            }
        }

        private static byte[] Elements(IEnumerable<KeyValuePair<uint, object>> elements, bool extended)
        {
            var bytes = new List<byte>();
            foreach (var element in elements)
            {
                bytes.AddRange(extended ? BigEndian(BitConverter.GetBytes(element.Key)) : Int16((short)element.Key));
                bytes.AddRange(Parameters.Value(element.Value));
            }

            return bytes.ToArray();
        }

        private static byte[] Frame(byte[] requestId, ushort responseId, byte[] payload)
        {
            byte[] body = requestId.Concat(Int16((short)responseId)).Concat(Int16((short)payload.Length)).Concat(payload).ToArray();
            return Fmbx.Concat(body).Concat(Int16((short)Crc16(body))).ToArray();
        }

        #endregion

        internal static byte[] BigEndian(byte[] bytes) => BitConverter.IsLittleEndian ? bytes.Reverse().ToArray() : bytes;

        internal static byte[] Int16(short value) => BigEndian(BitConverter.GetBytes(value));

        internal static byte[] Int32(int value) => BigEndian(BitConverter.GetBytes(value));

        internal static byte[] Int64(long value) => BigEndian(BitConverter.GetBytes(value));

        // CRC-16/ARC
        internal static ushort Crc16(byte[] bytes)
        {
            ushort crc = 0;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }

            return crc;
        }
    }

    // File-management parameters: [id int16][type u8][value], strings as [length u8][ASCII].
    internal sealed class Parameters : Dictionary<short, object>
    {
        private static readonly Type[] Types = { typeof(byte), typeof(sbyte), typeof(ushort), typeof(short), typeof(uint), typeof(int), typeof(ulong), typeof(long), typeof(string) };

        private readonly List<short> _order = new List<short>();

        public Parameters Add(short id, object value)
        {
            this[id] = value;
            _order.Add(id);
            return this;
        }

        public byte[] ToBytes() => _order.SelectMany(id => Tracker.Int16(id).Concat(Value(this[id]))).ToArray();

        public static byte[] Value(object value)
        {
            byte type = (byte)Array.IndexOf(Types, value.GetType());
            switch (value)
            {
                case string text:
                    return new[] { type, (byte)text.Length }.Concat(Encoding.ASCII.GetBytes(text)).ToArray();
                case byte b:
                    return new[] { type, b };
                case sbyte s:
                    return new[] { type, (byte)s };
                default:
                    byte[] bytes = (byte[])typeof(BitConverter).GetMethod("GetBytes", new[] { value.GetType() }).Invoke(null, new[] { value });
                    return new[] { type }.Concat(Tracker.BigEndian(bytes)).ToArray();
            }
        }

        public static Parameters Read(byte[] bytes)
        {
            var parameters = new Parameters();
            int index = 0;
            while (index + 3 <= bytes.Length)
            {
                short id = (short)(bytes[index] << 8 | bytes[index + 1]);
                Type type = Types[bytes[index + 2]];
                index += 3;
                if (type == typeof(string))
                {
                    int length = bytes[index];
                    parameters.Add(id, Encoding.ASCII.GetString(bytes, index + 1, length));
                    index += 1 + length;
                    continue;
                }

                int size = type == typeof(byte) || type == typeof(sbyte) ? 1 : System.Runtime.InteropServices.Marshal.SizeOf(type);
                parameters.Add(id, Number(type, Tracker.BigEndian(bytes.Skip(index).Take(size).ToArray())));
                index += size;
            }

            return parameters;
        }

        private static object Number(Type type, byte[] bytes)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                    return bytes[0];
                case TypeCode.SByte:
                    return (sbyte)bytes[0];
                case TypeCode.UInt16:
                    return BitConverter.ToUInt16(bytes, 0);
                case TypeCode.Int16:
                    return BitConverter.ToInt16(bytes, 0);
                case TypeCode.UInt32:
                    return BitConverter.ToUInt32(bytes, 0);
                case TypeCode.Int32:
                    return BitConverter.ToInt32(bytes, 0);
                case TypeCode.UInt64:
                    return BitConverter.ToUInt64(bytes, 0);
                default:
                    return BitConverter.ToInt64(bytes, 0);
            }
        }
    }
}
