/*
 * Runs SQL Server commands for one connection string and caches table schemas. Every public
 * operation opens its own SqlConnection, applies the manager's Timeout to commands that still have
 * the default timeout, and closes the connection in a finally block. Schema lookups go from
 * GetColumsnForTable to GetEmptyTable to GetDataTable, which runs an empty SELECT through
 * FillDataTable and caches the result. UpdateRow and ExecuteNonQuery each run inside their own
 * transaction, which is rolled back on any exception and then rethrown.
 */
using System.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text.RegularExpressions;

namespace com.belterel.dal.BelteRelDAL.Daos.FFDb.Manager {

    public class DataManager {

        // caches //////////////////////////////////////////////////////////////
        #region caches

        public readonly object _TableStructureCacheLock = new object();
        /// <summary>
        /// cache for table structures
        /// </summary>
        private readonly ConcurrentDictionary<string, DataTable> _TableStructureCache = new ConcurrentDictionary<string, DataTable>();

        /// <summary>
        /// Guards _TableColumnCache, a plain Dictionary, so every read and write of it happens
        /// under this lock.
        /// </summary>
        public readonly object _TableColumnCacheLock = new object();
        /// <summary>
        /// Keyed by the table name exactly as the caller spelled it, so "adresse" and "ADRESSE" get
        /// separate entries, while the structure cache above keys on the upper-cased name.
        /// </summary>
        private readonly Dictionary<string, IEnumerable<DataColumn>> _TableColumnCache = new Dictionary<string, IEnumerable<DataColumn>>();

        #endregion caches

        // properties //////////////////////////////////////////////////////////

        #region properties

        /// <summary>
        /// Gets the connection string for this Database.
        /// </summary>
        public string ConnectionString { get; private set; }
        
        /// <summary>
        /// Time in Seconds to wait until the Command is ended and an Error throws
        /// Standard: 30 Seconds
        /// </summary>
        public int Timeout { get; set; } = 30;

        #endregion properties

        // Konstruktor /////////////////////////////////////////////////////////

        #region Konstruktor

        public DataManager(string connectionString) {
            // Only the string is stored; connections are created per call from it.
            ConnectionString = connectionString;
        }

        #endregion Konstruktor

        // public //////////////////////////////////////////////////////////////

        #region public

        // GetEmptyTable ///////////////////////////////////////////////////////
        #region GetEmptyTable

        #region GetDataTable

        /// <summary>
        /// get datatable
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private DataTable GetDataTable(string tableName) {
            DataTable emptyTable;

            // Fast path without the lock; a hit returns the shared cached schema table, never a
            // copy.
            if(
                _TableStructureCache.ContainsKey(tableName.ToUpper()) && 
                _TableStructureCache.TryGetValue(tableName.ToUpper(), out emptyTable)
            ) {
                return emptyTable;
            }

            // Only one thread at a time can query a missing schema, so concurrent misses for the
            // same name cause a single database round trip.
            lock(_TableStructureCacheLock) {

                // Checked again because another thread may have filled the entry while this one
                // waited for the lock.
                if(
                    _TableStructureCache.ContainsKey(tableName.ToUpper()) && 
                    _TableStructureCache.TryGetValue(tableName.ToUpper(), out emptyTable)
                ) {
                    return emptyTable;
                }

                // The name is formatted straight into SQL text, so it may contain only word
                // characters, dots, square brackets and '#'; "dbo.[ADRESSE]" passes, while "dbo.T
                // x" fails on the space and throws ArgumentException.
                if(!Regex.IsMatch(tableName, @"^[\w\.\[\]#]+$")) {
                    throw new ArgumentException("Invalid table name.", nameof(tableName));
                }
                
                // The condition 1=2 matches no row, so the fill returns column definitions without
                // data.
                SqlCommand command = new SqlCommand(string.Format("SELECT * FROM {0} WHERE 1=2", tableName));
                emptyTable = FillDataTable(command);
                emptyTable.TableName = tableName;
                
                // Stored under the upper-cased name; the cached table keeps the TableName of
                // whichever caller loaded it first.
                return _TableStructureCache.AddOrUpdate(tableName.ToUpper(), emptyTable, (table, newTable) => newTable);
            }
        }

