/*
 * A threshold editor for a notification. A two-item selector stands for a greater-than or
 * less-than comparison, and the threshold and label are read from the page's own controls.
 */
using System.Windows;
using Belvador;
using ZalleDex.Views.UserControls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._17
{
    /// <summary>
    /// Interaction logic for Notification17.xaml
    /// </summary>
    public partial class Notification17 : IApplicationControlBase
    {
        public Notification17()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only two states can be shown, so the setter folds the other comparison kinds into them.
        /// </summary>
        public eCompareType CompareType
        {
            get
            {
                // Index 0 returns GreaterThan; every other index returns LessThan.
                return uxCompareType.SelectedIndex == 0
                    ? eCompareType.GreaterThan
                    : eCompareType.LessThan;
            }

            set
            {
                switch (value)
                {
                    // NotEquals is shown like GreaterThan and Equals like LessThan. After setting
                    // NotEquals, the getter returns GreaterThan.
                    case eCompareType.GreaterThan:
                    case eCompareType.NotEquals:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.LessThan:
                    case eCompareType.Equals:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    // Disable and any unlisted value select index 0, so they read back as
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
                return (val == double.MinValue ? 11 : val).ToString();
            }

            set
            {
                double cv = value.ToDouble();
                if (cv == double.MinValue) cv = 11;
                uxCompareValue.Text = cv.ToString();
            }
        }

        /// <summary>
        /// Throws if the label's Content is null.
        /// </summary>
        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
