/*
 * Exposes the comparison direction, threshold value and label of a notification form as
 * properties. It translates between the combo box index, the value text and the eCompareType
 * values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._74
{
    public partial class Notification74 : UserControl, IApplicationControlBase
    {

        public Notification74()
        {
            InitializeComponent();
        }

        public Belvador.eCompareType CompareType
        {
            get
            {
               // Index 0 reads as Above and any other index reads as Below, so an Absolute type
               // set earlier comes back without Absolute.
               return (uxCompareType.SelectedIndex == 0) ? Belvador.eCompareType.Above : Belvador.eCompareType.Below;
            }
            set
            {
                // AboneAbsolute and any unlisted value both select index 0.
                switch(value)
                {
                    case Belvador.eCompareType.Above:
                    case Belvador.eCompareType.AboneAbsolute:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case Belvador.eCompareType.Below:
                    case Belvador.eCompareType.BelowAbsolute:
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
                double val = uxCompareValue.Text.ToDouble();
                // A double.MinValue result is reported as 0, and the setter stores it the same
                // way, so both directions agree.
                return (val == double.MinValue ? 0 : val).ToString();
            }
            set
            {
                double d = value.ToDouble();
                if (d == double.MinValue) d = 0;
                uxCompareValue.Text = d.ToString();
            }
        }
        public string CompareLabel
        {
            get
            {
                // Throws if the label has no content.
                return uxLabel.Content.ToString();
            }
        }
    }
    
}
