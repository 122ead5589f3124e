/*
 * Shows one sensor's message history as a list, newest first. When the control loads outside the
 * designer and the list is still empty, it fetches up to 1000 stored messages for the SensorID
 * dependency property and fills the observable collection on the UI thread. After that,
 * NewDataMessage puts live messages for the same sensor at the front. The list control binds
 * straight to that collection, so each change shows without a manual refresh.
 */
namespace ZalleDex
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using Belvador;

    public partial class ViewHistory : UserControl, IUpdateOnDataMessage
    {

        public ObservableCollection<DataMessage> MessageList
        {
            get
            {
                return _messageList;
            }
        }
        private ObservableCollection<DataMessage> _messageList = new ObservableCollection<DataMessage>();

        /// <summary>
        /// Runs synchronously on the UI thread, because an ObservableCollection bound to a control
        /// must be changed there. It replaces the whole contents rather than merging.
        /// </summary>
        private void LoadMessageList(List<DataMessage> messages)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                _messageList.Clear();
                foreach (var m in messages)
                {
                    _messageList.Add(m);
                }
            }));
        }

        public long SensorID
        {
            get { return (long)GetValue(SensorIDProperty); }
            set { SetValue(SensorIDProperty, value); }
        }
        public static readonly DependencyProperty SensorIDProperty = DependencyProperty.Register("SensorID", typeof(long), typeof(ViewHistory), new UIPropertyMetadata(0L));


        public ViewHistory()
        {
            InitializeComponent();
            // Binding to the same collection instance means later Clear, Add and Insert calls
            // update the list in place.
            uxMessageList.DataContext = this.MessageList;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {             
                // Loading only while the list is empty keeps a later Loaded event, such as
                // re-showing the control, from wiping messages that were already inserted live.
                if (this.MessageList.Count == 0)
                {
                    // The limit is applied by the query before sorting, so at most 1000 rows are
                    // shown, ordered newest first.
                    this.LoadMessageList(DataMessage.LoadBySensorWithLimit(this.SensorID, 1000).OrderByDescending(m => m.MessageDate).ToList());
                }                              
            }
        }

        public void NewDataMessage(DataMessage message)
        {
            // Queued asynchronously so callers on other threads are not blocked. The sensor check
            // runs on the UI thread, where SensorID can be read.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (message.SensorID == this.SensorID)
                {
                    // Inserting at index 0 keeps the newest-first order set by the initial load.
                    this.MessageList.Insert(0, message);
                }               
            }));
        }
    }
}
