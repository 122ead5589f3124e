/*
 * Shows and saves two application settings kept in ConfigData: the FirstTimer value and the
 * DesktopAlertsOff flag. The constructor fills the text box and the check box from the stored
 * values. Save_Click validates and writes FirstTimer, then reloads sensors and returns to the
 * Welcome view through the host Desktop. Each alert handler writes the flag as soon as it runs.
 * DesktopInstance must be assigned before Save or Cancel run, since both navigate through it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Administration
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl, IMainNavigation, IDesktopInstance
    {
        private Desktop _DesktopInstance;

        public Settings()
        {
            InitializeComponent();
            uxTimer.Text = Belvador.ConfigData.FindValue("FirstTimer");
            uxChkAlert.IsChecked = Belvador.ConfigData.FindValue("DesktopAlertsOff").ToBool();
            uxChkAlertError.Content = "";
        }
        public Desktop DesktopInstance { get { return _DesktopInstance; } set { _DesktopInstance = value; } }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            double result = 0;
            // Only a positive number passes: "2.5" is accepted and saved exactly as typed, while
            // "0", "-5" or "abc" show the error label instead.
            if (double.TryParse(uxTimer.Text, out result) && result > 0)
            {
                ConfigData cd = ConfigData.Find("FirstTimer");
                cd.Value = uxTimer.Text;
                cd.Save();

                Dispatcher.Invoke((Action)(() =>
                {
                    Content = "Success!";
                    // The new value is also copied into the Desktop's shared themeDict before
                    // sensors are reloaded, so the desktop's in-memory copy matches the saved
                    // value when the Welcome view opens.
                    ZalleDex.Desktop.themeDict["FirstTimer"] = cd.Value;
                    DesktopInstance.LoadSensors();
                    DesktopInstance.SetMainContent(new Welcome(DesktopInstance));
                })); 
            }
            else this.Dispatcher.Invoke((Action)(() =>
            {
                uxTimerSaveError.Content = "Sensor Limit needs to be a positive number";
            }));

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DesktopInstance.SetMainContent(new Welcome(DesktopInstance));
        }

        private void Alerts_Off(object sender, RoutedEventArgs e)
        {
            try
            {
                ConfigData cd = ConfigData.Find("DesktopAlertsOff");
                // Writes the flag as the text "true", which the constructor reads back with
                // ToBool; a failure from Find or Save only changes the status label.
                cd.Value = "true";
                cd.Save();
                uxChkAlertError.Content = "Success! Desktop alerts are now off.";
            }
            catch (Exception ex)
            {
                uxChkAlertError.Content = "Failed to save.";
            }
        }
        private void Alerts_On(object sender, RoutedEventArgs e)
        {
            try
            {
                ConfigData cd = ConfigData.Find("DesktopAlertsOff");
                cd.Value = "false";
                cd.Save();
                uxChkAlertError.Content = "Success! Desktop alerts are now on.";
            }
            catch (Exception ex)
            {
                uxChkAlertError.Content = "Failed to save.";
            }
        }
    }
}
