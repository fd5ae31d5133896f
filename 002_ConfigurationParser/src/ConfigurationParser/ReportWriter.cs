/*
 * Collects validation findings at three severities: hints, warnings and errors. Each finding is
 * sent to an NLog logger, and, when file output is on, also to one HTML report per severity.
 * Severity flags decide what is recorded at all, and only errors start enabled. Init must run
 * before any Write call while file output is on, because it creates the report buffers and sets
 * the output folder. Error rows are held in a per-file table. That table is appended to the error
 * report when the next file name arrives or when WriteAll runs.
 */
using NLog;
using NLog.Conditions;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NLog.Config;
using NLog.Layouts;

namespace ConfigurationParser
{
    public class ReportWriter : IReportWriter
    {
        private StringBuilder _hintReportLines;
        private StringBuilder _warningReportLines;
        private StringBuilder _errorReportLines;
        private string _reportPath;
        /// <summary>
        /// Columns: line number right-aligned in 6 characters, then each of the two lines
        /// left-aligned and padded to 100 characters.
        /// </summary>
        private const string ConsoleFormat = "{0, 6} | {1, -100} | {2, -100}";
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the error table rows of the current file until WriteFileName or WriteAll moves
        /// them into the error report.
        /// </summary>
        private StringBuilder _tableData;
        private bool _writeToFile;
        private bool _logError;
        private bool _logWarning;
        private bool _logHint;

        public ReportWriter()
        {
            _tableData = new StringBuilder();
            // Replaces the global NLog configuration with an empty one. Log output therefore
            // appears only after SetWriteToConsole(true) adds the console target.
            LogManager.Configuration = new LoggingConfiguration();
            _logger = LogManager.GetCurrentClassLogger();

            // Defaults: file reports on, console off, errors recorded. Warnings and hints stay off
            // until their setters are called.
            SetWriteToFile(true);
            SetWriteToConsole(false);
            SetLogErrors(true);
        }

        /// <summary>
        /// Overwrites "&lt;name&gt;.xml" in the report folder set by Init. Does nothing when file
        /// output is off.
        /// </summary>
        public void WriteObject(string name, string body)
        {
            if (!_writeToFile)
                return;

            using (var sw = new StreamWriter(Path.Combine(_reportPath, name + ".xml"), false, Encoding.UTF8))
            {
                sw.Write(body);
                sw.Close();
            }
        }

        public void Init(string reportDirectory)
        {
            _reportPath = reportDirectory;

            // The buffers are created only when file output is on. Every Write method returns
            // before touching them when it is off.
            if (_writeToFile)
            {
                if (!Directory.Exists(_reportPath))
                {
                    Directory.CreateDirectory(_reportPath);
                }

                _hintReportLines = new StringBuilder().AppendLine("<meta charset=\"UTF-8\"> ");
                _hintReportLines.AppendLine(@"<body style=""font-family:Courier"">");
                _warningReportLines = new StringBuilder().AppendLine("<meta charset=\"UTF-8\"> ");
                _warningReportLines.AppendLine(@"<body style=""font-family:Courier"">");
                _errorReportLines = new StringBuilder().AppendLine("<meta charset=\"UTF-8\"> ");
                _errorReportLines.AppendLine(@"<body style=""font-family:Courier"">");
                // Starts a fresh error table, so rows from an earlier run are not carried into
                // this report.
                _tableData = new StringBuilder();
            }
        }

        public void WriteAll()
        {
            // With file output off, WriteAll writes nothing, including any pending error rows.
            if (!_writeToFile) return;

            if (_logHint)
            {
                using (var sw = new StreamWriter(Path.Combine(_reportPath, "hints.html"), false, Encoding.UTF8))
                {
                    sw.WriteLine(_hintReportLines);
                    sw.Close();
                }
            }

            if (_logWarning)
            {
                using (var sw = new StreamWriter(Path.Combine(_reportPath, "warnings.html"), false, Encoding.UTF8))
                {
                    sw.WriteLine(_warningReportLines);
                    sw.Close();
                }
            }

            if (_logError)
            {
                // Moves the last file's pending error rows into the report. WriteFileName flushes
                // a file's rows only when the next file begins.
                if (_tableData.Length > 0)
                {
                    _errorReportLines.AppendLine("<table border=\"1px\" cellspacing=\"0\">");
                    _errorReportLines.AppendLine("<tr>" + "<th>Line" + "<th>Original" + "</th>" +
                                                 "<th>Formatted" + "</th>" + "</tr>");
                    _errorReportLines.Append(_tableData);
                    _errorReportLines.AppendLine("</table>");
                    _tableData.Clear();
                }

                // errors.html is written whenever error logging is on, even if no error was
                // recorded.
                using (var sw = new StreamWriter(Path.Combine(_reportPath, "errors.html"), false, Encoding.UTF8))
                {
                    sw.WriteLine(_errorReportLines);
                    sw.Close();
                }
            }
        }

