/*
 * Contract for a report sink. Init takes the report directory, and the Set methods switch file
 * output, console output and each severity on or off. Errors, warnings and hints share one
 * signature: a line number, two line texts and an integer list.
 */
using System.Collections.Generic;

namespace ConfigurationParser
{
    public interface IReportWriter
    {
        void WriteObject(string name, string body);
        void Init(string reportDirectory);
        void WriteError(int lineNo, string line1, string line2, List<int> diffs);
        void WriteHint(int lineNo, string line1, string line2, List<int> diffs);
        void WriteWarning(int lineNo, string line1, string line2, List<int> diffs);
        void WriteFileName(string fileName);
        void WriteAll();
        void SetWriteToFile(bool writeToFile);
        void SetWriteToConsole(bool writeToConsole);
        void SetLogErrors(bool logError);
        void SetLogWarnings(bool logWarning);
        void SetLogHints(bool logHint);
    }
}
