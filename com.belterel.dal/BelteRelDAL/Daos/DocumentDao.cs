using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.Generics;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    /// <summary>
    /// Data Access Object for the data object document (AKTEN) that implements the specific actions for the
    /// doc. Known by interface IDocumentDao. The constructor is restricted internal. Only factory classes from the
    /// same project can create objects through constructors of this class. External Projects uses the
    /// IDaoAccess to obtain an instance of this class for database access, because
    /// the factory method is public.
    /// </summary>
    internal class DocumentDao : GenericMainDao<Document>, IDocumentDao
    {
        internal DocumentDao()
        {
            // Restricted to internal for initialize for own usage only.
        }

        /// <summary>
        /// Gets the name of the database table of this dao.
        /// </summary>
        /// <value>The table name.</value>
        public override string TableName
        {
            get { return "AKTEN"; }
        }

        private IDocumentCharacteristicDao CharacteristicsDao
        {
            get { return OnRequestDao<IDocumentCharacteristicDao>(this); }
        }

        private IDocumentDetDao DocumentDetailsDao
        {
            get { return OnRequestDao<IDocumentDetDao>(this); }
        }

        /// <summary>
        /// Creates a new entry in the documents table, the main document itself and the document details table if needed
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns></returns>
        public override Document Save(Document document)
        {
            // The base save may return null; then no characteristics or details are written.
            document = base.Save(document);

            if (document == null)
            {
                return null;
            }

            // Only a loaded or assigned collection is synchronised; an unread lazy collection is
            // left alone.
            if (document.Characteristics.IsValueCreated)
            {
                CharacteristicsDao.SyncCharacteristics(document.DSN, document.Characteristics.Value);
            }

            if (document.Details.IsValueCreated)
            {
                // Details are tied to the DSN of the document returned by the base save before
                // they are synchronised.
                document.Details.Value.SetMainTableDsn(document.DSN);
                // The synchronised collection replaces the one held by the document.
                document.Details.Value = DocumentDetailsDao.SynchronizeAllDets(document.Details.Value, true);
            }
            return document;
        }

        /// <summary>
        /// Deletes the specified document.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        public override void Delete(Document dataObject)
        {
            base.Delete(dataObject);
            // Reading Details.Value triggers the lazy load if needed, so stored details are
            // fetched and then deleted.
            DocumentDetailsDao.Delete(dataObject.Details.Value);
            CharacteristicsDao.RemoveAllCharacteristics(dataObject.DSN);
        }

        protected override void InitLazyFields(Document dataObject)
        {
            // The loaders capture the document and read its DSN only on first access.
            dataObject.Details = new LazyProperty<DetailCollection<DocumentDet>>(() => DocumentDetailsDao.GetAllDetailsById(dataObject.DSN));
            dataObject.Characteristics = new LazyCollection<Characteristic>(() => CharacteristicsDao.GetByEntityId(dataObject.DSN));
        }
    }
}
