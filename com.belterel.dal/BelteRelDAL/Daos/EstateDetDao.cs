/*
 * DAO for estate detail rows in table OBJDET. It adds a factory that creates a detail bound to the
 * field type and option found by a custom mapping name.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class EstateDetDao : GenericDetDao<EstateDet>, IEstateDetDao
    {
        private IFieldTypeOptionDao FieldTypeOptionsDao { get { return OnRequestDao<IFieldTypeOptionDao>(this); } }

        internal EstateDetDao()
        {

        }

        public override string TableName
        {
            get { return "OBJDET"; }
        }

        public new EstateDet NewEntity(string customMappingName)
        {
            // The new detail gets the option's DSN and its parent field type's DSN. It is not
            // saved here.
            var fieldType = FieldTypeOptionsDao.GetByCustomMapping(customMappingName);
            if (fieldType == null)
                throw new Exception("Didn't find property with that custom mapping name!");

            return new EstateDet { FieldTypeDsn = fieldType.FieldTypeDSN, FieldTypeOptionDsn = fieldType.DSN };
        }
    }
}
