/*
 * Turns price arrays into indicator series, and replays binary order-book tick files into
 * time-interval bars. The indicator methods stand alone: each array version slides a look-back
 * window over the data and returns one value per input point, and each scalar overload applies the
 * same calculation to the whole series at once. GetMFSIFromOBFXTickData reads a file in two
 * passes. The first pass builds a rough book only to find a reference bid, which bounds the prices
 * accepted in the second pass. The second pass keeps a per-tick price ladder for each side, with
 * the best level at index 0, matches crossing orders, tracks net size changes and depth snapshots,
 * and emits a csOHLCData whenever a tick's time passes the current interval's end. The private
 * static helpers all work on that ladder layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TradingRelated
{
    public partial class csStatisticsMath
    {
        /// <summary>
        /// Applies a two-pole filter of the form x0*(x1*p[i] + x2*p[i-1] + y2*p[i-2]) + y1*out[i-1]
        /// + y2*out[i-2]. Only OriginalSeries and EMA set coefficients. Any other indicatorType
        /// keeps x1 = 1 and every other weight at 0, so it returns a copy of the input, just as
        /// OriginalSeries does. An empty input returns an empty array.
        /// </summary>
        public double[] SwissArmyKnifeIndicator(double[] data, csUtilities.IndicatorType indicatorType, int period)
        {
            double[] sak = new double[data.Length];
            double x0 = 1.0;
            double period_dbl = period;
            double x1 = 1.0;
            double x2 = 0.0;
            double y1 = 0.0;
            double y2 = 0.0;
            double cutoffPeriod = 0.0;
            // Despite its name, this holds 2π, so pi / period_dbl below is 2π / period.
            double pi = 2.0 * Math.PI;

            if (data.Length == 0)
            {
                return sak;
            }

            double previousPrice1 = 0.0;
            double previousPrice2 = 0.0;
            switch (indicatorType)
            {
                case csUtilities.IndicatorType.OriginalSeries:

                    previousPrice1 = data[0];
                    previousPrice2 = data[0];
                    break;

                case csUtilities.IndicatorType.EMA:


                    previousPrice1 = data[0];
                    previousPrice2 = data[0];
                    // This is the single-pole EMA alpha for the given cutoff period. For period
                    // 10: cos(0.6283)=0.8090 and sin=0.5878, so alpha = (0.8090+0.5878-1)/0.8090 ≈
                    // 0.4905, and the previous output keeps weight 0.5095.
                    cutoffPeriod = (Math.Cos(pi / period_dbl) + Math.Sin(pi / period_dbl) - 1.0) / Math.Cos(pi / period_dbl);
                    x1 = cutoffPeriod;
                    y1 = 1.0 - cutoffPeriod;
                    

                    break;
            }

            for (int _iData = 0; _iData < data.Length; _iData++)
            {
                if (_iData == 0)
                {
                    // The first output is seeded from data[0]. Because previousPrice2 starts at
                    // data[0], the EMA gives alpha*d0 + (1-alpha)*d0 = d0, so the filter starts on
                    // the first price instead of ramping up from zero.
                    sak[_iData] = x0 * (x1 * data[0] + x2 * data[0] + y2 * data[0]) + y1 * previousPrice2 + y2 * previousPrice1;
                }
                else if (_iData == 1)
                {
                    // At index 1 there is no data[-1], so data[0] stands in for both older taps.
                    // Because x2 and y2 are zero for both handled types, this is the same as the
                    // general case.
                    sak[_iData] = x0 * (x1 * data[1] + x2 * data[0] + y2 * data[0]) + y1 * previousPrice2 + y2 * previousPrice1;
                }
                else
                {
                    sak[_iData] = x0 * (x1 * data[_iData] + x2 * data[_iData - 1] + y2 * data[_iData - 2]) + y1 * previousPrice2 + y2 * previousPrice1;
                }

                // Both history slots receive the latest output. Since y2 is never set above zero,
                // only previousPrice2 actually feeds the next value.
                previousPrice2 = sak[_iData];
                previousPrice1 = previousPrice2;
            }

            return sak;
        }


        /// <summary>
        /// Computes a rolling fractal dimension from 1 to about 2. The window's points are rescaled
        /// so the price range fits a unit height and each step is 1/period wide. The resulting
        /// curve length L then gives 1 + ln(2L)/ln(2·period). A flat window, or one with a single
        /// point, yields 1.0.
        /// </summary>
        public double[] FractalDimension(double[] data, int period)
        {
            double[] dimension = new double[data.Length];
            double period_dbl = period;
            double periodSq = 1.0 / (period_dbl * period_dbl);
            double max = 0.0;
            double min = 0.0;
            double xValue = 0.0;
            double yValue = 0.0;
            double diff = 0.0;
            double sqDiff = 0.0;
            double length = 0.0;
            int lookBackPer = 0;
            double denominator = 2.718281828459045;

            if (data.Length == 0)
            {
                return dimension;
            }

            for (int _iData = 0; _iData < data.Length; _iData++)
            {

                length = 0.0;
                max = data[_iData];
                min = data[_iData];

                // The second argument is always -1, so this is max(i - period, -1). Once i ≥
                // period, the window covers indices i-period+1 through i, which is exactly period
                // points. Before that, it covers everything from index 0.
                lookBackPer = Math.Max(_iData - period, _iData - _iData - 1);

                // Finds the window's high and low. The continue after a new max skips the min
                // test, which is harmless because a value larger than max cannot also be below
                // min.
                for (int _iBack = _iData - 1; _iBack > lookBackPer; _iBack--)
                {
                    if (data[_iBack] > max)
                    {
                        max = data[_iBack];
                        continue;
                    }
                    if (data[_iBack] < min)
                    {
                        min = data[_iBack];
                        continue;
                    }
                }

                diff = max - min;
                sqDiff = diff * diff;
                if (diff > 0.0)
                {
                    // This sums the window's period-1 segments, each pairing a point with its
                    // predecessor inside the window. A zero range skips the sum entirely, which
                    // also avoids dividing by sqDiff = 0 below.
                    for (int _iBack = lookBackPer + 2; _iBack <= _iData; _iBack++)
                    {
                        xValue = data[_iBack] - data[_iBack - 1];
                        // Each segment length is sqrt((Δp/range)² + (1/period)²): the vertical
                        // step normalised by the range, plus a fixed horizontal step.
                        yValue = xValue * xValue / sqDiff + periodSq;
                        length += Math.Sqrt(yValue);
                    }
                }

                if (length > 0.0)
                {
                    // Because denominator is e, these are natural logs, though the ratio would be
                    // the same in any base. Example with period 2 and data [1,2] at i=1: range 1,
                    // L = sqrt(1 + 0.25) = 1.118, so the result is 1 + ln(2.236)/ln(4) = 1 +
                    // 0.805/1.386 ≈ 1.58. For early points, period_dbl stays at period even when
                    // the window holds fewer points.
                    dimension[_iData] = 1 + (Math.Log(2.0 * length,denominator) / Math.Log(2.0 * period_dbl,denominator));
                }
                else
                {
                    dimension[_iData] = 1.0;
                }
            }

            return dimension;
        }


        /// <summary>
        /// Computes a single fractal dimension over the entire array, using data.Length as the
        /// period. It uses the same scaled-curve-length formula as the array version. An empty
        /// array returns 0.0, whereas a single point or a flat series returns 1.0.
        /// </summary>
        public double FractalDimension(double[] data)
        {
            double dimension = 0.0;
            double max = 0.0;
            double min = 0.0;
            double xValue = 0.0;
            double yValue = 0.0;
            double diff = 0.0;
            double sqDiff = 0.0;
            double length = 0.0;
            int lookBackPer = 0;
            double denominator = 2.718281828459045;

            if (data.Length == 0)
            {
                return 0.0;
            }

            // The whole series is the window, so the horizontal step is 1/n. There are only n-1
            // segments, so a straight rising line of n points gives L slightly below 1.
            double period_dbl = data.Length;
            double periodSq = 1.0 / (period_dbl * period_dbl);

            int _iData = data.Length - 1;

                length = 0.0;
                max = data[_iData];
                min = data[_iData];
                
                    // Fixing lookBackPer at -1 makes the scan reach index 0, and makes the length
                    // loop start at index 1.
                    lookBackPer = -1;

                    for (int _iBack = _iData - 1; _iBack > lookBackPer; _iBack--)
                    {
                        if (data[_iBack] > max)
                        {
                            max = data[_iBack];
                            continue;
                        }
                        if (data[_iBack] < min)
                        {
                            min = data[_iBack];
                            continue;
                        }
                    }

                    diff = max - min;
                    sqDiff = diff * diff;
                    if (diff > 0.0)
                    {
                        for (int _iBack = lookBackPer + 2; _iBack <= _iData; _iBack++)
                        {
                            xValue = data[_iBack] - data[_iBack - 1];
                            yValue = xValue * xValue / sqDiff + periodSq;
                            length += Math.Sqrt(yValue);
                        }
                    }

                    if (length > 0.0)
                    {
                        dimension = 1 + (Math.Log(2.0 * length, denominator) / Math.Log(2.0 * period_dbl, denominator));
                    }
                    else
                    {
                        dimension = 1.0;
                    }
            

            return dimension;
        }


        //loopback all the way to begining
        public double FractalDimension(List<double> data)
        {
            // Copies the list to an array and uses the whole series as a single window.
            return FractalDimension(data.ToArray());
        }


        /// <summary>
        /// Computes a rolling efficiency ratio: the window's high-low range divided by the sum of
        /// absolute point-to-point moves. The result lies between 0 and 1, where 1 means the window
        /// moved in one direction only. The windowing matches FractalDimension, and a flat window
        /// gives 0.
        /// </summary>
        public double[] DirectionalityIndex(double[] data, int period)
        {
            double[] index = new double[data.Length];
            double max = 0.0;
            double min = 0.0;
            double diff = 0.0;
            double length = 0.0;
            int lookBackPer = 0;

            if (data.Length == 0)
            {
                return index;
            }

            for (int _iData = 0; _iData < data.Length; _iData++)
            {

                length = 0.0;
                max = data[_iData];
                min = data[_iData];

                // The window is the same as in FractalDimension: max(i - period, -1) as the
                // exclusive lower bound.
                lookBackPer = Math.Max(_iData - period, _iData - _iData - 1);

                for (int _iBack = _iData - 1; _iBack > lookBackPer; _iBack--)
                {
                    if (data[_iBack] > max)
                    {
                        max = data[_iBack];
                        continue;
                    }
                    if (data[_iBack] < min)
                    {
                        min = data[_iBack];
                        continue;
                    }
                }

                diff = max - min;

                if (diff > 0.0)
                {
                    for (int _iBack = lookBackPer + 2; _iBack <= _iData; _iBack++)
                    {
                        // This is the path length travelled inside the window. Since the range can
                        // never exceed it, the ratio below stays at or under 1.
                        length += Math.Abs(data[_iBack] - data[_iBack - 1]);
                    }
                }

                if (length > 0.0)
                {
                    // Example window [1, 3, 2]: range 2, path |3-1| + |2-3| = 3, so the index is
                    // 0.667.
                    index[_iData] = diff / length;
                }
                else
                {
                    index[_iData] = 0.0;
                }
            }

            return index;
        }

        /// <summary>
        /// Computes a single efficiency ratio over the entire array, with no look-back limit. An
        /// empty array, a single point or a flat series returns 0.0.
        /// </summary>
        public double DirectionalityIndex(double[] data)
        {
            double index = 0.0;
            double max = 0.0;
            double min = 0.0;
            double diff = 0.0;
            double length = 0.0;
            int lookBackPer = 0;

            if (data.Length == 0)
            {
                return 0.0;
            }

            int _iData = data.Length - 1;

                length = 0.0;
                max = data[_iData];
                min = data[_iData];

                    lookBackPer = -1;

                    for (int _iBack = _iData - 1; _iBack > lookBackPer; _iBack--)
                    {
                        if (data[_iBack] > max)
                        {
                            max = data[_iBack];
                            continue;
                        }
                        if (data[_iBack] < min)
                        {
                            min = data[_iBack];
                            continue;
                        }
                    }

                    diff = max - min;

                    if (diff > 0.0)
                    {
                        for (int _iBack = lookBackPer + 2; _iBack <= _iData; _iBack++)
                        {
                            length += Math.Abs(data[_iBack] - data[_iBack - 1]);
                        }
                    }

                    if (length > 0.0)
                    {
                        index = diff / length;
                    }
                    else
                    {
                        index = 0.0;
                    }
            

            return index;
        }


        //loop back all the way to beginning
        public double DirectionalityIndex(List<double> data)
        {
            // Copies the list to an array so the whole series is measured as one window.
            return DirectionalityIndex(data.ToArray());
        }

        /// <summary>
        /// Computes an RSI-style oscillator from 0 to 100. Each move is split into an up series and
        /// a down series. Both are smoothed by EWMARunningMean with the same decay, and the result
        /// is 100 - 100/(1 + up/down).
        /// </summary>
        public double[] RSI(double[] data, int period)
        {
            double[] rsi = new double[data.Length];

            double[] upPrice = new double[data.Length];
            double[] downPrice = new double[data.Length];

            double[] upAverage = new double[data.Length];
            double[] downAverage = new double[data.Length];

            // This maps the period onto an EMA decay factor. For period 14, it is 1 - 2/15 ≈
            // 0.867.
            double decayRate = 1.0 - 2.0 / (period + 1.0);

            for (int _iData = 1; _iData < data.Length; _iData++)
            {
                // Index 0 and unchanged prices add nothing to either series. An equal price falls
                // into the else branch, but its difference is zero.
                if (data[_iData] > data[_iData - 1])
                {
                    upPrice[_iData] = data[_iData] - data[_iData - 1];
                }
                else
                {
                    downPrice[_iData] = data[_iData - 1] - data[_iData];
                }
            }

            // These replace the zero-filled arrays allocated above. Both averages are
            // index-aligned with data.
            upAverage = EWMARunningMean(upPrice, decayRate);
            downAverage = EWMARunningMean(downPrice, decayRate);

            for (int _iData = 0; _iData < data.Length; _iData++)
            {
                // While the down average is 0, for instance with steady rises or at the start, the
                // RSI is 100.
                if (downAverage[_iData] > 0)
                {
                    // Example: an up average of 1.0 and a down average of 0.5 give RS = 2, so the
                    // RSI is 100 - 100/3 ≈ 66.67.
                    rsi[_iData] = 100.0 - 100.0 / (1 + upAverage[_iData] / downAverage[_iData]);
                }
                else
                {
                    rsi[_iData] = 100.0;
                }
            }


            return rsi;
        }

        /// <summary>
        /// For each point, takes the high minus the low of the last lookBackPeriod+1 values,
        /// counting the point itself. The result is then expressed in ticks when a usable tick size
        /// is given.
        /// </summary>
        public double[] RangeInTicks(double[] data, int lookBackPeriod, double tickSize)
        {
            double[] rangeInTicks = new double[data.Length];

            // minIndex carries over between iterations. It stays 0 until the window is full, and
            // after that it trails the current index.
            int minIndex = 0;
            double minData = 0.0;
            double maxData = 0.0;

            for (int _iData = 0; _iData < data.Length; _iData++)
            {

                maxData = data[_iData];
                minData = data[_iData];

                // Example with lookBackPeriod 2: at i=5, minIndex is 3, so indices 3–5 are
                // scanned. At i=2, the window is 0–2, which is also three points.
                if (_iData > lookBackPeriod)
                {
                    minIndex = _iData - lookBackPeriod;
                }

                for (int _iBackPeriod = _iData; _iBackPeriod >= minIndex; _iBackPeriod--)
                {
                    // The else-if is enough here because max and min both start at the current
                    // value.
                    if (data[_iBackPeriod] > maxData)
                    {
                        maxData = data[_iBackPeriod];
                    }
                    else if (data[_iBackPeriod] < minData)
                    {
                        minData = data[_iBackPeriod];
                    }
                }

                rangeInTicks[_iData] = maxData - minData;
            }

            // A tick size of zero, a negative size or 1.0 leaves the raw price range unscaled.
            if (tickSize > 0.0 && tickSize != 1.0)
            {
                for (int _iData = 0; _iData < data.Length; _iData++)
                {
                    rangeInTicks[_iData] = rangeInTicks[_iData] / tickSize;
                }
            }

            return rangeInTicks;
        }

        /// <summary>
        /// Replays one binary order-book file into bars of timeIntervalInMinutes. Each record is
        /// one skipped byte, an 8-byte value, and then any number of entries. Each entry is an 'E'
        /// byte, a side byte ('B' for bid, otherwise ask), an 8-byte double price and a 4-byte
        /// Int32 size. Any file that does not fit this layout will misread or throw.
        /// </summary>
        public List<csOHLCData> GetMFSIFromOBFXTickData(string filePath, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {
            List<csOHLCData> mfsiData = new List<csOHLCData>();

            byte[] tickData = DataAccess.csIO.ReadBinaryFile(filePath);
            if (tickData.LongLength == 0)
            {
                // An empty file yields no bars.
                return mfsiData;
            }

            List<double> bidPrices = new List<double>();
            List<double> askPrices = new List<double>();
            List<double> bidSizes = new List<double>();
            List<double> askSizes = new List<double>();

            double intervalMinutes = Convert.ToDouble(timeIntervalInMinutes);
            // The first interval starts at midnight of the date taken from the file path.
            DateTime intervalStart = csDatabaseRelated.GetDateFromSourcePath(filePath).Date;
            DateTime intervalEnd = intervalStart.AddMinutes(intervalMinutes);

            double bidVolume = 0.0;
            double askVolume = 0.0;
            int bidUpdates = 0;
            int askUpdates = 0;
            int valueByteCount = 8;
            int sizeByteCount = 4;

            string symbol = "";
            // The symbol is the file name without ".bin", taken after the last backslash. A path
            // that has no backslash or a different extension leaves the symbol empty.
            if (filePath.EndsWith(".bin"))
            {
                string pathWithoutExtension = filePath.Substring(0, filePath.Length - 4);
                int lastSeparator = pathWithoutExtension.LastIndexOf("\\");
                if (lastSeparator >= 0)
                {
                    symbol = pathWithoutExtension.Substring(lastSeparator + 1);
                }
            }

            int position = 0;
            byte[] valueBuffer = new byte[valueByteCount];
            byte[] sizeBuffer = new byte[sizeByteCount];

            // Any symbol containing "JPY" gets a 0.001 tick, and every other symbol gets 0.00001.
            // One pip is treated as 10 ticks below.
            double tickSize = symbol.Contains("JPY") ? 0.001 : 0.00001;
            double halfTick = tickSize / 2.0;
            // Example: a depth of 5 pips on a non-JPY symbol gives 5 × 0.00001 × 10 + 0.000005 =
            // 0.000505. The extra half tick keeps the last whole pip level inside the strict
            // comparisons.
            double depthRange = obfxMFSIDepthInPips * tickSize * 10.0 + halfTick;
            // Sizes under this tolerance count as zero during matching, which absorbs rounding
            // left over from subtraction.
            double minimumSize = 0.0000005;

            ASCIIEncoding encoding = new ASCIIEncoding();
            byte bidMarker = encoding.GetBytes("B")[0];
            byte askMarker = encoding.GetBytes("A")[0];
            byte entryMarker = encoding.GetBytes("E")[0];
            byte side = askMarker;
            double referenceBid = 0.0;

            // first pass: build the book until both sides hold more than one level, to find a reference price
            while (position < tickData.Length)
            {
                // Skips the record's first byte, then consumes the 8-byte value. In this pass, the
                // value's content is not used.
                position++;
                ReadBytes(tickData, ref position, valueBuffer);

                // Entries belong to the current record until a byte other than 'E' appears. Each
                // loop iteration consumes exactly 14 bytes.
                while (position < tickData.Length && tickData[position] == entryMarker)
                {
                    position++;
                    side = tickData[position];
                    position++;
                    ReadBytes(tickData, ref position, valueBuffer);
                    double price = BitConverter.ToDouble(valueBuffer, 0);
                    ReadBytes(tickData, ref position, sizeBuffer);
                    double size = BitConverter.ToInt32(sizeBuffer, 0);

                    // The bid ladder is ordered from the highest price down, one slot per tick, so
                    // a slot's index can be computed from its distance to the best bid.
                    if (side == bidMarker)
                    {
                        int bidCount = bidPrices.Count;
                        if (size > 0.0)
                        {
                            if (bidCount == 0)
                            {
                                bidPrices.Add(price);
                                bidSizes.Add(size);
                            }
                            else if (price > bidPrices[0] + halfTick)
                            {
                                // A new best bid is inserted at the front, with empty filler slots
                                // between it and the old best.
                                InsertLevels(bidPrices, bidSizes, price, size, price - bidPrices[0], tickSize, true, true);
                            }
                            else if (price < bidPrices[bidCount - 1] - halfTick)
                            {
                                // A bid below the current worst bid extends the ladder at the
                                // back, again with filler slots.
                                InsertLevels(bidPrices, bidSizes, price, size, bidPrices[bidCount - 1] - price, tickSize, true, false);
                            }
                            else
                            {
                                // A price inside the ladder overwrites its slot. Example: best bid
                                // 1.10000 and price 1.09997 give index round(0.00003/0.00001) = 3.
                                int levelIndex = Convert.ToInt32(Math.Round((bidPrices[0] - price) / tickSize, 0));
                                bidSizes[levelIndex] = size;
                            }

                            // In this pass, crossed ask levels are simply dropped, without any
                            // matching or volume accounting.
                            RemoveCrossedLevels(price, true, askPrices, askSizes, halfTick);
                        }
                        else if (bidCount > 0 && price > bidPrices[bidCount - 1] - halfTick && price < bidPrices[0] + halfTick)
                        {
                            // A zero size inside the ladder empties that slot but leaves it in
                            // place. Zero sizes outside the ladder are ignored.
                            int levelIndex = Convert.ToInt32(Math.Round((bidPrices[0] - price) / tickSize, 0));
                            bidSizes[levelIndex] = size;
                        }
                    }
                    else
                    {
                        // The ask side mirrors the bid side, except that its ladder ascends from
                        // the lowest ask.
                        int askCount = askPrices.Count;
                        if (size > 0.0)
                        {
                            if (askCount == 0)
                            {
                                askPrices.Add(price);
                                askSizes.Add(size);
                            }
                            else if (price < askPrices[0] - halfTick)
                            {
                                InsertLevels(askPrices, askSizes, price, size, askPrices[0] - price, tickSize, false, true);
                            }
                            else if (price > askPrices[askCount - 1] + halfTick)
                            {
                                InsertLevels(askPrices, askSizes, price, size, price - askPrices[askCount - 1], tickSize, false, false);
                            }
                            else
                            {
                                int levelIndex = Convert.ToInt32(Math.Round((price - askPrices[0]) / tickSize, 0));
                                askSizes[levelIndex] = size;
                            }

                            RemoveCrossedLevels(price, false, bidPrices, bidSizes, halfTick);
                        }
                        else if (askCount > 0 && price < askPrices[askCount - 1] + halfTick && price > askPrices[0] - halfTick)
                        {
                            int levelIndex = Convert.ToInt32(Math.Round((price - askPrices[0]) / tickSize, 0));
                            askSizes[levelIndex] = size;
                        }
                    }
                }

                // The first pass stops as soon as both sides have at least two slots and at least
                // two non-empty levels. The best bid at that moment becomes the reference.
                if (bidPrices.Count > 1 && askPrices.Count > 1)
                {
                    int filledBidLevels = bidSizes.Count(s => s > 0.0);
                    int filledAskLevels = askSizes.Count(s => s > 0.0);

                    if (filledBidLevels > 1 && filledAskLevels > 1)
                    {
                        referenceBid = bidPrices[0];
                        break;
                    }
                }
            }

            // The second pass starts again from the beginning with an empty book. Only
            // referenceBid carries over from the first pass.
            position = 0;
            valueBuffer = new byte[valueByteCount];
            bidPrices.Clear();
            askPrices.Clear();
            bidSizes.Clear();
            askSizes.Clear();
            bidVolume = 0.0;
            askVolume = 0.0;

            // The bounds are 500 pips either side of the reference, which is ±0.05 for non-JPY and
            // ±5 for JPY. If the first pass never reached its stop condition, referenceBid stays 0
            // and the bounds centre on zero.
            double lowerPriceBound = referenceBid - tickSize * 10.0 * 500.0;
            double upperPriceBound = referenceBid + tickSize * 10.0 * 500.0;

            List<double> bidDepths = new List<double>();
            List<double> askDepths = new List<double>();

            // second pass: replay the whole file and build the interval bars
            while (position < tickData.Length)
            {
                position++;
                ReadBytes(tickData, ref position, valueBuffer);
                // In this pass, the 8-byte value is read as DateTime ticks.
                DateTime tickTime = new DateTime(BitConverter.ToInt64(valueBuffer, 0));

                // A bar closes on the first tick strictly after intervalEnd. Its end is that
                // tick's time truncated to the minute. Example: with 5-minute intervals starting
                // at 00:00, a tick at 00:07:30 closes 00:00–00:07. A stretch with no ticks
                // produces no bars.
                if (tickTime > intervalEnd)
                {
                    DateTime barEnd = new DateTime(tickTime.Year, tickTime.Month, tickTime.Day, tickTime.Hour, tickTime.Minute, 0);
                    double averageBidDepth = Mean(bidDepths.ToArray());
                    double averageAskDepth = Mean(askDepths.ToArray());

                    // The volume value passed is the net ask-side change minus the net bid-side
                    // change over the bar.
                    mfsiData.Add(new csOHLCData(symbol, intervalStart, barEnd, averageBidDepth, averageAskDepth, 0.0, askVolume - bidVolume, csOHLCData.BidAskLast.Last));

                    bidVolume = 0.0;
                    askVolume = 0.0;
                    bidUpdates = 0;
                    askUpdates = 0;
                    // The next interval begins at the closing tick's minute, not at the old
                    // intervalEnd, so the bar grid realigns to the ticks.
                    intervalStart = barEnd;
                    intervalEnd = intervalStart.AddMinutes(intervalMinutes);
                    bidDepths.Clear();
                    askDepths.Clear();
                }

                bool hasEntries = false;
                while (position < tickData.Length && tickData[position] == entryMarker)
                {
                    hasEntries = true;
                    position++;
                    side = tickData[position];
                    position++;
                    ReadBytes(tickData, ref position, valueBuffer);
                    double price = BitConverter.ToDouble(valueBuffer, 0);
                    ReadBytes(tickData, ref position, sizeBuffer);
                    double size = BitConverter.ToInt32(sizeBuffer, 0);

                    // Prices on or outside the bounds are skipped completely. They neither change
                    // the book nor count as volume.
                    if (price <= lowerPriceBound || price >= upperPriceBound)
                    {
                        continue;
                    }

                    if (side == bidMarker)
                    {
                        int bidCount = bidPrices.Count;
                        if (size > 0.0)
                        {
                            if (bidCount == 0)
                            {
                                // A bid at or above the best ask first trades against the asks.
                                // Only the remainder above minimumSize rests on the book and
                                // counts as added bid volume.
                                size = MatchAgainstOppositeBook(price, size, true, askPrices, askSizes, halfTick, minimumSize, ref askVolume);
                                if (size > minimumSize)
                                {
                                    bidPrices.Add(price);
                                    bidSizes.Add(size);
                                    bidVolume += size;
                                    bidUpdates++;
                                }
                            }
                            else if (price > bidPrices[0] + halfTick)
                            {
                                size = MatchAgainstOppositeBook(price, size, true, askPrices, askSizes, halfTick, minimumSize, ref askVolume);
                                if (size > minimumSize)
                                {
                                    // The remainder becomes the new best bid, so it always lies
                                    // within depthRange and is always counted.
                                    InsertLevels(bidPrices, bidSizes, price, size, price - bidPrices[0], tickSize, true, true);
                                    bidVolume += size;
                                    bidUpdates++;
                                }
                            }
                            else if (price < bidPrices[bidCount - 1] - halfTick)
                            {
                                // A bid below the worst slot cannot cross the asks, so it is only
                                // inserted. Its size counts only if it lies within depthRange of
                                // the best bid.
                                InsertLevels(bidPrices, bidSizes, price, size, bidPrices[bidCount - 1] - price, tickSize, true, false);
                                if (price > bidPrices[0] - depthRange)
                                {
                                    bidVolume += size;
                                    bidUpdates++;
                                }
                            }
                            else
                            {
                                int levelIndex = Convert.ToInt32(Math.Round((bidPrices[0] - price) / tickSize, 0));
                                if (price > bidPrices[0] - depthRange)
                                {
                                    // Volume records the change in size at this level. Example: a
                                    // level going from 3 to 5 adds 2, and one going from 5 to 1
                                    // subtracts 4.
                                    bidVolume += size - bidSizes[levelIndex];
                                    bidUpdates++;
                                }
                                bidSizes[levelIndex] = size;
                            }

                            if (bidPrices.Count > 0)
                            {
                                // A depth snapshot is taken after every accepted positive update.
                                // The bar's averages are therefore per update, not weighted by
                                // time.
                                bidDepths.Add(SumDepth(bidPrices, bidSizes, true, depthRange));
                            }
                        }
                        else if (bidCount > 0 && price > bidPrices[bidCount - 1] - halfTick && price < bidPrices[0] + halfTick)
                        {
                            int levelIndex = Convert.ToInt32(Math.Round((bidPrices[0] - price) / tickSize, 0));
                            if (price > bidPrices[0] - depthRange)
                            {
                                // This is a cancellation, so volume falls by the size that was
                                // removed, but only within depthRange.
                                bidVolume += size - bidSizes[levelIndex];
                                bidUpdates++;
                            }
                            bidSizes[levelIndex] = size;

                            if (levelIndex == 0)
                            {
                                // If the best slot is now empty, the leading empty slots are
                                // dropped so that index 0 is again a real level. bidCount is still
                                // accurate here because nothing was inserted.
                                RemoveEmptyBestLevels(bidPrices, bidSizes, bidCount);
                            }

                            if (bidPrices.Count > 0)
                            {
                                bidDepths.Add(SumDepth(bidPrices, bidSizes, true, depthRange));
                            }
                        }
                    }
                    else
                    {
                        int askCount = askPrices.Count;
                        if (size > 0.0)
                        {
                            if (askCount == 0)
                            {
                                // An ask that crosses the bids trades against them and lowers
                                // bidVolume by the size it consumes.
                                size = MatchAgainstOppositeBook(price, size, false, bidPrices, bidSizes, halfTick, minimumSize, ref bidVolume);
                                if (size > minimumSize)
                                {
                                    askPrices.Add(price);
                                    askSizes.Add(size);
                                    askVolume += size;
                                    askUpdates++;
                                }
                            }
                            else if (price < askPrices[0] - halfTick)
                            {
                                size = MatchAgainstOppositeBook(price, size, false, bidPrices, bidSizes, halfTick, minimumSize, ref bidVolume);
                                if (size > minimumSize)
                                {
                                    InsertLevels(askPrices, askSizes, price, size, askPrices[0] - price, tickSize, false, true);
                                    askVolume += size;
                                    askUpdates++;
                                }
                            }
                            else if (price > askPrices[askCount - 1] + halfTick)
                            {
                                // The worst-side extension adds ask slots at the back, counting
                                // volume only below the best ask plus depthRange.
                                InsertLevels(askPrices, askSizes, price, size, price - askPrices[askCount - 1], tickSize, false, false);
                                if (price < askPrices[0] + depthRange)
                                {
                                    askVolume += size;
                                    askUpdates++;
                                }
                            }
                            else
                            {
                                // The slot index is measured upward from the best ask, for example
                                // ask 1.10000 and price 1.10002 give index 2.
                                int levelIndex = Convert.ToInt32(Math.Round((price - askPrices[0]) / tickSize, 0));
                                if (price < askPrices[0] + depthRange)
                                {
                                    askVolume += size - askSizes[levelIndex];
                                    askUpdates++;
                                }
                                askSizes[levelIndex] = size;
                            }

                            if (askPrices.Count > 0)
                            {
                                askDepths.Add(SumDepth(askPrices, askSizes, false, depthRange));
                            }
                        }
                        else if (askCount > 0 && price < askPrices[askCount - 1] + halfTick && price > askPrices[0] - halfTick)
                        {
                            int levelIndex = Convert.ToInt32(Math.Round((price - askPrices[0]) / tickSize, 0));
                            if (price < askPrices[0] + depthRange)
                            {
                                askVolume += size - askSizes[levelIndex];
                                askUpdates++;
                            }
                            askSizes[levelIndex] = size;

                            if (levelIndex == 0)
                            {
                                // Drops empty leading ask slots after the best ask is cancelled.
                                RemoveEmptyBestLevels(askPrices, askSizes, askCount);
                            }

                            if (askPrices.Count > 0)
                            {
                                askDepths.Add(SumDepth(askPrices, askSizes, false, depthRange));
                            }
                        }
                    }
                }

                // The final bar is written only when the file ends right after a record that had
                // entries. Its end time is rounded up to the next whole minute. Like every other
                // bar, its depth fields receive the average depths.
                if (position == tickData.Length && hasEntries)
                {
                    DateTime lastBarEnd = new DateTime(tickTime.Year, tickTime.Month, tickTime.Day, tickTime.Hour, tickTime.Minute, 0);
                    if (tickTime.Second != 0)
                    {
                        lastBarEnd = lastBarEnd.AddMinutes(1.0);
                    }

                    mfsiData.Add(new csOHLCData(symbol, intervalStart, lastBarEnd, Mean(bidDepths.ToArray()), Mean(askDepths.ToArray()), 0.0, askVolume - bidVolume, csOHLCData.BidAskLast.Last));
                }
            }

            // Bars come out in time order. A file whose timestamps never pass the first interval's
            // end yields at most the final bar.
            return mfsiData;
        }

        public List<csOHLCData> GetMFSIFromOBFXTickData(string runCode, DateTime date, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {
            // Builds the path from the configured folder, the date's directory extension and
            // runCode plus ".bin". The symbol, and therefore the tick size, is then derived from
            // runCode.
            string filePath = csUtilities.orderBookFXBinaryFolderPath + csUtilities.GetDateDirectoryExtension(date) + runCode + ".bin";
            return GetMFSIFromOBFXTickData(filePath, obfxMFSIDepthInPips, timeIntervalInMinutes);
        }

        public List<csOHLCData> GetMFSIFromOBFXTickData(string runCode, DateTime startDate, DateTime endDate, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {
            List<csOHLCData> mfsiData = new List<csOHLCData>();

            // Walks every calendar day in the range inclusively, skipping Saturdays only. Each
            // day's bars are appended in date order.
            for (DateTime day = startDate.Date; day.Date <= endDate.Date; day = day.AddDays(1.0))
            {
                if (day.DayOfWeek != DayOfWeek.Saturday)
                {
                    string filePath = csUtilities.orderBookFXBinaryFolderPath + csUtilities.GetDateDirectoryExtension(day) + runCode + ".bin";
                    mfsiData.AddRange(GetMFSIFromOBFXTickData(filePath, obfxMFSIDepthInPips, timeIntervalInMinutes));
                }
            }

            return mfsiData;
        }

        /// <summary>
        /// Copies buffer.Length bytes starting at position and advances position past them. A
        /// record cut short makes the array access throw IndexOutOfRangeException.
        /// </summary>
        private static void ReadBytes(byte[] source, ref int position, byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = source[position];
                position++;
            }
        }

        // adds one level per tick between the new price and the current edge of the book; only the new price gets a size
        private static void InsertLevels(List<double> prices, List<double> sizes, double price, double size, double distance, double tickSize, bool pricesDescending, bool atFront)
        {
            // The number of slots is the gap in ticks. Example: best bid 1.10000 and a new bid at
            // 1.10003 give 3 slots, at 1.10003, 1.10002 and 1.10001, with sizes [size, 0, 0]. The
            // old best bid follows them. Callers only pass gaps larger than half a tick.
            int levelCount = Convert.ToInt32(Math.Round(distance / tickSize, 0));
            double[] levelPrices = new double[levelCount];
            double[] levelSizes = new double[levelCount];
            // The step moves from the new price back toward the existing edge. It is -tick for
            // bids at the front and asks at the back, and +tick for the other two cases.
            double step = pricesDescending == atFront ? -tickSize : tickSize;
            double levelPrice = price;

            if (atFront)
            {
                for (int i = 0; i < levelPrices.Length; i++)
                {
                    levelPrices[i] = levelPrice;
                    levelPrice += step;
                }
                levelSizes[0] = size;
                prices.InsertRange(0, levelPrices);
                sizes.InsertRange(0, levelSizes);
            }
            else
            {
                // Back slots are filled from the end so that the new price sits last. Example:
                // worst bid 1.09990 and a new bid at 1.09987 give [1.09989, 1.09988, 1.09987] with
                // sizes [0, 0, size].
                for (int i = levelPrices.Length - 1; i >= 0; i--)
                {
                    levelPrices[i] = levelPrice;
                    levelPrice += step;
                }
                levelSizes[levelPrices.Length - 1] = size;
                prices.AddRange(levelPrices);
                sizes.AddRange(levelSizes);
            }
        }

        /// <summary>
        /// A bid crosses an ask at or below its price, and an ask crosses a bid at or above its
        /// price. The half tick absorbs floating-point error in equal prices.
        /// </summary>
        private static bool CrossesLevel(double price, double oppositePrice, bool incomingIsBid, double halfTick)
        {
            if (incomingIsBid)
            {
                return price > oppositePrice - halfTick;
            }
            return price < oppositePrice + halfTick;
        }

        /// <summary>
        /// Counts the opposite side's leading levels crossed by the price and removes them.
        /// Scanning stops at the first level that is not crossed, which relies on the ladder being
        /// ordered from its best price.
        /// </summary>
        private static void RemoveCrossedLevels(double price, bool incomingIsBid, List<double> oppositePrices, List<double> oppositeSizes, double halfTick)
        {
            int crossedLevels = 0;
            for (int i = 0; i < oppositePrices.Count; i++)
            {
                if (!CrossesLevel(price, oppositePrices[i], incomingIsBid, halfTick))
                {
                    break;
                }
                crossedLevels = i + 1;
            }

            if (crossedLevels > 0)
            {
                oppositePrices.RemoveRange(0, crossedLevels);
                oppositeSizes.RemoveRange(0, crossedLevels);
            }
        }

        // fills the incoming order against the opposite side and returns the size left over
        private static double MatchAgainstOppositeBook(double price, double size, bool incomingIsBid, List<double> oppositePrices, List<double> oppositeSizes, double halfTick, double minimumSize, ref double oppositeVolume)
        {
            // Walks the opposite side from its best level. Example: asks [1.10000:3, 1.10001:0,
            // 1.10002:5] with a bid at 1.10002 for 4. It takes all 3, then the empty slot, then 1
            // of the 5, and returns 0. The asks left are [1.10002:4], and oppositeVolume falls by
            // 4.
            int consumedLevels = 0;
            for (int i = 0; i < oppositePrices.Count; i++)
            {
                if (!CrossesLevel(price, oppositePrices[i], incomingIsBid, halfTick))
                {
                    break;
                }

                // A level counts as fully taken when the incoming size reaches it within
                // minimumSize, so the remaining size may end slightly negative.
                if (size > oppositeSizes[i] - minimumSize)
                {
                    oppositeVolume -= oppositeSizes[i];
                    consumedLevels = i + 1;
                    size -= oppositeSizes[i];
                }
                else
                {
                    // Partial fills reduce the level in place, leaving it on the book.
                    oppositeVolume -= size;
                    oppositeSizes[i] = oppositeSizes[i] - size;
                    size = 0.0;
                }

                if (size < minimumSize)
                {
                    break;
                }
            }

            if (consumedLevels > 0)
            {
                oppositePrices.RemoveRange(0, consumedLevels);
                oppositeSizes.RemoveRange(0, consumedLevels);

                // Levels are removed only when at least one was fully consumed. After that, any
                // empty slots now at the front are dropped up to the first level above
                // minimumSize, or the whole side is cleared if there is none.
                if (oppositeSizes.Count > 0 && oppositeSizes[0] < minimumSize)
                {
                    int emptyLevels = oppositeSizes.Count;
                    for (int i = 1; i < oppositeSizes.Count; i++)
                    {
                        if (oppositeSizes[i] > minimumSize)
                        {
                            emptyLevels = i;
                            break;
                        }
                    }
                    oppositePrices.RemoveRange(0, emptyLevels);
                    oppositeSizes.RemoveRange(0, emptyLevels);
                }
            }

            return size;
        }

        /// <summary>
        /// Removes leading slots up to the first non-empty one at index 1 or later, or all
        /// levelCount slots if none hold size. Callers use it only after emptying slot 0. Example:
        /// sizes [0, 0, 2] drop two slots.
        /// </summary>
        private static void RemoveEmptyBestLevels(List<double> prices, List<double> sizes, int levelCount)
        {
            int emptyLevels = levelCount;
            for (int i = 1; i < levelCount; i++)
            {
                if (sizes[i] > 0.0)
                {
                    emptyLevels = i;
                    break;
                }
            }
            prices.RemoveRange(0, emptyLevels);
            sizes.RemoveRange(0, emptyLevels);
        }

        /// <summary>
        /// Sums the sizes from the best level outward while each price stays strictly within
        /// depthRange of the best price. The ladder must not be empty, and callers check Count
        /// before calling.
        /// </summary>
        private static double SumDepth(List<double> prices, List<double> sizes, bool isBid, double depthRange)
        {
            double depth = 0.0;
            // Example: best bid 1.10000 with a range of 0.000505 gives a limit of 1.099495. Bid
            // slots from 1.10000 down to 1.09950 count, which is 51 slots, and the 1.09949 slot
            // stops the loop.
            double limit = isBid ? prices[0] - depthRange : prices[0] + depthRange;

            for (int i = 0; i < prices.Count; i++)
            {
                bool withinDepth = isBid ? prices[i] > limit : prices[i] < limit;
                if (!withinDepth)
                {
                    break;
                }
                depth += sizes[i];
            }

            return depth;
        }
    }
}
