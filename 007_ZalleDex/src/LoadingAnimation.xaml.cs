using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// The busy indicator that Desktop shows while the sensor list loads and SensorDetails shows while a CSV export runs.
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            InitializeComponent();
        }
    }
}
