/*
 * Edits one threshold notification: a compare direction, a scale and a compare value. Page_Load
 * fills the scale list from the pressure scale dictionary and selects the scale held in _Scale.
 * CompareValue converts between a PSI-based number and the shown text using _Scale. The scale must
 * therefore be set, through the Scale setter or by reading Scale, before CompareValue is used.
 * Reading Scale overwrites _Scale with the list selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._79
{
    /// <summary>
    /// Interaction logic for Notification79.xaml
    /// </summary>
    public partial class Notification79 : UserControl, IApplicationControlBase, IHasScale
    {
        /// <summary>
        /// Holds the scale last set or read; both CompareValue accessors choose their factor from
        /// it.
        /// </summary>
        string _Scale;

        #region Constructors

        /// <summary>
        /// Builds a new pressure notification control
        /// </summary>
        public Notification79()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the selected Comparison Type
        /// </summary>
        public Belvador.eCompareType CompareType
        {
            get
            {
                // Index 0 reads as the maximum threshold; any other index reads as the minimum
                // threshold.
                return this.uxCompareType.SelectedIndex == 0 ? eCompareType.MaxValueNotificationThreshold : eCompareType.MinValueNotificationThreshold;
            }
            set
            {
                // The threshold and hysteresis values of a direction share one index; NoCompare
                // and unknown values fall back to index 0.
                switch (value)
                {
                    case eCompareType.MaxValueNotificationThreshold:
                    case eCompareType.MaxValueNotificationHysteresis:
                        this.uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.MinValueNotificationThreshold:
                    case eCompareType.MinValueNotificationHysteresis:
                        this.uxCompareType.SelectedIndex = 1;
                        break;
                    case eCompareType.NoCompare:
                    default:
                        this.uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or Sets the Scale for this notification [PSI, atm, bar, kPA, Torr]
        /// </summary>
        public string Scale
        {
            get 
            {
                // Reading replaces _Scale with the list's selected value, so a scale that was set
                // but not selected is lost on read.
                _Scale = this.uxLabelType.SelectedValue.ToString();
                return _Scale; 
            }
            set { _Scale = value; }
        }

        /// <summary>
        /// Gets or sets the comparison value for this notification.
        /// </summary>
        public string CompareValue
        {
            get 
            { 
                double value = this.uxCompareValue.Text.ToDouble();
                if (value == double.MinValue) value = 0;
                string ret = string.Empty;
                
                // Divides the shown value by the scale's factor, so 68.9 in kPA gives 10; PSI and
                // unknown scales pass the value through unchanged.
                switch (_Scale)
                {
                    case "PSI":
                        ret = value.ToString();
                        break;
                    case "atm":
                        ret = (value / 0.068).ToString();
                        break;
                    case "bar":
                        ret = (value / 0.0689).ToString();
                        break;
                    case "kPA":
                        ret = (value / 6.89).ToString();
                        break;
                    case "Torr":
                        ret = (value / 51.71).ToString();
                        break;
                    default:
                        ret = value.ToString();
                        break;
                }
                return ret; 
            }
            set 
            {
                // Multiplies by the same factors the getter divides by and formats with two
                // decimals in invariant culture, so 10 in kPA shows 68.90 and 1000 in PSI shows
                // 1,000.00.
                double number = value.ToDouble();
                if (number == double.MinValue)
                    number = 0;
				string val = string.Empty;
				switch (_Scale) {
					case "PSI":
						val = (number).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
					    break;
					case "atm":
						val = (number * 0.068).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
					    break;
					case "bar":
						val = (number * 0.0689).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
					    break;
					case "kPA":
						val = (number * 6.89).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
					    break;
					case "Torr":
						val = (number * 51.71).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
					    break;
					default:
						val = number.ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
					    break;
				}



                this.uxCompareValue.Text = val;
            }
        }

        /// <summary>
        /// Gets the currently displayed status of this notification
        /// </summary>
        public string CompareLabel
        {
            get { return this.uxLabel.Content.ToString(); ; }
        }

        #endregion


        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Each dictionary entry becomes a ComboboxPairs item built with the entry's value
            // first and its key second.
            Dictionary<string, string> items  = Belvador.PressureNPSI.MeasurementScaleValue();
            List<ComboboxPairs> pairs = new List<ComboboxPairs>();
                    
            foreach (KeyValuePair<string, string> i in items) {
                pairs.Add(new ComboboxPairs(i.Value, i.Key));
                
            }
            // The display and value paths are set before ItemsSource so the list binds to those
            // members from the start.
            uxLabelType.DisplayMemberPath = "Display";
            uxLabelType.SelectedValuePath = "Values";

            uxLabelType.ItemsSource = pairs;
            

            // The selection only takes effect if _Scale matches one of the items' Values.
            uxLabelType.SelectedValue = _Scale;
        }

       
    }
}
