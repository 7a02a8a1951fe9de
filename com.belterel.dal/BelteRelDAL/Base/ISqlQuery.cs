using System.Data;
using System.Data.SqlClient;

namespace com.belterel.dal.BelteRelDAL.Base
{
    /// <summary>
    /// Callers pass a prepared SqlCommand, so parameters are set before the call.
    /// </summary>
    public interface ISqlQuery
    {
        DataTable GetDataTable(SqlCommand sqlCommand);

        void ExecuteBySqlCommand(SqlCommand sqlCommand);

        /// <summary>
        /// Updates a Datarow using an update command
        /// </summary>
        /// <param name="row"></param>
        /// <param name="selectCommand"></param>
        void UpdateRow(DataRow row, SqlCommand selectCommand);

        /// <summary>
        /// Returns an untyped object, which the caller must convert.
        /// </summary>
        object ExecuteScalar(SqlCommand sqlCommand);
    }
}
