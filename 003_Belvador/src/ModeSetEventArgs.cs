/*
 * Event data holding a single integer mode, set at construction and exposed read-only.
 */
using System;

namespace Belvador
{
    public class ModeSetEventArgs : EventArgs
    {
        private int _Mode;
        public int Mode
        {
            get { return _Mode; }
        }

        public ModeSetEventArgs(int mode)
        {
            _Mode = mode;
        }
    }
}
