/*
 * Trims parsed Software and Hardware models before mapping. It drops specs whose id has no usable
 * key in the extensions service and drops hardware without an FmType. It rejects software lists
 * that repeat a version, and it checks whether a hardware version appears from a given index
 * onward. The spec filter reloads the service's keys first, so it judges against the keys stored
 * at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configuration.Generator.Exceptions;
using Configuration.Generator.Shared.Services;
using Configuration.Generator.Shared.XmlModels;
using NLog;

namespace Configuration.Generator.Shared.Filters
{
    public class ConfigurationFilter : IConfigurationFilter
    {
        private readonly IExtensionsService _extensionsService;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public ConfigurationFilter(IExtensionsService extensionsService)
        {
            _extensionsService = extensionsService ??
                                 throw new ArgumentNullException(paramName: nameof(extensionsService),
                                     "Extensions service must be specified.");
        }

        /// <summary>
        /// Reloading keys before the loop lets keys added since construction count; a spec survives
        /// only if CanUse returns a non-null key.
        /// </summary>
        public void RemoveUnauthorisedSpecIds(IEnumerable<Hardware> hardwares)
        {
            _extensionsService.RefreshKeys();

            foreach (var hardware in hardwares)
            {
                hardware.Specs.RemoveAll((spec) => _extensionsService.CanUse(spec.Id) is null);
            }
        }

        public void RemoveHardwaresWithoutType(IEnumerable<Software> softwares)
        {
            foreach (var software in softwares)
            {
                software.Hardwares.RemoveAll(x => x.FmType is null);
            }
        }

        /// <summary>
        /// Keeps input order, but on any Version seen twice it logs and throws instead of
        /// returning. Example: versions 1, 2, 1 give a count of 2 at the first item, so it throws
        /// there.
        /// </summary>
        public ICollection<Software> RemoveDuplicateSoftwares(
            IEnumerable<Software> softwares)
        {
            var result = new List<Software>();
            var softwareList = softwares.ToList();

            foreach (var software in softwareList)
            {
                var count = softwareList.Count(sw => sw.Version == software.Version);

                if (count > 1)
                {
                    Log.Error($"Duplicate softwares found: software version - {software.Version}");
                    throw new InvalidConfigurationException($"Duplicate softwares found: software version - {software.Version}");
                }

                result.Add(software);
            }

            return result;
        }

        /// <summary>
        /// Scans from offset to the end of the array; an offset at or past Length returns false,
        /// and a negative offset throws.
        /// </summary>
        public bool SoftwaresContainHardware(ISoftware[] softwares, string hardwareVersion, int offset)
        {
            for (var i = offset; i < softwares.Length; i++)
            {
                if (softwares[i].TryGetHardware(hardwareVersion, out _))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
