using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess;
using QLNet;

namespace TradingRelated
{
    /// <summary>
    /// Static helpers that turn an ordered list of back-tested trades into per-trade, cumulative,
    /// monthly and annual series, plus one instance method that builds and writes the full report.
    /// </summary>
    public class csStrategyAnalyzer : csStatisticsMath
    {
        public csStrategyAnalyzer()
        {
        }
        /// <summary>
        /// Calculates drawdowns based on cumulative net profit & loss per strategy, where drawdown means the difference between
        /// the local maximum at a given period and the subsequent minimum
        /// </summary>
        /// <param name="cumulativePLSeries">cumulative net profit & loss ordered series</param>
        /// <returns></returns>
        public static double MaxDrawdown(double[] cumulativePLSeries)
        {
            // Both extremes start at zero, so a series that goes negative from the start is
            // measured against a zero baseline rather than against its first value.
            double maximum = 0;
            double minimum = 0;
            double max_drawdown = 0;
            double ongoing_drawdown = 0;

            for (int i = 0; i < cumulativePLSeries.Length; i++)
            {
                if (cumulativePLSeries[i] < minimum)
                {
                    minimum = cumulativePLSeries[i];
                    ongoing_drawdown = maximum - minimum;
                    if(ongoing_drawdown > max_drawdown)
                        max_drawdown = ongoing_drawdown;
                }
                else if (cumulativePLSeries[i] > maximum || i == cumulativePLSeries.Length - 1)
                {
                    // A new high (or the final element) closes the current episode and starts a
                    // new window with peak and trough both at this value. Example: 5, 2, 8, 3
                    // gives drawdowns of 3 and then 5, so the result is 5.
                    maximum = minimum = cumulativePLSeries[i];
                    ongoing_drawdown = 0;
                }
            }
            return max_drawdown;
        }
        /// <summary>
        /// Calculates array of drawdowns based on cumulative net profit & loss per strategy, where drawdown means the difference between
        /// the local maximum at a given period and the subsequent minimum
        /// </summary>
        /// <param name="cumulativePLSeries">cumulative net profit & loss ordered series</param>
        /// <returns></returns>
        public static List<double> Drawdowns(double[] cumulativePLSeries)
        {
            List<double> drawdowns = new List<double>();

            double maximum = 0;
            double minimum = 0;
            double max_drawdown = 0;
            double ongoing_drawdown = 0;

            for(int i = 0; i < cumulativePLSeries.Length; i++)
            {
                if (cumulativePLSeries[i] < minimum)
                {
                    minimum = cumulativePLSeries[i];
                    ongoing_drawdown = maximum - minimum;
                    if (ongoing_drawdown > max_drawdown)
                        max_drawdown = ongoing_drawdown;
                }
                else if (cumulativePLSeries[i] > maximum || i == cumulativePLSeries.Length - 1)
                {
                    // An episode is recorded only when a new high or the last element closes it; a
                    // zero-depth episode is never added. Example: 5, 2, 8, 3, 9 records 3 at the 8
                    // and 5 at the 9.
                    if(ongoing_drawdown > 0)
                        drawdowns.Add(ongoing_drawdown);
                    maximum = minimum = cumulativePLSeries[i];
                    ongoing_drawdown = 0;
                }
            }
            return drawdowns;
        }
        /// <summary>
        /// Calculates maximum time length in days of a drawdown in a strategy bewteen the local maximum and the subsequent minimum
        /// </summary>
        /// <param name="trades">list of trades to calculate holding periods on</param>
        /// <returns></returns>
        public static double LongestDrawdownInDays(List<csDummyTrade> trades)
        {
            csStatisticsMath mathObj = new csStatisticsMath();

            List<DateTime> tradeStartTimes = SeriesOfStartTimesOfTrades(trades);
            List<double> plSeriesInTicks = PLSeriesInTicks(trades);

            double maximum = 0;
            double max_drawdown = 0.0;
            int local_max_drawdown_start_trade_number = 0;

            // Cumulative profit and loss in ticks; its index i is paired with tradeStartTimes[i],
            // so both lists must hold the same trades in the same order.
            double[] cumulativePLSeries = mathObj.RunningSum(plSeriesInTicks.ToArray());

            for (int i = 0; i < cumulativePLSeries.Length; i++)
            {
                // A value equal to the peak neither extends the drawdown nor moves its start
                // point.
                if (cumulativePLSeries[i] < maximum)
                {
                    TimeSpan ongoing_max_drawdown = tradeStartTimes[i] - tradeStartTimes[local_max_drawdown_start_trade_number];
                    if (ongoing_max_drawdown.TotalDays > max_drawdown)
                        max_drawdown = ongoing_max_drawdown.TotalDays;
                }
                else if (cumulativePLSeries[i] > maximum)
                {
                    // The duration is taken from the trade that set the new peak, not from the
                    // trade where the fall began.
                    maximum = cumulativePLSeries[i];
                    local_max_drawdown_start_trade_number = i;
                }
            }
            return max_drawdown;
        }
        /// <summary>
        /// Calculates maximum number of consecutive winning trades in a strategy
        /// </summary>
        /// <param name="plSeries">net profit & loss ordered series of trades</param>
        /// <param name="plThresholdForWinner">threshold where if trades & loses are above this threshold they are counted as winners</param>
        /// <returns></returns>
        public static int MaxConsecutiveWinners(double[] plSeries, double plThresholdForWinner)
        {
            int max_consec_winners = 0;
            int cur_consec_winners = 0;
            for (int i = 0; i < plSeries.Length; i++)
            {
                // Any trade below the threshold ends the current streak; the longest streak seen
                // so far is kept.
                if (plSeries[i] >= plThresholdForWinner)
                {
                    cur_consec_winners++;
                    if (cur_consec_winners > max_consec_winners)
                        max_consec_winners = cur_consec_winners;
                }
                else
                {
                    cur_consec_winners = 0;
                }
            }
            return max_consec_winners;
        }
        /// <summary>
        /// Calculates number of consecutive losing trades in a strategy
        /// </summary>
        /// <param name="plSeries">net profit & loss ordered series of trades</param>
        /// <param name="plThresholdForLoser">threshold where if trades & loses are below this threshold they are counted as losers</param>
        /// <returns></returns>
        public static int MaxConsecutiveLosers(double[] plSeries, double plThresholdForLoser)
        {
            int max_consec_losers = 0;
            int cur_consec_losers = 0;
            for (int i = 0; i < plSeries.Length; i++)
            {
                if (plSeries[i] <= plThresholdForLoser)
                {
                    cur_consec_losers++;
                    if (cur_consec_losers > max_consec_losers)
                        max_consec_losers = cur_consec_losers;
                }
                else
                {
                    cur_consec_losers = 0;
                }
            }
            return max_consec_losers;
        }
        /// <summary>
        /// Calculates the average Profit/Loss per trade in ticks in all the trades in a list
        /// </summary>
        /// <param name="plSeriesInTicks">Profit/Loss of each trade in ticks</param>
        /// <returns></returns>
        public static double AveragePLInTicks(double[] plSeriesInTicks)
        {
            csStatisticsMath mathObj = new csStatisticsMath();

            double average_pl_in_ticks = mathObj.Mean(plSeriesInTicks);

            return average_pl_in_ticks;
        }
        /// <summary>
        /// Calculates the average Profit/Loss per trade in initial risk units (same as Rs) in all the trades in a list
        /// </summary>
        /// <param name="plSeriesInRiskUnits">Profit/Loss of each trade in risk units (can also be called Rs)</param>
        /// <returns></returns>
        public static double AveragePLInRiskUnits(double[] plSeriesInRiskUnits)
        {
            csStatisticsMath mathObj = new csStatisticsMath();

            double average_pl_in_risk_units = mathObj.Mean(plSeriesInRiskUnits);

            return average_pl_in_risk_units;
        }
        /// <summary>
        /// Calculates the average time length in days of the trades in a list of trades
        /// </summary>
        /// <param name="trades">list of trades</param>
        /// <returns></returns>
        public static double AverageHoldingPeriod(List<csDummyTrade> trades)
        {
            double average_holding_period = 0.0;
            csStatisticsMath mathObj = new csStatisticsMath();

            List<double> tradeTimeLengths = new List<double>();

            foreach (csDummyTrade trade in trades)
            {
                if(trade.Orders.Count > 0)
                {
                    TimeSpan tempTimeSpan = trade.Orders[trade.Orders.Count - 1].TimeExecuted - trade.Orders[0].TimeExecuted;
                    tradeTimeLengths.Add(tempTimeSpan.TotalDays);
                }
            }

            average_holding_period = mathObj.Mean(tradeTimeLengths.ToArray());
            
            return average_holding_period;
        }
        /// <summary>
        /// Calculates the maximum time length in days of the trades in a list of trades
        /// </summary>
        /// <param name="trades">list of trades</param>
        /// <returns></returns>
        public static double MaxHoldingPeriod(List<csDummyTrade> trades)
        {
            double max_holding_period = 0.0;
            csStatisticsMath mathObj = new csStatisticsMath();

            List<double> tradeTimeLengths = new List<double>();

            foreach (csDummyTrade trade in trades)
            {
                if (trade.Orders.Count > 0)
                {
                    TimeSpan tempTimeSpan = trade.Orders[trade.Orders.Count - 1].TimeExecuted - trade.Orders[0].TimeExecuted;
                    tradeTimeLengths.Add(tempTimeSpan.TotalDays);
                }
            }

            max_holding_period = mathObj.Max(tradeTimeLengths.ToArray());

            return max_holding_period;
        }
        /// <summary>
        /// Calculates risk units of each trade in a list of trades, in terms of ticks
        /// </summary>
        /// <param name="trades">list of trades</param>
        /// <returns></returns>
        public static List<double> RiskUnitsInTicks(List<csDummyTrade> trades)
        {
            List<double> riskUnitsInTicks = new List<double>();
            double temp_value;
            foreach (csDummyTrade trade in trades)
            {
                if (trade.Orders.Count > 0 && trade.Orders[0].OrderInitialRisk > 0)
                {
                    temp_value = trade.Orders[0].OrderInitialRisk / trade.Orders[0].SecurityTickSize;
                    riskUnitsInTicks.Add(temp_value);
                }
            }
            return riskUnitsInTicks;
        }
        /// <summary>
        /// Calculates Profit/Loss of each trade in a list of trades in terms of ticks
        /// </summary>
        /// <param name="trades">list of trades</param>
        /// <returns></returns>
        public static List<double> PLSeriesInTicks(List<csDummyTrade> trades)
        {
            List<double> plSeries = new List<double>();
            foreach(csDummyTrade trade in trades)
            {
                plSeries.Add(trade.PLInTicks());
            }
            return plSeries;
        }
        /// <summary>
        /// Calculates Profit/Loss of each trade in a list of trades in initial risk units (same as Rs)
        /// </summary>
        /// <param name="trades">list of trades</param>
        /// <returns></returns>
        public static List<double> PLSeriesInInitialRiskUnits(List<csDummyTrade> trades)
        {
            List<double> plSeriesInRiskUnits = new List<double>();
            double temp_value;
            foreach (csDummyTrade trade in trades)
            {                
                // Trades without a positive initial risk are skipped to avoid dividing by zero;
                // the result may then not line up index for index with the trade list.
                if (trade.Orders.Count > 0 && trade.Orders[0].OrderInitialRisk > 0)
                {
                    // Converts ticks back to price and divides by the risk. Example: 75 ticks ×
                    // 0.0001 / 0.0050 = 1.5 R.
                    temp_value = trade.PLInTicks() * trade.Orders[0].SecurityTickSize / trade.Orders[0].OrderInitialRisk;
                    plSeriesInRiskUnits.Add(temp_value);
                }
            }
            return plSeriesInRiskUnits;
        }
        /// <summary>
        /// Calculates a series of start times for a list of trades
        /// </summary>
        /// <param name="trades">list of trades</param>
        /// <returns></returns>
        public static List<DateTime> SeriesOfStartTimesOfTrades(List<csDummyTrade> trades)
        {
            List<DateTime> dateTimes = new List<DateTime>();
            foreach (csDummyTrade trade in trades)
            {
                if(trade.Orders.Count > 0)
                    dateTimes.Add(trade.Orders[0].TimeExecuted);
            }
            return dateTimes;
        }
        /// <summary>
        /// Calculates a series of end times for a list of trades
        /// </summary>
        /// <param name="trades">list of trades</param>
        /// <returns></returns>
        public static List<DateTime> SeriesOfEndTimesOfTrades(List<csDummyTrade> trades)
        {
            List<DateTime> dateTimes = new List<DateTime>();
            foreach (csDummyTrade trade in trades)
            {
                if (trade.Orders.Count > 0)
                    dateTimes.Add(trade.Orders[trade.Orders.Count - 1].TimeExecuted);
            }
            return dateTimes;
        }
        /// <summary>
        /// Create a list of trades in a specified date range from a list of trades
        /// </summary>
        /// <param name="startDate">the trades taken in the new list start at this date</param>
        /// <param name="endDate">the trades taken in the new list end at this date</param>
        /// <param name="trades">list of trades to choose from</param>
        /// <returns></returns>
        public static List<csDummyTrade> TradesInDateRange(DateTime startDate, DateTime endDate, List<csDummyTrade> trades)
        {
            List<csDummyTrade> newTradeList = new List<csDummyTrade>();
            foreach (csDummyTrade trade in trades)
            {
                if (trade.Orders.Count > 0 && trade.Orders[0].TimeExecuted >= startDate && trade.Orders[0].TimeExecuted < endDate)
                {
                    newTradeList.Add(trade);
                }
            }
            return newTradeList;
        }
        /// <summary>
        /// Removes trades whose entry falls within a daily clock window, with both ends included.
        /// The window is built on the entry's own calendar day, so hour must be 0 to 23 and minute
        /// 0 to 59. A window whose end is earlier than its start matches nothing.
        /// </summary>
        public static List<csDummyTrade> ExcludeTradesInTimeRange(int startHour, int startMinute, int endHour, int endMinute, List<csDummyTrade> trades)
        {
            List<csDummyTrade> newTradeList = new List<csDummyTrade>();
            foreach (csDummyTrade trade in trades)
            {
                if (trade.Orders.Count > 0)
                {
                    DateTime startTime = new DateTime(trade.Orders[0].TimeExecuted.Year, trade.Orders[0].TimeExecuted.Month, trade.Orders[0].TimeExecuted.Day, startHour, startMinute, 0);
                    DateTime endTime = new DateTime(trade.Orders[0].TimeExecuted.Year, trade.Orders[0].TimeExecuted.Month, trade.Orders[0].TimeExecuted.Day, endHour, endMinute, 0);
                    if (!(trade.Orders[0].TimeExecuted >= startTime && trade.Orders[0].TimeExecuted <= endTime))
                    {
                        newTradeList.Add(trade);
                    }
                }
            }
            return newTradeList;
        }
        /// <summary>
        /// Keeps only trades whose initial risk, in ticks, is strictly below the limit. Trades with
        /// no orders or without a positive risk are always dropped.
        /// </summary>
        public static List<csDummyTrade> ExcludeTradesByInitialRiskSize(List<csDummyTrade> trades, double maxRiskPerTradeInTicks)
        {
            List<csDummyTrade> newTradeList = new List<csDummyTrade>();
            double temp_value;
            foreach (csDummyTrade trade in trades)
            {
                if (trade.Orders.Count > 0 && trade.Orders[0].OrderInitialRisk > 0)
                {
                    temp_value = trade.Orders[0].OrderInitialRisk / trade.Orders[0].SecurityTickSize;
                    if (temp_value < maxRiskPerTradeInTicks)
                    {
                        newTradeList.Add(trade);
                    }
                }
            }
            return newTradeList;
        }
        /// <summary>
        /// Calculates a series of monthly Profit/Loss of the trades in a given trade list
        /// </summary>
        /// <param name="trades">trade list</param>
        /// <returns></returns>
        public static List<double> MonthlyPLSeriesInTicks(List<csDummyTrade> trades)
        {
            List<double> monthlyPLs = new List<double>();
            if (trades.Count > 0)
            {
                DateTime curDate = trades[0].Orders[0].TimeExecuted;
                DateTime startDate = new DateTime(curDate.Year, curDate.Month, 1);
                DateTime endDate = startDate.AddMonths(1);
                double monthlyPL = 0.0;
                for(int i = 0;i < trades.Count;i++)
                {
                    if(trades[i].Orders[0].TimeExecuted >= startDate && trades[i].Orders[0].TimeExecuted < endDate)
                    {
                        monthlyPL += trades[i].PLInTicks();
                        // The last trade would otherwise leave the open month's total unflushed.
                        if(i == trades.Count - 1)
                            monthlyPLs.Add(monthlyPL);
                    }
                    else
                    {
                        monthlyPLs.Add(monthlyPL);
                        monthlyPL = 0.0;
                        startDate = endDate;
                        endDate = startDate.AddMonths(1);
                        if (trades[i].Orders[0].TimeExecuted >= startDate) i--; // count it in the new period; empty periods get 0
                    }
                }
            }
            return monthlyPLs;
        }
        /// <summary>
        /// Calculates a series of monthly Profit/Loss of the trades in a given trade list
        /// </summary>
        /// <param name="trades">trade list</param>
        /// <returns></returns>
        public static List<double> MonthlyPLSeriesInRiskUnits(List<csDummyTrade> trades)
        {
            // Same month stepping as MonthlyPLSeriesInTicks, so the two results and
            // MonthlyPLSeriesStartDates line up by index. Any change to the stepping must be made
            // in all three.
            List<double> monthlyPLs = new List<double>();
            if (trades.Count > 0)
            {
                DateTime curDate = trades[0].Orders[0].TimeExecuted;
                DateTime startDate = new DateTime(curDate.Year, curDate.Month, 1);
                DateTime endDate = startDate.AddMonths(1);
                double monthlyPL = 0.0;
                for (int i = 0; i < trades.Count; i++)
                {
                    if (trades[i].Orders[0].TimeExecuted >= startDate && trades[i].Orders[0].TimeExecuted < endDate)
                    {
                        // Divides by the entry's initial risk without checking it, so every trade
                        // passed in needs a positive risk.
                        double pl_in_risk_units = trades[i].PLInTicks() * trades[i].Orders[0].SecurityTickSize / trades[i].Orders[0].OrderInitialRisk;
                        monthlyPL += pl_in_risk_units;
                        if (i == trades.Count - 1)
                            monthlyPLs.Add(monthlyPL);
                    }
                    else
                    {
                        monthlyPLs.Add(monthlyPL);
                        monthlyPL = 0.0;
                        startDate = endDate;
                        endDate = startDate.AddMonths(1);
                        if (trades[i].Orders[0].TimeExecuted >= startDate) i--; // count it in the new period; empty periods get 0
                    }
                }
            }
            return monthlyPLs;
        }
        /// <summary>
        /// Calculates a series of monthly Profit/Loss start dates of the trades in a given trade list
        /// </summary>
        /// <param name="trades">trade list</param>
        /// <returns></returns>
        public static List<DateTime> MonthlyPLSeriesStartDates(List<csDummyTrade> trades)
        {
            List<DateTime> monthlyPLStartDates = new List<DateTime>();
            if (trades.Count > 0)
            {
                DateTime curDate = trades[0].Orders[0].TimeExecuted;
                DateTime startDate = new DateTime(curDate.Year, curDate.Month, 1);
                DateTime endDate = startDate.AddMonths(1);
                for (int i = 0; i < trades.Count; i++)
                {
                    if (trades[i].Orders[0].TimeExecuted >= startDate && trades[i].Orders[0].TimeExecuted < endDate)
                    {
                        if (i == trades.Count - 1)
                            monthlyPLStartDates.Add(startDate);
                    }
                    else
                    {
                        monthlyPLStartDates.Add(startDate);
                        startDate = endDate;
                        endDate = startDate.AddMonths(1);
                        if (trades[i].Orders[0].TimeExecuted >= startDate) i--; // count it in the new period; empty periods get 0
                    }
                }
            }
            return monthlyPLStartDates;
        }
        /// <summary>
        /// Calculates a series of annual Profit/Loss of the trades in a given trade list
        /// </summary>
        /// <param name="trades">trade list</param>
        /// <returns></returns>
        public static List<double> AnnualPLSeriesInTicks(List<csDummyTrade> trades)
        {
            List<double> annualPLs = new List<double>();
            if (trades.Count > 0)
            {
                DateTime curDate = trades[0].Orders[0].TimeExecuted;
                DateTime startDate = new DateTime(curDate.Year, 1, 1);
                DateTime endDate = startDate.AddMonths(12);
                double annualPL = 0.0;
                for (int i = 0; i < trades.Count; i++)
                {
                    if (trades[i].Orders[0].TimeExecuted >= startDate && trades[i].Orders[0].TimeExecuted < endDate)
                    {
                        annualPL += trades[i].PLInTicks();
                        if (i == trades.Count - 1)
                            annualPLs.Add(annualPL);
                    }
                    else
                    {
                        annualPLs.Add(annualPL);
                        annualPL = 0.0;
                        startDate = endDate;
                        endDate = startDate.AddMonths(12);
                        if (trades[i].Orders[0].TimeExecuted >= startDate) i--; // count it in the new period; empty periods get 0
                    }
                }
            }
            return annualPLs;
        }
        /// <summary>
        /// Calculates a series of annual Profit/Loss of the trades in a given trade list
        /// </summary>
        /// <param name="trades">trade list</param>
        /// <returns></returns>
        public static List<double> AnnualPLSeriesInRiskUnits(List<csDummyTrade> trades)
        {
            List<double> annualPLs = new List<double>();
            if (trades.Count > 0)
            {
                DateTime curDate = trades[0].Orders[0].TimeExecuted;
                DateTime startDate = new DateTime(curDate.Year, 1, 1);
                DateTime endDate = startDate.AddMonths(12);
                double annualPL = 0.0;
                for (int i = 0; i < trades.Count; i++)
                {
                    if (trades[i].Orders[0].TimeExecuted >= startDate && trades[i].Orders[0].TimeExecuted < endDate)
                    {
                        double pl_in_risk_units = trades[i].PLInTicks() * trades[i].Orders[0].SecurityTickSize / trades[i].Orders[0].OrderInitialRisk;
                        annualPL += pl_in_risk_units;
                        if (i == trades.Count - 1)
                            annualPLs.Add(annualPL);
                    }
                    else
                    {
                        annualPLs.Add(annualPL);
                        annualPL = 0.0;
                        startDate = endDate;
                        endDate = startDate.AddMonths(12);
                        if (trades[i].Orders[0].TimeExecuted >= startDate) i--; // count it in the new period; empty periods get 0
                    }
                }
            }
            return annualPLs;
        }
        /// <summary>
        /// Calculates a series of annual Profit/Loss start dates of the trades in a given trade list
        /// </summary>
        /// <param name="trades">trade list</param>
        /// <returns></returns>
        public static List<DateTime> AnnualPLSeriesStartDates(List<csDummyTrade> trades)
        {
            List<DateTime> annualPLStartDates = new List<DateTime>();
            if (trades.Count > 0)
            {
                DateTime curDate = trades[0].Orders[0].TimeExecuted;
                DateTime startDate = new DateTime(curDate.Year, 1, 1);
                DateTime endDate = startDate.AddMonths(12);
                for (int i = 0; i < trades.Count; i++)
                {
                    if (trades[i].Orders[0].TimeExecuted >= startDate && trades[i].Orders[0].TimeExecuted < endDate)
                    {
                        if (i == trades.Count - 1)
                            annualPLStartDates.Add(startDate);
                    }
                    else
                    {
                        annualPLStartDates.Add(startDate);
                        startDate = endDate;
                        endDate = startDate.AddMonths(12);
                        if (trades[i].Orders[0].TimeExecuted >= startDate) i--; // count it in the new period; empty periods get 0
                    }
                }
            }
            return annualPLStartDates;
        }
        /// <summary>
        /// Builds two-order trades from consecutive rows as the code reads them. Column 0 is an OLE
        /// Automation date, 1 the price, 2 the bars-held value, 3 the direction (1 means buy), 4
        /// the trade id, 5 the initial risk in price units, and 6 the tick size.
        /// </summary>
        public static List<csDummyTrade> CreateListOfDummyTradesUsingDatabaseData(DateTime startDate, DateTime endDate, string spreadType, int parameter1)
        {
            List<csDummyTrade> trades = new List<csDummyTrade>();
            csDatabaseRelated csDBRelObj = new csDatabaseRelated();
            double[,] dataTable = csDBRelObj.GetDummyTradeData(startDate, endDate, spreadType, parameter1);
            // The last row is never treated as an entry, so dataTable[i + 1, ...] stays in bounds.
            int numOfTrades = dataTable.GetLength(0)-1;
            for (int i = 0; i < numOfTrades; i++)
            {
                // Only rows with zero in column 2 start a trade; the row after each one is read as
                // its exit.
                if (dataTable[i, 2] == 0) //if numOfBarsHeldBeforeExit = zero then add trade
                {
                    csDummyTrade tempTrade = new csDummyTrade();
                    tempTrade.TradeId = (Int32)dataTable[i, 4];
                    
                    csDummyOrder newOrder1 = new csDummyOrder();
                    newOrder1.Security = spreadType;
                    newOrder1.TimeExecuted = DateTime.FromOADate(dataTable[i, 0]);
                    newOrder1.OrderPrice = dataTable[i, 1];
                    newOrder1.OrderInitialRisk = dataTable[i, 5];
                    newOrder1.OrderQuantity = 1;
                    newOrder1.SecurityTickSize = dataTable[i, 6];
                    newOrder1.OrderExitPrice = dataTable[i + 1, 1];
                    if (dataTable[i, 3] == 1)
                    {
                        newOrder1.OrderBuySell = csDummyOrder.BuySell.Buy;
                        // The stop lies one initial risk away from the entry, below it for a buy
                        // and above it for a sell.
                        newOrder1.OrderStopLossPrice = newOrder1.OrderPrice - newOrder1.OrderInitialRisk;
                    }
                    else
                    {
                        newOrder1.OrderBuySell = csDummyOrder.BuySell.Sell;
                        newOrder1.OrderStopLossPrice = newOrder1.OrderPrice + newOrder1.OrderInitialRisk;
                    }
                    
                    // The exit order takes its time and price from the next row, but its risk and
                    // tick size from the entry row, and it trades on the opposite side of the
                    // entry.
                    csDummyOrder newOrder2 = new csDummyOrder();
                    newOrder2.Security = spreadType;
                    newOrder2.TimeExecuted = DateTime.FromOADate(dataTable[i + 1, 0]);
                    newOrder2.OrderPrice = dataTable[i + 1, 1];
                    newOrder2.OrderInitialRisk = dataTable[i, 5];
                    newOrder2.OrderQuantity = 1;
                    newOrder2.SecurityTickSize = dataTable[i, 6];
                    newOrder2.OrderExitPrice = dataTable[i + 1, 1];
                    if (newOrder1.OrderBuySell == csDummyOrder.BuySell.Buy)
                    {
                        newOrder2.OrderBuySell = csDummyOrder.BuySell.Sell;
                    }
                    else
                    {
                        newOrder2.OrderBuySell = csDummyOrder.BuySell.Buy;
                    }

                    tempTrade.AddOrder(newOrder1);
                    tempTrade.AddOrder(newOrder2);
                    trades.Add(tempTrade);

                    // Together with the loop increment this moves past the exit row, so an exit
                    // row is never read as a new entry.
                    i++; //exit row from data-table is skipped
                }
            }
            return trades;
        }
        /// <summary>
        /// Splices the trades from two list of dummy trades combining the two lists day by day,
        /// taking the trades of each day from the first list followed by those from the second list.
        /// Since one list may have traded only during the Euro hours session while the other list
        /// may have traded only during the NY hours session.
        /// </summary>
        /// <param name="list1">First list of trades to be spliced with list2</param>
        /// <param name="list2">Second list of trades to be spliced with list1</param>
        /// <returns>A list of trades that consists of spliced sections from the two lists</returns>
        public static List<csDummyTrade> SpliceTradeListsByDate(List<csDummyTrade> list1, List<csDummyTrade> list2)
        {
            // When one list is empty the other list object is returned as it is, not a copy.
            if(list1.Count == 0)
                return list2;
            if(list2.Count == 0)
                return list1;
            List<csDummyTrade> spliced_list = new List<csDummyTrade>();
            List<DateTime> l1_datetimes = SeriesOfStartTimesOfTrades(list1);
            List<DateTime> l2_datetimes = SeriesOfStartTimesOfTrades(list2);
            DateTime minDate, maxDate, curDate;
            // Formatting to a short date and parsing it back drops the time of day; it depends on
            // the current culture reading its own short date format.
            minDate = DateTime.Parse(l1_datetimes[0].ToShortDateString());
            maxDate = DateTime.Parse(l1_datetimes[l1_datetimes.Count-1].ToShortDateString()).AddDays(1);
            if (l2_datetimes[0] <= l1_datetimes[0])
            {
                minDate = DateTime.Parse(l2_datetimes[0].ToShortDateString());
            }
            if (l2_datetimes[l2_datetimes.Count - 1] >= l1_datetimes[l1_datetimes.Count - 1])
            {
                maxDate = DateTime.Parse(l2_datetimes[l2_datetimes.Count - 1].ToShortDateString());
                // One day is added (as for list1 above) so that the loop, which stops before
                // maxDate, still includes the last trade day of list2.
                maxDate = maxDate.AddDays(1);
            }
            for (curDate = minDate; curDate.Date < maxDate.Date; curDate = curDate.AddDays(1))
            {
                // Within each day all of list1's trades come before list2's, whatever their times.
                spliced_list.AddRange(TradesInDateRange(curDate, curDate.AddDays(1), list1));
                spliced_list.AddRange(TradesInDateRange(curDate, curDate.AddDays(1), list2));
            }
            return spliced_list;
        }
        /// <summary>
        /// This function does the following actions:
        /// 1) Calculates a series of statistics from a strategy
        /// 2) Exports the statistics to CSV files
        /// </summary>
        public void CreatePLSeriesInInitialRiskUnitsReport()
        {
            csDatabaseRelated DBObj = new csDatabaseRelated();
            csStatisticsMath stats = new csStatisticsMath();
            DateTime startDate = DateTime.Parse("1/1/2001");
            DateTime endDate = DateTime.Parse("6/30/2010", System.Globalization.CultureInfo.InvariantCulture);
            TimeSpan ts = endDate - startDate;
            double dateDiffInDays = ts.TotalDays;
            List<csDummyTrade> trades = CreateListOfDummyTradesUsingDatabaseData(startDate, endDate, "GBPUSD", 0);
            
            // These three windows remove entries between 8:00 and 11:00, between 12:00 and 13:00,
            // and from 15:00 to 23:59, all inclusive.
            trades = ExcludeTradesInTimeRange(8, 0, 11, 0, trades);
            trades = ExcludeTradesInTimeRange(12, 0, 13, 0, trades);
            trades = ExcludeTradesInTimeRange(15, 0, 23, 59, trades);
            // A trade without a positive initial risk has no result in R, so it is left out and
            // every series below pairs with the same trades.
            trades = ExcludeTradesByInitialRiskSize(trades, double.MaxValue);

            List<DateTime> tradeStartDateTimes = SeriesOfStartTimesOfTrades(trades);
            List<DateTime> tradeEndDateTimes = SeriesOfEndTimesOfTrades(trades);
            List<double> tradePLSeriesInTicks = PLSeriesInTicks(trades);
            List<double> tradePLsInInitialRiskUnits = PLSeriesInInitialRiskUnits(trades);
            List<double> tradeRiskUnitsInTicks = RiskUnitsInTicks(trades);
            
            double[] cumulativePLSeries = stats.RunningSum(tradePLSeriesInTicks.ToArray());
            double maximumCumulativePL = stats.Max(cumulativePLSeries);
            // Throws if filtering left no trades, because the cumulative series is then empty.
            double endOfTestCumulativePL = cumulativePLSeries[cumulativePLSeries.Length - 1];
            double avgCumulativePLPerTradeInTicks = endOfTestCumulativePL / (double)trades.Count;
            List<double> drawdowns = Drawdowns(cumulativePLSeries);
            double maxDrawdown = MaxDrawdown(cumulativePLSeries);
            double avgDrawdown = stats.Mean(drawdowns.ToArray());
            int maxConsecWinners = MaxConsecutiveWinners(tradePLSeriesInTicks.ToArray(),0.0);
            int maxConsecLosers = MaxConsecutiveLosers(tradePLSeriesInTicks.ToArray(), 0.0);

            //---------------------Monthly PL Calculations-------------------------
            List<DateTime> monthlyPLSeriesDateTime = MonthlyPLSeriesStartDates(trades);
            List<double> monthlyPL = MonthlyPLSeriesInTicks(trades);
            double maximumMonthlyPL = stats.Max(monthlyPL.ToArray());
            double minimumMonthlyPL = stats.Min(monthlyPL.ToArray());
            double avgMonthlyPL = stats.Mean(monthlyPL.ToArray());
            double stdDevMonthlyPL = stats.StandardDeviation(monthlyPL.ToArray());
            //---------------------Annual PL Calculations--------------------------
            List<DateTime> annualPLSeriesDateTime = AnnualPLSeriesStartDates(trades);
            List<double> annualPL = AnnualPLSeriesInTicks(trades);
            double maximumAnnualPL = stats.Max(annualPL.ToArray());
            double minimumAnnualPL = stats.Min(annualPL.ToArray());
            double avgAnnualPL = stats.Mean(annualPL.ToArray());
            //----------------Risk to Reward Calculations---------------------------
            double[] cumulativeRsPL = stats.RunningSum(tradePLsInInitialRiskUnits.ToArray());
            double maximumCumulativeRsPL = stats.Max(cumulativeRsPL);
            double endOfTestCumulativeRsPL = cumulativeRsPL[cumulativeRsPL.Length - 1];
            double avgCumulativeRsPLPerTrade = endOfTestCumulativeRsPL / (double)trades.Count;
            List<double> drawdownsInR = Drawdowns(cumulativeRsPL);
            double maxDrawdownInR = MaxDrawdown(cumulativeRsPL);
            double avgDrawdownInR = stats.Mean(drawdownsInR.ToArray());

            List<double> monthlyPLInR = MonthlyPLSeriesInRiskUnits(trades);
            double maximumMonthlyPLInR = stats.Max(monthlyPLInR.ToArray());
            double minimumMonthlyPLInR = stats.Min(monthlyPLInR.ToArray());
            double avgMonthlyPLInR = stats.Mean(monthlyPLInR.ToArray());
            double stdDevMonthlyPLInR = stats.StandardDeviation(monthlyPLInR.ToArray());

            List<double> annualPLInR = AnnualPLSeriesInRiskUnits(trades);
            double maximumAnnualPLInR = stats.Max(annualPLInR.ToArray());
            double minimumAnnualPLInR = stats.Min(annualPLInR.ToArray());
            double avgAnnualPLInR = stats.Mean(annualPLInR.ToArray());

            double maximumDrawdownDuration = LongestDrawdownInDays(trades);
            double avg_holding_period = AverageHoldingPeriod(trades);
            double max_holding_period = MaxHoldingPeriod(trades);

            List<double> dataTableA = new List<double>();
            List<double> dataTableB = new List<double>();

            //Data table for table 1
            dataTableA.Add((double)trades.Count);                               //Number of trades
            // Uses 30.5 days per month. Example: 3467 days / 30.5 ≈ 113.7 months.
            dataTableA.Add((double)trades.Count / (dateDiffInDays / 30.5));                                                               //Average number of trades per month
            dataTableA.Add(maximumCumulativePL);                                //Cumulative maximum profit/loss in ticks
            dataTableA.Add(endOfTestCumulativePL);                              //Overall profit/loss in ticks
            dataTableA.Add(avgCumulativePLPerTradeInTicks);                     //Average trade profit/loss in ticks
            dataTableA.Add(maxDrawdown);                                        //Maximum cumulative drawdown in ticks
            dataTableA.Add(avgDrawdown);                                        //Average cumulative drawdown in ticks
            dataTableA.Add(maximumDrawdownDuration);                            //Maximum cumulative drawdown duration (days)
            dataTableA.Add(stats.Max(tradeRiskUnitsInTicks.ToArray()));         //Maximum risk per trade in ticks
            dataTableA.Add(stats.Mean(tradeRiskUnitsInTicks.ToArray()));        //Average risk per trade in ticks
            dataTableA.Add(maxConsecWinners);                                   //Maximum consecutive winning trades
            dataTableA.Add(maxConsecLosers);                                    //Maximum consecutive losing trades
            dataTableA.Add(maximumMonthlyPL);                                   //Maximum monthly profit/loss in ticks
            dataTableA.Add(minimumMonthlyPL);                                   //Minimum monthly profit/loss in ticks
            dataTableA.Add(avgMonthlyPL);                                       //Average profit/loss in ticks per month
            dataTableA.Add(stdDevMonthlyPL);                                    //Standard deviation of profit/loss in ticks per month
            dataTableA.Add(maximumAnnualPL);                                    //Maximum profit/loss in ticks per year
            dataTableA.Add(minimumAnnualPL);                                    //Minimum profit/loss in ticks per year
            dataTableA.Add(avgAnnualPL);                                        //Average profit/loss in ticks per year
            // Mean over standard deviation of monthly results, multiplied by √12 to annualize
            // twelve monthly periods.
            dataTableA.Add(avgMonthlyPL / stdDevMonthlyPL * Math.Sqrt(12));     //Annualized monthly Sharpe Ratio
            dataTableA.Add(avg_holding_period);                                 //Average time length per holding period in days
            dataTableA.Add(max_holding_period);                                 //Maximum time length per holding period in days
            //---------End of dataTableA data----------------------

            //Data table for table 2
            dataTableB.Add((double)trades.Count);                               //Number of trades
            dataTableB.Add((double)trades.Count / (dateDiffInDays / 30.5));                                                              //Average number of trades per month
            dataTableB.Add(maximumCumulativeRsPL);                              //Cumulative maximum profit/loss in R multiples
            dataTableB.Add(endOfTestCumulativeRsPL);                            //Overall profit/loss in R multiples
            dataTableB.Add(avgCumulativeRsPLPerTrade);                          //Average trade profit/loss in R multiples
            dataTableB.Add(maxDrawdownInR);                                     //Maximum cumulative drawdown in R multiples
            dataTableB.Add(avgDrawdownInR);                                     //Average cumulative drawdown in R multiples
            dataTableB.Add(maximumDrawdownDuration);                            //Maximum cumulative drawdown duration (days)
            // Every trade risks exactly one R by definition, so maximum and average risk in R are
            // both 1.
            dataTableB.Add(1);                                                  //Maximum risk per trade in R multiples
            dataTableB.Add(1);                                                  //Average risk per trade in R multiples
            dataTableB.Add(maxConsecWinners);                                   //Maximum consecutive winning trades
            dataTableB.Add(maxConsecLosers);                                    //Maximum consecutive losing trades
            dataTableB.Add(maximumMonthlyPLInR);                                //Maximum monthly profit/loss in R multiples
            dataTableB.Add(minimumMonthlyPLInR);                                //Minimum monthly profit/loss in R multiples
            dataTableB.Add(avgMonthlyPLInR);                                    //Average profit/loss in R multiples per month
            dataTableB.Add(stdDevMonthlyPLInR);                                 //Standard deviation of profit/loss in R multiples per month
            dataTableB.Add(maximumAnnualPLInR);                                 //Maximum profit/loss in R multiples per year
            dataTableB.Add(minimumAnnualPLInR);                                 //Minimum profit/loss in R multiples per year
            dataTableB.Add(avgAnnualPLInR);                                     //Average profit/loss in R multiples per year
            dataTableB.Add(avgMonthlyPLInR / stdDevMonthlyPLInR * Math.Sqrt(12));   //Annualized monthly R Sharpe ratio
            dataTableB.Add(avg_holding_period);                                 //Average time length per holding period in days
            dataTableB.Add(max_holding_period);                                 //Maximum time length per holding period in days
            //---------End of dataTableB data----------------------

            string filename1 = @"C:\Documents and Settings\branevia\Desktop\TempData.csv";
            // Both summary tables must have the same number of entries in the same order, because
            // row i pairs dataTableA[i] with dataTableB[i].
            double[,] dataTable = new double[dataTableA.Count, 2];
            for (int i = 0; i < dataTableA.Count; i++)
            {
                dataTable[i, 0] = dataTableA[i];
                dataTable[i, 1] = dataTableB[i];
            }
            csIO.WriteToExcelCSVFile(filename1, dataTable, true);

            string filename2 = @"C:\Documents and Settings\branevia\Desktop\TempData2.csv";
            // Month start dates, monthly ticks and monthly R are written side by side, so the
            // three lists must have equal length.
            dataTable = new double[monthlyPLSeriesDateTime.Count, 3];
            for (int i = 0; i < monthlyPLSeriesDateTime.Count; i++)
            {
                dataTable[i, 0] = monthlyPLSeriesDateTime[i].ToOADate();
                dataTable[i, 1] = monthlyPL[i];
                dataTable[i, 2] = monthlyPLInR[i];
            }
            csIO.WriteToExcelCSVFile(filename2, dataTable, true);

            string filename3 = @"C:\Documents and Settings\branevia\Desktop\TempData3.csv";
            // Rows pair trade times with cumulative series by index, which holds because every
            // trade kept above has orders and a positive initial risk.
            dataTable = new double[tradeStartDateTimes.Count, 4];
            for (int i = 0; i < tradeStartDateTimes.Count; i++)
            {
                dataTable[i, 0] = tradeStartDateTimes[i].ToOADate();
                dataTable[i, 1] = tradeEndDateTimes[i].ToOADate();
                dataTable[i, 2] = cumulativePLSeries[i];
                dataTable[i, 3] = cumulativeRsPL[i];
            }
            csIO.WriteToExcelCSVFile(filename3, dataTable, true);
        }
        public void TestFunction()
        {
            // Times one full report run in milliseconds.
            DateTime t1 = DateTime.Now;
            CreatePLSeriesInInitialRiskUnitsReport();
            DateTime t2 = DateTime.Now;
            double ms = (t2 - t1).TotalMilliseconds;
        }
    }
}
