/*
 * Hosts the shared Notification2 editor from markup; the code-behind only builds the component
 * tree.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

using EllaTix;
using Belvador;

#endregion

namespace ZalleDex.Views.Sensor.FenneTro._35
{
    public partial class Notification35 : UserControl
    {
        public Notification35()
        {
            InitializeComponent();
        }
    }
}
