/*
 * Reports a snapshot of the network as event data: an ID, the device count, the selected channel,
 * the network ID, the current mode and a status. The constructor sets all six values once, and the
 * class provides only getters.
 */
using System;
using System.Management;

namespace Belvador
{
    public class NetworkStatusEventArgs : EventArgs
    {
        private long _APSID;
        private int _NetDevCount;
        private int _SelectedChannel;
        private int _NetworkID;
        private int _CurrentMode;
        private int _Status;
        public long APSID
        {
            get { return _APSID; }
        }
        public int NetDevCount
        {
            get { return _NetDevCount; }
        }
        public int SelectedChannel
        {
            get { return _SelectedChannel; }
        }
        public int NetworkID
        {
            get { return _NetworkID; }
        }
        public int CurrentMode
        {
            get { return _CurrentMode; }
        }
        public int Status
        {
            get { return _Status; }
        }

        /// <summary>
        /// The short parameter names map in order to APSID, NetDevCount, SelectedChannel,
        /// NetworkID, CurrentMode and Status. Five of them are int, so argument order is the only
        /// thing that keeps them from being mixed up.
        /// </summary>
        public NetworkStatusEventArgs(long apsid, int devcount, int chan, int nid, int mode, int status)
        {
            _APSID = apsid;
            _NetDevCount = devcount;
            _SelectedChannel = chan;
            _NetworkID = nid;
            _CurrentMode = mode;
            _Status = status;
        }
    }
}
