/*
 * Edits one notification rule for a sensor. A combo box chooses whether a reading must fall below
 * or rise above a limit, and a text box holds that limit. CompareType, CompareValue and
 * CompareLabel expose these controls in the form IApplicationControlBase defines, converting
 * between the combo index and the enum and keeping the value numeric.
 */
using System.Windows;
using System.Windows.Controls;
using ZalleDex.Views;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._70
{
    /// <summary>
    /// Interaction logic for Notification70.xaml
    /// </summary>
    public partial class Notification70 : UserControl, IApplicationControlBase
    {
        public Notification70()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            // Index 0 reads back as Below and every other index reads back as Above, including -1
            // when nothing is selected.
            get { return (this.uxCompareType.SelectedIndex == 0) ? eCompareType.Below : eCompareType.Above; }
            set 
            {
                // Each alarm variant shares an index with its plain form, so BelowAlarm written
                // here reads back as Below.
                switch (value)
                {
                    case eCompareType.Below:
                    case eCompareType.BelowAlarm:
                        this.uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.Above:
                    case eCompareType.AboveAlarm:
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
            // A parse result of double.MinValue is reported as "0", so "12.5" stays "12.5" but
            // that sentinel becomes "0".
            get { double val = uxCompareValue.Text.ToDouble(); return (val == double.MinValue ? 0 : val).ToString(); }
            set 
            {
                double compareval = value.ToDouble();
                if (compareval == double.MinValue)
                    compareval = 0;
                uxCompareValue.Text = compareval.ToString(); 
            }
        }

        public string CompareLabel 
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
