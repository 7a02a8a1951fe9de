/*
 * Declares the detail rows of property assists. It creates one row from a field type Guid and a
 * main table Guid, and reads DetailCollections by several filters. Whole collections are saved or
 * deleted at once.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IPropertyAssistDetDao : IGenericDao<PropertyAssistDet>
    {
        PropertyAssistDet NewEntity(Guid fieldTypeDsn, Guid mainTableDsn);

        DetailCollection<PropertyAssistDet> GetDetByPropertyAssistDSNAndWithQuickSelEnabled(Guid propertyAssistDSN);

        DetailCollection<PropertyAssistDet> GetAllDetailsByIdOrderedByFieldTypeSortOrder(Guid propertyAssistDSN);

        DetailCollection<PropertyAssistDet> GetByFieldAndDsn(Guid dsn, Guid fieldDsn);

        /// <summary>
        /// Returns a DetailCollection of the same element type, unlike the collection Delete below,
        /// which returns nothing.
        /// </summary>
        DetailCollection<PropertyAssistDet> Save(DetailCollection<PropertyAssistDet> entities);

        void Delete(DetailCollection<PropertyAssistDet> entities);
    }
}
