/*
 * Edits a true/false alert. The comparison is fixed at Any and the value comes from a True/False
 * combo box.
 */
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._31
{
    public partial class Notification31 : System.Windows.Controls.UserControl, IApplicationControlBase
    {
        public Notification31()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            // Reads always return Any, and the setter discards its value.
            get { return eCompareType.Any; }
            set { }
        }
        public string CompareValue
        {
            // Index 0 gives "True"; index 1, or no selection (-1), gives "False".
            get { return (uxCompareValue.SelectedIndex == 0).ToString(); }
            // Text that ToBool reads as true selects index 0; anything else selects index 1.
            set { uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1; }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }

    }
}
