/*
 * Edits a true/false alert condition through IApplicationControlBase. The comparison is always
 * equality, and the value is the chosen combo item, where index 0 means True and index 1 means
 * False.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._9
{
    /// <summary>
    /// Interaction logic for Notification9.xaml
    /// </summary>
    public partial class Notification9 : UserControl, IApplicationControlBase
    {
        public Notification9()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get { return eCompareType.Equals; }
            set { }
        }

        public string CompareValue
        {
            get
            {
                // SelectedIndex 0 gives "True", while index 1 or no selection (-1) gives "False".
                return ((bool)(uxCompareValue.SelectedIndex == 0)).ToString();
            }
            set { uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1; }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }


    }
}
