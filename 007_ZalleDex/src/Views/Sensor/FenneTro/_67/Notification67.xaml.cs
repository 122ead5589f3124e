/*
 * Edits one notification's compare direction, its compare value and the unit that value is shown
 * in. CompareValue converts between the stored number and the text box using _Scale. _Scale is
 * stored by Scale's setter and refreshed from the combo box whenever Scale is read, so the
 * conversion follows whichever unit was last set or read. Page_Load fills the unit combo box from
 * the notification scale list and selects the stored _Scale.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._67
{
    /// <summary>
    /// Interaction logic for Notification67.xaml
    /// </summary>
    public partial class Notification67 : UserControl, IApplicationControlBase, IHasScale
    {
        string valcompare = "0";
        public Notification67()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The combo box holds only two states: index 0 reads back as Low and any other index as
        /// High. Setting LowRecovery or HighRecovery selects the same item as Low or High. Change
        /// or any other value selects index 0, so it reads back as Low.
        /// </summary>
        public Belvador.eCompareType CompareType
        {
            get { return (uxCompareType.SelectedIndex == 0 ? Belvador.eCompareType.Low : Belvador.eCompareType.High); }
            set
            {
                switch (value)
                {
                    case Belvador.eCompareType.Low:
                    case Belvador.eCompareType.LowRecovery:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case Belvador.eCompareType.High:
                    case Belvador.eCompareType.HighRecovery:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    case Belvador.eCompareType.Change:
                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        private string _Scale;
        /// <summary>
        /// Reading Scale copies the combo box's selected value into _Scale and throws if nothing is
        /// selected. Setting it only stores the value, which Page_Load later selects in the combo
        /// box.
        /// </summary>
        public string Scale
        {
            get { 
                _Scale = uxLabelType.SelectedValue.ToString();
                return _Scale; }
            set { _Scale = value; }
        }

        /// <summary>
        /// Turns the text box value back into the stored number by dividing by the unit's factor,
        /// and non-numeric text counts as 0. For example "1.00" with Meter gives 1 / 0.001, shown
        /// as "1,000.00" because N2 with the invariant culture adds group separators and two
        /// decimals. Millimeter and unknown units pass the number through.
        /// </summary>
        public string CompareValue
        {
            get
            {
                    double value = uxCompareValue.Text.ToDouble();
                    if (value == Double.MinValue) value = 0;
                    string CompareValue = string.Empty;

                    switch (_Scale)
                    {
                        case "Centimeter":
                            CompareValue = ((double)(value / 0.1)).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Meter":
                            CompareValue = ((double)(value / 0.001)).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Inch":
                            CompareValue = ((double)(value / 0.0393701)).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Foot":
                            CompareValue = ((double)(value / 0.00328084)).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Yard":
                            CompareValue = ((double)(value / 0.00109361)).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "Millimeter":
                            CompareValue = (value.ToString("N2", System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        default:
                            CompareValue = (value.ToString("N2", System.Globalization.CultureInfo.InvariantCulture));
                            break;
                    }

                    return CompareValue;
            }
           
            set
            {
                // Multiplies the stored number by the factor for _Scale before display, the
                // inverse of the getter. For example 250 with Centimeter shows "25.00", and with
                // Yard 250 * 0.00109361 shows "0.27".
                double CompareValueInCentimeter = value.ToDouble();
                if (CompareValueInCentimeter == Double.MinValue) CompareValueInCentimeter = 0;

                String CompareValue = string.Empty;

                switch (_Scale)
                {
                    case "Centimeter":
                        CompareValue = ((double)(CompareValueInCentimeter * 0.1)).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "Meter":
                        CompareValue = ((double)(CompareValueInCentimeter * 0.001)).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "Inch":
                        CompareValue = ((double)(CompareValueInCentimeter * 0.0393701)).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "Foot":
                        CompareValue = ((double)(CompareValueInCentimeter * 0.00328084)).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "Yard":
                        CompareValue = ((double)(CompareValueInCentimeter * 0.00109361)).ToString("N2", System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "Millimeter":
                        CompareValue = (CompareValueInCentimeter.ToString("N2", System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    default:
                        CompareValue = (CompareValueInCentimeter.ToString("N2", System.Globalization.CultureInfo.InvariantCulture));
                        break;
                }

                uxCompareValue.Text = CompareValue;
            }
        }

        public string CompareLabel
        {
            // Throws if the label has no content, since Content is converted with ToString.
            get { return uxLabel.Content.ToString(); }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // The dictionary returned by NotificationScaleValues replaces the empty one. Each
            // entry becomes one ComboboxPairs built from its value and then its key, and the combo
            // box shows Display while selecting by Values.
            Dictionary<string, string> nScale = new Dictionary<string, string>();
            nScale = Belvador.Ultrasonic.NotificationScaleValues();
            List<ComboboxPairs> mSample = new List<ComboboxPairs>();

            foreach (KeyValuePair<string, string> pair in nScale)
            {
                mSample.Add(new ComboboxPairs(pair.Value, pair.Key));
            }

            uxLabelType.DisplayMemberPath = "Display";
            uxLabelType.SelectedValuePath = "Values";
            uxLabelType.ItemsSource = mSample;
            // Selects whatever Scale was set to before loading; if no item's Values matches,
            // nothing is selected and reading Scale would then throw.
            uxLabelType.SelectedValue = _Scale;
        }
    }
}
