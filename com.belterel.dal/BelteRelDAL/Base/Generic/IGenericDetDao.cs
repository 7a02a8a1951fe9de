using System;
using System.Data.Common;
using com.belterel.models;
using com.belterel.models.Base;

namespace com.belterel.dal.BelteRelDAL.Base.Generic
{
    /// <summary>
    /// BelteRel Database access object for detail entities
    /// </summary>
    /// <typeparam name="T">Type of the detail entity class</typeparam>
    public interface IGenericDetDao<T> where T : Detail
    {
        /// <summary>
        /// Returns a new entity with default values from database
        /// </summary>
        /// <returns>A new entity</returns>
        /// <param name="fieldTypeDsn">Field from the main table this entity belongs to</param>
        /// <param name="mainTableDsn">Primary key from the main table row this entity belongs to</param>
        T NewEntity(Guid fieldTypeDsn, Guid mainTableDsn);

        /// <summary>
        /// Gets an entity by its primary key
        /// </summary>
        /// <returns>The searched entity</returns>
        /// <param name="dsn">Primary key of the searched entity</param>
        T GetById(Guid dsn);

        /// <summary>
        /// Gets the complete detail collection for the main entity with all details
        /// </summary>
        /// <returns>Complete detail collection</returns>
        /// <param name="dsn">Primary key of the main entity</param>
        DetailCollection<T> GetAllDetailsById(Guid dsn);

        /// <summary>
        /// Gets a list of entities by db command
        /// </summary>
        /// <param name="dbCommand">Database command</param>
        /// <returns>List with entities</returns>
        DetailCollection<T> GetByCommand(DbCommand dbCommand);

        /// <summary>
        /// Gets the complete detail collection for the main entity with all details from a specific field type
        /// </summary>
        /// <returns>Complete detail collection</returns>
        /// <param name="dsn">Primary key of the main entity</param>
        /// <param name="fieldDsn">Primary key of the field type of the main entity from which the details should be fetched</param>
        DetailCollection<T> GetByFieldAndDsn(Guid dsn, Guid fieldDsn);

        /// <summary>
        /// Saves an entity to database. Insert if it doesn't exist, otherwise update
        /// </summary>
        /// <returns>The saved entity</returns>
        /// <param name="entity">Entity to save</param>
        [Obsolete("You can't use this method anymore, use AddOrUpdate. Beware that AddOrUpdate does not delete, for a whole sync (Insert, Update, Delete) use SynchronizeAllDets!", true)]
        T Save(T entity);

        /// <summary>
        /// Saves a list of details to the database. Insert if a single detail doesn't exist, otherwise update
        /// </summary>
        /// <returns>Saved list of details</returns>
        /// <param name="entities">Details to save</param>
        [Obsolete("You can't use this method anymore, use AddOrUpdate. Beware that AddOrUpdate does not delete, for a whole sync (Insert, Update, Delete) use SynchronizeAllDets!", true)]
        DetailCollection<T> Save(DetailCollection<T> entities);

        /// <summary>
        /// Saves an entity to database. Insert if it doesn't exist, otherwise update
        /// </summary>
        /// <param name="entity">entity to save</param>
        /// <returns>saved entity</returns>
        T AddOrUpdate(T entity);

        /// <summary>
        /// Saves a list of details to the database. Insert if a single detail doesn't exist, otherwise update
        /// </summary>
        /// <param name="entities">details to save</param>
        /// <returns>Saved list of details</returns>
        DetailCollection<T> AddOrUpdate(DetailCollection<T> entities);

        /// <summary>
        /// Synchronizes a whole collection of details. Insert all details that don't exists, update existing details
        /// and delete details that exist in db but not in the given collection.
        /// </summary>
        /// <param name="entities">details to synchronize</param>
        /// <param name="deleteAllDetailsNotInList">true if all details that exist in the database but not in the given
        /// collection should be deleted, false to ignore those details.</param>
        /// <returns>the saved list</returns>
        DetailCollection<T> SynchronizeAllDets(
            DetailCollection<T> entities,
            bool deleteAllDetailsNotInList = true);

        /// <summary>
        /// Deletes a list of details.
        /// </summary>
        /// <param name="entities">List of details to delete.</param>
        void Delete(DetailCollection<T> entities);

        /// <summary>
        /// Deletes a detail
        /// </summary>
        /// <param name="entity">detail to delete</param>
        void Delete(T entity);
    }
}
