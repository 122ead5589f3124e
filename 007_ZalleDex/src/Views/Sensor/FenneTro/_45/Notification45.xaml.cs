using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._45
{
    /// <summary>
    /// Interaction logic for Notification45.xaml
    /// </summary>
    public partial class Notification45 : UserControl, IApplicationControlBase
    {

        public Notification45()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get { return eCompareType.EqualTo; }
            // Assignments are ignored, so any compare type a caller stores reads back as EqualTo.
            set
            {
            }
        }

        public string CompareValue
        {
            get { double val = this.uxCompareValue.Text.ToDouble(); return (val == double.MinValue ? 0 : val).ToString(); }
            set
            {
                double val = value.ToDouble();
                if (val == double.MinValue)
                    val = 0;
                uxCompareValue.Text = val.ToString();
            }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
