/*
 * Handles EMSKDET rows that attach field types to a property assist. It builds new rows bound to a
 * main assist DSN and saves or deletes whole DetailCollections by copying them into lists for the
 * generic base methods. Its queries filter by assist, by field type or by the quick-select flag,
 * and each wraps its result in a DetailCollection tagged with the assist DSN.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class PropertyAssistDetDao : GenericDao<PropertyAssistDet>, IPropertyAssistDetDao
    {
        internal PropertyAssistDetDao()
        {
        }

        public override string TableName => "EMSKDET";

        public override PropertyAssistDet NewEntity()
        {
            return base.NewEntity();
        }

        /// <summary>
        /// FieldTypeDsn is set before the check, but an empty mainTableDsn still throws a plain
        /// Exception and no entity is returned.
        /// </summary>
        public PropertyAssistDet NewEntity(Guid fieldTypeDsn, Guid mainTableDsn)
        {
            var entity = base.NewEntity();
            entity.FieldTypeDsn = fieldTypeDsn;
            if (mainTableDsn == Guid.Empty)
                throw new Exception("MainTableDsn cant be empty");
            entity.MainTableDsn = mainTableDsn;
            return entity;
        }
        
        /// <summary>
        /// Returns the same collection instance it was given, not a reloaded copy.
        /// </summary>
        public DetailCollection<PropertyAssistDet> Save(DetailCollection<PropertyAssistDet> entities)
        {
            base.Save(new List<PropertyAssistDet>(entities));
            return entities;
        }

        public void Delete(DetailCollection<PropertyAssistDet> entities)
        {
            base.Delete(new List<PropertyAssistDet>(entities));
        }

        public virtual DetailCollection<PropertyAssistDet> GetByFieldAndDsn(Guid dsn, Guid fieldDsn)
        {
            var command = GetCommandForPropertyAssistDet(dsn, fieldDsn);

            return new DetailCollection<PropertyAssistDet>(GetByCommand(command), dsn);
        }

        public DetailCollection<PropertyAssistDet> GetAllDetailsByIdOrderedByFieldTypeSortOrder(Guid propertyAssistDSN)
        {
            // The inner join drops detail rows whose FLDART_DSN has no FLDART row, then orders the
            // rest by FLDART.SORTIERUNG.
            var command =
                new SqlCommand(
@"SELECT EMSKDet.*
  FROM EMSKDet
  INNER JOIN FLDART ON FLDART.DSN = EMSKDet.FLDART_DSN
  WHERE EMSKDet.EMSK_DSN = @EMSK_DSN
  ORDER BY FLDART.SORTIERUNG");

            command.Parameters.Add("EMSK_DSN", SqlDbType.UniqueIdentifier);
            command.Parameters["EMSK_DSN"].Value = propertyAssistDSN;

            return new DetailCollection<PropertyAssistDet>(GetByCommand(command), propertyAssistDSN);
        }

        /// <summary>
        /// Only rows with QUICKSEL_ENABLED = 1 are returned.
        /// </summary>
        public DetailCollection<PropertyAssistDet> GetDetByPropertyAssistDSNAndWithQuickSelEnabled(Guid propertyAssistDSN)
        {
            var command = new SqlCommand("SELECT * FROm EMSKDet WHERE EMSK_DSN = @EMSK_DSN AND QUICKSEL_ENABLED = 1");
            command.Parameters.Add("EMSK_DSN", SqlDbType.UniqueIdentifier);
            command.Parameters["EMSK_DSN"].Value = propertyAssistDSN;

            return new DetailCollection<PropertyAssistDet>(GetByCommand(command), propertyAssistDSN);
        }

        /// <summary>
        /// Internal and virtual, so the command behind GetByFieldAndDsn can be replaced; it filters
        /// on both the assist DSN and the field type DSN.
        /// </summary>
        internal virtual SqlCommand GetCommandForPropertyAssistDet(Guid dsn, Guid fieldDsn)
        {
            SqlCommand command = new SqlCommand("SELECT * FROM EMSKDet WHERE EMSKDet.EMSK_DSN = @DSN AND EMSKDET.FLDART_DSN = @fldDsn")
            {
                Parameters = { { "DSN", SqlDbType.UniqueIdentifier} }
            };
            command.Parameters["DSN"].Value = dsn;
            command.Parameters.Add("fldDsn", SqlDbType.UniqueIdentifier);
            command.Parameters["fldDsn"].Value = fieldDsn;

            return command;
        }
    }
}
