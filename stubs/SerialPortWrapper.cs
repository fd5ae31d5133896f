// Stand-in for the maker's library SerialPortWrapper (not to be had here): the link to the device over a serial port
// (real I/O on the port named by its target, opened as a device path with an unbuffered FileStream, since Mono's
// SerialPort cannot open a pseudo-terminal) or over Bluetooth (no radio here: opening fails), the response types,
// and the big-endian byte converters that the device protocol uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Teltonika.Functional;

namespace SerialPortWrapper
{
    public interface ICommand
    {
        byte[] Bytes { get; }
    }

    public enum LinkType
    {
        SerialPort,
        BlueTooth
    }

    public enum ConnectionType
    {
        SerialPort,
        Bluetooth
    }

    public class Response
    {
        public Response(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; }

        public string Text => Encoding.ASCII.GetString(Bytes);
    }

    public class ResponseValue
    {
        public ResponseValue(object key, object value)
        {
            Key = key;
            Value = value;
        }

        public object Key { get; }

        public object Value { get; }
    }

    public interface ILink
    {
        LinkType LinkType { get; }

        bool LinkCreated { get; }

        bool Connected { get; }

        string Address { get; }

        Task<Result> OpenAsync(string address, CancellationToken cancellationToken);

        void Close();

        Task<Result> WriteAsync(ICommand command, CancellationToken cancellationToken);

        Task<Maybe<Response>> ReadAsync(CancellationToken cancellationToken);

        Task<Maybe<Response>> ReadAsync(CancellationToken cancellationToken, byte[] terminator);

        Task<Maybe<Response>> ReadAsync(byte[] protocolId, byte[] requestId, CancellationToken cancellationToken);
    }

    public static class Link
    {
        public static ILink SerialPort() => new PortLink(LinkType.SerialPort);

        public static ILink BlueTooth() => new PortLink(LinkType.BlueTooth);
    }

    internal sealed class PortLink : ILink
    {
        private const int IdleTime = 150;
        private const int PollTime = 50;
        private const short PollIn = 1;

        private readonly List<byte> _received = new List<byte>();
        private FileStream _stream;
        private Thread _reader;
        private volatile bool _reading;
        private DateTime _lastArrival;

        public PortLink(LinkType linkType)
        {
            LinkType = linkType;
        }

        public LinkType LinkType { get; }

        public bool LinkCreated => _stream != null;

        public bool Connected => LinkCreated;

        public string Address { get; private set; }

