/*
 * Code-behind for a notification control that exposes a comparison direction, a limit value and a
 * label, each taken from its inputs. The combo box offers two directions: index 0 reads as greater
 * than and index 1 as less than.
 */
using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._80
{
    /// <summary>
    /// Interaction logic for Notification80.xaml
    /// </summary>
    public partial class Notification80 : UserControl, IApplicationControlBase
    {
        public Notification80()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get
            {
                // Only two values come back. Setting GreaterThanOrEqual or Equal reads back as
                // GreaterThan, and setting LessThanOrEqual reads back as LessThan.
                return (uxCompareType.SelectedIndex == 0) ? eCompareType.GreaterThan : eCompareType.LessThan;
            }
            set
            {
                switch (value)
                {
                    case eCompareType.GreaterThan:
                    case eCompareType.GreaterThanOrEqual:
                        uxCompareType.SelectedIndex = 0; break;
                    case eCompareType.LessThan:
                    case eCompareType.LessThanOrEqual:
                        uxCompareType.SelectedIndex = 1; break;
                    case eCompareType.Equal:
                        uxCompareType.SelectedIndex = 0; break;
                    default:
                        uxCompareType.SelectedIndex = 0; break;
                }
            }
        }

        public string CompareValue
        {
            get
            {
                var Limitvalue = uxCompareValue.Text.ToDouble();
                return Limitvalue.ToString();
            }
            set
            {
                var Limitvalue = value.ToDouble();
                // A parsed value of double.MinValue is shown as 0.
                if (Limitvalue == double.MinValue) Limitvalue = 0;
                uxCompareValue.Text = Limitvalue.ToString();

            }
        }

        public string CompareLabel
        {
            get
            {
                // Returns the label's content as a string.
                return uxLabel.Content.ToString();
            }
        }
    }
}
