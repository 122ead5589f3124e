// Stand-in for ToggleSwitch.HorizontalToggleSwitch (and its base ToggleSwitchBase) from an outside WPF control library that no registry serves.
// Only what the desktop program (007) uses: IsChecked (a plain bool, as the callers assign it to bool members),
// the Checked and Unchecked events, CheckedContent and UncheckedContent. A click or the space key toggles it and
// the shown content follows the state.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ToggleSwitch
{
    public class ToggleSwitchBase : ContentControl
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(ToggleSwitchBase),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCheckedChanged));

        public static readonly DependencyProperty CheckedContentProperty = DependencyProperty.Register(
            "CheckedContent", typeof(object), typeof(ToggleSwitchBase), new PropertyMetadata("ON", OnContentChanged));

        public static readonly DependencyProperty UncheckedContentProperty = DependencyProperty.Register(
            "UncheckedContent", typeof(object), typeof(ToggleSwitchBase), new PropertyMetadata("OFF", OnContentChanged));

        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent(
            "Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToggleSwitchBase));

        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent(
            "Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToggleSwitchBase));

        public ToggleSwitchBase()
        {
            Focusable = true;
            Content = UncheckedContent;
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public object CheckedContent
        {
            get { return GetValue(CheckedContentProperty); }
            set { SetValue(CheckedContentProperty, value); }
        }

        public object UncheckedContent
        {
            get { return GetValue(UncheckedContentProperty); }
            set { SetValue(UncheckedContentProperty, value); }
        }

        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        public event RoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsEnabled)
            {
                IsChecked = !IsChecked;
                e.Handled = true;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (IsEnabled && e.Key == Key.Space)
            {
                IsChecked = !IsChecked;
                e.Handled = true;
            }
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleSwitchBase toggle = (ToggleSwitchBase)d;
            bool isChecked = (bool)e.NewValue;
            // The state is shown only by putting CheckedContent or UncheckedContent into Content;
            // there is no thumb to drag, whereas the library's switch is templated with a sliding
            // thumb that can also be dragged.
            toggle.Content = isChecked ? toggle.CheckedContent : toggle.UncheckedContent;
            toggle.RaiseEvent(new RoutedEventArgs(isChecked ? CheckedEvent : UncheckedEvent, toggle));
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleSwitchBase toggle = (ToggleSwitchBase)d;
            toggle.Content = toggle.IsChecked ? toggle.CheckedContent : toggle.UncheckedContent;
        }
    }

    /// <summary>The horizontal switch the screens place; the behaviour is in ToggleSwitchBase (some screens cast to it).</summary>
    public class HorizontalToggleSwitch : ToggleSwitchBase
    {
    }
}
