using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Net.Mail;

namespace ZalleDex
{
    public partial class ExternalConfiguration
    {
    }
}