        #endregion GetDataTable

        /// <summary>
        /// Returns a empty table for specific table name
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public DataTable GetEmptyTable(string tableName) {
            // Clone copies the columns but no rows, so callers can add rows without touching the
            // shared cached table; the name is then reset to the caller's spelling.
            DataTable emptyTable = GetDataTable(tableName).Clone();
            emptyTable.TableName = tableName;
            return emptyTable;
        }

        #endregion GetEmptyTable
        
        /// <summary>
        /// returns all columns for table
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public IEnumerable<DataColumn> GetColumsnForTable(string tableName) {
            IEnumerable<DataColumn> columns;

            lock(_TableColumnCacheLock) {
                if(_TableColumnCache.ContainsKey(tableName) && _TableColumnCache.TryGetValue(tableName, out columns)) {
                    return columns;
                }
            }

            // Loaded outside the column lock, since GetEmptyTable does its own locking and may hit
            // the database.
            var table = GetEmptyTable(tableName);

            lock(_TableColumnCacheLock) {

                // Rechecked because another thread may have stored the same name while the schema
                // was loading; this also keeps Add below from throwing on a duplicate key.
                if(_TableColumnCache.ContainsKey(tableName) && _TableColumnCache.TryGetValue(tableName, out columns)) {
                    return columns;
                }

                // Cast is lazy, so the cached sequence enumerates the Columns collection of this
                // cloned table each time it is read.
                columns = table.Columns.Cast<DataColumn>();

                _TableColumnCache.Add(tableName, columns);
            }

            return columns;
        }

        /// <summary>
        /// create new row
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public DataRow NewRowAndInit(DataTable dataTable) {

            DataRow datarw = dataTable.NewRow();

            foreach(DataColumn column in dataTable.Columns) {
                // Only Int32, Byte and Double columns are touched, and only while they still hold
                // DBNull, so a column default already set on the DataColumn is kept.
                switch(column.DataType.ToString()) {
                    case "System.Int32":
                    case "System.Byte":
                        if(datarw[column.ColumnName] == DBNull.Value) {
                            datarw[column.ColumnName] = 0;
                        }
                        break;
                    case "System.Double":
                        if(datarw[column.ColumnName] == DBNull.Value) {
                            datarw[column.ColumnName] = 0.0;
                        }
                        break;
                }
            }

            // The row is already in the table with state Added, so a later UpdateRow on this table
            // inserts it.
            dataTable.Rows.Add(datarw);
                       
            return datarw;
        }

        /// <summary>
        /// fills the data table from given sql query command
        /// </summary>
        /// <param name="selectCommand"></param>
        /// <returns></returns>
        public DataTable FillDataTable(SqlCommand selectCommand) {
            DataTable dataTable = new DataTable();

            SqlConnection connection = new SqlConnection(ConnectionString);
            try {
                connection.Open();
                // Must run before Fill so the adjusted timeout applies to the query.
                SetDefaultTimeout(selectCommand);

                selectCommand.Connection = connection;

                SqlDataAdapter da = new SqlDataAdapter(selectCommand);
                // Fill opens no extra connection because the command already carries an open one.
                da.Fill(dataTable);
            } catch(SqlException) {
                throw;
            } finally {
                CloseConnection(connection);
            }

            return dataTable;
        }

        /// <summary>
        /// Executes a given sql command and returns a data table with its fields
        /// Returns null if the Query result not found a single entry.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public DataRow FillDataRow(SqlCommand command) {
            // Only the first row is returned; any further rows are dropped, and the returned row
            // still belongs to its table.
            DataTable tableOfRow = FillDataTable(command);

            if(tableOfRow.Rows.Count == 0) {
                return null;
            }

            return tableOfRow.Rows[0];
        }

