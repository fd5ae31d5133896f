// Stand-in for the maker's library FMB.Portation (not to be had here): FileStore reads XML documents through
// XmlSerializer and writes files, ConfigurationPortation is a configuration as it is saved to a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Teltonika.Functional;

namespace FMB.Portation
{
    public class ConfigurationPortation
    {
        public string Version { get; set; }

        public string HwVersion { get; set; }

        public string Title { get; set; }

        public string FmType { get; set; }

        public int SpecId { get; set; }

        public List<ConfigurationPortationItem> ConfigurationPortationItems { get; set; } = new List<ConfigurationPortationItem>();
    }

    public class ConfigurationPortationItem
    {
        public int Id { get; set; }

        public string Value { get; set; }
    }

    public class FileStore
    {
        public static FileStore Instance { get; } = new FileStore();

        public T XmlDeserializeUnsafe<T>(Stream stream) => (T)new XmlSerializer(typeof(T)).Deserialize(stream);

        public bool XmlDeserialize<T>(byte[] data, out T result)
        {
            try
            {
                using (var stream = new MemoryStream(data))
                    result = XmlDeserializeUnsafe<T>(stream);
                return true;
            }
            catch (Exception)
            {
                result = default(T);
                return false;
            }
        }

        public Result<T> XmlDeserialize<T>(Stream stream)
        {
            try
            {
                return Result.Ok(XmlDeserializeUnsafe<T>(stream));
            }
            catch (Exception ex)
            {
                return Result.Fail<T>(ex.InnerException?.Message ?? ex.Message);
            }
        }

        public Result<T> XmlDeserialize<T>(string path, bool createIfMissing)
        {
            if (!File.Exists(path))
                return createIfMissing ? Result.Ok((T)Activator.CreateInstance(typeof(T))) : Result.Fail<T>($"File {path} not found");
            using (var stream = File.OpenRead(path))
                return XmlDeserialize<T>(stream);
        }

        public Result Save(string path, byte[] bytes)
        {
            try
            {
                File.WriteAllBytes(path, bytes);
                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }

        // Writes the header fields, then every item, as "name:value" pairs separated by semicolons.
        public Result SemiColonSeparated(ConfigurationPortation portation, string path, bool overwrite)
        {
            if (!overwrite && File.Exists(path))
                return Result.Fail($"File {path} already exists");

            var pairs = new[]
                {
                    "Version:" + portation.Version, "HwVersion:" + portation.HwVersion, "Title:" + portation.Title,
                    "FmType:" + portation.FmType, "SpecId:" + portation.SpecId
                }
                .Concat(portation.ConfigurationPortationItems.Select(x => $"{x.Id}:{x.Value}"));
            return Save(path, System.Text.Encoding.UTF8.GetBytes(string.Join(";", pairs)));
        }
    }
}
