/*
 * Event data carrying one string, fixed at construction and exposed read-only through Str.
 */
using System;

namespace Belvador
{
    public class StringEventArgs : EventArgs
    {
        private string _Str;
        public string Str
        {
            get { return _Str; }
        }

        public StringEventArgs(string str)
        {
            _Str = str;
        }
    }
}
