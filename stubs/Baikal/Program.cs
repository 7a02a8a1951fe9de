// Stand-in for the Baikal CardDAV/CalDAV server (PHP), NOT the real product. This file: the command line.
//   mono Baikal.exe --port N --store DIR [--account user:password ...] [--accounts FILE] [--verbose]
// FILE has one "user:password" a line (# starts a comment). Prints "Baikal listening on http://127.0.0.1:N"
// when ready and runs until killed; every change is on disk at once, so a kill loses nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Baikal
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string store = null;
            bool verbose = false;
            var accounts = new List<(string user, string password)>();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + args[i]);
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--store": store = Next(); break;
                        case "--account": accounts.Add(Account(Next())); break;
                        case "--accounts":
                            foreach (var line in File.ReadAllLines(Next()))
                                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) accounts.Add(Account(line.Trim()));
                            break;
                        case "--verbose": verbose = true; break;
                        default: throw new ArgumentException("unknown argument " + args[i]);
                    }
                }
                if (store == null) throw new ArgumentException("--store DIR is required");
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IOException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: Baikal.exe --port N --store DIR [--account user:password ...] [--accounts FILE] [--verbose]");
                return 2;
            }
            var server = BaikalStandIn.Start(port, store, accounts.ToArray());
            if (verbose) server.Log = line => Console.Error.WriteLine(line);
            Console.WriteLine("Baikal listening on " + server.Url);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static (string, string) Account(string pair)
        {
            int colon = pair.IndexOf(':');
            if (colon <= 0) throw new ArgumentException("an account is user:password, not " + pair);
            return (pair.Substring(0, colon), pair.Substring(colon + 1));
        }
    }
}
