/*
 * Shows a threshold rule as a two-entry comparison list and an integer text box. Its properties
 * convert between the comparison enum and the list index, and between the stored string value and
 * the box text, so callers never touch the controls.
 */
namespace ZalleDex.Views.Sensor.FenneTro._19
{
    public partial class Notification19 : System.Windows.Controls.UserControl, IApplicationControlBase
    {
        public Notification19()
        {
            InitializeComponent();
        }

        public Belvador.eCompareType CompareType
        {
            get
            {
                // Index 0 means greater-than. Every other index, including -1 when nothing is
                // selected, reads as less-than.
                return uxCompareType.SelectedIndex == 0 ? Belvador.eCompareType.Greater_Than : Belvador.eCompareType.Less_Than;
            }
            set
            {
                // The or-equal variants fold onto the strict ones, and Equal or any other value
                // picks index 0. So setting Greater_Than_Or_Equal reads back as Greater_Than.
                switch (value)
                {
                    case Belvador.eCompareType.Greater_Than:
                    case Belvador.eCompareType.Greater_Than_Or_Equal:
                        uxCompareType.SelectedIndex = 0;
                        break;
                    case Belvador.eCompareType.Less_Than:
                    case Belvador.eCompareType.Less_Than_Or_Equal:
                        uxCompareType.SelectedIndex = 1;
                        break;
                    case Belvador.eCompareType.Equal:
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
                // Returns the box text run through ToInt and turned back into a string, not the
                // raw text.
                int val = EllaTix.Extensions.ToInt(uxCompareValue.Text);
                return (val == int.MinValue ? 0 : val).ToString();
            }
            set
            {
                int compareValue = EllaTix.Extensions.ToInt(value);
                // A result of int.MinValue is shown as 0.
                if (compareValue == int.MinValue)
                    compareValue = 0;
                uxCompareValue.Text = compareValue.ToString();
            }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