        public void WriteHint(int lineNo, string line1, string line2, List<int> diffs)
        {
            if (!_logHint)
            {
                return;
            }

            // The null-conditional Trim allows null lines. The console text is trimmed, while the
            // HTML keeps the lines untrimmed.
            var consoleLog = string.Format(ConsoleFormat, lineNo, line1?.Trim(), line2?.Trim());
            _logger.Info(consoleLog);

            if (!_writeToFile) return;

            _hintReportLines.AppendLine($"<B>Line: {lineNo}</B><BR>");
            _hintReportLines.Append("<B>[</B>");
            // Each side gets its own copy of the diff index list, made by ToList.
            WriteChars(_hintReportLines, line1, diffs?.ToList());
            _hintReportLines.Append("<B>]</B><BR>");
            _hintReportLines.Append("<B>[</B>");
            WriteChars(_hintReportLines, line2, diffs?.ToList());
            _hintReportLines.Append("<B>]</B><BR>");
        }

        public void WriteWarning(int lineNo, string line1, string line2, List<int> diffs)
        {
            if (!_logWarning)
            {
                return;
            }

            var consoleLog = string.Format(ConsoleFormat, lineNo, line1?.Trim(), line2?.Trim());
            _logger.Warn(consoleLog);

            if (!_writeToFile) return;

            _warningReportLines.AppendLine($"<B>Line: {lineNo}</B><BR>");
            _warningReportLines.Append("<B>[</B>");
            WriteChars(_warningReportLines, line1, diffs?.ToList());
            _warningReportLines.Append("<B>]</B><BR>");
            _warningReportLines.Append("<B>[</B>");
            WriteChars(_warningReportLines, line2, diffs?.ToList());
            _warningReportLines.Append("<B>]</B><BR>");
        }

        public void WriteError(int lineNo, string line1, string line2, List<int> diffs)
        {
            if (!_logError)
            {
                return;
            }

            // A finding where both lines are null or whitespace is dropped completely: nothing
            // goes to the console and no row is added.
            if (string.IsNullOrWhiteSpace(line1) && string.IsNullOrWhiteSpace(line2))
            {
                return;
            }

            var consoleLog = string.Format(ConsoleFormat, lineNo, line1?.Trim(), line2?.Trim());
            _logger.Error(consoleLog);

            if (!_writeToFile) return;

            // Error findings become table rows in the pending table rather than going straight
            // into the error report, so they can be grouped under their file heading.
            _tableData.AppendLine($@"<tr><td width=""100px"">{lineNo}</td>");
            _tableData.Append(@"<td width=""50%"">");
            WriteChars(_tableData, line1, diffs?.ToList());
            _tableData.Append(@"</td><td width=""50%"">");
            WriteChars(_tableData, line2, diffs?.ToList());
            _tableData.Append("</td></tr>");
        }

