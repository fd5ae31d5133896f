/*
 * Declares expansion of a hardware version pattern into single versions.
 */
using System.Collections.Generic;

namespace Configuration.Generator.Interpreters
{
    public interface IHardwareVersionInterpreter
    {
        ICollection<string> ParseHardwareVersions(string pattern);
    }
}
