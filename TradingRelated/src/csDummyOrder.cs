/*
 * A plain mutable data holder for one simulated order: its side, type, prices, quantity and tick
 * size, the times it was created, triggered, executed or cancelled, and the price levels and delta
 * values tracked before and after a trigger. Each private field sits behind a public property that
 * reads and writes it directly, with no checks, so callers fill in and update the record step by
 * step. Two constructors create an instance, either empty or with a security and start time. Clone
 * builds a second instance and copies the listed properties onto it, so one order can be changed
 * without altering the other.
 */
using System;
using DataAccess;

namespace TradingRelated {
/// <summary>
/// Holds state only, apart from Clone; nothing in the class works out a price or a time from other
/// fields, so callers keep related values, such as a side and its stop price, consistent
/// themselves.
/// </summary>
public class csDummyOrder {
    /// <summary>
    /// An unassigned BuySell field takes the value 0, which is Buy, so a new order reads as Buy
    /// until a side is set.
    /// </summary>
    public enum BuySell { 
		Buy,
		Sell		
	}
		
		/// <summary>
		/// As with BuySell, the default value 0 is MarketOrder, so an order whose type was never
		/// set reads as a market order.
		/// </summary>
		public enum OrderType {
			MarketOrder,
			LimitOrder,
			StopMarketOrder,
		}
		
		/// <summary>
		/// Starts at 0; the class does not assign or check identifiers, so duplicate ids are
		/// possible unless callers prevent them.
		/// </summary>
		private int orderId;
		/// <summary>
		/// Starts as an empty string, so a default-constructed order never returns null here,
		/// though the two-argument constructor or the setter can still store null.
		/// </summary>
		private string security = "";
		/// <summary>
		/// new DateTime() equals DateTime.MinValue, so this and the other time fields set the same
		/// way read as the earliest possible time until a caller assigns them.
		/// </summary>
		private DateTime timeInitiated = new DateTime();
		private BuySell buySell;
		private OrderType type;
		private bool orderNotModifiable;
		private DateTime timeTriggered = new DateTime();
		private bool orderTriggered;
		private double orderPrice;
		private double orderQuantity;
		private double securityTickSize;
		private double orderStopLossPrice;
		private double orderInitialRisk;
		private double orderExitPrice;
		private double orderProfitTargetFromWorstLevel;
		private DateTime orderTriggerTimeToExceed = new DateTime();
		/// <summary>
		/// Starts at DateTime.MaxValue instead of MinValue, so a check that a time is before this
		/// bound holds for any real time until a tighter bound is set.
		/// </summary>
		private DateTime orderTriggerTimeUpperBound = DateTime.MaxValue;
		private double orderCancelPrice;
		private double orderCancelPriceOnOtherSide;
		private double orderCancelPriceToExceed;
		private double orderCancelPriceToDropBelow;
		private double orderTriggerPriceToExceed;
		private double orderTriggerPriceToDropBelow;
		/// <summary>
		/// The only numeric field with a nonzero start value; a fresh order reads -1 here while the
		/// other doubles read 0, and Clone carries the -1 across unchanged.
		/// </summary>
		private double orderTriggerMoveFromWorstLevelBeforeTrigger = -1;

		private DateTime timeExecuted = new DateTime();
		private DateTime timeToCancel = new DateTime();
		private DateTime associatedTradeLatestExitTime = new DateTime();

		/// <summary>
		/// Like the trigger upper bound, this starts at DateTime.MaxValue, so no real time exceeds
		/// it until a caller sets an earlier one.
		/// </summary>
		private DateTime timeToExceedToAdjustExitPrice = DateTime.MaxValue;
		private double orderPriceToExceedToAdjustExitPrice;
		private double orderPriceToDropBelowToAdjustExitPrice;
		private double orderAdjustedExitPrice;
		private double bestLevelWhileIn;
		private double worstLevelWhileIn;
		private string freeFieldDescriptor = "";
		private double worstLevelBeforeTrigger;
		private double bestLevelBeforeTrigger;
		
