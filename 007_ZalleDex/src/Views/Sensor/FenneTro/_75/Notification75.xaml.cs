/*
 * Maps a two-item combo box and a numeric text box onto the compare type and compare value of a
 * notification rule.
 */
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._75
{
	/// <summary>
	/// Interaction logic for Notification75.xaml
	/// </summary>
	public partial class Notification75 : UserControl, IApplicationControlBase
	{
		public Notification75()
		{
			InitializeComponent();
		}

		

		#region IApplicationControlBase Members

		public Belvador.eCompareType CompareType
		{
			get
			{
				// Index 0 reads as Equal_To; every other index, including -1 when nothing is
				// selected, reads as Not_Equal_To.
				return (uxCompareType.SelectedIndex == 0 ? Belvador.eCompareType.Equal_To : Belvador.eCompareType.Not_Equal_To);
			}
			set
			{
				switch (value)
				{
					case Belvador.eCompareType.Equal_To:
					// Greater_Than and Less_Than share indices with Equal_To and Not_Equal_To, so
					// they read back as those two types.
					case Belvador.eCompareType.Greater_Than:
						uxCompareType.SelectedIndex = 0;
						break;
					case Belvador.eCompareType.Not_Equal_To:
					case Belvador.eCompareType.Less_Than:
						uxCompareType.SelectedIndex = 1;
						break;
					default:
						uxCompareType.SelectedIndex = 0;
						break;
				}
			}
		}

		public string CompareValue
		{
			get { double val = uxCompareValue.Text.ToDouble(); return (val == double.MinValue ? 0 : val).ToString(); }
			set
			{
				double f = value.ToDouble();
				// The same double.MinValue check applies here, so the box always holds a formatted
				// number.
				if (f == double.MinValue) f = 0;
				uxCompareValue.Text = f.ToString();
			}
		}

		public string CompareLabel { get { return uxLabel.Content.ToString(); } }

		#endregion
	}
}
