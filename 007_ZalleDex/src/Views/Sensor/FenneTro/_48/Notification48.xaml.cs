/*
 * Maps a notification rule onto a two-item comparison box and a value box. Reading CompareType
 * turns index 0 into LessThan and any other index into GreaterThan, so only those two rules ever
 * come back out. CompareValue and CompareLabel return the box text and the label content as
 * strings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Belvador;
using EllaTix;
namespace ZalleDex.Views.Sensor.FenneTro._48
{
    /// <summary>
    /// Interaction logic for Notification48.xaml
    /// </summary>
    public partial class Notification48 : UserControl, IApplicationControlBase
    {
        public Notification48()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get
            {
                // An index of -1, when nothing is selected, also falls through to GreaterThan.
                if (this.uxCompareType.SelectedIndex == 0)
                {
                    return eCompareType.LessThan;
                }
                else
                {
                    return eCompareType.GreaterThan;
                }
            }
            set
            {
                // Rules with no item of their own are folded in: LowBattery selects Less Than,
                // OutOfRange selects Greater Than, and Reset or any other value falls back to
                // index 0.
                switch (value)
                {
                    case eCompareType.LessThan:
                    case eCompareType.LowBattery:
                        this.uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.GreaterThan:
                    case eCompareType.OutOfRange:
                        this.uxCompareType.SelectedIndex = 1;
                        break;
                    case eCompareType.Reset:
                    default:
                        this.uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        public string CompareValue
        {
            get { double val = this.uxCompareValue.Text.ToDouble(); return (val == double.MinValue ? 0.0 : val).ToString(); }
            set 
            {
                double t = value.ToDouble();
                if(t==double.MinValue)
                    t = 0.0;
                uxCompareValue.Text = t.ToString();
            }
        }

        public string CompareLabel
        {
            get { return this.uxLabel.Content.ToString(); }
        }
    }
}
