namespace com.belterel.dal.BelteRelDAL.Daos
{
    #region

    using com.belterel.dal.BelteRelDAL.Base;
    using com.belterel.models;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Linq;

    #endregion

    /// <summary>
    /// Reads rows of table MKM. Each query returns all columns.
    /// </summary>
    class CharacteristicDao : GenericDao<Characteristic>, ICharacteristicDao
    {
        #region Constructors

        internal CharacteristicDao()
        {
        }

        #endregion

        #region Public Properties

        /// <inheritdoc />
        public override string TableName => "MKM";

        #endregion

        #region Methods

        /// <summary>
        ///     <para>Fetches a specific <see cref="Characteristic" /> by the login name of a user</para>
        /// </summary>
        /// <param name="userLoginName">
        ///     The login name of the user
        /// </param>
        /// <returns>
        ///     If the user has no owned <see cref="Characteristic" /> itself, <c>null</c> is returned
        /// </returns>
        public Characteristic GetCharacteristicByUserLoginName(string userLoginName)
        {
            // Several rows for one login return only the first. No row returns null.
            var command = new SqlCommand("SELECT * FROM Mkm WHERE Benutzer=@Name");
            command.Parameters.Add("Name", SqlDbType.VarChar);
            command.Parameters["Name"].Value = userLoginName;

            return this.GetByCommand(command).FirstOrDefault();
        }

        /// <summary>
        ///     Fetches all <see cref="Characteristic" /> for users
        /// </summary>
        /// <returns>
        ///     List of all user <see cref="Characteristic" />
        /// </returns>
        public List<Characteristic> GetAllUserCharacteristics()
        {
            // Only rows assigned to a user, sorted by the Merkmal column.
            var command = new SqlCommand("SELECT * FROM mkm WHERE benutzer IS NOT NULL ORDER BY Merkmal");
            return GetByCommand(command);
        }

        public List<Characteristic> GetAllCharacteristicsForActivity()
        {
            // Only rows whose AKT flag equals 1.
            var command = new SqlCommand("SELECT * FROM mkm WHERE AKT = 1");
            return GetByCommand(command);
        }
        public Characteristic GetByName(string name)
        {
            // Matches the Merkmal column exactly. Returns the first match, or null.
            var command = new SqlCommand("SELECT * FROM Mkm WHERE Merkmal=@Name");
            command.Parameters.Add("Name", SqlDbType.VarChar);
            command.Parameters["Name"].Value = name;
            return GetByCommand(command).FirstOrDefault();
        }
        #endregion
    }
}