        /// <summary>
        /// this method is used to write back the modified datatable to the database by it's underlying select command 
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="selectCommand"></param>
        public void UpdateRow(DataTable dataTable, SqlCommand selectCommand) {
            
            SqlTransaction transaction = null;

            SqlConnection connection = new SqlConnection(ConnectionString);
            try {
                connection.Open();

                selectCommand.Connection = connection;
                SetDefaultTimeout(selectCommand);

                SqlDataAdapter da = new SqlDataAdapter(selectCommand);
                // The command builder derives DELETE, UPDATE and INSERT statements from the select
                // command, so that select must cover a single table and return its key columns.
                SqlCommandBuilder cb = new SqlCommandBuilder(da);

                // With OverwriteChanges the generated WHERE clauses match on key columns only, so
                // the last write wins instead of checking original values.
                cb.ConflictOption = ConflictOption.OverwriteChanges;
                da.DeleteCommand = cb.GetDeleteCommand();
                da.UpdateCommand = cb.GetUpdateCommand();
                da.InsertCommand = cb.GetInsertCommand();

                transaction = connection.BeginTransaction();

                // Each generated command must be enlisted in the open transaction before it can
                // run on this connection.
                da.DeleteCommand.Transaction = transaction;
                da.UpdateCommand.Transaction = transaction;
                da.InsertCommand.Transaction = transaction;

                // Applies every Added, Modified and Deleted row in one transaction; one failing
                // row rolls back all of them.
                da.Update(dataTable);

                if(transaction != null) { transaction.Commit(); }
            } catch(SqlException) {
                if(transaction != null) { transaction.Rollback(); }
                throw;
            } catch {
                if(transaction != null) { transaction.Rollback(); }
                throw;
            } finally {
                CloseConnection(connection);
            }
        }

        /// <summary>
        /// executes a sql command as non query
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(SqlCommand command) {
            SqlConnection connection = new SqlConnection(ConnectionString);
            SqlTransaction transaction = null;

            try {
                connection.Open();

                command.Connection = connection;
                SetDefaultTimeout(command);

                // Even a single command gets its own transaction, so a batch of statements in it
                // either fully commits or is fully rolled back.
                transaction = connection.BeginTransaction();
                command.Transaction = transaction;

                int affectedRecords = command.ExecuteNonQuery();

                if(transaction != null) { transaction.Commit(); }
                return affectedRecords;
            } catch(SqlException) {
                if(transaction != null) { transaction.Rollback(); }
                throw;
            } catch {
                if(transaction != null) { transaction.Rollback(); }
                throw;
            } finally {
                CloseConnection(connection);
            }
        }

        /// <summary>
        /// Executes a Command and returns the first row col 0 as Object
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public object ExecuteScalar(SqlCommand command) {
            // No transaction here; the result is the first column of the first row, or null when
            // no row comes back.
            SqlConnection connection = new SqlConnection(ConnectionString);

            try {
                connection.Open();

                command.Connection = connection;
                SetDefaultTimeout(command);

                return command.ExecuteScalar();
            } catch(SqlException) {
                throw;
            } finally {
                CloseConnection(connection);
            }
        }

        /// <summary>
        /// executes a sql command and returns a specific type
        /// </summary>
        /// <typeparam name="ReturnType"></typeparam>
        /// <param name="command"></param>
        /// <returns></returns>
        public ReturnType ExecuteScalar<ReturnType>(SqlCommand command) {
            object result = ExecuteScalar(command);

            // Both null and DBNull give default(ReturnType), for example 0 for int.
            if(result == null || result == DBNull.Value) {
                return default(ReturnType);
            }

            // Converts the raw value, so a long 5 read with ReturnType int returns 5.
            return (ReturnType)Convert.ChangeType(result, typeof(ReturnType));
        }
        
        #endregion public

        // private /////////////////////////////////////////////////////////////

        #region private

        /// <summary>
        /// closes a sql connection
        /// </summary>
        /// <param name="connection"></param>
        private void CloseConnection(SqlConnection connection) {
            if(connection != null) {

                // Closes only when the connection is not already closed, then disposes it either
                // way.
                if(connection.State != ConnectionState.Closed) {
                    connection.Close();
                }

                connection.Dispose();
            }
        }

        private void SetDefaultTimeout(SqlCommand cmd) {
            // 30 is SqlCommand's own default timeout, so only commands left at it get the
            // manager's value; with Timeout 120 a fresh command becomes 120 and one set to 60
            // stays 60, but one set explicitly to 30 also becomes 120.
            if(cmd.CommandTimeout == 30) {
                cmd.CommandTimeout = Timeout;
            }
        }
        #endregion private
    }
}
