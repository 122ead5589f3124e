/*
 * Edits one alert rule as a two-way comparison plus an integer threshold, exposing the combo box
 * and text box through the properties the alert screens read and write.
 */
namespace ZalleDex.Views.Sensor.FenneTro._22;

using Belvador;
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;

public partial class Notification22 : UserControl, IApplicationControlBase {

	public Notification22() {
		this.InitializeComponent( );
	}

	public eCompareType CompareType {
		get => this.uxCompareType.SelectedIndex == 0 ? eCompareType.GreaterThan : eCompareType.LessThan;
		// Each ...Equal variant maps to the index of its strict form, so setting GreaterThanEqual
		// reads back as GreaterThan. Any other value selects index 0.
		set {
			switch(value) {
			case eCompareType.GreaterThan:
			case eCompareType.GreaterThanEqual:
				this.uxCompareType.SelectedIndex = 0;
				break;
			case eCompareType.LessThan:
			case eCompareType.LessThanEqual:
				this.uxCompareType.SelectedIndex = 1;
				break;
			default:
				this.uxCompareType.SelectedIndex = 0;
				break;
			}
		}
	}

	public string CompareValue {
		get { int val = this.uxCompareValue.Text.ToInt( ); return (val == Int32.MinValue ? 0 : val).ToString( ); }
		set {
			int val = value.ToInt( );
			// An Int32.MinValue result is shown as 0 rather than as that number.
			if(val == Int32.MinValue) val = 0;
			this.uxCompareValue.Text = val.ToString( );
		}
	}

	public String CompareLabel {
		get { return this.uxLabel.Content.ToString( ); }
	}
}
