// Stand-in for the company sync back end (the maker's sign-in and sync job service), NOT the real service.
// This file: the data file, one JSON document (names are case-insensitive on reading):
//   {
//     "ApiUsers":  [ { "Username": "syncapi", "Password": "api-secret" } ],
//     "Companies": [ { "Id": 1, "ServiceGroup": "0", "SyncVersion": null,
//                      "Jobs": [ { "Server": "127.0.0.1,14333", "DbUser": "sa", "DbPassword": "<encrypted>",
//                                  "Database": "BELTEREL",
//                                  "Users": [ { "Id": 1, "Username": "anna", "Email": "anna@example.org",
//                                               "BaikalAccount": "anna", "Password": "<encrypted>", "IsActive": true,
//                                               "LastChange": null, "UserRole": 1,
//                                               "AddressSyncToken": 0, "CalendarSyncToken": 0 } ] } ] } ]
//   }
// - ApiUsers: who may log in (authentication/login); the password is plain text, as the client sends it.
// - DbPassword and the users' Password are Misc.EncryptRJ256 (com.belterel.mobilesync.artifacts) of the plain text: the client decrypts both.
// - UserRole is ERole: 1 User, 2 CompanyAdmin, 3 Service, 4 SuperAdmin. User ids are unique over the whole file.
// - A user's CompanyId is not stored: the answer takes it from its company; a job's SyncVersion is its company's.
// - Written back: SyncVersion (updateSyncVersion), AddressSyncToken/CalendarSyncToken (updateSyncToken) and
//   LastChange, the sync stamp, in UTC as "yyyy-MM-ddTHH:mm:ssZ" (updateSyncStamp).
// The file is read afresh for every request (hand edits count at once) and written back indented through a
// temporary file; members it does not know are kept.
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

        private static readonly JsonSerializerSettings Settings =
            new JsonSerializerSettings { Formatting = Formatting.Indented, DateTimeZoneHandling = DateTimeZoneHandling.Utc };

        public static DataFile Load(string path)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(path), Settings)
                           ?? throw new InvalidDataException("empty data file " + path);
                data.ApiUsers = data.ApiUsers ?? new List<ApiUser>();
                data.Companies = data.Companies ?? new List<Company>();
                foreach (var c in data.Companies) foreach (var j in c.Jobs = c.Jobs ?? new List<JobEntry>()) j.Users = j.Users ?? new List<UserEntry>();
                return data;
            }
            catch (JsonException e) { throw new InvalidDataException("bad data file " + path + ": " + e.Message, e); }
        }

        /// <summary>Writes the file through a temporary file, so a reader never sees half of it.</summary>
        public void Save(string path)
        {
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(this, Settings) + Environment.NewLine);
            if (File.Exists(path)) File.Replace(temp, path, null); // a rename: the file is never missing
            else File.Move(temp, path);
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
