/*
 * Presents a numeric notification threshold as a less-than or greater-than selector plus a value
 * box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._41
{
    /// <summary>
    /// Interaction logic for Notification41.xaml
    /// </summary>
    public partial class Notification41 : UserControl, IApplicationControlBase
    {
        public Notification41()
        {
            InitializeComponent();
        }

        #region IApplicationControlBase Members

        public eCompareType CompareType
        {
            // The getter returns only two types: index 0 gives IsLessThan and any other index
            // gives IsGreaterThan.
            get
            {
                if (uxCompareType.SelectedIndex == 0)
                    return eCompareType.IsLessThan;
                else
                    return eCompareType.IsGreaterThan;

            }
            set
            {
                // Or-equal types collapse to their strict side, and IsEqualTo or an unlisted value
                // selects index 0. As a result, setting IsEqualTo reads back as IsLessThan, and
                // setting IsGreaterThanOrEqualTo reads back as IsGreaterThan.
                switch (value)
                {
                    case eCompareType.IsLessThan:
                    case eCompareType.IsLessThanOrEqualTo:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.IsGreaterThan:
                    case eCompareType.IsGreaterThanOrEqualTo:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    case eCompareType.IsEqualTo:
                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Both the getter and the setter replace a parsed double.MinValue with 0, so "0" is what
        /// reaches the box or the caller in that case.
        /// </summary>
        public string CompareValue
        {
            get
            {
                double val = uxCompareValue.Text.ToDouble();
                return (val == double.MinValue ? 0 : val).ToString();
            }
            set
            {
                double d = value.ToDouble();
                if (d == double.MinValue) d = 0;
                uxCompareValue.Text = d.ToString();
            }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }

        #endregion
    }
}
