using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;
using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._28
{
    /// <summary>
    /// Interaction logic for Notification28.xaml
    /// </summary>
    public partial class Notification28 : UserControl, IApplicationControlBase
    {
        public Notification28()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get
            {
                // Index 0 maps to LessThan; every other index, including -1 when nothing is
                // selected, maps to GreaterThan.
                return ((uxCompareType.SelectedIndex == 0) ? eCompareType.LessThan : eCompareType.GreaterThan);
            }
            set
            {
                switch (value)
                {
                    // The combo box has no or-equal entries, so those values fold into the strict
                    // choice; setting GreaterThanOrEqualTo then reading back yields GreaterThan.
                    case eCompareType.LessThan :
                    case eCompareType.LessThanOrEqualTo :
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.GreaterThan :
                    case eCompareType.GreaterThanOrEqualTo :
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
                // The string returned is the double's default formatting, not the raw text typed
                // by the user.
                double val = uxCompareValue.Text.ToDouble();
                return (val == double.MinValue ? 0 : val).ToString();
            }
            set
            {
                double value2 = value.ToDouble();
                // A converted value equal to double.MinValue is displayed as 0 instead.
                if (value2 == double.MinValue)
                    value2 = 0;
                uxCompareValue.Text = value2.ToString();
            }
        }

        public string CompareLabel
        {
            get
            {
                return uxLabel.Content.ToString();
            }
        }

    }
}
