/*
 * Presents a yes/no comparison as a user control: the comparison is fixed to Equal, and the combo
 * box selection is turned into a "True" or "False" string and back.
 */
#region Using

using System.Windows;
using System.Windows.Controls;
using EllaTix;

#endregion

namespace ZalleDex.Views.Sensor.FenneTro._4
{
    public partial class Notification4 : UserControl, IApplicationControlBase
    {
        public Notification4()
        {
            InitializeComponent();
        }

        #region Property(s) CompareType
        public Belvador.eCompareType CompareType
        {
            get
            {
                // The setter discards its value, so this always reports Equal.
                return Belvador.eCompareType.Equal;
            }
            set
            {
            }
        }
        #endregion

        #region Property(s) CompareValue
        public string CompareValue
        {
            get
            {
                // Index 0 gives "True"; any other index, including -1 with nothing selected, gives
                // "False".
                return (uxCompareValue.SelectedIndex == 0).ToString();
            }
            set
            {
                // True selects index 0 and anything else selects index 1, mirroring the getter.
                uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1;

            }
        }
        #endregion

        public string CompareLabel
        {
            get
            {
                return uxLabel.Content.ToString();
            }
        }

    }
}
