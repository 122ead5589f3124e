/*
 * Notification panel that always compares for equality against a True/False choice picked in a
 * two-item combo box.
 */
using EllaTix;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._54
{
	public partial class Notification54 : UserControl, IApplicationControlBase
	{
		public Belvador.eCompareType CompareType
		{
			get { return Belvador.eCompareType.Equal; }
			set { }
		}

		public string CompareValue
		{
			// Index 0 is the True item, so this returns "True" or "False"; the setter maps back.
			get { return (uxCompareValue.SelectedIndex == 0).ToString(); }
			set { uxCompareValue.SelectedIndex = value.ToBool() ? 0 : 1; }
		}

		public string CompareLabel
		{
			get { return uxLabel.Content.ToString() ; }
		}

		public Notification54()
		{
			this.InitializeComponent();
		}
	}
}
