namespace UI.Core.Services
{
    public interface IProcessService
    {
        void RunProcess(string commandPath);

        void OpenLocation(string path);

        void RunExecutable(string exePath, string parameters);
    }
}
