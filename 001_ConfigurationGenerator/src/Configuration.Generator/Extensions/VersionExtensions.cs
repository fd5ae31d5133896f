/*
 * Turns a System.Version that has unset components into a full four-part version.
 */
using System;
using System.Linq;

namespace Configuration.Generator.Extensions
{
    public static class VersionExtensions
    {
        public static Version ZeroOutUndefinedNumbers(this Version version)
        {
            var array = new[]
            {
                version.Major,
                version.Minor,
                version.Build,
                version.Revision
            };

            for (var i = 0; i < array.Length; i++)
            {
                if (array[i] == -1)
                {
                    array[i] = 0;
                }
            }

            return Version.Parse(string.Join(".", array));
        }
    }
}
