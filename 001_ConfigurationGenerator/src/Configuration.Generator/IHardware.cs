/*
 * Declares a hardware's versions and the hardware it may extend.
 */
using System.Collections.Generic;

namespace Configuration.Generator
{
    public interface IHardware
    {
        IEnumerable<string> Versions { get; }
        string Extends { get; }
        bool HasExtends { get; }
    }
}
