/*
 * Holds the state of one support or resistance price level as it is tracked over time: bounce
 * prices, bar indices and times, the trading hours between bounces, and price highs, lows, times
 * and inside/outside durations recorded around breaks of the level. Callers fill the public lists
 * and fields directly, then call the Update methods to derive summary figures.
 * UpdateAverageBounceValue keeps a running mean of the bounce prices, while
 * UpdateMaxHoursBeforeAfterValues and UpdateTotalHoursLevelHeld condense the interval list into
 * hour totals. UpdateSignificance reads those hour totals together with the bounce count and
 * times, so it needs the other two to have run first. Clone produces an independent copy of most
 * of this state.
 */
using System;
using System.Collections.Generic;
using QLNet;
using DataAccess;

namespace TradingRelated
{
    /// <summary>
    /// Only the side is passed in when a level is built. Every other field starts at the default
    /// shown below until a caller sets it, and each of the four Update methods overwrites only the
    /// figures it derives.
    /// </summary>
    public class csSupportResistance
    {
        /// <summary>
        /// Set by the constructor and carried into a clone through it. No method here branches on
        /// it, so support and resistance levels share all of the statistics logic below.
        /// </summary>
        private bool isSupport = false;
        /// <summary>
        /// Starts true, so a new level counts as active until a caller clears it.
        /// </summary>
        private bool levelActive = true;
        private bool levelBrokenFirstTime = false;
        /// <summary>
        /// Latched by UpdateSignificance, which sets it to true but never back to false. Clone does
        /// not carry it over.
        /// </summary>
        private bool isSignificant = false;
        private bool isSwitch = false;
        private bool isCleanSwitch = false;
        /// <summary>
        /// Reference to another instance. Clone does not copy it, so a clone's SwitchLevel is null.
        /// </summary>
        private csSupportResistance switchLevel = null;
        /// <summary>
        /// Both tick thresholds default to one tick and are copied by Clone. No method in this
        /// class reads them.
        /// </summary>
        private double breakThresholdInTicks = 1.0;
        private double directionalChangeThresholdInTicks = 1.0;
        private double firstBounceValue = 0.0;
        /// <summary>
        /// Running mean maintained by UpdateAverageBounceValue. It matches the true mean of
        /// valuesOfBounces only if that method runs exactly once after each value is appended.
        /// </summary>
        private double averageBounceValue = 0.0;
        private double maxBounceValue = 0.0;
        private double minBounceValue = 0.0;
        private double bounceValueUpperBound = 0.0;
        private double bounceValueLowerBound = 0.0;
        private double approachValueUpperBound = 0.0;
        private double approachValueLowerBound = 0.0;
        private int indexOfCreation = 0;
        private int indexOfFirstTimeWithinThresholdDistance = 0;
        private int indexOfLastTimeWithinThresholdDistance = 0;
        private int indexOfPrecedingBounceOutsideThresholdDistance = 0;
        private int indexOfSubsequentBounceOutsideThresholdDistance = 0;
        /// <summary>
        /// These three are derived by UpdateMaxHoursBeforeAfterValues from
        /// tradingHoursPassedBetweenBounces and then compared against fixed limits in
        /// UpdateSignificance.
        /// </summary>
        private double maxHoursBeforeABounce = 0.0;
        private double maxHoursAfterABounce = 0.0;
        private double maxHoursBeforeAndAfterABounce = 0.0;
        /// <summary>
        /// Written only by UpdateTotalHoursLevelHeld. UpdateSignificance reads totalHoursLevelHeld,
        /// and Clone copies none of the three, so a clone holds zeros until it is updated itself.
        /// </summary>
        private double totalHoursLevelHeld = 0.0;
        private double totalHoursLevelHeldSinceFirstBounce = 0.0;
        private double totalHoursLevelHeldWithAdjustment = 0.0;
        /// <summary>
        /// When true, UpdateTotalHoursLevelHeld drops the first interval and doubles the rest in
        /// the adjusted total.
        /// </summary>
        private bool levelNotEnteredFromOutside = false;
        private double highSinceFirstBreak = 0.0;
        private double lowSinceFirstBreak = 0.0;
        private double highSinceFirstApproachAfterFirstBreak = 0.0;
        private double lowSinceFirstApproachAfterFirstBreak = 0.0;
        private double timeSpentInsideLevelSinceFirstApproachAfterFirstBreak = 0.0;
        private double timeSpentOutsideLevelSinceFirstApproachAfterFirstBreak = 0.0;
        private double highSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak = 0.0;
        private double lowSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak = 0.0;
        private double highSinceFirstReturnInsideLevelAfterFirstBreak = 0.0;
        private double lowSinceFirstReturnInsideLevelAfterFirstBreak = 0.0;
        private double timeSpentInsideLevelSinceFirstReturnInsideLevelAfterFirstBreak = 0.0;
        private double timeSpentOutsideLevelSinceFirstReturnInsideLevelAfterFirstBreak = 0.0;
        private bool tradeSignalAssociatedWithFirstApproachToThisLevelExamined = false;
        private bool priceIsOutsideLevel = false;
        /// <summary>
        /// UpdateAverageBounceValue treats the last element as the newest bounce, and
        /// UpdateSignificance uses the Count as the number of bounces.
        /// </summary>
        private List<double> valuesOfBounces = new List<double>();
        private List<int> indicesOfBounces = new List<int>();
        /// <summary>
        /// UpdateSignificance pairs element i of this list with element i + 1 of
        /// tradingHoursPassedBetweenBounces.
        /// </summary>
        private List<DateTime> timesOfBounces = new List<DateTime>();
        /// <summary>
        /// Both lists are maintained only by callers, and Clone leaves both empty in the copy.
        /// </summary>
        private List<DateTime> distinctDatesOfBounces = new List<DateTime>();
        private List<bool> isDatesExtremeValue = new List<bool>();
        private List<double> maxExcursionsFromBounces = new List<double>();
        /// <summary>
        /// The indexing in this class treats entry 0 as the hours before the first bounce and entry
        /// i + 1 as the hours after bounce i. So the list is expected to hold one more entry than
        /// timesOfBounces, and UpdateTotalHoursLevelHeld needs at least one entry.
        /// </summary>
        private List<double> tradingHoursPassedBetweenBounces = new List<double>();
        /// <summary>
        /// new DateTime() is DateTime.MinValue, which each of these time fields holds until a
        /// caller assigns a time.
        /// </summary>
        private DateTime timeOfCreation = new DateTime();
        private DateTime timeOfFirstTimeWithinThresholdDistance = new DateTime();
        private DateTime timeOfLastTimeWithinThresholdDistance = new DateTime();
        private DateTime timeOfPrecedingBounceOutsideThresholdDistance = new DateTime();
        private DateTime timeOfSubsequentBounceOutsideThresholdDistance = new DateTime();
        private DateTime timeOfFirstApproachAfterFirstBreak = new DateTime();
        private DateTime timeOfFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak = new DateTime();
        private DateTime timeOfFirstReturnInsideLevelAfterFirstBreak = new DateTime();
        private DateTime timeOfSecondBreak = new DateTime();
        /// <summary>
        /// Filled only by callers and not copied by Clone.
        /// </summary>
        private List<DateTime> timesOfBreaches = new List<DateTime>();
        private List<DateTime> timesOfReentries = new List<DateTime>();