		/// <summary>
		/// Every property here reads and writes its field directly: negative quantities, NaN prices
		/// or an execution time before the initiation time are all stored as given.
		/// </summary>
		public int OrderId { get { return orderId; } set { orderId = value; } }
		public string Security { get { return security; } set { security = value; } }
		public DateTime TimeInitiated { get { return timeInitiated; } set { timeInitiated = value; } }
		public DateTime TimeTriggered { get { return timeTriggered; } set { timeTriggered = value; } }
		public DateTime OrderTriggerTimeToExceed { get { return orderTriggerTimeToExceed; } set { orderTriggerTimeToExceed = value; } }
		public DateTime OrderTriggerTimeUpperBound { get { return orderTriggerTimeUpperBound; } set { orderTriggerTimeUpperBound = value; } }
		public DateTime TimeExecuted { get { return timeExecuted; } set { timeExecuted = value; } }
		public DateTime TimeToCancel { get { return timeToCancel; } set { timeToCancel = value; } }
		public DateTime AssociatedTradeLatestExitTime { get { return associatedTradeLatestExitTime; } set { associatedTradeLatestExitTime = value; } }
		public DateTime TimeToExceedToAdjustExitPrice { get { return timeToExceedToAdjustExitPrice; } set { timeToExceedToAdjustExitPrice = value; } }
		public BuySell OrderBuySell { get { return buySell; } set { buySell = value; } }
		public OrderType Type { get { return type; } set { type = value; } }
		public bool OrderNotModifiable { get { return orderNotModifiable; } set { orderNotModifiable = value; } }
		public bool OrderTriggered { get { return orderTriggered; } set { orderTriggered = value; } }
		public double OrderPrice { get { return orderPrice; } set { orderPrice = value; } }
		public double OrderStopLossPrice { get { return orderStopLossPrice; } set { orderStopLossPrice = value; } }
		public double OrderInitialRisk { get { return orderInitialRisk; } set { orderInitialRisk = value; } }
		public double OrderExitPrice { get { return orderExitPrice; } set { orderExitPrice = value; } }
		public double OrderProfitTargetFromWorstLevel { get { return orderProfitTargetFromWorstLevel; } set { orderProfitTargetFromWorstLevel = value; } }
		public double OrderCancelPrice { get { return orderCancelPrice; } set { orderCancelPrice = value; } }
		public double OrderCancelPriceOnOtherSide { get { return orderCancelPriceOnOtherSide; } set { orderCancelPriceOnOtherSide = value; } }
		public double OrderCancelPriceToExceed { get { return orderCancelPriceToExceed; } set { orderCancelPriceToExceed = value; } }
		public double OrderCancelPriceToDropBelow { get { return orderCancelPriceToDropBelow; } set { orderCancelPriceToDropBelow = value; } }
		public double OrderPriceToExceedToAdjustExitPrice { get { return orderPriceToExceedToAdjustExitPrice; } set { orderPriceToExceedToAdjustExitPrice = value; } }
		public double OrderPriceToDropBelowToAdjustExitPrice { get { return orderPriceToDropBelowToAdjustExitPrice; } set { orderPriceToDropBelowToAdjustExitPrice = value; } }
		public double OrderAdjustedExitPrice { get { return orderAdjustedExitPrice; } set { orderAdjustedExitPrice = value; } }
		public double OrderTriggerPriceToExceed { get { return orderTriggerPriceToExceed; } set { orderTriggerPriceToExceed = value; } }
		public double OrderTriggerPriceToDropBelow { get { return orderTriggerPriceToDropBelow; } set { orderTriggerPriceToDropBelow = value; } }
		public double OrderQuantity { get { return orderQuantity; } set { orderQuantity = value; } }
		public double SecurityTickSize { get { return securityTickSize; } set { securityTickSize = value; } }
		public double BestLevelWhileIn { get { return bestLevelWhileIn; } set { bestLevelWhileIn = value; } }
		public double WorstLevelWhileIn { get { return worstLevelWhileIn; } set { worstLevelWhileIn = value; } }
		public double WorstLevelBeforeTrigger { get { return worstLevelBeforeTrigger; } set { worstLevelBeforeTrigger = value; } }
		public double BestLevelBeforeTrigger { get { return bestLevelBeforeTrigger; } set { bestLevelBeforeTrigger = value; } }
		public double OrderTriggerMoveFromWorstLevelBeforeTrigger { get { return orderTriggerMoveFromWorstLevelBeforeTrigger; } set { orderTriggerMoveFromWorstLevelBeforeTrigger = value; } }
		/// <summary>
		/// These fields are declared among the properties but behave like the others: they start at
		/// 0 and are reached only through their properties.
		/// </summary>
		private double orderPriceDistanceFromWorstLevelBeforeTrigger;
		private double bestLevelAfterWorstLevelWhileIn;
		private double worstLevelAfterBestLevelWhileIn;
		private double worstLevelBeforeBestLevelWhileIn;
		public double OrderPriceDistanceFromWorstLevelBeforeTrigger { get { return orderPriceDistanceFromWorstLevelBeforeTrigger; } set { orderPriceDistanceFromWorstLevelBeforeTrigger = value; } }
		public double BestLevelAfterWorstLevelWhileIn { get { return bestLevelAfterWorstLevelWhileIn; } set { bestLevelAfterWorstLevelWhileIn = value; } }
		public double WorstLevelAfterBestLevelWhileIn { get { return worstLevelAfterBestLevelWhileIn; } set { worstLevelAfterBestLevelWhileIn = value; } }
		public double WorstLevelBeforeBestLevelWhileIn { get { return worstLevelBeforeBestLevelWhileIn; } set { worstLevelBeforeBestLevelWhileIn = value; } }
		private double deltaAtEntry;
		public double DeltaAtEntry { get { return deltaAtEntry; } set { deltaAtEntry = value; } }
		private double bestDeltaWhileIn;
		private double worstDeltaWhileIn;
		public double BestDeltaWhileIn { get { return bestDeltaWhileIn; } set { bestDeltaWhileIn = value; } }
		public double WorstDeltaWhileIn { get { return worstDeltaWhileIn; } set { worstDeltaWhileIn = value; } }
		public string FreeFieldDescriptor { get { return freeFieldDescriptor; } set { freeFieldDescriptor = value; } }

