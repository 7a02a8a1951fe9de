/*
 * Describes one database on a SQL Server. DisplayName joins the server and database names as
 * "SERVER | DB" and needs Server to be set.
 */
namespace com.belterel.utils.MSSQL.Models
{
    public class DataBaseModel
    {
        public ServerModel Server { get; set; }

        public string DisplayName { get { return Server.ServerName + " | " + Name; } }

        public string Name { get; set; }

        public string Typ { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}
