// Stand-in for PowerAwareWindowClassLibrary.PowerAwareWindow from an outside WPF library that no registry serves.
// Only what the desktop program (007) uses: a Window that raises SystemSuspending and SystemResuming when the
// system's power mode changes (Microsoft.Win32.SystemEvents.PowerModeChanged).
using System;
using System.Windows;
using Microsoft.Win32;

namespace PowerAwareWindowClassLibrary
{
    public class PowerAwareWindow : Window
    {
        public static readonly RoutedEvent SystemSuspendingEvent = EventManager.RegisterRoutedEvent(
            "SystemSuspending", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PowerAwareWindow));

        public static readonly RoutedEvent SystemResumingEvent = EventManager.RegisterRoutedEvent(
            "SystemResuming", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PowerAwareWindow));

        public PowerAwareWindow()
        {
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            Closed += (s, e) => SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
        }

        public event RoutedEventHandler SystemSuspending
        {
            add { AddHandler(SystemSuspendingEvent, value); }
            remove { RemoveHandler(SystemSuspendingEvent, value); }
        }

        public event RoutedEventHandler SystemResuming
        {
            add { AddHandler(SystemResumingEvent, value); }
            remove { RemoveHandler(SystemResumingEvent, value); }
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            RoutedEvent routedEvent = e.Mode == PowerModes.Suspend ? SystemSuspendingEvent
                : e.Mode == PowerModes.Resume ? SystemResumingEvent : null;
            if (routedEvent != null)
                Dispatcher.BeginInvoke(new Action(() => RaiseEvent(new RoutedEventArgs(routedEvent, this))));
        }
    }
}
