/*
 * Compares dotted version strings through System.Version, and any string that fails to parse makes
 * both checks return false.
 */
namespace UI.Core.Helpers.Extensions
{
    public static class VersionExtensions
    {
        public static bool IsEqual(string sourceVersion, string targetVersion)
        {
            if (!System.Version.TryParse(sourceVersion, out var parsedSourceVersion))
                return false;

            if (!System.Version.TryParse(targetVersion, out var parsedTargetVersion))
                return false;

            return parsedSourceVersion.Major == parsedTargetVersion.Major && parsedSourceVersion.Minor == parsedTargetVersion.Minor
                && parsedSourceVersion.Build == parsedTargetVersion.Build;
        }

        public static bool IsLowerOrEqualThan(string currentVersion, string checkVersion, bool checkMajor = true,
            bool checkMinor = true, bool checkRevision = false, bool checkBuild = false)
        {
            if (!System.Version.TryParse(currentVersion, out var cVersion))
                return false;

            if (!System.Version.TryParse(checkVersion, out var targetVersion))
                return false;

            return cVersion.IsLowerOrEqualThan(targetVersion, checkMajor, checkMinor, checkRevision, checkBuild);
        }

        /// <summary>
        /// A version that is not above the target by ordinary ordering is accepted at once.
        /// Otherwise it is rejected only when a selected part is greater. With the defaults, 1.2.5
        /// against 1.2.3 passes because only major and minor are checked and both match. 1.3.0
        /// against 1.2.9 fails on minor.
        /// </summary>
        private static bool IsLowerOrEqualThan(this System.Version currentVersion, System.Version checkVersion, bool checkMajor = true,
            bool checkMinor = true, bool checkRevision = false, bool checkBuild = false)
        {
            if (currentVersion <= checkVersion)
                return true;

            if (checkMajor && currentVersion.Major > checkVersion.Major)
                return false;

            if (checkMinor && currentVersion.Minor > checkVersion.Minor)
                return false;

            if (checkRevision && currentVersion.Revision > checkVersion.Revision)
                return false;

            if (checkBuild && currentVersion.Build > checkVersion.Build)
                return false;

            return true;
        }
    }
}
