/*
 * Reads the Mandant combo tables, opening a new SqlConnection for each call. Each public lookup
 * runs through Execute and reads only the first row. It reports success as a bool and returns the
 * value in an out parameter. Query errors are logged and turned into -1 or null, so the caller
 * gets false rather than an exception. X_ComboFeld yields the combo DSN that X_ComboEintrag takes.
 * Its field DSN, together with the entry DSN, is the input of X_ComboFeldwert.
 */
using System;
using System.Data.SqlClient;
using com.belterel.dal.BelteRelDAL.Base;
using NLog;

namespace com.belterel.dal.BelteRelDAL.Extensions
{
	public static class MandantExtension
	{
		static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Throws when Mandant is not installed. This check runs outside each lookup's try, so its
		/// exception reaches the caller. The connection uses the DataManager's connection string
		/// and is disposed once f returns.
		/// </summary>
		private static T Execute<T>(this IMandantDao mDao, Func<SqlConnection, T> f)
		{
			if (!mDao.IsInstalled()) throw new Exception("BELTEREL MANDANT");

			using (var conn = new SqlConnection(mDao.DataManager.ConnectionString)) 
			{
				conn.Open();
				return f(conn);
			}
		}

		/// <summary>
		/// Finds a combo field by name. It returns true only when both DSNs are positive, so a
		/// missing row or an error, both giving (-1, -1), yields false.
		/// </summary>
		public static bool X_ComboFeld(this IMandantDao mDao, string name, out int dsn_x_comboFeld, out int dsn_x_combo)
		{
			(dsn_x_comboFeld, dsn_x_combo) = Execute(mDao, conn =>
			{
				try
				{
					using (var cmd = new SqlCommand($"SELECT DSN, DSN_X_COMBO " +
													$"FROM X_COMBOFELD " +
													$"WHERE ComboFeld = @name", conn))
					{
						cmd.Parameters.AddWithValue("@name", name);

						var reader = cmd.ExecuteReader();
						if (!reader.HasRows) return (-1, -1);

						reader.Read();
						return (reader.GetInt32(0), reader.GetInt32(1));
					}
				}
				catch (Exception e)
				{
					Logger.Error(e, $"Fetching X_COMBOFELD.Dsn&Dsn_X_Combo with name='{name}'");
					return (-1, -1);
				}
			});
			return dsn_x_comboFeld > 0 && dsn_x_combo > 0;
		}

		/// <summary>
		/// Gets the combo name by DSN. A null or empty name, including an empty stored value,
		/// returns false.
		/// </summary>
		public static bool X_Combo(this IMandantDao mDao, int id, out string name)
		{
			name = Execute(mDao, conn =>
			{
				try
				{
					using (var cmd = new SqlCommand("SELECT Dsn, ComboName " +
													$"FROM X_Combo WHERE Dsn = {id}", conn))
					{
						var reader = cmd.ExecuteReader();
						if (!reader.HasRows) return null;
						reader.Read();
						return reader.GetString(1);
					}
				}
				catch (Exception e)
				{
					Logger.Error(e, $"Fetching X_Combo.ComboName with dsn={id}");
					return null;
				}
			});
			return !String.IsNullOrEmpty(name);
		}

		/// <summary>
		/// Finds the entry DSN for a combo DSN and an entry text. The value is -1 when there is no
		/// row or an error occurs.
		/// </summary>
		public static bool X_ComboEintrag(this IMandantDao mDao, int dsn_x_combo, string currComboValue,
										  out int dsn_x_comboEintrag)
		{
			dsn_x_comboEintrag = Execute(mDao, conn =>
			{
				try
				{
					using (var cmd = new SqlCommand("SELECT Dsn FROM X_ComboEintrag " +
													"WHERE Dsn_X_Combo = @dsn_x_combo   " +
													"AND ComboEintrag = @comboEintrag", conn))
					{
						cmd.Parameters.AddWithValue("@dsn_x_combo", dsn_x_combo);
						cmd.Parameters.AddWithValue("@comboEintrag", currComboValue);

						var reader = cmd.ExecuteReader();
						if (!reader.HasRows) return -1;

						reader.Read();	
						return reader.GetInt32(0);
					}
				}
				catch (Exception e)
				{
					Logger.Error(e, $"Fetching X_ComboEintrag.dsn_x_comboEintrag with dsn_x_combo={dsn_x_combo}");
					return -1;
				}
			});

			return dsn_x_comboEintrag > 0;
		}

