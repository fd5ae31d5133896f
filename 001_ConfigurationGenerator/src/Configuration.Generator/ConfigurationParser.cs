/*
 * Gathers the XML add, modify and remove items that a set of software definitions contribute for
 * one hardware version and spec id. It also works out which hardware version each software should
 * be read under when hardwares extend one another. ParseHardwareInheritanceHierarchy walks the
 * softwares newest first, carries an extended hardware version forward to older ones and checks
 * each Extends link through the injected filter. The Collect methods merge software-level items
 * with those of each hardware whose Versions list the requested version and of that hardware's
 * matching spec, in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Configuration.Generator.Exceptions;
using Configuration.Generator.Models;
using Configuration.Generator.Shared.Filters;

namespace Configuration.Generator
{

    public class ConfigurationParser : IConfigurationParser
    {
        private readonly IConfigurationFilter _configurationFilter;

        public ConfigurationParser(IConfigurationFilter configurationFilter)
        {
            _configurationFilter = configurationFilter;
        }

        /// <summary>
        /// Pairs each software with the hardware version to read it under, and returns the pairs
        /// oldest software first. Example: softwares 3, 2 and 1 with subject hardware B, where
        /// software 3 defines B extending A and software 2 defines A. Step 0 yields (B, 3) and
        /// records A; step 1 finds A in software 2, switches to it and yields (A, 2); step 2 yields
        /// (A, 1). Reversal then gives (A, 1), (A, 2), (B, 3).
        /// </summary>
        public IEnumerable<HardwareSoftwarePair> ParseHardwareInheritanceHierarchy(IEnumerable<ISoftware> softwares, string subjectHardwareVersion)
        {
            List<HardwareSoftwarePair> hardwareSoftwarePairs = new List<HardwareSoftwarePair>();

            // Newest first, so a hardware's Extends target is looked for among the softwares
            // handled later in the loop.
            ISoftware[] orderedSoftwares = softwares.OrderByDescending(sw => sw.Version).ToArray();

            string currentHardwareVersion = subjectHardwareVersion;
            // Set only after a hardware with Extends is met; from then on, any later software that
            // defines that version switches the current hardware to it.
            var extendedHardwareVersion = "";

            for (int i = 0; i < orderedSoftwares.Length; i++)
            {
                if (orderedSoftwares[i].TryGetHardware(extendedHardwareVersion, out _))
                {
                    currentHardwareVersion = extendedHardwareVersion;
                }

                hardwareSoftwarePairs.Add(new HardwareSoftwarePair(currentHardwareVersion, orderedSoftwares[i]));

                // The checks run only when the current software defines the current hardware and
                // that hardware extends another one.
                if (orderedSoftwares[i].TryGetHardware(currentHardwareVersion, out IHardware resultHardware) && resultHardware.HasExtends)
                {
                    foreach (var resultHardwareVersion in resultHardware.Versions)
                    {
                        // Each version of the extending hardware is checked with i + 1, the index
                        // just past this software in the newest-first array.
                        if (_configurationFilter.SoftwaresContainHardware(orderedSoftwares, resultHardwareVersion, i + 1))
                        {
                            throw new InvalidConfigurationException($"Hardware '{resultHardwareVersion}' has already been defined, it cannot inherit {resultHardware.Extends}.");
                        }
                    }

                    // The Extends target must be reported by the filter for that same index, or
                    // there is nothing to inherit from.
                    if (!_configurationFilter.SoftwaresContainHardware(orderedSoftwares, resultHardware.Extends, i + 1))
                    {
                        throw new InvalidConfigurationException($"Cannot extend hardware '{resultHardware.Extends}' since it has not been defined.");
                    }

                    extendedHardwareVersion = resultHardware.Extends;
                }
            }

            // Turns the newest-first list into oldest-first order for the caller.
            hardwareSoftwarePairs.Reverse();

            return hardwareSoftwarePairs;
        }

        /// <summary>
        /// Builds the add and remove lists in this order: the software's own items, then all of its
        /// specs regardless of specId, then each matching hardware's items, the spec with specId
        /// under that hardware and its first Exp entry.
        /// </summary>
        public Tuple<ICollection<XElement>, ICollection<XElement>> CollectAddRemoveItems(ISoftware software, string hardwareVersion, int specId)
        {
            // ToList makes new lists, so the AddRange calls below leave the software's own
            // collections untouched.
            var addElements = software.AddItems.ToList();
            var removeElements = software.RemoveItems.ToList();

            CollectSpecs(software, addElements, removeElements);
            CollectHardwares(software, hardwareVersion, specId, addElements, removeElements);

            return new Tuple<ICollection<XElement>, ICollection<XElement>>(addElements, removeElements);
        }

        private void CollectHardwares(ISoftware software, string hardwareVersion, int specId, List<XElement> addElements, List<XElement> removeElements)
        {
            // Without hardwares, only software and spec items are returned.
            if (software.Hardwares != null)
            {
                foreach (var hardware in software.Hardwares)
                {
                    // More than one hardware may list the version; each match contributes in
                    // enumeration order.
                    if (hardware.Versions.Contains(hardwareVersion))
                    {
                        addElements.AddRange(hardware.AddItems);
                        removeElements.AddRange(hardware.RemoveItems);

                        if (hardware.TryGetSpec(specId, out Models.Spec spec))
                        {
                            addElements.AddRange(spec.AddItems);
                            removeElements.AddRange(spec.RemoveItems);
                        }

                        // Only the first Exp entry is used; an empty Exp adds nothing.
                        var hardwareExpSpec = hardware.Exp.FirstOrDefault();

                        if (hardwareExpSpec != null)
                        {
                            addElements.AddRange(hardwareExpSpec.AddItems);
                            removeElements.AddRange(hardwareExpSpec.RemoveItems);
                        }
                    }
                }
            }
        }

        private void CollectSpecs(ISoftware software, List<XElement> addElements, List<XElement> removeElements)
        {
            if (software.Specs != null)
            {
                foreach (var spec in software.Specs)
                {
                    addElements.AddRange(spec.AddItems);
                    removeElements.AddRange(spec.RemoveItems);
                }
            }
        }

        /// <summary>
        /// Follows the same merge as the hardware part of CollectAddRemoveItems, for add items
        /// only, with no software-level specs and no Exp entries; null Hardwares returns just the
        /// software's own items.
        /// </summary>
        public ICollection<XElement> CollectAddItems(ISoftware software, string hardwareVersion, int specId)
        {
            var resultElements = software.AddItems.ToList();

            if (software.Hardwares == null)
            {
                return resultElements;
            }

            foreach (var hardware in software.Hardwares)
            {
                if (hardware.Versions.Contains(hardwareVersion))
                {
                    resultElements.AddRange(hardware.AddItems);

                    if (hardware.TryGetSpec(specId, out Models.Spec spec))
                    {
                        resultElements.AddRange(spec.AddItems);
                    }
                }
            }

            return resultElements;
        }

        /// <summary>
        /// Mirrors CollectAddItems over ModifyItems.
        /// </summary>
        public ICollection<XElement> CollectModifyItems(ISoftware software, string hardwareVersion, int specId)
        {
            var resultElements = software.ModifyItems.ToList();

            if (software.Hardwares == null)
            {
                return resultElements;
            }

            foreach (var hardware in software.Hardwares)
            {
                if (hardware.Versions.Contains(hardwareVersion))
                {
                    resultElements.AddRange(hardware.ModifyItems);

                    if (hardware.TryGetSpec(specId, out Models.Spec spec))
                    {
                        resultElements.AddRange(spec.ModifyItems);
                    }
                }
            }

            return resultElements;
        }

        /// <summary>
        /// Mirrors CollectAddItems over RemoveItems.
        /// </summary>
        public ICollection<XElement> CollectRemoveItems(ISoftware software, string hardwareVersion, int specId)
        {
            var resultElements = software.RemoveItems.ToList();

            if (software.Hardwares == null)
            {
                return resultElements;
            }

            foreach (var hardware in software.Hardwares)
            {
                if (hardware.Versions.Contains(hardwareVersion))
                {
                    resultElements.AddRange(hardware.RemoveItems);

                    if (hardware.TryGetSpec(specId, out Models.Spec spec))
                    {
                        resultElements.AddRange(spec.RemoveItems);
                    }
                }
            }

            return resultElements;
        }
    }
}
