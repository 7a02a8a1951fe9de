// Stand-in for the Baikal CardDAV/CalDAV server (PHP), NOT the real product. This file: one collection
// (address book or calendar) kept as plain files: {store}/{account}/{addressbooks|calendars}/BELTEREL/{name}
// holds each resource's body as it was PUT, and ".state" beside them the integer sync token, each
// resource's ETag, change token and last change, and the tombstones of deleted resources.
// Callers hold the server's lock; nothing here is thread-safe by itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Baikal
{
    internal sealed class Item
    {
        public string Etag;
        public int Token;
        public DateTime Modified;
    }

    internal sealed class Collection
    {
        private const string StateFile = ".state";
        public readonly string Dir;
        public readonly bool IsAddressBook;
        /// <summary>Current sync token; starts at 1 and grows by one with every change.</summary>
        public int Token = 1;
        public readonly Dictionary<string, Item> Items = new Dictionary<string, Item>(StringComparer.Ordinal);
        /// <summary>Deleted name -> token of its deletion.</summary>
        public readonly Dictionary<string, int> Deleted = new Dictionary<string, int>(StringComparer.Ordinal);

        public Collection(string dir, bool isAddressBook)
        {
            Dir = dir;
            IsAddressBook = isAddressBook;
            Directory.CreateDirectory(dir);
            string state = Path.Combine(dir, StateFile);
            if (!File.Exists(state)) { Save(); return; }
            foreach (var line in File.ReadAllLines(state))
            {
                var f = line.Split('\t');
                if (f[0] == "token" && f.Length >= 2) Token = int.Parse(f[1], CultureInfo.InvariantCulture);
                else if (f[0] == "item" && f.Length >= 5)
                    Items[f[1]] = new Item
                    {
                        Etag = f[2], Token = int.Parse(f[3], CultureInfo.InvariantCulture),
                        Modified = DateTime.Parse(f[4], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                    };
                else if (f[0] == "deleted" && f.Length >= 3) Deleted[f[1]] = int.Parse(f[2], CultureInfo.InvariantCulture);
            }
        }

        public string ContentType => IsAddressBook ? "text/vcard; charset=utf-8" : "text/calendar; charset=utf-8";

        /// <summary>A name a client may use for a resource: one path segment, no control characters, not hidden.</summary>
        public static bool IsValidName(string name) =>
            !string.IsNullOrEmpty(name) && name[0] != '.' && name.IndexOfAny(new[] { '/', '\\' }) < 0
            && !name.Any(char.IsControl) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

        public byte[] Read(string name) => Items.ContainsKey(name) ? File.ReadAllBytes(Path.Combine(Dir, name)) : null;

        /// <summary>Stores the body, gives it a new ETag and bumps the token. Returns the ETag.</summary>
        public string Put(string name, byte[] body)
        {
            File.WriteAllBytes(Path.Combine(Dir, name), body);
            Token++;
            string etag;
            using (var md5 = MD5.Create())
                etag = "\"" + string.Concat(md5.ComputeHash(body).Select(b => b.ToString("x2"))) + "-" + Token + "\"";
            Items[name] = new Item { Etag = etag, Token = Token, Modified = DateTime.UtcNow };
            Deleted.Remove(name);
            Save();
            return etag;
        }

        /// <summary>Removes a resource, records its tombstone and bumps the token. False if there was none.</summary>
        public bool Delete(string name)
        {
            if (!Items.Remove(name)) return false;
            File.Delete(Path.Combine(Dir, name));
            Token++;
            Deleted[name] = Token;
            Save();
            return true;
        }

        private void Save()
        {
            var sb = new StringBuilder();
            sb.Append("# Baikal stand-in collection state: token N | item NAME ETAG TOKEN MODIFIED | deleted NAME TOKEN\n");
            sb.Append("token\t").Append(Token).Append('\n');
            foreach (var i in Items.OrderBy(i => i.Value.Token))
                sb.Append($"item\t{i.Key}\t{i.Value.Etag}\t{i.Value.Token}\t{i.Value.Modified.ToString("o", CultureInfo.InvariantCulture)}\n");
            foreach (var d in Deleted.OrderBy(d => d.Value))
                sb.Append($"deleted\t{d.Key}\t{d.Value}\n");
            string path = Path.Combine(Dir, StateFile), tmp = path + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            if (File.Exists(path)) File.Delete(path);
            File.Move(tmp, path);
        }
    }
}
