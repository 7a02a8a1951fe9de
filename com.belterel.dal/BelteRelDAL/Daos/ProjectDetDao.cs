/*
 * Binds project detail rows to the PROJEKTEDET table; all behaviour comes from GenericDetDao.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class ProjectDetDao : GenericDetDao<ProjectDet>, IProjectDetDao
    {
        internal ProjectDetDao()
        {
        }

        public override string TableName => "PROJEKTEDET";
    }
}
