/*
 * Loads addresses and appointments from the database for one login and turns them into sync
 * models, and it saves or removes the characteristics that mark a record for syncing. The
 * constructor must run first: it opens the Dal, checks the current user and fills the cached user,
 * group and activity type lists that the other methods read. The GetAddresses and GetAppointments
 * methods first build a SQL filter from the user's characteristic DSN list and an ACL clause. They
 * then merge the query rows with X-table entries through GetXTable and drop items from the
 * right-side dav list as they match. GetAddresses also pulls in addresses referenced by
 * appointments through GetLinkedContacts, which reuses GetAppointmentsByDate and its per-user
 * cache. The remaining methods read iCal data and build a plain-text summary of an activity's
 * linked records.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using com.belterel.dal.BelteRelDAL.Daos;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.dal.BelteRelDAL.Query;
using com.belterel.mobilesync.artifacts.Enums;
using com.belterel.mobilesync.elnevik.Daos;
using com.belterel.models;
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.mobilesync.elnevik.Daos.Base;
using NLog;
using com.belterel.mobilesync.artifacts;
using com.belterel.mobilesync.artifacts.Models.Base;

namespace com.belterel.mobilesync.elnevik
{
  /// <summary>
  /// One instance holds one Dal connection for one login name; every instance method reads
  /// CurrentUser and Dal, so none of them works without a successful constructor call.
  /// </summary>
  public class ElneVik
  {
    /// <summary>
    /// Assigned in the constructor; all entity, characteristic and raw SQL access in this class
    /// goes through it.
    /// </summary>
    public IDal Dal { get; set; } 

    /// <summary>
    /// The constructor appends the login name to this value before passing it to the Dal as its
    /// application name.
    /// </summary>
    private readonly string appName = "mobileSync4.0";

    /// <summary>
    /// Filled from ElneVikCaching keyed by database name; GetAktLinkedItemsText looks up owner and
    /// modifier names here.
    /// </summary>
    private List<User> users = new List<User>();

    /// <summary>
    /// Filtered by membership of the current user's DSN to build the ACL SQL part for addresses and
    /// appointments.
    /// </summary>
    private List<UserGroup> groups = new List<UserGroup>();

    /// <summary>
    /// Read by ExtendedAppointmentXActions to find activity types that are not visible in the
    /// calendar.
    /// </summary>
    private List<ActivityType> activityTypes = new List<ActivityType>();

    /// <summary>
    /// Delegates to the Dal on every read; the Get methods return an empty result when this is
    /// null.
    /// </summary>
    public User CurrentUser { get { return Dal.CurrentUser; } }

    /// <summary>
    /// Calls Dal.MobileSyncDao() on each access rather than holding one instance.
    /// </summary>
    public SyncDal MobileSyncDao { get { return Dal.MobileSyncDao(); } }

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Template for calendar activities: {0} takes the characteristic DSN list and {1} the ACL
    /// clause. In this verbatim string the doubled braces stay doubled. GetAppointmentsByDate first
    /// swaps the dateColumn placeholder, then runs ReplaceToODBCDefaultFormat. string.Format then
    /// turns the remaining doubled braces into single ones, which yields the ODBC timestamp escape.
    /// </summary>
    private static readonly string GetAppointmentsByDateQuery = @"SELECT AKT.* FROM AKT
                                                INNER JOIN AKTIVITÄTENARTEN on AKT.ART_DSN = AKTIVITÄTENARTEN.DSN
                                                WHERE  
                                                exists(select dsn from AKTMKM where AKTMKM.link_dsn = AKT.dsn and AKTMKM.MKM_DSN in ( {0} ) )
                                                AND AKTIVITÄTENARTEN.KALENDER = 1 and akt.LOESCHDATUM is null
                                                AND AKT.FARCHIV = 0 and AKT.{{dateColumn}} >= {{ts '{{dateStart}}'}} AND AKT.{{dateColumn}} <= {{ts '{{dateEnd}}'}}
                                                AND {1}";

    /// <summary>
    /// An empty or null login name fails before any connection is made. Every later failure,
    /// including the user-not-found case, is wrapped in one outer exception that carries the
    /// original as its inner exception.
    /// </summary>
    public ElneVik(SynchronisationJob job, string loginName)
    {
      if(String.IsNullOrEmpty(loginName))
      {
        throw new Exception("Für den Account wurde kein LoginName hinterlegt.");
      }

      try
      {
        // For a login name "abc" the application name becomes "mobileSync4.0_abc".
        appName = string.Format("{0}_{1}", appName, loginName);

        // Cloud jobs take server, credentials and database from the job's DbModel; other jobs use
        // the Dev.Dal settings. Both branches call Init with the login name and set AclOff to
        // false.
        if(job.IsCloud)
        {
          Dal = new Dal(job.DbModel.Server.ServerName, job.DbModel.Server.User, job.DbModel.Server.Password,
            job.DbModel.Name, appName);

          Dal.Init(loginName);
          Dal.AclOff = false;
        }
        else
        {
          Dal = new Dal(Dev.Dal.DatabaseServer, Dev.Dal.DatabaseUser, Dev.Dal.DatabasePassword, Dev.Dal.DatabaseName, appName);
          Dal.Init(loginName);
          Dal.AclOff = false;
        }

        // ReSharper disable once PossibleNullReferenceException
        CurrentUser.OutlookContactCharacteristicDsnList =
          CurrentUser.OutlookContactCharacteristicDsnList.Where(x => !x.Equals(Guid.Empty)).ToList();

        // ReSharper disable once PossibleNullReferenceException
        CurrentUser.ToDoListCharacteristicDsnList =
          CurrentUser.ToDoListCharacteristicDsnList.Where(x => !x.Equals(Guid.Empty)).ToList();


        // Each list comes through ElneVikCaching with the database name as key; the Dal query is
        // passed in as the factory.
        users = ElneVikCaching.GetOrAddUser(Dal.DatabaseName, () => Dal.Users.GetAll());
        groups = ElneVikCaching.GetOrAddUserGroup(Dal.DatabaseName, () => Dal.UserGroup.GetAll());
        activityTypes = ElneVikCaching.GetOrAddActivityTypes(Dal.DatabaseName, () => Dal.ActivityType.GetAll());

        // This exception is raised inside the try, so the catch below wraps it in the generic
        // connection message.
        if (Dal.CurrentUser == null)
        {
          throw new Exception("Der Benutzer konnte nicht gefunden werden. Bitte überprüfen Sie den FF-Loginnamen.");
        }
      }
      catch(Exception ex)
      {
        throw new Exception("Die Datenbankverbindung konnte nicht hergestellt werden. Bitte überprüfen Sie den FF-Loginnamen und die Datenbankverbindung.",
          ex);
      }
    }

    /// <summary>
    /// Returns address sync models for the current user, or an empty list when there is no current
    /// user. The order is: the address query, linked contacts from appointments, the X-table merge
    /// and then the deletions of linked contacts. addressesInFF receives the count taken before
    /// those deletions are added. davList can lose items inside GetXTable.
    /// </summary>
    public List<AddressSyncModel> GetAddresses(SyncUser syncUser, DateTime startTime, DateTime endTime, ref int addressesInFF, List<AddressSyncModel> davList)
    {
      var result = new List<AddressSyncModel>();

      if (CurrentUser == null)
        return result;

      try
      {
        // A first sync is detected by LastChange equal to Misc.SystemDateTimeMinValue. It drops
        // the TOUCH time window so every matching address loads, and GetXTable returns at once.
        var isFirstSync = syncUser.LastChange == Misc.SystemDateTimeMinValue;

        // The optional TOUCH clause is a normal string inside the interpolation hole, so its
        // doubled braces survive until string.Format collapses them.
        var sql = @"SELECT * FROM ad 
                                   WHERE EXISTS(SELECT dsn FROM admkm WHERE admkm.link_dsn = ad.dsn AND ADMKM.MKM_DSN IN ( {0} ) )
                                   AND AD.FARCHIV = 0 AND {1}" +
                  $"{(isFirstSync ? "" : " AND AD.TOUCH >= {{ts '{{dateStart}}'}} AND AD.TOUCH <= {{ts '{{dateEnd}}'}}")}";


        // The false flag here differs from GetAppointmentsByDate, which passes true. Groups count
        // for the ACL part when their MembersString contains the user's DSN in "D" format,
        // compared without regard to case.
        var mkmList = ElneVikHelper.GetSyncMkmDsnList(CurrentUser, false);
        var aclPart = ElneVikHelper.GetAclSql(CurrentUser, groups.Where(p => p.MembersString.IndexOf(CurrentUser.DSN.ToString("D"), StringComparison.OrdinalIgnoreCase) > -1).ToList(), "AD", false);

        // ReplaceToODBCDefaultFormat runs on the raw text before string.Format fills {0} and {1}.
        // The timeout is 180 seconds.
        var command = new SqlCommand(string.Format(sql.ReplaceToODBCDefaultFormat(startTime, endTime, syncUser), mkmList, aclPart))
        {
          CommandTimeout = 180
        };

        var addresses = Dal.Address.GetByCommand(command);

        if (addresses.Count > 0)
        {
          // The PLINQ projection does not keep the order of the addresses, so result order can
          // differ from query order.
          result = addresses.AsParallel().Select(ad => MobileSyncDao.Address.NewEntity().With(x =>
          {
            x.SetLeftEntity(ad);
            x.FoundInX = false;
          })).ToList();
        }

        // Sets DeleteRight on any model whose LeftItemId is not among the DSNs of the loaded
        // addresses.
        result.Where(model => addresses.Any(ad => ad.DSN == model.LeftItemId) == false).ForEach(model =>
        {
          model.SyncType = SyncType.DeleteRight;
        });

        // GetLinkedContacts returns the input models plus new linked ones. The filter below adds
        // back only those whose LeftItemId is not already in result, so no address appears twice.
        var linkedContacts = GetLinkedContacts(result, syncUser, startTime, endTime);

        result.AddRange(linkedContacts.Where(linkedContact => result.Any(address => address.LeftItemId == linkedContact.LeftItemId) == false));

        // ExtendedAddressXActions is the callback for X-table entries that match neither result
        // nor the dav list.
        GetXTable(result, davList, MobileSyncDao.Address, syncUser, mkmList, aclPart, ExtendedAddressXActions);
        addressesInFF = result.Count;

        // Runs after the count, so deletions of linked contacts are not included in addressesInFF.
        HandleSyncedContactLinks(result, syncUser);

        return result;
      }
      catch (Exception ex)
      {
        throw new Exception("FC001: Fehler beim laden der Datensätze", ex);
      }
      
    }

    /// <summary>
    /// Each item from GetLinkedContactsToDelete is appended unless a model with the same DSN is
    /// already in the list. The item's SyncType is set to DeleteRight in both cases, but an
    /// existing model with that DSN is left unchanged.
    /// </summary>
    public void HandleSyncedContactLinks(List<AddressSyncModel> syncModels, SyncUser user)
    {
      var itemsToDelete = MobileSyncDao.Address.GetLinkedContactsToDelete(user);
      itemsToDelete.ForEach(itemToDelete =>
      {
        if (syncModels.FirstOrDefault(model => model.DSN == itemToDelete.DSN) == null)
        {
          syncModels.Add(itemToDelete);
        }
        itemToDelete.SyncType = SyncType.DeleteRight;
      });
    }

    /// <summary>
    /// onlyMkm true skips saving the address itself and only makes sure it carries a sync
    /// characteristic. With an empty OutlookContactCharacteristicDsnList the method returns right
    /// after the save. Failures are wrapped with code FC003.
    /// </summary>
    public void SaveAddress(AddressSyncModel model, SyncUser syncUser, bool onlyMkm)
    {
      try
      {
        var entity = model.LeftEntity.Value as Address;
        if (!onlyMkm)
        {
          entity.ModifierDSN = CurrentUser.DSN;
          Dal.Address.Save(entity);
        }

        //Adressstatus-Merkmal
        if (CurrentUser.OutlookContactCharacteristicDsnList.Count == 0)
          return;

        // ReSharper disable once ReplaceWithSingleCallToAny
        var allBaseUserMkmNotExists = Dal.AddressCharacteristic.GetByEntityId(entity.DSN).Count(
          p => p != null && CurrentUser.OutlookContactCharacteristicDsnList.Contains(p.DSN)) == 0;

        // The first DSN of the list is added only when the address carries none of the listed
        // ones. For a list [A, B], an address holding B gets nothing, while an address holding
        // neither gets A.
        if (allBaseUserMkmNotExists)
        {
          Dal.AddressCharacteristic.AddCharacteristic(entity.DSN,
            CurrentUser.OutlookContactCharacteristicDsnList.FirstOrDefault());
        }

      }
      catch (Exception ex)
      {
        throw new Exception("FC003: Fehler beim Speichern des Datensatzes", ex);
      }
    }

    /// <summary>
    /// The address record is kept. Only the first DSN of OutlookContactCharacteristicDsnList is
    /// checked and removed, so an address that holds only other listed DSNs is left unchanged.
    /// Returns early when the left entity is not an Address or the list is empty.
    /// </summary>
    public void DeleteAddress(AddressSyncModel model, SyncUser syncUser)
    {
      try
      {
        var entity = model.LeftEntity.Value as Address;
        if (entity == null) return;

        if (CurrentUser.OutlookContactCharacteristicDsnList.Count == 0)
          return;

        // ReSharper disable once ReplaceWithSingleCallToAny
        var baseUserMkmExists = Dal.AddressCharacteristic.GetByEntityId(model.LeftItemId).Count(
          p => p != null && p.DSN == CurrentUser.OutlookContactCharacteristicDsnList.FirstOrDefault()) > 0;

        if (baseUserMkmExists)
        {
          Dal.AddressCharacteristic.RemoveCharacteristic(entity.DSN, CurrentUser.OutlookContactCharacteristicDsnList.FirstOrDefault());
          // After the removal the address is reloaded and saved with a new Modified time and
          // ModifierDSN. Any failure in this step is swallowed, so the removal still stands.
          try
          {
            var model1 = Dal.Address.GetById(model.LeftItemId);
            model1.Modified = DateTime.Now;
            model1.ModifierDSN = CurrentUser.DSN;
            Dal.Address.Save(model1);
          }
          catch
          {
            // ignored
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception("FC002: Fehler beim Löschen des Datensatzes", ex);
      }
    }

    /// <summary>
    /// Adds addresses referenced by the user's appointments as linked contacts. A ConcurrentBag is
    /// used because the appointments are walked in parallel and each one can add models. A null
    /// adList starts as an empty bag, and any failure is wrapped with code FA004.
    /// </summary>
    private List<AddressSyncModel> GetLinkedContacts(List<AddressSyncModel> adList, SyncUser syncUser, DateTime startTime, DateTime endTime)
    {
      if (CurrentUser == null)
        return adList;

      var threadSafeAdList = new ConcurrentBag<AddressSyncModel>(adList ?? new List<AddressSyncModel>());

      try
      {
        var resolveAddress = ResolveAddress(threadSafeAdList);

        // Loads through the same ElneVikCaching call, keyed by syncUser, that GetAppointments
        // uses; the characteristic list and ACL outputs are discarded here.
        var appointments = GetAppointmentsByDate(syncUser, startTime, endTime, out _, out _);

        // Both address DSNs of every appointment go through the same resolver closure.
        appointments.AsParallel().ForEach(akt =>
        {
          resolveAddress(akt.Address1DSN);
          resolveAddress(akt.Address2DSN);
        });
      }
      catch(Exception ex)
      {
        throw new Exception("FA004: Fehler beim laden der Datensätze", ex);
      }
      

      return threadSafeAdList.ToList();
    }

    /// <summary>
    /// The returned closure ignores Guid.Empty, DSNs already present as a LeftItemId in the bag,
    /// and DSNs for which GetById returns null. Any other DSN becomes a new model marked
    /// IsLinkedContact, and ExtendedAddressXActions exempts such models from the X-table delete
    /// rule.
    /// </summary>
    private Action<Guid> ResolveAddress(ConcurrentBag<AddressSyncModel> threadSafeAdList)
    {
      return (adDsn) =>
      {
        if (adDsn == Guid.Empty)
          return;

        var alreadySynchronized = threadSafeAdList.Any(adSyncModel => adSyncModel.LeftItemId == adDsn);

        if (!alreadySynchronized)
        {
          var address = Dal.Address.GetById(adDsn);

          if (address != null)
          {
            var addressSyncModel = MobileSyncDao.Address.NewEntity();
            addressSyncModel.SetLeftEntity(address);

            addressSyncModel.IsLinkedContact = true;
            addressSyncModel.FoundInX = false;

            threadSafeAdList.Add(addressSyncModel);
          }
        }
      };
    }

    /// <summary>
    /// The characteristic list and ACL part from GetAppointmentsByDate are passed on to GetXTable
    /// so the X-table query uses the same filter. Failures are wrapped with code FA001.
    /// </summary>
    public List<AppointmentSyncModel> GetAppointments(SyncUser syncUser, DateTime startTime, DateTime endTime, List<AppointmentSyncModel> davList)
    {
      var result = new List<AppointmentSyncModel>();

      if (CurrentUser == null)
        return result;

      try
      {
        var appointments = GetAppointmentsByDate(syncUser, startTime, endTime, out var mkmList, out var aclPart);

        if (appointments.Count > 0)
        {
          result = appointments.AsParallel().Select(akt =>
            MobileSyncDao.Appointment.NewEntity().With(x =>
            {
              x.SetLeftEntity(akt);
              x.FoundInX = false;
            })).ToList();

        }
        // The extra SQL fragment is ORed into the X-table query. It covers deleted activities and
        // activity types with KALENDER = 0, the same cases that ExtendedAppointmentXActions marks
        // as DeleteRight.
        GetXTable(result, davList, MobileSyncDao.Appointment, syncUser, mkmList, aclPart, ExtendedAppointmentXActions, "OR AKT.LOESCHDATUM IS NOT NULL OR AKTIVITÄTENARTEN.KALENDER = 0 ");

        // Removes dav items whose non-empty Etag matches the Etag of any result model; items with
        // an empty Etag stay.
        if (davList.Count > 0)
          davList.RemoveAll(davItem => !string.IsNullOrEmpty(davItem.Etag) && result.FirstOrDefault(x => x.Etag == davItem.Etag) != null);

        return result;
      }
      catch (Exception ex)
      {
        throw new Exception("FA001: Fehler beim laden der Datensätze", ex);
      }

    }

    public void SaveAppointment(AppointmentSyncModel model, SyncUser syncUser, bool onlyMkm)
    {
      try
      {
        var activity = model.LeftEntity.Value as Activity;

        if (!onlyMkm)
        {
          activity.ModifierDSN = CurrentUser.DSN;
          Dal.Activity.Save(activity);
        }

        var userMkm = Dal.Characteristic.GetAllUserCharacteristics().FirstOrDefault(p =>
          string.Equals(p.UserName, syncUser.Username, StringComparison.OrdinalIgnoreCase));

        if (userMkm != null && CurrentUser.ToDoListCharacteristicDsnList.Any(p => p == userMkm.DSN))
        {
          Dal.ActivityCharacteristic.AddCharacteristic(activity.DSN, userMkm.DSN);
        }
        else if (CurrentUser.ToDoListCharacteristicDsnList.Count > 0)
        {
          var userCharacteristics = Dal.ActivityCharacteristic.GetByEntityId(activity.DSN);
          foreach (var syncmkm in CurrentUser.ToDoListCharacteristicDsnList)
          {
            if (!userCharacteristics.Any(p => p.DSN == syncmkm))
            {
              Dal.ActivityCharacteristic.AddCharacteristic(activity.DSN, syncmkm);
            }
          }
        }
      }
      catch(Exception ex)
      {
        throw new Exception("FA003: Fehler beim Speichern des Datensatzes", ex);
      }
    }

    public void DeleteAppointment(AppointmentSyncModel model, SyncUser syncUser)
    {
      try
      {
        var appointment = model.LeftEntity.Value as Activity;
        if (appointment == null) return;

        if (CurrentUser.ToDoListCharacteristicDsnList.Count > 0)
        {
          // ReSharper disable once ReplaceWithSingleCallToAny
          if (Dal.ActivityCharacteristic.GetByEntityId(model.LeftItemId).Count(
                p => p.DSN == CurrentUser.ToDoListCharacteristicDsnList.FirstOrDefault()) > 0)
          {
            Dal.ActivityCharacteristic.RemoveCharacteristic(appointment.DSN, CurrentUser.ToDoListCharacteristicDsnList.FirstOrDefault());
            try
            {
              var model1 = Dal.Activity.GetById(model.LeftItemId);
              model1.Modified = DateTime.Now;
              model1.ModifierDSN = CurrentUser.DSN;
              Dal.Activity.Save(model1);
            }
            catch
            {
              // ignored
            }
          }
        }
      }
      catch(Exception ex)
      {
        throw new Exception("FA002: Fehler beim Löschen des Datensatzes", ex);
      }
    }

    

    /// <summary>
    /// The resource script is split on the separator, and each non-empty chunk runs in order on one
    /// connection with no transaction. A failing chunk stops the loop, but the chunks before it
    /// stay applied. Exceptions are rethrown unchanged and the connection is closed in finally.
    /// </summary>
    public static void CheckXTables(string server, string db, string user, string pw)
    {
      var separator = new[] { "--##SPLIT##--" };
      var createSqls = Properties.Resources.Create_X_Tables.Split(separator,
              StringSplitOptions.RemoveEmptyEntries);

            // ReSharper disable once UseObjectOrCollectionInitializer
            var conn = new SqlConnection(string.Format("Data Source={0};User Id={1};Password={2};Initial Catalog={3};", server, user, pw, db));

      try
      {
        conn.Open();
        foreach (var sql in createSqls)
        {
          new SqlCommand(sql, conn).ExecuteNonQuery();
        }
      }
      catch (Exception ex)
      {
        throw;
      }
      finally
      {
        conn.Close();
      }
    }

    /// <summary>
    /// Merges X-table entries into list and skips the merge on a first sync. An entry with the same
    /// LeftItemId replaces the list model and keeps its already loaded left entity. The replacement
    /// moves to the end of the list. A dav item that matches on both RightItemId and Etag, compared
    /// ordinally, is removed from davList. An entry with neither match is added only if
    /// prepareModelNotFound is null or returns true; both callbacks in this class return true.
    /// </summary>
    private void GetXTable<T>(List<T> list, List<T> davList, BaseSyncDao<T> dao, SyncUser syncUser, string mkmList, string aclPart, Func<T, bool> prepareModelNotFound = null, string extended = "") where T : BaseSyncModel, new()
    {
      if (syncUser.LastChange == Misc.SystemDateTimeMinValue)
        return;

      try
      {
        foreach (var model in dao.GetEntries(list, davList, syncUser, mkmList, aclPart, extended))
        {
          try
          {
            //davItem was possibly deleted from Outlook
            var davItem = davList.FirstOrDefault(item => string.Equals(item.RightItemId, model.RightItemId, StringComparison.Ordinal) && string.Equals(item.Etag, model.Etag, StringComparison.Ordinal));

            //entry exists already in normal flow
            var syncModel = list.FirstOrDefault(p => p.LeftItemId == model.LeftItemId);
            if (syncModel != null)
            {
              if (syncModel.LeftEntity.IsValueCreated)
              {
                model.SetLeftEntity(syncModel.LeftEntity.Value);
              }
              list.Remove(syncModel);
              list.Add(model);

            }
            // An entry that matched a dav item but nothing in list is not added to list; it only
            // removes that dav item.
            if (davItem != null)
            {
              davList.Remove(davItem);
            }
            else
            {
              if (syncModel == null)
              {
                if (prepareModelNotFound == null || 
                    prepareModelNotFound != null && prepareModelNotFound.Invoke(model))
                {
                  list.Add(model); //not yet there
                }
              }
            }
          }
          catch (Exception exc)
          {
            // A failing entry is logged and skipped, and the loop continues with the next one.
            Logger.Error(exc);
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception("X001: Fehler beim laden der Datensätze", ex);
      }
      
    }

    /// <summary>
    /// The condition reads as A or B or (Activity and (deleted or hidden type)). The left entity is
    /// loaded only when both DSN checks pass. Every model is still accepted, with DeleteRight set
    /// when the condition holds.
    /// </summary>
    private bool ExtendedAppointmentXActions(AppointmentSyncModel model)
    {
      if (model.MainTableDSN == Guid.Empty || model.MkmLinkDSN == Guid.Empty || model.LeftEntity.Value is Activity activity && (activity.ActivityDateOfDeletion != DateTime.MinValue || activityTypes.Any(s => activity.ActivityTypeDSN == s.DSN && !s.IsVisibleInCalendar)))
      {
        model.SyncType = SyncType.DeleteRight;
      }
      return true;
    }

    /// <summary>
    /// Models marked IsLinkedContact are never set to DeleteRight here, even when their
    /// MainTableDSN or MkmLinkDSN is empty.
    /// </summary>
    private bool ExtendedAddressXActions(AddressSyncModel model)
    {
      if (model.IsLinkedContact == false)
      {
        if (model.MainTableDSN == Guid.Empty || model.MkmLinkDSN == Guid.Empty)
        {
          model.SyncType = SyncType.DeleteRight;
        }
      }

      return true;
    }

    /// <summary>
    /// Returns null when no iCalEvent row exists for the activity. A parse failure inside the row
    /// is swallowed and leaves a partly filled object. Status values 0 to 3 map to Accepted,
    /// Undecided, Unknown and Rejected; any other value keeps the default. Other failures are
    /// wrapped with code X001.
    /// </summary>
    public ICalInformation GetICalInformation(Guid aktDsn, bool includeParticipantInformation)
    {
      ICalInformation iCalInformation = null;
      try
      {
        var command =
            new SqlCommand(
                "SELECT TOP 1 dsn,activityDsn,BEN_DSN,myParticipationStatus FROM iCalEvent WHERE activityDsn = @AKT_DSN");
        command.Parameters.Add("@AKT_DSN", SqlDbType.UniqueIdentifier).Value = aktDsn;

        var data = Dal.DataManager.FillDataTable(command);

        // ReSharper disable once LoopCanBeConvertedToQuery
        foreach (DataRow row in data.Rows)
        {
          iCalInformation = new ICalInformation();
          try
          {
            iCalInformation.Dsn = Guid.Parse(row["DSN"].ToString());
            iCalInformation.ActivityDsn = Guid.Parse(row["activityDsn"].ToString());
            iCalInformation.BenDSN = Guid.Parse(row["BEN_DSN"].ToString());

            switch (row["myParticipationStatus"].MapToInt())
            {
              case 2:
                iCalInformation.MyParticipationStatus = ICalParticipationStatus.Unknown;
                break;
              case 0:
                iCalInformation.MyParticipationStatus = ICalParticipationStatus.Accepted;
                break;
              case 1:
                iCalInformation.MyParticipationStatus = ICalParticipationStatus.Undecided;
                break;
              case 3:
                iCalInformation.MyParticipationStatus = ICalParticipationStatus.Rejected;
                break;
              default:
                break;
            }
          }
          catch
          {
          }
        }

        // Attendees are read only for an event that was found, and organizer rows are excluded. A
        // participant whose row fails to read is not added.
        if (includeParticipantInformation && iCalInformation != null)
        {
          command =
              new SqlCommand("SELECT DSN, name, email, participationStatus FROM iCalAttendee WHERE isOrganizer = 0 and iCalEventDsn = @eventDSN");
          command.Parameters.Add("@eventDSN", SqlDbType.UniqueIdentifier).Value = iCalInformation.Dsn;
          data = Dal.DataManager.FillDataTable(command);

          // ReSharper disable once LoopCanBeConvertedToQuery
          foreach (DataRow row in data.Rows)
          {
            var iCalParticipant = new ICalParticipant();
            try
            {
              iCalParticipant.Name = row["name"].ToString();
              iCalParticipant.Email = row["email"].ToString();

              switch (row["participationStatus"].MapToInt())
              {
                case 2:
                  iCalParticipant.ParticipationStatus = ICalParticipationStatus.Unknown;
                  break;
                case 0:
                  iCalParticipant.ParticipationStatus = ICalParticipationStatus.Accepted;
                  break;
                case 1:
                  iCalParticipant.ParticipationStatus = ICalParticipationStatus.Undecided;
                  break;
                case 3:
                  iCalParticipant.ParticipationStatus = ICalParticipationStatus.Rejected;
                  break;
                default:
                  break;
              }

              iCalInformation.Participants.Add(iCalParticipant);
            }
            catch
            {
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception("X001: Fehler beim laden der Datensätze", ex);
      }
      

      return iCalInformation;
    }

    /// <summary>
    /// Passes the version check straight to Dal.VersionDao.
    /// </summary>
    public bool IsNewerVersion(string version)
    {
      return Dal.VersionDao.IsNewerVersion(version);
    }
    

    /// <summary>
    /// Builds a plain-text summary that starts with an empty line. The first try covers owner,
    /// modifier, attachment count and characteristics, and the second covers addresses and linked
    /// records. A failure in one part is logged and does not stop the other, so partial text is
    /// returned.
    /// </summary>
    public string GetAktLinkedItemsText(Activity akt, bool includeLinkedActivityInformation, bool includeLinkedEstatesInformation, bool includeLinkedProjectInformation)
    {
      var aktText = new StringBuilder();
      aktText.AppendLine();
      try
      {
        // Names come from the users list cached in the constructor, so a user missing from that
        // cache prints no line.
        var owner = users.FirstOrDefault(s => s.DSN == akt.OwnerDSN);
        if (owner != null)
        {
          aktText.AppendLine($"Ersteller: {owner.Name}");
        }

        var modifier = users.FirstOrDefault(s => s.DSN == akt.ModifierDSN);
        if (modifier != null)
        {
          aktText.AppendLine($"Zuletzt geändert von: {modifier.Name}");
        }

        aktText.AppendLine($"Zuletzt geändert am: {akt.Modified}");


        // The attachment count includes blob rows linked to the activity except those with lngTyp
        // 30.
        var command =
              new SqlCommand("SELECT DSN FROM blob WHERE uidLINK_DSN = @LinkDSN AND lngTyp <> 30 ");
        command.Parameters.Add("@LinkDSN", SqlDbType.UniqueIdentifier).Value = akt.DSN;
        var data = Dal.DataManager.FillDataTable(command);

        if (data.Rows != null)
        {
          var count = data.Rows.Count;
          aktText.Append(Environment.NewLine);
          aktText.Append(Environment.NewLine);
          aktText.Append($"Anhänge in BelteRel: {count}");
        }

        //Merkmale des Termines holen
        command = new SqlCommand("SELECT merkmal FROM mkm WHERE dsn IN (SELECT mkm_dsn FROM aktmkm WHERE link_dsn = @AKT_DSN ) ORDER BY Merkmal");
        command.Parameters.Add("@AKT_DSN", SqlDbType.UniqueIdentifier).Value = akt.DSN;
        data = Dal.DataManager.FillDataTable(command);
        aktText.Append(Environment.NewLine);
        aktText.Append(Environment.NewLine);
        aktText.Append("Merkmale: ");
        aktText.Append(Environment.NewLine);

        // ReSharper disable once LoopCanBeConvertedToQuery
      
        foreach (DataRow row in data.Rows)
        {
          aktText.AppendLine(row["merkmal"].ToString());

        }

      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }

      try
      {
        // Only the first address prints the "Adressen:" header; the second follows it without one.
        if (akt.Address1DSN != default(Guid))
        {
          try
          {
            var address1 = Dal.Address.GetById(akt.Address1DSN);
            if (address1 != null)
            {
              aktText.Append(Environment.NewLine);
              aktText.Append("Adressen: ");
              aktText.Append(Environment.NewLine);
              aktText.Append(address1.FullAddressDetailsString);
              aktText.Append(Environment.NewLine);

              var str = address1.Street ?? "";
              var plz = address1.CountryPostalCode ?? "";
              var city = address1.City ?? "";
              // With Street null, postal code "12345" and city "X", temp is " 12345 X" and trims
              // to "12345 X". With all three empty, the trimmed text is empty and the line is
              // skipped.
              var temp = str + " " + plz + " " + city;

              if (!string.IsNullOrEmpty(temp.Trim()))
              {
                aktText.Append(temp.Trim());
                aktText.Append(Environment.NewLine);
              }

              if (address1.PhoneNumbers != null)
              {
                foreach (var item in address1.PhoneNumbers)
                {
                  if (item.Value != null && !string.IsNullOrEmpty(item.Value.FormatedNumber))
                  {
                    aktText.Append(item.Value.FormatedNumber);
                    aktText.Append(Environment.NewLine);
                  }
                }
              }
            }
          }
          catch (Exception ex)
          {
            Logger.Error(ex);
          }

        }

        // Any failure for the second address is swallowed without logging, unlike the first
        // address.
        if (akt.Address2DSN != default(Guid))
        {
          try
          {
            var address2 = Dal.Address.GetById(akt.Address2DSN);
            aktText.Append(Environment.NewLine);
            aktText.Append(address2.FullAddressDetailsString);
            aktText.Append(Environment.NewLine);

            var str = address2.Street ?? "";
            var plz = address2.CountryPostalCode ?? "";
            var city = address2.City ?? "";
            var temp = str + " " + plz + " " + city;

            if (!string.IsNullOrEmpty(temp.Trim()))
            {
              aktText.Append(temp.Trim());
              aktText.Append(Environment.NewLine);
            }

            if (address2.PhoneNumbers != null)
            {
              foreach (var item in address2.PhoneNumbers)
              {
                if (item.Value != null && !string.IsNullOrEmpty(item.Value.FormatedNumber))
                {
                  aktText.Append(item.Value.FormatedNumber);
                  aktText.Append(Environment.NewLine);
                }
              }
            }
          }
          catch
          {
            // ignored
          }

        }

        // The check is on PropertyAssistDSN, but the call passes akt.DSN, so the details shown are
        // those of this activity itself.
        if (includeLinkedActivityInformation)
        {
          if (akt.PropertyAssistDSN != default(Guid))
          {
            aktText.Append(GetLinkedInformation("AKT", akt.DSN));
          }
        }

        if (includeLinkedEstatesInformation)
        {
          if (akt.EstateDSN != default(Guid))
          {
            aktText.Append(GetLinkedInformation("OBJ", akt.EstateDSN));
          }
        }

        if (includeLinkedProjectInformation)
        {
          if (akt.ProjectDSN != default(Guid))
          {
            aktText.Append(GetLinkedInformation("PROJEKTE", akt.ProjectDSN));
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }

      return aktText.ToString();
    }

    /// <summary>
    /// A first sync filters by DATUM, and later syncs filter by TOUCH within the start and end
    /// times. The out parameters are set on every call. The query itself runs only through the
    /// ElneVikCaching factory, keyed by syncUser.
    /// </summary>
    private List<Activity> GetAppointmentsByDate(SyncUser syncUser, DateTime startTime, DateTime endTime, out string mkmList, out string aclPart)
    {
      var isFirstSync = syncUser.LastChange == Misc.SystemDateTimeMinValue;

      mkmList = ElneVikHelper.GetSyncMkmDsnList(CurrentUser, true);
      var userDsnAsString = CurrentUser.DSN.ToString("D");
      aclPart = ElneVikHelper.GetAclSql(CurrentUser, groups.Where(p => p.MembersString.IndexOf(userDsnAsString, StringComparison.OrdinalIgnoreCase) > -1).ToList(), "AKT", false);

      var sqlq = GetAppointmentsByDateQuery.Replace("{{dateColumn}}", isFirstSync ? "DATUM" : "TOUCH");

      var query = string.Format(sqlq.ReplaceToODBCDefaultFormat(startTime, endTime, syncUser), mkmList, aclPart);

      var command = new SqlCommand(query) { CommandTimeout = 180 };

      return ElneVikCaching.GetOrAddUserActivities(syncUser, (sUser) =>
      {
        return Dal.Activity.GetByCommand(command);
      });
    }

    /// <summary>
    /// The table name selects the query, the header text and the label for the first column. Any
    /// other name returns an empty string. Errors are logged and the text built so far is returned.
    /// </summary>
    private string GetLinkedInformation(string tableName, Guid dsn)
    {
      var resultParameter = string.Empty;
      var otherInfo = string.Empty;
      var otherInfoKey = string.Empty;
      string command;
      switch (tableName)
      {
        case "AKT":
          otherInfo = "Aktivitätendetails:";
          otherInfoKey = "";
          command = @"SELECT emsk.name, fldart.kürzel, aktdet.eingabe, akt.acl as aclrights 
                            FROM aktdet 
                            INNER JOIN fldart ON aktdet.fldart_dsn = fldart.dsn 
                            INNER JOIN akt ON akt.dsn = aktdet.akt_dsn 
                            INNER JOIN emsk ON akt.emsk_dsn = emsk.dsn 
                            WHERE akt.dsn = @DSN
                            ORDER BY fldart.sortierung";

          break;
        case "OBJ":
          otherInfo = "Objekt:";
          otherInfoKey = "Interne Bezeichnung: ";
          command = @"SELECT obj.intern, fldart.kürzel, objdet.eingabe, obj.acl as aclrights 
                            FROM objdet 
                            INNER JOIN fldart ON objdet.fldart_dsn = fldart.dsn 
                            INNER JOIN obj ON obj.dsn = objdet.obj_dsn 
                            WHERE obj.dsn = @DSN 
                            ORDER BY fldart.sortierung";

          break;
        case "PROJEKTE":
          otherInfo = "Projekt:";
          otherInfoKey = "Bezeichnung: ";
          command = @"SELECT PROJEKTE.Bezeichnung, fldart.kürzel, PROJEKTEdet.eingabe, PROJEKTE.acl as aclrights 
                            FROM PROJEKTEdet 
                            INNER JOIN fldart ON PROJEKTEdet.fldart_dsn = fldart.dsn 
                            INNER JOIN PROJEKTE ON PROJEKTE.dsn = PROJEKTEdet.PROJEKTE_dsn 
                            WHERE PROJEKTE.dsn = @DSN 
                            ORDER BY fldart.sortierung";

          break;
        default:
          return string.Empty;
      }

      try
      {
        var sqlCommand = new SqlCommand(command);
        sqlCommand.Parameters.Add("@DSN", SqlDbType.UniqueIdentifier).Value = dsn;
        var data = Dal.DataManager.FillDataTable(sqlCommand);

        foreach (DataRow row in data.Rows)
        {
          // A throwaway Activity carries the row's acl value so Misc.CheckAClRead can judge read
          // access for the current user.
          var activity =
            Dal.Activity.NewEntity().With(x => x.OwnerDSN = CurrentUser.DSN).With(x =>
              x.AccessRights = row["aclrights"].ToString());

          if (Misc.CheckAClRead(CurrentUser, activity, Dal))
          {
            // The first readable row writes the header and row[0], which is the name column of the
            // selected query. Every readable row then adds a "kürzel: eingabe" line.
            if (string.IsNullOrEmpty(resultParameter))
            {
              resultParameter = resultParameter + Environment.NewLine + otherInfo + Environment.NewLine;
              resultParameter = resultParameter + otherInfoKey + row[0] + Environment.NewLine;
            }
            resultParameter = resultParameter + row["kürzel"] + ": " + row["eingabe"] + Environment.NewLine;
          }
          else
          {
            // An unreadable row replaces everything built so far. If rows R1 readable and R2
            // unreadable come back, only the message remains. A readable row after that appends to
            // the message without a new header.
            resultParameter = "Keine Leseberechtigung";
          }
        }

      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }

      return resultParameter;
    }
  }
}
