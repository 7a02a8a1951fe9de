using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace com.belterel.dal.BelteRelDAL
{
	/// <summary>
	/// Expands a "{root}" placeholder into numbered parameters, for IN lists.
	/// </summary>
	public static class SqlCommandExtensions
	{
		/// <summary>
		///  Adds a set of parameters to the given command. The name of the parameters will be 
		///  paramUROOTi, where URROOT is the specified <paramref name="paramNameRoot"/> and i is
		///  a unique number.
		/// </summary>
		/// <param name="cmd">The SqlCommand that will recieve the IN parameters</param>
		/// <param name="paramNameRoot">Prefix for the parameter names.></param>
		/// <param name="values">The values of the parameters to add.</param>
		/// <param name="dbType">The database type to use (needed for strings/ints).</param>
		/// <param name="size">The size of the strings (needed for strings).</param>
		/// <returns>An array with the parameters that were added to the command.</returns>
		public static SqlParameter[] AddArrayParameters<T>(this SqlCommand cmd, string paramNameRoot, IEnumerable<T> values, SqlDbType? dbType = null, int? size = null)
		{
			var parameters = new List<SqlParameter>();
			var parameterNames = new List<string>();
			// Numbering starts at 1. Root "id" with three values gives @id1,@id2,@id3, so "IN
			// ({id})" becomes "IN (@id1,@id2,@id3)".
			var paramNbr = 1;

			foreach (var value in values)
			{
				var paramName = string.Format("@{0}{1}", paramNameRoot, paramNbr++);
				parameterNames.Add(paramName);
				var p = new SqlParameter(paramName, value);
				// Type and size are set only when given; otherwise SqlParameter infers the type
				// from the value.
				if (dbType != null)
					p.SqlDbType = (SqlDbType)dbType;
				if (size != null)
					p.Size = (int)size;
				cmd.Parameters.Add(p);
				parameters.Add(p);
			}

			// Every occurrence of exactly "{root}" is replaced. values must hold at least one
			// item; with none, the placeholder becomes empty, e.g. "IN ()".
			cmd.CommandText = cmd.CommandText
				.Replace("{" + paramNameRoot + "}", string.Join(",", parameterNames));

			return parameters.ToArray();
		}

		/// <summary>
		/// via side effect adds the given IN parameters to the given SqlCommand and 
		/// replaces the "{<paramref name="paramNameRoot"/>}" in the command with
		/// the parameter names.
		/// </summary>
		/// <param name="cmd">The command to update</param>
		/// <param name="paramNameRoot">Prefix for the parameter names</param>
		/// <param name="values">The actual parameter values</param>
		/// <param name="dbType">The DB type to use (needed for string/ints).</param>
		/// <param name="size">The size of the strings (needed for strings).</param>
		public static (string cmd, SqlParameter[] parameters) AddArrayParameters<T>(string cmd, string paramNameRoot, IEnumerable<T> values, SqlDbType? dbType = null, int? size = null)
		{
			var parameters = new List<SqlParameter>();
			var parameterNames = new List<string>();
			var paramNbr = 1;

			foreach (var value in values)
			{
				var paramName = string.Format("@{0}{1}", paramNameRoot, paramNbr++);
				parameterNames.Add(paramName);
				var p = new SqlParameter(paramName, value);
				if (dbType != null)
					p.SqlDbType = (SqlDbType)dbType;
				if (size != null)
					p.Size = (int)size;
				parameters.Add(p);
			}

			cmd = cmd.Replace("{" + paramNameRoot + "}", string.Join(",", parameterNames));

			return (cmd, parameters.ToArray());
		}
	}
}
