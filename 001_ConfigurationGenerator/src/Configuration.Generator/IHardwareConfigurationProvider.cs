/*
 * Deserializes a hardware-types XML stream into HardwareVersionTypes with XmlSerializer, behind
 * the interface that ConfigurationVariationGenerator receives in its constructor.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using NLog;

namespace Configuration.Generator
{
    public interface IHardwareConfigurationProvider
    {
        HardwareVersionTypes GetSerializedHardwareTypes(Stream stream);
    }

    public class HardwareConfigurationProvider : IHardwareConfigurationProvider
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public HardwareVersionTypes GetSerializedHardwareTypes(Stream stream)
        {
            var xmlSerializer = new XmlSerializer(typeof(HardwareVersionTypes));

            var reader = XmlReader.Create(stream);
            // CanDeserialize checks whether the reader is on a root element the serializer
            // accepts. When it is not, the error is logged and Deserialize still runs, so any
            // exception it throws reaches the caller.
            if (!xmlSerializer.CanDeserialize(reader))
            {
                Log.Error("Cannot deserialize HardwareVersionTypes. Xml not valid.");
            }

            return (HardwareVersionTypes) xmlSerializer.Deserialize(reader);
        }
    }
}
