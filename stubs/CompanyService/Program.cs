// Stand-in for the company sync back end (the maker's sign-in and sync job service), NOT the real service.
// This file: the command line.
//   mono CompanyService.exe --port N --data FILE [--verbose]
// FILE is the JSON data file described in DataFile.cs (example: example-data.json next to this file); what the
// clients report is written back into it. Prints "CompanyService listening on http://127.0.0.1:N" when ready and
// runs until killed.
using System;
using System.Globalization;
using System.Threading;

namespace CompanyService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string data = null;
            bool verbose = false;
            CompanyServiceStandIn server;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + args[i]);
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                        case "--data": data = Next(); break;
                        case "--verbose": verbose = true; break;
                        default: throw new ArgumentException("unknown argument " + args[i]);
                    }
                }
                if (data == null) throw new ArgumentException("--data FILE is required");
                server = CompanyServiceStandIn.Start(port, data);
            }
            catch (Exception e) // bad arguments, a missing or broken data file, a port in use
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: CompanyService.exe --port N --data FILE [--verbose]");
                return 2;
            }
            if (verbose) server.Log = line => Console.Error.WriteLine(line);
            Console.WriteLine("CompanyService listening on " + server.Url);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
