/*
 * Edits a two-state notification rule in which the comparison is always Equal and the combo box
 * picks which state triggers it.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._71
{
    /// <summary>
    /// Interaction logic for Notification71.xaml
    /// </summary>
    public partial class Notification71 : UserControl, IApplicationControlBase
    {
        public Notification71()
        {
            InitializeComponent();
        }

        public eCompareType CompareType
        {
            get { return eCompareType.Equal; }
            // Assignments are ignored, so any value written here still reads back as Equal.
            set { } 
        }

        public string CompareValue 
        {
            // Index 0 is stored as "True" and any other index as "False". A value that ToBool
            // reads as true selects index 0.
            get { return (uxCompareValue.SelectedIndex == 0).ToString(); }
            set { uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1; } 
        }

        public string CompareLabel 
        {
            get { return uxLabel.Content.ToString(); }
        }
    }
}