        public csSupportResistance(bool isSupport)
        {
            this.isSupport = isSupport;
        }        

        public bool IsSupport
        {
            get { return isSupport; }
            set { isSupport = value; }
        }

        public bool LevelActive
        {
            get { return levelActive; }
            set { levelActive = value; }
        }

        public bool LevelBrokenFirstTime
        {
            get { return levelBrokenFirstTime; }
            set { levelBrokenFirstTime = value; }
        }

        public bool IsSignificant
        {
            get { return isSignificant; }
            set { isSignificant = value; }
        }

        public bool IsSwitch
        {
            get { return isSwitch; }
            set { isSwitch = value; }
        }

        public bool IsCleanSwitch
        {
            get { return isCleanSwitch; }
            set { isCleanSwitch = value; }
        }

        public csSupportResistance SwitchLevel
        {
            get { return switchLevel; }
            set { switchLevel = value; }
        }
        
        public double BreakThresholdInTicks
        {
            get { return breakThresholdInTicks; }
            set { breakThresholdInTicks = value; }
        }

        public double DirectionalChangeThresholdInTicks
        {
            get { return directionalChangeThresholdInTicks; }
            set { directionalChangeThresholdInTicks = value; }
        }

        public double FirstBounceValue
        {
            get { return firstBounceValue; }
            set { firstBounceValue = value; }
        }

