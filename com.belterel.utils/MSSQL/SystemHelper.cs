/*
 * Discovers SQL Server instances and lists their databases. Instances come from
 * SqlDataSourceEnumerator, and each is matched against passwortRule, a map from server name
 * fragment to sa password. Only servers that have a matching rule and answer sp_helpdb are kept.
 * If discovery finds nothing, the rule keys themselves are tried as server names.
 * GetGlobalDatabaseList flattens the databases of all servers into one list sorted by name.
 */
using com.belterel.utils.MSSQL.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Linq;

namespace com.belterel.utils.MSSQL
{
    public static class SystemHelper
    {

        /// <summary>
        /// Die Funktion gibt die List aller Datenbanken
        /// </summary>
        public static List<DataBaseModel> GetGlobalDatabaseList(Dictionary<string, string> passwortRule = null, bool accessDaldemex = false)
        {
            var dataBaseList = new List<DataBaseModel>();
            foreach (var server in getAllServerObjects(passwortRule, accessDaldemex))
            {
                dataBaseList.AddRange(server.Databases);
            }
            // Sorting uses the database name only, so equal names on different servers sit next to
            // each other, and DisplayName tells them apart.
            return dataBaseList.OrderBy(p => p.Name).ToList();
        }




        /// <summary>
        /// Returns all SQL-Server objects your computer could connect to
        /// </summary>
        /// <returns>
        /// List of servers on this PC
        /// </returns>

        public static IList<ServerModel> getAllServerObjects(Dictionary<string, string> passwortRule = null, bool accessDaldemex = false)
        {
            IList<ServerModel> mList = new List<ServerModel>();
            IList<string> serverList = GetAllServerInstances();
            if (serverList.Count == 0)
            {
                // When enumeration returns no instances, each rule key is used directly as the
                // server name, with its value as the sa password.
                foreach (var sname in passwortRule ?? new Dictionary<string, string>())
                {
                    var sm = new ServerModel()
                    {
                        ServerName = sname.Key
                    };
                    sm.User = "sa";
                    sm.Password = sname.Value;
                    try
                    {
                        sm.Databases = GetAllDatabases(sm.ServerName, sm.User, sm.Password);
                        mList.Add(sm);
                    }
                    catch
                    {
                    }
                }

            }
            else
            {
                foreach (var server in serverList)
                {
                    var serverModel = new ServerModel()
                    {
                        ServerName = server
                    };

                    if (passwortRule != null)
                    {
                        // Matching is a case-insensitive substring test, so key "SQL01" matches
                        // "SQL01\INST" and also "MYSQL01". The first match found while enumerating
                        // the dictionary wins.
                        var conf = passwortRule.FirstOrDefault(p => server.ToUpper().Contains(p.Key.ToUpper()));
                        // A default KeyValuePair has a null Key, which signals no match, and such
                        // servers are left out entirely.
                        if (conf.Key != null)
                        {
                            serverModel.User = "sa";
                            serverModel.Password = conf.Value;
                            try
                            {
                                serverModel.Databases = GetAllDatabases(server, serverModel.User, serverModel.Password);
                                mList.Add(serverModel);
                            }
                            catch
                            {
                            }
                        }

                    }
                }

            }
            // These servers are added without a try, so one unreachable server makes the whole
            // call throw. They are not checked against servers that were already discovered.
            if (accessDaldemex)
            {
                mList.Add(CreateModel("192.168.99.30", "<sa-password>"));
                mList.Add(CreateModel("192.168.99.20", "<sa-password>"));
                mList.Add(CreateModel("192.168.99.92", "<sa-password>"));
                mList.Add(CreateModel("192.168.99.191", "<sa-password>"));

            }

            return mList;
        }

        /// <summary>
        /// All SQL-Server instances this PC can see
        /// </summary>
        /// <returns>
        /// List of servers
        /// </returns>

        public static IList<string> GetAllServerInstances()
        {
            IList<string> mList = new List<string>();
            try
            {
                var allDataSources = SqlDataSourceEnumerator.Instance.GetDataSources();


                // Column 0 holds the server name and column 1 the instance name. A named instance
                // becomes SERVER\INSTANCE and a default one just SERVER, both upper-cased.
                for (var i = 0; i < allDataSources.Rows.Count; i++)
                {
                    var row = allDataSources.Rows[i];
                    var serverName = row[0].ToString();
                    var instanceName = row[1].ToString();
                    if (instanceName.Trim() != string.Empty)
                    {
                        serverName += "\\" + instanceName;
                    }
                    mList.Add(serverName.ToUpper());

                }
                return mList;

            }
            catch (Exception x)
            {
                throw new Exception("Fehler beim Laden aller Sql-Server Instanzen", x);
            }
        }


        /// <summary>
        /// All databases of the given server
        /// </summary>
        public static IList<DataBaseModel> GetAllDatabases(string server, string user, string pass)
        {
            IList<DataBaseModel> databases = new List<DataBaseModel>();

            try
            {
                var con = new SqlConnection(ConnectionString(server, user, pass));
                // sp_helpdb returns one row per database, with the name in column 0.
                var cmd = new SqlCommand("sp_helpdb", con) { CommandTimeout = 60 };
                con.Open();

                try
                {
                    var rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        var name = rdr[0].ToString();
                        var db = new DataBaseModel { Name = name.ToUpper() };
                        // Each database gets its own new ServerModel carrying the credentials,
                        // with an empty Databases list, rather than sharing the caller's model.
                        var serverModel = new ServerModel() { ServerName = server, User = user, Password = pass };
                        db.Server = serverModel;
                        databases.Add(db);
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    con.Close();
                }
            }
            catch (Exception x)
            {
                // Both connection and query failures reach this point and are rethrown wrapped in
                // one exception, with the original as inner exception.
                throw new Exception("Fehler beim Auflisten aller Datenbanken des SQL Servers", x);
            }
            return databases;
        }

        public static string ConnectionString(string server, string user, string password, string database = "")
        {
            // For example, server S, user sa, password p and database D give "Data Source=S;User
            // Id=sa;Password=p;Initial Catalog=D;". Values are inserted without quoting.
            if (string.IsNullOrEmpty(database))
            {
                return string.Format("Data Source={0};User Id={1};Password={2};", server, user, password);
            }
            return string.Format("Data Source={0};User Id={1};Password={2};Initial Catalog={3};", server, user, password, database);
        }


        private static ServerModel CreateModel(string server, string pass)
        {
            var serverModel = new ServerModel() { ServerName = server, User = "sa", Password = pass };
            // Unlike the discovered servers, failures here are not caught and propagate to the
            // caller of getAllServerObjects.
            serverModel.Databases = GetAllDatabases(serverModel.ServerName, serverModel.User, serverModel.Password);
            return serverModel;
        }

    }
}
