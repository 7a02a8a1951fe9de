/*
 * Reads and writes settings stored in the database, either global (STDINI) or per user (USERINI).
 * Preferences live in PREFERENCE or USERPREFERENCE under a single key, while INI rows carry a
 * type, a section and a key. The INI methods use section.key as a preference key: reads try it
 * first, and writes keep it in step. Every write deletes the existing row first and inserts only
 * when the value differs from the given default, so storing the default leaves no row and reads
 * then fall back to their default.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models.Enums;
using System;
using System.Data;
using System.Data.SqlClient;

namespace com.belterel.dal.BelteRelDAL.Daos
{
	internal class IniDao : LocatorClient, IIniDao
	{
		internal IniDao()
		{
		}

		public string GetPreferenceValue(IniType type, string key, Guid userDSN, string sDefault = "")
		{
			// An empty key, or a user setting without a user, cannot address a row, so the default
			// comes back.
			if (String.IsNullOrEmpty(key) || type == IniType.USERINI && userDSN.Equals(Guid.Empty))
			{
				return sDefault;
			}
			// Any type other than STDINI is read from the per-user table.
			if (type == IniType.STDINI)
			{
				SqlCommand sqlCommand = new SqlCommand("SELECT * FROM PREFERENCE WHERE name=@name and active=1");
				sqlCommand.Parameters.Add("name", SqlDbType.NVarChar, 255).Value = key;
				DataTable dt = DataManager.FillDataTable(sqlCommand);
				if (dt.Rows.Count > 0)
				{
					// Only the first matching active row is used.
					return DataMapper.MapToString(dt.Rows[0]["value"]);
				}
			}
			else
			{
				SqlCommand sqlCommand = new SqlCommand("SELECT * FROM USERPREFERENCE WHERE item_key=@item_key AND user_dsn=@user_dsn and active=1");
				sqlCommand.Parameters.Add("user_dsn", SqlDbType.UniqueIdentifier).Value = userDSN;
				sqlCommand.Parameters.Add("item_key", SqlDbType.NVarChar, 100).Value = key;
				DataTable dt = DataManager.FillDataTable(sqlCommand);
				if (dt.Rows.Count > 0)
				{
					return DataMapper.MapToString(dt.Rows[0]["item_value"]);
				}
			}
			return sDefault;
		}

		public bool SetPreferenceValue(IniType type, string key, Guid userDSN, string value, string sDefault = "")
		{
			if (String.IsNullOrEmpty(key) || (type == IniType.USERINI && userDSN.Equals(Guid.Empty)))
			{
				return false;
			}
			// Null is stored as an empty string, which also keeps the comparison with sDefault
			// below from failing on null.
			if (value == null)
			{
				value = String.Empty;
			}
			SqlCommand sqlCommand = null;
			try
			{
				String sql;
				if (type == IniType.STDINI)
				{
					sql = "DELETE PREFERENCE WHERE name=@name";
					sqlCommand = new SqlCommand(sql);
					sqlCommand.Parameters.Add("name", SqlDbType.NVarChar, 255).Value = key;
					DataManager.ExecuteNonQuery(sqlCommand);
					// Writing the default only removes the row; the read side then returns its own
					// default.
					if (value.Equals(sDefault))
					{
						return true;
					}
					Guid stdDSN = Guid.Empty;
					sql = "SELECT TOP 1 DSN FROM STD";
					// The same command object is reused, so the name parameter added for the
					// DELETE is still there for the INSERT below.
					sqlCommand.CommandText = sql;
					DataTable dt = DataManager.FillDataTable(sqlCommand);
					// With no STD row, the preference is stored with Guid.Empty as std_dsn.
					if (dt.Rows.Count > 0)
					{
						stdDSN = DataMapper.MapToGuid(dt.Rows[0]["DSN"]);
					}
					sql = "INSERT INTO PREFERENCE (dsn, name, value, active, std_dsn) VALUES (@dsn, @name, @value, @active, @std_dsn)";
					sqlCommand.CommandText = sql;
					sqlCommand.Parameters.Add("dsn", SqlDbType.UniqueIdentifier).Value = Guid.NewGuid();
					sqlCommand.Parameters.Add("value", SqlDbType.Text).Value = value;
					sqlCommand.Parameters.Add("active", SqlDbType.Bit).Value = true;
					sqlCommand.Parameters.Add("std_dsn", SqlDbType.UniqueIdentifier).Value = stdDSN;
					DataManager.ExecuteNonQuery(sqlCommand);
				}
				else
				{
					sql = "DELETE USERPREFERENCE WHERE item_key=@item_key AND user_dsn=@user_dsn";
					sqlCommand = new SqlCommand(sql);
					sqlCommand.Parameters.Add("user_dsn", SqlDbType.UniqueIdentifier).Value = userDSN;
					sqlCommand.Parameters.Add("item_key", SqlDbType.NVarChar, 255).Value = key;
					DataManager.ExecuteNonQuery(sqlCommand);

					if (value.Equals(sDefault))
					{
						return true;
					}
					sql = "INSERT INTO USERPREFERENCE (dsn, item_key, item_value, user_dsn, active) VALUES (@dsn, @item_key, @item_value, @user_dsn, @active)";
					sqlCommand.CommandText = sql;
					sqlCommand.Parameters.Add("dsn", SqlDbType.UniqueIdentifier).Value = Guid.NewGuid();
					sqlCommand.Parameters.Add("item_value", SqlDbType.NText).Value = value;
					sqlCommand.Parameters.Add("active", SqlDbType.Bit).Value = true;
					// user_dsn and item_key were added for the DELETE and are reused by this
					// INSERT.
					DataManager.ExecuteNonQuery(sqlCommand);
				}
				return true;
			}
			catch (Exception)
			{
				// Any database error is reported as false instead of being thrown.
				return false;
			}
		}

		public string GetIniValue(IniType type, string section, string key, Guid userDSN, string sDefault = "")
		{
			if (String.IsNullOrEmpty(section) || String.IsNullOrEmpty(key) || type == IniType.USERINI && userDSN.Equals(Guid.Empty))
			{
				return sDefault;
			}
			// Section Print and key Copies give the preference key Print.Copies. A stored
			// preference equal to sDefault cannot be told apart from a missing one, so it falls
			// through to the INI table.
			String v_res = GetPreferenceValue(type, section + "." + key, userDSN, sDefault);
			if (v_res != sDefault)
			{
				return v_res;
			}
			String sql = "SELECT * FROM INI WHERE Type=@Type AND Section=@Section AND [Key]=@Key";
			if (type == IniType.USERINI)
			{
				sql += " AND BEN_DSN=@Bendsn";
			}
			// Newest TOUCH first, so the latest row wins when several match.
			sql += " ORDER BY TOUCH DESC";
			SqlCommand sqlCommand = new SqlCommand(sql);
			// Bendsn is always added, but the SQL refers to it only for USERINI.
			sqlCommand.Parameters.Add("Bendsn", SqlDbType.UniqueIdentifier).Value = userDSN;
			sqlCommand.Parameters.Add("Section", SqlDbType.NVarChar, 50).Value = section;
			sqlCommand.Parameters.Add("Key", SqlDbType.NVarChar, 50).Value = key;
			sqlCommand.Parameters.Add("Type", SqlDbType.Int).Value = (int)type;
			DataTable dt = DataManager.FillDataTable(sqlCommand);
			if (dt.Rows.Count > 0)
			{
				return DataMapper.MapToString(dt.Rows[0]["Value"]);
			}
			return sDefault;
		}

		public bool SetIniValue(IniType type, string section, string key, Guid userDSN, string value, string sDefault = "")
		{
			if (String.IsNullOrEmpty(section) || String.IsNullOrEmpty(key) || (type == IniType.USERINI && userDSN.Equals(Guid.Empty)))
			{
				return false;
			}
			if (value == null)
			{
				value = String.Empty;
			}
			SqlCommand sqlCommand = null;
			try
			{
				String sql = "DELETE INI WHERE Type=@Type AND Section=@Section AND [Key]=@Key";
				if (type == IniType.USERINI)
				{
					sql += " AND BEN_DSN=@Bendsn";
				}
				sqlCommand = new SqlCommand(sql);
				sqlCommand.Parameters.Add("Bendsn", SqlDbType.UniqueIdentifier).Value = userDSN;
				sqlCommand.Parameters.Add("Section", SqlDbType.VarChar, 50).Value = section;
				sqlCommand.Parameters.Add("Key", SqlDbType.VarChar, 50).Value = key;
				sqlCommand.Parameters.Add("Type", SqlDbType.Int).Value = (int)type;
				DataManager.ExecuteNonQuery(sqlCommand);

				if (value.Equals(sDefault))
				{
					// When the value is the default, the matching preference is removed too, by
					// passing the same default on.
					return SetPreferenceValue(type, section + "." + key, userDSN, value, sDefault);
				}
				sql = "INSERT INTO INI (Type, Section, [Key], BEN_DSN, TOUCH, Value) VALUES (@Type, @Section, @Key, @Bendsn, @Touch, @Value)";
				sqlCommand.CommandText = sql;
				sqlCommand.Parameters.Add("Touch", SqlDbType.DateTime).Value = DateTime.Now;
				sqlCommand.Parameters.Add("Value", SqlDbType.Text).Value = value;
				DataManager.ExecuteNonQuery(sqlCommand);
				// The preference is written with an empty default, so any non-empty value is
				// stored. With value "" and sDefault "x", the INI row holds "" while the
				// preference row is only deleted.
				return SetPreferenceValue(type, section + "." + key, userDSN, value, "");
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