        public double AverageBounceValue
        {
            get { return averageBounceValue; }
            set { averageBounceValue = value; }
        }

        public double MaxBounceValue
        {
            get { return maxBounceValue; }
            set { maxBounceValue = value; }
        }        

        public double MinBounceValue
        {
            get { return minBounceValue; }
            set { minBounceValue = value; }
        }

        public double BounceValueUpperBound
        {
            get { return bounceValueUpperBound; }
            set { bounceValueUpperBound = value; }
        }

        public double BounceValueLowerBound
        {
            get { return bounceValueLowerBound; }
            set { bounceValueLowerBound = value; }
        }

        public double ApproachValueUpperBound
        {
            get { return approachValueUpperBound; }
            set { approachValueUpperBound = value; }
        }

        public double ApproachValueLowerBound
        {
            get { return approachValueLowerBound; }
            set { approachValueLowerBound = value; }
        }

        /// <summary>
        /// The getter hands out the live list, so a caller's Add changes this level directly. The
        /// setter stores the caller's list object itself rather than a copy.
        /// </summary>
        public List<double> ValuesOfBounces
        {
            get { return valuesOfBounces; }
            set { valuesOfBounces = value; }
        }

        public List<int> IndicesOfBounces
        {
            get { return indicesOfBounces; }
            set { indicesOfBounces = value; }
        }

        public List<DateTime> TimesOfBounces
        {
            get { return timesOfBounces; }   
            set { timesOfBounces = value; }
        }

        public List<DateTime> DistinctDatesOfBounces
        {
            get { return distinctDatesOfBounces; }
            set { distinctDatesOfBounces = value; }
        }

        public List<bool> IsDatesExtremeValue
        {
            get { return isDatesExtremeValue; }
            set { isDatesExtremeValue = value; }
        }

        public List<double> MaxExcursionsFromBounces
        {
            get { return maxExcursionsFromBounces; }
            set { maxExcursionsFromBounces = value; }
        }

        public List<double> TradingHoursPassedBetweenBounces
        {
            get { return tradingHoursPassedBetweenBounces; }
            set { tradingHoursPassedBetweenBounces = value; }
        }        

        public int IndexOfCreation
        {
            get { return indexOfCreation; }
            set { indexOfCreation = value; }
        }

        public int IndexOfFirstTimeWithinThresholdDistance
        {
            get { return indexOfFirstTimeWithinThresholdDistance; }
            set { indexOfFirstTimeWithinThresholdDistance = value; }
        }

        public int IndexOfLastTimeWithinThresholdDistance
        {
            get { return indexOfLastTimeWithinThresholdDistance; }
            set { indexOfLastTimeWithinThresholdDistance = value; }
        }        

        public DateTime TimeOfCreation
        {
            get { return timeOfCreation; }
            set { timeOfCreation = value; }
        }

        public DateTime TimeOfFirstTimeWithinThresholdDistance
        {
            get { return timeOfFirstTimeWithinThresholdDistance; }
            set { timeOfFirstTimeWithinThresholdDistance = value; }
        }

        public DateTime TimeOfLastTimeWithinThresholdDistance
        {
            get { return timeOfLastTimeWithinThresholdDistance; }
            set { timeOfLastTimeWithinThresholdDistance = value; }
        }

        public int IndexOfPrecedingBounceOutsideThresholdDistance
        {
            get { return indexOfPrecedingBounceOutsideThresholdDistance; }
            set { indexOfPrecedingBounceOutsideThresholdDistance = value; }
        }

        public int IndexOfSubsequentBounceOutsideThresholdDistance
        {
            get { return indexOfSubsequentBounceOutsideThresholdDistance; }
            set { indexOfSubsequentBounceOutsideThresholdDistance = value; }
        }

        public DateTime TimeOfPrecedingBounceOutsideThresholdDistance
        {
            get { return timeOfPrecedingBounceOutsideThresholdDistance; }
            set { timeOfPrecedingBounceOutsideThresholdDistance = value; }
        }

        public DateTime TimeOfSubsequentBounceOutsideThresholdDistance
        {
            get { return timeOfSubsequentBounceOutsideThresholdDistance; }
            set { timeOfSubsequentBounceOutsideThresholdDistance = value; }
        }

