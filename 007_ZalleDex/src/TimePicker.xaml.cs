/*
 * Lets the user pick a time of day in quarter hours from hour, minute and AM/PM lists; setting
 * Time updates the lists, and any list change rebuilds the stored value.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for TimePicker.xaml
    /// </summary>
    public partial class TimePicker : UserControl
    {
        public TimePicker()
        {
            InitializeComponent();

            uxHour.SelectionChanged += TimeChanged;
            uxMinute.SelectionChanged += TimeChanged;
            uxAMPM.SelectionChanged += TimeChanged;
        }

        private TimeSpan _time;
        public TimeSpan Time
        {
            get 
            {
                // TimeSpan.MinValue is treated as midnight.
                if (_time == TimeSpan.MinValue)
                    _time = new TimeSpan(0);

                return _time; 
            }
            set 
            {
                // The value is wrapped into 0 to 24 hours, e.g. -1h becomes 23h and 25h30m becomes
                // 1h30m.
                if (value == TimeSpan.MinValue)
                    value = new TimeSpan(0);

                while (value.TotalHours < 0) value = value.Add(new TimeSpan(24, 0, 0));
                while (value.TotalHours >= 24) value = value.Subtract(new TimeSpan(24, 0, 0));


                _time = value;

                // The lists are updated later through BeginInvoke, while _time is stored at once;
                // the list changes then fire TimeChanged.
                Dispatcher.BeginInvoke(new Action(() => {
                    uxAMPM.SelectedIndex = (value.Hours > 11) ? 1 : 0;
                    // Index 0 shows "12", so hour 0 shows 12 AM and hour 12 shows 12 PM; 23h gives
                    // index 11 with PM.
                    uxHour.SelectedIndex = (value.Hours < 12) ? value.Hours : (value.Hours - 12 < 12) ? value.Hours - 12 : 0;
                    // Minutes are truncated to quarters: 7 minutes selects "00".
                    uxMinute.SelectedIndex = value.Minutes / 15;
                }));
            }
        }


        /// <summary>
        /// The picked time of day on today's date (the date-and-time form some screens read).
        /// </summary>
        public DateTime DateTimeValue
        {
            get { return DateTime.Today.Add(Time); }
        }

        private void TimeChanged(object sender, SelectionChangedEventArgs e)
        {
            // Before every list has a selection, SelectedIndex is -1, which can make hour or
            // minutes negative.
            int hour = (uxAMPM.SelectedIndex == 0) ? uxHour.SelectedIndex : uxHour.SelectedIndex + 12;
            int min = uxMinute.SelectedIndex * 15;

            _time = new TimeSpan(hour, min, 0);

        }
    }
}
