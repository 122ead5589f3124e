/*
 * Picks the value for a true/false notification rule: the comparison is always Equal, and the
 * value is True or False from the combo box.
 */
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._64
{
    /// <summary>
    /// Interaction logic for Notification64.xaml
    /// </summary>
    public partial class Notification64 : UserControl, IApplicationControlBase
    {
        public Belvador.eCompareType CompareType
        {
            get
            {
                return Belvador.eCompareType.Equal;
            }
            set
            {
                // ignored
            }
        }

        public string CompareValue
        {
            get
            {
                // Index 0 gives "True", and index 1 gives "False".
                return (uxCompareValue.SelectedIndex == 0).ToString();
            }
            set
            {
                // Any value that ToBool does not read as true selects the False item.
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

        public Notification64()
        {
            InitializeComponent();
        }
    }
}
