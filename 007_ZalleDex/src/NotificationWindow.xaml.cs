/*
 * A window that hosts one swapped-in user control and, when closed, asks its SensorDetails owner
 * to reload notifications.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    public partial class NotificationWindow : Window
    {
        public NotificationWindow()
        {
            InitializeComponent();
        }

        public void SetUserControl(UserControl control)
        {
            // Clearing first keeps exactly one hosted control.
            uxContent.Children.Clear();
            uxContent.Children.Add(control);
        }

        SensorDetails du;
        public SensorDetails DetailInstance { get => du; set => du = value; }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // DetailInstance must be assigned before the window closes.
            DetailInstance.LoadNotifications();
        }
    }
}
