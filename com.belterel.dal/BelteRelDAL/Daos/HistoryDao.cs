/*
 * Reads change history from three tables, X_HISTORY, X_HISTORY_DET and X_HISTORY_MKM, which
 * mainQuery unites into one row shape that MapToDataObject turns into History objects; writing
 * through this DAO is not supported. While mapping, a non-deleted entry that points at a still
 * existing detail row is mapped to null when that detail cannot be loaded through the detail DAO
 * chosen by the entry's TABELLE code. CreateTables, UpdateTables and DeleteXTables create, upgrade
 * and drop the three tables over their own SqlConnections. Reads go through a DataManager created
 * on first use with a longer timeout.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.dal.BelteRelDAL.Daos.FFDb.Manager;
using com.belterel.models;
using com.belterel.models.Base;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Enums = com.belterel.models.Enums;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class HistoryDao : GenericDao<History>, IHistoryDao
    {
        /// <summary>
        /// All three selects return the same 13 columns in the same order, each filling the columns
        /// its table lacks with NULL, which UNION ALL requires. The single placeholder {0} receives
        /// the same WHERE text in every branch, so a filter may only name columns present in all
        /// three tables under the alias x. WERT is cast to nvarchar(max) in each branch so the
        /// branches agree on one type even where the column is still text or, as in X_HISTORY_MKM,
        /// nvarchar(255).
        /// </summary>
        private const string mainQuery = @"Select 
                                         x.DSN
                                        ,x.BEN_DSN
                                        ,x.HAUPT_DSN
                                        ,x.TABELLE
                                        ,x.TOUCH_ART
                                        ,x.TOUCH
                                        ,x.HAUPT_FLDART as Property
                                        ,CAST(x.WERT as nvarchar(max)) as Value
                                        ,NULL as FIELDDSN
                                        ,NULL as MKM_DSN
                                        ,NULL as DET_DSN
                                        ,NULL as LINK_DSN
										,NULL as FLDOP_DSN
                                        from 
                                        X_HISTORY as x
                                        {0}

                                        UNION ALL
 
                                        Select 
                                         x.DSN
                                        ,x.BEN_DSN
                                        ,x.HAUPT_DSN
                                        ,x.TABELLE
                                        ,x.TOUCH_ART
                                        ,x.TOUCH
                                        ,NULL as Property
                                        ,CAST(x.WERT as nvarchar(max)) as Value
                                        ,x.DET_FLDART_DSN as FIELDDSN
                                        ,NULL as MKM_DSN
                                        ,DET_DSN as DET_DSN
                                        ,DET_LINK_DSN as LINK_DSN
										,DET_FLDARTOP_DSN as FLDOP_DSN
                                        from 
                                        X_HISTORY_DET as x
                                        {0} 
                                        
                                        UNION ALL

                                        Select 
	                                     x.DSN
	                                    ,x.BEN_DSN
	                                    ,x.HAUPT_DSN
	                                    ,x.TABELLE
	                                    ,x.TOUCH_ART
	                                    ,x.TOUCH
	                                    ,NULL as Property
	                                    ,CAST(x.WERT as nvarchar(max)) as Value
	                                    ,NULL as FIELDDSN
	                                    ,x.MKM_DSN as MKM_DSN
                                        ,NULL as DET_DSN
                                        ,NULL as LINK_DSN
										,NULL as FLDOP_DSN
                                        from 
                                        X_HISTORY_MKM as x
                                        {0} ";

        /// <summary>
        /// Each detail DAO property calls OnRequestDao on every access; these DAOs serve only the
        /// visibility check in Exists and HasRightsToSeeDet.
        /// </summary>
        private IActivityDetDao ActivityDetailsDao
        {
            get { return OnRequestDao<IActivityDetDao>(this); }

        }

        private IEstateDetDao EstateDetailsDao
        {
            get { return OnRequestDao<IEstateDetDao>(this); }

        }

        private IInquiryDetDao InquiryDetailsDao
        {
            get { return OnRequestDao<IInquiryDetDao>(this); }

        }
        private IAddressDetailsDetDao AddressDetailsDao
        {
            get { return OnRequestDao<IAddressDetailsDetDao>(this); }

        }
        private IProjectDetDao ProjectDetailsDao
        {
            get { return OnRequestDao<IProjectDetDao>(this); }

        }

        private IDocumentDetDao DocumentDetailsDao
        {
            get { return OnRequestDao<IDocumentDetDao>(this); }

        }

        private IContractDetDao ContractDetailsDao
        {
            get { return OnRequestDao<IContractDetDao>(this); }

        }

        internal HistoryDao()
        {

        }



        /// <summary>
        /// Filters on HAUPT_DSN rather than DSN. The result is therefore the history of the main
        /// entity with that key across all three tables, possibly many rows, and not the one
        /// history row whose own DSN matches. The Guid is embedded as text in its default
        /// hyphenated form.
        /// </summary>
        internal override DbCommand GetCommandForGetById(Guid dsn)
        {
            string where = string.Format("where x.HAUPT_DSN = '{0}'", dsn.ToString());
            return new SqlCommand(string.Format(mainQuery, where));
        }

        /// <summary>
        /// An empty placeholder leaves all three selects unfiltered, so every row of the three
        /// tables is read and mapped.
        /// </summary>
        internal override DbCommand GetCommandForGetAll(int? maxCount = default(int?))
        {
            return new SqlCommand(string.Format(mainQuery, string.Empty));
        }

        internal override DbCommand GetCommandForGetByColumnValue(string whereColumn, object value)
        {
            string where = "where " + whereColumn + " = @value";
            var command = new SqlCommand(string.Format(mainQuery, where));
            command.Parameters.AddWithValue("@value", value);
            return command;
        }

        /// <summary>
        /// Names only X_HISTORY, although the queries above also read X_HISTORY_DET and
        /// X_HISTORY_MKM.
        /// </summary>
        public override string TableName => "X_HISTORY";

        /// <summary>
        /// Lookups such as "Dsn", "PROPERTY" and "VALUE" rely on DataRow name lookup matching the
        /// query aliases regardless of case. Columns that a branch fills with NULL reach DataMapper
        /// as DBNull.
        /// </summary>
        protected override History MapToDataObject(DataRow row, History dataObject)
        {
            dataObject.DSN = DataMapper.MapToGuid(row["Dsn"]);
            dataObject.Touch = DataMapper.MapToDateTime(row["TOUCH"]);
            // Several spellings map to one kind each; for example, "M_UPDATE" and "UPDATED" both
            // become Updated. Any other TOUCH_ART value leaves HistoryType as the incoming object
            // had it.
            switch (DataMapper.MapToString(row["TOUCH_ART"]))
            {
                case "UPDATE":
                case "M_UPDATE":
                case "UPDATED":
                    dataObject.HistoryType = Enums.HistoryType.Updated;
                    break;
                case "INSERT":
                case "INSERTED":
                    dataObject.HistoryType = Enums.HistoryType.Created;
                    break;
                case "DELETED":
                case "DELETE":
                    dataObject.HistoryType = Enums.HistoryType.Deleted;
                    break;
                default:
                    break;
            }
            dataObject.MainEntityDsn = DataMapper.MapToGuid(row["HAUPT_DSN"]);
            dataObject.Modifier = DataMapper.MapToGuid(row["BEN_DSN"]);
            // Property comes only from X_HISTORY rows, MKM_DSN only from X_HISTORY_MKM rows, and
            // FIELDDSN, DET_DSN, LINK_DSN and FLDOP_DSN only from X_HISTORY_DET rows; in the other
            // branches these columns are NULL.
            dataObject.MkmDsn = DataMapper.MapToGuid(row["MKM_DSN"]);
            dataObject.Table = DataMapper.MapToString(row["TABELLE"]);
            dataObject.ChangeProperty = DataMapper.MapToString(row["PROPERTY"]);
            dataObject.NewValue = DataMapper.MapToString(row["VALUE"]);
            dataObject.FieldTypeDsn = DataMapper.MapToGuid(row["FIELDDSN"]);
            dataObject.DetailDsn = DataMapper.MapToGuid(row["DET_DSN"]);
            dataObject.Link_dsn = DataMapper.MapToGuid(row["LINK_DSN"]);
            dataObject.FldOp_Dsn = DataMapper.MapToGuid(row["FLDOP_DSN"]);


            // Deleted entries skip the check and are returned as mapped. For other entries, the
            // check needs a non-empty DET_DSN, which only the X_HISTORY_DET branch supplies, and a
            // detail row that still exists in the table named by TABELLE. A detail deleted since
            // then, or an unknown TABELLE code for which Exists returns false, keeps the entry.
            // Null is returned only when the detail exists but HasRightsToSeeDet cannot load it;
            // for example, with TABELLE "AKTDET" and an existing DET_DSN that
            // ActivityDetailsDao.GetById returns as null, the entry is dropped.
            if (dataObject.HistoryType != Enums.HistoryType.Deleted)
            {
                if (DataMapper.MapToGuid(row["DET_DSN"]) != default(Guid) && Exists(dataObject.Table, DataMapper.MapToGuid(row["DET_DSN"])) == true)
                {
                    if (HasRightsToSeeDet(DataMapper.MapToGuid(row["DET_DSN"]), dataObject.Table) == false)
                    {
                        return null;
                    }
                }
            }


            return dataObject;
        }

        /// <summary>
        /// Any path that maps a History back to the database throws here, so history is only read
        /// through this DAO.
        /// </summary>
        protected override void MapToDatabase(History dataObject)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Erstetzt text mit nvarchar(max)
        /// </summary>
        public void UpdateTables()
        {
            string selectStatement = string.Empty,
                sql = string.Empty;
            DataTable table;

            // Runs four independent checks on one connection, each applying its schema change only
            // when needed, so the method can be run repeatedly. The steps are not wrapped in a
            // transaction, so changes made before a failing step remain in place.
            SqlConnection conn = new SqlConnection(DataManager.ConnectionString);
            try
            {
                conn.Open();

                // Returns a row only while X_HISTORY.WERT still has the type text; sys.systypes is
                // joined by type id to read the type name.
                selectStatement = "SELECT * FROM sys.columns INNER JOIN sys.systypes ON sys.columns.system_type_id = sys.systypes.xtype" + System.Environment.NewLine;
                selectStatement += "WHERE object_id = (SELECT TOP 1 object_id FROM sys.tables WHERE object_id = OBJECT_ID(N'[dbo].[" + "X_HISTORY" + "]')) " + System.Environment.NewLine;
                selectStatement += "and sys.columns.name = 'WERT'" + System.Environment.NewLine;
                selectStatement += "and sys.systypes.name = 'text'";


                SqlDataAdapter adapter = new SqlDataAdapter(selectStatement, conn);
                table = new DataTable();
                adapter.Fill(table);
                if (table.Rows.Count > 0)
                {
                    sql = string.Empty;
                    sql += "alter table [dbo].[" + "X_HISTORY" + "] alter column WERT nvarchar(MAX) null";
                    // CommandTimeout 0 lifts the command time limit, so converting a large table
                    // is not cut off by the default 30 seconds.
                    var command = new SqlCommand(sql, conn) { CommandTimeout = 0 };

                    command.ExecuteNonQuery();
                }

                // mainQuery selects DET_FLDARTOP_DSN and DET_LINK_DSN from X_HISTORY_DET, so each
                // is added as a nullable column when missing, and existing rows get NULL there.
                selectStatement = "SELECT * FROM sys.columns WHERE object_id = (SELECT TOP 1 object_id FROM sys.tables WHERE object_id = OBJECT_ID(N'[dbo].[" + "X_HISTORY_DET" + "]')) and name = 'DET_FLDARTOP_DSN'";
                adapter = new SqlDataAdapter(selectStatement, conn);
                table = new DataTable();
                adapter.Fill(table);
                if (table.Rows.Count == 0)
                {
                    sql = string.Empty;
                    sql = "ALTER TABLE [dbo].[" + "X_HISTORY_DET" + "] ADD " + " [DET_FLDARTOP_DSN] [uniqueidentifier] NULL";
                    var command = new SqlCommand(sql, conn) { CommandTimeout = 0 };

                    command.ExecuteNonQuery();
                }

                selectStatement = "SELECT * FROM sys.columns WHERE object_id = (SELECT TOP 1 object_id FROM sys.tables WHERE object_id = OBJECT_ID(N'[dbo].[" + "X_HISTORY_DET" + "]')) and name = 'DET_LINK_DSN'";
                adapter = new SqlDataAdapter(selectStatement, conn);
                table = new DataTable();
                adapter.Fill(table);
                if (table.Rows.Count == 0)
                {
                    sql = string.Empty;
                    sql = "ALTER TABLE [dbo].[" + "X_HISTORY_DET" + "] ADD " + " [DET_LINK_DSN] [uniqueidentifier] NULL";
                    var command = new SqlCommand(sql, conn) { CommandTimeout = 0 };

                    command.ExecuteNonQuery();
                }


                // Applies the same text-to-nvarchar(MAX) conversion to X_HISTORY_DET.WERT;
                // X_HISTORY_MKM is not touched.
                selectStatement = "SELECT * FROM sys.columns INNER JOIN sys.systypes ON sys.columns.system_type_id = sys.systypes.xtype" + System.Environment.NewLine;
                selectStatement += "WHERE object_id = (SELECT TOP 1 object_id FROM sys.tables WHERE object_id = OBJECT_ID(N'[dbo].[" + "X_HISTORY_DET" + "]')) " + System.Environment.NewLine;
                selectStatement += "and sys.columns.name = 'WERT'" + System.Environment.NewLine;
                selectStatement += "and sys.systypes.name = 'text'";


                adapter = new SqlDataAdapter(selectStatement, conn);
                table = new DataTable();
                adapter.Fill(table);
                if (table.Rows.Count != 0)
                {
                    sql = string.Empty;
                    sql += "alter table [dbo].[" + "X_HISTORY_DET" + "] alter column WERT nvarchar(MAX) null";
                    var command = new SqlCommand(sql, conn) { CommandTimeout = 0 };

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception that carries only the prefixed
                // message text; the original exception object and its type are not attached.
                throw new Exception("Fehler beim Aktualisieren der X_Tabellen: " + Environment.NewLine + ex.Message);
            }
            finally
            {
                // The connection is closed and disposed whether or not a step failed.
                if (conn != null)
                {
                    if (conn.State != ConnectionState.Closed)
                    {
                        conn.Close();
                    }

                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates each of the three tables only if TableExists reports it missing, then gives its
        /// DSN a newid() default named DF_&lt;table&gt;_DSN, which is the name DeleteXTables drops.
        /// Existing tables are left unchanged, so older schemas rely on UpdateTables.
        /// </summary>
        public void CreateTables()
        {
            string tableX_HISTORY = "X_HISTORY"
            , tableX_HISTORY_DET = "X_HISTORY_DET"
            , tableX_HISTORY_MKM = "X_HISTORY_MKM";

            string sql = string.Empty;
            SqlConnection conn = null;

            try
            {
                // TableExists opens a separate connection of its own for each check; this
                // connection only runs the CREATE and ALTER statements.
                conn = new SqlConnection(DataManager.ConnectionString);

                conn.Open();

                if (TableExists(tableX_HISTORY) == false)
                {
                    sql = string.Empty;
                    sql += "CREATE TABLE [dbo].[" + tableX_HISTORY + "](" + Environment.NewLine;
                    sql += "  [DSN] [uniqueidentifier] ROWGUIDCOL  NOT NULL," + Environment.NewLine;
                    sql += "  [TOUCH_ART] [varchar](8) NULL," + Environment.NewLine;
                    sql += "  [TOUCH] [datetime] NULL," + Environment.NewLine;
                    sql += "  [TABELLE] [varchar](10) NULL," + Environment.NewLine;
                    sql += "  [BEN_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [HAUPT_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [HAUPT_FLDART] [varchar](254) NULL," + Environment.NewLine;
                    sql += "  [WERT] [nvarchar](MAX) NULL," + Environment.NewLine;
                    sql += "  [STAMP] [timestamp] NULL," + Environment.NewLine;
                    // The primary key on DSN is created with the table, and the default constraint
                    // is added to the new column in a second statement.
                    sql += "CONSTRAINT [PK_" + tableX_HISTORY + "] PRIMARY KEY CLUSTERED " + Environment.NewLine;
                    sql += "(" + Environment.NewLine;
                    sql += "[DSN] ASC" + Environment.NewLine;
                    sql += ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]" + Environment.NewLine;
                    sql += ") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]" + Environment.NewLine;
                    SqlCommand command = new SqlCommand(sql, conn);
                    command.ExecuteNonQuery();

                    sql = string.Empty;
                    sql += "ALTER TABLE [dbo].[" + tableX_HISTORY + "] ADD " + " CONSTRAINT [DF_" + tableX_HISTORY + "_DSN] " + " DEFAULT (newid()) FOR [DSN]";
                    command = new SqlCommand(sql, conn);
                    command.ExecuteNonQuery();
                }

                // A newly created X_HISTORY_DET already holds WERT as nvarchar(MAX) and has the
                // DET_FLDARTOP_DSN and DET_LINK_DSN columns, so UpdateTables finds nothing to
                // change in it.
                if (TableExists(tableX_HISTORY_DET) == false)
                {
                    sql = string.Empty;
                    sql += "CREATE TABLE [dbo].[" + tableX_HISTORY_DET + "](" + Environment.NewLine;
                    sql += "  [DSN] [uniqueidentifier] ROWGUIDCOL  NOT NULL," + Environment.NewLine;
                    sql += "  [TOUCH_ART] [varchar](8) NULL," + Environment.NewLine;
                    sql += "  [TOUCH] [datetime] NULL," + Environment.NewLine;
                    sql += "  [TABELLE] [varchar](10) NULL," + Environment.NewLine;
                    sql += "  [BEN_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [HAUPT_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [DET_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [DET_FLDART_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [WERT] [nvarchar](MAX) NULL," + Environment.NewLine;
                    sql += "  [DET_FLDARTOP_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [DET_LINK_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [STAMP] [timestamp] NULL," + Environment.NewLine;
                    sql += "CONSTRAINT [PK_" + tableX_HISTORY_DET + "] PRIMARY KEY CLUSTERED " + Environment.NewLine;
                    sql += "(" + Environment.NewLine;
                    sql += "[DSN] ASC" + Environment.NewLine;
                    sql += ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]" + Environment.NewLine;
                    sql += ") ON [PRIMARY]" + Environment.NewLine;

                    SqlCommand command = new SqlCommand(sql, conn);
                    command.ExecuteNonQuery();

                    sql = string.Empty;
                    sql += "ALTER TABLE [dbo].[" + tableX_HISTORY_DET + "] ADD " + " CONSTRAINT [DF_" + tableX_HISTORY_DET + "_DSN] " + " DEFAULT (newid()) FOR [DSN]";
                    command = new SqlCommand(sql, conn);
                    command.ExecuteNonQuery();
                }

                // X_HISTORY_MKM differs from the other two tables: WERT is nvarchar(255), and
                // there is no STAMP column.
                if (TableExists(tableX_HISTORY_MKM) == false)
                {
                    sql = string.Empty;
                    sql += "CREATE TABLE [dbo].[" + tableX_HISTORY_MKM + "](" + Environment.NewLine;
                    sql += "  [DSN] [uniqueidentifier] ROWGUIDCOL  NOT NULL," + Environment.NewLine;
                    sql += "  [TOUCH_ART] [varchar](8) NULL," + Environment.NewLine;
                    sql += "  [TOUCH] [datetime] NULL," + Environment.NewLine;
                    sql += "  [TABELLE] [varchar](10) NULL," + Environment.NewLine;
                    sql += "  [BEN_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [HAUPT_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [MKM_DSN] [uniqueidentifier] NULL," + Environment.NewLine;
                    sql += "  [WERT] [nvarchar](255) NULL," + Environment.NewLine;
                    sql += "CONSTRAINT [PK_" + tableX_HISTORY_MKM + "] PRIMARY KEY CLUSTERED " + Environment.NewLine;
                    sql += "(" + Environment.NewLine;
                    sql += "[DSN] ASC" + Environment.NewLine;
                    sql += ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]" + Environment.NewLine;
                    sql += ") ON [PRIMARY]" + Environment.NewLine;
                    SqlCommand command = new SqlCommand(sql, conn);
                    command.ExecuteNonQuery();

                    sql = string.Empty;
                    sql += "ALTER TABLE [dbo].[" + tableX_HISTORY_MKM + "] ADD " + " CONSTRAINT [DF_" + tableX_HISTORY_MKM + "_DSN] " + " DEFAULT (newid()) FOR [DSN]";
                    command = new SqlCommand(sql, conn);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Errors are rewrapped with the prefixed message, as in UpdateTables.
                throw new Exception("Fehler beim Erstellen der X_Tabellen: " + Environment.NewLine + ex.Message);
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State != ConnectionState.Closed)
                    {
                        conn.Close();
                    }

                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Drops the three tables in the order X_HISTORY, X_HISTORY_DET, X_HISTORY_MKM, dropping
        /// each table's DSN default constraint first. Every batch is guarded by IF EXISTS, so
        /// missing constraints or tables are skipped and the method can run on a partly or fully
        /// removed schema.
        /// </summary>
        public void DeleteXTables()
        {
            string sqlX_HISTORY = string.Empty;
            string sqlDropX_HISTORY = string.Empty;
            string sqlX_HISTORY_DET = string.Empty;
            string sqlDropX_HISTORY_DET = string.Empty;
            string sqlX_HISTORY_MKM = string.Empty;
            string sqlDropX_HISTORY_MKM = string.Empty;

            //  Hauptquery
            sqlX_HISTORY += "IF  EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[DF_X_HISTORY_DSN]') AND type = 'D')" + System.Environment.NewLine;
            sqlX_HISTORY += "BEGIN" + System.Environment.NewLine;
            sqlX_HISTORY += "ALTER TABLE [dbo].[X_HISTORY] DROP CONSTRAINT [DF_X_HISTORY_DSN]" + System.Environment.NewLine;
            sqlX_HISTORY += "END" + System.Environment.NewLine;
            sqlDropX_HISTORY += "IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[X_HISTORY]') AND type in (N'U'))" + System.Environment.NewLine;
            sqlDropX_HISTORY += "DROP TABLE [dbo].[X_HISTORY]" + System.Environment.NewLine;


            //  Untertabelle
            sqlX_HISTORY_DET += "IF  EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[DF_X_HISTORY_DET_DSN]') AND type = 'D')" + System.Environment.NewLine;
            sqlX_HISTORY_DET += "BEGIN" + System.Environment.NewLine;
            sqlX_HISTORY_DET += "ALTER TABLE [dbo].[X_HISTORY_DET] DROP CONSTRAINT [DF_X_HISTORY_DET_DSN]" + System.Environment.NewLine;
            sqlX_HISTORY_DET += "END" + System.Environment.NewLine;
            sqlDropX_HISTORY_DET += "IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[X_HISTORY_DET]') AND type in (N'U'))" + System.Environment.NewLine;
            sqlDropX_HISTORY_DET += "DROP TABLE [dbo].[X_HISTORY_DET]" + System.Environment.NewLine;

            sqlX_HISTORY_MKM += "IF  EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[DF_X_HISTORY_MKM_DSN]') AND type = 'D')" + System.Environment.NewLine;
            sqlX_HISTORY_MKM += "BEGIN" + System.Environment.NewLine;
            sqlX_HISTORY_MKM += "ALTER TABLE [dbo].[X_HISTORY_MKM] DROP CONSTRAINT [DF_X_HISTORY_MKM_DSN]" + System.Environment.NewLine;
            sqlX_HISTORY_MKM += "END" + System.Environment.NewLine;
            sqlDropX_HISTORY_MKM += "IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[X_HISTORY_MKM]') AND type in (N'U'))" + System.Environment.NewLine;
            sqlDropX_HISTORY_MKM += "DROP TABLE [dbo].[X_HISTORY_MKM]" + System.Environment.NewLine;

            // Unlike the other schema methods, errors propagate unwrapped, and a failure stops the
            // sequence and leaves the later tables in place. The finally block only closes the
            // connection.
            SqlConnection conn = new SqlConnection(DataManager.ConnectionString);
            SqlCommand command = new SqlCommand(sqlX_HISTORY, conn);
            try
            {
                conn.Open();
                command.ExecuteNonQuery();
                command = new SqlCommand(sqlDropX_HISTORY, conn);
                command.ExecuteNonQuery();
                command = new SqlCommand(sqlX_HISTORY_DET, conn);
                command.ExecuteNonQuery();
                command = new SqlCommand(sqlDropX_HISTORY_DET, conn);
                command.ExecuteNonQuery();
                command = new SqlCommand(sqlX_HISTORY_MKM, conn);
                command.ExecuteNonQuery();
                command = new SqlCommand(sqlDropX_HISTORY_MKM, conn);
                command.ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Looks up dbo.&lt;name&gt; in sys.tables over its own short-lived connection. It returns
        /// false when no row comes back and true otherwise, and the finally block closes the
        /// connection on both paths and on error.
        /// </summary>
        private bool TableExists(string name)
        {
            SqlConnection conn = null;
            string selectStatement;
            DataTable table;
            SqlDataAdapter adapter;

            try
            {
                conn = new SqlConnection(DataManager.ConnectionString);

                selectStatement = string.Empty;
                selectStatement = "SELECT * FROM sys.tables WHERE object_id = OBJECT_ID(N'[dbo].[" + name + "]')";

                adapter = new SqlDataAdapter(selectStatement, conn);
                table = new DataTable();

                conn.Open();
                adapter.Fill(table);

                if (table.Rows.Count == 0)
                {
                    return false;
                }
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }

            return true;
        }


        /// <summary>
        /// Loads the detail through the DAO matching the TABELLE code and counts it as visible only
        /// when GetById returns an object. An unknown code leaves det null and so yields false, but
        /// MapToDataObject never reaches this with one, because Exists returns false for unknown
        /// codes first.
        /// </summary>
        private bool HasRightsToSeeDet(Guid dsn, string table)
        {
            bool Visible = true;
            Detail det = null;
            switch (table)
            {
                case "AKTDET":
                    det = ActivityDetailsDao.GetById(dsn);
                    break;
                case "OBJDET":
                    det = EstateDetailsDao.GetById(dsn);
                    break;
                case "ANFDET":
                    det = InquiryDetailsDao.GetById(dsn);
                    break;
                case "DETAILSDET":
                    det = AddressDetailsDao.GetById(dsn);
                    break;
                case "PROJEKTEDET":
                    det = ProjectDetailsDao.GetById(dsn);
                    break;
                case "AKTENDET":
                    det = DocumentDetailsDao.GetById(dsn);
                    break;
                case "VERTRÄGEDET":
                    det = ContractDetailsDao.GetById(dsn);
                    break;
                default:
                    break;
            }

            if (det == null)
            {
                Visible = false;
            }

            return Visible;

        }
		/// <summary>
		/// Each detail DAO interface is cast to BaseDao of its detail type to reach Exists, and a
		/// resolved DAO of another type would throw InvalidCastException. Unknown codes return
		/// false. The case list must match HasRightsToSeeDet, or a code known to one method and not
		/// the other changes which entries are hidden.
		/// </summary>
		private bool Exists(string table, Guid dsn)
        {
            bool exists = false;
            switch (table)
            {
                case "AKTDET":
                    exists = ((BaseDao<ActivityDet>)ActivityDetailsDao).Exists(dsn);
                    break;
                case "OBJDET":
                    exists = ((BaseDao<EstateDet>)EstateDetailsDao).Exists(dsn);
                    break;
                case "ANFDET":
                    exists = ((BaseDao<InquiryDet>)InquiryDetailsDao).Exists(dsn);
                    break;
                case "DETAILSDET":
                    exists = ((BaseDao<DetailsDet>)AddressDetailsDao).Exists(dsn);
                    break;
                case "PROJEKTEDET":
                    exists = ((BaseDao<ProjectDet>)ProjectDetailsDao).Exists(dsn);
                    break;
                case "AKTENDET":
                    exists = ((BaseDao<DocumentDet>)DocumentDetailsDao).Exists(dsn);
                    break;
                case "VERTRÄGEDET":
                    exists = ((BaseDao<ContractDet>)ContractDetailsDao).Exists(dsn);
                    break;
                default:
                    break;
            }

            return exists;

        }
		
		/// <summary>
		/// Replaces the inherited DataManager with one created on first access from the base
		/// manager's connection string and a Timeout of 300, then reused. Every DataManager use in
		/// this class, including the connection strings of the schema methods, goes through it.
		/// </summary>
		public override DataManager DataManager
        {
            get
            {
                if (m_DataManager == null)
                    m_DataManager = new DataManager(base.DataManager.ConnectionString) { Timeout = 300 };
                return m_DataManager;
            }
        }

        /// <summary>
        /// Null until the DataManager getter first runs.
        /// </summary>
        private DataManager m_DataManager;
    }
}
