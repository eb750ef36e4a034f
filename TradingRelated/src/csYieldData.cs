/*
 * Stores one yield snapshot for a run code at a point in time. It holds bid, ask and last yields
 * with their quantities, total, bid and ask volumes, and a hit/take flag. Constructors of growing
 * length set progressively more fields and leave the rest at their defaults. ValueFromName reads
 * one numeric field by text name, CloneThis builds a new copy, and CopyTo overwrites an existing
 * object field by field.
 */
using System;

namespace TradingRelated
{
    public class csYieldData
    {
        /// <summary>
        /// Hit is 0 and Take is 1, and Na follows implicitly as 2.
        /// </summary>
        public enum HitTake { Hit = 0, Take = 1, Na };

        /// <summary>
        /// Convert.ToDateTime(null) yields DateTime.MinValue, which is the time of any snapshot
        /// built without one.
        /// </summary>
        System.DateTime m_value_time = System.Convert.ToDateTime(null);
        string m_run_code = "";
        double m_bid_yld = 0;
        double m_bid_quantity = 0;
        double m_ask_yield = 0;
        double m_ask_quantity = 0;
        double m_last_yield = 0;
        double m_last_quantity = 0;
        double m_volume = 0;
        double m_bid_volume = 0;
        double m_ask_volume = 0;
        /// <summary>
        /// There is no initializer, so the flag is Hit (0) unless the twelve-argument constructor
        /// or the property sets it; it is not Na by default.
        /// </summary>
        HitTake m_hit_take;

        /*************** PROPERTIES ***************/
        public System.DateTime prop_value_time
        {
            get { return m_value_time; }
            set { m_value_time = value; }
        }
        public string prop_run_code
        {
            get { return m_run_code; }
            set { m_run_code = value; }
        }
        public double prop_bid_yld
        {
            get { return m_bid_yld; }
            set { m_bid_yld = value; }
        }
        public double prop_bid_quantity
        {
            get { return m_bid_quantity; }
            set { m_bid_quantity = value; }
        }
        public double prop_ask_yield
        {
            get { return m_ask_yield; }
            set { m_ask_yield = value; }
        }
        public double prop_ask_quantity
        {
            get { return m_ask_quantity; }
            set { m_ask_quantity = value; }
        }
        public double prop_last_yield
        {
            get { return m_last_yield; }
            set { m_last_yield = value; }
        }
        public double prop_last_quantity
        {
            get { return m_last_quantity; }
            set { m_last_quantity = value; }
        }
        public double prop_volume
        {
            get { return m_volume; }
            set { m_volume = value; }
        }
        public double prop_bid_volume
        {
            get { return m_bid_volume; }
            set { m_bid_volume = value; }
        }
        public double prop_ask_volume
        {
            get { return m_ask_volume; }
            set { m_ask_volume = value; }
        }
        public HitTake prop_hit_take
        {
            get { return m_hit_take; }
            set { m_hit_take = value; }
        }

        /*************** FUNCTIONS ***************/

        public csYieldData() { }

        /// <summary>
        /// Only the run code and time are set; every yield, quantity and volume stays 0, and the
        /// flag stays Hit.
        /// </summary>
        public csYieldData(string runCode, DateTime valueTime)
        {
            m_run_code = runCode;
            m_value_time = valueTime;
        }

        /// <summary>
        /// All three volumes stay 0 and the flag stays Hit.
        /// </summary>
        public csYieldData(string runCode, 
                           DateTime valueTime, 
                           double bidYield, 
                           double bidQty, 
                           double askYield, 
                           double askQty, 
                           double lastYld, 
                           double lastQty)
        {
            m_run_code = runCode;
            m_value_time = valueTime;
            m_bid_yld = bidYield;
            m_bid_quantity = bidQty;
            m_ask_yield = askYield;
            m_ask_quantity = askQty;
            m_last_yield = lastYld;
            m_last_quantity = lastQty;
        }

        /// <summary>
        /// The bid and ask volumes stay 0 and the flag stays Hit; only the total volume is taken.
        /// </summary>
        public csYieldData(string runCode,
                           DateTime valueTime,
                           double bidYield,
                           double bidQty,
                           double askYield,
                           double askQty,
                           double lastYld,
                           double lastQty,
                           double volume)
        {
            m_run_code = runCode;
            m_value_time = valueTime;
            m_bid_yld = bidYield;
            m_bid_quantity = bidQty;
            m_ask_yield = askYield;
            m_ask_quantity = askQty;
            m_last_yield = lastYld;
            m_last_quantity = lastQty;
            m_volume = volume;
        }

