/*
 * A mutable holder for one market update: contract id, signed price, unsigned size, and two flags
 * that tell whether it updates the bid side and whether it is a trade. Every property has a plain
 * getter and setter with no validation, so any mix of flags is accepted.
 */
namespace EvriFen
{
    public class csQuote
    {
        private uint contractId;
        private int price;
        private ulong size;
        private bool isBidUpdate;
        private bool isTrade;

        public uint ContractId
        {
            get { return this.contractId; }
            set { this.contractId = value; }
        }

        public int Price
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

        /// <summary>
        /// Leaves every field at its default: id, price and size are zero and both flags are false.
        /// </summary>
        public csQuote()
        {
        }

        public csQuote(uint contractId, int price, ulong size, bool isBidUpdate, bool isTrade)
        {
            this.contractId = contractId;
            this.price = price;
            this.size = size;
            this.isBidUpdate = isBidUpdate;
            this.isTrade = isTrade;
        }
    }
}