		/// <summary>
		/// Only null counts as failure here, so an empty stored ComboFeldWert still returns true.
		/// </summary>
		public static bool X_ComboFeldwert(this IMandantDao mDao, int dsn_x_comboFeld, int dsn_x_comboEintrag,
													  out string replacement)
		{
			replacement = Execute(mDao, conn =>
			{
				try
				{
					using (var cmd = new SqlCommand("SELECT Dsn, ComboFeldWert " +
													"FROM X_ComboFeldWert " +
													"WHERE Dsn_X_ComboEintrag = @dsn_x_comboEintrag   " +
													"AND Dsn_X_ComboFeld = @dsn_x_comboFeld", conn))
					{
						cmd.Parameters.AddWithValue("@dsn_x_comboEintrag", dsn_x_comboEintrag);
						cmd.Parameters.AddWithValue("@dsn_x_comboFeld", dsn_x_comboFeld);

						var reader = cmd.ExecuteReader();
						if (!reader.HasRows) return null;

						reader.Read();
						return reader.GetString(1);
					}
				}
				catch (Exception e)
				{
					Logger.Error(e, $"Fetching X_ComboFeldwert.ComboFeldWert with dsn_x_comboFeld={dsn_x_comboFeld} and " +
									$"dsn_x_comboEintrag={dsn_x_comboEintrag}");
					return null;
				}
			});
			return replacement != null;
		}

		/// <summary>
		/// Joins the field, per-user combo and entry tables to find a user's value for a field and
		/// an entry. When several rows match, the one with the lowest X_ComboBenFeldWert DSN is
		/// returned because of the ordering.
		/// </summary>
		public static bool X_ComboBenFeldWert(this IMandantDao mDao, string comboBenFeld, string comboEintrag,
											  Guid usrId, out string wert)
		{
			wert = Execute(mDao, conn =>
			{
				try
				{
					using (var cmd = new SqlCommand(new System.Text.StringBuilder()
						.AppendLine("select ComboBenWert from X_ComboBenFeldWert as CboBFW")
						.AppendLine("inner join X_ComboBenFeld as CboBF")
						.AppendLine("   on CboBFW.DSN_X_ComboBenFeld = CboBF.DSN")
						.AppendLine("inner join X_ComboBen as CboB")
						.AppendLine("   on CboBFW.DSN_X_ComboBen = CboB.DSN")
						.AppendLine("inner join X_ComboEintrag as CboE")
						.AppendLine("   on CboB.DSN_X_ComboEintrag = CboE.DSN")
						.AppendLine("where CboBF.ComboBenFeld = @usrField").AppendLine("  and CboE.ComboEintrag = @cboField")
						.AppendLine("  and CboB.Ben_DSN = @usrId")
						.AppendLine("order by CboBFW.DSN")
						.ToString(), conn))
					{
						cmd.Parameters.AddWithValue("@usrField", comboBenFeld);
						cmd.Parameters.AddWithValue("@cboField", comboEintrag);
						cmd.Parameters.AddWithValue("@usrId", usrId);

						var reader = cmd.ExecuteReader();
						if (!reader.HasRows) return null;

						reader.Read();
						// A NULL ComboBenWert makes GetString throw. The catch below logs it and
						// returns null, so the method reports false.
						return reader.GetString(0);
					}
				}
				catch (Exception e)
				{

					Logger.Error(e, $"Fetching X_ComboBenFeldWert.ComboBenWert with ComboBenFeld={comboBenFeld}, " +
									$"ComboEintrag={comboEintrag} and Ben_DSN={usrId}");
					return null;
				}
			});
			return wert != null;
		}
	}
}
