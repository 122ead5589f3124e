/*
 * Edits the pulse counter's edge, debounce seconds and accumulate switch, reading them from the
 * shared Sensor on load; the owning page reads the controls back on save. The combo items are
 * added in the constructor so that load can select them by index. A focus-loss check keeps the
 * debounce text within 1 to 30.
 */
using System;
using System.Windows;
using System.Windows.Media;

using EllaTix;

namespace ZalleDex
{
    public partial class _CalVal1Through4 : ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_CalVal1Through4), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            get => this.DataContext as Belvador.Sensor; set => this.DataContext = value;
        }

        public _CalVal1Through4()
        {
            InitializeComponent();
            
            // Item order fixes the index mapping: 0 is positive edge and 1 is negative edge. Both
            // load and the page's save rely on this order.
            uxCalVal1cmbobx.Items.Add("Positive Edge");
            uxCalVal1cmbobx.Items.Add("Negative Edge");
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Any Calibration1 below 1, including negative values, selects Positive Edge.
            uxCalVal1cmbobx.SelectedIndex = (Sensor.Calibration1 < 1) ? 0 : 1;

            // 0 and Int64.MaxValue both count as off. Any other value shows as "1" and switches
            // the toggle on, so a stored 7 displays as 1.
            uxcalVal4txtbx.Text = (Sensor.Calibration4 != Int64.MaxValue && Sensor.Calibration4 != 0) ? "1" : "0";
            uxCalval4ChkBx.IsChecked = (uxcalVal4txtbx.Text == "0" ? false : true);

            uxCalVal2txtbx.Text = Sensor.Calibration2.ToString();

            // Uses the same off rule as Calibration4, applied to the accumulate toggle.
            uxCalval3ChkBx.IsChecked = (Sensor.Calibration3 == 0 || Sensor.Calibration3 == Int64.MaxValue) ? false : true;
            uxinactivtyhelp.ToolTip = String.Format("Seconds to wait for confirming positive reading after pulse initially detected. (Debouncing). " +
                                                    $"{Environment.NewLine} " +
                                                    $"{Environment.NewLine}" +
                                                    $"Recommended 50% of minimum pulse width of input signal.");

            uxAccumulateHelp.ToolTip = String.Format($"Default: On " +
                                                    $"{Environment.NewLine} " +
                                                    $"{Environment.NewLine}" +
                                                    $"Standard operation reports the number of pulses detected between heartbeats." +
                                                    $"{Environment.NewLine}" +
                                                    $"Accumulate on will accumulate the readings heartbeat after heartbeat." +
                                                    $"{Environment.NewLine}" +
                                                    $"Accumulation rolls over at 4294967295 (2^64 or 0xFFFFFFFF).");

        }

        /// <summary>
        /// Runs when the debounce box loses focus. Text containing any letter or punctuation resets
        /// to 1; otherwise the number is clamped into 1..30. A red label explains each change. A
        /// hyphen counts as punctuation, so "-5" resets to 1 with the punctuation message, and so
        /// does "2.5".
        /// </summary>
        private void uxCalVal2txtbx_LostFocus(object sender, RoutedEventArgs e)
        {
            char[] tmpChar;
            tmpChar = uxCalVal2txtbx.Text.ToCharArray();
            bool hasLetter = false;
            bool hasPunctuation = false;

            for (int i = 0; i < tmpChar.Length; i++)
            {
                if (Char.IsLetter(tmpChar[i]))
                {
                    hasLetter = true;
                }
                else if (Char.IsPunctuation(tmpChar[i]))
                {
                    hasPunctuation = true;
                }
            }
            // Letters are reported before punctuation, so "a." shows only the letter message.
            if (hasLetter)
            {
                uxCalVal2txtbx.Text = "1";
                uxlabelCalval2Validation.Dispatcher.Invoke(new Action(() =>
                {
                    uxlabelCalval2Validation.Foreground = Brushes.Red;
                    uxlabelCalval2Validation.Content = "This field can not contain letters";

                }));
                return;
            }

            if (hasPunctuation)
            {
                uxCalVal2txtbx.Text = "1";
                uxlabelCalval2Validation.Dispatcher.Invoke(new Action(() =>
                {
                    uxlabelCalval2Validation.Foreground = Brushes.Red;
                    uxlabelCalval2Validation.Content = "This field does not allow for punctuations of any kind.";
                }));
                return;
            }

            // Reached only when no letter or punctuation was found. For example, "0" becomes 1 and
            // "45" becomes 30.
            if (uxCalVal2txtbx.Text.ToLong() < 1)
            {
                uxCalVal2txtbx.Text = "1";
                uxlabelCalval2Validation.Dispatcher.Invoke(new Action(() =>
                {
                    uxlabelCalval2Validation.Foreground = Brushes.Red;

                    uxlabelCalval2Validation.Content = "This field can not be below 1.";
                }));



            }
            else if (uxCalVal2txtbx.Text.ToLong() > 30)
            {
                uxCalVal2txtbx.Text = "30";
                uxlabelCalval2Validation.Dispatcher.Invoke(new Action(() =>
                {
                    uxlabelCalval2Validation.Foreground = Brushes.Red;
                    uxlabelCalval2Validation.Content = "This field can not be above 30.";
                }));

            }
            else
            {
                // A value inside the range clears any earlier warning.
                uxlabelCalval2Validation.Content = "";
                uxlabelCalval2Validation.Dispatcher.Invoke(new Action(() =>
                {
                    uxlabelCalval2Validation.Content = "";
                }));

            }
        }
    }

}
