/*
 * Exposes a yes/no notification setting through IApplicationControlBase: the compare type is fixed
 * to Boolean, and the value maps the dropdown's first entry to "True" and any other selection to
 * "False".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._12
{
    /// <summary>
    /// Interaction logic for Notification12.xaml
    /// </summary>
    public partial class Notification12 : UserControl, IApplicationControlBase
    {
        public eCompareType CompareType
        {
            get { return eCompareType.Boolean; }
            set { }
        }
        public string CompareValue
        {
            get {return (uxCompareValue.SelectedIndex == 0).ToString();}
            // Any text that ToBool reads as true selects index 0; everything else selects index 1.
            set { uxCompareValue.SelectedIndex = (value.ToBool() ? 0 : 1); }
        }
        public string CompareLabel
        {
            get { return uxLabel.Content.ToString(); }
        }

        public Notification12()
        {
            InitializeComponent();
        }
    }
}
