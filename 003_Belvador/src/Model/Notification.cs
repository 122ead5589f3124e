/*
 * Holds an alert on a sensor together with its weekly schedule and decides when it may fire. Seven
 * schedule ids are resolved lazily into NotificationSchedule objects, one per weekday, each kept
 * in its field after the first read. IsInNotificationWindow picks the schedule for a local time
 * and checks its window. LoadNonActivity scans active inactivity alerts, loads each alert's sensor
 * and keeps those whose sensor has been silent too long. Delete removes link rows through SQL,
 * then the day schedules, then the alert's own row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// An alert on a sensor: the kind, the comparison with a reading, the text, the snooze and a schedule per day.
    /// </summary>
    [DBClass("Notification")]
    public class Notification : BaseDBObject
    {
        #region Variables
        /// <summary>
        /// long.MinValue is the unset marker for the ids here. For the day schedule ids it means no
        /// stored schedule, which NotificationSchedule.LoadOrNew turns into a fresh, unsaved one.
        /// </summary>
        long _NotificationID = long.MinValue;
        [DBProp("NotificationID", IsPrimaryKey = true)]
        public long NotificationID { get { return _NotificationID; } set { _NotificationID = value; } }

        long _SensorID = long.MinValue;
        [DBProp("SensorID")]
        public long SensorID { get { return _SensorID; } set { _SensorID = value; } }

        string _Name = string.Empty;
        [DBProp("Name", MaxLength = 255, AllowNull = true)]
        public string Name { get { return _Name; } set { _Name = value; } }

        string _NotificationText = string.Empty;
        [DBProp("NotificationText", MaxLength = 255, AllowNull = true)]
        public string NotificationText { get { return _NotificationText; } set { _NotificationText = value; } }

        eNotificationClass _NotificationClass = eNotificationClass.NotSet;
        [DBProp("NotificationClass")]
        public eNotificationClass NotificationClass { get { return _NotificationClass; } set { _NotificationClass = value; } }

        eCompareType _CompareType = eCompareType.NotSet;
        [DBProp("CompareType")]
        public eCompareType CompareType { get { return _CompareType; } set { _CompareType = value; } }

        /// <summary>
        /// Kept as text and parsed where needed; for an inactivity alert LoadNonActivity reads it
        /// as a number of minutes.
        /// </summary>
        string _CompareValue = string.Empty;
        [DBProp("CompareValue", MaxLength = 255, AllowNull = true)]
        public string CompareValue { get { return _CompareValue; } set { _CompareValue = value; } }

        bool _IsActive = true;
        [DBProp("IsActive")]
        public bool IsActive { get { return _IsActive; } set { _IsActive = value; } }

        /// <summary>
        /// Minutes that must pass after LastSent before LoadNonActivity reports the alert again.
        /// LastSent starts at DateTime.MinValue, so an alert never sent is not held back.
        /// </summary>
        int _SnoozeDuration = 60;
        [DBProp("SnoozeDuration")]
        public int SnoozeDuration { get { return _SnoozeDuration; } set { _SnoozeDuration = value; } }

        DateTime _LastSent = DateTime.MinValue;
        [DBProp("LastSent")]
        public DateTime LastSent { get { return _LastSent; } set { _LastSent = value; } }

        long _AdvancedNotificationID = long.MinValue;
        [DBProp("AdvancedNotificationID")]
        public long AdvancedNotificationID { get { return _AdvancedNotificationID; } set { _AdvancedNotificationID = value; } }

        string _Version = string.Empty;
        [DBProp("Version", MaxLength = 255, AllowNull = true)]
        public string Version { get { return _Version; } set { _Version = value; } }

        long _MondayScheduleID = long.MinValue;
        [DBProp("MondayScheduleID")]
        public long MondayScheduleID { get { return _MondayScheduleID; } set { _MondayScheduleID = value; } }

        long _TuesdayScheduleID = long.MinValue;
        [DBProp("TuesdayScheduleID")]
        public long TuesdayScheduleID { get { return _TuesdayScheduleID; } set { _TuesdayScheduleID = value; } }

        long _WednesdayScheduleID = long.MinValue;
        [DBProp("WednesdayScheduleID")]
        public long WednesdayScheduleID { get { return _WednesdayScheduleID; } set { _WednesdayScheduleID = value; } }

        long _ThursdayScheduleID = long.MinValue;
        [DBProp("ThursdayScheduleID")]
        public long ThursdayScheduleID { get { return _ThursdayScheduleID; } set { _ThursdayScheduleID = value; } }

        long _FridayScheduleID = long.MinValue;
        [DBProp("FridayScheduleID")]
        public long FridayScheduleID { get { return _FridayScheduleID; } set { _FridayScheduleID = value; } }

        long _SaturdayScheduleID = long.MinValue;
        [DBProp("SaturdayScheduleID")]
        public long SaturdayScheduleID { get { return _SaturdayScheduleID; } set { _SaturdayScheduleID = value; } }

        long _SundayScheduleID = long.MinValue;
        [DBProp("SundayScheduleID")]
        public long SundayScheduleID { get { return _SundayScheduleID; } set { _SundayScheduleID = value; } }
        #endregion

        /// <summary>
        /// Each day getter loads once and keeps the object, so edits to a schedule stay on this
        /// instance; changing MondayScheduleID afterwards does not reload it.
        /// </summary>
        NotificationSchedule _MondaySchedule = null;
        public NotificationSchedule MondaySchedule { get { return _MondaySchedule ?? (_MondaySchedule = NotificationSchedule.LoadOrNew(MondayScheduleID, DayOfWeek.Monday)); } }

        NotificationSchedule _TuesdaySchedule = null;
        public NotificationSchedule TuesdaySchedule { get { return _TuesdaySchedule ?? (_TuesdaySchedule = NotificationSchedule.LoadOrNew(TuesdayScheduleID, DayOfWeek.Tuesday)); } }

        NotificationSchedule _WednesdaySchedule = null;
        public NotificationSchedule WednesdaySchedule { get { return _WednesdaySchedule ?? (_WednesdaySchedule = NotificationSchedule.LoadOrNew(WednesdayScheduleID, DayOfWeek.Wednesday)); } }

        NotificationSchedule _ThursdaySchedule = null;
        public NotificationSchedule ThursdaySchedule { get { return _ThursdaySchedule ?? (_ThursdaySchedule = NotificationSchedule.LoadOrNew(ThursdayScheduleID, DayOfWeek.Thursday)); } }

        NotificationSchedule _FridaySchedule = null;
        public NotificationSchedule FridaySchedule { get { return _FridaySchedule ?? (_FridaySchedule = NotificationSchedule.LoadOrNew(FridayScheduleID, DayOfWeek.Friday)); } }

        NotificationSchedule _SaturdaySchedule = null;
        public NotificationSchedule SaturdaySchedule { get { return _SaturdaySchedule ?? (_SaturdaySchedule = NotificationSchedule.LoadOrNew(SaturdayScheduleID, DayOfWeek.Saturday)); } }

        NotificationSchedule _SundaySchedule = null;
        public NotificationSchedule SundaySchedule { get { return _SundaySchedule ?? (_SundaySchedule = NotificationSchedule.LoadOrNew(SundayScheduleID, DayOfWeek.Sunday)); } }

        /// <summary>
        /// DayOfWeek has seven values, so the default branch is reached only for Sunday.
        /// </summary>
        NotificationSchedule ScheduleFor(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Monday: return MondaySchedule;
                case DayOfWeek.Tuesday: return TuesdaySchedule;
                case DayOfWeek.Wednesday: return WednesdaySchedule;
                case DayOfWeek.Thursday: return ThursdaySchedule;
                case DayOfWeek.Friday: return FridaySchedule;
                case DayOfWeek.Saturday: return SaturdaySchedule;
                default: return SundaySchedule;
            }
        }

        /// <summary>Whether the day's schedule lets the alert out at this (local) time.</summary>
        public bool IsInNotificationWindow(DateTime localTime)
        {
            NotificationSchedule schedule = ScheduleFor(localTime.DayOfWeek);
            // Schedules set to SendAlways or AllDay pass without looking at the clock. Any other
            // setting is checked against the FirstTime to SecondTime window, with both ends
            // included.
            switch (schedule.NotificationDaySchedule)
            {
                case eNotificationDaySchedule.SendAlways:
                case eNotificationDaySchedule.AllDay:
                    return true;
            }
            TimeSpan t = localTime.TimeOfDay;
            // When FirstTime is not after SecondTime, the window lies within the day: 09:00 to
            // 17:00 lets 17:00 through and stops 17:01. Otherwise it wraps past midnight: 22:00 to
            // 06:00 lets 23:30 and 05:00 through and stops 12:00. Equal times let only that exact
            // time of day through.
            if (schedule.FirstTime <= schedule.SecondTime)
                return t >= schedule.FirstTime && t <= schedule.SecondTime;
            return t >= schedule.FirstTime || t <= schedule.SecondTime;
        }

        /// <summary>Who is told: devices to control (a control alert) and their settings.</summary>
        public List<NotificationRecipient> NotificationRecipients { get { return NotificationRecipient.LoadByNotificationID(NotificationID); } }

        /// <summary>The sensors the alert watches.</summary>
        public List<Sensor> SensorsThatNotify { get { return SensorNotification.LoadByNotificationID(NotificationID); } }

        /// <summary>
        /// Deletes only the SensorNotification link between this alert and the sensor. The alert's
        /// own SensorID is left as it is, so LoadBySensorID still finds the alert for the sensor
        /// that owns it.
        /// </summary>
        public void RemoveSensor(Sensor sensor)
        {
            Belvador.Data.NotificationAccess.RemoveSensor.Exec(NotificationID, sensor.SensorID);
        }

        #region DB Calls
        /// <summary>Deletes the alert with its sensor links, recipients and day schedules.</summary>
        public override void Delete()
        {
            // Link rows go first, then the seven day schedules, then the alert row itself through
            // base.Delete. Each ScheduleFor call either loads a stored schedule or hands back a
            // new, unsaved one for an unset id.
            Belvador.Data.NotificationAccess.RemoveLinks.Exec(NotificationID);
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                ScheduleFor(day).Delete();
            base.Delete();
        }

        public static Notification Load(long id)
        {
            // Loads by primary key through BaseDBObject.
            return BaseDBObject.Load<Notification>(id);
        }

        /// <summary>The alerts on a sensor (linked to it or made for it).</summary>
        public static List<Notification> LoadBySensorID(long sensorID)
        {
            // Matches both alerts linked to the sensor through SensorNotification and alerts whose
            // own SensorID is the sensor.
            return Belvador.Data.NotificationAccess.LoadBySensorID.Exec(sensorID);
        }

        /// <summary>
        /// Active inactivity alerts whose sensor has not communicated for longer than the alert's minutes
        /// (CompareValue; the sensor's MinimumCommunicationFrequency when empty), past their snooze and
        /// inside their day schedule.
        /// </summary>
        public static List<Notification> LoadNonActivity()
        {
            // UTC is used for the silence and snooze checks, while the day schedule is checked
            // against local time from DateTime.Now.
            DateTime now = DateTime.UtcNow;
            List<Notification> list = new List<Notification>();
            foreach (Notification n in Belvador.Data.NotificationAccess.LoadActiveByClass.Exec((long)eNotificationClass.Inactivity))
            {
                // One sensor query per alert; a missing or inactive sensor drops the alert from
                // the result.
                Sensor s = Sensor.Load(n.SensorID);
                if (s == null || !s.IsActive) continue;
                double minutes = n.CompareValue.ToDouble();
                if (minutes == double.MinValue || minutes <= 0) minutes = s.MinimumCommunicationFrequency;
                // Example: CompareValue "30", last communication at 10:00 UTC, now 10:31 UTC. Then
                // 10:30 < 10:31, so the silence test passes. With LastSent at 09:00 and the
                // 60-minute snooze, 10:00 < 10:31, so the snooze test passes too. The alert is
                // then kept if the local time falls inside its day schedule.
                if (s.LastCommunicationDate.AddMinutes(minutes) < now && n.LastSent.AddMinutes(n.SnoozeDuration) < now && n.IsInNotificationWindow(DateTime.Now))
                    list.Add(n);
            }
            // Nothing is saved here: LastSent keeps its value and the alerts are only returned.
            return list;
        }
        #endregion
    }
}

namespace Belvador.Data
{
    /// <summary>
    /// Each nested class is one named SQLite statement. Its constructor sets the parameter
    /// properties and runs the statement at once, and a static Exec wraps that.
    /// </summary>
    internal class NotificationAccess
    {
        /// <summary>
        /// The LEFT JOIN keeps alerts that have no SensorNotification rows, so the n.SensorID test
        /// can still match them. An alert owned by sensor 7 and linked to sensors 7 and 9 yields
        /// two joined rows for sensor 7, one through each condition. DISTINCT folds those into one.
        /// </summary>
        [DBMethod("Notification_LoadBySensorID")]
        [DBMethodBody(DBMS.SQLite, @"
SELECT DISTINCT n.* FROM Notification n
LEFT JOIN SensorNotification sn ON sn.NotificationID = n.NotificationID
WHERE sn.SensorID = @SensorID OR n.SensorID = @SensorID
ORDER BY n.NotificationID;")]
        internal class LoadBySensorID : BaseDBMethod
        {
            [DBMethodParam("SensorID", typeof(long))]
            public long SensorID { get; private set; }

            public List<Belvador.Notification> Result { get; private set; }

            public LoadBySensorID(long sensorID)
            {
                SensorID = sensorID;
                Result = BaseDBObject.Load<Belvador.Notification>(ToDataTable());
            }

            public static List<Belvador.Notification> Exec(long sensorID)
            {
                return new LoadBySensorID(sensorID).Result;
            }
        }

        /// <summary>
        /// IsActive = 1 compares the boolean column as an integer. The class arrives as a long, so
        /// callers cast the enum, as LoadNonActivity does.
        /// </summary>
        [DBMethod("Notification_LoadActiveByClass")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM Notification WHERE NotificationClass = @NotificationClass AND IsActive = 1 ORDER BY NotificationID;")]
        internal class LoadActiveByClass : BaseDBMethod
        {
            [DBMethodParam("NotificationClass", typeof(long))]
            public long NotificationClass { get; private set; }

            public List<Belvador.Notification> Result { get; private set; }

            public LoadActiveByClass(long notificationClass)
            {
                NotificationClass = notificationClass;
                Result = BaseDBObject.Load<Belvador.Notification>(ToDataTable());
            }

            public static List<Belvador.Notification> Exec(long notificationClass)
            {
                return new LoadActiveByClass(notificationClass).Result;
            }
        }

        /// <summary>
        /// Removes one link row only; the alert and its recipients are untouched.
        /// </summary>
        [DBMethod("Notification_RemoveSensor")]
        [DBMethodBody(DBMS.SQLite, @"DELETE FROM SensorNotification WHERE NotificationID = @NotificationID AND SensorID = @SensorID;")]
        internal class RemoveSensor : BaseDBMethod
        {
            [DBMethodParam("NotificationID", typeof(long))]
            public long NotificationID { get; private set; }

            [DBMethodParam("SensorID", typeof(long))]
            public long SensorID { get; private set; }

            public RemoveSensor(long notificationID, long sensorID)
            {
                NotificationID = notificationID;
                SensorID = sensorID;
                // Execute runs the DELETE without reading rows, after both ids are set.
                Execute();
            }

            public static void Exec(long notificationID, long sensorID)
            {
                new RemoveSensor(notificationID, sensorID);
            }
        }

        /// <summary>
        /// Two DELETE statements in one body clear the alert's sensor links and recipients. The day
        /// schedules are deleted separately by Notification.Delete.
        /// </summary>
        [DBMethod("Notification_RemoveLinks")]
        [DBMethodBody(DBMS.SQLite, @"
DELETE FROM SensorNotification WHERE NotificationID = @NotificationID;
DELETE FROM NotificationRecipient WHERE NotificationID = @NotificationID;")]
        internal class RemoveLinks : BaseDBMethod
        {
            [DBMethodParam("NotificationID", typeof(long))]
            public long NotificationID { get; private set; }

            public RemoveLinks(long notificationID)
            {
                NotificationID = notificationID;
                Execute();
            }

            public static void Exec(long notificationID)
            {
                new RemoveLinks(notificationID);
            }
        }
    }
}
