/*
 * XML conversion helpers built on XmlSerializer. Serialising omits namespace declarations,
 * declares UTF-8 through Utf8StringWriter, and turns every "&amp;" back into a bare "&".
 * Deserialising re-escapes bare ampersands before parsing. Text written by Serialize therefore
 * reads back through DeserializeFromString or DeserializeFromFile.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace ConfigurationParser
{
    public static class Serializer
    {
        private const string BareAmpersand = @"&(?!(?:lt|gt|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);)"; // Serialize writes every & bare, so only the other entities and character references are read as such

        public static string Serialize<T>(T obj)
        {
            var serializer = new XmlSerializer(typeof(T));
            
            var ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding xsi
            // and xsd namespace attributes to the root element.
            ns.Add("", "");
            
            // A plain StringWriter reports UTF-16, which would then appear in the XML declaration.
            // This writer reports UTF-8 instead.
            using (var writer = new Utf8StringWriter())
            {
                serializer.Serialize(writer, obj, ns);
                return writer.ToString().Replace("&amp;", "&"); // Visual Studio Code fails to validate false file reference errors because of unnecessary ampersands
            }
        }

        public static string Serialize(System.Type objType, object obj)
        {
            var serializer = new XmlSerializer(objType);

            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            using (var writer = new Utf8StringWriter())
            {
                serializer.Serialize(writer, obj, ns);
                return writer.ToString().Replace("&amp;", "&"); // Visual Studio Code fails to validate false file reference errors because of unnecessary ampersands
            }
        }

        public static T DeserializeFromFile<T>(string filePath)
        {
            using (TextReader reader = new StreamReader(filePath))
            {
                // The whole file is read first so that the ampersand rewrite can run on the text
                // before it is parsed.
                return DeserializeFromString<T>(reader.ReadToEnd());
            }
        }

        public static object DeserializeFromFile(System.Type objType, string filePath)
        {
            using (TextReader reader = new StreamReader(filePath))
            {
                return DeserializeFromString(objType, reader.ReadToEnd());
            }
        }

        public static T DeserializeFromString<T>(string input)
        {
            var serializer = new XmlSerializer(typeof(T));
            // Example: "a & b" becomes "a &amp; b", while "&lt;" and "&#38;" stay as they are.
            // "&amp;" itself is re-escaped to "&amp;amp;" and reads back as the literal text
            // "&amp;". This matches Serialize, which writes literal "&amp;" data as "&amp;amp;"
            // and then reduces it to "&amp;".
            using (var reader = new StringReader(Regex.Replace(input, BareAmpersand, "&amp;")))
            {
                var obj = (T)serializer.Deserialize(reader);
                reader.Close();
                return obj;
            }

        }

        /// <summary>
        /// Non-generic form for callers that know the target type only as a runtime Type. It
        /// applies the same ampersand rewrite as the generic version.
        /// </summary>
        public static object DeserializeFromString(System.Type objType, string input)
        {
            var serializer = new XmlSerializer(objType);
            using (var reader = new StringReader(Regex.Replace(input, BareAmpersand, "&amp;")))
            {
                var obj = serializer.Deserialize(reader);
                reader.Close();
                return obj;
            }

        }

        /// <summary>
        /// Overwrites the file. A StreamWriter using Encoding.UTF8 emits a byte order mark before
        /// the XML text.
        /// </summary>
        public static void Save<T>(T obj, string filePath)
        {
            using (var sw = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                sw.Write(Serialize(obj));
                sw.Close();
            }
        }
    }

    public class Utf8StringWriter : StringWriter
    {
        /// <summary>
        /// Overriding Encoding changes only what the writer reports, which XmlSerializer uses for
        /// the declaration. The text is still held as a .NET string.
        /// </summary>
        public override Encoding Encoding => Encoding.UTF8;
    }
}
