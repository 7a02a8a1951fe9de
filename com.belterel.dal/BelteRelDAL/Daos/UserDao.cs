/*
 * Reads User rows from the BEN table. On top of the generic mapping it applies UserCast and gives
 * each user a lazy Groups collection that the group DAO fills on first access. Lookups by login
 * name, by address DSN, or by login name plus encrypted password among active rows build
 * parameterized queries and return the first mapped row or null.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    
    class UserDao : GenericDao<User>, IUserDao
    {
        /// <summary>
        /// Resolved through OnRequestDao on every access rather than being held in a field.
        /// </summary>
        private IUserGroupDao UserGroupDao => this.OnRequestDao<IUserGroupDao>(this);

        internal UserDao() { }

        public override string TableName => "BEN";
        /// <summary>
        /// Runs the base column mapping first, then lets UserCast fill the user-specific fields on
        /// the same object, which is returned.
        /// </summary>
        protected override User MapToDataObject(System.Data.DataRow row, User dataObject)
        {
            base.MapToDataObject(row, dataObject);

            return UserCast.TryMapFields(row, dataObject);
        }

        protected override void InitLazyFields(User dataObject)
        {
            // The group query runs only when Groups is first read, so loading a list of users
            // issues no group queries.
            dataObject.Groups = new LazyCollection<UserGroup>(() => this.UserGroupDao.GetGroupsOfUser(dataObject.DSN));
        }

        public override List<User> Save(List<User> entities)
        {
            return base.Save(entities);
        }
        
        
        public User GetByLoginName(String name)
        {
            var command = new SqlCommand("SELECT * FROM Ben WHERE Login_Name=@Name");
            command.Parameters.Add("Name", System.Data.SqlDbType.VarChar);
            command.Parameters["Name"].Value = name;

            return GetByCommand(command).FirstOrDefault();
        }
        
        /// <summary>
        /// Function returns the DSN of the user with the given login name
        /// </summary>
        /// <param name="name"></param>
        /// <returns>User Dsn</returns>
        public Guid GetUserDsnByLoginName(String name)
        {
            // Maps the whole user row and then takes its DSN. When no user matches, or the first
            // result is null, Guid.Empty is returned.
            var command = new SqlCommand("SELECT * FROM Ben WHERE Login_Name=@Name");
            command.Parameters.Add("Name", System.Data.SqlDbType.VarChar);
            command.Parameters["Name"].Value = name;

            return GetByCommand(command).FirstOrDefault()?.DSN ?? Guid.Empty;
        }
        
        public User GetByAddressDsn(Guid addressDsn)
        {
            var command = new SqlCommand("SELECT * FROM Ben WHERE AD_DSN=@adDsn");
            command.Parameters.Add("adDsn", System.Data.SqlDbType.UniqueIdentifier);
            command.Parameters["adDsn"].Value = addressDsn;

            return GetByCommand(command).FirstOrDefault();
        }

        public User GetUserByNameAndPassword(String loginName, String encryptedPassword)
        {
            // Only rows with AKTIV = 1 match, so an inactive account returns null even when the
            // login name and password agree. The password is compared as the already encrypted
            // string the caller passes in.
            var command = new SqlCommand("SELECT * FROM BEN where LOGIN_NAME = @loginName and PAßWORT = @password and AKTIV = 1");
            command.Parameters.AddWithValue("@loginName", loginName);
            command.Parameters.AddWithValue("@password", encryptedPassword);
            
            return GetByCommand(command).FirstOrDefault();
        }

    }
}
