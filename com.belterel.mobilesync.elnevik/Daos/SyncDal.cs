/*
 * Creates one appointment and one contact sync DAO and registers each with the given DAL, both
 * under its type and as a resolver.
 */
using com.belterel.dal.BelteRelDAL;

namespace com.belterel.mobilesync.elnevik.Daos
{
	public class SyncDal
	{
		public AddressSyncDao Address { get; set; } = new AddressSyncDao();

		public AppointmentSyncDao Appointment { get; set; } = new AppointmentSyncDao();

		public SyncDal(IDal currentDal)
		{
			currentDal.Add<AppointmentSyncDao>(this.Appointment);
			currentDal.AddResolver(this.Appointment);
			currentDal.Add<AddressSyncDao>(this.Address);
			currentDal.AddResolver(this.Address);
		}
	}
}
