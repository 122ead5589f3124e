/*
 * Lets the user enter a sensor by hand. The constructors fill the profile, type and power-source
 * lists from their LoadAll calls. Save_Click first enforces a sensor count limit set by the
 * program level, then validates the inputs. It inserts a Sensor with fixed default intervals and,
 * for sensor type 4, a companion Gateway row. After a successful save the user either reopens the
 * form with the same list selections or returns to Welcome. The host must assign DesktopInstance
 * before Save or Cancel is clicked, since both use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Belvador;
using EllaTix;

namespace ZalleDex
{
	/// <summary>
	/// Interaction logic for ManualSensorAdd.xaml
	/// </summary>
	public partial class ManualSensorAdd : UserControl, IMainNavigation
	{
        public Desktop DesktopInstance { get; set; }

        public ManualSensorAdd()
		{
			this.InitializeComponent();

            List<BelvadorApplication> profiles = BelvadorApplication.LoadAll();
            List<SensorType> sensorTypes = SensorType.LoadAll();
            List<PowerSource> powerSources = PowerSource.LoadAll();

            // Profiles are sorted by ApplicationName for display. Types and power sources keep the
            // order LoadAll returns.
            this.uxSensorProfile.ItemsSource = profiles.OrderBy(n => n.ApplicationName);
            this.uxSensorProfile.DisplayMemberPath = "ApplicationName";
            this.uxSensorType.ItemsSource = sensorTypes;
            this.uxSensorType.DisplayMemberPath = "Name";
            this.uxSensorPowerSource.ItemsSource = powerSources;
            this.uxSensorPowerSource.DisplayMemberPath = "Name";

            this.uxSensorFirmwareVersion.Text = string.IsNullOrEmpty(this.uxSensorFirmwareVersion.Text) ? ConfigData.FindValue("DefaultFirmwareVersion"): "1.2";
		}

        /// <summary>
        /// Used only by the add-another path in Save_Click. It repeats the public constructor's
        /// setup, then restores the four previous selections by index. Each index refers to
        /// whatever item sits at that position in the freshly loaded lists.
        /// </summary>
        private ManualSensorAdd(int sensorProfile, int sensorType, int powerSource, int radioBand)
        {
            this.InitializeComponent();

            List<BelvadorApplication> profiles = BelvadorApplication.LoadAll();
            List<SensorType> sensorTypes = SensorType.LoadAll();
            List<PowerSource> powerSources = PowerSource.LoadAll();

            this.uxSensorProfile.ItemsSource = profiles.OrderBy(n => n.ApplicationName);
            this.uxSensorProfile.DisplayMemberPath = "ApplicationName";
            this.uxSensorType.ItemsSource = sensorTypes;
            this.uxSensorType.DisplayMemberPath = "Name";
            this.uxSensorPowerSource.ItemsSource = powerSources;
            this.uxSensorPowerSource.DisplayMemberPath = "Name";

            this.uxSensorFirmwareVersion.Text = string.IsNullOrEmpty(this.uxSensorFirmwareVersion.Text) ? ConfigData.FindValue("DefaultFirmwareVersion") : "1.2";

            this.uxSensorProfile.SelectedIndex = sensorProfile;
            this.uxSensorType.SelectedIndex = sensorType;
            this.uxSensorPowerSource.SelectedIndex = powerSource;
            this.uxSensorRadio.SelectedIndex = radioBand;
        }
 
        private void Save_Click(object sender, RoutedEventArgs e)
        {  
            try
            {
                #region Enforce Max Sensor Limits
                // The limit is checked before any input validation. Free and unknown levels allow
                // 0 sensors, so they are always refused. Basic and Advanced allow 20, and Gold
                // allows 50.
                eProgramLevel level        = Desktop.ProgramLevel();
                int           maxSize;
                string        maxStr;

                switch (level)
                {
                    case eProgramLevel.Free:
                        maxStr = "License key must be entered before you can add sensors";
                        maxSize = 0;
                        break;
                    case eProgramLevel.Basic:
                        maxStr = "20 Sensor limit has been reached, please upgrade your licence";
                        maxSize = 20;
                        break;
                    case eProgramLevel.Advanced:
                        maxStr = "20 Sensor limit has been reached, please upgrade your licence";
                        maxSize = 20;
                        break;
                    case eProgramLevel.Gold:
                        maxStr = "50 Sensor limit has been reached, please delete one or more sensors first";
                        maxSize = 50;
                        break;
                    default:
                        maxStr = "Sensor limit has been reached, please upgrade your licence";
                        maxSize = 0;
                        break;
                }

                //if exceeding sensor limit
                if (DesktopInstance.SensorList.Count >= maxSize)
                {
                    // The comparison is >=, so with a Basic licence and 20 sensors already listed,
                    // the 21st is refused. The reason is logged together with the level and shown
                    // under the profile field.
                    Desktop.Log(maxStr + " Current program level: " + level);
                    this.uxSensorProfileError.Content = maxStr;
                    this.uxSave.IsEnabled             = true;
                    this.uxCancel.IsEnabled           = true;
                    return;
                }
                #endregion
                
            
                // Selections are read with as, so an empty combo box yields null. The checks below
                // report that null instead of throwing.
                BelvadorApplication profile = this.uxSensorProfile.SelectedItem as BelvadorApplication;
                SensorType sType          = this.uxSensorType.SelectedItem as SensorType;
                PowerSource power         = this.uxSensorPowerSource.SelectedItem as PowerSource;
                string band               = this.uxSensorRadio.Text;
                string sID                = this.uxSensorID.Text;
                string name               = this.uxSensorName.Text;
                string version            = this.uxSensorFirmwareVersion.Text;
                bool invalid              = false; //dont do anything unless false

                if (profile == null)
                {
                    this.uxSensorProfileError.Content = "Sensor Profile is Required";
                    invalid = true;
                }
                else
                    this.uxSensorProfileError.Content = " ";

                if (string.IsNullOrEmpty(sID))
                {
                    this.uxSensorIDError.Content = "SensorId is Required";
                    invalid = true;
                }
                else
                    this.uxSensorIDError.Content = " ";

                if (string.IsNullOrEmpty(name))
                {
                    this.uxSensorNameError.Content = "Sensor name is Required";
                    invalid = true;
                }
                else
                    this.uxSensorNameError.Content = " ";

                if (sType == null)
                {
                    this.uxSensorTypeError.Content = "Sensor Type is Required";
                    invalid = true;
                }
                else
                    this.uxSensorTypeError.Content = " ";

                if (string.IsNullOrEmpty(version))
                {
                    this.uxSensorFirmwareVersionError.Content = "Firmware version is Required";
                    invalid = true;
                }
                else
                    this.uxSensorFirmwareVersionError.Content = " ";

                if (power == null)
                {
                    this.uxSensorPowerSourceError.Content = "Power source is Required";
                    invalid = true;
                }
                else
                    this.uxSensorPowerSourceError.Content = " ";

                if (string.IsNullOrEmpty(band))
                {
                    this.uxSensorRadioError.Content = "Radio version is Required";
                    invalid = true;
                }
                else
                    this.uxSensorRadioError.Content = " ";

                int sensorNumber = sID.ToInt();

                // All seven checks have run and set their labels by this point, so every missing
                // field is reported in one pass.
                if (invalid) return;

                // Every manually added sensor gets AccountID 0, CSNetID 1, 120 for both intervals
                // and 245 for minimum communication frequency. It also starts active and sleeping.
                Sensor sensor = new Sensor
                {
                    AccountID                    = 0,
                    SensorID                     = sensorNumber,
                    BelvadorApplicationID          = profile.BelvadorApplicationID,
                    SensorName                   = name,
                    SensorTypeID                 = sType.SensorTypeID,
                    FirmwareVersion              = version,
                    PowerSourceID                = power.PowerSourceID,
                    RadioBand                    = band,
                    LastCommunicationDate        = new DateTime(2099, 1, 1),
                    IsActive                     = true,
                    IsSleeping                   = true,
                    CSNetID                      = 1,
                    ActiveStateInterval          = 120,
                    ReportInterval               = 120,
                    MinimumCommunicationFrequency = 245,
                };

                if (sensor != null)
                {
                    // SetDefaults runs after the initializer values are assigned and before the
                    // insert.
                    sensor.SetDefaults();
                    sensor.ForceInsert();

                    // Type 4 sensors also get a gateway record whose ID is the sensor number plus
                    // 1,000,000,000. For example, sensor 1234 gives gateway 1000001234, with
                    // SensorID pointing back to the sensor and GatewayTypeID fixed at 11. The
                    // sensor row is already inserted here, so if this insert throws, the sensor
                    // stays in the database but is not added to SensorList.
                    if (sensor.SensorTypeID == 4)
                    {
                        Gateway lgw = new Gateway
                        {
                            GatewayID = uxSensorID.Text.ToInt() + 1000000000,
                            Name = uxSensorName.Text,
                            RadioBand = "Wi-Fi",
                            APNFirmwareVersion = uxSensorFirmwareVersion.Text,
                            GatewayFirmwareVersion = uxSensorFirmwareVersion.Text,
                            GatewayTypeID = 11,
                            MacAddress = "",
                            TransmitPower = 14,
                            SensorID = uxSensorID.Text.ToInt(),
                            CSNetID = 1
                        };
                        if (lgw != null)
                        {
                            lgw.CSNetID = 1;
                            lgw.ForceInsert();
                        }
                    }
                }
                
                // Change notifications are enabled, and the sensor joins the shared list, only
                // after the inserts complete without throwing.
                sensor.SuppressPropertyChangedEvent = false;
                DesktopInstance.SensorList.Add(sensor);   

                // Answering Yes opens a new form through the private constructor, carrying over
                // the profile, type, power-source and radio selections.
                if (MessageBox.Show("Do you want to Add another Sensor", "Add Sensor", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    DesktopInstance.SetMainContent(new ManualSensorAdd(uxSensorProfile.SelectedIndex.ToInt(), uxSensorType.SelectedIndex.ToInt(), uxSensorPowerSource.SelectedIndex.ToInt(), uxSensorRadio.SelectedIndex.ToInt()));
                else
                    DesktopInstance.SetMainContent(new Welcome(this.DesktopInstance));
            }
            catch (Exception ex)
            {
                // A duplicate key is recognised by the database error text. A clash on the
                // companion gateway insert also gets this sensor message. Other errors log only
                // the message text, not the full exception.
                if (ex.Message.Contains("PRIMARY KEY must be unique"))
                {
                    MessageBox.Show("Sensor already exists in the database");
                }
                else
                {
                    MessageBox.Show("Error adding sensor to database");
                    Desktop.Log(ex.Message);
                }    
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves without saving and shows Welcome for the same Desktop.
            this.DesktopInstance.SetMainContent(new Welcome(this.DesktopInstance));
        }
    }

}
