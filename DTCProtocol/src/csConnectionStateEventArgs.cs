/*
 * Two immutable carriers of a single timestamp: csClient raises csConnectedEventArgs when the
 * relay accepts its logon, and csDisconnectedEventArgs when a connection ends or a first attempt
 * fails. Both are stamped with DateTime.Now.
 */
using System;

namespace DTCProtocol
{
    public class csConnectedEventArgs : EventArgs
    {
        private DateTime timeStamp;

        public csConnectedEventArgs(DateTime timeStamp)
        {
            this.timeStamp = timeStamp;
        }

        public DateTime TimeStamp
        {
            get { return this.timeStamp; }
        }
    }

    public class csDisconnectedEventArgs : EventArgs
    {
        private DateTime timeStamp;

        public csDisconnectedEventArgs(DateTime timeStamp)
        {
            this.timeStamp = timeStamp;
        }

        public DateTime TimeStamp
        {
            get { return this.timeStamp; }
        }
    }
}
