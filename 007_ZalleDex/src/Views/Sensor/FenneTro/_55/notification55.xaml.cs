/*
 * Edits a notification threshold: a comparison direction picked from a two-item list, and a number
 * held as text. CompareLabel exposes the label content.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._55
{
    public partial class Notification55 : UserControl, IApplicationControlBase
    {
        #region Constructor
        public Notification55()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get
            {
                // Any index other than 0 reads back as LessThan, including -1 when nothing is
                // selected.
                return uxCompareType.SelectedIndex == 0 ? eCompareType.GreaterThan : eCompareType.LessThan;
            }
            set
            {
                // The inclusive variants share an index with the strict ones, so GreaterThanEqual
                // reads back as GreaterThan. Unknown values fall back to index 0.
                switch (value)
                {
                    case eCompareType.GreaterThan:
                    case eCompareType.GreaterThanEqual:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.LessThan:
                    case eCompareType.LessThanEqual:
                        uxCompareType.SelectedIndex = 1;
                        break;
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
                // Round-tripping through double normalises the text, so "05" is returned as "5".
                return uxCompareValue.Text.ToDouble().ToString();
            }
            set
            {
                double d = value.ToDouble();
                // A double.MinValue result is shown as 0 instead of being displayed.
                if (d == double.MinValue)
                    d = 0;
                uxCompareValue.Text = d.ToString();
            }
        }

        public string CompareLabel
        {
            get
            {
                return uxLabel.Content.ToString();
            }
        }
        #endregion
    }
}
