/*
 * Builds a SQL Server connection string either from the SQL.INI file under a program root folder
 * or from explicit server, user, password and database values. Both constructors compute
 * SqlConnectionString once and store the server, user, password and database as internal fields.
 * When an application name is given, it is appended as the final "Application Name" entry.
 */
using System;
using System.IO;
using System.Text;
using com.belterel.crypt;

namespace com.belterel.dal.ConnectionHandler {

    public class ConnectionStringBuilder {

        /// <summary>
        /// Set once by a constructor and never rebuilt, even when Server, User, Password or
        /// Database are changed afterwards.
        /// </summary>
        public string SqlConnectionString { get; private set; }

        private string _appName = string.Empty;
        internal string AppName {
            get { return _appName; }
        }

        private string _server = string.Empty;
        internal string Server {
            get { return _server; }
            set { _server = value; }
        }

        private string _user = string.Empty;
        internal string User {
            get { return _user; }
            set { _user = value; }
        }

        private string _database = string.Empty;
        internal string Database {
            get { return _database; }
            set { _database = value; }
        }

        private string _pw = string.Empty;
        internal string Password {
            get { return _pw; }
            set { _pw = value; }
        }

        /// <summary>
        /// Der Aufrauf der Konstruktors erzeugt einen neuen ConnectionStringBuilder anhand 
        /// des angegebenen BelteRel-Rootverzeichnisses
        /// </summary>
        /// <param name="path">BelteRel path</param>
        /// <param name="appName">Appname</param>
        internal ConnectionStringBuilder(string path = "", string appName = "") {
            _appName = appName;
            SqlConnectionString = GetConnectionStringByFFPath(path);
        }

        /// <summary>
        /// Der Aufrauf der Konstruktors erzeugt einen neuen ConnectionStringBuilder anhand 
        /// der angegebenen Zieldatenbankparameter.
        /// </summary>
        /// <param name="server">Server-Name zum ConnectionString</param>
        /// <param name="user">Username</param>
        /// <param name="pass">Pass</param>
        /// <param name="database">Datenback</param>
        /// <param name="appName">AppName</param>
        internal ConnectionStringBuilder(string server, string user, string pass, string database, string appName = "") {
            _appName = appName;
            SqlConnectionString = GetConnectionStringByDatabase(server, user, pass, database, appName);
        }

        /// <summary>
        /// Erstellt den Connection-String für den übergebenen BelteRel-Pfad.
        /// </summary>
        /// <param name="ffPath">BelteRel-Pfad</param>
        /// <returns>Connection-String</returns>
        private string GetConnectionStringByFFPath(string ffPath) {

            string connectionString = string.Empty;

            try {

                // Reads <path>/SQL/SQL.INI; with the default empty path this becomes the relative
                // path SQL/SQL.INI, resolved against the current directory.
                string iniPath = Path.Combine(ffPath, String.Concat("SQL", Path.DirectorySeparatorChar, "SQL.INI"));
                string paragraph = string.Empty;

                var lines = File.ReadAllLines(iniPath, Encoding.Default);
                foreach(string line in lines) {

                    // paragraph holds the last trimmed section header seen; keys count only inside
                    // a header equal to [LOGIN], compared case-insensitively.
                    if(line.StartsWith("[")) {
                        paragraph = line.Trim();
                    }

                    // Key names are matched case-sensitively at the very start of the line, so an
                    // indented or lowercase key is ignored. A key repeated in the section appends
                    // its entry again.
                    if(line.StartsWith("SERVERNAME=") && paragraph.ToUpper() == "[LOGIN]") {
                        // Replace removes every occurrence of the key text, so "SERVERNAME=db1"
                        // yields "db1".
                        _server = line.Replace("SERVERNAME=", string.Empty);
                        connectionString += string.Format("Data Source={0};", _server.Trim());
                    }
                    if(line.StartsWith("LOGINNAME=") && paragraph.ToUpper() == "[LOGIN]") {
                        _user = line.Replace("LOGINNAME=", string.Empty);
                        connectionString += string.Format("User Id={0};", _user.Trim());
                    }
                    if(line.StartsWith("PASSWORD=") && paragraph.ToUpper() == "[LOGIN]") {
                        _pw = line.Replace("PASSWORD=", string.Empty);
                        // The file stores the password encrypted; it is decrypted before use, and
                        // the decrypted text is kept in _pw.
                        _pw = CodingStringBelteRel.DeCryptString(_pw.Trim());
                        connectionString += string.Format("Password={0};", _pw.Trim());
                    }
                    if(line.StartsWith("DATABASENAME=") && paragraph.ToUpper() == "[LOGIN]") {
                        _database = line.Replace("DATABASENAME=", string.Empty);
                        connectionString += string.Format("Initial Catalog={0};", _database.Trim());
                    }
                }
                if(!string.IsNullOrEmpty(_appName)) {
                    connectionString += string.Format("Application Name={0};", _appName.Trim());
                }
            } catch(Exception ex) {
                // Any failure, such as a missing file or a failing decryption, is rethrown as a
                // plain Exception with a prefixed message and no inner exception.
                throw new Exception("Fehler beim Erstellen, des Connectionstrings: " + ex.Message);
            }
            return connectionString;
        }

        /// <summary>
        /// Erstellt den Connection-String mit of den zusätzlichen Daten.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="user"></param>
        /// <param name="pass"></param>
        /// <param name="database"></param>
        /// <param name="app"></param>
        /// <returns>Connection-String</returns>
        private string GetConnectionStringByDatabase(string server, string user, string pass, string database, string app) {
            // Values are inserted as given, with only the application name trimmed; ("srv", "u",
            // "p", "db", "") yields "Data Source=srv;User Id=u;Password=p;Initial Catalog=db;".
            _server = server;
            _user = user;
            _pw = pass;
            _database = database;

            return string.Format(@"Data Source={0};User Id={1};Password={2};Initial Catalog={3};", server, user, pass, database)
                   + (string.IsNullOrEmpty(app) ? string.Empty : string.Format("Application Name={0};", app.Trim()));
        }
    }
}
