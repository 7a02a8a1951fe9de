/*
 * Persists projects in the PROJEKTE table and keeps two dependent sets in step with them:
 * characteristics and detail rows. Save and Delete run the base operation first and then call the
 * dependent DAOs. InitLazyFields wires lazy loaders keyed by the project's DSN, so those sets are
 * read only on demand.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.Generics;
using com.belterel.models;
using com.belterel.models.Base;
using com.belterel.models.Enums;
using System.Data.SqlClient;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class ProjectDao : GenericMainDao<Project>, IProjectDao
    {
        #region Dependency Injection

        /// <summary>
        /// Each access asks OnRequestDao for the DAO again rather than holding it in a field.
        /// </summary>
        private IProjectCharacteristicDao CharacteristicsDao => OnRequestDao<IProjectCharacteristicDao>(this);
        private IProjectDetDao ProjectDetailsDao => OnRequestDao<IProjectDetDao>(this);

        #endregion

        internal ProjectDao()
        {
        }

        public override string TableName => "PROJEKTE";

        public override Project Save(Project entity)
        {
            entity = base.Save(entity);

            if (entity == null)
                return entity;

            // Only characteristics that were actually loaded are synced, so saving a project never
            // forces a read of sets nobody touched.
            if (entity.Characteristics.IsValueCreated)
            {
                CharacteristicsDao.SyncCharacteristics(entity.DSN, entity.Characteristics.Value);
            }

            if (entity.Details.IsValueCreated)
            {
                // The details are stamped with the saved project's DSN before syncing, so the rows
                // of a newly created project point at it.
                entity.Details.Value.SetMainTableDsn(entity.DSN);
                entity.Details.Value = ProjectDetailsDao.SynchronizeAllDets(entity.Details.Value,true);
            }

            return entity;
        }

        public override void Delete(Project dataObject)
        {
            base.Delete(dataObject);

            CharacteristicsDao.RemoveAllCharacteristics(dataObject.DSN);
            ProjectDetailsDao.Delete(dataObject.Details.Value);
        }

        protected override void InitLazyFields(Project dataObject)
        {
            dataObject.Details = new LazyProperty<DetailCollection<ProjectDet>>(() => ProjectDetailsDao.GetAllDetailsById(dataObject.DSN));
            dataObject.Characteristics = new LazyCollection<Characteristic>(() => CharacteristicsDao.GetByEntityId(dataObject.DSN));
        }
    }
}
