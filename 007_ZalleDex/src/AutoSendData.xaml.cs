/*
 * Collects settings for automatic report files: which raw-data columns to include, a destination
 * folder and a base file name. Each column checkbox handler adds or removes its column key in the
 * static dictionary dic, which every instance shares and which isAutoSendDataSetup reads. The
 * folder and name are stored in ConfigData under ReportFilePath and ReportFileName. Loading fills
 * the text boxes from those values, and saving writes them back with the current date appended to
 * the name. isAutoSendDataSetup reports setup as complete only when both values exist and the
 * dictionary holds at least three keys, and then returns a copy of the dictionary. Unloading the
 * control raises FormClose.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Belvador;

namespace ZalleDex
{
    public partial class AutoSendData : UserControl, IDesktopInstance
    {
        #region RawData CheckBoxes Dictionary
        /// <summary>
        /// Keys are column names, and a present key means the column is selected. The dictionary is
        /// static, so selections persist across instances of the control. Nothing in this class
        /// clears it; only the checkbox handlers below change it.
        /// </summary>
        public static Dictionary<string,string> dic = new Dictionary<string, string>();
        #endregion
        public AutoSendData()
        {
            InitializeComponent();
        }

        #region Check Boxes
        /// <summary>
        /// Shows the suffix that save_Click will append and restores the stored folder and name. A
        /// blank stored value leaves its text box unchanged.
        /// </summary>
        private void Page_loaded(object sender, RoutedEventArgs e)
        {
            // Day and month are not zero-padded, so the suffix has the form _d_m_yyyy.csv. This is
            // the same shape that save_Click builds and that the pattern below strips.
            string date = "_" + DateTime.Now.Day + "_" + DateTime.Now.Month + "_" + DateTime.Now.Year + ".csv";
            lbl4FileNameEnding.Text = date;
            // the stored name ends with the date it was saved on (_d_m_y.csv); the box holds the name without it
            if (!string.IsNullOrWhiteSpace(ConfigData.FindValue("ReportFileName"))) uxFileName.Text = System.Text.RegularExpressions.Regex.Replace(ConfigData.FindValue("ReportFileName"), @"_\d+_\d+_\d+\.csv$", "");
            if (!string.IsNullOrWhiteSpace(ConfigData.FindValue("ReportFilePath"))) uxFilePath.Text = ConfigData.FindValue("ReportFilePath");
        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            OnFormClose();
        }
        /// <summary>
        /// Each Checked handler removes any existing key before adding it, because Dictionary.Add
        /// throws on a duplicate key. Checking twice therefore leaves one entry with value true.
        /// Each NotChecked handler removes the key.
        /// </summary>
        private void Date_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Date")) dic.Remove("Date");
            dic.Add("Date", "true");
        }
        private void Date_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Date")) dic.Remove("Date");
        }
        private void GatewayID_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("GatewayID")) dic.Remove("GatewayID");
            dic.Add("GatewayID", "true");
        }
        private void GatewayID_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("GatewayID")) dic.Remove("GatewayID");
        }
        private void SensorID_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("SensorID")) dic.Remove("SensorID");
            dic.Add("SensorID", "true");
        }
        /// <summary>
        /// Unlike the other NotChecked handlers, this one keeps the key with value false. SensorID
        /// therefore stays in the dictionary and still counts toward the three-key minimum in
        /// isAutoSendDataSetup.
        /// </summary>
        private void SensorID_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("SensorID")) dic.Remove("SensorID");
            dic.Add("SensorID", "false");
        }
        private void Sensor_State_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Sensor_State")) dic.Remove("Sensor_State");
            dic.Add("Sensor_State", "true");
        }
        private void Sensor_State_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Sensor_State")) dic.Remove("Sensor_State");
        }
        private void Data_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Data")) dic.Remove("Data");
            dic.Add("Data", "true");
        }
        private void Data_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Data")) dic.Remove("Data");
        }
        private void Plot_Value_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Plot_Value")) dic.Remove("Plot_Value");
            dic.Add("Plot_Value", "true");
        }
        private void Plot_Value_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Plot_Value")) dic.Remove("Plot_Value");
        }
        private void Text_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Text")) dic.Remove("Text");
            dic.Add("Text", "true");
        }
        private void Text_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Text")) dic.Remove("Text");
        }
        private void Alert_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Alert")) dic.Remove("Alert");
            dic.Add("Alert", "true");
        }
        private void Alert_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Alert")) dic.Remove("Alert");
        }
        private void Signal_Strength_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Signal_Strength")) dic.Remove("Signal_Strength");
            dic.Add("Signal_Strength", "true");
        }
        private void Signal_Strength_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Signal_Strength")) dic.Remove("Signal_Strength");
        }
        private void Voltage_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Voltage")) dic.Remove("Voltage");
            dic.Add("Voltage", "true");
        }
        private void Voltage_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Voltage")) dic.Remove("Voltage");
        }
        private void Battery_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Battery")) dic.Remove("Battery");
            dic.Add("Battery", "true");
        }
        private void Battery_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Battery")) dic.Remove("Battery");
        }
        private void Special_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Special")) dic.Remove("Special");
            dic.Add("Special", "true");
        }
        private void Special_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Special")) dic.Remove("Special");
        }
        /// <summary>
        /// The Sensor_Name box stores its selection under the key Sensor, not Sensor_Name.
        /// </summary>
        private void Sensor_Name_Checked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Sensor")) dic.Remove("Sensor");
            dic.Add("Sensor", "true");
        }
        private void Sensor_Name_NotChecked(object sender, RoutedEventArgs e)
        {
            if (dic.ContainsKey("Sensor")) dic.Remove("Sensor");
        }
        #endregion

        #region _IDesktopInstance
        public Desktop DesktopInstance { get; set; }
        #endregion

        /// <summary>
        /// Failures are signalled by throwing inside the try. Every failure becomes a false return
        /// with empty strings and a null dictionary, and the exception messages are discarded. On
        /// success, FileName is the stored name, so it carries the date suffix from the last save
        /// rather than today's date.
        /// </summary>
        public static bool isAutoSendDataSetup(out string FilePath, out string FileName, out Dictionary<string, string> dic1)
        {
            try
            {
                dic1 = new Dictionary<string, string>();
                if (string.IsNullOrWhiteSpace(ConfigData.FindValue("ReportFilePath"))) throw new Exception("FullPath is empty.");
                if (string.IsNullOrWhiteSpace(ConfigData.FindValue("ReportFileName"))) throw new Exception("FullName is empty.");
                // Counts keys, not true values, so an unchecked SensorID still counts. Two
                // selected columns, for example, give false.
                if (dic.Keys.Count < 3) throw new Exception("Dictionary is empty.");
                FilePath = ConfigData.FindValue("ReportFilePath");
                FileName = ConfigData.FindValue("ReportFileName");
                // Copies the entries into a new dictionary so that later checkbox changes to the
                // shared dic do not alter what the caller received.
                foreach (KeyValuePair<string, string> itm in dic)
                {
                    dic1.Add(itm.Key, itm.Value);
                }
                return true;
            }
            catch
            {
                FilePath = string.Empty;
                FileName = string.Empty;
                dic1 = null;
                return false;
            }
            
        }

        private string fp;
        private string fn;

        private static string fPath;
        private static string fName;

        /// <summary>
        /// Writes the folder and the dated file name into ConfigData, reusing existing entries or
        /// creating new ones, then shows the outcome in uxSaveSuccessFail. The path is saved before
        /// the name, so an exception while saving the name leaves the new path stored.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            ConfigData FNCFG = ConfigData.Find("ReportFileName");
            ConfigData FNPF = ConfigData.Find("ReportFilePath");

            if (FNCFG == null) FNCFG = new ConfigData();
            if (FNPF == null) FNPF = new ConfigData();

            try
            {
                fp = uxFilePath.Text;
                // The typed name gets today's suffix here. Page_loaded strips the suffix again, so
                // the box shows only the base name.
                fn = uxFileName.Text + "_" + DateTime.Now.Day + "_" + (DateTime.Now.Month) + "_" + DateTime.Now.Year + ".csv";

                #region Save FilePath Data
                FNPF.Key = "ReportFilePath";
                FNPF.Value = fp;
                FNPF.Save();
                fPath = fp;
                #endregion

                #region Save FileName Data
                FNCFG.Key = "ReportFileName";
                FNCFG.Value = fn;
                FNCFG.Save();
                fName = fn;
                #endregion

                uxSaveSuccessFail.Dispatcher.Invoke((Action)(() =>
                {
                    uxSaveSuccessFail.Content = "Success";
                }));
            }
            catch
            {
                uxSaveSuccessFail.Dispatcher.Invoke((Action)(() =>
                {
                    uxSaveSuccessFail.Foreground = Brushes.Red;

                    uxSaveSuccessFail.Content = "Failed";
                }));
            }
        }

        /// <summary>
        /// Uses the Windows Forms folder dialog. The chosen folder reaches the text box only when
        /// the user presses OK, and it is not stored until Save is clicked.
        /// </summary>
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog browse = new System.Windows.Forms.FolderBrowserDialog();
            browse.ShowNewFolderButton = true;
            if (browse.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                uxFilePath.Text = browse.SelectedPath;
        }

        #region _IMainNavigation

        //the view passes up our desired action
        private EventHandler m_handler;

        /// <summary>
        /// Adds and removes handlers without a lock. Each pass builds a new delegate from the value
        /// it read, and CompareExchange installs it only if m_handler still holds that value.
        /// Otherwise the loop retries with the newer value.
        /// </summary>
        public event EventHandler FormClose
        {
            add
            {
                EventHandler handler = m_handler;
                EventHandler comparand;

                do
                {
                    comparand = handler;
                    EventHandler handler2 = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange(ref m_handler, handler2, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                EventHandler handler = m_handler;
                EventHandler comparand;

                do
                {
                    comparand = handler;
                    EventHandler handler2 = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange(ref m_handler, handler2, comparand);
                }
                while (handler != comparand);
            }
        }
        /// <summary>
        /// Raises FormClose with this control as sender. Nothing happens when no handler is
        /// attached.
        /// </summary>
        private void OnFormClose()
        {
            if (m_handler != null) m_handler(this, new EventArgs());
        }


        #endregion
    }
}
