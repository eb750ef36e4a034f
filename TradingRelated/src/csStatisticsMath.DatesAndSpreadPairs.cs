/*
 * Gathers price, calendar, run-code and spread-series statistics for one partial class. Prices are
 * snapped to a tick grid and rounded to decimalsToRoundPricesTo, a field that
 * GetClosestTradablePrice and the volume-profile method share. The day-by-day methods take
 * business days from GetBusinessDays and run a per-day analysis on each. Each per-day analysis
 * loads a series and reduces windows of floor(interval / tickFrequency) ticks. Times for database
 * entry are first normalised by GetDatabaseEntryTimeFromSystemDateTime and then stepped by
 * NextAvailableDatabaseEntryTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using DataAccess;

namespace TradingRelated
{
    public partial class csStatisticsMath
    {
        /// <summary>
        /// Builds a volume-profile summary from a price-to-volume map and returns {value-area low,
        /// volume-weighted mean, mode, value-area high}. An empty dictionary returns an empty
        /// array. The mean is snapped to the tick grid. A band centred on it then widens by one
        /// tick on each side per pass, adding the volume at each exact key it lands on, until that
        /// volume reaches fractionOfAreaToExceed of the total. Keys must sit on the same rounded
        /// grid, because lookups use exact equality after rounding to decimalsToRoundPricesTo.
        /// </summary>
        public double[] GetValueAreaLowMeanModeHigh(Dictionary<double, double> priceToVolume, double tickSize, double fractionOfAreaToExceed)
        {
            double sum = 0.0;
            double maxVolume = 0.0;
            double modeForMostTraded = 0.0;
            double lowestKey = 0.0;
            double highestKey = 0.0;

            double sumOfPriceTimesVolume = 0.0;
            if (priceToVolume.Count == 0)
            {
                double[] noValues = new double[0];
                return noValues;
            }
            // Seeds mode, low and high with the first key the dictionary enumerates, so Min and
            // Max below start from a real key instead of zero.
            foreach (double price in priceToVolume.Keys)
            {
                modeForMostTraded = price;
                lowestKey = price;
                highestKey = price;
                break;
            }

            foreach (double price in priceToVolume.Keys)
            {
                sum += priceToVolume[price];
                sumOfPriceTimesVolume += price * priceToVolume[price];
                lowestKey = Math.Min(lowestKey, price);
                highestKey = Math.Max(highestKey, price);
                // Strict greater-than keeps the first-enumerated key on ties. A key with zero or
                // negative volume never becomes the mode, because maxVolume starts at 0.
                if (priceToVolume[price] > maxVolume)
                {
                    maxVolume = priceToVolume[price];
                    modeForMostTraded = price;
                }
            }
            // A zero total leaves no weighted mean, so all four outputs fall back to the seeded
            // first key.
            if (sum > 0.0)
            {
                sumOfPriceTimesVolume /= sum;
                // Example: keys 100.00→10, 100.25→30 and 100.50→20 with tick 0.25 give 6017.5 / 60
                // = 100.2917, which GetClosestTradablePrice snaps to 100.25.
                sumOfPriceTimesVolume = GetClosestTradablePrice(sumOfPriceTimesVolume, tickSize);
            }
            else
            {
                double[] results = {modeForMostTraded, modeForMostTraded, modeForMostTraded, modeForMostTraded };
                return results;
            }

            // Continuing the example with fraction 0.7, the target is 42 of the 60 traded.
            double toReach = fractionOfAreaToExceed * sum;
            double currentSum = 0;
            double priceIncrement = 0.0;
            // Each pass collects volume at mean±increment and then widens the band by one tick. If
            // the target can never be reached, the loop stops once the band has passed every key.
            while (currentSum < toReach
                && (Math.Round(sumOfPriceTimesVolume - priceIncrement, decimalsToRoundPricesTo) >= lowestKey
                    || Math.Round(sumOfPriceTimesVolume + priceIncrement, decimalsToRoundPricesTo) <= highestKey))
            {
                double lowPrice = Math.Round(sumOfPriceTimesVolume - priceIncrement, decimalsToRoundPricesTo);
                double highPrice = Math.Round(sumOfPriceTimesVolume + priceIncrement, decimalsToRoundPricesTo);
                // On the first pass the increment is zero, so low and high are the same price, and
                // it must be counted only once.
                if (priceIncrement > 0.0)
                {
                    if (priceToVolume.ContainsKey(lowPrice))
                    {
                        currentSum += priceToVolume[lowPrice];
                    }
                    if (priceToVolume.ContainsKey(highPrice))
                    {
                        currentSum += priceToVolume[highPrice];
                    }
                }
                else
                {
                     if (priceToVolume.ContainsKey(lowPrice))
                     {
                         currentSum += priceToVolume[lowPrice];
                     }
                }

                // In the example, pass one adds 30 at 100.25. Pass two adds 10 at 100.00 and 20 at
                // 100.50, reaching 60 ≥ 42, and the increment is already 0.5 when the loop stops.
                priceIncrement = priceIncrement + tickSize;
            }
            // The loop adds one tick after its last collecting pass, so this step backs the band
            // out to the prices actually counted. In the example it goes back to 0.25, giving
            // {100.00, 100.25, 100.25, 100.50}.
            priceIncrement -= tickSize;
            double lowestValueArea = Math.Round(sumOfPriceTimesVolume - priceIncrement, decimalsToRoundPricesTo);
            double highestValueArea = Math.Round(sumOfPriceTimesVolume +  priceIncrement, decimalsToRoundPricesTo);
            {
                double[] results = {lowestValueArea, sumOfPriceTimesVolume, modeForMostTraded, highestValueArea};
                return results;
            }
        }

        /// <summary>
        /// Formats a price as its whole part, a dot, a two-digit count of 1/32 steps, then a suffix
        /// for the leftover 1/256 steps: nothing for zero, "+" for four, otherwise the digit.
        /// Example: 99.515625 is 99 + 16/32 + 4/256, so it prints "99.16+".
        /// </summary>
        public string GetTreasuryQuoteFormatFromPrice(double price)
        {
            string textRep = "";
            double eighth = 1.0 / 256.0;
            double sixteenth = 1.0 / 32.0;
            int priceFullPart = 0;
            int priceFractionWholePart = 0;
            int priceFractionFractionalPart = 0;

            double intValue;
            intValue = Math.Floor(price);
            priceFullPart = Convert.ToInt32(intValue);
            // Counts whole 1/32 steps above the floor. These powers of two add exactly in binary,
            // so a price that sits on a step boundary is counted rather than lost to rounding
            // error.
            while ((intValue + sixteenth) <= price)
            {
                intValue = intValue + sixteenth;
                priceFractionWholePart++;
            }
            // The part below the next 1/32 is counted in 1/256 steps, which gives 0 to 7.
            while ((intValue + eighth) <= price)
            {
                intValue = intValue + eighth;
                priceFractionFractionalPart++;
            }
            string fractionalPartExtra = "";
            fractionalPartExtra = priceFractionFractionalPart.ToString();
            switch (priceFractionFractionalPart)
            {
                case 0:
                    fractionalPartExtra = "";
                    break;
                case 4:
                    fractionalPartExtra = "+";
                    break;
            }
            textRep = priceFullPart.ToString() + ".";
            // Pads the 32nds count to two digits, so 5/32 reads "05".
            if (priceFractionWholePart < 10)
            {
                textRep = textRep + "0" + priceFractionWholePart.ToString() + fractionalPartExtra;
            }
            else
            {
                textRep = textRep + priceFractionWholePart.ToString() + fractionalPartExtra;
            }
            return textRep;
        }

        /// <summary>
        /// Snaps a price to the nearest multiple of minimalPriceIncrement, rounding an exact half
        /// step down. Example: 100.13 with 0.25 is 400.52 steps; the floor is 400 and the remainder
        /// 0.52 &gt; 0.5, giving 100.25. 100.125 is exactly 400.5 steps and stays at 100.00.
        /// </summary>
        public double GetClosestTradablePrice(double price, double minimalPriceIncrement)
        {
            double intValue = price / minimalPriceIncrement;
            double priceModFloor = Math.Floor(intValue);
            double remainder = intValue - priceModFloor;
            double nearestPrice = priceModFloor * minimalPriceIncrement;
            if (remainder > 0.5)
            {
                nearestPrice += minimalPriceIncrement;
            }
            // Rounding to decimalsToRoundPricesTo removes floating-point residue from the
            // multiplication, so results compare equal to rounded dictionary keys like those
            // GetValueAreaLowMeanModeHigh looks up.
            return Math.Round(nearestPrice, decimalsToRoundPricesTo);
        }

        /// <summary>
        /// Wraps a vector as an n×1 matrix with the values in column 0, for callers that take
        /// two-dimensional arrays.
        /// </summary>
        public double[,] MakeDummyTwoDimensional(double[] values)
        {
            double[,] results = new double[values.GetLength(0), 1];
            for (int i = 0; i < values.GetLength(0); i++)
            {
                results[i, 0] = values[i];
            }
            return results;
        }

        /// <summary>
        /// Copies the ArrayList elements, in order, into a new object array of the same length.
        /// </summary>
        public object[] ArrayListToArray(ArrayList data)
        {
            object[] results = new object[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                results[i] = data[i];
            }
            return results;
        }

        /// <summary>
        /// Lists each day from startDate through endDate inclusive, comparing by date only. Each
        /// entry keeps startDate's time of day, because entries are built by adding whole days.
        /// With weekDaysOnly, Saturdays and Sundays are left out. A start after the end gives an
        /// empty list.
        /// </summary>
        public List<DateTime> GetDaysList(DateTime startDate, DateTime endDate, Boolean weekDaysOnly)
        {
            List<DateTime> days = new List<DateTime>();
            DateTime currentDate = startDate;

            if (weekDaysOnly)
            {
                // A Sunday start moves on to Monday; a Saturday start is skipped by the loop below.
                while (currentDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    currentDate = currentDate.AddDays(1.0);
                }
                while (currentDate.Date <= endDate.Date)
                {
                    if (currentDate.DayOfWeek == DayOfWeek.Saturday)
                    {
                        // Jumping two days from a Saturday lands on Monday, so Sundays inside the
                        // range are never visited.
                        currentDate = currentDate.AddDays(2.0);
                    }
                    else
                    {
                        days.Add(currentDate);
                        currentDate = currentDate.AddDays(1.0);
                    }
                }
            }
            else
            {
                while (currentDate.Date <= endDate.Date)
                {
                    days.Add(currentDate);
                    currentDate = currentDate.AddDays(1.0);
                }
            }
            return days;
        }

        /// <summary>
        /// Works like the three-argument overload, with one addition: excludeSaturdays matters only
        /// when weekDaysOnly is false. It then drops Saturdays but keeps Sundays. With weekDaysOnly
        /// true it has no effect.
        /// </summary>
        public List<DateTime> GetDaysList(DateTime startDate, DateTime endDate, Boolean weekDaysOnly, Boolean excludeSaturdays)
        {
            List<DateTime> days = new List<DateTime>();
            DateTime currentDate = startDate;

            if (weekDaysOnly)
            {
                while (currentDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    currentDate = currentDate.AddDays(1.0);
                }
                while (currentDate.Date <= endDate.Date)
                {
                    if (currentDate.DayOfWeek == DayOfWeek.Saturday)
                    {
                        currentDate = currentDate.AddDays(2.0);
                    }
                    else
                    {
                        days.Add(currentDate);
                        currentDate = currentDate.AddDays(1.0);
                    }
                }
            }
            else
            {
                if (excludeSaturdays)
                {
                    while (currentDate.Date <= endDate.Date)
                    {
                        if (currentDate.DayOfWeek != DayOfWeek.Saturday)
                        {
                            days.Add(currentDate);
                        }
                        currentDate = currentDate.AddDays(1.0);
                    }
                }
                else
                {
                    while (currentDate.Date <= endDate.Date)
                    {
                        days.Add(currentDate);
                        currentDate = currentDate.AddDays(1.0);
                    }
                }
            }
            return days;
        }

        /// <summary>
        /// Reads the rows flagged workday = 1 from tblCalendarDays between the two dates through
        /// csQuery.GenericQuery, inclusive as SQL BETWEEN is, in ascending order. Returns an empty
        /// array when there is no data set, no table or no rows, and the day-by-day methods then
        /// loop zero times.
        /// </summary>
        public DateTime[] GetBusinessDays(DateTime startOfData, DateTime endOfData)
        {
            DateTime[] resultDates = new DateTime[0];
            string query = "SELECT RateDate from tblCalendarDays ";
            query += " where workday = 1";
            query += " and RateDate between '";
            // Dates are written with ToShortDateString, so the literal follows the current
            // culture's short date pattern, and any time of day in the arguments is dropped.
            query = query + startOfData.ToShortDateString() + "'";
            query += " and  '";
            query = query + endOfData.ToShortDateString() + "'";
            query += " order by RateDate";
            csQuery dataQuery = new csQuery();
            
            DataSet dataResults = dataQuery.GenericQuery(query);
            if (dataResults != null && dataResults.Tables.Count > 0 && dataResults.Tables[0].Rows.Count > 0)
            {
                resultDates = new DateTime[dataResults.Tables[0].Rows.Count];
               
                int index = 0;
                
                foreach (DataRow workingRow in dataResults.Tables[0].Rows)
                {
                    // A null RateDate leaves its slot at default(DateTime) while index still
                    // advances, keeping each position aligned with its result row.
                    if (!workingRow.IsNull("RateDate"))
                    {
                        resultDates[index] = Convert.ToDateTime(workingRow["RateDate"].ToString().Trim());
                    }
                    index++;
                }
            }
            return resultDates;
        }
        /// <summary>
        /// Builds an HH:mm:ss.fff string from the 24-hour Hour, Minute, Second and Millisecond,
        /// zero-padding each part. Example: 9:05:03.042 gives "09:05:03.042". If anything inside
        /// throws, the midnight default is returned.
        /// </summary>
        public string GetTimeStampString(DateTime date)
        {
            string timeString = "00:00:00.000";
            try
            {
                string hourString = "", minuteString = "", secondString = "", milliString = "";
                hourString = date.Hour.ToString();
                minuteString = date.Minute.ToString();
                secondString = date.Second.ToString();
                milliString = date.Millisecond.ToString();
                while (hourString.Length < 2)
                {
                    hourString = "0" + hourString;
                }
                while (minuteString.Length < 2)
                {
                    minuteString = "0" + minuteString;
                }
                while (secondString.Length < 2)
                {
                    secondString = "0" + secondString;
                }
                while (milliString.Length < 3)
                {
                    milliString = "0" + milliString;
                }
                timeString = hourString + ":" + minuteString + ":" + secondString + "." + milliString;
            }
            catch
            {
            }
            return timeString;
        }

        /// <summary>
        /// Converts each OLE Automation date number with DateTime.FromOADate, which throws
        /// ArgumentException for values outside its range. The output keeps the input's length and
        /// order.
        /// </summary>
        public DateTime[] GetDateTimesFromDoubles(double[] timesAsDoubles)
        {
            DateTime[] times = new DateTime[timesAsDoubles.Length];
            for (int i = 0; i < times.Length; i++)
            {
                times[i] = DateTime.FromOADate(timesAsDoubles[i]);
            }
            return times;
        }

        /// <summary>
        /// Joins the culture-dependent short date, a space and GetTimeStampString's time, for
        /// example "14:30:00.250" after the date.
        /// </summary>
        public string GetDatabaseDateTimeStringFromSystemDateTime(DateTime date)
        {
            string results = "";
            string sqlDate = date.ToShortDateString();
            string fullTime = GetTimeStampString(date);
            results = sqlDate + " " + fullTime;
            return results;
        }

        /// <summary>
        /// Moves a time by at most two milliseconds so that its millisecond count ends in 0, 3 or
        /// 7. The mapping is 1→0, 2→3, 4→3, 5→7, 6→7, 8→7 and 9→the next 0; endings 0, 3 and 7 pass
        /// unchanged. Example: .125 becomes .127, and .999 becomes .000 of the next second.
        /// </summary>
        public DateTime GetDatabaseEntryTimeFromSystemDateTime(DateTime date)
        {
            DateTime results = date;
            int lastDigit = date.Millisecond % 10;
            switch (lastDigit)
            {
                case 1:
                    results = date.AddMilliseconds(-1.0);
                   break;
                case 2:
                    results = date.AddMilliseconds(1.0);
                    break;
                case 4:
                    results = date.AddMilliseconds(-1.0);
                    break;
                case 5:
                     results = date.AddMilliseconds(2.0);
                     break;
                case 6:
                     results = date.AddMilliseconds(1.0);
                     break;
                case 8:
                    results = date.AddMilliseconds(-1.0);
                    break;
                case 9:
                    results = date.AddMilliseconds(1.0);
                    break;
            }
            return results;
        }
        /// <summary>
        /// Steps a time ending in 0, 3 or 7 milliseconds to the next such ending:
        /// .000→.003→.007→.010. Any other last digit comes back unchanged, so inputs should first
        /// pass through GetDatabaseEntryTimeFromSystemDateTime.
        /// </summary>
        public DateTime NextAvailableDatabaseEntryTime(DateTime lastDatabaseTimeEntered)
        {
            DateTime results = lastDatabaseTimeEntered;
            int lastDigit = lastDatabaseTimeEntered.Millisecond % 10;
            switch (lastDigit)
            {
                case 0:
                    results = lastDatabaseTimeEntered.AddMilliseconds(3.0);
                    break;
                case 3:
                    results = lastDatabaseTimeEntered.AddMilliseconds(4.0);
                    break;
                case 7:
                    results = lastDatabaseTimeEntered.AddMilliseconds(3.0);
                    break;
            }
            return results;
        }

        /// <summary>
        /// Cuts a run code that starts with TU, FV, TY, US or 3Y, in any case, to its first two
        /// characters as written, so "tyX" gives "ty". Any other code is returned whole. A null
        /// code throws at ToUpper.
        /// </summary>
        public string RunCodeToRateType(string runCode)
        {
            string rateType = runCode;
            if (runCode.ToUpper().StartsWith("TU") || runCode.ToUpper().StartsWith("FV")
                || runCode.ToUpper().StartsWith("TY") || runCode.ToUpper().StartsWith("US")
                || runCode.ToUpper().StartsWith("3Y"))
            {
                rateType = runCode.Substring(0, 2);
            }
            return rateType;
        }

        /// <summary>
        /// Returns true only when both arrays have the same length and each element, reduced as in
        /// SpreadPairToSpreadPairType, equals the matching type under C#'s case-sensitive ordinal
        /// string comparison. Two empty arrays match.
        /// </summary>
        public bool SpreadPairMatchesSpreadPairType(string[] spreadPair, string[] spreadPairType)
        {
            bool results = false;
            if (spreadPair.Length == spreadPairType.Length)
            {
                results = true;
            }
            else
            {
                return results;
            }
            string[] workingSpreadPairTypes = SpreadPairToSpreadPairType(spreadPair);
            for (int i = 0; i < spreadPair.Length; i++)
            {
                if (workingSpreadPairTypes[i] != spreadPairType[i])
                {
                    results = false;
                    break;
                }
            }
            return results;
        }

        /// <summary>
        /// Applies RunCodeToRateType's prefix rule to each element and returns a new array of the
        /// same length.
        /// </summary>
        public string[] SpreadPairToSpreadPairType(string[] spreadPair)
        {
            string[] rates = new string[spreadPair.Length];
            for (int i = 0; i < spreadPair.Length; i++)
            {
                if (spreadPair[i].ToUpper().StartsWith("TU") || spreadPair[i].ToUpper().StartsWith("FV")
                    || spreadPair[i].ToUpper().StartsWith("TY") || spreadPair[i].ToUpper().StartsWith("US")
                    || spreadPair[i].ToUpper().StartsWith("3Y"))
                {
                    rates[i] = spreadPair[i].Substring(0, 2);
                }
                else
                {
                    rates[i] = spreadPair[i];
                }
            }
            return rates;
        }

        /// <summary>
        /// Reduces the elements as SpreadPairToSpreadPairType does, then joins only the first two
        /// with "_", so {"TYA","FVB"} gives "TY_FV". Fewer than two elements give an empty string,
        /// and elements after the second are ignored.
        /// </summary>
        public string SpreadPairToSpreadPairTypeCode(string[] spreadPair)
        {
            string[] rates = new string[spreadPair.Length];
            for (int i = 0; i < spreadPair.Length; i++)
            {
                if (spreadPair[i].ToUpper().StartsWith("TU") || spreadPair[i].ToUpper().StartsWith("FV")
                    || spreadPair[i].ToUpper().StartsWith("TY") || spreadPair[i].ToUpper().StartsWith("US")
                    || spreadPair[i].ToUpper().StartsWith("3Y"))
                {
                    rates[i] = spreadPair[i].Substring(0, 2);
                }
                else
                {
                    rates[i] = spreadPair[i];
                }
            }
            string spreadTypeCode = "";
            if (rates.Length > 1)
            {
                spreadTypeCode = rates[0] + "_" + rates[1];
            }
            return spreadTypeCode;
        }

        /// <summary>
        /// Joins the first two already-reduced types with "_". Arrays shorter than two give an
        /// empty string.
        /// </summary>
        public string SpreadPairTypeToSpreadPairTypeCode(string[] spreadPairType)
        {
            string spreadTypeCode = "";
            
            if (spreadPairType.Length > 1)
            {
                spreadTypeCode = spreadPairType[0] + "_" + spreadPairType[1];
            }
            return spreadTypeCode;
        }

        /// <summary>
        /// Returns the raw hours between the two times, minus weekendHoursToSubtract for each
        /// weekend crossed, but only when the gap exceeds 24 hours. A shorter gap that spans a
        /// weekend comes back unchanged, and a later date before the earlier one gives a negative
        /// result.
        /// </summary>
        public double TradingHoursBetweenTimes(DateTime earlierDate, DateTime laterDate, double weekendHoursToSubtract)
        {
            TimeSpan timeDifference = laterDate - earlierDate;
            double hours = timeDifference.TotalHours;
            if (hours > 24.0)
            {
                double numberOfWeekends = 0.0;
                // Walks the dates strictly before laterDate's date, and each Friday it meets jumps
                // to Sunday and counts one weekend. Example: Thursday 10:00 to Monday 10:00 is 96
                // hours; the walk goes Thursday→Friday→Sunday→Monday, so the result is 96 −
                // weekendHoursToSubtract. A Friday end date is not counted.
                while (earlierDate.Date < laterDate.Date)
                {
                    if (earlierDate.DayOfWeek == DayOfWeek.Friday)
                    {
                        earlierDate = earlierDate.AddDays(2.0);
                        numberOfWeekends += 1.0;
                    }
                    else
                    {
                        earlierDate = earlierDate.AddDays(1.0);
                    }
                }
                if (numberOfWeekends > 0.0)
                {
                    hours -= numberOfWeekends * weekendHoursToSubtract;
                }
            }
            return hours;
        }

        /// <summary>
        /// Slides a window of ticksPerInterval values along column 0 of GetSpreadSeriesLast one
        /// tick at a time. It sums each window's Range and divides by the window count,
        /// times.Length − ticksPerInterval. Example: 5-second ticks and a 60-second interval give
        /// 12 ticks per window, and 100 values give 88 windows. A series no longer than one window
        /// returns 0.
        /// </summary>
        public double SpreadSeriesAverageRange(DateTime rateDate, string[] runCodes, double tickFrequencyInSeconds, double timeIntervalInSeconds)
        {
            double result = 0.0;
            double[,] results = GetSpreadSeriesLast(rateDate, runCodes);
            double[] times = GetColumn(results, 0);
            int ticksPerInterval = (int)Math.Floor((timeIntervalInSeconds / tickFrequencyInSeconds));
            for (int i = ticksPerInterval; i < times.Length; i++)
            {
                // Each window ends at i − 1, so the value at index i opens the next window.
                double[] setOfYields = GetSubArray(times, i - ticksPerInterval, i - 1);
                result += Range(setOfYields);
            }
            if (times.Length > ticksPerInterval)
            {
                result /= times.Length - ticksPerInterval;
            }
            return result;
        }

        public double[] SpreadSeriesAverageRanges(DateTime rateDate, string[] runCodes, double tickFrequencyInSeconds, double[] timeIntervalsInSeconds)
        {
            double[] results = new double[timeIntervalsInSeconds.Length];
            double[,] resultsByTickForSpread = GetSpreadSeriesLast(rateDate, runCodes);
            double[] times = GetColumn(resultsByTickForSpread, 0);
            for (int wi = 0; wi < timeIntervalsInSeconds.Length; wi++)
            {
                // Example: 100 values with ticksPerInterval 12 give windows ending at 12, 24, …,
                // 96, which is eight windows averaged.
                int ticksPerInterval = (int)Math.Floor((timeIntervalsInSeconds[wi] / tickFrequencyInSeconds));
                double result = 0.0;
                int numberOfIntervals = 0;
                // Unlike the single-interval version, these windows step by a whole interval and
                // include index i, so each one shares its end point with the start of the next. A
                // ticksPerInterval of 0, which happens whenever an interval is shorter than the tick
                // frequency, skips the loop and leaves the result at 0.
                for (int i = ticksPerInterval; ticksPerInterval > 0 && i < times.Length; i += ticksPerInterval)
                {
                    double[] setOfYields = GetSubArray(times, i - ticksPerInterval, i);
                    result += Range(setOfYields);
                    numberOfIntervals++;
                }
                if (numberOfIntervals > 0)
                {
                    result /= numberOfIntervals;
                }
                results[wi] = result;
            }
            return results;
        }

        /// <summary>
        /// Runs SpreadSeriesAverageRange on each business day from GetBusinessDays, giving one
        /// average per day in date order.
        /// </summary>
        public double[] SpreadSeriesAverageRangeTests(DateTime startDate, DateTime endDate, string[] runCodes, double tickFrequencyInSeconds, double timeIntervalInSeconds)
        {
            DateTime[] dates = GetBusinessDays(startDate, endDate);
            double[] results = new double[dates.Length];
            for (int di = 0; di < dates.Length; di++)
            {
                results[di] = SpreadSeriesAverageRange(dates[di], runCodes, tickFrequencyInSeconds, timeIntervalInSeconds);
            }
            return results;
        }

        /// <summary>
        /// Runs SpreadSeriesAverageRanges on each business day for all intervals and stores a days
        /// × intervals table. It then writes a CSV with each day as an OLE Automation date in
        /// column 0 and the interval averages in the columns after it. It returns the column for
        /// the first interval.
        /// </summary>
        public double[] SpreadSeriesAverageRangeTests(DateTime startDate, DateTime endDate, string[] runCodes, double tickFrequencyInSeconds, double[] timeIntervalsInSeconds)
        {
            DateTime[] dates = GetBusinessDays(startDate, endDate);
            double[,] tempResults = new double[dates.Length, timeIntervalsInSeconds.Length];
            double[] dateNumbers = new double[dates.Length];
            for (int di = 0; di < dates.Length; di++)
            {
                dateNumbers[di] = dates[di].ToOADate();
                double[] results = SpreadSeriesAverageRanges(dates[di], runCodes, tickFrequencyInSeconds, timeIntervalsInSeconds);
                for (int wi = 0; wi < timeIntervalsInSeconds.Length; wi++)
                {
                    tempResults[di, wi] = results[wi];
                }
            }
            // The extra column holds the date numbers in front of the interval columns.
            double[,] actualResults = new double[dates.Length, timeIntervalsInSeconds.Length + 1];
            SetColumn(actualResults, 0, dateNumbers);
            for (int wi = 0; wi < timeIntervalsInSeconds.Length; wi++)
            {
                SetColumn(actualResults, wi + 1, GetColumn(tempResults, wi));
            }
            double[] results1 = GetColumn(tempResults, 0);
            double[] results2 = GetColumn(tempResults, 1);
            double[] results3 = GetColumn(tempResults, 2);
            double[] results4 = GetColumn(tempResults, 3);
            double[] results5 = GetColumn(tempResults, 4);
            double[] results6 = GetColumn(tempResults, 5);
            double[] results7 = GetColumn(tempResults, 6);
            double[] results8 = GetColumn(tempResults, 7);
            string fileName = "C:\\Documents and Settings\\jdoe.EXAMPLEDOM\\Desktop\\TempData.csv";
            csIO.WriteToExcelCSVFile(fileName, actualResults, true);
            return results1;
        }

        /// <summary>
        /// Uses the same one-tick sliding windows as SpreadSeriesAverageRange, for each interval,
        /// but scores each window with VectorPathLength. The mean score is then divided by the
        /// interval in minutes, so a 300-second interval divides it by 5.
        /// </summary>
        public double[] SpreadSeriesPathLengthAveragesPerMinute(DateTime rateDate, string[] runCodes, double tickFrequencyInSeconds, double[] timeIntervalsInSeconds)
        {
            double[] results = new double[timeIntervalsInSeconds.Length];
            double[,] resultsByTickForSpread = GetSpreadSeriesLast(rateDate, runCodes);
            double[] times = GetColumn(resultsByTickForSpread, 0);
            for (int wi = 0; wi < timeIntervalsInSeconds.Length; wi++)
            {
                int ticksPerInterval = (int)Math.Floor((timeIntervalsInSeconds[wi] / tickFrequencyInSeconds));
                double result = 0.0;
                for (int i = ticksPerInterval; i < times.Length; i++)
                {
                    double[] setOfYields = GetSubArray(times, i - ticksPerInterval, i - 1);
                    result += VectorPathLength(setOfYields);
                }
                if (times.Length > ticksPerInterval)
                {
                    result /= (times.Length - ticksPerInterval);
                }
                results[wi] = result / (timeIntervalsInSeconds[wi] / 60.0);
            }
            return results;
        }

        /// <summary>
        /// Collects SpreadSeriesPathLengthAveragesPerMinute for each business day into a days ×
        /// intervals table and returns the column for the first interval.
        /// </summary>
        public double[] SpreadSeriesPathLengthAveragesPerUnitsOfTimeTests(DateTime startDate, DateTime endDate, string[] runCodes, double tickFrequencyInSeconds, double[] timeIntervalsInSeconds)
        {
            DateTime[] dates = GetBusinessDays(startDate, endDate);
            double[,] tempResults = new double[dates.Length, timeIntervalsInSeconds.Length];
            for (int di = 0; di < dates.Length; di++)
            {
                double[] results = SpreadSeriesPathLengthAveragesPerMinute(dates[di], runCodes, tickFrequencyInSeconds, timeIntervalsInSeconds);
                for (int wi = 0; wi < timeIntervalsInSeconds.Length; wi++)
                {
                    tempResults[di, wi] = results[wi];
                }
            }
            double[] results1 = GetColumn(tempResults, 0);
            double[] results2 = GetColumn(tempResults, 1);
            double[] results3 = GetColumn(tempResults, 2);
            double[] results4 = GetColumn(tempResults, 3);
            double[] results5 = GetColumn(tempResults, 4);
            double[] results6 = GetColumn(tempResults, 5);
            double[] results7 = GetColumn(tempResults, 6);
            double[] results8 = GetColumn(tempResults, 7);
            return results1;
        }

        /// <summary>
        /// Scores each sliding window by the absolute change from its first value to its last,
        /// averages over the windows, and divides by the interval in minutes. Example: a mean move
        /// of 0.06 over 120 seconds gives 0.03 per minute. The division by 60 is floating-point,
        /// because the interval is a double.
        /// </summary>
        public double[] SpreadSeriesAverageMoveSizePerMinute(DateTime rateDate, string[] runCodes, double tickFrequencyInSeconds, double[] timeIntervalsInSeconds)
        {
            double[] results = new double[timeIntervalsInSeconds.Length];
            double[,] resultsByTickForSpread = GetSpreadSeriesLast(rateDate, runCodes);
            double[] times = GetColumn(resultsByTickForSpread, 0);
            for (int wi = 0; wi < timeIntervalsInSeconds.Length; wi++)
            {
                int ticksPerInterval = (int)Math.Floor((timeIntervalsInSeconds[wi] / tickFrequencyInSeconds));
                double result = 0.0;
                for (int i = ticksPerInterval; i < times.Length; i++)
                {
                    double[] setOfYields = GetSubArray(times, i - ticksPerInterval, i - 1);
                   result += Math.Abs(setOfYields[setOfYields.Length - 1] - setOfYields[0]);
                }
                if (times.Length > ticksPerInterval)
                {
                    result /= (times.Length - ticksPerInterval);
                }
                results[wi] = result / (timeIntervalsInSeconds[wi] / 60);
            }
            return results;
        }

        /// <summary>
        /// Collects SpreadSeriesAverageMoveSizePerMinute for each business day and returns the
        /// column for the first interval.
        /// </summary>
        public double[] SpreadSeriesAverageMoveSizePerMinuteTests(DateTime startDate, DateTime endDate, string[] runCodes, double tickFrequencyInSeconds, double[] timeIntervalsInSeconds)
        {
            DateTime[] dates = GetBusinessDays(startDate, endDate);
            double[,] tempResults = new double[dates.Length, timeIntervalsInSeconds.Length];
            for (int di = 0; di < dates.Length; di++)
            {
                double[] results = SpreadSeriesAverageMoveSizePerMinute(dates[di], runCodes, tickFrequencyInSeconds, timeIntervalsInSeconds);
                for (int wi = 0; wi < timeIntervalsInSeconds.Length; wi++)
                {
                    tempResults[di, wi] = results[wi];
                }
            }
            double[] results1 = GetColumn(tempResults, 0);
            double[] results2 = GetColumn(tempResults, 1);
            double[] results3 = GetColumn(tempResults, 2);
            double[] results4 = GetColumn(tempResults, 3);
            double[] results5 = GetColumn(tempResults, 4);
            double[] results6 = GetColumn(tempResults, 5);
            double[] results7 = GetColumn(tempResults, 6);
            double[] results8 = GetColumn(tempResults, 7);
            return results1;
        }

        public void HashtableToDataSetComparison()
        {
        }

        /// <summary>
        /// Loads extreme values for one spread pair from a fixed start through yesterday and groups
        /// consecutive rows whose column 0 values lie less than 0.5 apart. It writes one CSV row
        /// per group: the start value, the row count, and the mean and maximum absolute change in
        /// column 1.
        /// </summary>
        public void SpreadExtremeValuesTests()
        {
            double[,] extremeValues = GetSpreadExtremeValues(System.DateTime.Parse("5/5/2008"), System.DateTime.Today.AddDays(-1.0), "CT5A", "CT10A", 0.8);
            ArrayList spreadChanges = new ArrayList();
            ArrayList timeChanges = new ArrayList();
            ArrayList groupStartTimes = new ArrayList();
            ArrayList groupCounts = new ArrayList();
            ArrayList groupAverages = new ArrayList();
            ArrayList groupMaxes = new ArrayList();
            for (int i = 1; i < extremeValues.GetLength(0); i++)
            {
                ArrayList groupChanges = new ArrayList();
                // The inner loop advances the shared index i through a run of close rows. When it
                // stops at a gap, the outer i++ makes that row the previous row of the next
                // candidate group.
                for (; i < extremeValues.GetLength(0) && extremeValues[i, 0] - extremeValues[i - 1, 0] < 0.5; i++)
                {
                    double spreadChange = extremeValues[i, 1] - extremeValues[i - 1, 1];
                    double timeChange = extremeValues[i, 0] - extremeValues[i - 1, 0];
                    spreadChanges.Add(spreadChange);
                    groupChanges.Add(spreadChange);
                    timeChanges.Add(timeChange);
                    // A group starts at column 0 of the row before its first change, because the
                    // first change compares that row with the next one.
                    if (groupChanges.Count == 1)
                    {
                        groupStartTimes.Add(extremeValues[i - 1, 0]);
                    }
                }
                if (groupChanges.Count > 0)
                {
                    // A group of n changes spans n + 1 rows, which is the count stored. It is
                    // boxed as an int, hence the int cast when unpacking it.
                    groupCounts.Add(groupChanges.Count + 1);
                    double[] groupValues = new double[groupChanges.Count];
                    for (int j = 0; j < groupValues.Length; j++)
                    {
                        groupValues[j] = (double)groupChanges[j];
                    }
                    double[] absoluteValues = AbsoluteValuesArrayFromArray(groupValues);
                    groupAverages.Add(Mean((ICollection<double>)absoluteValues));
                    groupMaxes.Add(Max(absoluteValues));
                }
            }
            double[] startTimes = new double[groupStartTimes.Count];
            double[] counts = new double[groupCounts.Count];
            double[] averages = new double[groupAverages.Count];
            double[] maxes = new double[groupMaxes.Count];
            // The four lists each gain one entry per group, so one index serves them all.
            for (int i = 0; i < groupStartTimes.Count; i++)
            {
                startTimes[i] = (double)groupStartTimes[i];
                counts[i] = (int)groupCounts[i];
                averages[i] = (double)groupAverages[i];
                maxes[i] = (double)groupMaxes[i];
            }
            string fileName = "C:\\Documents and Settings\\jdoe.EXAMPLEDOM\\Desktop\\TempData.csv";
            double[,] fileData = new double[groupStartTimes.Count, 4];
            SetColumn(fileData, 0, startTimes);
            SetColumn(fileData, 1, counts);
            SetColumn(fileData, 2, averages);
            SetColumn(fileData, 3, maxes);
            csIO.WriteToExcelCSVFile(fileName, fileData, true);
        }

        /// <summary>
        /// For tick-synchronized yields, compares each run code's move over ticksPerInterval ticks
        /// with the move of the code before it. For the first pair only, it returns (spreadMove −
        /// rateMove) / max(|rateMove|, |spreadMove|) per tick. Ticks where |spreadMove − rateMove|
        /// is not above the threshold stay 0. The ratio always lies between −2 and 2.
        /// </summary>
        public double[] SpreadSeriesSpreadToRateMoveRatios(DateTime rateDate, string[] runCodes,
            double tickFrequencyInSeconds, double timeIntervalInSeconds, double minimalSpreadMoveSizeInBasisPoints)
        {
            // Dividing basis points by 100 matches the yield units, so 1.0 bp becomes 0.01.
            double minimalSpreadMoveSize = minimalSpreadMoveSizeInBasisPoints / 100.0;
            double[] results = new double[0];
            int ticksPerInterval = (int)Math.Floor((timeIntervalInSeconds / tickFrequencyInSeconds));
            double[,] yieldsByTick = new double[0, 0];
            double[] times = new double[0];
            ArrayList synchronizedTimeSeries = GetSynchronizedTimeSeriesList(rateDate, 
                runCodes, tickFrequencyInSeconds);
            yieldsByTick = ExtractYieldsFromSynchronizedTimeSeriesList( synchronizedTimeSeries);
            times = ExtractTimesFromSynchronizedTimeSeriesList( synchronizedTimeSeries);
            // Returns an empty array when the series is no longer than one interval, when fewer
            // than two run codes are given, or when yields and times disagree in row count.
            if (times.Length <= ticksPerInterval || runCodes.Length < 2 || yieldsByTick.GetLength(0) != times.Length)
            {
                return results;
            }
			// Holds one row per tick from ticksPerInterval onward and one column per adjacent pair
			// of run codes.
			double[,] tempResults = new double[times.Length - ticksPerInterval, runCodes.Length - 1];
            for (int i = ticksPerInterval; i < yieldsByTick.GetLength(0); i++)
            {
                for (int j = 0; j < runCodes.Length - 1; j++)
                {
                    double spreadMove = yieldsByTick[i, j + 1] - yieldsByTick[i - ticksPerInterval, j + 1];
                    double rateMove = yieldsByTick[i, j] - yieldsByTick[i - ticksPerInterval, j];
                    double maxRate = Math.Max(Math.Abs(rateMove), Math.Abs(spreadMove));
                    double moveDifference = Math.Abs(spreadMove - rateMove);
                    // Example: rateMove 0.02 and spreadMove −0.01 differ by 0.03, which is above
                    // 0.01, so the entry is −0.03 / 0.02 = −1.5. With a nonnegative threshold the
                    // maximum is nonzero whenever this branch runs.
                    if (moveDifference > minimalSpreadMoveSize)
                    {
                        tempResults[i - ticksPerInterval, j] = (spreadMove - rateMove) / maxRate;
                    }
                }
            }
            return GetColumn(tempResults, 0);
        }

        /// <summary>
        /// Works like the single-threshold overload, but needs exactly two run codes and fills one
        /// column per threshold. A tick can therefore hold a ratio under the lower thresholds and 0
        /// under the higher ones.
        /// </summary>
        public double[,] SpreadSeriesSpreadToRateMoveRatios(DateTime rateDate, string[] runCodes,
            double tickFrequencyInSeconds, double timeIntervalInSeconds, double[] minimalSpreadMoveSizesInBasisPoints)
        {
            // Multiplying by 0.01 turns each threshold from basis points into yield units, as the
            // division by 100 does in the single-threshold overload.
            double[] minimalSpreadMoveSizes = MultiplyArray(minimalSpreadMoveSizesInBasisPoints, 0.01);
            double[,] results = new double[0, 0];
            int ticksPerInterval = (int)Math.Floor((timeIntervalInSeconds / tickFrequencyInSeconds));
            double[,] yieldsByTick = new double[0, 0];
            double[] times = new double[0];
            ArrayList synchronizedTimeSeries = GetSynchronizedTimeSeriesList(rateDate, runCodes, tickFrequencyInSeconds);
            yieldsByTick = ExtractYieldsFromSynchronizedTimeSeriesList(synchronizedTimeSeries);
            times = ExtractTimesFromSynchronizedTimeSeriesList(synchronizedTimeSeries);
            if (times.Length <= ticksPerInterval || runCodes.Length != 2 || yieldsByTick.GetLength(0) != times.Length)
            {
                return results;
            }
            double[,] tempResults = new double[times.Length - ticksPerInterval, minimalSpreadMoveSizesInBasisPoints.Length];
            for (int i = ticksPerInterval; i < yieldsByTick.GetLength(0); i++)
            {
                for (int j = 0; j < runCodes.Length - 1; j++)
                {
                    double spreadMove = yieldsByTick[i, j + 1] - yieldsByTick[i - ticksPerInterval, j + 1];
                    double rateMove = yieldsByTick[i, j] - yieldsByTick[i - ticksPerInterval, j];
                    double maxRate = Math.Max(Math.Abs(rateMove), Math.Abs(spreadMove));
                    double moveDifference = Math.Abs(spreadMove - rateMove);
                    for (int k = 0; k < minimalSpreadMoveSizes.Length; k++)
                    {
                        if (moveDifference > minimalSpreadMoveSizes[k])
                        {
                            tempResults[i - ticksPerInterval, k] = (spreadMove - rateMove) / maxRate;
                        }
                    }
                }
            }
            return tempResults;
        }

        /// <summary>
        /// Extends the two-code, multi-threshold version with a third index. [tick, threshold, 0]
        /// holds the ratio, and [tick, threshold, 1] holds spreadMove − rateMove times 100, back in
        /// basis points, so −0.03 becomes −3.
        /// </summary>
        public double[, ,] SpreadSeriesSpreadToRateMoveRatiosAndSpreads(DateTime rateDate, string[] runCodes,
            double tickFrequencyInSeconds, double timeIntervalInSeconds, double[] minimalSpreadMoveSizesInBasisPoints)
        {
            double[] minimalSpreadMoveSizes = MultiplyArray(minimalSpreadMoveSizesInBasisPoints, 0.01);
            double[, ,] results = new double[0, 0, 0];
            int ticksPerInterval = (int)Math.Floor((timeIntervalInSeconds / tickFrequencyInSeconds));
            double[,] yieldsByTick = new double[0, 0];
            double[] times = new double[0];
            ArrayList synchronizedTimeSeries = GetSynchronizedTimeSeriesList(rateDate, runCodes, tickFrequencyInSeconds);
            yieldsByTick = ExtractYieldsFromSynchronizedTimeSeriesList(synchronizedTimeSeries);
            times = ExtractTimesFromSynchronizedTimeSeriesList(synchronizedTimeSeries);
            if (times.Length <= ticksPerInterval || runCodes.Length != 2 || yieldsByTick.GetLength(0) != times.Length)
            {
                return results;
            }
            double[, ,] tempResults = new double[times.Length - ticksPerInterval, minimalSpreadMoveSizesInBasisPoints.Length,2];
            for (int i = ticksPerInterval; i < yieldsByTick.GetLength(0); i++)
            {
                for (int j = 0; j < runCodes.Length - 1; j++)
                {
                    double spreadMove = yieldsByTick[i, j + 1] - yieldsByTick[i - ticksPerInterval, j + 1];
                    double rateMove = yieldsByTick[i, j] - yieldsByTick[i - ticksPerInterval, j];
                    double maxRate = Math.Max(Math.Abs(rateMove), Math.Abs(spreadMove));
                    double moveDifference = Math.Abs(spreadMove - rateMove);
                    for (int k = 0; k < minimalSpreadMoveSizes.Length; k++)
                    {
                        if (moveDifference > minimalSpreadMoveSizes[k])
                        {
                            tempResults[i - ticksPerInterval, k, 0] = (spreadMove - rateMove) / maxRate;
                            tempResults[i - ticksPerInterval, k, 1] = (spreadMove - rateMove) * 100.0;
                           }
                    }
                }
            }
            return tempResults;
        }

        /// <summary>
        /// Runs SpreadSeriesSpreadToRateMoveRatiosAndSpreads over a fixed set of business days for
        /// one pair. It uses 5-second ticks and 300-second windows (60 ticks) at thresholds of 0.3,
        /// 0.9, 1.0 and 1.2 bp. For each threshold it gathers every nonzero ratio, with its
        /// basis-point difference, into arrays.
        /// </summary>
        public void SpreadSeriesSpreadToRateMoveRatiosTests()
        {
            ArrayList pairOne = new ArrayList();
            ArrayList pairTwo = new ArrayList();
            ArrayList pairThree = new ArrayList();
            ArrayList pairFour = new ArrayList();
            ArrayList pairOneSpreads = new ArrayList();
            ArrayList pairTwoSpreads = new ArrayList();
            ArrayList pairThreeSpreads = new ArrayList();
            ArrayList pairFourSpreads = new ArrayList();
            double[] minimalMoves = { 0.3, 0.9, 1.0, 1.2 };
            string[] runCodes = { "CT5A", "CT10A" };
            double tickFrequencyInSeconds = 5.0;
            double timeIntervalInSeconds = 300.0;
            DateTime[] dates = GetBusinessDays(System.DateTime.Parse("3/20/2009", System.Globalization.CultureInfo.InvariantCulture), System.DateTime.Parse("3/26/2009", System.Globalization.CultureInfo.InvariantCulture));
            for (int i = 0; i < dates.Length; i++)
            {
                double[, ,] results = SpreadSeriesSpreadToRateMoveRatiosAndSpreads(dates[i], runCodes, 
                    tickFrequencyInSeconds, timeIntervalInSeconds, minimalMoves);
                // Threshold indices 0 to 3 are written out one by one and match the four entries
                // of minimalMoves. A zero ratio marks a tick that did not pass that threshold.
                for (int j = 0; j < results.GetLength(0); j++)
                {
                    if (results[j, 0, 0] != 0.0)
                    {
                        pairOne.Add(results[j, 0, 0]);
                        pairOneSpreads.Add(results[j, 0, 1]);
                    }
                    if (results[j, 1, 0] != 0.0)
                    {
                        pairTwo.Add(results[j, 1, 0]);
                        pairTwoSpreads.Add(results[j, 1, 1]);
                    }
                    if (results[j, 2, 0] != 0.0)
                    {
                        pairThree.Add(results[j, 2, 0]);
                        pairThreeSpreads.Add(results[j, 2, 1]);
                    }
                    if (results[j, 3, 0] != 0.0)
                    {
                        pairFour.Add(results[j, 3, 0]);
                        pairFourSpreads.Add(results[j, 3, 1]);
                    }
                }
            }
            double[] rOne = new double[pairOne.Count];
            double[] rTwo = new double[pairTwo.Count];
            double[] rThree = new double[pairThree.Count];
            double[] rFour = new double[pairFour.Count];
            for (int i = 0; i < rOne.Length; i++)
            {
                rOne[i] = (double)pairOne[i]; 
            }
            for (int i = 0; i < rTwo.Length; i++)
            {
                rTwo[i] = (double)pairTwo[i];
            }
            for (int i = 0; i < rThree.Length; i++)
            {
                rThree[i] = (double)pairThree[i];
            }
            for (int i = 0; i < rFour.Length; i++)
            {
                rFour[i] = (double)pairFour[i];
            }
            double[] rOneS = new double[pairOne.Count];
            double[] rTwoS = new double[pairTwo.Count];
            double[] rThreeS = new double[pairThree.Count];
            double[] rFourS = new double[pairFour.Count];
            for (int i = 0; i < rOneS.Length; i++)
            {
                rOneS[i] = (double)pairOneSpreads[i];
            }
            for (int i = 0; i < rTwoS.Length; i++)
            {
                rTwoS[i] = (double)pairTwoSpreads[i];
            }
            for (int i = 0; i < rThreeS.Length; i++)
            {
                rThreeS[i] = (double)pairThreeSpreads[i];
            }
            for (int i = 0; i < rFourS.Length; i++)
            {
                rFourS[i] = (double)pairFourSpreads[i];
            }
           }
        

        /// <summary>
        /// Returns data without the elements at the listed indices, keeping their order; length 5
        /// minus {1, 3} keeps indices 0, 2 and 4. An empty list returns the same array instance.
        /// The new length is data.Length minus the list count, which assumes the indices are
        /// distinct and inside data.
        /// </summary>
        public double[] RemoveOutliers(double[] data, List<int> indicesToRemove)
        {
            if (indicesToRemove.Count == 0)
            {
                return data;
            }
            double[] newData = new double[data.Length - indicesToRemove.Count];
            int newIndex = 0;
            for (int i = 0; i < data.Length; i++)
            {
                bool stillIn = true;
                // Scans the whole index list for every element, so the cost grows with data length
                // times list length.
                for (int j = 0; j < indicesToRemove.Count; j++)
                {
                    if (i == indicesToRemove[j])
                    {
                        stillIn = false;
                        break;
                    }
                }
                if (stillIn)
                {
                    newData[newIndex] = data[i];
                    newIndex++;
                }
            }
            return newData;
        }

    }

}
