/*
 * Carries the bytes read for one configuration section of a sensor, as read-only event data set in
 * the constructor.
 */
using System;

namespace Belvador
{
	public class ReadConfigEventArgs : EventArgs
	{
		private long _SensorID;
		private int _ConfigSection;
		private Byte[] _Data;

		public long SensorID
		{
			get { return _SensorID; }
		}

		public int ConfigSection
		{
			get { return _ConfigSection; }
		}

		public Byte[] Data
		{
			get { return _Data; }
		}

		public ReadConfigEventArgs(long sensorID, int configSection, Byte[] data)
		{
			_SensorID = sensorID;
			_ConfigSection = configSection;
			// The field keeps the caller's own array, not a copy of it.
			_Data = data;
		}
	}
}
