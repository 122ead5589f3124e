/*
 * Shows a single empty label and has a Save handler with no body, so it reads and writes no sensor
 * data.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._8
{

    public partial class Notification8 : UserControl
    {
        public Notification8()
        {
            InitializeComponent();
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
