/*
 * Runs the parser's validateconfiguration command end to end and checks the HTML reports, help
 * text and console output it produces. Each instance copies every XML under Data/Parser/Clean into
 * its own temporary root, keeping the relative layout, and Dispose deletes that root. Run drives
 * the command in steps: parse the options, check the required ones, then run. RunValidation always
 * supplies the config, localization and report folders. The parametrized tests change one copied
 * file before validating, then count the rows in errors.html.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Configuration.Generator.Interpreters;
using ConfigurationParser;
using ManyConsole;
using Xunit;

namespace Configurator.Tests
{
    public class ParserTests : IDisposable
    {
        private readonly string _root;
        private readonly string _config;
        private readonly string _localization;
        private readonly string _reports;

        public ParserTests()
        {
            // xUnit creates a new instance for each test, so each test gets its own GUID-named
            // root and runs never share copies or reports.
            _root = Path.Combine(Path.GetTempPath(), "parser-" + Guid.NewGuid().ToString("N"));
            _config = Path.Combine(_root, "config");
            _localization = Path.Combine(_root, "loc");
            _reports = Path.Combine(_root, "reports");

            var clean = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Parser", "Clean");
            foreach (var file in Directory.GetFiles(clean, "*.xml", SearchOption.AllDirectories))
            {
                // Stripping the source prefix keeps subfolders, so ".../Clean/config/Specs/1.xml"
                // becomes _root + "/config/Specs/1.xml", under the folder that _config names.
                var copy = _root + file.Substring(clean.Length);
                // Needed for nested folders such as Specs; it does nothing when the folder already
                // exists.
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        public void Dispose()
        {
            // Recursive, so the copied data and any reports folder a run created go together.
            Directory.Delete(_root, true);
        }

        // Joined as Entry.Main joins them.
        private static void Run(params string[] args)
        {
            var factory = new CommandFactory(new ReportWriter(), new HardwareVersionInterpreter());
            var parser = factory.GetConsoleCommand();
            var options = parser.GetActualOptions();
            // Parse consumes every argument, which is why Run later receives an empty array.
            options.Parse(args);
            // Must come before Run: a missing required option throws ConsoleHelpAsException here,
            // before anything is written.
            parser.CheckRequiredArguments();
            parser.Run(Array.Empty<string>());
        }

        private void RunValidation(params string[] flags)
        {
            var args = new[] { "validateconfiguration", "--config=" + _config, "--localization=" + _localization, "--validatedir=" + _reports };
            Run(args.Concat(flags).ToArray());
        }

        private string Report(string name) => File.ReadAllText(Path.Combine(_reports, name));

        /// <summary>
        /// Counts only rows whose first cell is a td element, so rows of any other shape are not
        /// counted.
        /// </summary>
        private static int ErrorRows(string errors) => Regex.Matches(errors, "<tr><td").Count;

        [Fact]
        public void WithoutArgumentsTheHelpListsTheOptionsWithTheirDescriptions()
        {
            var help = new CommandFactory(new ReportWriter(), new HardwareVersionInterpreter()).GetConsoleCommand().ToString();

            Assert.Contains("config", help);
            Assert.Contains("Path to the configuration folder.", help);
            Assert.Contains("validatelocalization [Optional]", help);
            Assert.Contains("Log hints.", help);
        }

        [Fact]
        public void SerializedValuesReadBackAsTheyWere()
        {
            var item = new ConfigurationParser.Base.Item { Label = "a < b & \"c\"\nd" };

            Assert.Equal(item.Label, Serializer.DeserializeFromString<ConfigurationParser.Base.Item>(Serializer.Serialize(item)).Label);
        }

        [Fact]
        public void CleanFolderIsValidatedRecursivelyIntoAllThreeReportsWithoutErrorRows()
        {
            // With -w and -h, warnings.html and hints.html are written too; without them the run
            // writes no warnings.html, as the last test checks.
            RunValidation("-w", "-h");

            var errors = Report("errors.html");
            // The header for Specs/1.xml shows that files in subfolders are validated.
            Assert.Contains("File: " + Path.Combine(_config, "Specs", "1.xml"), errors);
            Assert.Equal(0, ErrorRows(errors));
            Assert.DoesNotContain("<table", Report("warnings.html"));
            Assert.DoesNotContain("<table", Report("hints.html"));
        }

        [Fact]
        public void ConsoleOutputIsPlainText()
        {
            // Runs the built executable under mono in its own process, so the real standard output
            // is captured; -c is the only flag added to the folder options.
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigurationParser.exe")}\" validateconfiguration \"--config={_config}\" \"--localization={_localization}\" \"--validatedir={_reports}\" -c")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (var parser = Process.Start(start))
            {
                // Closing the redirected input gives the process end-of-input at once, so it
                // cannot block waiting for a read.
                parser.StandardInput.Close();
                var output = new MemoryStream();
                // Draining output before WaitForExit keeps the child from stalling on a full pipe;
                // the raw bytes are decoded as UTF-8 and compared ordinally.
                parser.StandardOutput.BaseStream.CopyTo(output);
                Assert.Contains("ERROR|" + Path.Combine(_config, "Base.xml"), Encoding.UTF8.GetString(output.ToArray()), StringComparison.Ordinal);
                parser.WaitForExit();
            }
        }

        [Fact]
        public void LocalizationFolderIsValidatedOnlyWhenAsked()
        {
            var localizationHeader = "File: " + Path.Combine(_localization, "en-US.xml");

            RunValidation();
            Assert.DoesNotContain(localizationHeader, Report("errors.html"));

            // Same folders as the first run; only the flag differs.
            RunValidation("--validatelocalization");
            Assert.Contains(localizationHeader, Report("errors.html"));
        }

        [Fact]
        public void MissingRequiredOptionStopsBeforeAnyReport()
        {
            var e = Assert.Throws<ConsoleHelpAsException>(() =>
                Run("validateconfiguration", "--localization=" + _localization, "--validatedir=" + _reports));

            Assert.Equal("Missing option: config", e.Message);
            // The reports folder is never created, because the required-option check throws first.
            Assert.False(Directory.Exists(_reports));
        }

        [Theory]
        [InlineData("Base.xml", "<List List=", "<Collection ParameterId=\"2\" Collection=\"Nope\" />\n      <List List=", "Collection \"Nope\" has not been defined.")]
        [InlineData("BaseExtension.xml", "Version=\"FMB920:1\"", "Version=\"fmb\"", "Hardware version pattern 'fmb' is not valid.")]
        [InlineData("Specs/1.xml", "g-list", "nope", "Guid \"nope\" has not been defined.")]
        public void OneFaultGivesExactlyItsErrorRowAndTheRunGoesOn(string file, string text, string replacement, string error)
        {
            // Replace works on the copy only, e.g. inserting a Collection element that names the
            // undefined "Nope" before "<List List=" in Base.xml.
            var path = Path.Combine(_config, file);
            File.WriteAllText(path, File.ReadAllText(path).Replace(text, replacement));

            RunValidation();

            var errors = Report("errors.html");
            Assert.Equal(1, ErrorRows(errors));
            Assert.Contains(error, errors);
            // No -w flag is passed, so warnings.html must not exist.
            Assert.False(File.Exists(Path.Combine(_reports, "warnings.html")));
        }
    }
}
