/*
 * Plain data holder for a single order book update: when it happened, at which depth level, the
 * price and size, whether it is on the bid side, and a byte operation code, each exposed through a
 * get/set property with no validation.
 */
using System;
using TradingRelated;
namespace TradingRelated
{
    public class csLevel2UpdateOneSide
    {
        DateTime updateTime;
        /// <summary>
        /// A Byte, so depth levels are limited to 0 through 255.
        /// </summary>
        Byte depth;
        double price;
        int size;
        bool isBidUpdate;
        Byte operation;
        public DateTime UpdateTime
        {
            get { return this.updateTime; }
            set { this.updateTime = value; }
        }
        public Byte Depth
        {
            get { return this.depth; }
            set { this.depth = value; }
        }
        public double Price
        {
            get { return this.price; }
            set { this.price = value; }
        }
        public int Size
        {
            get { return this.size; }
            set { this.size = value; }
        }
        public bool IsBidUpdate
        {
            get { return this.isBidUpdate; }
            set { this.isBidUpdate = value; }
        }
        public Byte Operation
        {
            get { return this.operation; }
            set { this.operation = value; }
        }
        /// <summary>
        /// Leaves every field at its default: DateTime.MinValue, zero and false.
        /// </summary>
        public csLevel2UpdateOneSide()
        {
        }
        /// <summary>
        /// Stores each argument unchanged, with no range or sign checks.
        /// </summary>
        public csLevel2UpdateOneSide(DateTime updateTime, Byte zeroBasedDepth, double price, int size, bool isBidUpdate, Byte operation)
        {
            this.updateTime = updateTime;
            this.depth = zeroBasedDepth;
            this.price = price;
            this.size = size;
            this.isBidUpdate = isBidUpdate;
            this.operation = operation;
        }
    }
}