        public double MaxHoursBeforeABounce
        {
            get { return maxHoursBeforeABounce; }
            set { maxHoursBeforeABounce = value; }
        }

        public double MaxHoursAfterABounce
        {
            get { return maxHoursAfterABounce; }
            set { maxHoursAfterABounce = value; }
        }

        public double MaxHoursBeforeAndAfterABounce
        {
            get { return maxHoursBeforeAndAfterABounce; }
            set { maxHoursBeforeAndAfterABounce = value; }
        }

        public double TotalHoursLevelHeldWithAdjustment
        {
            get { return totalHoursLevelHeldWithAdjustment; }
            set { totalHoursLevelHeldWithAdjustment = value; }
        }

        public double TotalHoursLevelHeld
        {
            get { return totalHoursLevelHeld; }
            set { totalHoursLevelHeld = value; }
        }

        public double TotalHoursLevelHeldSinceFirstBounce
        {
            get { return totalHoursLevelHeldSinceFirstBounce; }
            set { totalHoursLevelHeldSinceFirstBounce = value; }
        }

        public bool LevelNotEnteredFromOutside
        {
            get { return levelNotEnteredFromOutside; }
            set { levelNotEnteredFromOutside = value; }
        }

        public double HighSinceFirstBreak
        {
            get { return highSinceFirstBreak; }
            set { highSinceFirstBreak = value; }
        }

        public double LowSinceFirstBreak
        {
            get { return lowSinceFirstBreak; }
            set { lowSinceFirstBreak = value; }
        }        

        public DateTime TimeOfFirstApproachAfterFirstBreak
        {
            get { return timeOfFirstApproachAfterFirstBreak; }
            set { timeOfFirstApproachAfterFirstBreak = value; }
        }

        public double HighSinceFirstApproachAfterFirstBreak
        {
            get { return highSinceFirstApproachAfterFirstBreak; }
            set { highSinceFirstApproachAfterFirstBreak = value; }
        }

        public double LowSinceFirstApproachAfterFirstBreak
        {
            get { return lowSinceFirstApproachAfterFirstBreak; }
            set { lowSinceFirstApproachAfterFirstBreak = value; }
        }

        public double TimeSpentInsideLevelSinceFirstApproachAfterFirstBreak
        {
            get { return timeSpentInsideLevelSinceFirstApproachAfterFirstBreak; }
            set { timeSpentInsideLevelSinceFirstApproachAfterFirstBreak = value; }
        }

        public double TimeSpentOutsideLevelSinceFirstApproachAfterFirstBreak
        {
            get { return timeSpentOutsideLevelSinceFirstApproachAfterFirstBreak; }
            set { timeSpentOutsideLevelSinceFirstApproachAfterFirstBreak = value; }
        }

        public DateTime TimeOfFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak
        {
            get { return timeOfFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak; }
            set { timeOfFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak = value; }
        }

        public double HighSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak
        {
            get { return highSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak; }
            set { highSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak = value; }
        }

        public double LowSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak
        {
            get { return lowSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak; }
            set { lowSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak = value; }
        }

        public DateTime TimeOfFirstReturnInsideLevelAfterFirstBreak
        {
            get { return timeOfFirstReturnInsideLevelAfterFirstBreak; }
            set { timeOfFirstReturnInsideLevelAfterFirstBreak = value; }
        }

        public double HighSinceFirstReturnInsideLevelAfterFirstBreak
        {
            get { return highSinceFirstReturnInsideLevelAfterFirstBreak; }
            set { highSinceFirstReturnInsideLevelAfterFirstBreak = value; }
        }

        public double LowSinceFirstReturnInsideLevelAfterFirstBreak
        {
            get { return lowSinceFirstReturnInsideLevelAfterFirstBreak; }
            set { lowSinceFirstReturnInsideLevelAfterFirstBreak = value; }
        }

        public double TimeSpentInsideLevelSinceFirstReturnInsideLevelAfterFirstBreak
        {
            get { return timeSpentInsideLevelSinceFirstReturnInsideLevelAfterFirstBreak; }
            set { timeSpentInsideLevelSinceFirstReturnInsideLevelAfterFirstBreak = value; }
        }

