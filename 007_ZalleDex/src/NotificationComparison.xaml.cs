/*
 * A user control that edits a Notification bound as its DataContext, offering a combo box filled
 * with every eCompareType value for choosing the comparison rule.
 */
using Belvador;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for NotificationComparison.xaml
    /// </summary>
    public partial class NotificationComparison : UserControl, INotification
    {
        public NotificationComparison()
        {
            InitializeComponent();
            // Enum.GetValues lists every defined member, so new eCompareType values appear without
            // changes here.
            uxComparecmbo.ItemsSource = Enum.GetValues(typeof(eCompareType)).Cast<eCompareType>();
        }

        #region Dependency Properties
        public static readonly DependencyProperty NotificationProperty = DependencyProperty.Register("Notification", typeof(Notification), typeof(NotificationComparison), new PropertyMetadata(null));

        public Notification Notification
        {
            // The as-cast yields null when the DataContext is unset or not a Notification.
            get { return DataContext as Notification; }
            set { DataContext = value; }
        }
        #endregion
    }
}
