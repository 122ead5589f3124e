/*
 * Edits a sensor's calibration as small integer fields packed into three 32-bit calibration
 * values. Page_Load unpacks Calibration1 to Calibration3 into text boxes when the sensor can be
 * updated. uxSave_Click packs the boxes back in the same byte layout, saves, refreshes the
 * desktop's copy from the database and returns to the details view. uxDefault_Click follows the
 * same save, refresh and return path after restoring defaults. DesktopInstance must be set before
 * either button is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Belvador;
using EllaTix;
using Brushes = System.Windows.Media.Brushes;

namespace ZalleDex.Views.Sensor.FenneTro._50
{
	/// <summary>
	/// Interaction logic for Calibrate50.xaml
	/// </summary>
	public partial class Calibrate50 : UserControl, ISensor, IDesktopInstance
	{
		public Calibrate50()
		{
			InitializeComponent();
		}

		#region Private members

		private Desktop _DesktopInstance;
		public Desktop DesktopInstance
		{
			get { return _DesktopInstance; }
			set { _DesktopInstance = value; }
		}

		#endregion

		/// <summary>
		/// Reads the sensor from DataContext, so it is null when DataContext holds anything else;
		/// every handler here dereferences it.
		/// </summary>
		public Belvador.Sensor Sensor
		{
			get { return DataContext as Belvador.Sensor; }
			set
			{
				DataContext = value;
			}
		}

		private void uxDefault_Click(object sender, RoutedEventArgs e)
		{
			// Save must come before UpdateSensorFromDatabase so the desktop reloads the defaults
			// just written, and FindSensor then hands that refreshed instance to the details view.
			Sensor.SetDefaults();
			Sensor.Save();
			DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
			DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
		}

		private void uxSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Int32 uxHookOnTimeInteger = uxHookOnTime.Text.ToInt();
				Int32 uxHookOffTimeInteger = uxHookOffTime.Text.ToInt();
				Int32 uxRingOnTimeInteger = uxRingOnTime.Text.ToInt();
				Int32 uxRingOffTimeInteger = uxRingOffTime.Text.ToInt();
				
				// Each value takes one byte, so it should be in 0 to 255. BitConverter uses the
				// machine byte order and Page_Load unpacks with the same order; on little-endian,
				// hook on 10, off 20, ring on 30, off 40 give 0x281E140A.
				Byte[] bytes = new Byte[4];
				bytes[0] = (Byte)uxHookOnTimeInteger;
				bytes[1] = (Byte)uxHookOffTimeInteger;
				bytes[2] = (Byte)uxRingOnTimeInteger;
				bytes[3] = (Byte)uxRingOffTimeInteger;

				Sensor.Calibration1 = BitConverter.ToUInt32(bytes, 0);

				Int32 uxCIDStopTimeInteger = uxCIDStopTime.Text.ToInt();
				Int32 uxCATTimeInteger = uxCatTime.Text.ToInt();

				// Byte 0 holds the CID stop time, byte 1 stays zero and bytes 2 to 3 hold the CAT
				// time as a 16-bit value, matching the ToUInt16 read at offset 2 in Page_Load.
				bytes = new Byte[4];
				bytes[0] = (Byte)uxCIDStopTimeInteger;
				Array.Copy(BitConverter.GetBytes((Int16)uxCATTimeInteger), 0, bytes, 2, 2);
				Sensor.Calibration2 = BitConverter.ToUInt32(bytes, 0);

				Int32 uxOutsideLineSequence1Integer = uxOutsideLineSequence1.Text.ToInt();
				Int32 uxOutsideLineSequence2Integer = uxOutsideLineSequence2.Text.ToInt();
				Int32 uxOutsideLineSequence3Integer = uxOutsideLineSequence3.Text.ToInt();
				Int32 uxOutsideLineSequence4Integer = uxOutsideLineSequence4.Text.ToInt();

				bytes = new Byte[4];
				bytes[0] = (Byte)uxOutsideLineSequence1Integer;
				bytes[1] = (Byte)uxOutsideLineSequence2Integer;
				bytes[2] = (Byte)uxOutsideLineSequence3Integer;
				bytes[3] = (Byte)uxOutsideLineSequence4Integer;
				Sensor.Calibration3 = BitConverter.ToUInt32(bytes, 0);

				// Properties assigned above remain on the in-memory sensor if a later parse
				// throws, but Save is reached only once all three values were built.
				Sensor.Save();
				DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
				DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show("error: " + ex.Message);
			}
		}

		private void Page_Load(object sender, RoutedEventArgs e)
		{
			if (Sensor.CanUpdate)
			{
				CanUpDate.Visibility = Visibility.Visible;
				CantUpDate.Visibility = Visibility.Collapsed;
				// Convert.ToUInt32 throws for a stored value outside the UInt32 range, and this
				// handler has no catch.
				var bytes = BitConverter.GetBytes(Convert.ToUInt32(Sensor.Calibration1));

				uxHookOnTime.Text = bytes[0].ToInt().ToString();
				uxHookOffTime.Text = bytes[1].ToInt().ToString();
				uxRingOnTime.Text = bytes[2].ToInt().ToString();
				uxRingOffTime.Text = bytes[3].ToInt().ToString();


				bytes = BitConverter.GetBytes(Convert.ToUInt32(Sensor.Calibration2));
				
				uxCIDStopTime.Text = bytes[0].ToInt().ToString();
				uxCatTime.Text = BitConverter.ToUInt16(bytes, 2).ToString();

				bytes = BitConverter.GetBytes(Convert.ToUInt32(Sensor.Calibration3));
				uxOutsideLineSequence1.Text = bytes[0].ToInt().ToString();
				uxOutsideLineSequence2.Text = bytes[1].ToInt().ToString();
				uxOutsideLineSequence3.Text = bytes[2].ToInt().ToString();
				uxOutsideLineSequence4.Text = bytes[3].ToInt().ToString();
				

			}
			else
			{
				// Sensors that cannot be updated get the other panel, and the text boxes stay
				// unfilled.
				CanUpDate.Visibility = Visibility.Collapsed;
				CantUpDate.Visibility = Visibility.Visible;
			}
		}
	}
}
