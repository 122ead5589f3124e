/*
 * Code-behind for a user control whose constructor just loads the XAML layout; it holds no other
 * logic.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for GatewaySignalStrength.xaml
    /// </summary>
    public partial class GatewaySignalStrength : UserControl
    {
        public GatewaySignalStrength()
        {
            InitializeComponent();
        }
    }
}
