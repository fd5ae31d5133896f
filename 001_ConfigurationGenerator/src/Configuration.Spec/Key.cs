/*
 * Turns a base64 key string into a Key describing a spec extension, or into an invalid
 * placeholder. Create decodes the string and checks an HMAC-SHA256 signature over its payload.
 * When the signature matches, it deserializes the payload into an Extension whose name, id and
 * description fill the result.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Configuration.Generator.Shared.Services;
using FMB.Portation;
using NLog;

namespace Configuration.Generator.Spec
{
    public class Key : IKey
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        public string KeyString { get; }
        public string Name { get; }
        public int SpecId { get; }
        public string Description { get; }
        public bool IsValid { get; }
        private static readonly byte[] _key =
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        public Key()
        {
        }

        /// <summary>
        /// isValid defaults to false; within Create, only the path with a matching signature and a
        /// readable payload passes true.
        /// </summary>
        public Key(string keyString, string name, int specId, string description, bool isValid = false)
        {
            KeyString = keyString;
            Name = name;
            SpecId = specId;
            Description = description;
            IsValid = isValid;
        }

        private static byte[] HmacBytes(byte[] inputBytes)
        {
            var regex = new HMACSHA256(_key);
            var outputBytes = regex.ComputeHash(inputBytes);
            return outputBytes;
        }

        public static Key Create(string key)
        {
            Log.Debug("Creating new key");
            try
            {
                // The decoded bytes are reversed before splitting, so the signature is the last 32
                // bytes of the reversed array, the size of an HMAC-SHA256 hash. For example, 100
                // decoded bytes give a 68-byte payload and a 32-byte signature.
                var keyBytes = Convert.FromBase64String(key).Reverse().ToArray();
                // Fewer than 32 bytes make this array size negative; that exception, like a base64
                // format error, lands in the catch and yields an invalid key.
                var payLoadArray = new byte[keyBytes.Length - 32];
                var checkSig = new byte[32];

                Buffer.BlockCopy(keyBytes, 0, payLoadArray, 0, keyBytes.Length - 32);
                Buffer.BlockCopy(keyBytes, keyBytes.Length - 32, checkSig, 0, 32);

                var hashBytes = HmacBytes(payLoadArray);
                // The first differing byte returns the invalid key, with SpecId -1 and name
                // Unknown, at once.
                for (var i = 0; i < checkSig.Length; i++)
                {
                    if (hashBytes[i] != checkSig[i])
                    {
                        return new Key(null, "Unknown", -1, null, false);
                    }
                }

                // A payload that passes the signature check but does not deserialize falls through
                // to the same invalid result.
                if (FileStore.Instance.XmlDeserialize(payLoadArray, out Generator.Shared.Services.Extension extension))
                {
                    // The valid key keeps the original encoded string rather than the decoded
                    // bytes.
                    return new Key(key, extension.Name, extension.Id, extension.Description, true);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Invalid key", ex);
            }
            return new Key(null, "Unknown", -1, null, false);
        }
    }
}
