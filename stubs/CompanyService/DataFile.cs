// Stand-in for the company sync back end (the maker's sign-in and sync job service), NOT the real service.
// This file: the data file, one JSON document that holds everything the service knows:
//
// {
//   "ApiUsers": [ { "Username": "syncapi", "Password": "api-secret" } ],       <- plain text: the client sends
//   "Companies": [                                                               its API password decrypted
//     { "Id": 1, "ServiceGroup": "0", "SyncVersion": null,                     <- SyncVersion: written back
//       "Jobs": [                                                                 (updateSyncVersion)
//         { "Server": "127.0.0.1,14333", "DbUser": "sa",
//           "DbPassword": "<Misc.EncryptRJ256 of the db password>",            <- the client decrypts it
//           "Database": "BELTEREL",
//           "Users": [
//             { "Id": 1, "Username": "anna", "Email": "anna@example.org", "BaikalAccount": "anna",
//               "Password": "<Misc.EncryptRJ256 of the Baikal password>",      <- the client decrypts it
//               "IsActive": true, "UserRole": 1,                               <- ERole: 1 User, 2 CompanyAdmin,
//               "LastChange": null,                                            <- sync stamp, UTC ("...Z"),
//               "AddressSyncToken": 0, "CalendarSyncToken": 0 } ] } ] } ]         written back (updateSyncStamp)
// }                                                                            <- tokens: written back (updateSyncToken)
//
// User ids are unique over the whole file. A user's CompanyId is not stored: the answer takes it from its company,
// and a job's SyncVersion is its company's. Unknown members are kept as they are when the file is written back.
// The file is read afresh for every request (so hand edits count at once) and written back indented.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CompanyService
{
    public sealed class DataFile
    {
        public List<ApiUser> ApiUsers { get; set; } = new List<ApiUser>();
        public List<Company> Companies { get; set; } = new List<Company>();
        [JsonExtensionData] public IDictionary<string, JToken> Extra { get; set; }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            NullValueHandling = NullValueHandling.Include,
        };

        public static DataFile Load(string path)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(path), Settings)
                           ?? throw new InvalidDataException("empty");
                data.ApiUsers = data.ApiUsers ?? new List<ApiUser>();
                data.Companies = data.Companies ?? new List<Company>();
                foreach (var c in data.Companies)
                {
                    c.Jobs = c.Jobs ?? new List<JobEntry>();
                    foreach (var j in c.Jobs) j.Users = j.Users ?? new List<UserEntry>();
                }
                return data;
            }
            catch (JsonException e)
            {
                throw new InvalidDataException("bad data file " + path + ": " + e.Message, e);
            }
        }

        /// <summary>Writes the file through a temporary file, so a reader never sees half of it.</summary>
        public void Save(string path)
        {
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(this, Settings) + Environment.NewLine);
            if (File.Exists(path)) File.Delete(path);
            File.Move(temp, path);
        }

        public static string ToJson(object value) => JsonConvert.SerializeObject(value, Settings);
    }

    public sealed class ApiUser
    {
        public string Username { get; set; }
        public string Password { get; set; }
        [JsonExtensionData] public IDictionary<string, JToken> Extra { get; set; }
    }

    public sealed class Company
    {
        public int Id { get; set; }
        public string ServiceGroup { get; set; }
        public string SyncVersion { get; set; }
        public List<JobEntry> Jobs { get; set; } = new List<JobEntry>();
        [JsonExtensionData] public IDictionary<string, JToken> Extra { get; set; }
    }

    public sealed class JobEntry
    {
        public string Server { get; set; }
        public string DbUser { get; set; }
        public string DbPassword { get; set; }
        public string Database { get; set; }
        public List<UserEntry> Users { get; set; } = new List<UserEntry>();
        [JsonExtensionData] public IDictionary<string, JToken> Extra { get; set; }
    }

    public sealed class UserEntry
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string BaikalAccount { get; set; }
        public string Password { get; set; }
        public bool IsActive { get; set; }
        public DateTime? LastChange { get; set; }
        public int UserRole { get; set; } = 1;
        public int AddressSyncToken { get; set; }
        public int CalendarSyncToken { get; set; }
        [JsonExtensionData] public IDictionary<string, JToken> Extra { get; set; }
    }
}