        public double TimeSpentOutsideLevelSinceFirstReturnInsideLevelAfterFirstBreak
        {
            get { return timeSpentOutsideLevelSinceFirstReturnInsideLevelAfterFirstBreak; }
            set { timeSpentOutsideLevelSinceFirstReturnInsideLevelAfterFirstBreak = value; }
        }

        public DateTime TimeOfSecondBreak
        {
            get { return timeOfSecondBreak; }
            set { timeOfSecondBreak = value; }
        }

        public bool TradeSignalAssociatedWithFirstApproachToThisLevelExamined
        {
            get { return tradeSignalAssociatedWithFirstApproachToThisLevelExamined; }
            set { tradeSignalAssociatedWithFirstApproachToThisLevelExamined = value; }
        }

        public bool PriceIsOutsideLevel
        {
            get { return priceIsOutsideLevel; }
            set { priceIsOutsideLevel = value; }
        }

        public List<DateTime> TimesOfBreaches
        {
            get { return timesOfBreaches; }
            set { timesOfBreaches = value; }
        }

        public List<DateTime> TimesOfReentries
        {
            get { return timesOfReentries; }
            set { timesOfReentries = value; }
        }

        /// <summary>
        /// Folds the newest bounce into the mean without rescanning the list: the old mean is
        /// weighted by the count of earlier bounces, and the last element is added. Example: a mean
        /// of 100 over two bounces plus a new bounce of 103 gives (2 * 100 + 103) / 3 = 101. It
        /// assumes averageBounceValue still holds the mean of all but the last element.
        /// </summary>
        public void UpdateAverageBounceValue()
        {
            // The first bounce seeds the mean directly, discarding whatever averageBounceValue
            // held. An empty list falls to the else branch, where reading index -1 throws
            // ArgumentOutOfRangeException.
            if (this.valuesOfBounces.Count == 1)
            {
                this.averageBounceValue = this.valuesOfBounces[0];
            }
            else
            {
                this.averageBounceValue = (((double)this.valuesOfBounces.Count - 1.0) * this.averageBounceValue
                    + this.valuesOfBounces[this.valuesOfBounces.Count - 1]) / (double) this.valuesOfBounces.Count;
            }
        }

