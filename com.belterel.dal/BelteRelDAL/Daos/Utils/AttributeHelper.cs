/*
 * Builds and caches, per model type, a map from each property that has a Column or
 * MultiColumnGuidConverter attribute to its column name, converter and helper attributes. It also
 * converts raw database values to a property's type. GetPropertyAttributes reflects over a type
 * once and drops properties whose MinDB requirement the database version does not meet. It orders
 * the rest and stores the map in a static dictionary keyed by the type's full name, under a lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using System.Linq;
using System.Reflection;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using com.belterel.models.attributes;
using com.belterel.models.attributes.Converter;
using NLog;

namespace com.belterel.dal.BelteRelDAL.Daos.Utils
{
    public  static class AttributeHelper
    {

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Per-property mapping data. Converter holds the first ConvertFieldAttribute, Attributes
        /// holds the HelperAttributes plus any PrimaryKeyAttribute, and ColumnName is filled by
        /// GetColumnName.
        /// </summary>
        public class AttributeContainer
        {
            public string ColumnName { get; set; }
            public IConvertField Converter { get; set; }
            public ColumnAttribute Column { get; set; }
            public GenerateBelteRelIDAttribute BelteRelIdAttribute { get; set; }
            public bool ShouldStoreInBag { get; set; }
            public List<Attribute> Attributes { get; set; } = new List<Attribute>();
        }

        /// <summary>
        /// Shared by every caller for the life of the process. The MinDB filtering done when a type
        /// is first built therefore stays in effect whatever versionDao later calls pass.
        /// </summary>
        private static Dictionary<string, Dictionary<PropertyInfo, AttributeContainer>> objectMapping 
            = new Dictionary<string, Dictionary<PropertyInfo, AttributeContainer>>();

        private static readonly object _lock = new object();


        /// <summary>
        /// Matches the exact property type only, so nullable types such as int? fall through. For
        /// unmatched types a DBNull goes through MapToString, and any other value is returned
        /// unchanged. A DateTime falls back to DateTime.MinValue.
        /// </summary>
        public static object UseMapper(PropertyInfo propInfo, object value)
        {
            if (propInfo.PropertyType == typeof (DateTime))
            {
                return DataMapper.MapToDateTime(value, DateTime.MinValue);
            }
            if (propInfo.PropertyType == typeof (Guid))
            {
                return DataMapper.MapToGuid(value);
            }
            if (propInfo.PropertyType == typeof (int))
            {
                return DataMapper.MapToInt(value);
            }
            if (propInfo.PropertyType == typeof (Boolean))
            {
                return DataMapper.MapToBool(value);
            }
            if (propInfo.PropertyType == typeof (Double))
            {
                return DataMapper.MapToDouble(value);
            }
            if (propInfo.PropertyType == typeof (Color))
            {
                return DataMapper.MapToColor(value);
            }
            if (propInfo.PropertyType == typeof (Single))
            {
                return DataMapper.MapToSingle(value);
            }
            if (propInfo.PropertyType == typeof (String))
            {
                return DataMapper.MapToString(value);
            }
            if (propInfo.PropertyType == typeof (Int64))
            {
                return DataMapper.MapToLong(value);
            }
            if (propInfo.PropertyType == typeof (Byte[]))
            {
                return DataMapper.MapToByteArray(value);
            }
            if (value is DBNull)
            {
                return DataMapper.MapToString(value);
            }

            return value;
        }
        
        public static Dictionary<PropertyInfo, AttributeContainer> GetPropertyAttributes<T>(IVersionDao versionDao) where T : IPrimaryKey
        {
            var tType = typeof(T);
            Dictionary<PropertyInfo, AttributeContainer> attributes;
            // The fast path returns a cached map without rebuilding it.
            lock (_lock)
            {
                if (objectMapping.TryGetValue(tType.FullName, out attributes))
                {
                    return attributes;
                }
            }

            // Checks the cache again because another thread may have stored the map between the
            // two locks. Building inside the lock means only one thread builds at a time.
            lock (_lock)
            {
                if (objectMapping.TryGetValue(tType.FullName, out attributes))
                {
                    return attributes;
                }

                Dictionary<PropertyInfo, AttributeContainer> attributesForObj =
                    new Dictionary<PropertyInfo, AttributeContainer>();

                foreach (var propInfo in tType.GetProperties())
                {
                    var column = propInfo.GetCustomAttribute<ColumnAttribute>();

                    var multiColumn = propInfo.GetCustomAttribute<MultiColumnGuidConverterAttribute>();

                    if (column != null || multiColumn != null)
                    {
                        var converters = propInfo.GetCustomAttributes<ConvertFieldAttribute>().ToList();
                        var helperAttributes = propInfo.GetCustomAttributes<HelperAttribute>().Cast<Attribute>().ToList();
                        var dbVersionAttribute = propInfo.GetCustomAttribute<MinDBAttribute>();
                        var dataCollectionAttribute = propInfo.GetCustomAttribute<StoreInBagAttribute>();
                        var belteRelIdAttribute = propInfo.GetCustomAttribute<GenerateBelteRelIDAttribute>();
                        var primaryKeyAttribute = propInfo.GetCustomAttribute<PrimaryKeyAttribute>();


                        if (primaryKeyAttribute != null)
                            helperAttributes.Add(primaryKeyAttribute);

                        // IsNewer requires the database version to be strictly greater than
                        // DBVersion; other modes also accept equality. With both at 50, IsNewer
                        // skips the property and the other mode keeps it.
                        if (dbVersionAttribute != null)
                            if (dbVersionAttribute.MatchMode == eMatchMode.IsNewer ? !versionDao.IsNewerVersion(dbVersionAttribute.DBVersion) : !versionDao.IsNewerVersionOrEquals(dbVersionAttribute.DBVersion))
                                continue;

                        var container = new AttributeContainer()
                        {
                            Converter = converters.FirstOrDefault(),
                            Column = column,
                            BelteRelIdAttribute = belteRelIdAttribute,
                            ShouldStoreInBag = dataCollectionAttribute != null,
                            Attributes = helperAttributes
                        };

                        // Set after the container is built because GetColumnName reads its Column
                        // and Converter.
                        container.ColumnName = GetColumnName(propInfo, container);

                        attributesForObj.Add(propInfo, container);
                    }
                }

                // Order 0 comes first, then properties without a Column attribute (null sorts
                // lowest), then the rest ascending. ColumnAttribute.Order defaults to -1 when it
                // is not set, so orders {3, 0, none, unset, 1} become 0, none, -1, 1, 3.
                attributesForObj = attributesForObj.OrderByDescending(s => s.Value.Column?.Order == 0)
                                                   .ThenBy(s => s.Value.Column?.Order)
                                                   .ToDictionary(x1 => x1.Key, x2 => x2.Value);

                    if (objectMapping.TryGetValue(tType.FullName, out attributes))
                    {
                        return attributes;
                    }

                // If the Add fails, the failure is only logged, and the freshly built map is still
                // returned.
                try
                {
                    objectMapping.Add(tType.FullName, attributesForObj);
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex);
                }
                

                return attributesForObj;
            }
        }

        /// <summary>
        /// Takes the Column name first. Next, when the first converter is a
        /// MultiColumnGuidConverterAttribute, it takes the first non-empty entry of that
        /// converter's ColumnList, which is null if there is none. Otherwise it falls back to the
        /// property name.
        /// </summary>
        private static string GetColumnName(PropertyInfo propInfo, AttributeContainer container)
        {
            if (container.Column != null && !string.IsNullOrEmpty(container.Column.Name))
            {
                return container.Column.Name;
            }
            else if (container.Converter is MultiColumnGuidConverterAttribute)
            {
                var converter = container.Converter as MultiColumnGuidConverterAttribute;

                return converter.ColumnList.FirstOrDefault(s => !string.IsNullOrEmpty(s));
            }

            return propInfo.Name;
        }
        
        
    }
}
