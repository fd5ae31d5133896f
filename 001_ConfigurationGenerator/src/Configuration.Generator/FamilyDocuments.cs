/*
 * Loads the XML documents of one firmware family, either from embedded resources of an assembly
 * loaded by name or from files on disk, as FamilySettings.LoadedFromAssembly chooses.
 * LoadDocuments fills the seven document properties and LoadSpecAndExpFiles fills SpecFiles and
 * ExpFiles. Both return the instance so they can be chained, and neither depends on the other.
 * Add-on files are parsed into SpecFile objects whose Patch entries hold the Add, Remove and
 * Modify items of each numbered patch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Configuration.Generator
{
    public class FamilyDocuments
    {
        private readonly FamilySettings _settings;

        public FamilyDocuments(FamilySettings settings)
        {
            _settings = settings;
            // Both lists start empty so AddAddOnFile can check them for duplicate ids without null
            // checks.
            SpecFiles = new List<SpecFile>();
            ExpFiles = new List<SpecFile>();
        }

        public XDocument BaseDoc { get; set; }
        public XDocument BaseExtensionDoc { get; set; }
        public XDocument CollectionsDoc { get; set; }
        public XDocument ListsDoc { get; set; }
        public XDocument HardwareDoc { get; set; }
        public XDocument UpdateConfigurationDoc { get; set; }
        public XDocument TemplatesDoc { get; set; }
        public List<SpecFile> SpecFiles { get; set; }
        public List<SpecFile> ExpFiles { get; set; }

        public FamilyDocuments LoadDocuments()
        {
            // In the resource branch every stream is opened before any is parsed, and the using
            // declarations dispose all of them when the branch returns.
            if (_settings.LoadedFromAssembly)
            {
                var asm = Assembly.Load("Brand");

                using var baseStream = asm.GetManifestResourceStream(_settings.BasePath);
                using var baseExtensionStream = asm.GetManifestResourceStream(_settings.BaseExtensionsPath);
                using var collectionsStream = asm.GetManifestResourceStream(_settings.CollectionsPath);
                using var listsStream = asm.GetManifestResourceStream(_settings.ListsPath);
                using var hardwareStream = asm.GetManifestResourceStream(_settings.HardwarePath);
                using var updateConfigurationStream = asm.GetManifestResourceStream(_settings.UpdateConfigurationPath);
                using var templatesStream = asm.GetManifestResourceStream(_settings.TemplatesPath);

                // A missing resource yields a null stream, which becomes an ArgumentNullException
                // carrying the settings property name, so the failure names the document instead
                // of surfacing inside XDocument.Load.
                BaseDoc = XDocument.Load(baseStream ?? throw new ArgumentNullException(nameof(_settings.BasePath)));

                BaseExtensionDoc = XDocument.Load(baseExtensionStream ?? throw new ArgumentNullException(nameof(_settings.BaseExtensionsPath)));

                CollectionsDoc = XDocument.Load(collectionsStream ?? throw new ArgumentNullException(nameof(_settings.CollectionsPath)));

                ListsDoc = XDocument.Load(listsStream ?? throw new ArgumentNullException(nameof(_settings.ListsPath)));

                HardwareDoc = XDocument.Load(hardwareStream ?? throw new ArgumentNullException(nameof(_settings.HardwarePath)));

                UpdateConfigurationDoc = XDocument.Load(updateConfigurationStream ?? throw new ArgumentNullException(nameof(_settings.UpdateConfigurationPath)));

                // Templates are optional: a missing resource gives a document with an empty
                // IOTemplates root instead of an exception.
                TemplatesDoc = templatesStream == null ? XDocument.Parse("<?xml version=\"1.0\"?><IOTemplates />") : XDocument.Load(templatesStream);

                return this;
            }

            // Paths built by FamilySettings are never null, so here a missing file shows up as the
            // exception from XDocument.Load rather than from the null check.
            BaseDoc = XDocument.Load(_settings.BasePath ?? throw new ArgumentNullException(nameof(_settings.BasePath)));

            BaseExtensionDoc = XDocument.Load(_settings.BaseExtensionsPath ?? throw new ArgumentNullException(nameof(_settings.BaseExtensionsPath)));

            CollectionsDoc = XDocument.Load(_settings.CollectionsPath ?? throw new ArgumentNullException(nameof(_settings.CollectionsPath)));

            ListsDoc = XDocument.Load(_settings.ListsPath ?? throw new ArgumentNullException(nameof(_settings.ListsPath)));

            HardwareDoc = XDocument.Load(_settings.HardwarePath ?? throw new ArgumentNullException(nameof(_settings.HardwarePath)));

            UpdateConfigurationDoc = XDocument.Load(_settings.UpdateConfigurationPath ?? throw new ArgumentNullException(nameof(_settings.UpdateConfigurationPath)));

            // Only FileNotFoundException counts as an absent templates file and is replaced by an
            // empty IOTemplates document; other load errors propagate.
            try
            {
                TemplatesDoc = XDocument.Load(_settings.TemplatesPath);
            }
            catch (FileNotFoundException)
            {
                TemplatesDoc = XDocument.Parse("<?xml version=\"1.0\"?><IOTemplates />");
            }

            return this;
        }

        public FamilyDocuments LoadSpecAndExpFiles()
        {
            // Spec files load before Exp files, and each kind goes only into its own list.
            LoadAddOnFiles(FamilyAddOnType.Spec);
            LoadAddOnFiles(FamilyAddOnType.Exp);
            return this;
        }

        private void LoadAddOnFiles(FamilyAddOnType type)
        {
            // Spec and Exp differ only in which path array is read and which list receives the
            // parsed files.
            var paths = type == FamilyAddOnType.Spec ? _settings.SpecFilesPaths : _settings.ExpFilesPaths;

            if (_settings.LoadedFromAssembly)
            {
                foreach (var path in paths)
                {
                    using var stream = Assembly.Load("Brand").GetManifestResourceStream(path);
                    // Resource names are dotted, so the family and folder prefix is stripped
                    // first; otherwise GetFileNameWithoutExtension would keep that prefix. For
                    // example, a resource ending in .Specs.12.xml becomes 12.xml and then 12, the
                    // id that AddAddOnFile parses.
                    var fileName = Path.GetFileNameWithoutExtension(path.Replace($"Brand.Configurations.{_settings.FamilyName}.{(type == FamilyAddOnType.Spec ? "Specs" : "Exp")}.", ""));
                    var doc = XDocument.Load(stream);
                    AddAddOnFile(fileName, doc, type);
                }

                return;
            }

            foreach (var path in paths) {
                var fileName = Path.GetFileNameWithoutExtension(path);
                // Paths with no file name part, such as an empty string, are skipped.
                if (!string.IsNullOrEmpty(fileName))
                {
                    var doc = XDocument.Load(path);
                    AddAddOnFile(fileName, doc, type);
                }
            }
        }

        private void AddAddOnFile(string fileName, XDocument addOnFileContent, FamilyAddOnType type)
        {
            // The file name is the add-on id; a name that is not an integer, such as notes, drops
            // the file without any error.
            if (!int.TryParse(fileName, out var id))
            {
                return;
            }

            var file = new SpecFile(id);

            if (addOnFileContent.Root != null)
            {
                // DescendantsAndSelf also matches the root when it is itself a Patch element, so a
                // file may hold one patch as its root or many nested ones.
                foreach (var item in addOnFileContent.Root.DescendantsAndSelf("Patch"))
                {
                    // A patch without an integer No attribute is skipped, while the rest of the
                    // file is still read.
                    if (!int.TryParse(item.Attribute("No")?.Value, out var no))
                    {
                        continue;
                    }

                    // Items come only from direct Add, Remove and Modify children of the patch; a
                    // missing section gives an empty list.
                    var add = item.Elements("Add").Elements("Item").ToList();
                    var remove = item.Elements("Remove").Elements("Item").ToList();
                    var modify = item.Elements("Modify").Elements("Item").ToList();

                    var patch = new Patch(no, add, remove, modify);
                    file.Patches.Add(patch);
                }
            }

            // The first file loaded for an id is kept; a later file with the same id is parsed but
            // discarded.
            if (type == FamilyAddOnType.Spec && SpecFiles.All(x => x.Id != id))
            {
                SpecFiles.Add(file);
            }

            if (type == FamilyAddOnType.Exp && ExpFiles.All(x => x.Id != id))
            {
                ExpFiles.Add(file);
            }
        }
    }
}
