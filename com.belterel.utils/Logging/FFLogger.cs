/*
 * Appends plain-text log and error records to a per-application file under system/Controls of a
 * base folder, and keeps a running in-memory copy of logged text in logs. Load must be used to
 * build an instance, because it sets the path and the user and company data that error reporting
 * forwards to WebLogger. Each record opens the file in append mode and swallows its own IO errors.
 */
using System;
using System.IO;
using com.belterel.models;

namespace com.belterel.utils.Logging
{
    public class FFLogger
    {
        /// <summary>
        /// This is the full path of the log file, set by Load. It stays null on an instance created
        /// with new, and then CustomErrorRoutine and WriteLog throw when they create the file.
        /// </summary>
        public string _path;

        public string AppName = "";

        private User CurrentUser;

        private BasicSetting CompanySettings;

        /// <summary>
        /// Accumulates text from WriteLog and WriteMetaLog without separators. Only ClearMetaLog
        /// resets it; ClearLog does not.
        /// </summary>
        public string logs {get;set;}

        public static FFLogger Load(string pfad, string name, User currentUser, BasicSetting companySettings)
        {
            var logger = new FFLogger(){
                AppName = name
            };
            // For example, pfad C:\data and name App give C:\data\system\Controls\App.log. The
            // folder is created here, but the file is created only on first write.
            var log = Path.Combine(pfad, "system", "Controls", name + ".log");
            if (!Directory.Exists(Path.Combine(pfad, "system", "Controls")))
            {
                Directory.CreateDirectory(Path.Combine(pfad, "system", "Controls"));
            }
            logger._path = log;
            logger.CurrentUser = currentUser;
            logger.CompanySettings = companySettings;
            return logger;
        }

        public void CustomErrorRoutine(Exception objException, string errNumber = "")
        {
            // Creating the empty file happens outside any try, so an invalid path throws to the
            // caller before anything is logged.
            if (!File.Exists(_path))
            {
                using (var sr = new FileStream(_path, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    sr.Close();
                }
            }
            WriteErrorLog(_path, objException, errNumber);
            // The remote report runs after the local write. Any failure there, including a null
            // CurrentUser or CompanySettings, is ignored.
            try
            {
                WebLogger.AddLog(CompanySettings.CompanyNumber.ToString(), CompanySettings.CompanyName, objException, CurrentUser.Name, AppName, errNumber);
            }
            catch { }
        }

        public void WriteMetaLog(string log)
        {
            // Only memory is updated; nothing is written to the file.
            logs += log;
        }

        public void WriteLog(string assemblyname, string log)
        {
            // The text goes to both the buffer and the file, while assemblyname is written only
            // into the file record.
            logs += log;
            if (!File.Exists(_path))
            {
                using (var sr = new FileStream(_path, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    sr.Close();
                }
            }
            WriteLog(assemblyname, _path, log);
        }


        public void ClearLog()
        {
            // Truncates the file by recreating it with a single empty line. A missing file is left
            // missing.
            if (File.Exists(_path))
            {
                try
                {
                    using (var fileStream = System.IO.File.Create(_path))
                    using (var outStream = new StreamWriter(fileStream))
                    {
                        outStream.WriteLine("");
                        outStream.Flush();
                        outStream.Close();
                    }
                }
                catch (Exception) { }
            }
        }


        public void ClearMetaLog()
        {
            logs = "";
        }

        private void WriteLog(string assemblyname, string strPathName, string log)
        {
            try
            {
                using (var fileStream = File.Open(strPathName, FileMode.Append))
                using (var outStream = new StreamWriter(fileStream))
                {
                    outStream.WriteLine("Anwendung        : " + assemblyname);
                    outStream.WriteLine("Time        : " + DateTime.Now.ToLongTimeString());
                    outStream.WriteLine("Date        : " + DateTime.Now.ToShortDateString());
                    // A null log throws here inside the try, so the record ends after the date
                    // line.
                    outStream.WriteLine("Log        : " + log.Trim());
                    outStream.WriteLine("^^-------------------------------------------------------------------^^");
                    outStream.Flush();
                    outStream.Close();
                }

            }
            catch (Exception) { }
        }

        private void WriteErrorLog(string strPathName, Exception objException, string errNr = "")
        {
            try
            {
                using (var fileStream = File.Open(strPathName, FileMode.Append))
                using (var outStream = new StreamWriter(fileStream))
                {
                    // An exception that was never thrown has no TargetSite or StackTrace, so the
                    // null access is caught and the record stays incomplete.
                    outStream.WriteLine("Source         : " + objException.Source.ToString().Trim());
                    outStream.WriteLine("Method         : " + objException.TargetSite.Name.ToString());
                    outStream.WriteLine("Date           : " + DateTime.Now.ToShortDateString());
                    outStream.WriteLine("Time           : " + DateTime.Now.ToLongTimeString());

                    if (!string.IsNullOrEmpty(errNr))
                        outStream.WriteLine("Error(" + errNr + ")          : " + objException.Message.ToString().Trim());
                    else
                        outStream.WriteLine("Error          : " + objException.Message.ToString().Trim());

                    outStream.WriteLine("Stack Trace    : " + objException.StackTrace.ToString().Trim());
                    outStream.WriteLine("^^-------------------------------------------------------------------^^");
                    outStream.Flush();
                    outStream.Close();
                }
            }
            catch (Exception) { }
        }
    }
}
