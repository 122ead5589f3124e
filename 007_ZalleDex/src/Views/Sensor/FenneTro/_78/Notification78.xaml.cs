/*
 * Lets a notification rule compare a sensor value against true or false, chosen from a two-item
 * list, always with a not-equal comparison.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._78
{
    /// <summary>
    /// Interaction logic for Notification78.xaml
    /// </summary>
    public partial class Notification78 : UserControl, IApplicationControlBase
    {
        public Notification78()
        {
            InitializeComponent(); 
        }

        public eCompareType CompareType
        {
            get
            {
                // Fixed value; the setter discards whatever is assigned.
                return eCompareType.NotEqual;
            }
            set
            {
            }
        }

        public string CompareValue
        {
            get
            {
                // Index 0 is the "True" item, so this yields "True" or "False". The setter maps a
                // value ToBool reads as true to index 0 and anything else to 1.
                return (uxCompareValue.SelectedIndex == 0).ToString();
            }
            set
            {
                uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1;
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
