using System;
using System.Collections.Generic;

namespace EvriFen
{
    /// <summary>
    /// One batch of Level 2 updates: depth quotes of both sides. A size of 0 removes that price
    /// level. The timestamp is the receive time of the batch.
    /// </summary>
    public class csBulkLevel2UpdateEventArgs : EventArgs
    {
        private DateTime timeStamp;
        private List<csQuote> quotes;

        public csBulkLevel2UpdateEventArgs(DateTime timeStamp, List<csQuote> quotes)
        {
            this.timeStamp = timeStamp;
            this.quotes = quotes;
        }

        public DateTime TimeStamp
        {
            get { return this.timeStamp; }
        }

        public List<csQuote> Quotes
        {
            get { return this.quotes; }
        }
    }
}
