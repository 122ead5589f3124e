using System.Windows;
using System.Windows.Controls;
using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._29
{
    /// <summary>
    /// Interaction logic for Notification29.xaml
    /// </summary>
    public partial class Notification29 : UserControl, IApplicationControlBase
    {
        public Notification29()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get
            {
                // Only index 0 gives LessThan; any other selection, including none (-1), is
                // reported as GreaterThan.
                return ((uxCompareType.SelectedIndex == 0) ? eCompareType.LessThan : eCompareType.GreaterThan);
            }
            set
            {
                switch (value)
                {
                    // Or-equal comparisons share the strict entry, so LessThanOrEqualTo shows as
                    // "Less Than" and is read back as LessThan.
                    case eCompareType.LessThan:
                    case eCompareType.LessThanOrEqualTo:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.GreaterThan:
                    case eCompareType.GreaterThanOrEqualTo:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    // Any other enum value falls back to the first entry, "Less Than".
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
                double val = uxCompareValue.Text.ToDouble();
                return (val == double.MinValue ? 0 : val).ToString();
            }
            set
            {
                double value2 = value.ToDouble();
                // A double.MinValue result is replaced by 0 before display.
                if (value2 == double.MinValue)
                    value2 = 0;
                uxCompareValue.Text = value2.ToString();
            }
        }

        public string CompareLabel
        {
            get
            {
                // Returns the label's markup text, "Value" unless changed elsewhere.
                return uxLabel.Content.ToString();
            }
        }
    }
}
