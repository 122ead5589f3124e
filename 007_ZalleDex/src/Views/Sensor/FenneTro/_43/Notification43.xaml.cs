/*
 * Lets the user set a humidity notification rule. It maps a two-item combo box onto a less-than or
 * greater-than comparison, and keeps the comparison value as normalized numeric text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BaseApplication;
using Belvador;
using EllaTix;


namespace ZalleDex.Views.Sensor.FenneTro._43
{
    /// <summary>
    /// Interaction logic for Notification43.xaml
    /// </summary>
    public partial class Notification43 : UserControl, IApplicationControlBase
    {
        public Notification43()
        {
            InitializeComponent();
        }

        #region IApplicationControlBase Members

        public eCompareType CompareType
        {
            get
            {
                // Index 0 reads as LessThan and any other index as GreaterThan, so the "or equal"
                // variants never come back out.
                return (uxCompareType.SelectedIndex == 0 ? eCompareType.LessThan : eCompareType.GreaterThan);
            }
            set
            {
                // Setting a type folds each "or equal" variant into its strict form, and any
                // unknown value selects Less Than.
                switch (value)
                {
                    case eCompareType.LessThan:
                    case eCompareType.LessThanEqual:
                        {
                            uxCompareType.SelectedIndex = 0;
                            break;
                        }
                    case eCompareType.GreaterThan:
                    case eCompareType.GreaterThanEqual:
                        {
                            uxCompareType.SelectedIndex = 1;
                            break;
                        }
                    default:
                        {
                            uxCompareType.SelectedIndex = 0;
                            break;
                        }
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
                double i = value.ToDouble();
                // A parsed value of double.MinValue is shown as 0.
                if (i == double.MinValue) i = 0;
                uxCompareValue.Text = i.ToString();
            }
        }

        public string CompareLabel
        {
            get
            {
                // Returns the label content, which the markup sets to "Humidity".
                return uxLabel.Content.ToString();
            }
        }

        #endregion
    }
}
