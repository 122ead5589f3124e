/*
 * Lets the user pick true or false as the alert trigger value, compared with IS and passed as a
 * string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._6 {
    /// <summary>
    /// Interaction logic for Notification6.xaml
    /// </summary>
    public partial class Notification6 : UserControl, IApplicationControlBase {

        public Notification6() {
            InitializeComponent();
        }

        public eCompareType CompareType {
            get {
                // Always IS; the setter ignores its value.
                return eCompareType.IS;
            }
            set {
            }
        }

        public string CompareValue {
            // Index 0 yields "True"; any other index, including -1 with nothing selected, yields
            // "False".
            get { return (uxCompareValue.SelectedIndex == 0).ToString(); }
            set { uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1; }
        }

        public string CompareLabel {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
