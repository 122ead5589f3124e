/*
 * Notification settings control for a sensor that alerts on any reading. It always reports compare
 * type Any with the value "1" and ignores whatever the host assigns.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using static Belvador.BelvadorApplicationBase;

namespace ZalleDex.Views.Sensor.FenneTro._39
{
    /// <summary>
    /// Interaction logic for Notification39.xaml
    /// </summary>
    public partial class Notification39 : UserControl, IApplicationControlBase
    {
        public Notification39()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Compare type
        /// </summary>
        public Belvador.eCompareType CompareType
        {
            // The setters are empty, so values from an existing notification are discarded and the
            // getters never change.
            get { return eCompareType.Any; }
            set {}
        }

        /// <summary>
        /// Compare value
        /// </summary>
        public string CompareValue
        {
            get { return "1"; }
            set { }
        }

        public string CompareLabel
        {
            // Throws if the label has no content.
            get { return this.uxLabel.Content.ToString(); }
        }
    }
}
