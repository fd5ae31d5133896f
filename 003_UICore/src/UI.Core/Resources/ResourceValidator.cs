/*
 * Checks whether a path names a compiled resource in an assembly loaded by name. It does this by
 * scanning the invariant-culture entries of that assembly's ".g" resource set. A miss is logged
 * and broadcast as a failure notification through the messenger before the method returns false.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Resources;
using NLog;
using UI.Core.EventMessenger;
using UI.Core.Communication.Events.Notification;

namespace UI.Core.Resources
{
    public static class ResourceValidator
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static bool ResourceExists(string resourcePath)
        {
            // Null or empty paths return false without loading anything or sending a notification.
            if (string.IsNullOrEmpty(resourcePath))
            {
                return false;
            }

            var assembly = Assembly.Load("Brand");
            var rm = new ResourceManager(assembly.GetName().Name + ".g", assembly);
            try
            {
                var resourceSet = rm.GetResourceSet(CultureInfo.InvariantCulture, true, true);
                foreach (DictionaryEntry entry in resourceSet)
                {
                    // The path is lowercased before comparison, so it can only match keys stored
                    // in lower case.
                    if (entry.Key.Equals(resourcePath.ToLowerInvariant()))
                    {
                        return true;
                    }
                }

                var message = "Unable to load resource from path: " + resourcePath;
                Log.Error(message);
                EventMessenger.Messenger.Instance.Send(MessageNotificationEventArgs.Failure("load_resource_path_fail",
                    "Unable to load resource from path", resourcePath));
                return false;
            }
            finally
            {
                // Runs on both the hit and the miss path, so the manager's resource sets are
                // released before either return.
                rm.ReleaseAllResources();
            }
        }
    }
}
