/*
 * Stores OAuth tokens in X_OAuthTokens. It can create the table on demand, fetch a token by its
 * token id and delete entries by their modified date.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;
using com.belterel.dal.BelteRelDAL.Daos;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using System.Text;

namespace com.belterel.dal.BelteRelDAL
{
	internal class OAuthDao : GenericDao<OAuth>, IOAuthDao
	{
		internal OAuthDao() { }
		public override string TableName => "X_OAuthTokens";

		public void CreateTableIfNotExists()
		{
			var builder = new StringBuilder();
			// Looks in sys.objects for a user table (type U) with this name, so a repeated call
			// leaves an existing table untouched.
			builder.AppendLine($"IF NOT EXISTS(SELECT* FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[{TableName}]') AND type in (N'U'))");
			builder.AppendLine($"    CREATE TABLE[dbo].[{TableName}]");
			builder.AppendLine("    (");
			builder.AppendLine("        [DSN] [uniqueidentifier] NOT NULL PRIMARY KEY,");
			builder.AppendLine("        [tokenId] [uniqueidentifier] NOT NULL,");
			builder.AppendLine("        [token] [VARCHAR] (1000) NOT  NULL,");
			builder.AppendLine("        [modified] [datetime] NOT NULL");
			builder.AppendLine("    ) ON[PRIMARY]");

			var cmd = new SqlCommand(builder.ToString());
			DataManager.ExecuteNonQuery(cmd);
		}

		public OAuth GetByTokenId(Guid tokenId)
		{
			var cmd = new SqlCommand($"SELECT * FROM {TableName} where tokenId = @tokenId");
			cmd.Parameters.AddWithValue("@tokenId", tokenId);
			// Returns only the first matching row, or default when no row matches.
			return GetByCommand(cmd).FirstOrDefault();
		}

		public void CleanUpOldTokens(DateTime cleanEverythingToDate)
		{
			// Uses a strict less-than, so tokens modified exactly at the given time are kept.
			var cmd = new SqlCommand($"DELETE FROM {TableName} where modified < @cleanDate");
			cmd.Parameters.AddWithValue("@cleanDate", cleanEverythingToDate);
			DataManager.ExecuteNonQuery(cmd);
		}
	}
}
