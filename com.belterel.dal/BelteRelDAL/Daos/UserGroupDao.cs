/*
 * Reads UserGroup rows from the Gruppen table, where membership is held in a single text column
 * that lists user DSNs. Members is a lazy collection, filled by searching BEN for users whose DSN
 * appears in that text. Saving rebuilds the text only when Members was loaded. GetGroupsOfUser
 * runs the opposite substring search to find the groups that contain a given user.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using com.belterel.models.attributes;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    class UserGroupDao : GenericDao<UserGroup>, IUserGroupDao
    {
        private IUserDao UserDao => this.OnRequestDao<IUserDao>(this);

        internal UserGroupDao()
        {
        }
        
        public override string TableName => "Gruppen";

        protected override void InitLazyFields(UserGroup dataObject)
        {
            dataObject.Members = new LazyCollection<User>(() => GetMembersFromMembersString(dataObject.MembersString));
        }

        /// <summary>
        /// If Members was never read, MembersString is saved unchanged, which keeps the stored
        /// membership. If it was read, the text is rebuilt from the current list, so additions and
        /// removals in that list take effect.
        /// </summary>
        public override UserGroup Save(UserGroup entity)
        {
            if (entity.Members.IsValueCreated)
            {
                entity.MembersString = MapMembersToMembersString(entity.Members.Value);
            }

            return base.Save(entity);
        }

        public UserGroup GetByName(String name)
        {
            var command = new SqlCommand("SELECT * FROM Gruppen WHERE GruppenName=@Name");
            command.Parameters.Add("Name", System.Data.SqlDbType.VarChar);
            command.Parameters["Name"].Value = name;

            return GetByCommand(command).FirstOrDefault();
        }
        
        
        public List<UserGroup> GetGroupsOfUser(Guid benDsn)
        {
            // Matches every group whose Mitglieder text contains the DSN's string form anywhere.
            var command = new SqlCommand("SELECT * FROM GRUPPEN WHERE Mitglieder LIKE '%' + @BenDsn + '%'");
            command.Parameters.Add("BenDsn", System.Data.SqlDbType.NVarChar);
            command.Parameters["BenDsn"].Value = benDsn.ToString();

            return GetByCommand(command);
        }

        /// <summary>
        /// Returns an empty list without any query when the text is null or empty.
        /// </summary>
        private List<User> GetMembersFromMembersString(string membersString)
        {
            var members = new List<User>();
            if (!string.IsNullOrEmpty(membersString))
            {
                // The LIKE is reversed here: the members text is the subject, and each BEN dsn
                // cast to 36 characters is the searched-for part. Running the query through
                // UserDao applies the user mapping and its ACL read check.
                var command = new SqlCommand("SELECT * FROM BEN WHERE @Members LIKE '%' + CAST(dsn AS VARCHAR(36)) + '%'");
                command.Parameters.Add("Members", System.Data.SqlDbType.NVarChar);
                command.Parameters["Members"].Value = membersString;

                members = this.UserDao.GetByCommand(command);
            }

            return members;
        }

        /// <summary>
        /// Two users a and b give "U{a},U{b},", and the trailing comma is then cut to leave
        /// "U{a},U{b}". An empty list gives an empty string.
        /// </summary>
        private string MapMembersToMembersString(List<User> members)
        {
            string membersString = string.Empty;
            foreach (var member in members)
            {
                membersString += "U{" + member.DSN+"},";
            }

            if (membersString.Length > 0)
            {
                membersString = membersString.Remove(membersString.Length - 1);
            }

            return membersString;
        }
    }
}
