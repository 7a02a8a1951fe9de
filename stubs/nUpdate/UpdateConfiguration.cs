// Stand-in for the nUpdate library, NOT the real one: the JSON update configuration of this stand-in's
// own format (described at the top of UpdateManager.cs), read with DataContractJsonSerializer.

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace nUpdate.Updating
{
    [DataContract]
    internal sealed class UpdateConfiguration
    {
        [DataMember(Name = "packages")] public List<UpdatePackageEntry> Packages;
    }

    [DataContract]
    internal sealed class UpdatePackageEntry
    {
        [DataMember(Name = "version")] public string Version;
        [DataMember(Name = "url")] public string Url;
        [DataMember(Name = "size")] public long Size;
        [DataMember(Name = "signature")] public string Signature;

        // Filled in by the UpdateManager after reading.
        [IgnoreDataMember] public UpdateVersion ParsedVersion;
        [IgnoreDataMember] public Uri PackageUri;
        [IgnoreDataMember] public string LocalPath;
    }
}
