/*
 * Reads and writes activity types in the AKTIVITÄTENARTEN table. Types can be looked up by exact
 * name or through custom mappings resolved by CustomMappingDao, with CmTypes listing
 * APIACTIVITYTYPE.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos {
    internal class ActivityTypeDao : GenericDao<ActivityType>, IActivityTypeDao, ICanBeFoundByCustomMapping<ActivityType> {

        public string[] CmTypes {
            get { return new[] { "APIACTIVITYTYPE" }; }
        }

        internal ActivityTypeDao() {
        }

        public override string TableName {
            get { return "AKTIVITÄTENARTEN"; }
        }

        /// <summary>
        /// Creates, activates and saves a type with the given name and calendar visibility, and
        /// returns what Save returns.
        /// </summary>
        public ActivityType Create(string name, bool calendar) {
            var model = NewEntity();
            model.IsActive = true;
            model.IsVisibleInCalendar = calendar;
            model.Name = name;
            return this.Save(model);
        }

        /// <summary>
        /// Returns the first type whose Name equals name, or null when none matches.
        /// </summary>
        public ActivityType GetByName(string name) {
            SqlCommand cmd = new SqlCommand("SELECT * FROM Aktivitätenarten WHERE Name=@Name");
            cmd.Parameters.Add("Name", SqlDbType.VarChar);
            cmd.Parameters["Name"].Value = name;
            return GetByCommand(cmd).FirstOrDefault();
        }

        /// <summary>
        /// Reads the entry for name from the returned dictionary, so a name missing from the
        /// mappings raises KeyNotFoundException instead of returning null.
        /// </summary>
        public ActivityType GetByCustomMapping(string name) {
            return this.GetByCustomMappings(new[] { name })[name];
        }

        public Dictionary<string, ActivityType> GetByCustomMappings(IEnumerable<string> names) {
            return CustomMappingDao.GetMappings<ActivityTypeDao, ActivityType>(this, names);
        }

        public Dictionary<string, ActivityType> GetCustomMappings() {
            return CustomMappingDao.GetMappings<ActivityTypeDao, ActivityType>(this);
        }
    }
}
