// Stand-in for the nUpdate library, NOT the real one: a version number such as "1.2.3.0",
// only as far as the stand-in's UpdateManager needs it.

using System;

namespace nUpdate.Updating
{
    public sealed class UpdateVersion : IComparable<UpdateVersion>
    {
        private readonly Version _version;

        public UpdateVersion(string version)
        {
            if (string.IsNullOrWhiteSpace(version)) throw new ArgumentNullException(nameof(version));
            _version = Normalize(Version.Parse(version.Trim()));
        }

        public UpdateVersion(Version version)
        {
            _version = Normalize(version ?? throw new ArgumentNullException(nameof(version)));
        }

        // "1.2" and "1.2.0.0" are the same version.
        private static Version Normalize(Version v) =>
            new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));

        public int CompareTo(UpdateVersion other) => other == null ? 1 : _version.CompareTo(other._version);

        public override bool Equals(object obj) => obj is UpdateVersion other && _version.Equals(other._version);

        public override int GetHashCode() => _version.GetHashCode();

        public override string ToString() => _version.ToString();
    }
}
