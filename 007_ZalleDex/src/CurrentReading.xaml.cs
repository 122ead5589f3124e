/*
 * Shows a message's display text with its local date and time, and uses the assigned sensor as the
 * binding source for the rest of the view.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for CurrentReading.xaml
    /// </summary>
    public partial class CurrentReading : UserControl
    {
        private DataMessage _DataMessage;
        private Sensor _Sensor;

        public DataMessage DataMessage
        {
            get
            {
                return _DataMessage;
            }
            set
            {
                _DataMessage = value;
                // A null message is stored but leaves the previous text on screen.
                if (_DataMessage != null)
                {
                    uxCurrentReading.Content = _DataMessage.DisplayData;
                    // Date and time are converted to local time and shown on two lines.
                    uxTitle.Content = _DataMessage.MessageDate.ToLocalTime().ToShortDateString() + "\r\n" + _DataMessage.MessageDate.ToLocalTime().ToShortTimeString();
                }
            }
        }

        public Sensor Sensor
        {
            get
            {
                return _Sensor;
            }
            set
            {
                _Sensor = value;
                // The sensor becomes the DataContext, so XAML bindings in this view resolve
                // against it.
                this.DataContext = value;
            }
        }

        public CurrentReading()
        {
            InitializeComponent();

        }
    }
}
