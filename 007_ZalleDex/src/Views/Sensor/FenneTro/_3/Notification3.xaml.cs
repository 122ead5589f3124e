/*
 * Presents a notification condition as a fixed equality test on a two-entry selector: the compare
 * value reads "True" when the first entry is selected and "False" otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._3
{
    /// <summary>
    /// Interaction logic for Notification3.xaml
    /// </summary>
    public partial class Notification3 : UserControl, IApplicationControlBase
    {
        public Notification3()
        {
            InitializeComponent();
        }

        #region IApplicationControlBase Members

        public eCompareType CompareType
        {
            // Assignments are discarded, so the type always reads back as IsEqualTo.
            set { }
            get { return eCompareType.IsEqualTo; }
        }

        public string CompareValue
        {
            get
            {
                return (uxCompareValue.SelectedIndex == 0).ToString();
            }
            set
            {
                // The string is turned into a bool, and true selects the first entry; anything
                // else selects the second.
                this.uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1;
            }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }

        #endregion
    }
}
