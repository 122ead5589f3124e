/*
 * Exposes a fixed equality comparison whose value is the choice in a two-item selector: index 0
 * reads as "True" and any other index as "False", while setting a true value selects 0 and
 * anything else selects 1. Setting CompareType is ignored.
 */
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._51
{
	/// <summary>
	/// Interaction logic for Notification51.xaml
	/// </summary>
	public partial class Notification51 : UserControl, IApplicationControlBase
	{
		public Notification51()
		{
			InitializeComponent();
		}

		public eCompareType CompareType
        {
			get { return Belvador.eCompareType.EQUALS; }
			set {}
		}

		public string CompareValue
		{
			get { return (uxCompareValue.SelectedIndex == 0).ToString(); } 
			set { uxCompareValue.SelectedIndex = value.ToBool() ? (0) : (1); }
		}
		
		public string CompareLabel
		{
			get { return uxLabel.Content.ToString(); }
		}
	}
}
