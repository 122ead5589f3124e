using Belvador;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ZalleDex
{
	public class _MaxThreshold33 : UserControl, ISensor, IComponentConnector
	{
		public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_MaxThreshold33), new UIPropertyMetadata(null));

		internal TextBox uxMaxThreshold;

		internal Slider uxMaxThresholdSlider;

		private bool _contentLoaded;

		public Belvador.Sensor Sensor
		{
			get
			{
				return base.DataContext as Belvador.Sensor;
			}
			set
			{
				base.DataContext = value;
			}
		}

		public _MaxThreshold33()
		{
			this.InitializeComponent();
		}

		private void Page_Load(object sender, RoutedEventArgs e)
		{
			this.uxMaxThresholdSlider.Minimum = 10.0;
			this.uxMaxThresholdSlider.Maximum = 3000.0;
			this.uxMaxThresholdSlider.IsSnapToTickEnabled = true;
			this.uxMaxThresholdSlider.TickFrequency = 10.0;
			this.uxMaxThreshold.Text = this.Sensor.MaximumThreshold.ToString();
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			bool contentLoaded = this._contentLoaded;
			if (!(contentLoaded))
			{
				this._contentLoaded = true;
				Uri resourceLocator = new Uri("/Express;component/views/sensor/fennetro/33/_maxthreshold33.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((_MaxThreshold33)target).Loaded += new RoutedEventHandler(this.Page_Load);
				break;
			case 2:
				this.uxMaxThreshold = (TextBox)target;
				break;
			case 3:
				this.uxMaxThresholdSlider = (Slider)target;
				break;
			default:
				this._contentLoaded = true;
				break;
			}
		}
	}
}
