/*
 * Runs caller-supplied SqlCommands through DataManager and, for reads, filters the returned rows
 * by access rights. GetDataTable drops every row the current user may not read, unless IsAclOff is
 * set. Reading rights come from each row's ACL text and its NEU_BEN_DSN owner. Writes, scalar
 * queries and row updates go to DataManager unfiltered.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb.Manager;
using System;
using System.Data;
using System.Data.SqlClient;
using com.belterel.models;
using System.Linq;
using com.belterel.models.Base;

namespace com.belterel.dal.BelteRelDAL.Daos.FFDb {
    
    
    internal class SqlQuery : LocatorClient, ISqlQuery {
        #region DIs

        /// <summary>
        /// Each access calls OnRequestDao again instead of holding an instance.
        /// </summary>
        private IUserGroupDao UserGroupDao { get { return OnRequestDao<IUserGroupDao>(this); } }

        #endregion DIs

        #region Konstruktor

        /// <summary>
        /// internal konstruktor
        /// </summary>
        /// <param name="dal"></param>
        internal SqlQuery(Dal dal) {
        }

        #endregion Konstruktor

        #region ISqlDao Member

        /// <summary>
        /// gets datatable from query
        /// </summary>
        /// <param name="sqlCommand"></param>
        /// <returns></returns>
        public DataTable GetDataTable(SqlCommand sqlCommand) {
            DataTable dataTable = DataManager.FillDataTable(sqlCommand);

            if(IsAclOff) {
                return dataTable;
            }

            if(dataTable.Rows.Count <= 0) {
                return dataTable;
            }

            try {
                // Walks backwards so removing a row does not shift the index of rows still to be
                // checked. Every result must include ACL and NEU_BEN_DSN columns, otherwise the
                // lookup throws.
                for(int iRows = dataTable.Rows.Count - 1; iRows >= 0; iRows--) {
                    if(CheckAClRead(dataTable.Rows[iRows]["ACL"].MapToString(), dataTable.Rows[iRows]["NEU_BEN_DSN"].MapToGuid()) == false) {
                        dataTable.Rows.Remove(dataTable.Rows[iRows]);
                    }
                }
            } catch(Exception ex) {
                // Any failure during filtering is rethrown as a plain Exception carrying only the
                // original message.
                throw new Exception("Couldn't execute your query: " + Environment.NewLine + ex.Message);
            }
            return dataTable;
        }

        /// <summary>
        /// execute sql command without result
        /// </summary>
        /// <param name="sqlCommand"></param>
        public void ExecuteBySqlCommand(SqlCommand sqlCommand) {
            DataManager.ExecuteNonQuery(sqlCommand);
        }

        /// <summary>
        /// sql command execute scalar
        /// </summary>
        /// <param name="sqlCommand"></param>
        /// <returns></returns>
        public object ExecuteScalar(SqlCommand sqlCommand) {
            return DataManager.ExecuteScalar(sqlCommand);
        }

        /// <summary>
        /// update row
        /// </summary>
        /// <param name="row"></param>
        /// <param name="selectCommand"></param>
        public void UpdateRow(DataRow row, SqlCommand selectCommand) {

            DataManager.UpdateRow(row.Table, selectCommand);
        }

        #endregion ISqlDao Member
        
        #region Hilfsmethoden

        /// <summary>
        /// checks the acl right of the user acording to specific sql query
        /// </summary>
        /// <param name="acl"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        private bool CheckAClRead(string acl, Guid owner) {

            var currentUser= OnRequestCurrentUser(this);
            // The owner always passes, whatever the ACL says.
            if(currentUser.DSN.CompareTo(owner) == 0) {
                return true;
            }

            if(string.IsNullOrEmpty(acl)) {
                return true;
            }

            // Guid.ToString yields lowercase hex, so both sides are upper-cased before looking for
            // the user's own "U{...}" token; the "G{1}R" check is case-sensitive and done on the
            // raw text.
            if(acl.Contains("G{1}R") || acl.ToUpper().Contains("U{" + currentUser.DSN.ToString().ToUpper() + "}")) {
                return true;
            }

            // Called only when the cheaper checks fail; the row passes if any group of the user
            // appears as a "G{...}" token.
            return UserGroupDao.GetGroupsOfUser(currentUser.DSN).Any(userGroup => acl.ToUpper().Contains("G{" + userGroup.DSN.ToString().ToUpper() + "}"));
        }

        #endregion Hilfsmethoden
    }
}
