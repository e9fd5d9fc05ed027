// Stand-in for the host's version text (Sage.PL.Common.Tools): "major.minor.build" of a version.
using System;

namespace Sage.PL.Common.Tools
{
    public static class VersionHelpers
    {
        public static string GetReadableVersion(this string version)
            => Version.TryParse(version, out Version parsed) ? parsed.ToString(Math.Min(3, version.Split('.').Length)) : version ?? string.Empty;
    }
}
