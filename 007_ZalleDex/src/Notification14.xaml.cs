using System.Windows;
using System.Windows.Controls;
using System.Timers;
using Belvador;
using System.ServiceProcess;
using EllaTix;

namespace ZalleDex
{
    public partial class Notification14 : UserControl, IApplicationControlBase
    {
        

        public Notification14()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The round trip loses detail: setting MaximumLastLevel and reading it back gives
        /// GreaterThan.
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
        /// The text is parsed and then re-rendered, so "5.50" in the box reads back as "5.5".
        /// </summary>
        public string CompareValue
        {
            get
            {
                double r = uxCompareValue.Text.ToDouble();
                if (r == double.MinValue)
                    r = 11;
                return r.ToString();
            }
            set 
            { 
                double r = value.ToDouble();
                if (r == double.MinValue)
                    r = 11;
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
