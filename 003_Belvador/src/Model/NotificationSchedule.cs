/*
 * Maps one day of an alert's schedule. It lets Notification get a usable schedule even when none
 * is stored: LoadOrNew loads by id, or builds an unsaved object set to the requested day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// One day of an alert's schedule: all day, or between the first and second time.
    /// </summary>
    [DBClass("NotificationSchedule")]
    public class NotificationSchedule : BaseDBObject
    {
        #region Variables
        long _NotificationScheduleID = long.MinValue;
        [DBProp("NotificationScheduleID", IsPrimaryKey = true)]
        public long NotificationScheduleID { get { return _NotificationScheduleID; } set { _NotificationScheduleID = value; } }

        DayOfWeek _DayofWeek = DayOfWeek.Sunday;
        [DBProp("DayofWeek")]
        public DayOfWeek DayofWeek { get { return _DayofWeek; } set { _DayofWeek = value; } }

        /// <summary>
        /// Times of day. Notification.IsInNotificationWindow treats a SecondTime earlier than
        /// FirstTime as a window that crosses midnight.
        /// </summary>
        TimeSpan _FirstTime = TimeSpan.Zero;
        [DBProp("FirstTime")]
        public TimeSpan FirstTime { get { return _FirstTime; } set { _FirstTime = value; } }

        TimeSpan _SecondTime = TimeSpan.Zero;
        [DBProp("SecondTime")]
        public TimeSpan SecondTime { get { return _SecondTime; } set { _SecondTime = value; } }

        /// <summary>
        /// SendAlways by default, so an unsaved schedule from LoadOrNew lets the alert out at any
        /// hour.
        /// </summary>
        eNotificationDaySchedule _NotificationDaySchedule = eNotificationDaySchedule.SendAlways;
        [DBProp("NotificationDaySchedule")]
        public eNotificationDaySchedule NotificationDaySchedule { get { return _NotificationDaySchedule; } set { _NotificationDaySchedule = value; } }
        #endregion

        internal static NotificationSchedule LoadOrNew(long id, DayOfWeek day)
        {
            // long.MinValue skips the query. When Load returns null for a stored id, the result is
            // also a new object, whose NotificationScheduleID stays long.MinValue.
            NotificationSchedule s = id == long.MinValue ? null : BaseDBObject.Load<NotificationSchedule>(id);
            return s ?? new NotificationSchedule() { DayofWeek = day };
        }
    }
}
