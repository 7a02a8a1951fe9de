/*
 * Stores per-address contact preferences. A record with no preferred channel and every channel
 * allowed counts as the default and is not kept: saving it deletes any stored row instead.
 * GetByCommand returns a new ContactType when a query finds nothing, so lookups through this DAO,
 * including GetByAddressDsn, get a placeholder object rather than null.
 */
namespace com.belterel.dal.BelteRelDAL.Daos
{
    #region

    using com.belterel.dal.BelteRelDAL.Base;
    using com.belterel.models;
    using com.belterel.models.Enums;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Linq;
    #endregion

    class ContactTypeDao : GenericDao<ContactType>, IContactTypeDao
    {
       internal ContactTypeDao()
        {
        }

        #region Public Properties

        /// <inheritdoc />
        public override string TableName => "ContactType";

        #endregion

        #region Public Methods & Operators

        public override List<ContactType> GetByCommand(DbCommand dbCommand)
        {
            var result = base.GetByCommand(dbCommand);

            // An empty result is replaced by a single new ContactType, and this applies to every
            // query run through this DAO.
            if (result.Count == 0)
            {
                result.Add(new ContactType());
            }

            return result;
        }

        public override List<ContactType> Save(List<ContactType> entities)
        {
            var filtered = new List<ContactType>();
            try
            {
                foreach (var entity in entities)
                {
                    // Wenn alles auf alle steht und der preferred nicht gesetzt ist, muss der Contact-Type-Datensatz nicht gespeichert werden.
                    const PreferredContactType preferred = PreferredContactType.None;
                    // All five conditions describe the default state, which needs no row of its
                    // own.
                    if (entity.Preferred == preferred
                        && entity.AllowedTelephone
                        && entity.AllowedEMail
                        && entity.AllowedLetter
                        && entity.AllowedFax)
                    {
                        if (entity.DSN != Guid.Empty)
                        {
                            // Der Datensatz existiert bereits und soll jetzt gelöscht werden (weil er wie oben beschrieben nicht gepflegt werden muss)
                            Delete(entity);
                            // The DSN is cleared so that the object no longer refers to the row
                            // that was just deleted.
                            entity.DSN = Guid.Empty;
                        }

                        continue;
                    }

                    filtered.Add(entity);
                }

                // The base save is skipped when every entity was in the default state.
                if (filtered.Count > 0)
                {
                    base.Save(filtered);
                }
            }
            catch (Exception)
            {
                throw;
            }

            // The original list is returned, so the result also contains entities that were
            // skipped or deleted.
            return entities;
        }

        #endregion
        #region Methods

        public ContactType GetByAddressDsn(Guid addressDsn)
        {
            var cmd = new SqlCommand("SELECT * FROM ContactType WHERE AD_DSN=@adDsn");
            cmd.Parameters.Add("adDsn", SqlDbType.UniqueIdentifier);
            cmd.Parameters["adDsn"].Value = addressDsn;

            // Never null, because GetByCommand adds a placeholder when no row matches.
            return GetByCommand(cmd).FirstOrDefault();
        }

        #endregion
    }
}
