/*
 * Exposes one notification rule, its comparison, threshold and label, as values read from a
 * two-item combo box, a text box and a label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._47
{
    /// <summary>
    /// Interaction logic for Notification47.xaml
    /// </summary>
    public partial class Notification47 : UserControl, IApplicationControlBase
    {
        public Notification47()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only two choices exist, so the getter returns index 0 as GreaterThan and anything else
        /// as LessThan. Setting LessThanOrEqual selects index 1 and reads back as LessThan. NaN
        /// types and unknown values fall back to index 0.
        /// </summary>
        public eCompareType CompareType 
        {
            get 
            { 
                return (this.uxCompareType.SelectedIndex == 0) ? eCompareType.GreaterThan : eCompareType.LessThan;
            }
            set 
            {
                switch (value)
                {
                    case eCompareType.GreaterThan:
                    case eCompareType.GreaterThanOrEqual:
                        this.uxCompareType.SelectedIndex = 0;
                        break;

                    case eCompareType.LessThan:
                    case eCompareType.LessThanOrEqual:
                        this.uxCompareType.SelectedIndex = 1;
                        break;

                    case eCompareType.NotNaN:
                    case eCompareType.IsNaN:
                    default:
                        this.uxCompareType.SelectedIndex = 0;
                        break;
                }
            }
        }

        public string CompareValue 
        {
            get
            {
                double val = this.uxCompareValue.Text.ToDouble();
                return (val == Double.MinValue ? 0 : val).ToString();
            }
            set
            {
                double val = value.ToDouble();
                if (val == Double.MinValue)
                    val = 0;
                uxCompareValue.Text = val.ToString();
            }
        }

        /// <summary>
        /// Returns the label's content as text, which is "Value" in the XAML.
        /// </summary>
        public string CompareLabel
        {
            get 
            {
                return this.uxLabel.Content.ToString();
            }
        }
    }
}
