/*
 * A user control that always reports a value-above comparison, while the threshold text lives in
 * uxComparetxt and is read and written through CompareValue, and the caption comes from uxLabel's
 * content.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for InactivityNotification.xaml
    /// </summary>
    public partial class InactivityNotification : UserControl, IApplicationControlBase
    {
        public InactivityNotification()
        {
            InitializeComponent();
        } 

        public eCompareType CompareType
        {
            get
            {
                // Fixed rule for this control; the empty setter discards any assigned type, so the
                // getter still returns ValueAbove.
                return eCompareType.ValueAbove;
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
