using Belvador;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ZalleDex.Views.Sensor.FenneTro._33
{
	public class Notification33 : UserControl, IApplicationControlBase, IComponentConnector
	{
		internal Label uxLabel;

		internal ComboBox uxCompareValue;

		private bool _contentLoaded;

		public eCompareType CompareType
		{
			get
			{
				return eCompareType.Equal;
			}
			set
			{
			}
		}

		public string CompareValue
		{
			get
			{
				return (this.uxCompareValue.SelectedIndex == 0).ToString();
			}
			set
			{
				this.uxCompareValue.SelectedIndex = (EllaTix.Extensions.ToBool(value) ? 0 : 1);
			}
		}

		public string CompareLabel
		{
			get
			{
				return this.uxLabel.Content.ToString();
			}
		}

		public Notification33()
		{
			this.InitializeComponent();
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			bool contentLoaded = this._contentLoaded;
			if (!(contentLoaded))
			{
				this._contentLoaded = true;
				Uri resourceLocator = new Uri("/Express;component/views/sensor/fennetro/33/notification33.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				this.uxLabel = (Label)target;
				break;
			case 2:
				this.uxCompareValue = (ComboBox)target;
				break;
			default:
				this._contentLoaded = true;
				break;
			}
		}
	}
}