        /// <summary>
        /// Derives three hour figures from tradingHoursPassedBetweenBounces and recomputes all of
        /// them from scratch on each call. They are: hours before the last bounce (every interval
        /// but the final one), hours after the first bounce (every interval but the first), and a
        /// balance figure that UpdateSignificance tests.
        /// </summary>
        public void UpdateMaxHoursBeforeAfterValues()
        {
            // With exactly two intervals there is one bounce, so before and after are simply the
            // two entries and the balance figure is the smaller of them. For example, [2.5, 4.0]
            // gives 2.5, 4.0 and 2.5.
            if (this.tradingHoursPassedBetweenBounces.Count == 2)
            {
                this.maxHoursBeforeABounce = this.tradingHoursPassedBetweenBounces[0];
                this.maxHoursAfterABounce = this.tradingHoursPassedBetweenBounces[1];
                this.maxHoursBeforeAndAfterABounce = this.maxHoursBeforeABounce >= this.maxHoursAfterABounce ?
                    this.maxHoursAfterABounce : this.maxHoursBeforeABounce;
            }
            else
            {
                double totalHours = 0.0;
                // Entry 0 is left out of the after-sum and the last entry out of the before-sum.
                // With a single entry, lastBounceIndex is -1 and no index reaches 1, so both sums
                // stay zero.
                int firstBounceIndex = 1;
                int lastBounceIndex = this.tradingHoursPassedBetweenBounces.Count - 2;
                
                // Reset first, because the loop below adds into these fields rather than assigning
                // them.
                this.maxHoursBeforeABounce = this.maxHoursAfterABounce = this.maxHoursBeforeAndAfterABounce = 0.0;

                // One pass gives the grand total and both one-sided sums. For example, [2, 3, 1,
                // 4] yields a total of 10, before = 2 + 3 + 1 = 6 and after = 3 + 1 + 4 = 8.
                for (int i = 0; i < this.tradingHoursPassedBetweenBounces.Count; ++i)
                {
                    totalHours += this.tradingHoursPassedBetweenBounces[i];

                    if (i <= lastBounceIndex)
                    {
                        this.maxHoursBeforeABounce += this.tradingHoursPassedBetweenBounces[i];
                    }

                    if (i >= firstBounceIndex)
                    {
                        this.maxHoursAfterABounce += this.tradingHoursPassedBetweenBounces[i];
                    }
                }

                // Half of the total is the cut-off for the two scans below. Each scan grows a run
                // of whole intervals from one end for as long as the run stays at or under this
                // cut-off.
                double adjustedHourThreshold = totalHours / 2.0;

                totalHours = 0.0;
                
                double hoursInFirstHalfOfSetOfBounceIntervals = 0.0;
                double hoursInSecondHalfOfSetOfBounceIntervals = 0.0;

                // Prefix scan from the oldest interval. The interval that first pushes the sum
                // past half is taken back out, leaving the longest leading run that does not
                // exceed half the total.
                for (int i = 0; i < this.tradingHoursPassedBetweenBounces.Count; ++i)
                {
                    hoursInFirstHalfOfSetOfBounceIntervals += this.tradingHoursPassedBetweenBounces[i];

                    if (hoursInFirstHalfOfSetOfBounceIntervals > adjustedHourThreshold)
                    {
                        hoursInFirstHalfOfSetOfBounceIntervals -= this.tradingHoursPassedBetweenBounces[i];
                        break;
                    }
                }

                // Mirror scan from the newest interval, giving the longest trailing run that does
                // not exceed half the total.
                for (int i = this.tradingHoursPassedBetweenBounces.Count - 1; i >= 0; --i)
                {
                    hoursInSecondHalfOfSetOfBounceIntervals += this.tradingHoursPassedBetweenBounces[i];

                    if (hoursInSecondHalfOfSetOfBounceIntervals > adjustedHourThreshold)
                    {
                        hoursInSecondHalfOfSetOfBounceIntervals 
                            -= this.tradingHoursPassedBetweenBounces[i];
                        break;
                    }
                }

                // Unlike the two-interval case, the larger of the two runs is kept. For [2, 3, 1,
                // 4] the cut-off is 5: the leading run 2 + 3 = 5 stops before the 1, the trailing
                // run 4 + 1 = 5 stops before the 3, and the result is 5. For [1, 6, 1] both runs
                // stop at 1, because the middle 6 crosses the cut-off of 4.
                this.maxHoursBeforeAndAfterABounce = hoursInFirstHalfOfSetOfBounceIntervals >= 
                    hoursInSecondHalfOfSetOfBounceIntervals ?
                        hoursInFirstHalfOfSetOfBounceIntervals : hoursInSecondHalfOfSetOfBounceIntervals;
            }
        }

        /// <summary>
        /// Sums every interval into the plain total, then drops entry 0 to get the hours from the
        /// first bounce onward. For example, [1.5, 2, 3] gives 6.5 in total and 5 since the first
        /// bounce.
        /// </summary>
        public void UpdateTotalHoursLevelHeld()
        {
            double totalHours = 0.0;

            for (int i = 0; i < this.tradingHoursPassedBetweenBounces.Count; ++i)
            {
                totalHours += this.tradingHoursPassedBetweenBounces[i];
            }

            this.totalHoursLevelHeld = totalHours;
            this.totalHoursLevelHeldWithAdjustment = totalHours;
            // An empty interval list throws ArgumentOutOfRangeException here, on the read of entry
            // 0.
            this.totalHoursLevelHeldSinceFirstBounce = totalHours - this.tradingHoursPassedBetweenBounces[0];

            // When the flag is set, the adjusted total ignores the interval before the first
            // bounce and counts the later hours twice. So [1.5, 2, 3] gives 2 * 5 = 10 instead of
            // 6.5.
            if (this.levelNotEnteredFromOutside)
            {
                this.totalHoursLevelHeldWithAdjustment = 2.0 * (totalHours - this.tradingHoursPassedBetweenBounces[0]);
            }
        }

