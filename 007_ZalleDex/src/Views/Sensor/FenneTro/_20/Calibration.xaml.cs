namespace ZalleDex.Views.Sensor.FenneTro._20
{
	using System.Windows;
	using System.Windows.Controls;

	using Belvador;
	using EllaTix;

	/// <summary>
	/// Interaction logic for calibration20.xaml
	/// </summary>
	public partial class Calibrate20 : UserControl, ISensor, IDesktopInstance
	{
		#region Fields

		/// <summary>The selected calibration value.</summary>
		private int comboVal;

		#endregion

		#region Constructors

		public Calibrate20()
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
				this.CanUpdate.Visibility = Visibility.Visible;
				this.CantUpdate.Visibility = Visibility.Collapsed;

				if (this.Sensor.Calibration4 == 0)
				{
					this.comboVal = 0;
					this.cmbo.SelectedItem = this.cmbo.Items.GetItemAt(0);
				}
				else if (this.Sensor.Calibration4 == 1)
				{
					this.comboVal = 1;
					this.cmbo.SelectedItem = this.cmbo.Items.GetItemAt(1);
				}
				else if (this.Sensor.Calibration4 == 2)
				{
					this.comboVal = 2;
					this.cmbo.SelectedItem = this.cmbo.Items.GetItemAt(2);
				}
				else if (this.Sensor.Calibration4 == 3)
				{
					this.comboVal = 3;
					this.cmbo.SelectedItem = this.cmbo.Items.GetItemAt(3);
				}
				else if (this.Sensor.Calibration4 == 4)
				{
					this.comboVal = 4;
					this.cmbo.SelectedItem = this.cmbo.Items.GetItemAt(4);
				}
				else if (this.Sensor.Calibration4 == 5)
				{
					this.comboVal = 5;
					this.cmbo.SelectedItem = this.cmbo.Items.GetItemAt(5);
				}
			}
			else
			{
				this.CanUpdate.Visibility = Visibility.Collapsed;
				this.CantUpdate.Visibility = Visibility.Visible;
			}
		}

		/// <summary>The ux default_ click.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void uxDefault_Click(object sender, RoutedEventArgs e)
		{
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
			try
			{
				this.Sensor.Calibration4 = this.comboVal;
				this.Sensor.Save();
				this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
				this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
			}
			catch (System.Exception ex)
			{
				MessageBox.Show("error: " + ex.Message);
			}
		}

		/// <summary>The zero.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void Zero(object sender, RoutedEventArgs e)
		{
			this.comboVal = 0;
		}

		/// <summary>The one.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void One(object sender, RoutedEventArgs e)
		{
			this.comboVal = 1;
		}

		/// <summary>The two.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void Two(object sender, RoutedEventArgs e)
		{
			this.comboVal = 2;
		}

		/// <summary>The three.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void Three(object sender, RoutedEventArgs e)
		{
			this.comboVal = 3;
		}

		/// <summary>The four.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void Four(object sender, RoutedEventArgs e)
		{
			this.comboVal = 4;
		}

		/// <summary>The Five.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void Five(object sender, RoutedEventArgs e)
		{
			this.comboVal = 5;
		}

		#endregion
	}
}
