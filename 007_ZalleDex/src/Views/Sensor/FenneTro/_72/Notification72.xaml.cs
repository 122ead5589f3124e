using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._72
{
    /// <summary>
    /// Interaction logic for Notification72.xaml
    /// </summary>
    public partial class Notification72 : UserControl, IApplicationControlBase
    {
        public Notification72()
        {
            InitializeComponent();
        }

        public Belvador.eCompareType CompareType
        {
            get 
            { 
                // Index 0 reads as LessThanOrEqualTo, and any other index, including -1 when
                // nothing is selected, reads as GreaterThanOrEqualTo.
                return uxCompareType.SelectedIndex == 0 
                    ? Belvador.eCompareType.LessThanOrEqualTo 
                    : Belvador.eCompareType.GreaterThanOrEqualTo; 
            }
            set
            {
                switch (value)
                {
                    case Belvador.eCompareType.LessThan:
                    case Belvador.eCompareType.LessThanOrEqualTo:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case Belvador.eCompareType.GreaterThan:
                    case Belvador.eCompareType.GreaterThanOrEqualTo:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    // Unmatched types select the first item, so they read back as
                    // LessThanOrEqualTo.
                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        public string CompareValue
        {
            get { double val = uxCompareValue.Text.ToDouble(); return (val == Double.MinValue ? 0 : val).ToString(); }
            set
            {
                double doubleValue = value.ToDouble();
                // A parsed result of Double.MinValue is shown as 0.
                if (doubleValue == Double.MinValue) { doubleValue = 0; }
                uxCompareValue.Text = doubleValue.ToString();
            }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
