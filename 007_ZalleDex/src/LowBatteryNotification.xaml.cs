/*
 * A user control that always reports a value-below comparison, with its threshold kept as raw text
 * in uxComparetxt and its caption taken from uxLabel's content.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for LowBatteryNotification.xaml
    /// </summary>
    public partial class LowBatteryNotification : UserControl, IApplicationControlBase
    {
        public LowBatteryNotification()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get
            {
                // Fixed rule; assignments to the setter below are discarded, so the getter returns
                // ValueBelow whatever was set.
                return eCompareType.ValueBelow;
            }
            set
            {
            }
        }
        public string CompareValue
        {
            get
            {
                return uxComparetxt.Text;
            }
            set
            {
                uxComparetxt.Text = value;
            }
        }


        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
