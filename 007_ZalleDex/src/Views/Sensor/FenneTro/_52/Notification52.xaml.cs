/*
 * Provides an equality-only notification condition whose value is a yes/no choice in a two-item
 * selector, converted to and from the strings "True" and "False".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._52
{
    /// <summary>
    /// Interaction logic for Notification52.xaml
    /// </summary>
    public partial class Notification52 : UserControl,IApplicationControlBase
    {
        public Notification52()
        {
            this.InitializeComponent();
        }

        #region IApplicationControlBase Members

        public Belvador.eCompareType CompareType
        {
            // The comparison is fixed at Equal, and any assignment is ignored.
            get { return eCompareType.Equal; }
            set {  }
        }

        public string CompareValue
        {
            // Index 0 maps to "True" and any other index to "False". Setting "True" selects index
            // 0; anything else selects index 1.
            get { return (this.uxCompareValue.SelectedIndex == 0).ToString(); }
            set { this.uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1; }
        }

        public string CompareLabel { get { return this.uxLabel.Content.ToString(); } }

        #endregion
    }
}
