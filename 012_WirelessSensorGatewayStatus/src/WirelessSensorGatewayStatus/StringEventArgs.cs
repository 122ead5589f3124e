/*
 * Event arguments carrying one read-only message, set once in the constructor.
 */
using System;

namespace WirelessSensorGatewayStatus
{
    public class StringEventArgs : EventArgs
	{
		private string _Message;

		public string Message
		{
			get { return _Message; }
		}
		
		public StringEventArgs(string message)
		{
			_Message = message;
		}
	}
}
