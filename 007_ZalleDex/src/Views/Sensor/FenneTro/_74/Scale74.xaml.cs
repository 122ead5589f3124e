/*
 * Edits the scaling of a sensor whose stored values are labelled 0 Volt and 10 Volt. On load it
 * fills three text boxes with that sensor's low value, high value and label. On save it checks
 * them, writes them through SensorScale, reloads the sensor on the desktop and opens its details
 * view. Sensor must be set before Page_Load, and DesktopInstance before a save.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._74
{
	/// <summary>
	/// Interaction logic for Scale74.xaml
	/// </summary>
	public partial class Scale74 : UserControl, ISensor, IDesktopInstance
	{
		public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale74), new UIPropertyMetadata(null));

		public Scale74()
		{
			InitializeComponent();
		}

		#region DesktopInstance


		private Desktop desktopInstance;
		public Desktop DesktopInstance { get { return desktopInstance; } set { desktopInstance = value; } }

		#endregion


		/// <summary>
		/// The sensor is kept as the DataContext, so XAML bindings and this property share one
		/// object; a DataContext of any other type reads as null.
		/// </summary>
		public Belvador.Sensor Sensor
		{
			get { return this.DataContext as Belvador.Sensor; }
			set { this.DataContext = value; }
		}

		public void Page_Load(object sender, RoutedEventArgs e)
		{
			// Reads Sensor.SensorID, so a null Sensor here throws.
			ux0Value.Text = Belvador.ZeroToTenVolts.GetLowValue(this.Sensor.SensorID).ToString();
			ux1Value.Text = Belvador.ZeroToTenVolts.GetHighValue(this.Sensor.SensorID).ToString();
			uxLabel.Text = Belvador.ZeroToTenVolts.GetLabel(this.Sensor.SensorID);
		}

		private void uxSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// All three keys are added up front so SensorScale always receives them; the
				// checks below overwrite each one or throw.
				NameValueCollection newValueAttributes = new NameValueCollection();
				newValueAttributes.Add("lowValue", "");
				newValueAttributes.Add("highValue", "");
				newValueAttributes.Add("label", "");

				double temp;
				if (!string.IsNullOrWhiteSpace(ux0Value.Text))
				{
					// The stored text is the parsed double's ToString, so "5.50" is saved as
					// "5.5".
					if (double.TryParse(ux0Value.Text, out temp)) newValueAttributes["lowValue"] = temp.ToString();
					else throw new Exception("0 Volt value Must be numeric.");
				}
				else throw new Exception("0 Volt value Must be numeric.");

				if (!string.IsNullOrWhiteSpace(ux1Value.Text))
				{
					if (double.TryParse(ux1Value.Text, out temp)) newValueAttributes["highValue"] = temp.ToString();
					else throw new Exception("10 Volt value Must be numeric.");
				}
				else throw new Exception("10 Volt value Must be numeric.");

				if (!string.IsNullOrWhiteSpace(uxLabel.Text)) newValueAttributes["label"] = uxLabel.Text;
				else throw new Exception("Label value must contain at least any one character.");

				NameValueCollection dbresult;
				Belvador.BelvadorApplicationBase.SensorScale(this.Sensor, newValueAttributes, out dbresult);

				// The sensor is reloaded before FindSensor supplies the object the details view is
				// built from.
				DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
				MessageBox.Show("Success");
				DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
			}
			catch (Exception ex)
			{
				// Only the check messages above, matched by their words, are shown in full; any
				// other failure shows a generic message. Every failure is logged.
				if (ex.Message.ToLower().Contains("label") || ex.Message.ToLower().Contains("10 volt") || ex.Message.ToLower().Contains("0 volt")) MessageBox.Show("ERROR: " + ex.Message);
				else MessageBox.Show("ERROR: save not successful!");
				Desktop.Log("Scale1: " + ex.Message);
			}
		}


	}
}
