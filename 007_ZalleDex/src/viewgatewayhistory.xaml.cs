/*
 * Shows the received messages of the gateway chosen by GatewayID, newest first, in uxMessageList,
 * which is bound to an observable list. On first load it fills the list from storage, capped at
 * 1000 messages. After that, NewGatewayMessage, which can be called from any thread, puts each
 * live message for the same gateway at the top. Every change to the list goes through the
 * Dispatcher, because a collection bound to WPF controls must be changed on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Belvador;
using static Belvador.RendaDex;
using System.Collections.ObjectModel;
using EllaTix;

namespace ZalleDex
{
    public partial class ViewGatewayHistory : UserControl, IUpdateOnGatewayMessage
    {
        /// <summary>
        /// Dependency property so GatewayID can be set from XAML or bindings; it defaults to 0 and
        /// must be set before the control loads, because loading reads it once.
        /// </summary>
        public static readonly DependencyProperty GatewayIDProperty = DependencyProperty.Register(
            "GatewayID",
            typeof(long),
            typeof(ViewGatewayHistory),
            new UIPropertyMetadata(0L));

        ObservableCollection<GatewayMessage> _messageList = new ObservableCollection<GatewayMessage>();
        public ObservableCollection<GatewayMessage> MessageList { get { return _messageList; } }

        /// <summary>
        /// Replaces the list contents on the UI thread; Invoke blocks the caller until the copy is
        /// done.
        /// </summary>
        void LoadMessageList(List<GatewayMessage> messages)
        {   
            this.Dispatcher.Invoke(new Action(() =>
                {
                    _messageList.Clear();

                    foreach (GatewayMessage message in messages)
                    {
                        _messageList.Add(message);
                    }
                }));
        }

        public long GatewayID
        {
            get { return (long)GetValue(GatewayIDProperty); }
            set { SetValue(GatewayIDProperty, value); }
        }

        public ViewGatewayHistory()
        {
            InitializeComponent();
            uxMessageList.DataContext = MessageList;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips the storage query when running in the designer.
            bool isInDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());

            if (!isInDesignMode)
            {
                // Only an empty list is filled, so loading the control again keeps what it already
                // has, including live messages.
                if (MessageList.Count == 0)
                {
                    // Loads up to 1000 messages for this gateway, then sorts them newest first by
                    // ReceivedDate, matching the top insertion of live messages.
                    LoadMessageList(GatewayMessage.LoadByGatewayWithLimit(GatewayID, 1000).OrderByDescending(m => m.ReceivedDate).ToList());
                }
            }
        }


        public void NewGatewayMessage(GatewayMessage message)
        {
            this.Dispatcher.BeginInvoke(new Action(()=>{
                // The gateway check runs on the UI thread, where the GatewayID dependency property
                // can be read; messages for other gateways are dropped.
                if (message.GatewayID == GatewayID)
                {
                    // Inserting at index 0 keeps newest first; nothing trims the list, so it can
                    // grow past the 1000 messages loaded at start.
                    MessageList.Insert(0, message);
                }
            }));
        }
    }
}
