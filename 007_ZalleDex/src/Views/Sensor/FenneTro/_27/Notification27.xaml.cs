/*
 * Exposes a two-choice notification condition as a "True"/"False" equality comparison plus its
 * label.
 */
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._27
{
    /// <summary>
    /// Interaction logic for Notification27.xaml
    /// </summary>
    public partial class Notification27 : UserControl, IApplicationControlBase
    {
        public Notification27()
        {
            InitializeComponent();
        }

        public Belvador.eCompareType CompareType
        {
            // Always EqualTo; the setter discards any assigned value.
            get { return Belvador.eCompareType.EqualTo; }
            set { }
        }

        public string CompareValue
        {
            // Yields "True" only when the first item is selected; any other selection, including
            // none (-1), gives "False".
            get { return (uxCompareValue.SelectedIndex == 0).ToString(); }
            // A true value selects the first item, otherwise the second.
            set { uxCompareValue.SelectedIndex = value.ToBool()? 0 : 1; }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
