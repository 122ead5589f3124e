/*
 * Notification window for one sensor alert. The constructor fills the labels with prefixed sensor,
 * reading and text values, stamps the current time and sets the window icon; the OK button closes
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for Alert.xaml
    /// </summary>
    public partial class Alert : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
		#region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Alert(string title, string sensorName, string text, string reading, Uri iconPath)
        {
            InitializeComponent();
            this.Title = title;
            this.uxSensor.Content = "Sensor: " + sensorName;
            // The time is taken when the window is built, not passed in, and is formatted with the
            // thread's culture.
            this.uxDate.Content = "When: " + DateTime.Now.ToString();
            this.uxText.Content = text;
            this.uxReading.Content = "Reading: " + reading;
            this.Icon = BitmapFrame.Create(iconPath);
            // Focus goes to OK after all content is set, so the keyboard can dismiss the alert
            // straight away.
            this.uxOK.Focus();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// OK button click. Close this window.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
		#endregion
    }
}
