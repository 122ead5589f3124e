/*
 * Carries the result of one action command for an ID as event data. The constructor sets every
 * value once, and the class exposes them only through getters, so handlers can read the values but
 * cannot change them.
 */
using System;

namespace Belvador
{
    public class ActionCtrlEventArgs : EventArgs
    {
        private long _SID;
        private int _ActionCommand;
        private bool _isSuccess;
        private byte[] _Data;
        public long SID
        {
            get { return _SID; }
        }
        public int ActionCommand
        {
            get { return _ActionCommand; }
        }
        public bool isSuccess
        {
            get { return _isSuccess; }
        }
        public byte[] Data
        {
            get { return _Data; }
        }

        public ActionCtrlEventArgs(long sid, int actionCommand, bool isSuccess, byte[] data)
        {
            _SID = sid;
            _ActionCommand = actionCommand;
            _isSuccess = isSuccess;
            // The constructor keeps the array reference as passed and does not copy it, so later
            // changes the sender makes to that array show through Data.
            _Data = data;
        }
    }
}
