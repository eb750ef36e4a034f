/*
 * Carries a timestamp and a list of message strings to event handlers. The list reference is
 * stored as given, not copied, and nothing checks it for null.
 */
using System;
using System.Collections.Generic;

namespace EvriFen
{
    public class csLogMessageEventArgs : EventArgs
    {
        private DateTime timeStamp;
        private List<string> messages;

        public csLogMessageEventArgs(DateTime timeStamp, List<string> messages)
        {
            this.timeStamp = timeStamp;
            this.messages = messages;
        }

        public DateTime TimeStamp
        {
            get { return this.timeStamp; }
        }

        public List<string> Messages
        {
            get { return this.messages; }
        }
    }
}
