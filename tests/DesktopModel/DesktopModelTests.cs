/*
 * Each test builds a fresh SQLite database from the create script through OnNewDatabase. It then
 * enters gateways, sensors, readings, settings and alert rules through the model's own classes,
 * and checks what the model loads back, formats, compares or queues for a device. OnNewDatabase
 * and Dispose both clear TimedCache, so objects cached against one test's database are not served
 * in the next. Dispose also removes the file. The encryption test needs no database and runs
 * outside OnNewDatabase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belvador;
using EllaTix;
using Xunit;

namespace Tests.DesktopModel
{
    /// <summary>
    /// The desktop program's model (Belvador, in the library) on a local SQLite database made from
    /// ZalleDex.DataBaseScript.CreateScript, used as the desktop program uses it.
    /// </summary>
    [Collection("Database")]
    public class DesktopModelTests : IDisposable
    {
        /// <summary>
        /// The name is new for each instance, and xUnit makes one instance per test, so no test
        /// opens another's database.
        /// </summary>
        readonly string _File = Path.Combine(Path.GetTempPath(), "desktopmodel-" + Guid.NewGuid().ToString("N") + ".db");

        void OnNewDatabase(Action action)
        {
            // The cache is cleared before the database exists, so nothing loaded from an earlier
            // test's file comes back from the cache.
            TimedCache.ClearAll();
            Database.UsingProvider("SQLite", () =>
            {
                // Pooling=False keeps no closed connection waiting in a pool, so none still holds
                // the file when Dispose deletes it.
                Database.DefaultProvider.ConnectionString = "Data Source=" + _File + ";Pooling=False";
                Database.ExecuteNonQuery(ZalleDex.DataBaseScript.CreateScript);
                action();
            });
        }

        public void Dispose()
        {
            TimedCache.ClearAll();
            // A test that never called OnNewDatabase leaves no file, hence the check.
            if (File.Exists(_File)) File.Delete(_File);
        }

        static Sensor AddSensor(long sensorID, string name, long applicationID, long csNetID)
        {
            // as AddSensor/ManualSensorAdd: defaults, then inserted under the device's own id
            Sensor sensor = new Sensor() { SensorID = sensorID, SensorName = name, BelvadorApplicationID = applicationID, SensorTypeID = 1, PowerSourceID = 1, CSNetID = csNetID, IsActive = true };
            sensor.SetDefaults();
            // The row is inserted under the given SensorID. A second insert of the same id throws,
            // as GatewayAndSensorsAreListedByTheirNetwork checks.
            sensor.ForceInsert();
            return sensor;
        }

        static DataMessage StoreReading(long sensorID, long applicationID, byte[] dataWithState, DateTime date)
        {
            // as ExpressServer.ProcessMessage/ProcessMessages: the sensor kind serializes the raw data
            BelvadorApplicationBase application = BelvadorApplicationBase.CreateBelvadorApplication(dataWithState, 1, applicationID);
            // Data holds the text that Serialize gives, not the raw bytes. For example, { 0, 0xF6,
            // 0xFF } is stored as "-1" (see the last test). Voltage, gateway and signal strength
            // are fixed values that no test varies.
            DataMessage message = new DataMessage() { SensorID = sensorID, MessageDate = date, Data = application.Serialize(), Voltage = 2.5, GatewayID = 7001, SignalStrength = -70 };
            message.Save();
            return message;
        }

        [Fact]
        public void GatewayAndSensorsAreListedByTheirNetwork()
        {
            OnNewDatabase(() =>
            {
                new Gateway() { GatewayID = 7001, Name = "Office", GatewayTypeID = 2, CSNetID = 1 }.ForceInsert();
                new Gateway() { GatewayID = 7002, Name = "Elsewhere", GatewayTypeID = 2, CSNetID = 2 }.ForceInsert();
                // Networks 1 and 2 each get a gateway. Sensors 101 and 102 (applications 2 and 18)
                // sit in network 1 and sensor 201 in network 2, so the loaders below must leave
                // 201 out.
                AddSensor(101, "Freezer", 2, 1);
                AddSensor(102, "Basement", 18, 1);
                AddSensor(201, "Other network", 2, 2);

                // The ids are sorted first, so the test does not depend on the order the loaders
                // return.
                Assert.Equal(new long[] { 101, 102 }, Sensor.LoadByCsNetID(1).Select(s => s.SensorID).OrderBy(id => id).ToArray());
                Assert.Equal(new long[] { 101, 102 }, CSNet.Load(1).Sensors.Select(s => s.SensorID).OrderBy(id => id).ToArray());
                Gateway gateway = Gateway.LoadByCSNetID(1).Single();
                Assert.Equal("Office", gateway.Name);
                Assert.Equal("USB Gateway", gateway.GatewayType.Name);
                Assert.Equal("Temperature", Sensor.Load(101).BelvadorApplication.ApplicationName);
                Assert.ThrowsAny<Exception>(() => AddSensor(101, "Again", 2, 1)); // the id is taken
            });
        }

        [Fact]
        public void ReadingIsStoredAndExportedAsCSV()
        {
            OnNewDatabase(() =>
            {
                AddSensor(101, "Freezer", 2, 1);
                AddSensor(102, "Basement", 2, 1);
                // In these tests the two bytes after the first read as a signed little-endian
                // count of tenths of a degree. Here 0xD7, 0x00 is 215, shown as 21.5° C; likewise
                // 0xF6, 0xFF is -10, or -1.0.
                StoreReading(101, 2, new byte[] { 0, 0xD7, 0x00 }, new DateTime(2024, 5, 1, 12, 0, 0));
                // This reading for another sensor at the same time must be left out of the export
                // for 101.
                StoreReading(102, 2, new byte[] { 0, 0x10, 0x00 }, new DateTime(2024, 5, 1, 12, 0, 0));

                DataMessage last = DataMessage.LoadLastBySensor(101);
                Assert.Equal("21.5° C", last.DisplayData);

                Dictionary<string, string> options = new Dictionary<string, string>()
                {
                    { "SensorID", "true" }, { "Sensor_Name", "true" }, { "Date", "true" }, { "Value", "true" },
                    { "Formatted_Value", "true" }, { "Battery", "true" }, { "Voltage", "false" }
                };
                // UTC as the zone prints the stored 12:00:00 unchanged, and the range from 2010 to
                // DateTime.MaxValue takes in the reading.
                string csv = DataMessage.ToCSVFileSensor(101, new DateTime(2010, 1, 1), DateTime.MaxValue, TimeZoneInfo.Utc, 5000, options);
                string[] lines = csv.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                // Only options set to "true" become columns, with underscores in their keys turned
                // into spaces, so Voltage is absent. There is a single data row, for 101, and
                // sensor 102's reading does not appear.
                Assert.Equal(new[] { "SensorID,Sensor Name,Date,Value,Formatted Value,Battery", "101,Freezer,2024-05-01 12:00:00,21.5,21.5° C,50" }, lines);
            });
        }

        [Fact]
        public void AlertIsMetByAReadingAboveItsValueOnly()
        {
            OnNewDatabase(() =>
            {
                Sensor sensor = AddSensor(101, "Freezer", 2, 1);

                // as NotificationEdit: a new rule, then its link to the sensor
                Notification rule = new Notification() { SensorID = 101, NotificationClass = eNotificationClass.SensorTriggered, CompareType = eCompareType.GreaterThenHard, CompareValue = "21", NotificationText = "Too warm" };
                rule.Save();
                // The link is saved after the rule, because it carries the rule's NotificationID.
                new SensorNotification() { SensorID = rule.SensorID, NotificationID = rule.NotificationID }.Save();

                // as Desktop.ProcessNotifications
                Func<DataMessage, bool> meets = msg =>
                {
                    Sensor s = Sensor.Load(msg.SensorID);
                    BelvadorApplicationBase reading = BelvadorApplicationBase.LoadBelvadorApplication(s.FirmwareVersion, msg.Data, s.BelvadorApplicationID, s.SensorID);
                    Notification noti = Notification.LoadBySensorID(msg.SensorID).Single();
                    // The rule was saved with SensorTriggered, but loaded back its class reads
                    // BelvadorApplication. The comparison below is the path for that class.
                    Assert.Equal(eNotificationClass.BelvadorApplication, noti.NotificationClass);
                    // The compare value "21" is loaded as a reading of the same application and
                    // sensor, so both sides are compared as the same kind of value.
                    BelvadorApplicationBase compareValue = BelvadorApplicationBase.LoadBelvadorApplication(noti.Version, noti.CompareValue, reading.ApplicationID, s.SensorID);
                    return reading.BelvadorApplicationCompare(reading, noti.CompareType, compareValue);
                };

                Assert.True(meets(StoreReading(101, 2, new byte[] { 0, 0xD7, 0x00 }, DateTime.UtcNow)));   // 21.5 C
                Assert.False(meets(StoreReading(101, 2, new byte[] { 0, 0xCD, 0x00 }, DateTime.UtcNow)));  // 20.5 C
                Assert.False(meets(StoreReading(101, 2, new byte[] { 0, 0xD2, 0x00 }, DateTime.UtcNow)));  // 21.0 C: not above
            });
        }

        [Fact]
        public void OnOffAlertIsMetByTheReadingItNames()
        {
            OnNewDatabase(() =>
            {
                AddSensor(103, "Door", 3, 1);
                // as Notification3: the chosen item's text is the compare value
                BelvadorApplicationBase compareValue = BelvadorApplicationBase.LoadBelvadorApplication("1", "True", 3, 103);
                // These are application 3 readings: the data bytes { 0, 1 } compare equal to the
                // text "True", and { 0, 0 } do not.
                BelvadorApplicationBase on = BelvadorApplicationBase.LoadBelvadorApplication("1", StoreReading(103, 3, new byte[] { 0, 1 }, DateTime.UtcNow).Data, 3, 103);
                BelvadorApplicationBase off = BelvadorApplicationBase.LoadBelvadorApplication("1", StoreReading(103, 3, new byte[] { 0, 0 }, DateTime.UtcNow).Data, 3, 103);
                Assert.True(on.BelvadorApplicationCompare(on, eCompareType.Equal, compareValue));
                Assert.False(off.BelvadorApplicationCompare(off, eCompareType.Equal, compareValue));
            });
        }

        [Fact]
        public void SettingNotStoredComesFromAppConfigAndStoredOneWins()
        {
            OnNewDatabase(() =>
            {
                // Nothing is stored yet for TCPPort, so the value comes from App.config. Find
                // still returns a record whose ConfigDataID is set.
                Assert.Equal("3000", ConfigData.FindValue("TCPPort"));
                Assert.NotEqual(long.MinValue, ConfigData.Find("TCPPort").ConfigDataID);
                // A key found nowhere gives an empty string, not null.
                Assert.Equal(string.Empty, ConfigData.FindValue("NotConfiguredAnywhere"));

                ConfigData port = ConfigData.Find("TCPPort");
                port.Value = "3100";
                port.Save();
                // Once saved, the stored value is returned instead of the App.config one.
                Assert.Equal("3100", ConfigData.FindValue("TCPPort"));
            });
        }

        [Fact]
        public void SensorSettingChangeWaitsForTheSensorsAcknowledgement()
        {
            OnNewDatabase(() =>
            {
                AddSensor(101, "Freezer", 2, 1);
                // Acknowledging sectors 12 and 14 below is enough to clear the flag, so those are
                // the sectors this new sensor starts with pending.
                Assert.True(Sensor.Load(101).IsDirty); // a new sensor gets every sector
                DataProcessing.SensorHasBeenUpdated(Sensor.Load(101), 12);
                DataProcessing.SensorHasBeenUpdated(Sensor.Load(101), 14);
                Sensor sensor = Sensor.Load(101);
                Assert.False(sensor.IsDirty);

                sensor.ReportInterval = 10;
                sensor.Save();
                Sensor stored = Sensor.Load(101);
                Assert.True(stored.GeneralConfigDirty);
                Assert.False(stored.ProfileConfigDirty);
                // While the general change is unacknowledged, CanUpdate stays false until sector
                // 24 is acknowledged below.
                Assert.False(stored.CanUpdate);
                // The interval 10 is held as 600, ten times sixty, in the four bytes from offset 6
                // of the sector-24 configuration.
                Assert.Equal(600u, BitConverter.ToUInt32(stored.GeneralConfig(24), 6));

                DataProcessing.SensorHasBeenUpdated(stored, 24);
                Assert.True(Sensor.Load(101).CanUpdate);
            });
        }

        [Fact]
        public void InactivityAlertIsDueOnlyAfterItsMinutesAndSnooze()
        {
            OnNewDatabase(() =>
            {
                // Three cases are tested against a 60-minute alert. Sensor 101 has been silent for
                // two hours and 102 for ten minutes. Sensor 103 has also been silent for two
                // hours, but was alerted five minutes ago with a 60-minute snooze. Only 101 is
                // both overdue and out of its snooze.
                Sensor quiet = AddSensor(101, "Quiet", 2, 1);
                quiet.LastCommunicationDate = DateTime.UtcNow.AddHours(-2);
                quiet.Save();
                Sensor recent = AddSensor(102, "Recent", 2, 1);
                recent.LastCommunicationDate = DateTime.UtcNow.AddMinutes(-10);
                recent.Save();
                Sensor snoozed = AddSensor(103, "Snoozed", 2, 1);
                snoozed.LastCommunicationDate = DateTime.UtcNow.AddHours(-2);
                snoozed.Save();

                // as AssignNotification/NotificationEdit: an inactivity alert per sensor, 60 minutes
                foreach (long id in new long[] { 101, 102, 103 })
                    new Notification() { SensorID = id, NotificationClass = eNotificationClass.InactivityAlert, CompareType = eCompareType.ValueAbove, CompareValue = "60", SnoozeDuration = 60,
                        LastSent = id == 103 ? DateTime.UtcNow.AddMinutes(-5) : DateTime.MinValue }.Save();

                // as Desktop.timer2_Elapsed
                Assert.Equal(new long[] { 101 }, Notification.LoadNonActivity().Select(n => n.SensorID).ToArray());
            });
        }

        [Fact]
        public void ControlAlertQueuesARelayCommandUntilTheSensorCarriesItOut()
        {
            OnNewDatabase(() =>
            {
                AddSensor(101, "Freezer", 2, 1);
                // Application 12 is the relay that carries out the command, and sensor 101 is the
                // one whose alert raised it.
                Sensor relay = AddSensor(301, "Relay", 12, 1);

                // as Desktop.SendNotification for a control alert: recorded for the device, device flagged
                new NotificationRecorded() { NotificationID = 1, SensorID = 101, SentToDeviceID = 301, SerializedRecipientProperties = "1|0|5|0", QueueID = NotificationRecorded.NextQueueID(301) }.Save();
                relay.PendingActionControlCommand = true;
                relay.Save();

                // as ExpressServer.RetrieveMessages: the command goes out urgently
                List<byte[]> commands = BelvadorApplicationBase.ActionControlCommand(Sensor.Load(301), "2");
                // Single() checks that exactly one command is queued for the relay.
                Assert.Equal(new byte[] { MSAPI.CMD_APPCMD_REQUEST, 0x2D, 0x01, 0, 0, 2, 6, 1, 0, 5, 0, 0, 0 }, commands.Single());
                Assert.True(BelvadorApplicationBase.ActionControlCommandIsUrgent(Sensor.Load(301), "2"));

                // as ExpressServer.HandleActionControlAck
                DataProcessing.ActionControlComplete(Sensor.Load(301), 2, true, new byte[0]);
                Assert.Empty(BelvadorApplicationBase.ActionControlCommand(Sensor.Load(301), "2"));
                Assert.False(Sensor.Load(301).PendingActionControlCommand);
            });
        }

        [Fact]
        public void CompassCalibrationSendsTheChosenDirection()
        {
            OnNewDatabase(() =>
            {
                AddSensor(401, "Compass", 28, 1);
                // as Calibrate28's North button
                BelvadorApplicationBase.CalibrateSensor(new System.Collections.Specialized.NameValueCollection() { { "ACC", "4" } }, Sensor.Load(401));
                Assert.Equal(new byte[] { MSAPI.CMD_APPCMD_REQUEST, 0x91, 0x01, 0, 0, 1, 1, 4 }, BelvadorApplicationBase.ActionControlCommand(Sensor.Load(401), "2").Single());
                // East
                BelvadorApplicationBase.CalibrateSensor(new System.Collections.Specialized.NameValueCollection() { { "ACC", "3" } }, Sensor.Load(401));
                // Byte 7 carries the chosen direction: 4 for North above, 3 for East here.
                Assert.Equal(3, BelvadorApplicationBase.ActionControlCommand(Sensor.Load(401), "2").Single()[7]);
            });
        }

        static byte[] Hex(string hex)
        {
            // Each byte is two hex digits read in base 16, and an odd last digit is dropped.
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        [Fact]
        public void GatewayEncryptionIsAesCounterModeAndReversible()
        {
            // NIST SP 800-38A F.5.1 (CTR-AES128); the counter's last byte rolls over into the next
            byte[] key = Hex("2b7e151628aed2a6abf7158809cf4f3c");
            byte[] iv = Hex("f0f1f2f3f4f5f6f7f8f9fafbfcfdfeff");
            // The plaintext is two 16-byte blocks, so the counter is used twice.
            byte[] plain = Hex("6bc1bee22e409f96e93d7e117393172aae2d8a571e03ac9c9eb76fac45af8e51");
            Assert.Equal(Hex("874d6191b620e3261bef6864990db6ce9806f66b7970fdff8617187bb9fffdff"), GW_Encryption.Encrypt128(plain, key, iv));
            // The caller's counter array is unchanged after encryption, even though the counter
            // advances between blocks, so the same iv can be handed to Decrypt128.
            Assert.Equal(Hex("f0f1f2f3f4f5f6f7f8f9fafbfcfdfeff"), iv);

            byte[] sessionKey = GW_Encryption.KeyGenerator();
            byte[] counter = GW_Encryption.IVGenerator();
            byte[] message = new byte[48];
            // A fixed seed keeps the 48-byte message, three blocks, the same on every run.
            new Random(1).NextBytes(message);
            byte[] encrypted = GW_Encryption.Encrypt128(message, sessionKey, counter);
            Assert.NotEqual(message, encrypted);
            // The same key and starting counter reverse the encryption.
            Assert.Equal(message, GW_Encryption.Decrypt128(encrypted, sessionKey, counter));
        }

        [Fact]
        public void RawTemperatureReadingShowsInTheSensorsScale()
        {
            OnNewDatabase(() =>
            {
                AddSensor(101, "Freezer", 2, 1);
                byte[] dataWithState = { 0, 0xF6, 0xFF }; // -1.0 C

                BelvadorApplicationBase reading = BelvadorApplicationBase.CreateBelvadorApplication(dataWithState, 1, 2);
                // Serialize gives degrees Celsius, so -10 tenths becomes "-1".
                Assert.Equal("-1", reading.Serialize());
                Assert.Equal("-1° C", BelvadorApplicationBase.LoadBelvadorApplication("1.0.0.0", reading.Serialize(), 2, 101).NotificationString);

                // This switches sensor 101 to Fahrenheit. The stored "-1" is unchanged and only
                // the shown text converts: -1 × 9/5 + 32 = 30.2.
                Temperature.MakeFahrenheit(101);
                Assert.Equal("30.2° F", BelvadorApplicationBase.LoadBelvadorApplication("1.0.0.0", reading.Serialize(), 2, 101).NotificationString);
            });
        }
    }
}
