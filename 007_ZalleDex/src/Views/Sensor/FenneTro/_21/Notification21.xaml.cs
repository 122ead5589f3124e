/*
 * Edits a threshold notification rule: a two-item combo box picks the comparison direction and a
 * text box holds the numeric limit. Index 0 stands for less-than and index 1 for greater-than, and
 * Low and High are folded onto those same indexes, so reading CompareType back yields only
 * LessThan or GreaterThan.
 */
using System.Windows.Controls;
using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._21
{
    /// <summary>
    /// Interaction logic for Notification21.xaml
    /// </summary>
    public partial class Notification21 : UserControl, IApplicationControlBase
    {
        public Notification21()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get
            {
                return uxCompareType.SelectedIndex == 0 ? eCompareType.LessThan : eCompareType.GreaterThan;
            }
            set
            {
                switch (value)
                {
                    case eCompareType.LessThan:
                    case eCompareType.Low:
                        {
                            uxCompareType.SelectedIndex = 0;
                            break;
                        }
                    case eCompareType.GreaterThan:
                    case eCompareType.High:
                        {
                            uxCompareType.SelectedIndex = 1;
                            break;
                        }
                    // Any other compare type falls back to index 0, the less-than choice.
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
                // Parsing and re-printing the text normalises it, so " 07" reads back as "7".
                int i = uxCompareValue.Text.ToInt();
                return i.ToString();
            }
            set
            {
                int i = value.ToInt();

                // When ToInt yields int.MinValue the box shows 0 instead of that value.
                if (i == int.MinValue)
                    i = 0;

                uxCompareValue.Text = i.ToString();
            }
        }

        public string CompareLabel
        {
            // Read-only; takes whatever content the label was given in the XAML.
            get { return uxLabel.Content.ToString(); }
        }
    }
}
