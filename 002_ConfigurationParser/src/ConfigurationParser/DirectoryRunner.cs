/*
 * Walks a folder tree and sorts each XML file into a configuration type. The match uses the file
 * name and, for some entries, the name of the file's immediate parent folder. Each recognised file
 * is passed with its type to the validator, and unrecognised files are only logged as warnings.
 * Reference checking is forwarded to the validator unchanged.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ConfigurationParser
{
    public class DirectoryRunner : IDirectoryRunner
    {
        private readonly Logger _log;
        private readonly IReportWriter _reportWriter;
        private readonly IValidator _validator;
        /// <summary>
        /// Order matters: a file gets the first entry whose pattern and parent-folder rule both
        /// match.
        /// </summary>
        private readonly List<FileType> _fileTypes;

        public DirectoryRunner(IReportWriter reportWriter, IValidator validator)
        {
            _log = LogManager.GetCurrentClassLogger();
            _reportWriter = reportWriter;
            _validator = validator;

            _fileTypes = CreateFileTypesList();
        }

        /// <summary>
        /// Analyzes files at given path. It takes all xml files found in the directory and then goes recursively into all of its sub directories.
        /// </summary>
        /// <param name="path"></param>
        public void AnalyseDir(string path)
        {
            // GetFiles with a pattern does not search subfolders, so this loop sees only this
            // folder's own XML files; subfolders are handled by the recursion below.
            var files = Directory.GetFiles(path, "*.xml");
            _log.Info($"xml files in {path}: {files.Length}");
            foreach (var file in files)
            {
                // An empty ParentDirectory matches any folder; otherwise the parent folder name
                // must be equal under ordinal, case-sensitive comparison. For example,
                // "Specs/12.xml" maps to Spec and "Exp/12.xml" maps to Exp. "Other/12.xml" matches
                // neither numeric entry nor the letters-hyphen-letters pattern, so it is skipped
                // with a warning. "en-US.xml" is treated as localization in any folder.
                var fileType = _fileTypes.FirstOrDefault(o => o.NamePattern.IsMatch(Path.GetFileName(file)) && (string.IsNullOrEmpty(o.ParentDirectory) || o.ParentDirectory == Directory.GetParent(file).Name));

                if (fileType == null)
                {
                    _log.Warn("Type of " + file + " not recognized");
                    continue;
                }

                _validator.Validate(fileType.ObjType, file);
                // The debug line is logged after validation returns, so a file whose validation
                // throws is never logged here.
                _log.Debug("Analysing " + file);
            }

            var directories = Directory.GetDirectories(path);
            _log.Info($"Directories in {path}: {directories.Length}");

            // Traversal is depth-first: a folder's files are validated before any of its
            // subfolders are entered.
            foreach (var directory in directories)
            {
                AnalyseDir(directory);
            }
        }

        public void AnalyseReferences(string type)
        {
            _validator.ValidateReferences(type);
        }

        private List<FileType> CreateFileTypesList()
        {
            // The exact-name patterns are anchored at both ends, so for example "Base.xml.bak" or
            // "MyBase.xml" matches nothing.
            return new List<FileType>
            {
                new FileType(
                    new Regex(@"^Base\.xml$"),
                    typeof(Base.Configuration)),
                new FileType(
                    new Regex(@"^BaseExtension\.xml$"),
                    typeof(BaseExtension.BaseExtensions)),
                new FileType(
                    new Regex(@"^Collections\.xml$"),
                    typeof(Collections.CollectionConfigurations)),
                new FileType(
                    new Regex(@"^Hardware\.xml$"),
                    typeof(Hardware.HardwareVersionTypes)),
                new FileType(
                    new Regex(@"^Lists\.xml$"),
                    typeof(Lists.ListConfigurations)),
                new FileType(
                    new Regex(@"^UpdateConfiguration\.xml$"),
                    typeof(UpdateConfiguration.Configuration)),
                new FileType(
                    new Regex(@"^Templates\.xml$"),
                    typeof(IoTemplates.IOTemplates)),
                new FileType(
                    "Specs",
                    new Regex(@"^[0-9]+\.xml$"),
                    typeof(Spec.Spec)),
                new FileType(
                    "Exp",
                    new Regex(@"^[0-9]+\.xml$"),
                    typeof(Exp.Exp)),
                new FileType(
                    new Regex(@"^[a-zA-Z]+-[a-zA-Z]+\.xml$"),
                    typeof(Localization.LocalizationRoot))
            };
        }
    }
}
