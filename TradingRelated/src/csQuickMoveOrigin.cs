/*
 * Holds the measurements for one detected quick price move as a mutable record with no logic of
 * its own. Callers fill in the direction, the minute span, and the detection start and end times.
 * For many price levels they also set both the value and a matching GIndex integer, covering the
 * first detection, the origin and end of the acceleration, the preceding top or bottom, and the
 * running high and low. Six-element arrays store the per-K-hours high and low GIndex values and
 * the results for each X-percent retrace. Every property is a plain get/set over its field, so no
 * rule ties one value to another.
 */
using System;

namespace TradingRelated
{
    public class csQuickMoveOrigin
    {
        /// <summary>
        /// Defaults to false, so a new object reads as a down move until this is set.
        /// </summary>
        private bool isUpMove = false;
        public bool IsUpMove
        {
            set { isUpMove = value; }
            get { return isUpMove; }
        }

        /// <summary>
        /// Defaults to 1 rather than 0.
        /// </summary>
        private int timePeriodInMinutes = 1;
        public int TimePeriodInMinutes
        {
            set { timePeriodInMinutes = value; }
            get { return timePeriodInMinutes; }
        }

        private bool anotherQuickMoveOriginClose = false;
        public bool AnotherQuickMoveOriginClose
        {
            set { anotherQuickMoveOriginClose = value; }
            get { return anotherQuickMoveOriginClose; }
        }

        /// <summary>
        /// new DateTime() is DateTime.MinValue, so MinValue here means the setter was never called
        /// or was given MinValue.
        /// </summary>
        private DateTime firstDetectionTime = new DateTime();
        public DateTime FirstDetectionTime
        {
            set { firstDetectionTime = value; }
            get { return firstDetectionTime; }
        }

        private DateTime endOfDetectionPeriod = new DateTime();
        public DateTime EndOfDetectionPeriod
        {
            set { endOfDetectionPeriod = value; }
            get { return endOfDetectionPeriod; }
        }

        /// <summary>
        /// Int fields start at 0, so a GIndex of 0 cannot be told apart from one that was never
        /// set.
        /// </summary>
        private int gIndexFirstDetectionTime;
        public int GIndexFirstDetectionTime
        {
            set { gIndexFirstDetectionTime = value; }
            get { return gIndexFirstDetectionTime; }
        }

        private int gIndexEndOfDetectionPeriod;
        public int GIndexEndOfDetectionPeriod
        {
            set { gIndexEndOfDetectionPeriod = value; }
            get { return gIndexEndOfDetectionPeriod; }
        }

        /// <summary>
        /// Double fields start at 0.0, and nothing records whether a price was actually assigned.
        /// </summary>
        private double highAtFirstDetection;
        public double HighAtFirstDetection
        {
            set { highAtFirstDetection = value; }
            get { return highAtFirstDetection; }
        }

        private double lowAtFirstDetection;
        public double LowAtFirstDetection
        {
            set { lowAtFirstDetection = value; }
            get { return lowAtFirstDetection; }
        }

        private int gIndexHighAtFirstDetection;
        public int GIndexHighAtFirstDetection
        {
            set { gIndexHighAtFirstDetection = value; }
            get { return gIndexHighAtFirstDetection; }
        }

        private int gIndexLowAtFirstDetection;
        public int GIndexLowAtFirstDetection
        {
            set { gIndexLowAtFirstDetection = value; }
            get { return gIndexLowAtFirstDetection; }
        }

        private double valueAtOriginOfAccelaration;
        public double ValueAtOriginOfAccelaration
        {
            set { valueAtOriginOfAccelaration = value; }
            get { return valueAtOriginOfAccelaration; }
        }

        private int gIndexOriginOfAccelaration;
        public int GIndexOriginOfAccelaration
        {
            set { gIndexOriginOfAccelaration = value; }
            get { return gIndexOriginOfAccelaration; }
        }

        private double valueAtEndOfAccelaration;
        public double ValueAtEndOfAccelaration
        {
            set { valueAtEndOfAccelaration = value; }
            get { return valueAtEndOfAccelaration; }
        }
        
        private int gIndexEndOfAccelaration;
        public int GIndexEndOfAccelaration
        {
            set { gIndexEndOfAccelaration = value; }
            get { return gIndexEndOfAccelaration; }
        }

        private double valueAtPrecedingTopOrBottom;
        public double ValueAtPrecedingTopOrBottom
        {
            set { valueAtPrecedingTopOrBottom = value; }
            get { return valueAtPrecedingTopOrBottom; }
        }

        private int gIndexOfPrecedingTopOrBottom;
        public int GIndexOfPrecedingTopOrBottom
        {
            set { gIndexOfPrecedingTopOrBottom = value; }
            get { return gIndexOfPrecedingTopOrBottom; }
        }

