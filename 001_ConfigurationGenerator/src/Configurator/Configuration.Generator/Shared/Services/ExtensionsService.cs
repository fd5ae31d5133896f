/*
 * Keeps keys in a per-user registry subkey under HKCU Software. Integer-named values hold key
 * strings, and a value named id holds the user's Guid. GetKeys rebuilds the Keys dictionary and
 * UserId from the registry, and each write path calls it afterwards so memory matches storage.
 * CanUse answers whether a spec id has a valid key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Configuration.Generator.Spec;
using Microsoft.Win32;
using NLog;
using Teltonika.Functional;

namespace Configuration.Generator.Shared.Services
{
    public class ExtensionsService : IExtensionsService
    {
        private RegistryKey registryKey;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public Guid UserId { get; private set; }

        public Dictionary<int, Key> Keys { get; private set; }

        /// <summary>
        /// Any failure while opening the subkey or reading keys is logged and swallowed, which
        /// leaves Keys empty or partial.
        /// </summary>
        public ExtensionsService()
        {
            Keys = new Dictionary<int, Key>();

            try
            {
                registryKey = Registry.CurrentUser.OpenSubKey("Software", true)
                                  .CreateSubKey("Jalterex")
                                  .CreateSubKey("Configurator");
                Log.Info($"Key was created");
                GetKeys();
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Failed to create key");
            }
        }

        /// <summary>
        /// Unlike the constructor, this catches nothing, so registry errors reach the caller; it
        /// reopens the subkey before reloading.
        /// </summary>
        public void RefreshKeys()
        {
            registryKey = Registry.CurrentUser.OpenSubKey("Software", true)
                                  ?.CreateSubKey("Jalterex")
                                  ?.CreateSubKey("Configurator");
            Log.Info($"Key was created");
            GetKeys();
        }

        private void GetKeys()
        {
            // Clearing first makes this a full rebuild, so values deleted from the registry
            // disappear from Keys.
            Keys.Clear();

            foreach (var keyName in registryKey.GetValueNames())
            {
                var keyValue = registryKey.GetValue(keyName);

                // Only integer names become keys, and only when Key.Create reports IsValid; for
                // example, a value named 3 holding an invalid string is skipped.
                if (int.TryParse(keyName, out var keyId))
                {
                    var newKey = Key.Create(keyValue.ToString());
                    if (newKey.IsValid)
                    {
                        Keys.Add(keyId, newKey);
                    }
                }

                if (keyName.Equals("id"))
                {
                    // Guid.Parse throws on a malformed id, which stops the rebuild partway.
                    UserId = Guid.Parse(keyValue.ToString());
                }
            }
        }

        /// <summary>
        /// Writes a fresh Guid over any existing id, then reloads so UserId reflects it; any
        /// failure becomes a failed Result.
        /// </summary>
        public Result<Guid> RegisterUser()
        {
            try
            {
                var guid = Guid.NewGuid();
                registryKey.SetValue("id", guid);
                Log.Info($"User was registered");
                GetKeys();
                return Result.Ok(guid);
            }
            catch (Exception exception)
            {
                return Result.Fail<Guid>($"Failed to register user. Reason: {exception.Message}");
            }
        }

        public Result<Guid> GetUserId()
        {
            if (UserId != Guid.Empty)
            {
                return Result.Ok(UserId);
            }

            return Result.Fail<Guid>("Unable to determine identity.");
        }

        /// <summary>
        /// A new value is named one more than the largest existing id: ids 1 and 4 give 5, and an
        /// empty dictionary gives 1. A key matching an existing Name and SpecId returns true
        /// without writing, and errors are logged and return false.
        /// </summary>
        public bool RegisterKey(Key newKey)
        {
            try
            {
                var keyId = 0;

                if (Keys.Count > 0)
                {
                    keyId = Keys.Max(x => x.Key);
                }

                keyId++;

                if (Keys.Any(x => string.Equals(x.Value.Name, newKey.Name) && x.Value.SpecId == newKey.SpecId))
                {
                    return true;
                }

                registryKey.SetValue(keyId.ToString(CultureInfo.InvariantCulture), newKey.KeyString);
                GetKeys();

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Failed to register key");
            }

            return false;
        }

        public bool RemoveKey(Key key)
        {
            // Matches by Name and SpecId; when nothing matches, FirstOrDefault yields a default
            // pair whose Value is null, so the method returns false.
            var keyToRemove = Keys.FirstOrDefault(x => string.Equals(x.Value.Name, key.Name) && x.Value.SpecId == key.SpecId);

            if (keyToRemove.Value is null) return false;

            try
            {
                registryKey.DeleteValue(keyToRemove.Key.ToString(CultureInfo.InvariantCulture));
                GetKeys();

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Failed to remove key");
            }

            return false;
        }

        /// <summary>
        /// Takes the first entry with this spec id in dictionary order and returns it if valid,
        /// otherwise null; callers treat null as not authorised.
        /// </summary>
        public IKey CanUse(int specId)
        {
            var key = Keys.FirstOrDefault(x => x.Value.SpecId == specId);

            if (key.Value is not null && key.Value.IsValid)
            {
                return key.Value;
            }

            return null;
        }
    }
}