        /// <summary>
        /// Tests the level against fixed bounce-count and hour rules, using the figures produced by
        /// UpdateMaxHoursBeforeAfterValues and UpdateTotalHoursLevelHeld. It only ever sets
        /// isSignificant to true, and a level that is already significant is never re-tested.
        /// </summary>
        public void UpdateSignificance()
        {
            if (!this.isSignificant)
            {
                double minHours = 2.0;    // for a very 'light' day
                double maxHoursBeforeAndAfter = 3.0;
                int minBouncesForSignificance = 3;

                // First rule: more than three bounces, or all of the following: over three hours
                // before the last bounce, over three hours after the first, and a balance figure
                // over two hours. For example, before 3.5, after 4 and balance 2.5 passes, but a
                // balance of exactly 2.0 fails because the test is strict.
                if (this.valuesOfBounces.Count > minBouncesForSignificance ||
                    (this.maxHoursBeforeABounce > maxHoursBeforeAndAfter
                    && this.maxHoursAfterABounce > maxHoursBeforeAndAfter
                    && this.maxHoursBeforeAndAfterABounce > minHours))
                {
                    this.isSignificant = true;
                }

                // Second rule, tried only if the first one failed. It uses looser hour limits and
                // then also requires enough hours to be accounted for by early-hour bounces.
                if (!this.isSignificant)
                {
                    if (this.totalHoursLevelHeld > 4.0
                        && this.maxHoursBeforeABounce > 1.5
                        && this.maxHoursAfterABounce > 1.5
                        && this.maxHoursBeforeAndAfterABounce > 1.0)
                    {
                        double hoursAccountedFor = 0.0;
                        bool first = true;

                        // Only bounces whose hour is 1 through 11 count, so a bounce at 00:xx or
                        // at 12:00 or later is skipped. The first counted bounce adds its clock
                        // time in hours, and every counted bounce adds the interval that follows
                        // it, read at index i + 1. That read throws if the interval list does not
                        // extend one entry past a counted bounce.
                        for (int i = 0; i < this.timesOfBounces.Count; ++i)
                        {
                            if (this.timesOfBounces[i].Hour > 0
                                && this.timesOfBounces[i].Hour < 12)
                            {
                                if (first)
                                {
                                    first = false;
                                    // Clock time as fractional hours: 09:30 becomes 9 + 30 / 60 =
                                    // 9.5.
                                    hoursAccountedFor += (double)this.timesOfBounces[i].Hour
                                       + (double)this.timesOfBounces[i].Minute / 60.0;
                                }

                                hoursAccountedFor += this.TradingHoursPassedBetweenBounces[i + 1];
                            }
                        }

                        // Example: bounces at 02:30 and 03:00, followed by intervals of 1.0 and
                        // 0.8 hours, give 2.5 + 1.0 + 0.8 = 4.3, which exceeds 4. A first counted
                        // bounce later than 04:00 already contributes more than 4 from its clock
                        // time alone.
                        if (hoursAccountedFor > 4.0)
                        {
                            this.isSignificant = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new level with the same side and copies each field assigned below. List
        /// contents are appended into the clone's own new lists, so later adds or removals on
        /// either object leave the other unchanged. Fields not assigned here keep their defaults in
        /// the clone: IsSignificant, IsSwitch, IsCleanSwitch, PriceIsOutsideLevel and
        /// LevelNotEnteredFromOutside are false, and SwitchLevel is null. The creation index and
        /// time and the three total-hours values are zero or DateTime.MinValue, and the
        /// distinct-date, extreme-value, breach and reentry lists are empty.
        /// </summary>
        public csSupportResistance Clone()
        {
            csSupportResistance clone = new csSupportResistance(this.IsSupport);

            clone.ApproachValueLowerBound = this.ApproachValueLowerBound;
            clone.ApproachValueUpperBound = this.ApproachValueUpperBound;
            clone.AverageBounceValue = this.AverageBounceValue;
            clone.BounceValueLowerBound = this.BounceValueLowerBound;
            clone.BounceValueUpperBound = this.BounceValueUpperBound;
            clone.BreakThresholdInTicks = this.BreakThresholdInTicks;
            clone.DirectionalChangeThresholdInTicks = this.DirectionalChangeThresholdInTicks;
            clone.FirstBounceValue = this.FirstBounceValue;
            clone.HighSinceFirstApproachAfterFirstBreak = this.HighSinceFirstApproachAfterFirstBreak;
            clone.HighSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak = 
                this.HighSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak;
            clone.HighSinceFirstBreak = this.HighSinceFirstBreak;
            clone.HighSinceFirstReturnInsideLevelAfterFirstBreak = 
                this.HighSinceFirstReturnInsideLevelAfterFirstBreak;
            clone.IndexOfFirstTimeWithinThresholdDistance = this.IndexOfFirstTimeWithinThresholdDistance;
            clone.IndexOfLastTimeWithinThresholdDistance = this.IndexOfLastTimeWithinThresholdDistance;
            clone.IndexOfPrecedingBounceOutsideThresholdDistance = 
                this.IndexOfPrecedingBounceOutsideThresholdDistance;
            clone.IndexOfSubsequentBounceOutsideThresholdDistance = 
                this.IndexOfSubsequentBounceOutsideThresholdDistance;
            // AddRange copies the elements into the clone's list instead of sharing the list
            // object, as assigning through the IndicesOfBounces setter would.
            clone.IndicesOfBounces.AddRange(this.IndicesOfBounces);
            clone.LevelActive = this.LevelActive;
            clone.LevelBrokenFirstTime = this.LevelBrokenFirstTime;
            clone.LowSinceFirstApproachAfterFirstBreak = this.LowSinceFirstApproachAfterFirstBreak;
            clone.LowSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak =
                this.LowSinceFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak;
            clone.LowSinceFirstBreak = this.LowSinceFirstBreak;
            clone.LowSinceFirstReturnInsideLevelAfterFirstBreak = 
                this.LowSinceFirstReturnInsideLevelAfterFirstBreak;
            clone.MaxBounceValue = this.MaxBounceValue;
            clone.MaxExcursionsFromBounces.AddRange(this.MaxExcursionsFromBounces);
            clone.MaxHoursAfterABounce = this.MaxHoursAfterABounce;
            clone.MaxHoursBeforeABounce = this.MaxHoursBeforeABounce;
            clone.MaxHoursBeforeAndAfterABounce = this.MaxHoursBeforeAndAfterABounce;
            clone.MinBounceValue = this.MinBounceValue;
            clone.TimeOfFirstApproachAfterFirstBreak = this.TimeOfFirstApproachAfterFirstBreak;
            clone.TimeOfFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak = 
                this.TimeOfFirstApproachSinceFurthestExcursionFromLevelAfterFirstBreak;
            clone.TimeOfFirstReturnInsideLevelAfterFirstBreak = this.TimeOfFirstReturnInsideLevelAfterFirstBreak;
            clone.TimeOfFirstTimeWithinThresholdDistance = this.TimeOfFirstTimeWithinThresholdDistance;
            clone.TimeOfLastTimeWithinThresholdDistance = this.TimeOfLastTimeWithinThresholdDistance;
            clone.TimeOfPrecedingBounceOutsideThresholdDistance = 
                this.TimeOfPrecedingBounceOutsideThresholdDistance;
            clone.TimeOfSecondBreak = this.TimeOfSecondBreak;
            clone.TimeOfSubsequentBounceOutsideThresholdDistance = 
                this.TimeOfSubsequentBounceOutsideThresholdDistance;
            clone.TimesOfBounces.AddRange(this.TimesOfBounces);
            clone.TimeSpentInsideLevelSinceFirstApproachAfterFirstBreak = 
                this.TimeSpentInsideLevelSinceFirstApproachAfterFirstBreak;
            clone.TimeSpentInsideLevelSinceFirstReturnInsideLevelAfterFirstBreak = 
                this.TimeSpentInsideLevelSinceFirstReturnInsideLevelAfterFirstBreak;
            clone.TimeSpentOutsideLevelSinceFirstApproachAfterFirstBreak = 
                this.TimeSpentOutsideLevelSinceFirstApproachAfterFirstBreak;
            clone.TimeSpentOutsideLevelSinceFirstReturnInsideLevelAfterFirstBreak = 
                this.TimeSpentOutsideLevelSinceFirstReturnInsideLevelAfterFirstBreak;
            clone.TradeSignalAssociatedWithFirstApproachToThisLevelExamined = 
                this.TradeSignalAssociatedWithFirstApproachToThisLevelExamined;
            // With the intervals and bounce values copied, the clone's Update methods work on
            // their own data. Its total-hours fields stay zero until UpdateTotalHoursLevelHeld
            // runs on it.
            clone.TradingHoursPassedBetweenBounces.AddRange(this.TradingHoursPassedBetweenBounces);
            clone.ValuesOfBounces.AddRange(this.ValuesOfBounces);

            return clone;
        }
    }
}