        public Task<Result> OpenAsync(string address, CancellationToken cancellationToken)
        {
            if (LinkType == LinkType.BlueTooth)
            {
                return Task.FromResult(Result.Fail("Bluetooth is not supported"));
            }

            if (_stream != null)
            {
                return Task.FromResult(Result.Fail($"Port {Address} is already open"));
            }

            Address = address;

            try
            {
                _stream = new FileStream(address, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return Task.FromResult(Result.Fail($"Failed to open port {address}: {e.Message}"));
            }

            lock (_received)
            {
                _received.Clear();
            }

            // Mono's FileStream drops its write buffer when its handle is first taken; taken by the reader thread, that
            // races the first write, which then spins for ever or throws. So it is taken here, before any write.
            _ = _stream.SafeFileHandle;
            _reading = true;
            _reader = new Thread(ReadLoop) { IsBackground = true, Name = "Link " + address };
            _reader.Start(_stream);
            return Task.FromResult(Result.Ok());
        }

        public void Close()
        {
            if (_stream == null)
            {
                return;
            }

            _reading = false;
            _reader.Join();
            _stream.Dispose();
            _stream = null;
        }

        public async Task<Result> WriteAsync(ICommand command, CancellationToken cancellationToken)
        {
            var stream = _stream;
            if (stream == null)
            {
                return Result.Fail("Port is not open");
            }

            // A command's answer is what arrives after it: what came before and was not read is dropped.
            lock (_received)
            {
                _received.Clear();
            }

            try
            {
                await Task.Run(() =>
                {
                    stream.Write(command.Bytes, 0, command.Bytes.Length);
                    stream.Flush();
                }, cancellationToken).ConfigureAwait(false);
                return Result.Ok();
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is OperationCanceledException)
            {
                return Result.Fail($"Failed to write to port {Address}: {e.Message}");
            }
        }

        // What has arrived once the line goes idle.
        public Task<Maybe<Response>> ReadAsync(CancellationToken cancellationToken)
        {
            return Take(cancellationToken, received =>
            {
                if (received.Count == 0 || (DateTime.UtcNow - _lastArrival).TotalMilliseconds < IdleTime)
                {
                    return 0;
                }

                return received.Count;
            });
        }

        // The bytes up to and including the first occurrence of the terminator sequence.
        public Task<Maybe<Response>> ReadAsync(CancellationToken cancellationToken, byte[] terminator)
        {
            return Take(cancellationToken, received =>
            {
                int index = IndexOf(received, terminator, 0);
                return index < 0 ? 0 : index + terminator.Length;
            });
        }

        // One frame: protocol id, request id (4), response id (2), payload length (2), payload, CRC (2).
        // Bytes before the protocol id and frames carrying another request id are skipped.
        public Task<Maybe<Response>> ReadAsync(byte[] protocolId, byte[] requestId, CancellationToken cancellationToken)
        {
            return Take(cancellationToken, received =>
            {
                while (true)
                {
                    int start = IndexOf(received, protocolId, 0);
                    if (start < 0)
                    {
                        received.RemoveRange(0, Math.Max(0, received.Count - protocolId.Length + 1));
                        return 0;
                    }

                    received.RemoveRange(0, start);
                    int header = protocolId.Length + requestId.Length + 4;
                    if (received.Count < header)
                    {
                        return 0;
                    }

                    int payloadLength = (received[header - 2] << 8) | received[header - 1];
                    int length = header + payloadLength + 2;
                    if (received.Count < length)
                    {
                        return 0;
                    }

                    if (received.Skip(protocolId.Length).Take(requestId.Length).SequenceEqual(requestId))
                    {
                        return length;
                    }

                    received.RemoveRange(0, length);
                }
            });
        }

        private async Task<Maybe<Response>> Take(CancellationToken cancellationToken, Func<List<byte>, int> complete)
        {
            while (!cancellationToken.IsCancellationRequested && _stream != null)
            {
                lock (_received)
                {
                    int count = complete(_received);
                    if (count > 0)
                    {
                        var bytes = _received.GetRange(0, count).ToArray();
                        _received.RemoveRange(0, count);
                        return new Response(bytes);
                    }
                }

                try
                {
                    await Task.Delay(10, cancellationToken).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }

            return Maybe<Response>.None;
        }

        private void ReadLoop(object state)
        {
            var stream = (FileStream)state;
            var poll = new[] { new PollFd { Fd = stream.SafeFileHandle.DangerousGetHandle().ToInt32(), Events = PollIn } };
            var buffer = new byte[4096];
            while (_reading)
            {
                poll[0].Revents = 0;
                if (NativeMethods.poll(poll, 1, PollTime) <= 0)
                {
                    continue;
                }

                if ((poll[0].Revents & PollIn) == 0)
                {
                    // Hang-up or error without data: the other end is gone and poll would return at once for ever.
                    break;
                }

                int count;
                try
                {
                    count = stream.Read(buffer, 0, buffer.Length);
                }
                catch (IOException)
                {
                    break;
                }

                if (count == 0)
                {
                    break;
                }

                lock (_received)
                {
                    _received.AddRange(buffer.Take(count));
                    _lastArrival = DateTime.UtcNow;
                }
            }
        }

        private static int IndexOf(List<byte> bytes, byte[] sequence, int from)
        {
            for (int i = from; i <= bytes.Count - sequence.Length; i++)
            {
                int j = 0;
                while (j < sequence.Length && bytes[i + j] == sequence[j])
                {
                    j++;
                }

                if (j == sequence.Length)
                {
                    return i;
                }
            }

            return -1;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int Fd;
            public short Events;
            public short Revents;
        }

        private static class NativeMethods
        {
            // A read is started only when bytes are waiting, so that Close never leaves a read pending on the port.
            [DllImport("libc", SetLastError = true)]
            public static extern int poll([In, Out] PollFd[] fds, uint count, int timeout);
        }
    }

    public static class EndianBitConverter
    {
        public static byte[] GetBytes(short value) => BigEndian(BitConverter.GetBytes(value));

        public static byte[] GetBytes(ushort value) => BigEndian(BitConverter.GetBytes(value));

        public static byte[] GetBytes(int value) => BigEndian(BitConverter.GetBytes(value));

        public static long ToInt64(byte[] value, int startIndex) => BitConverter.ToInt64(BigEndian(value.Skip(startIndex).Take(8).ToArray()), 0);

        private static byte[] BigEndian(byte[] bytes) => BitConverter.IsLittleEndian ? bytes.Reverse().ToArray() : bytes;
    }

    public static class ByteArrayExtensions
    {
        public static byte ToByte(this byte[] bytes) => bytes[0];

        public static ushort ToUInt16(this byte[] bytes) => (ushort)(bytes[0] << 8 | bytes[1]);

        public static ulong ToUInt64(this byte[] bytes) => (ulong)EndianBitConverter.ToInt64(bytes, 0);

        public static long ToInt64(this byte[] bytes, int startIndex) => EndianBitConverter.ToInt64(bytes, startIndex);
    }
}
