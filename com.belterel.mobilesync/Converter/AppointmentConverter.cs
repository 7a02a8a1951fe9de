/*
 * Converts appointments in both directions between a local Activity entity and a single iCalendar
 * event stored on a CalDAV server. ConvertToRightItem builds a new calendar with one event from
 * the Activity. It loads the existing server calendar through davClient so it can reuse the
 * event's UID, and it returns null when nothing compared has changed. ConvertToLeftItem reads the
 * server event and copies the matching Activity into a fresh entity, found either in the model or
 * by RightItemId. It then overlays the event's fields and returns a new Activity, the old one with
 * changes applied, or null. Outgoing subjects and notes are decorated with the type name, a
 * read-only suffix and linked-item text, and the ParseLeft helpers strip that decoration again on
 * the way back.
 */
using System;
using System.Linq;
using CardDav;
using CardDav.Response;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.mobilesync.artifacts.Enums;
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.mobilesync.elnevik;
using com.belterel.mobilesync.elnevik.Daos.Base;
using com.belterel.models;
using com.belterel.models.Base;
using com.belterel.models.Enums;
using com.belterel.utils;
using Ical.Net;
using Ical.Net.DataTypes;
using Ical.Net.Interfaces;
using Ical.Net.Interfaces.Components;
using Ical.Net.Interfaces.DataTypes;
using NLog;

namespace com.belterel.mobilesync.Converter
{
    using System.Text;
    using artifacts;

    /// <summary>
    /// Relies on CopyObject and CompareAndCopyWhenChanged from BaseConverter&lt;Activity&gt; to
    /// build and compare entities in ConvertToLeftItem.
    /// </summary>
    public class AppointmentConverter : BaseConverter<Activity>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only its date part is used, in ICalHelper_CreateReminderTimeFromTrigger, where a trigger
        /// falling on this day is replaced by the start time.
        /// </summary>
        private static readonly DateTime APPLE_MIN_DATE = new DateTime(1976, 4, 1);

        #region RightItem

