/*
 * Edits one sensor notification that drives a relay on a control device. The constructor loads the
 * sensor and the notification's first recipient, and it picks a compare editor by type name.
 * Page_Load fills the dropdowns and restores the relay, action and timer choices from the
 * recipient's pipe-separated properties. The image and timer click handlers flip the relay and
 * isTimerActive fields along with the matching visuals. Save_Click writes the form back and packs
 * relay, action and timer into the same four-field string that Page_Load parses; it creates day
 * schedules and a sensor link only when the notification's ID is still long.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;
using static Belvador.BelvadorApplicationBase;

namespace ZalleDex {
	/// <summary>
	/// Interaction logic for ControlNotification.xaml
	/// </summary>
	public partial class ControlNotification : UserControl, IDesktopInstance, ISensor {
		public Sensor Sensor { get; set; }
		public Desktop DesktopInstance { get; set; }
		/// <summary>
		/// The notification lives in DataContext, so XAML bindings and this property see the same
		/// object.
		/// </summary>
		public Notification Notification {
			get { return this.DataContext as Notification; }
			set { this.DataContext = value; }
		}
		/// <summary>
		/// Recipient whose SerializedRecipientProperties carry relay, action and timer; Page_Load
		/// restores from it only when its NotificationID is not long.MinValue.
		/// </summary>
		public NotificationRecipient NotiRep { get; set; }

		/// <summary>
		/// Current relay action, one of "off", "on" or "toggle", kept in step with uxImgChangeValue
		/// holding 1, 2 or 3 respectively.
		/// </summary>
		private string relay;
		/// <summary>
		/// True while the timer field is shown; TimeChange flips it and Page_Load sets it from the
		/// saved timer.
		/// </summary>
		bool isTimerActive;
		/// <summary>
		/// Compare editor built in the constructor and hosted in uxCompareValue; Save_Click copies
		/// CompareType and CompareValue back from it.
		/// </summary>
		private IApplicationControlBase AppControl;

		public ControlNotification(Notification noti) {
			InitializeComponent();
			this.Notification = noti;
			this.Sensor = Sensor.Load(noti.SensorID);
			// Only the first recipient stored for this notification is edited; if none exists, a
			// fresh one is created here and saved later by Save_Click.
			this.NotiRep = NotificationRecipient.LoadByNotificationID(this.Notification.NotificationID).FirstOrDefault();
			if (this.NotiRep == null)
			  this.NotiRep = new NotificationRecipient();

			// For example, a BelvadorApplicationID of 5 looks up a type named "Notification5".
			AppControl = this.setNotification(string.Format("Notification{0}", this.Sensor.BelvadorApplicationID));

		}

		/// <summary>
		/// Scans every loaded assembly for a type whose simple name equals className and which
		/// implements IApplicationControlBase, taking the first match. With no match it uses
		/// SimpleNotification. The instance is built with the parameterless constructor.
		/// </summary>
		public IApplicationControlBase setNotification(string className) {

			var foundType = AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes(), (assembly, type) => new { assembly, type })
				.Where(e => e.type.Name == className && typeof(IApplicationControlBase).IsAssignableFrom(e.type))
				.Select(e => e.type).FirstOrDefault();

			if (foundType == null)
				foundType = typeof(SimpleNotification);

			return Activator.CreateInstance(foundType) as IApplicationControlBase;
		}

		/// <summary>
		/// Fills the dropdowns and sets the default choices: relay 1, action off and no timer. It
		/// then overrides those defaults from the saved recipient properties when a saved recipient
		/// exists.
		/// </summary>
		private void Page_Load(object sender, RoutedEventArgs e) {

			Belvador.Control_1 control = new Belvador.Control_1();
			List<ComboboxPairs> pair = new List<ComboboxPairs>();
			List<ComboboxPairs> controlSensors = new List<ComboboxPairs>();
			List<Sensor> sensors = Sensor.LoadByCsNetID(1);
			control.SetSensorAttributes(Sensor.SensorID);
			relay = "off";
			isTimerActive = false;

			//This is the control dropdown
			pair.Add(new ComboboxPairs("Set "+Belvador.Control_1.Relay1Name(Sensor.SensorID), 1));
			// Relay dropdown values are 1 and 2; Save_Click treats value 1 as relay 1 and any
			// other value as relay 2.
			pair.Add(new ComboboxPairs("Set "+Belvador.Control_1.Relay2Name(Sensor.SensorID), 2)); 
			// Only sensors with BelvadorApplicationID 12 become choices in the device dropdown,
			// whose value is the sensor ID.
			foreach (Sensor s in sensors) {
				//Gets all applicationIDs for control
				if (s.BelvadorApplicationID == 12) {
					controlSensors.Add(new ComboboxPairs(s.SensorName, EllaTix.Extensions.ToInt(s.SensorID)));
				}
			}
			//For updating the combobox
			this.uxControlCMBX.DisplayMemberPath = "Display";
			this.uxControlCMBX.SelectedValuePath = "Value";
			this.uxControlCMBX.ItemsSource = controlSensors;
			this.uxControlCMBX.SelectedIndex = 0;
			this.uxRelay.Visibility = Visibility.Visible;
			this.uxRelay.DisplayMemberPath = "Display";
			this.uxRelay.SelectedValuePath = "Value";
			this.uxRelay.ItemsSource = pair;
			this.uxRelay.SelectedIndex = 0;
			this.uxChangeImg1.Visibility = Visibility.Visible;
			this.uxImgChangeValue.Text = "1";
			this.uxTimeChange1.Visibility = Visibility.Visible;
			this.uxTimeChangeValue.Text = "0";
			this.uxSave.Visibility = Visibility.Visible;
			this.uxNotificationTitle.Text = Notification.Name;
			this.uxNotificationText.Text = Notification.NotificationText;
			// A negative stored snooze duration is shown as 60.
			this.uxSnoozeDuration.Text = (Notification.SnoozeDuration < 0 ? 60 : Notification.SnoozeDuration ).ToString();
			this.uxIsActive.IsChecked = Notification.IsActive;
			this.uxCompareLabel.Content = AppControl.CompareLabel;
			// Compare settings are pushed into the editor before it is hosted, so it opens on the
			// saved values.
			AppControl.CompareType = Notification.CompareType;
			AppControl.CompareValue = Notification.CompareValue;
			this.uxCompareValue.Content = AppControl;
			// The stored string has four '|' fields: relay 1 action, relay 2 action, relay 1 timer
			// and relay 2 timer, with the unused relay's fields set to 0.
			if (!(NotiRep.NotificationID == long.MinValue)) {
				uxControlCMBX.SelectedValue = this.NotiRep.DeviceToNotifyID;
				// Indexes up to 3 are read below, so the stored string needs at least four fields.
				String[] Serialized = NotiRep.SerializedRecipientProperties.Split('|');

				// A 0 in the first field means relay 2 was chosen. For example, "0|3|0|15" selects
				// relay 2, shows the timer with 15 and picks toggle, while "2|0|0|0" takes the
				// else branch and selects relay 1 with action on and no timer.
				if (Serialized[0].Contains("0")) {
					this.uxRelay.SelectedIndex = 1;

					// A nonzero timer shows the timer field and marks it active, matching the
					// state TimeChange would produce.
					if (Serialized[3] != "0") {
						this.uxTimeChange1.Visibility = Visibility.Hidden;
						this.uxTimeChange2.Visibility = Visibility.Visible;
						this.uxTimeChangeValue.Visibility = Visibility.Visible;
						this.uxTimeChangeValue.Text = Serialized[3];
						isTimerActive = true;
					} else {
						this.uxTimeChange2.Visibility = Visibility.Hidden;
						this.uxTimeChange1.Visibility = Visibility.Visible;
						this.uxTimeChangeValue.Text = Serialized[3];
					}
					// Values 1, 2 and 3 map to off, on and toggle; any other value leaves the
					// defaults set above.
					switch (Serialized[1]) {
						case "1": {
							relay = "off";
							this.uxChangeImg2.Visibility = Visibility.Hidden;
							this.uxChangeImg3.Visibility = Visibility.Hidden;
							this.uxChangeImg1.Visibility = Visibility.Visible;
							this.uxImgChangeValue.Text = "1";
							break;
						}
						case "2": {
							relay = "on";
							this.uxChangeImg1.Visibility = Visibility.Hidden;
							this.uxChangeImg2.Visibility = Visibility.Visible;
							this.uxChangeImg3.Visibility = Visibility.Hidden;
							this.uxImgChangeValue.Text = "2";
							break;
						}
						case "3": {
							relay = "toggle";
							this.uxChangeImg1.Visibility = Visibility.Hidden;
							this.uxChangeImg2.Visibility = Visibility.Hidden;
							this.uxChangeImg3.Visibility = Visibility.Visible;
							this.uxImgChangeValue.Text = "3";
							break;
						}
					}

				}
				else {
					// Relay 1 branch: the action is in field 0 and the timer is in field 2.
					this.uxRelay.SelectedIndex = 0;
					if (Serialized[2] != "0") {
						this.uxTimeChange1.Visibility = Visibility.Hidden;
						this.uxTimeChange2.Visibility = Visibility.Visible;
						this.uxTimeChangeValue.Visibility = Visibility.Visible;
						this.uxTimeChangeValue.Text = Serialized[2];
						isTimerActive = true;
					} else {
						this.uxTimeChange2.Visibility = Visibility.Hidden;
						this.uxTimeChange1.Visibility = Visibility.Visible;
						this.uxTimeChangeValue.Text = Serialized[2];
					}
					switch (Serialized[0]) {
						case "1": {
							relay = "off";
							this.uxChangeImg2.Visibility = Visibility.Hidden;
							this.uxChangeImg3.Visibility = Visibility.Hidden;
							this.uxChangeImg1.Visibility = Visibility.Visible;
							this.uxImgChangeValue.Text = "1";
							break;
						}
						case "2": {
							relay = "on";
							this.uxChangeImg1.Visibility = Visibility.Hidden;
							this.uxChangeImg2.Visibility = Visibility.Visible;
							this.uxChangeImg3.Visibility = Visibility.Hidden;
							this.uxImgChangeValue.Text = "2";
							break;
						}
						case "3": {
							relay = "toggle";
							this.uxChangeImg1.Visibility = Visibility.Hidden;
							this.uxChangeImg2.Visibility = Visibility.Hidden;
							this.uxChangeImg3.Visibility = Visibility.Visible;
							this.uxImgChangeValue.Text = "3";
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets all seven day schedules to send always from time zero and saves each one.
		/// Save_Click reads each schedule's NotificationScheduleID right after this call, so it
		/// must run before those IDs are copied.
		/// </summary>
		private void setNotificationSchedule(Notification notification) {
			notification.MondaySchedule.FirstTime = new TimeSpan(0);
			notification.MondaySchedule.SecondTime = notification.MondaySchedule.FirstTime;
			notification.MondaySchedule.DayofWeek = DayOfWeek.Monday;
			notification.MondaySchedule.NotificationDaySchedule = eNotificationDaySchedule.SendAlways;
			notification.MondaySchedule.Save();

			notification.TuesdaySchedule.FirstTime = new TimeSpan(0);
			notification.TuesdaySchedule.SecondTime = Notification.TuesdaySchedule.FirstTime;
			notification.TuesdaySchedule.DayofWeek = DayOfWeek.Tuesday;
			notification.TuesdaySchedule.NotificationDaySchedule = eNotificationDaySchedule.SendAlways;
			notification.TuesdaySchedule.Save();

			notification.WednesdaySchedule.FirstTime = new TimeSpan(0);
			notification.WednesdaySchedule.SecondTime = Notification.WednesdaySchedule.FirstTime;
			notification.WednesdaySchedule.DayofWeek = DayOfWeek.Wednesday;
			notification.WednesdaySchedule.NotificationDaySchedule = eNotificationDaySchedule.SendAlways;
			notification.WednesdaySchedule.Save();

			notification.ThursdaySchedule.FirstTime = new TimeSpan(0);
			notification.ThursdaySchedule.SecondTime = Notification.ThursdaySchedule.FirstTime;
			notification.ThursdaySchedule.DayofWeek = DayOfWeek.Thursday;
			notification.ThursdaySchedule.NotificationDaySchedule = eNotificationDaySchedule.SendAlways;
			notification.ThursdaySchedule.Save();

			notification.FridaySchedule.FirstTime = new TimeSpan(0);
			notification.FridaySchedule.SecondTime = Notification.FridaySchedule.FirstTime;
			notification.FridaySchedule.DayofWeek = DayOfWeek.Friday;
			notification.FridaySchedule.NotificationDaySchedule = eNotificationDaySchedule.SendAlways;
			notification.FridaySchedule.Save();

			notification.SaturdaySchedule.FirstTime = new TimeSpan(0);
			notification.SaturdaySchedule.SecondTime = Notification.SaturdaySchedule.FirstTime;
			notification.SaturdaySchedule.DayofWeek = DayOfWeek.Saturday;
			notification.SaturdaySchedule.NotificationDaySchedule = eNotificationDaySchedule.SendAlways;
			notification.SaturdaySchedule.Save();

			notification.SundaySchedule.FirstTime = new TimeSpan(0);
			notification.SundaySchedule.SecondTime = Notification.SundaySchedule.FirstTime;
			notification.SundaySchedule.DayofWeek = DayOfWeek.Sunday;
			notification.SundaySchedule.NotificationDaySchedule = eNotificationDaySchedule.SendAlways;
			notification.SundaySchedule.Save();
		}

		/// <summary>
		/// Each click advances the action from off to on, from on to toggle and from toggle back to
		/// off. It swaps which image shows and writes 1, 2 or 3 to uxImgChangeValue, which
		/// Save_Click sends as the action.
		/// </summary>
		private void ChangeIMG(object sender, RoutedEventArgs e) {
			switch (relay) {
				case "off": {
					relay = "on";
					this.uxChangeImg1.Dispatcher.Invoke(() => { this.uxChangeImg1.Visibility = Visibility.Hidden; });
					this.uxChangeImg2.Dispatcher.Invoke(() => { this.uxChangeImg2.Visibility = Visibility.Visible; });
					this.uxImgChangeValue.Dispatcher.Invoke(() => { this.uxImgChangeValue.Text = "2"; });
					break;
				}
				case "on": {
					relay = "toggle";
					this.uxChangeImg2.Dispatcher.Invoke(() => { this.uxChangeImg2.Visibility = Visibility.Hidden; });
					this.uxChangeImg3.Dispatcher.Invoke(() => { this.uxChangeImg3.Visibility = Visibility.Visible; });
					this.uxImgChangeValue.Dispatcher.Invoke(() => { this.uxImgChangeValue.Text = "3"; });
					break;
				}
				case "toggle": {
					relay = "off";
					this.uxChangeImg3.Dispatcher.Invoke(() => { this.uxChangeImg3.Visibility = Visibility.Hidden; });
					this.uxChangeImg1.Dispatcher.Invoke(() => { this.uxChangeImg1.Visibility = Visibility.Visible; });
					this.uxImgChangeValue.Dispatcher.Invoke(() => { this.uxImgChangeValue.Text = "1"; });
					break;
				}
			}
		}
		/// <summary>
		/// Toggles the timer field. Both directions reset the field to 0, so turning the timer off
		/// saves a timer of 0.
		/// </summary>
		private void TimeChange(object sender, RoutedEventArgs e) {
			if (isTimerActive == false) {
				this.uxTimeChange1.Dispatcher.Invoke(() => { this.uxTimeChange1.Visibility = Visibility.Hidden; });
				this.uxTimeChange2.Dispatcher.Invoke(() => { this.uxTimeChange2.Visibility = Visibility.Visible; });
				this.uxTimeChangeValue.Dispatcher.Invoke(() => { this.uxTimeChangeValue.Visibility = Visibility.Visible; this.uxTimeChangeValue.Text = "0"; });
				isTimerActive = true;
			} else {
				this.uxTimeChange2.Dispatcher.Invoke(() => { this.uxTimeChange2.Visibility = Visibility.Hidden; });
				this.uxTimeChange1.Dispatcher.Invoke(() => { this.uxTimeChange1.Visibility = Visibility.Visible; });
				this.uxTimeChangeValue.Dispatcher.Invoke(() => { this.uxTimeChangeValue.Visibility = Visibility.Hidden; this.uxTimeChangeValue.Text = "0"; });
				isTimerActive = false;
			}
		}

		/// <summary>
		/// A NotificationID of long.MinValue marks an unsaved notification; that path also creates
		/// the schedules, a generated Name and a SensorNotification link, while the other path only
		/// updates fields. Any exception shows a message, logs it and leaves the window open.
		/// </summary>
		private void Save_Click(object sender, RoutedEventArgs e) {
			try {
				if (Notification.NotificationID == long.MinValue) {
					Notification.NotificationText = this.uxNotificationText.Text;

					setNotificationSchedule(Notification);

					Notification.MondayScheduleID = Notification.MondaySchedule.NotificationScheduleID;
					Notification.TuesdayScheduleID = Notification.TuesdaySchedule.NotificationScheduleID;
					Notification.WednesdayScheduleID = Notification.WednesdaySchedule.NotificationScheduleID;
					Notification.ThursdayScheduleID = Notification.ThursdaySchedule.NotificationScheduleID;
					Notification.FridayScheduleID = Notification.FridaySchedule.NotificationScheduleID;
					Notification.SaturdayScheduleID = Notification.SaturdaySchedule.NotificationScheduleID;
					Notification.SundayScheduleID = Notification.SundaySchedule.NotificationScheduleID;

					// The check below treats an int.MinValue result from ToInt as a non-numeric
					// entry and aborts the save through the catch block.
					Int32 someValue = (Int32)this.uxSnoozeDuration.Text.ToInt();
					if (someValue == int.MinValue) {
						throw new Exception("Don't notify again for xx minutes. xx must be numeric.");
					}
					Notification.SnoozeDuration = someValue;
					Notification.IsActive = this.uxIsActive.IsChecked.ToBool();
					Notification.CompareType = AppControl.CompareType;
					Notification.CompareValue = AppControl.CompareValue;

					if (Notification.NotificationClass == eNotificationClass.Invalid) {
						Notification.NotificationClass = eNotificationClass.SensorValueNotification;
					}

					// The Name is built from the class, compare type and compare value, separated
					// by spaces.
					Notification.Name = string.Format("{0} {1} {2}", Notification.NotificationClass, Notification.CompareType, Notification.CompareValue);

					// Saved before the link and the recipient, which both copy its NotificationID.
					Notification.Save();

					SensorNotification sensorNotification = new SensorNotification();
					sensorNotification.SensorID = Notification.SensorID;
					sensorNotification.NotificationID = Notification.NotificationID;
					sensorNotification.Save();

					NotiRep.NotificationID = Notification.NotificationID;
					NotiRep.NotificationType = eNotificationType.AutoControlSend;
					//using dropdown value
					NotiRep.DeviceToNotifyID = this.uxControlCMBX.SelectedValue.ToLong();
					NotiRep.DeviceToNotify = Sensor.Load(this.uxControlCMBX.SelectedValue.ToLong());
					// sending 1 = Off or 2 = On or 3 = Toggle as value
					Int32 i = this.uxImgChangeValue.Text.ToInt();
					// chose relay 1 or 2
						Boolean x = (this.uxRelay.SelectedValue.ToInt() == 1);
					// Send timer if it's active
					Int32 t;
					// An empty timer box counts as 0.
					if (string.IsNullOrEmpty(this.uxTimeChangeValue.Text))
						t = 0;
					else
						t = this.uxTimeChangeValue.Text.ToInt();

					// Relay 1 yields "i|0|t|0" and relay 2 yields "0|i|0|t". For example, action 2
					// on relay 1 with a timer of 10 gives "2|0|10|0", the layout Page_Load parses.
					if (x) {
						NotiRep.SerializedRecipientProperties = String.Format("{0}|0|{1}|{2}", i, t, 0);
					} else {
						NotiRep.SerializedRecipientProperties = String.Format("0|{0}|{1}|{2}", i, 0, t);
					}

					NotiRep.Save();
					// Closes the host only when it is a NotificationWindow; other hosts stay open.
					Window wnd = Window.GetWindow(this);
					if (wnd != null) {
						if (wnd is NotificationWindow) {
							wnd.Close();
						}
					}
				} else {
					// Existing notification: the schedules, the sensor link and the Name are left
					// as they are.
					Notification.NotificationText = this.uxNotificationText.Text;
					Int32 someValue = this.uxSnoozeDuration.Text.ToInt();
					if (someValue == int.MinValue) {
						throw new Exception("Don't notify again for xx minutes. xx must be numeric.");
					}
					Notification.SnoozeDuration = someValue;
					Notification.IsActive = this.uxIsActive.IsChecked.ToBool();
					Notification.CompareType = AppControl.CompareType;
					Notification.CompareValue = AppControl.CompareValue;
					if (Notification.NotificationClass == eNotificationClass.Invalid) {
						Notification.NotificationClass = eNotificationClass.SensorValueNotification;
					}

					Notification.Save();
					NotiRep.NotificationID = Notification.NotificationID;
					NotiRep.NotificationType = eNotificationType.AutoControlSend;
					NotiRep.DeviceToNotifyID = this.uxControlCMBX.SelectedValue.ToLong();
					NotiRep.DeviceToNotify = Sensor.Load(this.uxControlCMBX.SelectedValue.ToLong());
					Int32 i = this.uxImgChangeValue.Text.ToInt();
					Boolean x = (this.uxRelay.SelectedValue.ToInt() == 1);
					Int32 t;
					if (string.IsNullOrEmpty(this.uxTimeChangeValue.Text))
						t = 0;
					else
						t = this.uxTimeChangeValue.Text.ToInt();

					// Same four-field layout as the new-notification path.
					if (x) {
						NotiRep.SerializedRecipientProperties = String.Format("{0}|0|{1}|{2}", i, t, 0);
					} else {
						NotiRep.SerializedRecipientProperties = String.Format("0|{0}|{1}|{2}", i, 0, t);
					}
					NotiRep.Save();
					Window wnd = Window.GetWindow(this);
					if (wnd != null) {
						if (wnd is NotificationWindow) {
							wnd.Close();
						}
					}
				}
			} catch (Exception ex) {
				// The message box is generic; the exception text goes to Desktop.Log.
				MessageBox.Show("Error Saving Notification");
				Desktop.Log(ex.Message);
			}

		}

		/// <summary>
		/// Unloading the control also closes a hosting NotificationWindow; other hosts are left
		/// open.
		/// </summary>
		private void Page_Unloaded(object sender, RoutedEventArgs e) {
			Window win = Window.GetWindow(this);
			if (win != null) {
				if (win is NotificationWindow) {
					win.Close();
				}
			}
		}

		/// <summary>
		/// Cancel closes the hosting NotificationWindow without writing anything back.
		/// </summary>
		private void uxCancel_Click(object sender, RoutedEventArgs e) {
			Window wnd = Window.GetWindow(this);
			if (wnd != null) {
				if (wnd is NotificationWindow) {
					wnd.Close();
				}
			}
		}
	}
}
