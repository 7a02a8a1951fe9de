/*
 * Reads and writes a user's contacts and calendar entries on the DAV server, using the per-user
 * client from ClientManager. Reads are incremental: the user's stored sync token is sent, and
 * after a successful read the new token from the response is written back onto the user object.
 * AuthWorker, exposed as Authenticator, holds the calls that report such tokens to the web
 * service. Saves derive a file name when none is known and copy the server's etag and name back
 * onto the model. Failures are rethrown with a short code and a German message.
 */
using System;
using com.belterel.mobilesync.artifacts.Models;
using NLog;
using System.Collections.Generic;
using com.belterel.mobilesync.davconnector.Authenticator;
using CardDav;
using Ical.Net.Serialization.iCalendar.Serializers;
using Ical.Net;
using CardDav.Response;
using System.Linq;

namespace com.belterel.mobilesync.davconnector
{
    public class DavConnector
    {
        private DavConnectorSettings m_Settings;

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        public AuthWorker Authenticator { get; }
        public DavConnector(DavConnectorSettings settings)
        {
            m_Settings = settings;
            Authenticator = new AuthWorker();
        }
        public List<AddressSyncModel> GetContacts(SyncUser user,bool isReset)
        {
            var retModels = new List<AddressSyncModel>();
            // The client is fetched outside the try, so a missing BaikalUrl surfaces as
            // ClientManager's own exception rather than as BC001.
            var client = ClientManager.GetByUser(user);
            try
            {
                DavResponse davResponse = client.GetContacts(user.AddressSyncToken);
                // On reset the server is still queried so the token moves forward, but the
                // elements are discarded and an empty list is returned.
                if (!isReset)
                {
                    foreach (var el in davResponse.Elements)
                    {
                        try
                        {
                            retModels.Add(new AddressSyncModel()
                            {
                                DavElement = el,
                                RightItemId = el.DavName,
                                LastChange = el.Modified.ToUniversalTime(),
                                Etag = el.Etag
                            });
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                // The token is set only after every element has been mapped, so any failure leaves
                // the old token in place for the next attempt.
                user.AddressSyncToken = davResponse.SyncToken;
            }
            catch (Exception ex)
            {
                throw new Exception("BC001: Fehler beim Laden der Adress-Datensätze", ex);
            }
            // Sorted ascending by UTC modification time, oldest change first.
            return retModels.OrderBy(p => p.LastChange).ToList();
        }
        public void SaveContact(AddressSyncModel model, SyncUser syncUser)
        {
            try
            {
                var client = ClientManager.GetByUser(syncUser);
                if (string.IsNullOrEmpty(model.RightItemId))
                {
                    // A new record gets its name from LeftItemId, so ab12 becomes AB12.vcf.
                    model.RightItemId = model.LeftItemId.ToString().ToUpper() + ".vcf";
                }
                var result = client.AddThoughtVcard(model.VCard, model.RightItemId, EndpointType.Contacts);
                // The server's answer replaces the etag and the name, so the stored RightItemId
                // may differ from the one just requested.
                model.Etag = result["etag"];
                model.RightItemId = result["davName"];
            }
            catch (Exception ex)
            {
                throw new Exception("BC003: Fehler beim Speichern des Adress-Datensatzes: " + model.LeftItemId, ex);
            }
        }
        public void DeleteContact(AddressSyncModel model,SyncUser user)
        {
            try
            {
                var client = ClientManager.GetByUser(user);
                // Deletion uses the name on DavElement, not RightItemId, so the model must come
                // from GetContacts or otherwise carry a DavElement. A null DavElement ends in
                // BC002.
                client.Delete(model.DavElement.DavName, EndpointType.Contacts);
            }
            catch (Exception ex)
            {
                throw new Exception("BC002: Fehler beim Löschen des Adress-Datensatzes: " + model.RightItemId, ex);
            }
        }
        public void DeleteAppointment(AppointmentSyncModel model,SyncUser user)
        {
            try
            {
                var client = ClientManager.GetByUser(user);
                client.Delete(model.DavElement.DavName,EndpointType.Calendars);
            }
            catch (Exception ex)
            {
                throw new Exception("BA002: Fehler beim Löschen des Termin-Datensatzes: " + model.RightItemId, ex);
            }
        }
        public void SaveAppointment(AppointmentSyncModel model,SyncUser user)
        {
            try
            {
                // The appointment is sent as iCalendar text produced from DDayAppointment.
                var serializer = new CalendarSerializer();
                var calendar = model.DDayAppointment as Calendar;
                var client = ClientManager.GetByUser(user);
                if (string.IsNullOrEmpty(model.RightItemId))
                {
                    // A new entry is named like a new contact but with the .ics extension, for
                    // example AB12.ics.
                    model.RightItemId = model.LeftItemId.ToString().ToUpper() + ".ics";
                }
                var result = client.AddICal(serializer.SerializeToString(calendar), model.RightItemId, EndpointType.Calendars);
                model.Etag = result["etag"];
                model.RightItemId = result["davName"];
            }
            catch (Exception ex)
            {
                throw new Exception("BA003: Fehler beim Speichern des Termin-Datensatzes: " + model.LeftItemId, ex);
            }
        }
        public List<AppointmentSyncModel> GetAppointments(SyncUser user,bool isReset)
        {
            
            var retModels = new List<AppointmentSyncModel>();
            var client = ClientManager.GetByUser(user);
            try
            {
                // Unlike GetContacts, client errors here are rethrown unchanged. Only a failing
                // element is wrapped as BA001, and in that case the token is left as it was.
                DavResponse davResponse = client.GetCalendarEntries(user.CalendarSyncToken);
                if (!isReset)
                {
                    foreach (var el in davResponse.Elements)
                    {
                        try
                        {
                            retModels.Add(new AppointmentSyncModel()
                            {
                                DavElement = el,
                                RightItemId = el.DavName,
                                LastChange = el.Modified.ToUniversalTime(),
                                Etag = el.Etag
                            });
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("BA001: Fehler beim Laden der Termin-Datensätze: ",ex);
                        }
                    }
                }
                user.CalendarSyncToken = davResponse.SyncToken;
            }
            catch
            {
                throw;
            }
            return retModels.OrderBy(p => p.LastChange).ToList();
        }
    }
}
