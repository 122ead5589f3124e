using System.Windows;
using System.Windows.Controls;
using System.Timers;
using Belvador;
using System.ServiceProcess;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._15
{
    
    public partial class Notification15 : UserControl, IApplicationControlBase
    {
        

        public Notification15()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Setting MinumumLastLevel and reading it back gives LessThan, so the last-level variants
        /// do not survive a round trip.
        /// </summary>
        public Belvador.eCompareType CompareType
        {
            get { return uxCompareType.SelectedIndex == 0 ? Belvador.eCompareType.GreaterThan : Belvador.eCompareType.LessThan; }
            set 
            {
                switch (value)
                {
                    case eCompareType.GreaterThan:
                    case eCompareType.MaximumLastLevel:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.LessThan:
                    case eCompareType.MinumumLastLevel:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    case eCompareType.None:
                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Text such as "3.0" reads back as "3", because the value is parsed and then rendered
        /// again.
        /// </summary>
        public string CompareValue
        {
            get { double val = uxCompareValue.Text.ToDouble(); return (val == double.MinValue ? 0 : val).ToString(); }
            set 
            { 
                double r = value.ToDouble();
                if (r == double.MinValue)
                    r = 0;
                uxCompareValue.Text = r.ToString();
            }
        }
        /// <summary>
        /// Returns the label's content as text, which is "Value" as set in the markup.
        /// </summary>
        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }                
    }
}
