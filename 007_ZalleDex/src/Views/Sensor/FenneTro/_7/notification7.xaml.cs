/*
 * Presents a yes/no comparison choice as a two-item selector and exposes it through the compare
 * members. The comparison is always equality, and the value is passed as a "True"/"False" string.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._7
{
	/// <summary>
	/// Interaction logic for Notification7.xaml
	/// </summary>
	public partial class Notification7 : UserControl, IApplicationControlBase
	{
		public Notification7()
		{
			this.InitializeComponent();
		}
		
		#region IApplicationControlBase Members

        public eCompareType CompareType
        {
            get { return eCompareType.Equal; }
            set { }
        }

        public string CompareValue
        {
            get { return (uxCompareValue.SelectedIndex == 0).ToString(); }
            // Index 0 stands for true, so "True" selects item 0 and anything ToBool reads as false
            // selects item 1.
            set { uxCompareValue.SelectedIndex = EllaTix.Extensions.ToBool(value) ? 0 : 1; }
        }

		public string CompareLabel
        {
			get { return this.uxLabel.Content.ToString(); }
		}

		#endregion
	}
}
