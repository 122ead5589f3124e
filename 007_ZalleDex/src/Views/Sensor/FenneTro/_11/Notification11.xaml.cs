/*
 * A user control for an on/off notification whose rule is always Regular, with the chosen combo
 * entry stored as a boolean string in CompareValue.
 */
using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._11
{
    /// <summary>
    /// Interaction logic for Notification11.xaml
    /// </summary>
    public partial class Notification11 : UserControl, IApplicationControlBase
    {
        public Notification11()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get
            {
                // Constant; the empty setter discards assigned types.
                return eCompareType.Regular;
            }
            set
            {
            }
        }
        public string CompareValue
        {
            get
            {
                // bool.ToString gives "True" when the first entry is selected and "False"
                // otherwise.
                return (uxCompareValue.SelectedIndex == 0).ToString();
            }
            set
            {
                // A true value selects entry 0; anything else selects entry 1.
                uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1;
            }
        }


        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
