/*
 * Resolves names from the CustomMapping table to entities of the calling DAO. Each query joins
 * CustomMapping to the DAO's own table on Link_Dsn = Dsn and turns each row into an entity with
 * the DAO's TryMap. One overload resolves a given list of names, and the other returns every
 * 'APITAGNAME' mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    public static class CustomMappingDao
    {
        private const string SqlQuery =
           @"select TLink.*, Cm.Name as CmName from CustomMapping CM
        inner join {0} TLink on CM.Link_Dsn = TLink.Dsn
        where CM.Entity_Name in ({1}) and CM.Name in ({2})";

        private const string SqlQueryAllApiTagNames = @"select TLink.*, Cm.Name as CmName from CustomMapping CM
        inner join {0} TLink on CM.Link_Dsn = TLink.Dsn
        where cm.ENTITY_NAME = 'APITAGNAME'";

        internal static Dictionary<string, TEntity> GetMappings<TDao, TEntity>(this TDao dao, IEnumerable<string> cmNames)
            where TDao : GenericDao<TEntity>, ICanBeFoundByCustomMapping<TEntity>
            where TEntity : class, IPrimaryKey, new()
        {
            // Null input counts as no names, and null names become empty strings. Duplicates
            // collapse, and each name starts mapped to null, so a name with no match stays in the
            // result with a null value.
            var mappings =
                (cmNames ?? new List<string>())
                .Select(cmName => cmName ?? string.Empty)
                .Distinct()
                .ToList()
                .ToDictionary(s => s, s => default(TEntity));

            if (mappings.Count == 0)
            {
                return mappings;
            }

            // Entity names come from dao.CmTypes and mapping names from the dictionary keys, both
            // quoted by ToInClauseValues. If several rows share a CmName, the last one read
            // overwrites the earlier ones.
            using (var sqlCommand = new SqlCommand(string.Format(SqlQuery, dao.TableName, dao.CmTypes.ToInClauseValues(), mappings.Keys.ToInClauseValues())))
            {
                var table = dao.DataManager.FillDataTable(sqlCommand);
                foreach (DataRow row in table.Rows)
                {
                    var cmName = row.Field<string>("CmName");
                    mappings[cmName] = dao.TryMap(row);
                }
            }
            return mappings;
        }

        internal static Dictionary<string, TEntity> GetMappings<TDao, TEntity>(this TDao dao)
            where TDao : GenericDao<TEntity>, ICanBeFoundByCustomMapping<TEntity>
            where TEntity : class, IPrimaryKey, new()
        {
            var mappings = new Dictionary<string, TEntity>();

            using (var sqlCommand = new SqlCommand(string.Format(SqlQueryAllApiTagNames, dao.TableName)))
            {
                var table = dao.DataManager.FillDataTable(sqlCommand);
                foreach (DataRow row in table.Rows)
                {
                    var cmName = row.Field<string>("CmName");
                    // Unlike the list overload, the first row read for a CmName is kept and later
                    // rows with the same name are ignored.
                    if (!mappings.ContainsKey(cmName))
                    {
                        mappings[cmName] = dao.TryMap(row);
                    }
                }
            }

            return mappings;
        }

        private static string ToInClauseValues(this IEnumerable<string> values)
        {
            // Each value is wrapped in single quotes with inner quotes doubled; for example, ["a",
            // "O'Neil"] gives 'a', 'O''Neil'.
            return string.Join(", ", values.Select(v => string.Format("'{0}'", v.Replace("'", "''"))));
        }

    }
}
