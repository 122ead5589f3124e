/*
 * Exposes a notification rule's comparison direction, threshold value and label through a
 * two-entry combo box, a text box and a label. The combo box holds only greater-than and
 * less-than, so the "or equal" variants are collapsed onto them. For example, setting
 * GreaterThanOrEqualTo reads back as GreaterThan.
 */
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._24
{
    /// <summary>
    /// Interaction logic for Notification24.xaml
    /// </summary>

    public partial class Notification24 : UserControl, IApplicationControlBase
    {

        public Notification24()
        {
            InitializeComponent();
        }

        public Belvador.eCompareType CompareType
        {
            get 
            {
                return (this.uxCompareType.SelectedIndex == 0) ? Belvador.eCompareType.GreaterThan : Belvador.eCompareType.LessThan;
            }
            set
            {
                // Unrecognised comparison types fall back to index 0, which reads back as
                // GreaterThan.
                switch(value)
                {
                    case Belvador.eCompareType.GreaterThan:
                    case Belvador.eCompareType.GreaterThanOrEqualTo:
                        this.uxCompareType.SelectedIndex = 0;
                        break;
                    case Belvador.eCompareType.LessThan:
                    case Belvador.eCompareType.LessThanOrEqualTo:
                        this.uxCompareType.SelectedIndex = 1;
                        break;
                    default:
                        this.uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        public string CompareValue
        {
            get 
            {
                            // A parsed result of double.MinValue is reported as "0", so the caller
                            // never receives that value.
                            double val = this.uxCompareValue.Text.ToDouble();
                            return (val == double.MinValue ? 0 : val).ToString();
            }
            set
            {
                // The text box is rewritten from the parsed number, so a value of "5.0" is shown
                // as "5", and a result of double.MinValue is shown as "0".
                double result = value.ToDouble();
                if (result == double.MinValue)
                    result = 0;
                uxCompareValue.Text = result.ToString();
            }
        }

        public string CompareLabel
        {
            get
            {
                return this.uxLabel.Content.ToString();
            }
        }
    }
}
