namespace ZalleDex.Views.Sensor.FenneTro._1
{
	using System.Windows;
	using System.Windows.Controls;

	using Belvador;
	using EllaTix;

	/// <summary>
	/// Interaction logic for calibrate1.xaml
	/// </summary>
	public partial class Calibrate1 : UserControl, ISensor, IDesktopInstance
	{
		#region Constructors

		public Calibrate1()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Public Properties

		/// <summary>Gets or sets DesktopInstance.</summary>
		public Desktop DesktopInstance { get; set; }

		/// <summary>Gets or sets Sensor.</summary>
		public Sensor Sensor
		{
			get
			{
				// Returns null when DataContext holds anything but a Sensor; the handlers below
				// dereference it without a check, so a Sensor must be assigned before the control
				// loads.
				return this.DataContext as Sensor;
			}
			set
			{
				this.DataContext = value;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>The page_ load.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void Page_Load(object sender, RoutedEventArgs e)
		{
			if (this.Sensor.CanUpdate)
			{
				this.CanUpDate.Visibility = Visibility.Visible;
				this.CantUpDate.Visibility = Visibility.Collapsed;

				if (new System.Version(this.Sensor.FirmwareVersion) > new System.Version("2.0.0.0") || this.Sensor.SensorTypeID == 4)
				{
					this.uxLastDataMessage.Visibility = Visibility.Visible;
					// Both boxes start with the same reading at three decimals, or empty when no
					// message exists; uxSave_Click treats the second box as the user's value.
					this.uxLastDataMessage.Text = this.Sensor.LastDataMessage != null ? this.Sensor.LastDataMessage.AppBase.PlotValue.ToDouble().ToString("0.000") : string.Empty;
					this.uxLastDataMessage2.Visibility = Visibility.Visible;
					this.uxLastDataMessage2.Text = this.Sensor.LastDataMessage != null ? this.Sensor.LastDataMessage.AppBase.PlotValue.ToDouble().ToString("0.000") : string.Empty;
					this.lab1.Visibility = Visibility.Visible;
					this.lab2.Visibility = Visibility.Visible;
				}
				else
				{
					this.uxLastDataMessage.Visibility = Visibility.Collapsed;
					this.uxLastDataMessage2.Visibility = Visibility.Collapsed;
					this.lab2.Visibility = Visibility.Collapsed;
					this.lab1.Visibility = Visibility.Collapsed;
				}
			}
			else
			{
				this.CanUpDate.Visibility = Visibility.Collapsed;
				this.CantUpDate.Visibility = Visibility.Visible;
			}
		}

		/// <summary>The ux default_ click.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void uxDefault_Click(object sender, RoutedEventArgs e)
		{
			// Save runs before UpdateSensorFromDatabase so the reload sees the defaults, and the
			// details view is built from the sensor FindSensor returns.
			this.Sensor.SetDefaults();
			this.Sensor.Save();
			this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
			this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
		}

		/// <summary>The ux save_ click.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void uxSave_Click(object sender, RoutedEventArgs e)
		{
			if (new System.Version(this.Sensor.FirmwareVersion) > new System.Version("2.0.0.0") || this.Sensor.SensorTypeID == 4)
			{
				int secondsLastValue = (Belvador.ExtentionMethods.LinearInterpolation(uxLastDataMessage.Text.ToDouble(), Analog.GetLowValue(this.Sensor.SensorID), 0, Analog.GetHighValue(this.Sensor.SensorID), 1.25) * 1000).ToInt();
				int secondsUserValue = (Belvador.ExtentionMethods.LinearInterpolation(uxLastDataMessage2.Text.ToDouble(), Analog.GetLowValue(this.Sensor.SensorID), 0, Analog.GetHighValue(this.Sensor.SensorID), 1.25) * 1000).ToInt();
				// If either mapped value is zero or negative, Calibration1 is left as it was, but
				// the sensor is still saved and the view still changes.
				if (secondsLastValue > 0 && secondsUserValue > 0)
				{
					// A Calibration1 equal to uint.MaxValue is replaced by a base of 12200, or
					// 3200 for type 4, before it is used as a divisor below.
					if (this.Sensor.Calibration1 == uint.MaxValue)
					{
						if (this.Sensor.SensorTypeID != 4)
						{
							this.Sensor.Calibration1 = 12200;
						}
						else
						{
							this.Sensor.Calibration1 = 3200;
						}
					}

					// These lines scale Calibration1 by about user value over last value. With
					// Calibration1 12200 and secondsLastValue 1000, reverse is about 1678, and
					// secondsUserValue 1100 then gives 1100 × 20470 / 1678 = 13418 by integer
					// division.
					int reverse = (secondsLastValue * 20470 / this.Sensor.Calibration1).ToInt();
					// A reverse of zero would divide by zero in the next step, so in that case
					// Calibration1 keeps its value.
					if (reverse > 0)
					{
						this.Sensor.Calibration1 = (secondsUserValue * 20470) / reverse;
					}
				}

				this.Sensor.Save();
				this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
				this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
			}
		}

		#endregion
	}
}
