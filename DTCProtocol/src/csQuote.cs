namespace DTCProtocol
{
    /// <summary>
    /// A plain holder of one quote update of the relay. The flags are independent: a trade has
    /// IsBidUpdate set when it was at the bid.
    /// </summary>
    public class csQuote
    {
        private uint symbolId;
        /// <summary>
        /// The price as the DTC message carries it, a floating point value with no scaling.
        /// </summary>
        private double price;
        private ulong size;
        private bool isBidUpdate;
        private bool isTrade;

        public uint SymbolId
        {
            get { return this.symbolId; }
            set { this.symbolId = value; }
        }

        public double Price
        {
            get { return this.price; }
            set { this.price = value; }
        }

        public ulong Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        public bool IsBidUpdate
        {
            get { return this.isBidUpdate; }
            set { this.isBidUpdate = value; }
        }

        public bool IsTrade
        {
            get { return this.isTrade; }
            set { this.isTrade = value; }
        }

        public csQuote()
        {
        }

        /// <summary>
        /// Arguments are stored unchanged, with no validation.
        /// </summary>
        public csQuote(uint symbolId, double price, ulong size, bool isBidUpdate, bool isTrade)
        {
            this.symbolId = symbolId;
            this.price = price;
            this.size = size;
            this.isBidUpdate = isBidUpdate;
            this.isTrade = isTrade;
        }
    }
}
