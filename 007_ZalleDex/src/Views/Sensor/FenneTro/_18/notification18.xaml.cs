/*
 * A notification threshold editor. A two-item selector is mapped to a greater-than or less-than
 * comparison, and the threshold and label text come from its own controls.
 */
using System.Windows;
using Belvador;
using ZalleDex.Views.UserControls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._18
{
    /// <summary>
    /// Interaction logic for Notification18.xaml
    /// </summary>
    public partial class Notification18 : IApplicationControlBase
    {
        public Notification18()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The selector offers two choices, so the setter maps the wider set of comparison kinds
        /// onto them.
        /// </summary>
        public eCompareType CompareType
        {
            get
            {
                // Selection 0 means GreaterThan; anything else means LessThan.
                return uxCompareType.SelectedIndex == 0
                    ? eCompareType.GreaterThan
                    : eCompareType.LessThan;
            }

            set
            {
                switch (value)
                {
                    // NotEquals joins GreaterThan at index 0 and Equals joins LessThan at index 1,
                    // so Equals comes back as LessThan.
                    case eCompareType.GreaterThan:
                    case eCompareType.NotEquals:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.LessThan:
                    case eCompareType.Equals:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    // Disable and unknown values land on index 0 and read back as GreaterThan.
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
                double cv = value.ToDouble();
                if (cv == double.MinValue) cv = 0;
                uxCompareValue.Text = cv.ToString();

            }
        }

        /// <summary>
        /// The label's Content must not be null, or ToString throws.
        /// </summary>
        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