        /// <summary>
        /// Expects model.LeftEntity.Value to hold an Activity and elneVik.CurrentUser to be set.
        /// Returns null when an existing server event matches according to IsEqual and the reminder
        /// needs no update, so the caller has nothing to upload. The method writes a default end
        /// time back into the activity itself.
        /// </summary>
        public ICalendar ConvertToRightItem(AppointmentSyncModel model, Client davClient, ElneVik elneVik, bool includeActivityTypeInSubject = true, bool includeParticipantInformation = true, bool includeLinkedAddressInformation = true, string subjectDelimeter = " | ", string noteDelimeter = "__FFDATA__", bool denyAllLinkedInformation = false, bool includeLinkedActivityInformation = true, bool includeLinkedEstatesInformation = true, bool includeLinkedProjectInformation = true)
        {
            Activity activity = model.LeftEntity.Value as Activity;

            Ical.Net.Calendar ical = new Calendar();

            // Null when the model has no DavElement or loading fails, because
            // ICalHelper_GetICalendar swallows exceptions. Every comparison below is then skipped
            // and the new calendar is returned.
            ICalendar existICal = ICalHelper_GetICalendar(davClient, model);

            Ical.Net.Event iCalEvt = ical.Create<Ical.Net.Event>();
            // The UID defaults to the lower-cased activity DSN. For items already on the server it
            // is replaced below so the server object keeps its identity.
            iCalEvt.Uid = activity.DSN.ToString().ToLower();

            // If the existing calendar has no events, FirstOrDefault yields null and the Uid
            // access throws. The empty catch then keeps the DSN-based UID.
            try
            {
                if (!string.IsNullOrEmpty(model.RightItemId) && existICal != null)
                {
                    iCalEvt.Uid = existICal.Events.FirstOrDefault().Uid;
                }
            }
            catch
            { }

            // A Delete-level ACL entry for the current user marks the event PRIVATE. For new
            // activities, ParseLeft_AppointmentPrivate turns PRIVATE back into that same entry.
            if (activity.AccessRights.Rights.Count > 0 && activity.AccessRights.Rights.Any(s => s.DSN == elneVik.CurrentUser.DSN &&
                s.AccessType == AclAccessType.Delete))
            {
                iCalEvt.Class = "PRIVATE";
            }

            iCalEvt.Location = activity.Location;

            // Item1 is the subject decorated with the type name, done marker and read-only suffix.
            // Item2 is the plain note followed by the delimiter and the linked-item text.
            var subjectAndNote = ParseRight_AppointmentSubjectAndNote(activity,
                includeActivityTypeInSubject, includeParticipantInformation, subjectDelimeter, noteDelimeter, denyAllLinkedInformation, includeLinkedActivityInformation, includeLinkedEstatesInformation, includeLinkedProjectInformation, elneVik);

            iCalEvt.Summary = subjectAndNote.Item1;
            iCalEvt.Description = subjectAndNote.Item2;

            if (!string.IsNullOrEmpty(iCalEvt.Description))
            {
                iCalEvt.Description = iCalEvt.Description.Replace("&nbsp;", System.Environment.NewLine);
            }

            // AddTimeZone registers the machine's local zone in the calendar. The one Windows id
            // checked here is swapped for its IANA name before being used for every CalDateTime
            // below; any other id is used exactly as returned.
            string tzId = ical.AddTimeZone(TimeZoneInfo.Local).TzId;
            if (tzId.Equals("W. Europe Standard Time"))
            {
                tzId = "Europe/Berlin";
            }

            CalDateTime from;
            CalDateTime to;
            try
            {
                // A start without an end gets a 30-minute default. For example, start 10:00 with
                // end MinValue gives end 10:30, and this value is stored on the activity.
                if (activity.ActivityDateFrom != DateTime.MinValue && activity.ActivityDateTo == DateTime.MinValue)
                {
                    activity.ActivityDateTo = activity.ActivityDateFrom.AddMinutes(30);
                }
                from = new CalDateTime(activity.ActivityDateFrom, tzId);
                to = new CalDateTime(activity.ActivityDateTo, tzId);
            }
            catch (Exception)
            {
                // If building the values with the zone id throws, they are created without a zone.
                from = new CalDateTime(activity.ActivityDateFrom);
                to = new CalDateTime(activity.ActivityDateTo);
            }

            // Either branch requires both start and end at 00:00, so every midnight-to-midnight
            // activity becomes all-day. The iCalendar all-day end is exclusive, so a single day 5
            // May 00:00–5 May 00:00 gets end 6 May. ConvertToLeftItem subtracts that day again.
            if ((activity.ActivityDateFrom == activity.ActivityDateTo && activity.ActivityDateFrom.TimeOfDay.Hours == 0 && activity.ActivityDateFrom.TimeOfDay.Minutes == 0 && activity.ActivityDateTo.TimeOfDay.Hours == 0 && activity.ActivityDateTo.TimeOfDay.Minutes == 0) ||
                 (activity.ActivityDateFrom.TimeOfDay.Hours == 0 && activity.ActivityDateFrom.TimeOfDay.Minutes == 0 && activity.ActivityDateTo.TimeOfDay.Hours == 0 && activity.ActivityDateTo.TimeOfDay.Minutes == 0))
            {
                to.Value = to.Value.AddDays(1);
                iCalEvt.IsAllDay = true;
            }

            iCalEvt.Start = from;
            iCalEvt.End = to;

            // IsEqual does not compare alarms, so this flag forces a result when only the reminder
            // differs.
            bool updateReminder = false;
            // Only open activities whose reminder is still in the future get an alarm, and a
            // reminder exactly at midnight (zero time-of-day ticks) is skipped.
            if (!activity.Done && activity.Reminder >= DateTime.Now)
            {
                if (activity.Reminder.TimeOfDay.Ticks != 0)
                {
                    IAlarm reminder = new Alarm();

                    reminder.Action = AlarmAction.Display;
                    reminder.Summary = activity.Subject;
                    // The trigger is relative to the start. A reminder at 9:45 for a 10:00 start
                    // gives a duration of -15 minutes.
                    reminder.Trigger = new Trigger(activity.Reminder.Subtract(activity.ActivityDateFrom));

                    iCalEvt.Alarms.Add(reminder);

                    // Compared with the first alarm of the first existing event. A missing
                    // existing alarm, or one without a duration, counts as a change.
                    if (existICal != null)
                    {
                        IAlarm existReminder = existICal.Events.FirstOrDefault().Alarms.FirstOrDefault();
                        if (existReminder != null)
                        {
                            if (reminder.Trigger.Duration.HasValue)
                            {
                                if (!existReminder.Trigger.Duration.HasValue)
                                {
                                    updateReminder = true;
                                }
                                else if (reminder.Trigger.Duration.Value != existReminder.Trigger.Duration.Value)
                                {
                                    updateReminder = true;
                                }
                            }
                        }
                        else
                        {
                            updateReminder = true;
                        }
                    }
                }
            }

            // Created and LastModified are set for the server but are not part of the IsEqual
            // comparison.
            iCalEvt.Created = new CalDateTime(activity.Created, tzId);
            iCalEvt.LastModified = new CalDateTime(activity.Modified, tzId);

            if (existICal != null && IsEqual(existICal.Events.FirstOrDefault(), iCalEvt) && !updateReminder)
            {
                return null;
            }
            return ical;
        }

