/*
 * Launches external programs for the UI: a path through the shell, a folder in Explorer, or an
 * executable with arguments. Every method catches start failures and only logs them, so callers
 * get no signal that nothing opened.
 */
using System;
using NLog;

namespace UI.Core.Services
{
    public class ProcessService : IProcessService
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public ProcessService()
        {
        }
        public void RunProcess(string commandPath)
        {
            try
            {
                // Disposing the Process object at the end of scope releases only its handle; the
                // started program keeps running and is not waited for.
                using var myProcess = new System.Diagnostics.Process();
                myProcess.StartInfo.FileName = commandPath;
                // Shell execute lets a document or folder path open with its associated program,
                // not only an executable.
                myProcess.StartInfo.UseShellExecute = true;
                myProcess.Start();
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to open path: " + commandPath);
            }
        }

        public void OpenLocation(string path)
        {
            try
            {
                using var myProcess = new System.Diagnostics.Process();
                myProcess.StartInfo.FileName = "explorer";
                myProcess.StartInfo.Arguments = path;
                myProcess.Start();
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to open directory: " + path);
            }
        }

        public void RunExecutable(string exePath, string parameters)
        {
            try
            {
                using var myProcess = new System.Diagnostics.Process();
                myProcess.StartInfo.FileName = exePath;
                // The parameters string is handed over as one raw command line, so the caller must
                // quote any argument containing spaces.
                myProcess.StartInfo.Arguments = parameters;
                myProcess.Start();
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to open path " + exePath + " with parameters " + parameters);
            }
        }
    }
}
