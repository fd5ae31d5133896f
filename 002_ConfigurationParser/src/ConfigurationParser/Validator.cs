/*
 * Checks configuration XML files in two ways. Validate deserializes a file, serializes the object
 * back and walks both texts side by side as logical lines, grading each mismatch as a hint,
 * warning or error and realigning the two cursors when lines were added or dropped. During the
 * same call, GetReferences walks the object tree and records which Guids, collections, lists and
 * hardware versions the file defines or references, keyed by device type, in sets that grow across
 * calls. ValidateReferences later compares those sets for one device type and reports unused and
 * undefined names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Configuration.Generator.Interpreters;
using ConfigurationParser.Base;
using ConfigurationParser.Base.EcoCalculatorItems;
using ConfigurationParser.BaseExtension;
using ConfigurationParser.Collections;
using ConfigurationParser.Exp;
using ConfigurationParser.Hardware;
using ConfigurationParser.Lists;
using ConfigurationParser.Spec;
using Bluetooth = ConfigurationParser.Base.Bluetooth;
using Column = ConfigurationParser.Base.Column;
using Dallas = ConfigurationParser.Base.Dallas;
using Geofencing = ConfigurationParser.Base.Geofencing;
using GeoCollection = ConfigurationParser.Base.GeozoneItems.GeoCollection;
using Geozones = ConfigurationParser.Base.Geozones;
using GroupBox = ConfigurationParser.Base.GroupBox;
using IO = ConfigurationParser.Base.IO;
using Item = ConfigurationParser.Base.Item;
using List = ConfigurationParser.Base.List;
using NumberInput = ConfigurationParser.Base.NumberInput;
using Placeholder = ConfigurationParser.Base.Placeholder;
using Rules = ConfigurationParser.Base.Rules;
using TextBox = ConfigurationParser.Base.TextBox;
using UiControl = ConfigurationParser.Base.UiControl;
using ViewConfiguration = ConfigurationParser.Base.ViewConfiguration;

namespace ConfigurationParser
{
    /// <summary>
    /// One instance should see every file of a run: Validate fills the reference sets below and
    /// ValidateReferences compares them later, and nothing here ever clears them.
    /// </summary>
    public class Validator : IValidator
    {
        private readonly IReportWriter _reportWriter;
        private readonly IHardwareVersionInterpreter _hardwareVersionInterpreter;
        /// <summary>
        /// Captures the tag name of an opening tag, e.g. "Item" from &lt;Item a="1"&gt;. Because
        /// '/' is excluded before the final '&gt;', closing tags like &lt;/Item&gt; and
        /// self-closing tags like &lt;Item a="1"/&gt; do not match on their own.
        /// </summary>
        private const string OpeningTagRegex = @"\s*<\s*([^>/ ]*)[^>/]*>";
        /// <summary>
        /// Matches a self-closing tag such as &lt;Item a="1" /&gt;. A closing tag like
        /// &lt;/Item&gt; does not match, because the '/' must be followed directly by optional
        /// spaces and '&gt;'.
        /// </summary>
        private const string SelfClosingTagRegex = @"<[^>/]*\/\s*>";
        /// <summary>
        /// The tag name is placed at {0}, so "Item" gives a pattern matching &lt;/Item&gt; and
        /// spaced forms like &lt; / Item &gt;.
        /// </summary>
        private const string ClosingTagRegexFormat = @"<\s*\/\s*{0}\s*>";
        /// <summary>
        /// Self-closing form of a given tag name. It requires a literal space after the name, so
        /// &lt;Item /&gt; and &lt;Item a="1"/&gt; match but &lt;Item/&gt; does not.
        /// </summary>
        private const string SelfClosingTagFormat = @"<\s*{0} [^>/]*\/\s*>";

        /// <summary>
        /// Guids defined by containers and controls in configuration trees, and Guids referenced by
        /// the Add, Remove and Modify items of extension and patch files.
        /// </summary>
        private readonly HashSet<ResourceReference> _definedGuids = new HashSet<ResourceReference>();
        private readonly HashSet<ResourceReference> _referencedGuids = new HashSet<ResourceReference>();

        /// <summary>
        /// Collection names defined in CollectionConfigurations files, and names referenced by
        /// control and geozone Collection attributes.
        /// </summary>
        private readonly HashSet<ResourceReference> _definedCollections = new HashSet<ResourceReference>();
        private readonly HashSet<ResourceReference> _referencedCollections = new HashSet<ResourceReference>();

        /// <summary>
        /// List names defined in ListConfigurations files, and names referenced through
        /// List.ListName.
        /// </summary>
        private readonly HashSet<ResourceReference> _definedLists = new HashSet<ResourceReference>();
        private readonly HashSet<ResourceReference> _referencedLists = new HashSet<ResourceReference>();

        /// <summary>
        /// Hardware versions defined in HardwareVersionTypes files, and versions referenced by
        /// extension Hardware blocks after the interpreter expands them.
        /// </summary>
        private readonly HashSet<ResourceReference> _definedHardware = new HashSet<ResourceReference>();
        private readonly HashSet<ResourceReference> _referencedHardware = new HashSet<ResourceReference>();

        public Validator(IReportWriter reportWriter, IHardwareVersionInterpreter hardwareVersionInterpreter)
        {
            _reportWriter = reportWriter;
            _hardwareVersionInterpreter = hardwareVersionInterpreter;
        }

        /// <summary>
        /// Round trip check. Anything the object model loses, reorders or reformats shows up as a
        /// difference between the source text and the reserialized text. An exception from any
        /// step, including a failed deserialization, is reported as one error for the file.
        /// </summary>
        public void Validate(Type objType, string filePath)
        {
            try
            {
                var deserializedObject = Serializer.DeserializeFromFile(objType, filePath);
                var originalLines = File.ReadAllLines(filePath);
                // The serialized text is split on Environment.NewLine, so both sides become line
                // arrays that are walked with separate cursors.
                var serializedLines = Serializer.Serialize(objType, deserializedObject).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                
                // The device type is "FMB640" when the upper-cased path contains that text and
                // "FMB" otherwise. It becomes the Type of every ResourceReference recorded from
                // this file, so ValidateReferences can check each device family on its own.
                GetReferences(deserializedObject, filePath.ToUpperInvariant().Contains("FMB640") ? "FMB640" : "FMB", filePath);

                string lineFromOriginal, lineFromSerialized;
                // Each cursor holds the index of the next unread line. After a read it equals the
                // 1-based number of the last line consumed. GetNonEmptyLine, CompareLines and
                // CheckError all move the cursors by ref.
                var originalFileLineNo = 0;
                var serializedFileLineNo = 0;
                var errorCounter = 0;
                _reportWriter.WriteFileName(filePath);

                // The loop stops as soon as either side returns the empty end marker, so lines
                // left over on the longer side after that point are not compared.
                do
                {
                    // Each call yields one logical line (blank and comment lines skipped, short
                    // multi-line elements folded), and an empty string once the array is
                    // exhausted.
                    lineFromOriginal = GetNonEmptyLine(originalLines, ref originalFileLineNo);
                    lineFromSerialized = GetNonEmptyLine(serializedLines, ref serializedFileLineNo);

                    // The position reported for a difference is the smaller of the two cursors.
                    var lineNo = Math.Min(originalFileLineNo, serializedFileLineNo);
                    // CompareLines may move originalFileLineNo forward when it merges an opening
                    // tag with a closing tag that sits on the next line.
                    var areEqual = CompareLines(lineNo, lineFromOriginal, lineFromSerialized, originalLines, ref originalFileLineNo);
                    
                    if (!areEqual)
                    {
                        // CheckError looks ahead for lines present on one side only and moves the
                        // cursors so both sides line up again on the next pass. When no such block
                        // exists, it reports the pair as a plain difference.
                        CheckError(originalLines, serializedLines, lineFromOriginal, lineFromSerialized, ref originalFileLineNo,
                            ref serializedFileLineNo);
                        errorCounter++;
                    }

                } while (lineFromOriginal != string.Empty && lineFromSerialized != string.Empty);

                // Both full texts are written only when at least one error occurred. Each name
                // joins the parent folder name and the file name without extension; folder "Base"
                // and "config.xml" give "Baseconfig_orig" and "Baseconfig_ser".
                if (errorCounter > 0)
                {
                    _reportWriter.WriteObject(
                        Directory.GetParent(filePath).Name + Path.GetFileNameWithoutExtension(filePath) + "_orig",
                        File.ReadAllText(filePath));
                    _reportWriter.WriteObject(
                        Directory.GetParent(filePath).Name + Path.GetFileNameWithoutExtension(filePath) + "_ser",
                        Serializer.Serialize(objType, deserializedObject));
                }
            }
            catch (Exception e)
            {
                _reportWriter.WriteFileName(filePath);
                // Reported at position 0 with the exception message, the inner exception message
                // or an empty string, and no character indexes.
                _reportWriter.WriteError(0, e.Message, e.InnerException?.Message ?? string.Empty, new List<int>());
            }
        }

        /// <summary>
        /// Only references whose Type equals the argument are compared, so the argument should be
        /// one of the device-type strings Validate records. Each of the four resource kinds is
        /// checked on its own and reported under its own headings.
        /// </summary>
        public void ValidateReferences(string type)
        {
            // nameof(Guid) yields the label "Guid".
            GetUndefinedReferences(type, nameof(Guid),
                _referencedGuids.Where(x => x.Type == type),
                _definedGuids.Where(x => x.Type == type));

            GetUndefinedReferences(type, "Collection",
                _referencedCollections.Where(x => x.Type == type),
                _definedCollections.Where(x => x.Type == type));

            GetUndefinedReferences(type, "List",
                _referencedLists.Where(x => x.Type == type),
                _definedLists.Where(x => x.Type == type));

            GetUndefinedReferences(type, "Hardware",
                _referencedHardware.Where(x => x.Type == type),
                _definedHardware.Where(x => x.Type == type));
        }

        /// <summary>
        /// Takes the set difference in both directions using ResourceReference's own equality.
        /// Definitions with no matching reference become warnings, and references with no matching
        /// definition become errors. Except also drops duplicates, so each distinct value is
        /// reported once.
        /// </summary>
        public void GetUndefinedReferences(string type, string sourceType, IEnumerable<ResourceReference> referencedSources, IEnumerable<ResourceReference> definedSources)
        {
            // ToList runs the lazy Where filters once, so the two Except calls below enumerate
            // fixed lists rather than filtering the live hash sets again.
            referencedSources = referencedSources.ToList();
            definedSources = definedSources.ToList();

            // Each heading is written even when no entries follow it.
            _reportWriter.WriteFileName(type + " | Unused " + sourceType);
            foreach (var item in definedSources.Except(referencedSources))
                _reportWriter.WriteWarning(0, "Unused " + sourceType, $"{sourceType} \"{item}\" is defined but not used in {item.File}",
                    new List<int>());

            _reportWriter.WriteFileName(type + " | Undefined " + sourceType);
            foreach (var item in referencedSources.Except(definedSources))
            {
                _reportWriter.WriteError(0, "Undefined " + sourceType, $"{sourceType} \"{item}\" has not been defined. Referenced in {item.File}",
                    new List<int>());
            }
        }


        /// <summary>
        /// Dispatches on the root type the file deserialized into, and a root of any other type
        /// records nothing. Configuration, extension and patch files contribute Guid definitions
        /// and references. The three catalogue types only define names.
        /// </summary>
        private void GetReferences(object obj, string deviceType, string fileName)
        {
            switch (obj)
            {
                case Base.Configuration config:
                    // Only these five master item kinds are walked; other top-level items
                    // contribute nothing.
                    foreach (var item in config.MasterItems)
                    {
                        switch (item)
                        {
                            case ViewConfiguration viewConfiguration:
                                GetReferencesFromViewConfiguration(viewConfiguration, deviceType, fileName);
                                break;

                            case Geofencing geofencing:
                                GetReferencesFromGeofencing(geofencing, deviceType, fileName);
                                break;

                            case Bluetooth bluetooth:
                                GetReferencesFromBluetooth(bluetooth, deviceType, fileName);
                                break;

                            case IO io:
                                GetReferencesFromIo(io, deviceType, fileName);
                                break;

                            case Rules rules:
                                GetReferencesFromRules(rules, deviceType, fileName);
                                break;
                        }
                    }
                    break;
                case BaseExtensions baseExtension:
                    // In extension files the Add, Remove and Modify blocks all go through
                    // GetReferencesFromRemoveItems. Their item Guids therefore count as references
                    // to definitions made elsewhere, not as new definitions.
                    foreach (var software in baseExtension.Softwares)
                    {
                        if (software.Add != null)
                            GetReferencesFromRemoveItems(software.Add, deviceType, fileName);

                        if (software.Remove != null)
                            GetReferencesFromRemoveItems(software.Remove, deviceType, fileName);

                        if (software.Modify != null)
                            GetReferencesFromRemoveItems(software.Modify, deviceType, fileName);

                        foreach (var baseItem in software.BaseItems)
                        {
                            switch (baseItem)
                            {
                                case BaseExtension.Hardware hardware:
                                    GetReferencesFromHardware(hardware, deviceType, fileName);
                                    break;

                                case BaseExtension.Spec spec:
                                    GetReferencesFromSpec(spec, deviceType, fileName);
                                    break;
                            }
                        }
                    }
                    break;
                case Spec.Spec spec:
                    // Spec and Exp files are handled the same way, through their patches.
                    foreach (var patch in spec.Patches)
                    {
                        GetReferencesFromPatch(patch, deviceType, fileName);
                    }
                    break;
                case Exp.Exp exp:
                    foreach (var patch in exp.Patches)
                    {
                        GetReferencesFromPatch(patch, deviceType, fileName);
                    }
                    break;
                case CollectionConfigurations collections:
                    // Blank or whitespace-only names are skipped, so an unnamed entry neither
                    // defines a name nor shows up as unused.
                    foreach (var collectionConfiguration in collections.Configurations
                        .Where(collectionConfiguration => !string.IsNullOrWhiteSpace(collectionConfiguration.Name)))
                    {
                        _definedCollections.Add(new ResourceReference(deviceType, fileName, collectionConfiguration.Name));
                    }
                    break;
                case HardwareVersionTypes hardwareVersionTypes:
                    foreach (var hardwareVersion in hardwareVersionTypes.HardwareVersions
                        .Where(x => !string.IsNullOrWhiteSpace(x.Version)))
                    {
                        _definedHardware.Add(new ResourceReference(deviceType, fileName, hardwareVersion.Version));
                    }
                    break;

                case ListConfigurations lists:
                    foreach (var list in lists.Configurations.Where(x => !string.IsNullOrWhiteSpace(x.Name)))
                        _definedLists.Add(new ResourceReference(deviceType, fileName, list.Name));
                    break;
            }
        }

        /// <summary>
        /// Patches carry only Add and Remove blocks; both are treated as Guid references.
        /// </summary>
        private void GetReferencesFromPatch(Patch patch, string deviceType, string fileName)
        {
            if (patch.Add != null)
                GetReferencesFromRemoveItems(patch.Add, deviceType, fileName);

            if (patch.Remove != null)
                GetReferencesFromRemoveItems(patch.Remove, deviceType, fileName);
        }

        private void GetReferencesFromSpec(BaseExtension.Spec spec, string deviceType, string fileName)
        {
            if (spec.Add != null)
                GetReferencesFromRemoveItems(spec.Add, deviceType, fileName);

            if (spec.Modify != null)
                GetReferencesFromRemoveItems(spec.Modify, deviceType, fileName);

            if (spec.Remove != null)
                GetReferencesFromRemoveItems(spec.Remove, deviceType, fileName);
        }

        /// <summary>
        /// Version and Extends may each name several versions. The interpreter expands them, and
        /// every resulting version becomes a hardware reference to be matched against
        /// HardwareVersionTypes definitions.
        /// </summary>
        private void GetReferencesFromHardware(BaseExtension.Hardware hardware, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(hardware.Version))
            {
                foreach (var version in _hardwareVersionInterpreter.ParseHardwareVersions(hardware.Version))
                {
                    _referencedHardware.Add(new ResourceReference(deviceType, fileName, version));
                }
            }

            if (!string.IsNullOrWhiteSpace(hardware.Extends))
            {
                foreach (var version in _hardwareVersionInterpreter.ParseHardwareVersions(hardware.Extends))
                {
                    _referencedHardware.Add(new ResourceReference(deviceType, fileName, version));
                }
            }

            if (hardware.Add != null)
                GetReferencesFromRemoveItems(hardware.Add, deviceType, fileName);

            if (hardware.Remove != null)
                GetReferencesFromRemoveItems(hardware.Remove, deviceType, fileName);

            if (hardware.Modify != null)
                GetReferencesFromRemoveItems(hardware.Modify, deviceType, fileName);
        }

        /// <summary>
        /// Each item's own Guid is recorded as a reference, and passing definesGuid as false keeps
        /// that Guid from also counting as a definition. Controls nested inside the item are walked
        /// with the default and do define their Guids.
        /// </summary>
        private void GetReferencesFromRemoveItems(RemoveItems removeItems, string deviceType, string fileName)
        {
            foreach (var item in removeItems.Items)
            {
                _referencedGuids.Add(new ResourceReference(deviceType, fileName, item.Guid));
                GetReferencesFromUiControl(item, deviceType, fileName, false);
            }
        }

        /// <summary>
        /// Only Placeholder children of a rules block are looked at; other rule items record
        /// nothing.
        /// </summary>
        private void GetReferencesFromRules(Rules rules, string deviceType, string fileName)
        {
            foreach (var masterItem in rules.Items)
            {
                switch (masterItem)
                {
                    case Placeholder placeholder:
                        GetReferencesFromPlaceholder(placeholder, deviceType, fileName);
                        break;
                }
            }
        }

        /// <summary>
        /// A switch tests its patterns in order, so a child that is a UiControl takes the first
        /// branch even if it would also match Placeholder, GroupBox or IOItem.
        /// </summary>
        private void GetReferencesFromIo(IO io, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(io.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, io.Guid));
            }

            foreach (var masterItem in io.MasterItems)
            {
                switch (masterItem)
                {
                    case UiControl control:
                        GetReferencesFromUiControl(control, deviceType, fileName);
                        break;

                    case Placeholder placeholder:
                        GetReferencesFromPlaceholder(placeholder, deviceType, fileName);
                        break;

                    case GroupBox groupBox:
                        GetReferencesFromGroupBox(groupBox, deviceType, fileName);
                        break;

                    case IOItem ioItem:
                        GetReferencesFromIoItem(ioItem, deviceType, fileName);
                        break;
                }
            }
        }

        /// <summary>
        /// An IO item defines its own Guid plus the Guid of its optional placeholder.
        /// </summary>
        private void GetReferencesFromIoItem(IOItem ioItem, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(ioItem.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, ioItem.Guid));
            }

            if (ioItem.IoPlaceholder != null)
            {
                GetReferencesFromPlaceholder(ioItem.IoPlaceholder, deviceType, fileName);
            }
        }

        /// <summary>
        /// Defines the Bluetooth block's Guid, then walks controls, placeholders and group boxes
        /// beneath it.
        /// </summary>
        private void GetReferencesFromBluetooth(Bluetooth bluetooth, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(bluetooth.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, bluetooth.Guid));
            }

            foreach (var masterItem in bluetooth.MasterItems)
            {
                switch (masterItem)
                {
                    case UiControl control:
                        GetReferencesFromUiControl(control, deviceType, fileName);
                        break;

                    case Placeholder placeholder:
                        GetReferencesFromPlaceholder(placeholder, deviceType, fileName);
                        break;

                    case GroupBox groupBox:
                        GetReferencesFromGroupBox(groupBox, deviceType, fileName);
                        break;
                }
            }
        }

        /// <summary>
        /// Geofencing reaches only controls and placeholders directly. Geozone collections are
        /// found when a control's children include Geozones.
        /// </summary>
        private void GetReferencesFromGeofencing(Geofencing geofencing, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(geofencing.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, geofencing.Guid));
            }

            foreach (var masterItem in geofencing.MasterItems)
            {
                switch (masterItem)
                {
                    case UiControl control:
                        GetReferencesFromUiControl(control, deviceType, fileName);
                        break;

                    case Placeholder placeholder:
                        GetReferencesFromPlaceholder(placeholder, deviceType, fileName);
                        break;
                }
            }
        }

        /// <summary>
        /// View configurations reach group boxes and placeholders only. From there
        /// GetReferencesFromGroupBox descends into tables and controls.
        /// </summary>
        private void GetReferencesFromViewConfiguration(ViewConfiguration viewConfiguration, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(viewConfiguration.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, viewConfiguration.Guid));
            }

            foreach (var masterItem in viewConfiguration.MasterItems)
            {
                switch (masterItem)
                {
                    case GroupBox groupBox:
                        GetReferencesFromGroupBox(groupBox, deviceType, fileName);
                        break;

                    case Placeholder placeholder:
                        GetReferencesFromPlaceholder(placeholder, deviceType, fileName);
                        break;
                }
            }
        }

        /// <summary>
        /// The table, when present, is walked before the master items. Collection, number input,
        /// text box and drop-down children are all handled as UiControl, while List has its own
        /// method so that its ListName is recorded.
        /// </summary>
        private void GetReferencesFromGroupBox(GroupBox groupBox, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(groupBox.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, groupBox.Guid));
            }

            if (groupBox.Tbl != null)
                GetReferencesFromTable(groupBox.Tbl, deviceType, fileName);

            foreach (var masterItem in groupBox.MasterItems)
            {
                switch (masterItem)
                {
                    case Placeholder placeholder:
                        GetReferencesFromPlaceholder(placeholder, deviceType, fileName);
                        break;

                    case Collection collection:
                        GetReferencesFromUiControl(collection, deviceType, fileName);
                        break;

                    case NumberInput numberInput:
                        GetReferencesFromUiControl(numberInput, deviceType, fileName);
                        break;

                    case TextBox textBox:
                        GetReferencesFromUiControl(textBox, deviceType, fileName);
                        break;

                    case DropDownList dropDownList:
                        GetReferencesFromUiControl(dropDownList, deviceType, fileName);
                        break;

                    case List list:
                        GetReferencesFromList(list, deviceType, fileName);
                        break;

                    case EcoCalculator ecoCalculator:
                        GetReferencesFromEcoCalculator(ecoCalculator, deviceType, fileName);
                        break;
                }
            }
        }

        /// <summary>
        /// An eco calculator only defines its Guid; its children are not walked.
        /// </summary>
        private void GetReferencesFromEcoCalculator(EcoCalculator ecoCalculator, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(ecoCalculator.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, ecoCalculator.Guid));
            }
        }

        /// <summary>
        /// A list both defines its own Guid and references a list configuration by ListName.
        /// </summary>
        private void GetReferencesFromList(List list, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(list.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, list.Guid));
            }

            if (!string.IsNullOrWhiteSpace(list.ListName))
            {
                _referencedLists.Add(new ResourceReference(deviceType, fileName, list.ListName));
            }
        }

        /// <summary>
        /// Table children other than placeholders and columns record nothing.
        /// </summary>
        private void GetReferencesFromTable(Table table, string deviceType, string fileName)
        {
            foreach (var masterItem in table.MasterItems)
            {
                switch (masterItem)
                {
                    case Placeholder placeholder:
                        GetReferencesFromPlaceholder(placeholder, deviceType, fileName);
                        break;
                    case Column column:
                        GetReferencesFromColumn(column, deviceType, fileName);
                        break;
                }
            }
        }

        /// <summary>
        /// A column defines its Guid and walks every control it holds as a defining UiControl.
        /// </summary>
        private void GetReferencesFromColumn(Column column, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(column.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, column.Guid));
            }

            foreach (var control in column.UiControl)
            {
                GetReferencesFromUiControl(control, deviceType, fileName);
            }
        }

        private void GetReferencesFromPlaceholder(Placeholder placeholder, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(placeholder.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, placeholder.Guid));
            }
        }

        /// <summary>
        /// This is the central recursive walker, and definesGuid is false only for the top-level
        /// items of Add, Remove and Modify blocks. A non-blank Collection attribute becomes a
        /// collection reference. Children are walked to any depth through this method and the
        /// container methods.
        /// </summary>
        private void GetReferencesFromUiControl(UiControl control, string deviceType, string fileName, bool definesGuid = true)
        {
            if (definesGuid && !string.IsNullOrWhiteSpace(control.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, control.Guid));
            }

            if (!string.IsNullOrWhiteSpace(control.Collection))
            {
                _referencedCollections.Add(new ResourceReference(deviceType, fileName, control.Collection));
            }

            foreach (var masterItem in control.MasterItems)
            {
                // Patterns are tried in order, so a child type listed after UiControl reaches its
                // own method only when it is not itself a UiControl.
                switch (masterItem)
                {
                    case UiControl uiControl:
                        GetReferencesFromUiControl(uiControl, deviceType, fileName);
                        break;

                    case List list:
                        GetReferencesFromList(list, deviceType, fileName);
                        break;

                    case GroupBox groupBox:
                        GetReferencesFromGroupBox(groupBox, deviceType, fileName);
                        break;

                    case Placeholder placeholder:
                        GetReferencesFromPlaceholder(placeholder, deviceType, fileName);
                        break;

                    case IOItem ioItem:
                        GetReferencesFromIoItem(ioItem, deviceType, fileName);
                        break;

                    case Geozones geozones:
                        GetReferencesFromGeozones(geozones, deviceType, fileName);
                        break;

                    case Dallas dallas:
                        GetReferencesFromDallas(dallas, deviceType, fileName);
                        break;

                    case ViewConfiguration viewConfiguration:
                        GetReferencesFromViewConfiguration(viewConfiguration, deviceType, fileName);
                        break;

                    case Bluetooth bluetooth:
                        GetReferencesFromBluetooth(bluetooth, deviceType, fileName);
                        break;
                    case IO io:
                        GetReferencesFromIo(io, deviceType, fileName);
                        break;
                    case Column column:
                        GetReferencesFromColumn(column, deviceType, fileName);
                        break;

                    case Rules rules:
                        GetReferencesFromRules(rules, deviceType, fileName);
                        break;
                }
            }
        }

        /// <summary>
        /// Dallas blocks define their Guid and walk controls, placeholders and group boxes like the
        /// Bluetooth and IO blocks.
        /// </summary>
        private void GetReferencesFromDallas(Dallas dallas, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(dallas.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, dallas.Guid));
            }

            foreach (var masterItem in dallas.MasterItems)
            {
                switch (masterItem)
                {
                    case UiControl control:
                        GetReferencesFromUiControl(control, deviceType, fileName);
                        break;

                    case Placeholder placeholder:
                        GetReferencesFromPlaceholder(placeholder, deviceType, fileName);
                        break;

                    case GroupBox groupBox:
                        GetReferencesFromGroupBox(groupBox, deviceType, fileName);
                        break;
                }
            }
        }

        /// <summary>
        /// Each of the four optional geozone collections, plus every Overspeeding entry, may
        /// reference a collection by name.
        /// </summary>
        private void GetReferencesFromGeozones(Geozones geozones, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(geozones.Guid))
            {
                _definedGuids.Add(new ResourceReference(deviceType, fileName, geozones.Guid));
            }

            if (geozones.Priority != null)
            {
                GetReferencesFromGeoCollection(geozones.Priority, deviceType, fileName);
            }

            if (geozones.GenerateEvent != null)
            {
                GetReferencesFromGeoCollection(geozones.GenerateEvent, deviceType, fileName);
            }

            if (geozones.EventualRecords != null)
            {
                GetReferencesFromGeoCollection(geozones.EventualRecords, deviceType, fileName);
            }


            if (geozones.ShapeType != null)
            {
                GetReferencesFromGeoCollection(geozones.ShapeType, deviceType, fileName);
            }

            foreach (var over in geozones.Overspeeding)
            {
                GetReferencesFromGeoCollection(over, deviceType, fileName);
            }
        }

        /// <summary>
        /// Only the Collection name is recorded; a blank name adds nothing.
        /// </summary>
        private void GetReferencesFromGeoCollection(GeoCollection geoCollection, string deviceType, string fileName)
        {
            if (!string.IsNullOrWhiteSpace(geoCollection.Collection))
            {
                _referencedCollections.Add(new ResourceReference(deviceType, fileName, geoCollection.Collection));
            }
        }

        /// <summary>
        /// Accepts an original line as equal when the only difference is how an element is closed.
        /// For example, the original has &lt;Item a="1"&gt; with &lt;/Item&gt; on the next
        /// non-empty line, while the serializer wrote &lt;Item a="1" /&gt;. On success the original
        /// line and its cursor are updated by ref to cover the merged text.
        /// </summary>
        private bool HasASeparateClosingTag(ref string originalLine, string parsedLine, string[] originalFile, ref int originalFileLineNo)
        {
            var match = Regex.Match(originalLine, OpeningTagRegex);

            if (match.Success)
            {
                // The matched Group's text is what string.Format inserts into the patterns.
                var tag = match.Groups[1];
                var closingTagRegex = string.Format(ClosingTagRegexFormat, tag);

                // An original line that already contains its own closing tag is accepted as is,
                // once the earlier exact, whitespace and attribute-order checks have failed.
                if (Regex.IsMatch(originalLine, closingTagRegex))
                    return true;

                if (Regex.IsMatch(parsedLine, string.Format(SelfClosingTagFormat, tag)))
                {
                    // The look-ahead uses a copy of the cursor, so the real cursor moves only when
                    // the merge succeeds.
                    var initialLineNo = originalFileLineNo;
                    var nextLine = GetNonEmptyLine(originalFile, ref initialLineNo);

                    if (Regex.IsMatch(nextLine, closingTagRegex))
                    {
                        // The merged text is what the hint reports. Moving the cursor past the
                        // closing line keeps it from being read again.
                        originalLine = originalLine + nextLine;
                        originalFileLineNo = initialLineNo;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Works out which side has extra lines by searching each file for the other side's current
        /// line. Example: original A, X, B and serialized A, B, with both cursors at 2 after
        /// reading X and B. The original search finds B right after X and yields "\n", and the
        /// serialized search is at end of file and yields "". X is reported as original-only, and
        /// the serialized cursor steps back to 1 so B is read again next to the original B.
        /// </summary>
        private void CheckError(string[] file1, string[] file2, string line1, string line2, ref int lines1No, ref int lines2No)
        {
            var initialLines1No = lines1No;
            var initialLines2No = lines2No;
            // Searching the original for the serialized line measures how many original lines come
            // before that line shows up; the next call does the same in reverse.
            var extra1 = GetBlockOfLines(file1, line2, ref lines1No, initialLines1No);
            var extra2 = GetBlockOfLines(file2, line1, ref lines2No, initialLines2No);

            // Only the original has an extra block. It is reported with an empty serialized side.
            if (extra1 != "" && extra2 == "")
            {
                _reportWriter.WriteError(initialLines1No, line1 + extra1, "", null);
                // Stepping back to one before the old value makes the next read return the same
                // serialized line again, while the original cursor already sits on the line that
                // matched it.
                lines2No = initialLines2No - 1; // step back
                return;
            }

            // Mirror case: only the serialized side has an extra block, so the original cursor
            // steps back instead.
            if (extra2 != "" && extra1 == "")
            {
                _reportWriter.WriteError(initialLines1No, "", line2 + extra2, null);
                lines1No = initialLines1No - 1; // step back
                return;
            }

            // Both sides found the other's line. The side whose look-ahead went further is
            // rewound, and the shorter block is reported as the insertion. For example, if the
            // original match lies 5 lines ahead and the serialized match 1 line ahead, the
            // serialized line is reported and the original is rewound.
            if (extra1 != "" && extra2 != "")
            {
                if (lines1No - initialLines1No > lines2No - initialLines2No)
                {
                    _reportWriter.WriteError(initialLines1No, "", line2 + extra2, null);
                    lines1No = initialLines1No - 1; // step back
                    return;
                }

                _reportWriter.WriteError(initialLines1No, line1 + extra1, "", null);
                lines2No = initialLines2No - 1; // step back
                return;
            }

            // Neither side found the other's line. Both cursors are restored, because GetBlock may
            // have moved them, and the pair is reported with per-character difference indexes.
            lines1No = initialLines1No;
            lines2No = initialLines2No;
            _reportWriter.WriteError(initialLines1No, line1, line2, GetDiffIndexes(line1, line2));
        }

        /// <summary>
        /// Turns GetBlock's result into one of three values: "" when there is no extra block, "\n"
        /// when only the current line is extra, or the text of the skipped lines. lastLineNo is the
        /// cursor before the search.
        /// </summary>
        private string GetBlockOfLines(string[] allLines, string searchTerm, ref int lineNo, int lastLineNo)
        {
            // The cursor is already past the last line, so there is nothing to look ahead into.
            if (lastLineNo == allLines.Length)
                return "";

            var extras = GetBlock(allLines, searchTerm, ref lineNo);

            // A match on the line right after the current one leaves lineNo equal to the starting
            // cursor, and the only skipped line is the current one, which the caller already holds
            // as line1. "\n" marks that as a non-empty block.
            if (lineNo == lastLineNo && extras != "-")
                return "\n";

            // "-" means the look-ahead gave up and restored the cursor, which counts as no block.
            if (lineNo == lastLineNo && extras == "-")
                return "";

            if (extras == "-")
                extras = "";

            return extras;
        }

        /// <summary>
        /// Scans forward from the last consumed line (lineNo - 1) for a raw line that contains
        /// searchTerm as a substring. It returns the passed-over lines, each followed by a newline,
        /// and leaves lineNo on the matching index. When no line matches before the end, it returns
        /// "" with lineNo on the last index.
        /// </summary>
        private string GetBlock(string[] allLines, string searchTerm, ref int lineNo)
        {
            var count = 0;
            var initialLineNo = lineNo;
            var result = new StringBuilder();

            for (var i = lineNo - 1; i < allLines.Length; i++)
            {

                lineNo = i;

                if (allLines[i].Contains(searchTerm))
                    return result.ToString();

                result.AppendLine(allLines[i]);
                count++;

                // After 21 lines without a match the search gives up: the cursor is restored and
                // "-" signals the failure to GetBlockOfLines.
                if (count > 20)
                {
                    lineNo = initialLineNo;
                    return "-";
                }
            }

            return "";
        }

        /// <summary>
        /// Returns the next logical line and advances the cursor past every raw line used. Blank
        /// lines and whole-line comments are skipped. An element whose opening tag is not closed on
        /// the same line is gathered with "\n" joins until its closing tag, or until the next tag
        /// begins.
        /// </summary>
        private string GetNonEmptyLine(string[] allLines, ref int currentLineNo)
        {
            StringBuilder sb = null;
            var endOfMultiLine = string.Empty;
            var inComment = false;
            var isMultiline = false;

            while (currentLineNo < allLines.Length)
            {
                var line = allLines[currentLineNo];
                currentLineNo++;

                // The line that ends a multi-line comment is skipped whole, including any text
                // after -->.
                if (inComment && line.Contains(@"-->"))
                {
                    inComment = false;
                    continue;
                }

                if (inComment || string.IsNullOrWhiteSpace(line))
                    continue;

                // Only lines that start with <!-- after trimming count as comment lines. A comment
                // following markup stays in the line, and RemoveComments strips it during
                // comparison.
                if (line.Replace("\t", "").Trim().StartsWith(@"<!--"))
                {
                    if (!line.Contains(@"-->"))
                        inComment = true;
                    continue;
                }

                if (isMultiline)
                {
                    // The closing tag completes the element, and the opening line, any text lines
                    // and the closing line come back as one string.
                    if (Regex.IsMatch(line, endOfMultiLine))
                    {
                        sb.Append("\n" + line);
                        line = sb.ToString();
                    }
                    else if (Regex.IsMatch(line, OpeningTagRegex) || Regex.IsMatch(line, SelfClosingTagRegex))
                    {
                        // A new tag means the element has child elements, so only the text
                        // gathered so far is returned. The cursor steps back so that tag is read
                        // next; <Group> followed by <Item a="1"/> yields <Group> alone.
                        line = sb.ToString();
                        currentLineNo--;
                    }
                    else
                    {
                        // Plain content lines inside the element are added to it and reading
                        // continues.
                        sb.Append("\n" + line);
                        continue;
                    }

                    return line;
                }

                // A self-closing element is complete on its own line.
                if (Regex.IsMatch(line, SelfClosingTagRegex))
                    return line;

                var openingTagMatch = Regex.Match(line, OpeningTagRegex);
                if (openingTagMatch.Success)
                {
                    // The closing pattern built from this tag's name decides where a multi-line
                    // element ends.
                    endOfMultiLine = string.Format(ClosingTagRegexFormat, openingTagMatch.Groups[1]);

                    // An opening tag without its closing tag starts gathering; <a>text</a> on one
                    // line is returned at once.
                    if (!Regex.IsMatch(line, endOfMultiLine))
                    {
                        isMultiline = true;
                        sb = new StringBuilder(line);
                        continue;
                    }
                }

                // Closing tags and lines without tags are returned as they are.
                return line;
            }

            // This is the end marker. It is also what comes back when the array ends while an
            // element is still being gathered, and in that case the gathered text is not returned.
            return string.Empty;
        }

        /// <summary>
        /// Applies increasingly lenient checks and reports which one made the lines equal. An exact
        /// match is silent, equality once whitespace is removed is a hint, equality with attributes
        /// reordered is a warning, and a closing tag merged from the next original line is a hint.
        /// Only when all of these fail does the caller treat the pair as an error.
        /// </summary>
        private bool CompareLines(int lineNo, string line1, string line2, string[] file1, ref int file1LineNo)
        {
            // Inline comments are removed from both sides before any check.
            line1 = RemoveComments(line1);
            line2 = RemoveComments(line2);

            if (string.Compare(line1, line2, StringComparison.InvariantCulture) == 0)
            {
                return true;
            }

            if (CompareWithoutIndentation(line1, line2))
            {
                _reportWriter.WriteHint(lineNo, line1, line2, GetDiffIndexes(line1, line2));
                return true;
            }

            if (CompareWithOrderedAttributes(line1, line2))
            {
                _reportWriter.WriteWarning(lineNo, line1, line2, GetDiffIndexes(line1, line2));
                return true;
            }

            // line1 is passed by ref so the hint shows the merged original text, and file1LineNo
            // moves past the merged closing line.
            if (HasASeparateClosingTag(ref line1, line2, file1, ref file1LineNo))
            {
                _reportWriter.WriteHint(lineNo, line1, line2, GetDiffIndexes(line1, line2));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pads the shorter string with spaces and lists every position where the characters
        /// differ. "abc" against "abd" gives [2], and "ab" against "abc" compares "ab " with "abc",
        /// giving [2].
        /// </summary>
        private List<int> GetDiffIndexes(string line1, string line2)
        {
            if (line1.Length > line2.Length)
                line2 = line2.PadRight(line1.Length);
            if (line2.Length > line1.Length)
                line1 = line1.PadRight(line2.Length);

            var differs = line1.Zip(line2, (c1, c2) => !c1.Equals(c2)).ToArray();

            var errorIndexList = new List<int>();
            for (var i = 0; i < differs.Length; i++)
            {
                if (differs[i])
                    errorIndexList.Add(i);
            }

            return errorIndexList;
        }

        /// <summary>
        /// Removes every tab and space anywhere in the line, including inside attribute values.
        /// &lt;a x="1 2"/&gt; and &lt;a x="12"/&gt; therefore compare equal here.
        /// </summary>
        private bool CompareWithoutIndentation(string line1, string line2)
        {
            var removeWhites1 = line1.Replace("\t", "").Replace(" ", "");
            var removeWhites2 = line2.Replace("\t", "").Replace(" ", "");

            return string.Compare(removeWhites1, removeWhites2, StringComparison.InvariantCulture) == 0;
        }

        /// <summary>
        /// Splits each normalized line on spaces, sorts the pieces and joins them, so lines that
        /// hold the same pieces in any order compare equal. &lt;Item b="2" a="1" /&gt; and &lt;Item
        /// a="1" b="2"/&gt; both become the sorted set &lt;Item, a="1", b="2", /&gt;.
        /// </summary>
        private bool CompareWithOrderedAttributes(string line1, string line2)
        {
            var orderedAttributes1 = string.Concat(FormatLine(line1).Split(' ').OrderBy(s => s));
            var orderedAttributes2 = string.Concat(FormatLine(line2).Split(' ').OrderBy(s => s));

            return string.Compare(orderedAttributes1, orderedAttributes2, StringComparison.InvariantCulture) == 0;
        }

        /// <summary>
        /// Makes lines split the same way. Tabs are removed, a space is put between a closing quote
        /// and &gt; or /&gt;, so the last attribute stands apart from the tag end, and single
        /// spaces next to '=' are removed.
        /// </summary>
        private string FormatLine(string input)
        {
            return input.Replace("\t", "")
                .Replace("\">", "\" >")
                .Replace("\"/>", "\" />")
                .Replace(" =", "=")
                .Replace("= ", "=")
                .Trim();
        }

        /// <summary>
        /// Keeps the text before &lt;!-- and the text after --&gt;. &lt;a/&gt; &lt;!-- x --&gt;
        /// &lt;b/&gt; becomes "&lt;a/&gt;&lt;b/&gt;", a line with only --&gt; keeps what follows
        /// it, and a line with only &lt;!-- keeps what precedes it.
        /// </summary>
        private string RemoveComments(string line)
        {
            var result = line;
            if (line.Contains(@"<!--"))
                result = line.Split(new[] { "<!--" }, StringSplitOptions.None).First().TrimEnd();
            if (line.Contains(@"-->"))
                result = (line.Contains(@"<!--") ? result : "") + line.Split(new[] { "-->" }, StringSplitOptions.None).Last().TrimStart();

            return result;
        }

    }
}
