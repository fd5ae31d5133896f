/*
 * Contract to analyse a directory path, and to analyse references for a given type string.
 */
namespace ConfigurationParser
{
    public interface IDirectoryRunner
    {
        void AnalyseDir(string path);

        void AnalyseReferences(string type);
    }
}
