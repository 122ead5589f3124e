/*
 * Exposes a notification's comparison settings through two controls. The comparison type is stored
 * in a two-item selector. The compare value is kept as text, and a parse result of double.MinValue
 * is turned into 0 when both reading and writing. The label's content is exposed read-only.
 */
using Belvador;
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._42
{
    public partial class Notification42 : UserControl, IApplicationControlBase
    {
        public Notification42()
        {
            InitializeComponent();
        }

        #region Properties
        public eCompareType CompareType
        {
            get
            {
                // Index 0 reads back as EqualTo, and any other index reads back as NotEqualTo.
                return uxCompareType.SelectedIndex == 0 ? eCompareType.EqualTo : eCompareType.NotEqualTo; 
            }
            set
            {
                // Bound types fold into the two choices: MaximumBound reads back as EqualTo and
                // MinimumBound as NotEqualTo, and unlisted values select index 0.
                switch (value)
                {
                    default:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.EqualTo:
                    case eCompareType.MaximumBound:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case eCompareType.NotEqualTo:
                    case eCompareType.MinimumBound:
                        uxCompareType.SelectedIndex = 1;
                        break;
                }
            }
        }
        public string CompareValue
        {
            get
            {
                // A parse result of double.MinValue is returned as "0", so the getter never passes
                // that value on.
                double val = uxCompareValue.Text.ToDouble();
                return (val == double.MinValue ? 0 : val).ToString();
            }
            set
            {
                double d = value.ToDouble();
                if (d == double.MinValue)
                    d = 0;
                uxCompareValue.Text = d.ToString();
            }
        }
        public string CompareLabel
        {
            get
            {
                // Returns the label's current content as text; there is no setter, so it comes
                // from the control itself.
                return uxLabel.Content.ToString();
            }
        }


        #endregion
    }
}
