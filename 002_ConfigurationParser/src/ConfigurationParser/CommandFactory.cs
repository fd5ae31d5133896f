/*
 * Builds the command's object graph. One injected report writer is shared by the validator, the
 * directory runner and the command, so the flags set from the command line govern everything the
 * validator and runner report.
 */
using Configuration.Generator.Interpreters;
using ManyConsole;

namespace ConfigurationParser
{
    public class CommandFactory
    {
        private readonly IReportWriter _reportWriter;
        private readonly IHardwareVersionInterpreter _hardwareVersionInterpreter;

        public CommandFactory(
            IReportWriter reportWriter, 
            IHardwareVersionInterpreter hardwareVersionInterpreter)
        {
            _reportWriter = reportWriter;
            _hardwareVersionInterpreter = hardwareVersionInterpreter;
        }
        
        /// <summary>
        /// Each call creates a new validator and directory runner but reuses the same report writer
        /// and hardware version interpreter.
        /// </summary>
        public ConsoleCommand GetConsoleCommand()
        {
            var validator = new Validator(_reportWriter, _hardwareVersionInterpreter);
            var directoryRunner = new DirectoryRunner(_reportWriter, validator);
            return new CheckConfigurationCommand(_reportWriter, directoryRunner);
        }
    }
}