        #endregion RightItem

        #region LeftItem

        /// <summary>
        /// Returns null when no server event can be loaded, or when an existing activity shows no
        /// change after comparison. Otherwise it returns a new entity or the updated old one. The
        /// default type DSN strings are passed to Guid.Parse, so they must be valid GUIDs.
        /// </summary>
        public Activity ConvertToLeftItem(AppointmentSyncModel model, Client davClient, ElneVik elneVik, bool allowSetDone = true, string defaultInternalAktTypeDsn = "10000100-0000-0352-0011-00001B3B30F6", string defaultExternalAktTypeDsn = "8A1C8971-07BC-425C-9933-3EDFA0B82470", string noteDelimiter = "__FFDATA__", string subjectDelimeter = " | ")
        {
            // This first entity is either overwritten by CopyObject or replaced by
            // NewEntity(aktTypeDsn) below.
            Activity ffActivity = elneVik.Dal.Activity.NewEntity();

            var iCalEvt = ICalHelper_GetICal(davClient, model);
            if (iCalEvt == null)
            {
                return null;
            }

            // An event without a location uses the internal default type and one with a location
            // uses the external default. The chosen type applies to new activities and to the
            // default reminder lookup.
            Guid aktTypeDsn = Guid.Empty;

            if (string.IsNullOrEmpty(iCalEvt.Location))
            {
                aktTypeDsn = Guid.Parse(defaultInternalAktTypeDsn);
            }
            else
            {
                aktTypeDsn = Guid.Parse(defaultExternalAktTypeDsn);
            }

            Activity oldActivity = model.LeftEntity.Value as Activity;

            // When the model carries no entity, another sync record with the same RightItemId is
            // tried. If found, its DSN is written into model.LeftItemId.
            if (oldActivity == null)
            {
                AppointmentSyncModel aktOld = elneVik.MobileSyncDao.Appointment.GetByRightItemId(model.RightItemId);
                if (aktOld?.LeftEntity.Value != null)
                {
                    oldActivity = aktOld.LeftEntity.Value as Activity;
                    model.LeftItemId = oldActivity.DSN;
                }
            }

            if (oldActivity != null)
            {
                // The old activity is copied into a fresh entity so it stays unchanged as the
                // baseline for CompareAndCopyWhenChanged at the end.
                CopyObject(oldActivity, ffActivity, elneVik.Dal);
            }
            else
            {
                ffActivity = elneVik.Dal.Activity.NewEntity(aktTypeDsn);
                // New activities are stamped in Keywords2 with the current time.
                ffActivity.Keywords2 = "Sync: " + DateTime.Now;
                ffActivity.Department = elneVik.CurrentUser.Department;

                // PRIVATE is turned into ACL rights only for new activities; existing ones keep
                // their rights.
                if (iCalEvt.Class == "PRIVATE")
                {
                    ParseLeft_AppointmentPrivate(ffActivity, elneVik);
                }
            }

            //modified
            ICalHelper_CreateAppointmentModified(oldActivity == null, ffActivity, iCalEvt);

            //note
            string note = ParseLeft_AppointmentNote(ffActivity, iCalEvt.Description, noteDelimiter);

            // Bare LF endings become CRLF only when the note has no CRLF at all, so text with
            // mixed endings is left as it is.
            if (!note.Contains("\r\n") && note.Contains("\n"))
            {
                note = note.Replace("\n", "\r\n");
            }

            // The same conversion is applied to the stored note unless it is HTML, and the old
            // activity is mutated in place.
            if (oldActivity != null && !oldActivity.Note.IsHtml() && !oldActivity.Note.Contains("\r\n") && oldActivity.Note.Contains("\n"))
            {
                oldActivity.Note = oldActivity.Note.Replace("\n", "\r\n");
            }

            // A failure while trimming is logged, and the notes keep whatever value they had at
            // that point.
            try
            {
                ffActivity.Note = note.Trim();
                if (oldActivity != null)
                {
                    oldActivity.Note = oldActivity.Note.Trim();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            //subject
            ffActivity.Subject = ParseLeft_AppointmentSubject(iCalEvt.Summary, ffActivity, subjectDelimeter, elneVik.Dal);

            //location
            ffActivity.Location = iCalEvt.Location;

            //start
            ffActivity.ActivityDateFrom = ICalHelper_GetLocalDateTime(iCalEvt.Start);

            //end
            ffActivity.ActivityDateTo = ICalHelper_GetLocalDateTime(iCalEvt.End);
            // Reverses the extra day added by ConvertToRightItem: an all-day event from 5 May to 6
            // May gives ActivityDateTo 5 May.
            if (iCalEvt.IsAllDay)
            {
                ffActivity.ActivityDateTo = ffActivity.ActivityDateTo.AddDays(-1);
            }

            // Only the first alarm is read.
            if (iCalEvt.Alarms.Count > 0)
            {
                ffActivity.Reminder = ICalHelper_CreateReminderTimeFromTrigger(iCalEvt.Alarms[0].Trigger, ffActivity.ActivityDateFrom);
            }
            else
            {
                // A new activity without an alarm takes its reminder from the activity type's
                // offsets. For example, start 10:00 with Vorlage 0 and Minutes 15 gives 10:15. If
                // the type is not in the cache, aktType is null and this line throws.
                if (oldActivity == null)
                {
                    //Erinnerung mit Standard-Wert einstellen
                    var aktType = ConverterCaching.GetOrAddActivityTypes(elneVik.Dal.DatabaseName, (s) => elneVik.Dal.ActivityType.GetAll()).FirstOrDefault(x => x.DSN == aktTypeDsn);
                    ffActivity.Reminder = ffActivity.ActivityDateFrom.AddDays(aktType.Vorlage).AddMinutes(aktType.Minutes);
                }

                // Only when there is no alarm and allowSetDone is true, an activity with
                // PeriodenIntervall 0 whose end already lies in the past is marked Done.
                if (allowSetDone && ffActivity.PeriodenIntervall == 0)
                {
                    if (DateTime.Now > ffActivity.ActivityDateTo)
                    {
                        ffActivity.Done = true;
                    }
                }
            }

            if (oldActivity != null)
            {
                // These names are passed to CompareAndCopyWhenChanged as the fields to ignore. Its
                // result decides between returning the old activity with the new Modified stamp
                // and returning null.
                string[] fieldsToIgnore = new[] { nameof(Activity.ActivityTypeDSN), nameof(Activity.Location), nameof(Activity.Subject), nameof(Activity.Reminder), nameof(Activity.ActivityDateTo), nameof(Activity.ActivityDateFrom), nameof(Activity.Note), nameof(Activity.Done) };

                if (CompareAndCopyWhenChanged(ffActivity, oldActivity, elneVik.Dal, fieldsToIgnore))
                {
                    oldActivity.Modified = ffActivity.Modified;
                    return oldActivity;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return ffActivity;
            }
        }

        #endregion LeftItem

        #region Private Helper Methods

        /// <summary>
        /// Compares location, summary, class, start value, end value and the description with line
        /// breaks removed. Alarms, Created and LastModified are not compared.
        /// </summary>
        private bool IsEqual(IEvent oldEvent, IEvent newEvent)
        {
            // Removing every \r and \n makes CRLF and LF notes equal; the last Replace finds
            // nothing left to replace.
            var tempOldNote = oldEvent.Description.MapToString().Replace("\n", "").Replace("\r", "").Replace("\r\n", "");
            var tempNewNote = newEvent.Description.MapToString().Replace("\n", "").Replace("\r", "").Replace("\r\n", "");

            if (oldEvent.Location.MapToString() == newEvent.Location.MapToString() &&
                oldEvent.Summary.MapToString() == newEvent.Summary.MapToString() &&
                tempOldNote == tempNewNote &&
                oldEvent.Class.MapToString() == newEvent.Class.MapToString() &&
                oldEvent.Start.Value == newEvent.Start.Value &&
                oldEvent.End.Value == newEvent.End.Value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the text before the first note delimiter, trimmed, or the whole note when there
        /// is no delimiter. A null or HTML description yields an empty string. The result always
        /// passes through ReplaceSpecialChars.ReplaceToFF.
        /// </summary>
        private string ParseLeft_AppointmentNote(Activity newActivity, string rightNote, string noteDelimiter)
        {
            var ffNote = "";

            if (rightNote != null && !rightNote.IsHtml())
            {
                // The search runs on an upper-cased copy of the note, so the default delimiter is
                // found in any letter case.
                int idxOfDelimeter = rightNote.ToUpper().IndexOf(noteDelimiter);
                if (idxOfDelimeter >= 0)
                {
                    ffNote = rightNote.Substring(0, idxOfDelimeter).Trim();
                }
                else
                {
                    ffNote = rightNote;
                }
            }
            return ReplaceSpecialChars.ReplaceToFF(ffNote);
        }

        /// <summary>
        /// Undoes the subject decoration from ParseRight_AppointmentSubjectAndNote. For "Meeting |
        /// Budget" with type name "Meeting" it returns "Budget"; "Meeting (Erledigt)  | Budget"
        /// also starts with the type name and gives "Budget". Exceptions are logged and the subject
        /// built so far is returned.
        /// </summary>
        private string ParseLeft_AppointmentSubject(string rightSubject, Activity akt, string subjectDelimeter, IDal Dal)
        {
            if (string.IsNullOrEmpty(rightSubject)) return string.Empty;

            var ffSubject = "";

            try
            {
                int idxOfDelimeter = rightSubject.ToUpper().IndexOf(subjectDelimeter);
                // The delimiter must appear after position 0, so a subject that begins with it is
                // kept whole.
                if (idxOfDelimeter > 0)
                {
                    string aktTypeName = ConverterCaching.GetOrAddActivityTypes(Dal.DatabaseName, (s) => Dal.ActivityType.GetAll()).FirstOrDefault(s => s.DSN == akt.ActivityTypeDSN).Name;

                    idxOfDelimeter = idxOfDelimeter + subjectDelimeter.Length;
                    // Text is cut only when the subject starts with the activity's current type
                    // name. A prefix from another type therefore stays in the subject.
                    if (rightSubject.Trim().ToUpper().StartsWith(aktTypeName.ToUpper()))
                    {
                        ffSubject = rightSubject.Substring(idxOfDelimeter).Trim();
                    }
                    else
                    {
                        ffSubject = rightSubject;
                    }
                }
                else
                {
                    ffSubject = rightSubject;
                }

                // Cuts the read-only invitation suffix and everything after it.
                idxOfDelimeter = ffSubject.ToUpper().IndexOf("(SCHREIBGESCHÜTZT");
                if (idxOfDelimeter > 0)
                {
                    ffSubject = ffSubject.Substring(0, idxOfDelimeter).Trim();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return ffSubject;
        }

        /// <summary>
        /// Makes the activity private by setting everybody's access to None. It then adds a Delete
        /// right for the current user unless that user already has an entry, which is the condition
        /// ConvertToRightItem checks for PRIVATE.
        /// </summary>
        private void ParseLeft_AppointmentPrivate(Activity newActivity, ElneVik elneVik)
        {
            newActivity.AccessRights.EverybodyAccessType = AclAccessType.None;

            if (!newActivity.AccessRights.Rights.Any(right => right.DSN == elneVik.CurrentUser.DSN))
            {
                newActivity.AccessRights += new AccessRight { AccessType = AclAccessType.Delete, DSN = elneVik.CurrentUser.DSN, Type = AclType.User };
            }
        }

        /// <summary>
        /// The subject is the optional type name, then " (Erledigt) " when done, then the
        /// delimiter, subject and invitation suffix. The note is the plain note; only when
        /// linked-item text exists are two newlines, the delimiter, that text and the invitation
        /// text appended. Both results pass through RemoveInvalidChars.
        /// </summary>
        private Tuple<string, string> ParseRight_AppointmentSubjectAndNote(Activity akt, bool includeActivityTypeInSubject, bool includeParticipantInformation, string subjectDelimeter, string noteDelimiter, bool denyAllLinkedInformation, bool includeLinkedActivityInformation, bool includeLinkedEstatesInformation, bool includeLinkedProjectInformation, ElneVik elneVik)
        {
            string note = ParseLeft_Note(akt);
            string subject = "";

            try
            {
                if (includeActivityTypeInSubject)
                {
                    // A failed type lookup is caught below. The subject then stays at what was
                    // built before the failure, which may be empty.
                    subject = ConverterCaching.GetOrAddActivityTypes(elneVik.Dal.DatabaseName, (s) => elneVik.Dal.ActivityType.GetAll()).FirstOrDefault(s => s.DSN == akt.ActivityTypeDSN).Name;
                    if (akt.Done)
                    {
                        subject += " (Erledigt) ";
                    }
                    subject += subjectDelimeter;
                }

                subject += akt.Subject;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            string readOnlySuffix = "";
            StringBuilder invitationText = new StringBuilder();

            //get ICal information
            if (elneVik.IsNewerVersion("314"))
            {
                //Termineinladung schreibgeschützt
                ICalInformation iCalInformation = elneVik.GetICalInformation(akt.DSN, includeParticipantInformation);
                // A null result means the activity is not an invitation, so the suffix stays
                // empty.
                if (iCalInformation != null)
                {
                    invitationText.Append(Environment.NewLine);
                    invitationText.Append("Dieser Termin ist eine Termineinladung, die nur in BELTEREL geändert werden kann!");
                    invitationText.Append(Environment.NewLine);

                    // Each handled status sets both a line for the note and the matching read-only
                    // suffix that ParseLeft_AppointmentSubject cuts off later; other statuses add
                    // neither.
                    switch (iCalInformation.MyParticipationStatus)
                    {
                        case ICalParticipationStatus.Declined:
                            invitationText.Append("Status: abgesagt");
                            readOnlySuffix = " (SCHREIBGESCHÜTZT Termineinladung Status: abgesagt)";
                            break;

                        case ICalParticipationStatus.NoResponse:
                            invitationText.Append("Status: noch nicht beantwortet");
                            readOnlySuffix = " (SCHREIBGESCHÜTZT Termineinladung Status: noch nicht beantwortet)";
                            break;

                        case ICalParticipationStatus.Accepted:
                            invitationText.Append("Status: zugesagt");
                            readOnlySuffix = " (SCHREIBGESCHÜTZT Termineinladung Status: zugesagt)";
                            break;

                        case ICalParticipationStatus.Maybe:
                            invitationText.Append("Status: vielleicht teilnehmen");
                            readOnlySuffix = " (SCHREIBGESCHÜTZT Termineinladung Status: vielleicht teilnehmen)";
                            break;
                    }

                    invitationText.Append(Environment.NewLine);
                    invitationText.Append("Weitere Teilnehmer: ");
                    // Each participant adds one line with name, e-mail and, for handled statuses,
                    // that participant's status.
                    foreach (ICalParticipant participant in iCalInformation.Participants)
                    {
                        invitationText.Append(Environment.NewLine);
                        invitationText.Append(string.Format("{0} {1}", participant.Name, participant.Email));

                        switch (participant.ParticipationStatus)
                        {
                            case ICalParticipationStatus.Declined:
                                invitationText.Append(" (abgesagt)");
                                break;

                            case ICalParticipationStatus.NoResponse:
                                invitationText.Append(" (noch nicht beantwortet)");
                                break;

                            case ICalParticipationStatus.Accepted:
                                invitationText.Append(" (zugesagt)");
                                break;

                            case ICalParticipationStatus.Maybe:
                                invitationText.Append(" (vielleicht teilnehmen)");
                                break;
                        }
                    }
                }
            }

            subject += readOnlySuffix;

            if (!denyAllLinkedInformation)
            {
                var shortDescriptions = elneVik.GetAktLinkedItemsText(akt, includeLinkedActivityInformation, includeLinkedEstatesInformation, includeLinkedProjectInformation);
                if (!string.IsNullOrEmpty(shortDescriptions))
                {
                    // HTML notes get an extra warning line after the delimiter.
                    // ParseLeft_AppointmentNote keeps only the text before the delimiter, so the
                    // generated part never returns into the Activity.
                    if (akt.Note.IsHtml())
                    {
                        note += Environment.NewLine + Environment.NewLine + noteDelimiter + Environment.NewLine + "HTML Notiz: Änderungen werden nicht zurück synchronisiert.";
                    }
                    else
                    {
                        note += Environment.NewLine + Environment.NewLine + noteDelimiter;
                    }
                    note += shortDescriptions + Environment.NewLine + invitationText.ToString();
                }
            }

            return new Tuple<string, string>(subject?.RemoveInvalidChars(), note?.RemoveInvalidChars());
        }

        /// <summary>
        /// Returns the note as plain text with all line endings as LF. For example, "a\r\nb\rc"
        /// becomes "a\nb\nc". An empty note or an exception gives an empty string.
        /// </summary>
        private string ParseLeft_Note(Activity akt)
        {
            string note = "";

            try
            {
                if (!string.IsNullOrEmpty(akt.Note))
                {
                    string temp = akt.Note;

                    if (temp.IsHtml())
                    {
                        temp = temp.GetPlainTextMessage();
                    }

                    note = temp.Trim().Replace("\r\n", "\n");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return note.Replace("\r", "\n");
        }

        /// <summary>
        /// Values flagged as UTC are re-tagged as UTC and converted to local time. All others are
        /// taken as they are from AsSystemLocal.
        /// </summary>
        private DateTime ICalHelper_GetLocalDateTime(IDateTime iCalDateTime)
        {
            if (iCalDateTime.IsUniversalTime)
            {
                return DateTime.SpecifyKind(iCalDateTime.AsSystemLocal, DateTimeKind.Utc).ToLocalTime();
            }
            else
            {
                return iCalDateTime.AsSystemLocal;
            }
        }

        /// <summary>
        /// Returns the first event of the first calendar in the server stream, or null when the
        /// model has no DavElement or there is no event. Unlike ICalHelper_GetICalendar, load
        /// errors are not caught here.
        /// </summary>
        private Ical.Net.Event ICalHelper_GetICal(Client davClient, AppointmentSyncModel model)
        {
            IDavElement davElement = model.DavElement;

            if (davElement != null)
            {
                var existIcal = Calendar.LoadFromStream(davClient.GetICal(davElement.DavName));
                foreach (var e in existIcal)
                {
                    foreach (Ical.Net.Event evt in e.Events)
                    {
                        return evt;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first calendar parsed from the server stream. Any exception, or a missing
        /// DavElement, gives null.
        /// </summary>
        private ICalendar ICalHelper_GetICalendar(Client davClient, AppointmentSyncModel model)
        {
            try
            {
                IDavElement davElement = model.DavElement;

                if (davElement != null)
                {
                    var existIcal = Calendar.LoadFromStream(davClient.GetICal(davElement.DavName));
                    foreach (var e in existIcal)
                    {
                        return e;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// A null trigger, or an absolute one without a date, falls back to the start time with a
        /// warning. A relative trigger adds its duration to the start, so 10:00 with -15 minutes
        /// gives 9:45. An absolute trigger is converted to local time.
        /// </summary>
        private DateTime ICalHelper_CreateReminderTimeFromTrigger(ITrigger trigger, DateTime startTime)
        {
            if (trigger == null || (!trigger.IsRelative && trigger.DateTime?.Date == null))
            {
                Logger.Warn($"could not create reminder from ical event: trigger = {trigger == null}, datetime: {trigger?.DateTime == null}, date: {trigger?.DateTime?.Date == null}");
                return startTime;
            }

            // Null for triggers without a DateTime, so the comparison below is false for them.
            var dtReminder = trigger.DateTime?.Date;

            // if an empty new iOS datetime is send -> use start date instead of this (apple min date)
            if (dtReminder.Equals(APPLE_MIN_DATE.Date))
            {
                // The absolute trigger is overwritten with the start time, so it resolves to the
                // start.
                trigger.DateTime = new CalDateTime(startTime);
            }

            DateTime reminder;
            if (trigger.IsRelative)
            {
                try
                {
                    if (trigger.Duration.HasValue)
                    {
                        reminder = startTime.AddTicks(trigger.Duration.Value.Ticks);
                    }
                    else
                    {
                        reminder = startTime;
                    }
                }
                catch (Exception)
                {
                    reminder = startTime;
                }
            }
            else
            {
                // ical reminder is utc => we have to convert it to the local timezone
                return ICalHelper_GetLocalDateTime(trigger.DateTime);
            }

            return reminder;
        }

        /// <summary>
        /// For new activities, Created and Modified are set to now only when LastModified is
        /// missing or before 1900; otherwise both keep the values from NewEntity. Existing
        /// activities take the event's LastModified in local time, or now under the same condition.
        /// That value is what ConvertToLeftItem copies onto the old activity.
        /// </summary>
        private void ICalHelper_CreateAppointmentModified(bool isNew, Activity newActivity, IEvent iCalEvt)
        {
            if (isNew)
            {
                if (iCalEvt.LastModified == null || iCalEvt.LastModified.Year < 1900)
                {
                    newActivity.Modified = DateTime.Now;
                    newActivity.Created = DateTime.Now;
                }
            }
            else
            {
                if (iCalEvt.LastModified == null || iCalEvt.LastModified.Year < 1900)
                {
                    newActivity.Modified = DateTime.Now;
                }
                else
                {
                    newActivity.Modified = ICalHelper_GetLocalDateTime(iCalEvt.LastModified);
                }
            }
        }

        #endregion Private Helper Methods
    }
}
