/*
 * Holds one level 2 quote update: its time, depth level, and bid and ask prices and sizes, all
 * readable and writable through properties.
 */
using System;

namespace TradingRelated
{
    public class csLevel2Update
    {
        #region Data

        private DateTime updateTime;
        /// <summary>
        /// Depth is a byte, so it ranges from 0 to 255; the constructor stores its zeroBasedDepth
        /// argument here unchanged.
        /// </summary>
        private byte depth;
        private double bid;
        private double ask;
        private int bidSize;
        private int askSize;

        #endregion Data

        public DateTime UpdateTime { get { return updateTime; } set { updateTime = value; } }

        public byte Depth { get { return depth; } set { depth = value; } }

        public double Bid { get { return bid; } set { bid = value; } }

        public double Ask { get { return ask; } set { ask = value; } }

        public int BidSize { get { return bidSize; } set { bidSize = value; } }

        public int AskSize { get { return askSize; } set { askSize = value; } }

        /// <summary>
        /// Leaves every field at its default (DateTime.MinValue and zeros) so the values can be set
        /// later through the properties.
        /// </summary>
        public csLevel2Update()
        {
        }

        public csLevel2Update(DateTime updateTime, byte zeroBasedDepth, double bid, double ask, int bidSize, int askSize)
        {
            this.updateTime = updateTime;
            this.depth = zeroBasedDepth;
            this.bid = bid;
            this.ask = ask;
            this.bidSize = bidSize;
            this.askSize = askSize;
        }
    }
}
