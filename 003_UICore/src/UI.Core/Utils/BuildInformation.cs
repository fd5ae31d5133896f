/*
 * Assembly-level attribute recording the brand, branch and revision of a build, set once in the
 * constructor and read-only afterwards.
 */
using System;

namespace UI.Core.Utils
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class BuildInformation : Attribute
    {
        public string Brand { get; }
        public string Branch { get; }
        public int Revision { get; }

        public BuildInformation(string brand, string branch, int revision)
        {
            Brand = brand;
            Branch = branch;
            Revision = revision;
        }
    }
}
