/*
 * Defines the "validateconfiguration" console command. Option parsing stores the three folder
 * paths and switches flags on the shared report writer as each flag is seen. Run does work only
 * when a report directory was given. It then prepares the writer, analyses the localization folder
 * (if asked) and the configuration folder, checks references for two types, and writes the
 * reports. The report writer must be initialised before any analysis, because analysis appends to
 * the buffers that Init creates.
 */
using ManyConsole;
using Mono.Options;
using System.Text;

namespace ConfigurationParser
{
    public class CheckConfigurationCommand : ConsoleCommand
    {
        private readonly IReportWriter _reportWriter;
        private readonly IDirectoryRunner _directoryRunner;
        private bool _analyzeLocalization;

        public CheckConfigurationCommand(
            IReportWriter reportWriter,
            IDirectoryRunner directoryRunner
            )
        {
            _reportWriter = reportWriter;
            _directoryRunner = directoryRunner;

            // The command is registered with an empty description, so help output shows only the
            // option table built by ToString.
            IsCommand("validateconfiguration", "");

            HasRequiredOption("config=", "Path to the configuration folder.", x => ConfigPath = x);
            HasRequiredOption("localization=", "Path to the localization folder.", x => LocalizationPath = x);
            HasOption("validatedir=", "Path to where the reports should be written to.", x => ValidationReportDirectory = x);
            // These flag options act at parse time and change the shared report writer directly,
            // so they are already in effect when Run starts.
            HasOption("c", "Write to console.", x => _reportWriter.SetWriteToConsole(true));
            HasOption("w", "Log warnings.", x => _reportWriter.SetLogWarnings(true));
            HasOption("h", "Log hints.", x => _reportWriter.SetLogHints(true));
            HasOption("validatelocalization", "Checks localization for proper structure and formatting.", x => SetAnalyzeLocalization(true));
        }

        private string ConfigPath { get; set; }
        private string LocalizationPath { get; set; }
        private string ValidationReportDirectory { get; set; }

        public override int Run(string[] remainingArguments)
        {
            // If no report directory is given, nothing is analysed and the exit code is still 0.
            if (!string.IsNullOrEmpty(ValidationReportDirectory))
            {
                RunValidationCheck();
            }

            return 0;
        }

        private void RunValidationCheck()
        {
            // Init has to come first: the writer's report buffers are created there, and the
            // analysis calls below write into them.
            _reportWriter.Init(ValidationReportDirectory);
            if (_analyzeLocalization)
            {
                _directoryRunner.AnalyseDir(LocalizationPath);
            }

            _directoryRunner.AnalyseDir(ConfigPath);
            // Reference checks run only after every file in both trees has been validated. The
            // type strings are passed as they stand.
            _directoryRunner.AnalyseReferences("FMB");
            _directoryRunner.AnalyseReferences("FMB640");
            _reportWriter.WriteAll();
        }

        private void SetAnalyzeLocalization(bool analyzeLocalization)
        {
            _analyzeLocalization = analyzeLocalization;
        }
        
        public override string ToString()
        {
            var result = new StringBuilder();
            var actualOptions = GetActualOptions();
            foreach (var option in actualOptions)
            {
                // Each row is the option names joined with " | ", padded to 16 columns, then the
                // description. The " [Optional] " label depends on the option's value type. So the
                // flag "c", whose value type is None, gets the label, while "validatedir=", whose
                // value type is Required, does not.
                result.AppendLine($"{string.Join(" | ", option.GetNames()) + (option.OptionValueType != OptionValueType.Required ? " [Optional] " : string.Empty),-16}{option.Description}");
            }
            return result.ToString();
        }
    }
}
