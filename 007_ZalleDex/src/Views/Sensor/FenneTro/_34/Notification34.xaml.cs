/*
 * Presents an alert comparison as a two-entry less/greater combo beside a numeric text box and a
 * label.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

using EllaTix;
using Belvador;

#endregion

namespace ZalleDex.Views.Sensor.FenneTro._34
{
	public partial class Notification34 : UserControl, IApplicationControlBase
    {
        public Notification34()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            
            get
            {
                // Index 0 reads as LessThen and any other index, including -1 when nothing is
                // selected, reads as GreaterThen.
                return uxCompareType.SelectedIndex == 0 ? eCompareType.LessThen : eCompareType.GreaterThen;
            }
            set
            {
                // Inclusive kinds collapse onto their plain entry, so setting LessThenInclusive
                // then reading back yields LessThen; unknown kinds select index 0.
                switch (value)
                {
                    case eCompareType.LessThen:
                    case eCompareType.LessThenInclusive:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.GreaterThen:
                    case eCompareType.GreaterThenInclusive:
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
                // Parses the box and formats the number again, so the returned text is normalized
                // rather than echoing the typed text.
                double val = uxCompareValue.Text.ToDouble();
                return (val == double.MinValue ? 0 : val).ToString();
            }
            set
            {
                double tmpInt = value.ToDouble();
                
                if (tmpInt == double.MinValue) tmpInt = 0;
                uxCompareValue.Text = tmpInt.ToString();
            }
        }

        public string CompareLabel
        {
            // Returns the label's current content as text.
            get { return uxLabel.Content.ToString(); }
        }
    }
}