        /// <summary>
        /// Every field except the hit/take flag is set, and the flag stays Hit.
        /// </summary>
        public csYieldData(string runCode,
                           DateTime valueTime,
                           double bidYield,
                           double bidQty,
                           double askYield,
                           double askQty,
                           double lastYld,
                           double lastQty,
                           double volume,
                           double bidVolume,
                           double askVolume)
        {
            m_run_code = runCode;
            m_value_time = valueTime;
            m_bid_yld = bidYield;
            m_bid_quantity = bidQty;
            m_ask_yield = askYield;
            m_ask_quantity = askQty;
            m_last_yield = lastYld;
            m_last_quantity = lastQty;
            m_volume = volume;
            m_bid_volume = bidVolume;
            m_ask_volume = askVolume;
        }

        /// <summary>
        /// This is the only constructor that sets every field, which is why CloneThis goes through
        /// it.
        /// </summary>
        public csYieldData(string runCode,
                   DateTime valueTime,
                   double bidYield,
                   double bidQty,
                   double askYield,
                   double askQty,
                   double lastYld,
                   double lastQty,
                   double volume,
                   double bidVolume,
                   double askVolume,
                   HitTake hitTake)
        {
            m_run_code = runCode;
            m_value_time = valueTime;
            m_bid_yld = bidYield;
            m_bid_quantity = bidQty;
            m_ask_yield = askYield;
            m_ask_quantity = askQty;
            m_last_yield = lastYld;
            m_last_quantity = lastQty;
            m_volume = volume;
            m_bid_volume = bidVolume;
            m_ask_volume = askVolume;
            m_hit_take = hitTake;
        }

        /// <summary>
        /// The match ignores case and the names have no separators, so "bidYield" is BIDYIELD.
        /// Unknown names return 0, and the hit/take flag and time cannot be looked up.
        /// </summary>
        public double ValueFromName(string propertyName)
        {
            double toReturn = 0;
            // ToUpperInvariant makes the match independent of the current culture. A null name
            // throws NullReferenceException before the switch is reached.
            switch (propertyName.ToUpperInvariant())
            {
                case "BIDYIELD":
                    toReturn = m_bid_yld;
                    break;
                case "BIDQTY":
                    toReturn = m_bid_quantity;
                    break;
                case "ASKYIELD":
                    toReturn = m_ask_yield;
                    break;
                case "ASKQTY":
                    toReturn = m_ask_quantity;
                    break;
                case "LASTYIELD":
                    toReturn = m_last_yield;
                    break;
                case "LASTQTY":
                    toReturn = m_last_quantity;
                    break;
                case "VOLUME":
                    toReturn = m_volume;
                    break;
                case "BIDVOLUME":
                    toReturn = m_bid_volume;
                    break;
                case "ASKVOLUME":
                    toReturn = m_ask_volume;
                    break;
            }
            return toReturn;
        }

        /// <summary>
        /// Every field is a value type or an immutable string, so the clone and the original can be
        /// changed independently.
        /// </summary>
        public csYieldData CloneThis()
        {
            csYieldData clonedVal = new csYieldData(this.m_run_code, this.m_value_time, this.m_bid_yld, this.m_bid_quantity,
                                                    this.m_ask_yield, this.m_ask_quantity, this.m_last_yield, this.m_last_quantity,
                                                    this.m_volume, this.m_bid_volume, this.m_ask_volume, this.m_hit_take);
            return clonedVal;
        }

        /// <summary>
        /// Writes through the public properties and replaces every field of the target, including
        /// time, run code and flag. The target must not be null, and copying an object onto itself
        /// leaves it unchanged.
        /// </summary>
        public void CopyTo(csYieldData objectToCopyTo)
        {
            objectToCopyTo.prop_value_time = this.m_value_time;
            objectToCopyTo.prop_run_code = this.m_run_code;
            objectToCopyTo.prop_bid_yld = this.m_bid_yld;
            objectToCopyTo.prop_bid_quantity = this.m_bid_quantity;
            objectToCopyTo.prop_ask_yield = this.m_ask_yield;
            objectToCopyTo.prop_ask_quantity = this.m_ask_quantity;
            objectToCopyTo.prop_last_yield = this.m_last_yield;
            objectToCopyTo.prop_last_quantity = this.m_last_quantity;
            objectToCopyTo.prop_volume = this.m_volume;
            objectToCopyTo.prop_bid_volume = this.m_bid_volume;
            objectToCopyTo.prop_ask_volume = this.m_ask_volume;
            objectToCopyTo.prop_hit_take = this.m_hit_take;
        }
    }
}
