namespace UI.Core.Services
{
    public interface IProcessService
    {
        void OpenLocation(string path);
    }
}