		private double totalHoursInDrawdown;
		public double TotalHoursInDrawdown { get { return totalHoursInDrawdown; } set { totalHoursInDrawdown = value; } }
		
		/// <summary>
		/// Leaves each field at its initializer or type default, for example Security empty,
		/// TimeTriggered at DateTime.MinValue and OrderTriggerTimeUpperBound at DateTime.MaxValue.
		/// </summary>
		public csDummyOrder ()
		{
			
		}
		
		/// <summary>
		/// Sets only the security and start time; all other fields keep the same defaults as the
		/// parameterless constructor, and a null security is stored without complaint.
		/// </summary>
		public csDummyOrder(string security, DateTime timeInitiated) {
			this.security = security;
			this.timeInitiated = timeInitiated;
		}
		
		/// <summary>
		/// Passes Security and TimeInitiated through the constructor, then copies the other
		/// properties one by one. Because these are doubles, bools, DateTimes, enums and immutable
		/// strings, later changes to either order do not affect the other. For example, after
		/// clone.OrderPrice = 101.5 the original keeps its own OrderPrice.
		/// </summary>
		public csDummyOrder Clone() {
			csDummyOrder newOrder = new csDummyOrder(Security, TimeInitiated);
			newOrder.OrderId = OrderId;
			newOrder.TimeTriggered = TimeTriggered;
			newOrder.OrderTriggerTimeToExceed = OrderTriggerTimeToExceed;
			newOrder.OrderTriggerTimeUpperBound = OrderTriggerTimeUpperBound;
			newOrder.TimeExecuted = TimeExecuted;
			newOrder.TimeToCancel = TimeToCancel;
			newOrder.AssociatedTradeLatestExitTime = AssociatedTradeLatestExitTime;
			newOrder.TimeToExceedToAdjustExitPrice = TimeToExceedToAdjustExitPrice;
			newOrder.OrderBuySell = OrderBuySell;
			newOrder.Type = Type;
			newOrder.OrderNotModifiable = OrderNotModifiable;
			newOrder.OrderTriggered = OrderTriggered;
			newOrder.OrderPrice = OrderPrice;
			newOrder.OrderQuantity = OrderQuantity;
			newOrder.SecurityTickSize = SecurityTickSize;
			newOrder.OrderStopLossPrice = OrderStopLossPrice;
			newOrder.OrderInitialRisk = OrderInitialRisk;
			newOrder.OrderExitPrice = OrderExitPrice;
			newOrder.OrderProfitTargetFromWorstLevel = OrderProfitTargetFromWorstLevel;
			newOrder.OrderCancelPrice = OrderCancelPrice;
			newOrder.OrderCancelPriceOnOtherSide = OrderCancelPriceOnOtherSide;
			newOrder.OrderCancelPriceToExceed = OrderCancelPriceToExceed;
			newOrder.OrderCancelPriceToDropBelow = OrderCancelPriceToDropBelow;
			newOrder.OrderTriggerPriceToExceed = OrderTriggerPriceToExceed;
			newOrder.OrderTriggerPriceToDropBelow = OrderTriggerPriceToDropBelow;
			newOrder.OrderPriceToExceedToAdjustExitPrice = OrderPriceToExceedToAdjustExitPrice;
			newOrder.OrderPriceToDropBelowToAdjustExitPrice = OrderPriceToDropBelowToAdjustExitPrice;
			newOrder.OrderAdjustedExitPrice = OrderAdjustedExitPrice;
			newOrder.BestLevelWhileIn = BestLevelWhileIn;
			newOrder.WorstLevelWhileIn = WorstLevelWhileIn;
			newOrder.BestLevelAfterWorstLevelWhileIn = BestLevelAfterWorstLevelWhileIn;
			newOrder.WorstLevelAfterBestLevelWhileIn = WorstLevelAfterBestLevelWhileIn;
			newOrder.WorstLevelBeforeBestLevelWhileIn = WorstLevelBeforeBestLevelWhileIn;
			newOrder.WorstLevelBeforeTrigger = WorstLevelBeforeTrigger;
			newOrder.BestLevelBeforeTrigger = BestLevelBeforeTrigger;
			newOrder.OrderTriggerMoveFromWorstLevelBeforeTrigger = OrderTriggerMoveFromWorstLevelBeforeTrigger;
			newOrder.OrderPriceDistanceFromWorstLevelBeforeTrigger = OrderPriceDistanceFromWorstLevelBeforeTrigger;
			newOrder.DeltaAtEntry = DeltaAtEntry;
			newOrder.BestDeltaWhileIn = BestDeltaWhileIn;
			newOrder.WorstDeltaWhileIn = WorstDeltaWhileIn;
			newOrder.FreeFieldDescriptor = FreeFieldDescriptor;
			
			// Always a new instance, never this one, so reference comparisons between the original
			// and the clone are false.
			return newOrder;
			
		}
		
		public void TestFunction() {
			return;
		}
	}

}
