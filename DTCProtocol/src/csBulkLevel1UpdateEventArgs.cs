using System;
using System.Collections.Generic;

namespace DTCProtocol
{
    /// <summary>
    /// One batch of Level 1 updates: best bid, best ask and trade quotes. The timestamp is the receive time of the batch.
    /// </summary>
    public class csBulkLevel1UpdateEventArgs : EventArgs
    {
        private DateTime timeStamp;
        private List<csQuote> quotes;

        public csBulkLevel1UpdateEventArgs(DateTime timeStamp, List<csQuote> quotes)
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
