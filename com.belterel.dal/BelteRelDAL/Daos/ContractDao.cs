using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.Generics;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    /// <summary>
    ///     Data Access Object for the data object Contract (VERTRÄGE) that implements the specific actions for the
    ///     Contract. Known by interface IContractDao. The constructor is restricted internal. Only factory classes from the
    ///     same project can create objects through constructors of this class. External Projects uses the
    ///     IDaoAccess to obtain an instance of this class for database access, because
    ///     the factory method is public.
    /// </summary>
    internal class ContractDao : GenericMainDao<Contract>, IContractDao
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContractDao"/> class. Restricted to internal for initialize for own usage only.
        /// </summary>
        internal ContractDao()
        {
            // Restricted to internal for initialize for own usage only.
        }

        /// <summary>
        ///     Gets the name of the database table of this dao.
        /// </summary>
        /// <value>
        ///     The table name.
        /// </value>
        public override string TableName
        {
            get { return "VERTRÄGE"; }
        }

        /// <summary>
        ///     Gets the dao for the details of the contract.
        ///     This is used within CRUD functions to get dao for detail.
        /// </summary>
        /// <value>
        ///     The detail dao.
        /// </value>
        private IContractDetDao ContractDetDao
        {
            get { return OnRequestDao<IContractDetDao>(this); }
        }

        /// <summary>
        /// Like the details dao, this is resolved through OnRequestDao on every access.
        /// </summary>
        private IContractCharacteristicDao CharacteristicsDao
        {
            get { return OnRequestDao<IContractCharacteristicDao>(this); }
        }

        /// <summary>
        ///     DAO method to save specific object and his child data objects.
        /// </summary>
        /// <param name="contract">Main data object</param>
        /// <returns>stored hub data object</returns>
        public override Contract Save(Contract contract)
        {
            // The base save may return null; then no characteristics or details are written.
            contract = base.Save(contract);

            if (contract == null)
            {
                return null;
            }

            // Only a collection that was loaded or assigned is synchronised, so an untouched lazy
            // collection is never fetched just to be written back.
            if (contract.Characteristics.IsValueCreated)
            {
                CharacteristicsDao.SyncCharacteristics(contract.DSN, contract.Characteristics.Value);
            }

            if (contract.Details.IsValueCreated)
            {
                // Details take the DSN of the contract returned by the base save, which links a
                // newly stored contract's details to it.
                contract.Details.Value.SetMainTableDsn(contract.DSN);
                // The synchronised collection replaces the one held by the contract.
                contract.Details.Value = ContractDetDao.SynchronizeAllDets(contract.Details.Value, true);
            }

            return contract;
        }

        /// <summary>
        ///     Deletes the specified data object.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        public override void Delete(Contract dataObject)
        {
            base.Delete(dataObject);
            CharacteristicsDao.RemoveAllCharacteristics(dataObject.DSN);
            // Reading Details.Value runs the lazy loader if needed, so the stored details are
            // fetched before they are deleted.
            ContractDetDao.Delete(dataObject.Details.Value);
        }

        /// <summary>
        ///     Initializes the lazy loaded details and characteristics of this object.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        protected override void InitLazyFields(Contract dataObject)
        {
            // The loaders read dataObject.DSN when first evaluated, not here, so a DSN set later
            // is the one queried.
            dataObject.Details = new LazyProperty<DetailCollection<ContractDet>>(() => ContractDetDao.GetAllDetailsById(dataObject.DSN));
            dataObject.Characteristics = new LazyCollection<Characteristic>(() => CharacteristicsDao.GetByEntityId(dataObject.DSN));
        }
    }
}
