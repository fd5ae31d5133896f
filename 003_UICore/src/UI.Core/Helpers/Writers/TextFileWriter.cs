/*
 * Writes text to a file through a StreamWriter, flushing after each write and reporting failures
 * as Result values instead of exceptions. Both constructors create or truncate the file.
 */
using System;
using System.IO;
using System.Text;
using NLog;
using Teltonika.Functional;

namespace UI.Core.Helpers.Writers
{
    public sealed class TextFileWriter
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly StreamWriter _writer;

        public TextFileWriter(FileInfo fileInfo)
        {
            _writer = new StreamWriter(fileInfo.Open(FileMode.Create, FileAccess.Write));
        }

        public TextFileWriter(string filePath)
        {
            _writer = new StreamWriter(filePath);
        }

        public Result<int> Write(string text)
        {
            try
            {
                // The byte count uses UTF-8, which matches the StreamWriter's default encoding
                // used by both constructors.
                var size = Encoding.UTF8.GetBytes(text).Length;
                _writer.Write(text);
                // Flushing on every write puts the text in the file before Save is called.
                _writer.Flush();

                return Result.Ok(size);
            }
            catch (Exception e)
            {
                Log.Error("Failed to write log", e);
                return Result.Fail<int>("Failed to write log");
            }
        }

        public Result Save()
        {
            try
            {
                Log.Debug("Saving log file.");

                _writer.Flush();
                // After Save, any further Write call fails and returns a failed result.
                _writer.Close();

                return Result.Ok();
            }
            catch (Exception e)
            {
                Log.Error("Failed to save log", e);
                return Result.Fail("Failed to save log");
            }
        }
    }
}
