/*
 * Manages the link rows that make users deputies of an account. It reads those users back through
 * the user DAO, and it can replace an account's whole deputy set in one call. Removal works only
 * per account, through Synchronize or DeleteByAccountDsn. An empty account GUID makes every method
 * do nothing or return an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using System.Text;

namespace com.belterel.dal.BelteRelDAL.Daos
{
	internal class AccountDeputiesDao : GenericDao<AccountDeputies>, IAccountDeputiesDao
	{

		/// <summary>
		/// Resolved through the locator's DAO request event on every access of the property.
		/// </summary>
		private IUserDao UserDao => OnRequestDao<IUserDao>(this);

		public override string TableName => "AccountDeputies";

		internal AccountDeputiesDao() { }


		/// <summary>
		/// Both Delete overloads throw, so rows of this table are removed only per account.
		/// </summary>
		public override void Delete(List<AccountDeputies> entities)
		{
			throw new System.NotImplementedException("Use 'Synchronize' Method");
		}

		public override void Delete(AccountDeputies dataObject)
		{
			throw new System.NotImplementedException("Use 'Synchronize' Method");
		}

		/// <summary>
		/// Returns the users linked to the account by joining the user table to AccountDeputies on
		/// its User_DSN and to accounts on Account_DSN.
		/// </summary>
		public List<User> GetAllowedUserToSend(Guid accountDsn)
		{
			if (accountDsn == Guid.Empty)
			{
				return new List<User>();
			}

			var sqlStringBuilder = new StringBuilder();
			sqlStringBuilder.Append("SELECT * FROM ").AppendLine(UserDao.TableName);
			sqlStringBuilder.Append("INNER JOIN AccountDeputies ON ").Append(UserDao.TableName).AppendLine(".DSN = AccountDeputies.User_DSN");
			sqlStringBuilder.AppendLine("INNER JOIN accounts ON accounts.DSN = AccountDeputies.Account_DSN");
			sqlStringBuilder.Append("WHERE  accounts.DSN = @accountDsn");

			var sqlCommand = new SqlCommand(sqlStringBuilder.ToString());
			sqlCommand.Parameters.Add("accountDsn", System.Data.SqlDbType.UniqueIdentifier).Value = accountDsn;

			// Rows are mapped by the user DAO's own GetByCommand, which is why the result is a
			// list of User.
			return UserDao.GetByCommand(sqlCommand);
		}

		public void DeleteByAccountDsn(Guid accountDsn)
		{
			if (accountDsn == Guid.Empty)
			{
				return;
			}

			var sqlCommand = new SqlCommand($"DELETE FROM {TableName} where [Account_DSN] = @accountDsn");
			sqlCommand.Parameters.Add("accountDsn", System.Data.SqlDbType.UniqueIdentifier).Value = accountDsn;

			DataManager.ExecuteNonQuery(sqlCommand);
		}

		/// <summary>
		/// Makes the stored deputies of the account match the given users exactly.
		/// </summary>
		public void Synchronize(Guid accountDsn, List<User> user)
		{
			if (accountDsn == Guid.Empty)
			{
				return;
			}

			// A null or empty list removes every link of the account.
			if (user == null || user.Count == 0)
			{
				DeleteByAccountDsn(accountDsn);
				return;
			}

			var sqlCommand = new SqlCommand($"SELECT * FROM {TableName} where [Account_DSN] = @accountDsn");
			sqlCommand.Parameters.Add("accountDsn", System.Data.SqlDbType.UniqueIdentifier).Value = accountDsn;

			// Loads the current links into a DataTable so that each change is tracked as a row
			// state and written back in a single UpdateRow call.
			var existing = DataManager.FillDataTable(sqlCommand);
			var userIds = user.Select(s => s.DSN);

			// Marks rows for users missing from the list as deleted. Example: stored A and B with
			// list B and C leaves A deleted, keeps B, and adds C below.
			foreach (var row in existing.AsEnumerable().Where(row => !userIds.Contains(DataMapper.MapToGuid(row["User_DSN"]))))
			{
				row.Delete();
			}
			foreach (var userId in userIds)
			{
				// A user already linked has a current row here, so only users without one get a
				// new row.
				var sectionExists = existing.Select($"User_DSN = '{userId}'");
				if (sectionExists.Length == 0)
				{
					var newRow = DataManager.NewRowAndInit(existing);
					newRow["Account_DSN"] = DataMapper.Map(accountDsn);
					newRow["User_DSN"] = DataMapper.Map(userId);
				}
			}

			// Persists the deletions and new rows set above in one call, using the same select
			// command.
			DataManager.UpdateRow(existing, sqlCommand);
		}
	}
}
