/*
 * A threshold editor for one notification rule. It maps a two-item selector to a greater-than or
 * less-than comparison, and it reads the threshold text and label from its own controls.
 */
using System.Windows;
using Belvador;
using ZalleDex.Views.UserControls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._16
{
    /// <summary>
    /// Interaction logic for Notification16.xaml
    /// </summary>
    public partial class Notification16 : IApplicationControlBase
    {
        public Notification16()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The selector exposes only two states, so other comparison kinds fold onto them when set.
        /// </summary>
        public eCompareType CompareType
        {
            get
            {
                // Index 0 reads back as GreaterThan and any other index as LessThan.
                return uxCompareType.SelectedIndex == 0
                    ? eCompareType.GreaterThan
                    : eCompareType.LessThan;
            }

            set
            {
                switch (value)
                {
                    // NotEquals shares index 0 with GreaterThan, and Equals shares index 1 with
                    // LessThan. Setting Equals and then reading the property therefore gives
                    // LessThan.
                    case eCompareType.GreaterThan:
                    case eCompareType.NotEquals:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.LessThan:
                    case eCompareType.Equals:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    // Disable and unknown values fall back to index 0, so they read back as
                    // GreaterThan.
                    case eCompareType.Disable:
                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        public string CompareValue
        {
            get
            {
                double val = uxCompareValue.Text.ToDouble();
                return (val == double.MinValue ? 0 : val).ToString();
            }

            set
            {
                var d = value.ToDouble();
                if (d == double.MinValue) d = 0;
                uxCompareValue.Text = d.ToString();
            }
        }

        /// <summary>
        /// The label's Content must be non-null here, or ToString throws.
        /// </summary>
        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
