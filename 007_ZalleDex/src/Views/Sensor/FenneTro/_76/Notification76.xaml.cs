/*
 * Edits a notification rule whose comparison is always equality, with a two-item list choosing the
 * compared boolean value.
 */
using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Timers;

namespace ZalleDex.Views.Sensor.FenneTro._76
{
    public partial class Notification76 : UserControl, ZalleDex.IApplicationControlBase
    {
        public Notification76()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get
            {
                return eCompareType.Equal;
            }
            // Any assigned type is ignored, so the getter always returns Equal.
            set
            {
                // Do Nothing
            }
        }

        public string CompareValue
        {
            get
            {
                // Item 0 means true: index 0 gives "True" and index 1 gives "False", from
                // bool.ToString.
                return (uxCompareValue.SelectedIndex == 0).ToString();
            }
            set
            {
                // A value whose ToBool is true selects item 0; anything else selects item 1.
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
