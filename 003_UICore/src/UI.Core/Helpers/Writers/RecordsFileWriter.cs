/*
 * Collects binary record data in memory and writes it to one file when Save is called. Each Write
 * also reports how many records its own chunk holds, found by walking that chunk alone.
 */
using System.IO;
using NLog;

namespace UI.Core.Helpers.Writers
{
    public sealed class RecordsFileWriter
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly MemoryStream _memoryStream;
        private readonly BinaryWriter _writer;
        private readonly FileInfo _fileInfo;

        public RecordsFileWriter(FileInfo fileInfo)
        {
            _memoryStream = new MemoryStream();
            _writer = new BinaryWriter(_memoryStream);

            _fileInfo = fileInfo;
        }

        public int Write(byte[] bytes)
        {
            _writer.Write(bytes, 0, bytes.Length);

            return CountRecords(bytes);
        }

        public void Save()
        {
            Log.Debug("Saving records file.");

            _writer.Flush();

            // When nothing was written, no file is created or touched. Otherwise FileMode.Create
            // overwrites any existing file.
            if (_memoryStream.Length != 0)
            {
                using (var fileStream = File.Open(_fileInfo.FullName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                {
                    _memoryStream.Seek(0, SeekOrigin.Begin);
                    _memoryStream.CopyTo(fileStream);
                }
            }

            // Closing ends the instance's use, and a later Write or Save throws
            // ObjectDisposedException.
            _writer.Close();
            _memoryStream.Close();
        }

        private int CountRecords(byte[] bytes)
        {
            int count = 0;
            const int headerSize = 26;

            // Skips a 26-byte header and then reads four groups. Each group starts with a count
            // byte N followed by N entries of 2, 3, 5 or 9 bytes, and the next 26-byte header
            // comes after the last group. For example, a header plus four zero counts moves the
            // index 26→27→28→29→30→56 and counts one record.
            int index = headerSize;

            while (true)
            {
                // one byte IO elements
                if (bytes.Length <= index)
                    break;

                index += bytes[index] * 2 + 1;

                // two byte IO elements
                if (bytes.Length <= index)
                    break;

                index += bytes[index] * 3 + 1;

                // four byte IO elements
                if (bytes.Length <= index)
                    break;

                index += bytes[index] * 5 + 1;

                // eight byte IO elements
                if (bytes.Length <= index)
                    break;

                index += bytes[index] * 9 + 1 + headerSize;
                count++;
            }

            return count;
        }
    }
}
