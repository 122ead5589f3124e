/*
 * Event data holding one string message, set once by the constructor and afterwards only readable.
 */
using System;

namespace GatewayService
{
    public class StringEventArgs : EventArgs
    {
        string _Message;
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
