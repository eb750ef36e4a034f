/*
 * Holds one price bar: start and end time, a run code, open, high, low and close prices, and
 * whether those prices come from bids, asks or last trades. Constructors either take the end time
 * directly or derive it from the start time plus a number of seconds. ValueFromName reads one
 * price by its text name, and CloneThis produces an independent copy.
 */
using System;

namespace TradingRelated
{
    public class csOHLCData
    {
        /// <summary>
        /// Convert.ToDateTime(null) yields DateTime.MinValue, so a bar built with the parameterless
        /// constructor has both times at that minimum.
        /// </summary>
        private DateTime startTime = Convert.ToDateTime(null);
        private DateTime endTime = Convert.ToDateTime(null);
        private string runCode = "";
        private double open = 0;
        private double close = 0;
        private double high = 0;
        private double low = 0;
        /// <summary>
        /// This default stays in place for the parameterless constructor and for the seven-argument
        /// one, since neither takes a price source.
        /// </summary>
        private BidAskLast bidAskLast = BidAskLast.Last;

        public enum BidAskLast { Bid = 0, Ask = 1, Last = 2 };

        public csOHLCData() { }

        /// <summary>
        /// The end time is the start plus secondsToEndTime, so a start of 09:30:00 with 60 gives
        /// 09:31:00. Fractional and negative seconds are accepted as DateTime.AddSeconds allows.
        /// </summary>
        public csOHLCData(string runCode, DateTime startTime, double secondsToEndTime, double open, double high, double low, double close) {
            this.runCode = runCode;
            this.startTime = startTime;
            this.endTime = this.startTime.AddSeconds(secondsToEndTime);
            this.open = open;
            this.high = high;
            this.low = low;
            this.close = close;
        }

        public csOHLCData(string runCode, DateTime startTime, double secondsToEndTime, double open, double high, double low, double close, BidAskLast bidAskLast)
        {
            this.runCode = runCode;
            this.startTime = startTime;
            this.endTime = this.startTime.AddSeconds(secondsToEndTime);
            this.open = open;
            this.high = high;
            this.low = low;
            this.close = close;
            this.bidAskLast = bidAskLast;
        }

        /// <summary>
        /// This is the only constructor that sets every field as given, without deriving the end
        /// time, which is why CloneThis uses it.
        /// </summary>
        public csOHLCData(string runCode, DateTime startTime,  DateTime endTime, double open, double high, double low, double close, BidAskLast bidAskLast)
        {
            this.runCode = runCode;
            this.startTime = startTime;
            this.endTime = endTime;
            this.open = open;
            this.high = high;
            this.low = low;
            this.close = close;
            this.bidAskLast = bidAskLast;
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        public string RunCode
        {
            get { return runCode; }
            set { runCode = value; }
        }

        public double Open
        {
            get { return open; }
            set { open = value; }
        }

        public double Close
        {
            get { return close; }
            set { close = value; }
        }

        public double High
        {
            get { return high; }
            set { high = value; }
        }

        public double Low
        {
            get { return low; }
            set { low = value; }
        }

        public BidAskLast BidAskLastIndicator
        {
            get { return bidAskLast; }
            set { bidAskLast = value; }
        }

        /// <summary>
        /// ToUpper uses the current culture, so "close" and "Close" both return close. Any other
        /// name returns 0, and a null name throws NullReferenceException before the switch.
        /// </summary>
        public double ValueFromName(string propertyName) {
            string propertyNameToUse = propertyName.ToUpper();
            double toReturn = 0;
            switch (propertyNameToUse){
                case "OPEN": 
                    toReturn = open;
                    break;
                case "CLOSE":
                    toReturn = close;
                    break;
                case "HIGH":
                    toReturn = high;
                    break;
                case "LOW":
                    toReturn = low;
                    break;
            }
            return toReturn;
        }

        /// <summary>
        /// The copy keeps the exact end time and price source. All fields are values or a string,
        /// so changing the copy leaves the original untouched.
        /// </summary>
        public csOHLCData CloneThis(){
            csOHLCData theClone = new csOHLCData(runCode, startTime, endTime, open, high, low, close, bidAskLast);
            return theClone;
        }
       
    }
}
