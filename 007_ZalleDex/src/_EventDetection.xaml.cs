/*
 * Fills the event-detection drop-down for the bound sensor with its trigger choices and selects
 * the sensor's current detection type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.ComponentModel;

namespace ZalleDex
{
    public partial class _EventDetection : UserControl, ISensor
    {
        public _EventDetection()
        {
            InitializeComponent();
        }

        public Sensor Sensor
        {
            get { return DataContext as Sensor; }
            set { DataContext = value; }
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                
                string aware = string.Empty;
                string notaware = string.Empty;
                string both = string.Empty;

                // Fills the aware and not-aware captions by reference from the sensor's profile
                // settings.
                BelvadorApplicationBase.ProfileSettingsForTriggeredUI(Sensor, ref aware, ref notaware);

                Dictionary<int, string> values = new Dictionary<int, string>();
                values.Add(0, aware);
                values.Add(1, notaware);                

                if (new Version(Sensor.FirmwareVersion) > new Version("2.2.0.0") || (Sensor.SensorTypeID == 4 && new Version(Sensor.FirmwareVersion) > new Version("1.1.2.2")))
                {
                    values.Add(2, "On Change");
                }

                uxEventDropDown.ItemsSource = values;
                uxEventDropDown.DisplayMemberPath = "Value";
                uxEventDropDown.SelectedValuePath = "Key";
                // Keys 0 to 2 are added in position order, so the index matches the key. An unset
                // type (int.MinValue) falls back to 0, the aware entry.
                uxEventDropDown.SelectedIndex = (Sensor.EventDetectionType == int.MinValue ? 0 : Sensor.EventDetectionType);
            }
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_EventDetection), new UIPropertyMetadata(null));
    }
}
