/*
 * User control for a notification threshold: a combo box gives the comparison direction, a text
 * box gives the number to compare with, and a label gives its caption.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._66
{
	public partial class Notification66 : UserControl, IApplicationControlBase
	{
		public Notification66()
		{
			this.InitializeComponent();
		}



        public eCompareType CompareType
        {
            // Only two directions come back out: index 0 reads as GreaterThan and any other index
            // as LessThan.
            get { return uxCompareType.SelectedIndex == 0 ? eCompareType.GreaterThan : eCompareType.LessThan; }
            set 
            {
                // The OrEqualTo cases fold into the strict direction, so setting
                // GreaterThanOrEqualTo later reads back as GreaterThan.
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
            get { double val = uxCompareValue.Text.ToDouble(); return (val == double.MinValue ? 11.0 : val).ToString(); }
            set 
            {
                double compareValue = value.ToDouble();
                if (compareValue == double.MinValue) compareValue = 11.0;
                uxCompareValue.Text = compareValue.ToString();
            }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
