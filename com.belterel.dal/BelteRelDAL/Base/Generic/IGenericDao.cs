using System;
using System.Collections.Generic;
using System.Data.Common;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Base.Generic
{
    /// <summary>
    /// BelteRel Database access object for entities
    /// </summary>
    /// <typeparam name="T">Type of the entity class</typeparam>
    public interface IGenericDao<T> : IBaseDao<T>, ILocatorClient where T : IPrimaryKey
    {
        /// <summary>
        /// Returns a new entity with default values from database
        /// </summary>
        /// <returns>A new entity</returns>
        T NewEntity();

        /// <summary>
        /// Gets an entity by its primary key
        /// </summary>
        /// <param name="dsn">Primary key of the searched entity</param>
        /// <returns>The searched entity</returns>        
        T GetById(Guid dsn);

        /// <summary>
        /// Determines whether the searched entity exists by its primary key
        /// </summary>
        /// <returns><c>true</c> if this entity exists; otherwise, <c>false</c>.</returns>
        /// <param name="dsn">Primary key of the searched entity</param>
        bool Exists(Guid dsn);

        /// <summary>
        /// Gets all entities
        /// </summary>
        /// <returns>List of entities</returns>
        /// <param name="maxCount">Max amount of records to return</param>
        List<T> GetAll(int? maxCount = null);

        /// <summary>
        /// Gets a list of entities by db command
        /// </summary>
        /// <param name="dbCommand">Database command</param>
        /// <returns>List with entities</returns>
        List<T> GetByCommand(DbCommand dbCommand);

        /// <summary>
        /// Gets entities by specific column and value from database
        /// </summary>
        /// <returns>List with entities</returns>
        /// <param name="whereColumn">Column that must contain value</param>
        /// <param name="value">Column must contain this value for results to be included</param>
        List<T> GetByColumnValue(string whereColumn, object value);

        /// <summary>
        /// Saves an entity to database. Insert if it doesn't exist, otherwise update
        /// </summary>
        /// <returns>The saved entity</returns>
        /// <param name="entity">Entity to save</param>
        T Save(T entity);

        /// <summary>
        /// Saves a list of entities to the database. Insert if a single entity doesn't exist, otherwise update
        /// </summary>
        /// <returns>Saved list of entities</returns>
        /// <param name="entities">Entities to save</param>
        List<T> Save(List<T> entities);

        /// <summary>
        /// Updates the ModifiedDate of a specific entity by hand, use it with caution.
        /// </summary>
        /// <param name="entity">Entity to update</param>
        /// <param name="dateTime">ModifiedDate to set</param>
        void UpdateModifiedDate(T entity, DateTime dateTime);

        /// <summary>
        /// Updates the ModifiedDate of a specific entity by hand, use it with caution.
        /// </summary>
        /// <param name="activityDsn">primary key of the entity</param>
        /// <param name="dateTime">ModifiedDate to set</param>
        void UpdateModifiedDate(Guid activityDsn, DateTime dateTime);
    }
}
