/*
 * Groups the orders of one trade in a list and derives two figures from them: a signed open
 * quantity and a profit or loss in ticks. Orders are added through AddOrder, or by replacing the
 * Orders list. Both calculations walk the list each time they are called, so their results follow
 * the orders currently held.
 */
using System;
using System.Collections.Generic;

namespace TradingRelated
{
    /// <summary>
    /// This class models a full trade consisting of entry and exit / stop-loss / take-profit orders
    /// </summary>
    public class csDummyTrade
    {
        /// <summary>
        /// Convert.ToDateTime(null) resolves to the string overload and yields DateTime.MinValue,
        /// which stands as the unset time.
        /// </summary>
        private DateTime tradeExitLatestTime = Convert.ToDateTime(null);

        private List<csDummyOrder> orders;
        private int tradeId;
        /// <summary>
        /// Plain stored value; GetRemainingUnwindQuantity computes its figure from the orders and
        /// neither reads nor writes this field.
        /// </summary>
        private double remainingUnwindQuantity;

        /*************** PROPERTIES ***************/
        public List<csDummyOrder> Orders
        {
            get { return orders; }
            set { orders = value; }
        }

        public int TradeId
        {
            get { return tradeId; }
            set { tradeId = value; }
        }

        public double RemainingUnwindQuantity
        {
            get { return remainingUnwindQuantity; }
            set { remainingUnwindQuantity = value; }
        }

        public DateTime TradeExitLatestTime
        {
            get { return tradeExitLatestTime; }
            set { tradeExitLatestTime = value; }
        }

        /*************** FUNCTIONS ***************/
        public csDummyTrade() {
            // Both constructors create the list, so AddOrder and the calculations never meet a
            // null list unless Orders is later set to null.
            this.orders = new List<csDummyOrder>(); 
        }

        public csDummyTrade(int tradeId)
        {
            this.orders = new List<csDummyOrder>();
            this.tradeId = tradeId;
        }

        public void AddOrder(csDummyOrder order) { orders.Add(order); }

        /// <summary>
        /// Buys subtract and sells add, so buying 5 and then selling 3 gives -2; an empty trade
        /// gives 0.
        /// </summary>
        public double GetRemainingUnwindQuantity()
        {
            double result = 0;
            foreach (csDummyOrder theOrder in orders)
            {
                if (theOrder.OrderBuySell == csDummyOrder.BuySell.Buy) result -= theOrder.OrderQuantity;
                else result += theOrder.OrderQuantity;
            }
            return result;
        }

        /// <summary>
        /// Each order's quantity times price is divided by its own tick size before summing, and
        /// sells minus buys is returned. For example, buy 2 at 100.50 and sell 2 at 100.75 with
        /// tick size 0.25 gives 806 - 804 = 2. A zero tick size makes the result infinite or NaN,
        /// following double arithmetic.
        /// </summary>
        public double PLInTicks() 
        {
            double plInBuyTicks = 0;
            double plInSellTicks = 0;
            foreach (csDummyOrder theOrder in orders){
                if(theOrder.OrderBuySell == csDummyOrder.BuySell.Buy)
                    plInBuyTicks += theOrder.OrderQuantity * theOrder.OrderPrice / theOrder.SecurityTickSize;
                else
                    plInSellTicks += theOrder.OrderQuantity * theOrder.OrderPrice / theOrder.SecurityTickSize;
            }
            return plInSellTicks - plInBuyTicks;
        }

        public void TestFunction() {
            
        }
    }
}
