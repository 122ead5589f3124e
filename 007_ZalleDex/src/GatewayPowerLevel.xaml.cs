/*
 * Code-behind for a user control whose constructor only loads its XAML; it adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for GatewayPowerLevel.xaml
    /// </summary>
    public partial class GatewayPowerLevel : UserControl
    {
        public GatewayPowerLevel()
        {
            InitializeComponent();
        }
    }

}
