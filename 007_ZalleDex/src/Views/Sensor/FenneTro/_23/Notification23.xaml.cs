/*
 * Edits a yes/no alert rule: the comparison is always Equal, and the value is the combo box
 * choice, "True" for the first item and "False" otherwise.
 */
using Belvador;
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._23;

public partial class Notification23 : UserControl, IApplicationControlBase
{

	public Notification23()
	{
		this.InitializeComponent( );
	}

	public eCompareType CompareType
	{
		get => eCompareType.Equal;
		set { }
	}

	public string CompareValue
	{
		get => (this.uxCompareValue.SelectedIndex == 0).ToString( );
		set => this.uxCompareValue.SelectedIndex = value.ToBool( ) ? 0 : 1;
	}

	public String CompareLabel
	{
		get => this.uxLabel.Content.ToString( );
	}
}
