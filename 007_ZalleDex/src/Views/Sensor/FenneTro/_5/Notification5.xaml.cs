/*
 * Presents a binary-state notification condition as a two-item selector. CompareType is fixed to
 * BinaryState and ignores assignment, CompareValue maps the selection to and from "True" and
 * "False", and CompareLabel returns the label text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using static Belvador.BelvadorApplicationBase;
using EllaTix;


namespace ZalleDex.Views.Sensor.FenneTro._5
{
    /// <summary>
    /// Interaction logic for Notification5.xaml
    /// </summary>
    public partial class Notification5 : UserControl, IApplicationControlBase
    {
        #region _Constructors

        public Notification5()
        {
            InitializeComponent();
        }
        #endregion

        #region _Properties
        public Belvador.eCompareType CompareType
        {
            get { return Belvador.eCompareType.BinaryState; }
            set { }
        }

        public string CompareValue
        {
            get
            {
                // Index 0 gives "True"; index 1, or -1 with nothing selected, gives "False".
                return (uxCompareValue.SelectedIndex == 0).ToString();
            }
            set
            {
                // A value that ToBool reads as true selects index 0; anything else selects index
                // 1.
                uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1;
            }
        }

        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }
        #endregion

    }
}