        /// <summary>
        /// These running extremes are stored apart from the first-detection high and low above; the
        /// setters do not keep the two sets in step.
        /// </summary>
        private double high;
        public double High
        {
            set { high = value; }
            get { return high; }
        }

        private double low;
        public double Low
        {
            set { low = value; }
            get { return low; }
        }

        private int gIndexHigh;
        public int GIndexHigh
        {
            set { gIndexHigh = value; }
            get { return gIndexHigh; }
        }

        private int gIndexLow;
        public int GIndexLow
        {
            set { gIndexLow = value; }
            get { return gIndexLow; }
        }

        private DateTime timeOfHigh = new DateTime();
        public DateTime TimeOfHigh
        {
            set { timeOfHigh = value; }
            get { return timeOfHigh; }
        }
        
        private DateTime timeOfLow = new DateTime();
        public DateTime TimeOfLow
        {
            set { timeOfLow = value; }
            get { return timeOfLow; }
        }

        /// <summary>
        /// Stored independently of High and Low; nothing here checks any ordering between these
        /// values.
        /// </summary>
        private double highSinceLow;
        public double HighSinceLow
        {
            set { highSinceLow = value; }
            get { return highSinceLow; }
        }

        private double lowSinceHigh;
        public double LowSinceHigh
        {
            set { lowSinceHigh = value; }
            get { return lowSinceHigh; }
        }

        private int gIndexHighSinceLow;
        public int GIndexHighSinceLow
        {
            set { gIndexHighSinceLow = value; }
            get { return gIndexHighSinceLow; }
        }

        private int gIndexLowSinceHigh;
        public int GIndexLowSinceHigh
        {
            set { gIndexLowSinceHigh = value; }
            get { return gIndexLowSinceHigh; }
        }

        /// <summary>
        /// Created with six slots for each new object. The setter stores whatever array it is
        /// given, of any length or null. The getter returns the stored array itself, so writing
        /// into the returned array changes this object's data.
        /// </summary>
        private int[] gIndexHighOfKHoursBeforeDetection = new int[6];
        public int[] GIndexHighOfKHoursBeforeDetection
        {
            set { gIndexHighOfKHoursBeforeDetection = value; }
            get { return gIndexHighOfKHoursBeforeDetection; }
        }
        
        private int[] gIndexLowOfKHoursBeforeDetection = new int[6];
        public int[] GIndexLowOfKHoursBeforeDetection
        {
            set { gIndexLowOfKHoursBeforeDetection = value; }
            get { return gIndexLowOfKHoursBeforeDetection; }
        }


        //For SR extensions of the quick move origin.
        //No need to calculate retrace stuff for a QMO which was determined
        //to be subsumed by an earlier QMO. Use this member to save compute.
        private double ignoreRetraceAtOrBelowThisValue;
        public double IgnoreRetraceAtOrBelowThisValue
        {
            set { ignoreRetraceAtOrBelowThisValue = value; }
            get { return ignoreRetraceAtOrBelowThisValue; }
        }

        /// <summary>
        /// Each of these four arrays is created with six slots. Nothing in this class ties slot k
        /// of one array to slot k of another, or checks their lengths when they are replaced.
        /// </summary>
        private double[] furthestExcursionsBeforeXPercentRetrace = new double[6];
        public double[] FurthestExcursionsBeforeXPercentRetrace
        {
            set { furthestExcursionsBeforeXPercentRetrace = value; }
            get { return furthestExcursionsBeforeXPercentRetrace; }
        }

        private double[] xPercentRetraceValues = new double[6];
        public double[] XPercentRetraceValues
        {
            set { xPercentRetraceValues = value; }
            get { return xPercentRetraceValues; }
        }
        
        private int[] gIndexStartTimesOfXPercentRetraces = new int[6];
        public int[] GIndexStartTimesOfXPercentRetraces
        {
            set { gIndexStartTimesOfXPercentRetraces = value; }
            get { return gIndexStartTimesOfXPercentRetraces; }
        }
        
        private int[] gIndexEndTimesOfXPercentRetraces = new int[6];
        public int[] GIndexEndTimesOfXPercentRetraces
        {
            set { gIndexEndTimesOfXPercentRetraces = value; }
            get { return gIndexEndTimesOfXPercentRetraces; }
        }


        /// <summary>
        /// Starts false and changes only through its setter.
        /// </summary>
        private bool tradeSignalAssociatedWithFirstApproachToThisLevelExamined = false;
        public bool TradeSignalAssociatedWithFirstApproachToThisLevelExamined
        {
            set { tradeSignalAssociatedWithFirstApproachToThisLevelExamined = value; }
            get { return tradeSignalAssociatedWithFirstApproachToThisLevelExamined; }
        }

    }
}
