using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.belterel.dal.BelteRelDAL.Daos.Utils;
using com.belterel.models;
using com.belterel.models.Base.Lazy;
using Force.DeepCloner;
using KellermanSoftware.CompareNetObjects;
using NLog;

namespace com.belterel.mobilesync.Converter
{

	/// <summary>
	/// BaseConverter
	/// </summary>
	/// <typeparam name="T">The type the converter belongs to</typeparam>
	public class BaseConverter<T> where T : IPrimaryKey
	{
		/// <summary>
		/// Logger
		/// </summary>
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger(); 

		/// <summary>
		/// Copies the specified fields from the given source object to the destination object.
		/// </summary>
		/// <param name="fromEntity">The source object</param>
		/// <param name="toEntitiy">Thet destination object</param>
		/// <param name="dal">Dal</param>
		/// <param name="callBack">Call back</param>
		/// <param name="fields">The field that are marked to be copied</param>
		protected void CopyObject(T fromEntity, T toEntitiy, IDal dal, Func<object, object, bool> callBack = null,
			params string[] fields)
		{
			// Null source or destination is a silent no-op, not an error.
			if (fromEntity == null || toEntitiy == null)
			{
				return;
			}

			Dictionary<PropertyInfo, AttributeHelper.AttributeContainer> propertyAttributes =
				AttributeHelper.GetPropertyAttributes<T>(dal.VersionDao);

			// Without an attribute map there is nothing to copy, so the destination stays
			// unchanged.
			if (propertyAttributes == null)
			{
				return;
			}

			// A null or empty field list means every attributed property is copied.
			if (fields == null || fields.Length == 0)
			{
				fields = propertyAttributes.Select(x => x.Key.Name).ToArray();
			}

			foreach (string field in fields)
			{
				if (string.IsNullOrEmpty(field))
				{
					continue;
				}

				KeyValuePair<PropertyInfo, AttributeHelper.AttributeContainer> property =
					propertyAttributes.FirstOrDefault(
						x => string.Equals(x.Key.Name, field, StringComparison.Ordinal));

				if (property.Key == null)
				{
					// An unknown field name is logged with the full field list and skipped, never
					// thrown.
					Logger.Warn($"Property [{field}] not found\r\nT is of type [{typeof(T)}]\r\nList of fields being processed:");
					Logger.Warn(string.Join(",", fields.Select(fName => $"Field: {fName}")));
					continue;
				}

				// Lazy-wrapped properties and properties lacking a getter or setter are never
				// copied.
				if (typeof(IAmLazy).IsAssignableFrom(property.Key.PropertyType) ||
				    !(property.Key.CanRead && property.Key.CanWrite))
				{
					continue;
				}

				// The deep clone keeps the destination from sharing mutable references with the
				// source; a null value stays null.
				object fromValue = property.Key.GetValue(fromEntity)?.DeepClone();
				object toValue = property.Key.GetValue(toEntitiy);

				// The callback gets the source clone first, the current destination value second;
				// false keeps the destination value.
				if ((callBack == null) || (callBack != null && callBack(fromValue, toValue)))
				{
					property.Key.SetValue(toEntitiy, fromValue);
				}
			}
		}
		/// <summary>
		/// MaxDifferences 1 stops at the first difference; null and empty strings count as equal.
		/// </summary>
		private readonly ComparisonConfig config = new ComparisonConfig
		{
			CompareChildren = true,
			CompareFields = true,
			CompareReadOnly = false,
			IgnoreUnknownObjectTypes = false,
			ComparePrivateFields = false,
			ComparePrivateProperties = false,
			CompareProperties = true,
			MaxDifferences = 1,
			TreatStringEmptyAndNullTheSame = true
		};

		/// <summary>
		/// Compares the specified fields from the given Objects and, when changed, copies the specified fields from the 
		/// given source object to the destination object.
		/// </summary>
		/// <param name="fromEntity">The source object</param>
		/// <param name="toEntity">Thet destination object</param>
		/// <param name="dal">Dal</param>
		/// <param name="fields">The field that are marked to be copied</param>
		protected bool CompareAndCopyWhenChanged(T fromEntity, T toEntity, IDal dal, params string[] fields)
		{
			var hasChanged = false;
			// hasChanged latches true once any field differs.
			CopyObject(fromEntity, toEntity, dal, (object oldValue, object newValue) =>
			{
				bool valueChanged = !new CompareLogic(config).Compare(oldValue, newValue).AreEqual;

				if (!hasChanged && valueChanged)
				{
					hasChanged = valueChanged;
				}

				return valueChanged;
			},
				fields);
			return hasChanged;
		}		
	}
}