        /// <summary>
        /// With null diffs, the whole line is escaped, or replaced by a red REMOVED marker when it
        /// is blank. Otherwise each diff value is a zero-based character index to highlight, and
        /// consecutive highlighted characters share one orange bold span. For example, "abcd" with
        /// diffs [2, 3] becomes "ab", then an opening span, "cd", and a closing span. Indexes at or
        /// beyond the line length have no effect.
        /// </summary>
        private void WriteChars(StringBuilder report, string line, List<int> diffs)
        {
            var highlighted = false;

            if (diffs == null)
            {
                line = (string.IsNullOrWhiteSpace(line)) ? "<font color=\"Red\"><B>REMOVED</B></font>" : EscapeXmlTags(line);
                report.Append(line);
                return;
            }

            for (var index = 0; index < line.Length; index++)
            {
                var currChar = line[index];
                var text = new StringBuilder(EscapeXmlTags(currChar.ToString()));
                // Exists scans the whole diff list once for every character.
                var currentHighlighted = diffs.Exists(l => l == index);

                if (currentHighlighted)
                {
                    if (!highlighted)
                    {
                        text.Insert(0, "<font color=\"orange\"><B>");
                    }

                    highlighted = true;
                }
                else
                {
                    if (highlighted)
                    {
                        text.Append("</B></font>");
                    }

                    highlighted = false;
                }

                report.Append(text);
            }

            // Closes a span that is still open because the highlighted run reached the end of the
            // line.
            if (highlighted)
            {
                report.Append("</B></font>");
            }
        }

        /// <summary>
        /// The file name is logged once for each enabled severity, so with all three enabled it
        /// appears three times in the log.
        /// </summary>
        public void WriteFileName(string fileName)
        {
            if (_logHint)
            {
                _logger.Info(fileName);
            }
            if (_logWarning)
            {
                _logger.Warn(fileName);
            }
            if (_logError)
            {
                _logger.Error(fileName);
            }
            
            if (!_writeToFile)
            {
                return;
            }

            var fileLine = "<B><font color=\"blue\">File: " + fileName + "</font></B><BR>";

            if (_logHint)
            {
                _hintReportLines.AppendLine(fileLine);
            }

            if (_logWarning)
            {
                _warningReportLines.AppendLine(fileLine);
            }

            if (_logError)
            {
                // Flushes the previous file's pending rows before this file's heading is added.
                // Each table therefore lands under the heading of the file it belongs to.
                if (_tableData.Length > 0)
                {
                    _errorReportLines.AppendLine("<table border=\"1px\" cellspacing=\"0\">");
                    _errorReportLines.AppendLine("<tr>" + "<th>Line" + "<th>Original" + "</th>" +
                                                 "<th>Formatted" + "</th>" + "</tr>");
                    _errorReportLines.Append(_tableData);
                    _errorReportLines.AppendLine("</table>");
                    _tableData.Clear();
                }
                
                _errorReportLines.AppendLine(fileLine);
            }
        }

        private string EscapeXmlTags(string txt)
        {
            // Only angle brackets are escaped. Ampersands and quotes pass through unchanged.
            return txt.Replace("<", "&lt;").Replace(">", "&gt;");
        }
        
        public void SetWriteToFile(bool writeToFile)
        {
            _writeToFile = writeToFile;
        }

        public void SetWriteToConsole(bool writeToConsole)
        {
            if (writeToConsole)
            {
                // This name must match the one passed to RemoveTarget, so that turning console
                // output off removes this target.
                const string consoleName = "console";
                var target = new ColoredConsoleTarget(consoleName);
                target.Layout = new SimpleLayout("${level:uppercase=true}|${message}");
                target.Encoding = new UTF8Encoding(false);
                var warningRule = new ConsoleRowHighlightingRule
                {
                    Condition = ConditionParser.ParseExpression("level == LogLevel.Warn"),
                    ForegroundColor = ConsoleOutputColor.Yellow
                };
                target.RowHighlightingRules.Add(warningRule);
                var errorRule = new ConsoleRowHighlightingRule
                {
                    Condition = ConditionParser.ParseExpression("level == LogLevel.Error"),
                    ForegroundColor = ConsoleOutputColor.Red
                };
                target.RowHighlightingRules.Add(errorRule);
                // The rule covers all levels. Which severities appear is therefore decided by the
                // _log flags above, not by NLog.
                LogManager.Configuration.AddRuleForAllLevels(target);
            }
            else
            {
                LogManager.Configuration.RemoveTarget("console");
            }

            // Assigning the configuration back to itself makes NLog apply the added or removed
            // target.
            LogManager.Configuration = LogManager.Configuration;
        }

        public void SetLogErrors(bool logError)
        {
            _logError = logError;
        }

        public void SetLogWarnings(bool logWarning)
        {
            _logWarning = logWarning;
        }

        public void SetLogHints(bool logHint)
        {
            _logHint = logHint;
        }
    }

}
