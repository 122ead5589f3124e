/*
 * Edits a threshold alert as a comparison direction plus a number, for use through
 * IApplicationControlBase. The combo box has only two entries, so the five comparison kinds
 * collapse into Greater Than or Less Than.
 */
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._30
{
    public partial class Notification30 : System.Windows.Controls.UserControl, IApplicationControlBase
    {
        public Notification30()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            // Index 0 reads as GreaterThan and anything else as LessThan, so the OrEqual variants
            // and Any are never returned; for example, setting GreaterThanOrEqual reads back as
            // GreaterThan.
            get { return uxCompareType.SelectedIndex == 0 ? eCompareType.GreaterThan : eCompareType.LessThan; }
            set
            {
                switch (value)
                {
                    case Belvador.eCompareType.GreaterThan:
                    case Belvador.eCompareType.GreaterThanOrEqual:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case Belvador.eCompareType.LessThan:
                    case Belvador.eCompareType.LessThanOrEqual:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    // Any and unlisted values select index 0 and therefore read back as
                    // GreaterThan.
                    case Belvador.eCompareType.Any:
                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }
        public string CompareValue
        {
            get { double val = uxCompareValue.Text.ToDouble(); return (val == double.MinValue ? 0 : val).ToString(); }
            set
            {
                double compareValue = value.ToDouble();
                if (compareValue == double.MinValue)
                    compareValue = 0;
                uxCompareValue.Text = compareValue.ToString();
            }
        }

        public string CompareLabel
        {
            // Returns the label's text as set in the XAML; Content must be non-null.
            get { return uxLabel.Content.ToString(); }
        }

    }
}
