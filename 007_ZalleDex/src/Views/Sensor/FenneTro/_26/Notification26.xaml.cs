/*
 * Edits a notification threshold as a comparison direction, a number and a unit scale;
 * CompareValue exchanges inches while the text box shows the unit picked in uxScale. Page_Load
 * fills that combo from LiquidLevel.NotificationScaleValues and normalizes Scale to "I" or "C",
 * and the selection handler keeps Scale in step afterward. Scale must be settled before
 * CompareValue is set, since both of its accessors read Scale.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._26
{
    /// <summary>
    /// Interaction logic for Notification26.xaml
    /// </summary>
    public partial class Notification26 : UserControl, IApplicationControlBase, IHasScale
    {
        private string _Scale;
        private bool _IsInches = true;

        public Notification26()
        {
            this.InitializeComponent();
        }

        public bool IsInches
        {
            get { return _IsInches; }
            set { _IsInches = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            var pairs = LiquidLevel.NotificationScaleValues();
            var li = new List<ComboboxPairs>();
            foreach (var pair in pairs)
            {
                li.Add(new ComboboxPairs(pair.Value, pair.Key));
            }

            uxScale.DisplayMemberPath = "Display";
            uxScale.SelectedValuePath = "Values";
            uxScale.ItemsSource = li;
            // A blank or "I" Scale selects index 0 and any other value selects index 1; the next
            // lines then rewrite Scale from that index, so afterwards it is exactly "I" or "C".
            uxScale.SelectedIndex = string.IsNullOrWhiteSpace(this.Scale) ? 0 : (this.Scale == "I" ? 0 : 1);
            if (uxScale.SelectedIndex == 0)
                this.Scale = "I";
            else
                this.Scale = "C";
        }

        public eCompareType CompareType
        {
            // Only two directions come back out, so an OrEqualTo value passed to the setter is
            // read back as its strict form.
            get { return uxCompareType.SelectedIndex == 0 ? eCompareType.GreaterThan : eCompareType.LessThan; }
            set
            {
                switch (value)
                {
                    case eCompareType.GreaterThan:
                    case eCompareType.GreaterThanOrEqualTo:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.LessThan:
                    case eCompareType.LessThanOrEqualTo:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        public string CompareValue
        {
            get
            {
                // For "C" the text is converted back with ToInches; for a blank Scale or "I" the
                // parsed number passes through unchanged.
                double val = uxCompareValue.Text.ToDouble();
                if (string.IsNullOrWhiteSpace(this.Scale) || this.Scale == "I")
                {
                    return val.ToString();
                }

                return val.ToInches().ToString();
            }
            set
            {
                double val = value.ToDouble();
                if (val == double.MinValue)
                    val = 21.111;

                if (string.IsNullOrWhiteSpace(this.Scale) || this.Scale == "I")
                {
                    // "#0.#" keeps at most one decimal and drops a trailing zero, so 3.14 shows
                    // "3.1" and 3 shows "3".
                    uxCompareValue.Text = val.ToString("#0.#", CultureInfo.InvariantCulture);
                }
                else
                {
                    uxCompareValue.Text = val.ToCentimeter().ToString("#0.#", CultureInfo.InvariantCulture);
                }
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            var val = combo.SelectedValue as string;
            // A non-string SelectedValue gives null, which CompareValue reads as inches; the text
            // already shown is not reconverted, so it is then read in the new unit.
            this.Scale = val;
        }

        public string Scale
        {
            get { return _Scale; }
            set
            {
                _Scale = value;
            }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
