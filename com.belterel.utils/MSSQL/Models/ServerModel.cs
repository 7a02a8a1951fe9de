/*
 * Holds a SQL Server name, its login credentials and its databases. Databases starts as an empty
 * list.
 */
using System.Collections.Generic;

namespace com.belterel.utils.MSSQL.Models
{
    public class ServerModel
    {
        public string ServerName { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public IList<DataBaseModel> Databases { get; set; } = new List<DataBaseModel>();
    }
}
