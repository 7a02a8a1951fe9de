/*
 * Adds a batch lookup to any generic DAO that fetches every row whose DSN is in a set of GUIDs
 * with one IN query.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Extensions
{
	public static class DaoExtensions
	{
		public static IEnumerable<T> GetByIds<T>(this IGenericDao<T> dao, IEnumerable<Guid> dsns) where T : IPrimaryKey
		{
			// Null input counts as empty, and Guid.Empty and duplicates are dropped, so the input
			// a, a, Empty queries only 'a'.
			var noDup = new HashSet<Guid>((dsns ?? Enumerable.Empty<Guid>()).Where(id => id != Guid.Empty));
			if (noDup.Count == 0)
			{
				// No query runs when no id remains.
				return Enumerable.Empty<T>();
			}

			var sql = new StringBuilder()
				.AppendLine($"SELECT * FROM {dao.TableName}")
				.AppendLine($"WHERE DSN IN ({string.Join(", ", noDup.Select(id => $"'{id}'"))})")
				.ToString();

			var command = new SqlCommand(sql);
			return noDup.Count == 0 ? Enumerable.Empty<T>() : dao.GetByCommand(command);
		}
	}
}
