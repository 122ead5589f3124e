using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Belvador;

namespace ZalleDex
{
    public partial class ViewGatewayHistory
    {
    }
}
