/*
 * Numeric helpers for trading series held in double arrays or in one column of a 2-D array: vector
 * distances, plain and exponentially weighted means and deviations, empirical quantiles, running
 * and windowed aggregates, extreme-index lookups, and threshold-driven swing detectors that mark
 * tops and bottoms. Several build on one another: StandardDeviation and Variance call Mean, Range
 * calls Max and Min, RunningRange calls RunningMin and RunningMax, RemoveMax and RemoveMin call
 * IndexOfMax and IndexOfMin, and IndicesOfTopsAndBottoms2 chains GetSubArray, Range and the index
 * finders. Each array-returning method allocates its own result array. Many methods answer empty
 * input, or vectors of unequal length, with 0 or an empty result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TradingRelated
{
    //Mathematical, statistical and algorithmic methods applied to trading
    public partial class csStatisticsMath
    {
        //private members
        private int decimalsToRoundPricesTo = 10;

        //constructor
        public csStatisticsMath()
        {
            //do nothing
        }
        /// <summary>
        /// Sums the absolute component differences (the L1 distance). For {1,2} and {3,0} the terms
        /// are 2 and 2, giving 4.
        /// </summary>
        public double AbsoluteDistance(double[] vector1, double[] vector2)
        {
            double returnValue = 0;
            // Unequal lengths return 0, the same value as two identical vectors, so the result
            // alone cannot tell those two cases apart.
            if (vector1.Length != vector2.Length)
                return (returnValue);
            for (int a = 0; a < vector1.Length; a++)
            {
                returnValue = returnValue + Math.Abs(vector1[a] - vector2[a]);
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// Square root of the summed squared differences; for {1,2} and {3,0} that is sqrt(4+4),
        /// about 2.83. Unequal lengths again return 0.
        /// </summary>
        public double EuclideanDistance(double[] vector1, double[] vector2)
        {
            double returnValue = 0;
            if (vector1.Length != vector2.Length)
                return (returnValue);
            for (int a = 0; a < vector1.Length; a++)
            {
                returnValue = returnValue + (vector1[a] - vector2[a]) * (vector1[a] - vector2[a]);
            }
            returnValue = Math.Sqrt(returnValue);
            return (returnValue);
        }//end sub
        /// <summary>
        /// Exponentially weighted mean: each step keeps decayFactor of the previous mean and adds
        /// (1 - decayFactor) of the new value, so a decayFactor near 1 reacts slowly and one near 0
        /// tracks the latest value. For {1,3} with decayFactor 0.5 the mean goes 1, then 0.5*3 +
        /// 0.5*1 = 2. An empty array returns 0.
        /// </summary>
        public double EWMAMean(double[] values, double decayFactor)
        {
            double mean = 0;
            // Seeding with the first value makes the loop's first pass reproduce values[0] for any
            // decayFactor, so the start carries no pull toward zero.
            if (values.Length > 0)
                mean = values[0];//alternatively wrap stuff inside an if(a>0)...
            for (int a = 0; a < values.Length; a++)
            {
                mean = (1 - decayFactor) * values[a] + decayFactor * mean;
            }
            return (mean);
        }//end sub
        /// <summary>
        /// Same recurrence as the one-dimensional overload, run down the rows of a single column;
        /// column must be a valid column index whenever there are rows.
        /// </summary>
        public double EWMAMean(double[,] values, double decayFactor, int column)
        {
            double mean = 0;
            if (values.GetLength(0) > 0)
                mean = values[0, column];//alternatively wrap stuff inside an if(a>0)...
            for (int a = 0; a < values.GetLength(0); a++)
            {
                mean = (1 - decayFactor) * values[a, column] + decayFactor * mean;
            }
            return (mean);
        }//end sub
        /// <summary>
        /// EWMA standard deviation.
        /// </summary>
        public double EWMAStandardDeviation(double[] values, double decayFactor)
        {
            double stdev = 0;
            double mean = 0;
            double variance = 0;
            if (values.Length > 0)
                mean = values[0];//alternatively wrap stuff inside an if(a>0)...
            for (int a = 0; a < values.Length; a++)
            {
                // Variance is updated with the deviation from the mean before that mean absorbs
                // values[a]; swapping the two lines would measure each value against a mean that
                // already contains it. With {1,3} and decayFactor 0.5: step 0 gives variance 0,
                // step 1 gives 0.5*(3-1)^2 + 0.5*0 = 2, so the result is sqrt(2), about 1.41.
                variance = (1 - decayFactor) * (values[a] - mean) * (values[a] - mean) + decayFactor * variance;
                mean = (1 - decayFactor) * values[a] + decayFactor * mean;
            }
            stdev = Math.Sqrt(variance);
            return (stdev);
        }//end sub
        /// <summary>
        /// Column form of the EWMA deviation with the same order: variance from the pre-update
        /// mean, then the mean update.
        /// </summary>
        public double EWMAStandardDeviation(double[,] values, double decayFactor, int column)
        {
            double stdev = 0;
            double mean = 0;
            double variance = 0;
            if (values.GetLength(0) > 0)
                mean = values[0, column];//alternatively wrap stuff inside an if(a>0)...
            for (int a = 0; a < values.GetLength(0); a++)
            {
                variance = (1 - decayFactor) * (values[a, column] - mean) * (values[a, column] - mean) + decayFactor * variance;
                mean = (1 - decayFactor) * values[a, column] + decayFactor * mean;
            }
            stdev = Math.Sqrt(variance);
            return (stdev);
        }//end sub
        /// <summary>
        /// Returns the EWMA mean after each input, so element a equals what EWMAMean gives for
        /// values[0..a]; element 0 always equals values[0].
        /// </summary>
        public double[] EWMARunningMean(double[] values, double decayFactor)
        {
            double[] returnArr = new double[values.Length];
            double mean = 0;
            if (values.Length > 0)
                mean = values[0];//alternatively wrap stuff inside an if(a>0)...
            for (int a = 0; a < values.Length; a++)
            {
                mean = (1 - decayFactor) * values[a] + decayFactor * mean;
                //a: takes the latest input value with weight "(1-decayFactor)" and decays the previous means with the decayFactor
                returnArr[a] = mean;//EWMA running mean
            }
            return (returnArr);
        }//end sub
        /// <summary>
        /// Processes every column independently, each with its own mean seeded from that column's
        /// first row; the output has the input's shape.
        /// </summary>
        public double[,] EWMARunningMean(double[,] values, double decayFactor)
        {
            double[,] returnArr = new double[values.GetLength(0), values.GetLength(1)];
            for (int c = 0; c < values.GetLength(1); c++)
            {
                // No row-count check precedes this read, so the input is expected to have at least
                // one row whenever it has columns.
                double mean = values[0, c];
                for (int a = 0; a < values.GetLength(0); a++)
                {
                    mean = (1 - decayFactor) * values[a, c] + decayFactor * mean;
                    //a: takes the latest input value with weight "(1-decayFactor)" and decays the previous means with the decayFactor
                    returnArr[a, c] = mean;//EWMA running mean
                }
            }
            return (returnArr);
        }//end sub
        /// <summary>
        /// Single-column running form; element a equals EWMAMean over rows 0..a of that column.
        /// </summary>
        public double[] EWMARunningMean(double[,] values, double decayFactor, int column)
        {
            double[] returnArr = new double[values.GetLength(0)];
            double mean = 0;
            if (values.GetLength(0) > 0)
                mean = values[0, column];//alternatively wrap stuff inside an if(a>0)...
            for (int a = 0; a < values.GetLength(0); a++)
            {
                mean = (1 - decayFactor) * values[a, column] + decayFactor * mean;
                //a: takes the latest input value with weight "(1-decayFactor)" and decays the previous means with the decayFactor
                returnArr[a] = mean;//EWMA running mean
            }
            return (returnArr);
        }//end sub
        /// <summary>
        /// Running EWMA deviation; element 0 is always 0 because the seed mean equals the first
        /// value and the starting variance is 0. For {1,3} with decayFactor 0.5 the output is {0,
        /// 1.41}.
        /// </summary>
        public double[] EWMARunningStandardDeviation(double[] values, double decayFactor)
        {
            double[] returnArr = new double[values.Length];
            double mean = 0;
            double variance = 0;
            if (values.Length > 0)
                mean = values[0];//alternatively wrap stuff inside an if(a>0)...
            for (int a = 0; a < values.Length; a++)
            {
                variance = (1 - decayFactor) * (values[a] - mean) * (values[a] - mean) + decayFactor * variance;
                mean = (1 - decayFactor) * values[a] + decayFactor * mean;
                returnArr[a] = Math.Sqrt(variance);
            }
            return (returnArr);
        }//end sub
        /// <summary>
        /// Each column gets a fresh mean and variance, seeded from its first row, so columns never
        /// influence each other.
        /// </summary>
        public double[,] EWMARunningStandardDeviation(double[,] values, double decayFactor)
        {
            double[,] returnArr = new double[values.GetLength(0), values.GetLength(1)];
            for (int b = 0; b < values.GetLength(1); b++)
            {
                double mean = values[0, b];
                double variance = 0;
                for (int a = 0; a < values.GetLength(0); a++)
                {
                    variance = (1 - decayFactor) * (values[a, b] - mean) * (values[a, b] - mean) + decayFactor * variance;
                    mean = (1 - decayFactor) * values[a, b] + decayFactor * mean;
                    returnArr[a, b] = Math.Sqrt(variance);
                }
            }
            return (returnArr);
        }//end sub
        /// <summary>
        /// Single-column running deviation with the same variance-then-mean order.
        /// </summary>
        public double[] EWMARunningStandardDeviation(double[,] values, double decayFactor, int column)
        {
            double[] returnArr = new double[values.GetLength(0)];
            double mean = 0;
            double variance = 0;
            if (values.GetLength(0) > 0)
                mean = values[0, column];//alternatively wrap stuff inside an if(a>0)...
            for (int a = 0; a < values.GetLength(0); a++)
            {
                variance = (1 - decayFactor) * (values[a, column] - mean) * (values[a, column] - mean) + decayFactor * variance;
                mean = (1 - decayFactor) * values[a, column] + decayFactor * mean;
                returnArr[a] = Math.Sqrt(variance);
            }
            return (returnArr);
        }//end sub
        /// <summary>
        /// Estimates each requested quantile (a fraction in [0,1]) by linear interpolation between
        /// neighbouring sorted values; one result per requested fraction, in the order asked.
        /// </summary>
        public double[] EmpiricalQuantiles(double[] values, double[] quantilesAsFractionsInZeroOneInterval)
        {
            // Takes the range 0..Length-1 through GetSubArray and passes it to QuickSort; the
            // lookups below assume copyVals is in ascending order.
            double[] copyVals = GetSubArray(values, 0, values.Length - 1);
            QuickSort(copyVals);
            double[] emperical = new double[quantilesAsFractionsInZeroOneInterval.Length];
            for (int a = 0; a < quantilesAsFractionsInZeroOneInterval.Length; a++)
            {
                // Splits the position q*n into a whole part (inOrderValue) and a fraction
                // (minVal0). For sorted {10,20,30,40} and q = 0.6, q*n = 2.4, so inOrderValue is 2
                // and minVal0 is 0.4.
                int inOrderValue = (int)Math.Floor(quantilesAsFractionsInZeroOneInterval[a] * values.Length);
                double minVal0 = ((quantilesAsFractionsInZeroOneInterval[a] * values.Length) - inOrderValue);
                // Interpolates between sorted elements inOrderValue-1 and inOrderValue: the
                // example gives 0.6*20 + 0.4*30 = 24, and q = 0.5 (position 2.0) gives exactly 20.
                // Positions below 1 fall to the else branch and return the smallest value, e.g. q
                // = 0.1 gives 0.4 and returns 10.
                if (inOrderValue > 0)
                {
                    // Only q*n of n or more, i.e. q of 1 or above, lands here; it returns the
                    // largest value instead of reading past the end.
                    if (inOrderValue > copyVals.Length - 1)
                    {
                        if (copyVals.Length > 0)
                            emperical[a] = (copyVals[copyVals.Length - 1]);
                    }
                    else
                        emperical[a] = (1 - minVal0) * copyVals[inOrderValue - 1] + minVal0 * copyVals[inOrderValue];
                }
                else
                    if (copyVals.Length > 0)
                        emperical[a] = (copyVals[inOrderValue]);
            }
            return (emperical);
        }//end sub
        /// <summary>
        /// Arithmetic mean of any collection of doubles; double[] also binds here. An empty
        /// collection returns 0 instead of dividing by zero.
        /// </summary>
        public double Mean(System.Collections.Generic.ICollection<double> values)
        {
            double returnValue = 0;
            foreach (double value in values)
            {
                double elem = value;
                returnValue = returnValue + elem;
            }
            if (values.Count > 0)
                returnValue = returnValue / values.Count;
            return (returnValue);
        }//end sub
        /// <summary>
        /// Mean of one column across all rows; zero rows return 0.
        /// </summary>
        public double Mean(double[,] values, int column)
        {
            double returnValue = 0;
            for (int a = 0; a < values.GetLength(0); a++)
            {
                double elem = values[a, column];
                returnValue = returnValue + elem;
            }
            if (values.GetLength(0) > 0)
                returnValue = returnValue / values.GetLength(0);
            return (returnValue);
        }//end sub
        public double Mean(double[] values, int startingIndex, int endIndex)
        {
            //this function returns the partial arithmetic mean defined by the input start and
            //end point indices passed to the function; all indices are translated and truncated
            //to lie in the interval [0,values.length-1]
            double returnValue = 0;
            int start = Math.Max(startingIndex, 0);
            int end = Math.Min(endIndex, values.Length - 1);
            for (int a = start; a <= end; a++)
            {
                returnValue = returnValue + values[a];
            }
            // When the clamped range is empty, e.g. startingIndex 4 and endIndex 2, the count is
            // not positive, nothing was summed and 0 is returned. For {2,4,6} with indices -1 and
            // 9 the range clamps to 0..2 and the mean is 4.
            if ((end - start + 1) > 0)
                returnValue = returnValue / (end - start + 1);
            return (returnValue);
        }//end sub
        public double Mean(double[,] values, int column, int startingIndex, int endIndex)
        {
            //this function returns the partial arithmetic mean defined by the input start and
            //end point indices passed to the function; all indices are translated and truncated
            //to lie in the interval [0,values.length-1]
            double returnValue = 0;
            int start = Math.Max(startingIndex, 0);
            int end = Math.Min(endIndex, values.GetLength(0) - 1);
            for (int a = start; a <= end; a++)
            {
                returnValue = returnValue + values[a, column];
            }
            // Only the row range is clamped; column is used as given.
            if ((end - start + 1) > 0)
                returnValue = returnValue / (end - start + 1);
            return (returnValue);
        }//end sub
        /// <summary>
        /// Smallest element; an empty array returns 0, which looks the same as a genuine minimum of
        /// 0.
        /// </summary>
        public double Min(double[] vector)
        {
            double returnValue = 0;
            if (vector.Length == 0)
                return (returnValue);
            returnValue = vector[0];
            // Runs to Length-2 and compares element a+1, so index 0, already taken as the start,
            // is not compared with itself.
            for (int a = 0; a < vector.Length - 1; a++)
            {
                if (vector[a + 1] < returnValue)
                    returnValue = vector[a + 1];
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// Column minimum over all rows using the same scheme; zero rows return 0.
        /// </summary>
        public double Min(double[,] vector, int column)
        {
            double returnValue = 0;
            if (vector.GetLength(0) == 0)
                return (returnValue);
            returnValue = vector[0, column];
            for (int a = 0; a < vector.GetLength(0) - 1; a++)
            {
                if (vector[a + 1, column] < returnValue)
                    returnValue = vector[a + 1, column];
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// Largest element, mirroring Min; empty input returns 0.
        /// </summary>
        public double Max(double[] vector)
        {
            double returnValue = 0;
            if (vector.Length == 0)
                return (returnValue);
            returnValue = vector[0];
            for (int a = 0; a < vector.Length - 1; a++)
            {
                if (vector[a + 1] > returnValue)
                    returnValue = vector[a + 1];
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// Column maximum over all rows; zero rows return 0.
        /// </summary>
        public double Max(double[,] vector, int column)
        {
            double returnValue = 0;
            if (vector.GetLength(0) == 0)
                return (returnValue);
            returnValue = vector[0, column];
            for (int a = 0; a < vector.GetLength(0) - 1; a++)
            {
                if (vector[a + 1, column] > returnValue)
                    returnValue = vector[a + 1, column];
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// Sum of value times weight divided by the weight total; {2,4} with weights {1,3} gives (2
        /// + 12) / 4 = 3.5. The loop runs over values, so absoluteWeights needs at least as many
        /// entries.
        /// </summary>
        public double WeightedMean(double[] values, double[] absoluteWeights)
        {
            double returnValue = 0;
            double weightSum = 0;
            for (int a = 0; a < values.Length; a++)
            {
                returnValue = returnValue + (values[a] * absoluteWeights[a]);//weightedSum
                weightSum = weightSum + absoluteWeights[a];
            }
            // When the weights sum to zero or less, the undivided weighted sum is returned.
            if (weightSum > 0)
                returnValue = returnValue / weightSum;
            return (returnValue);
        }//end sub
        /// <summary>
        /// Sorts a separate copy, so the caller's array keeps its original order.
        /// </summary>
        public double Median(double[] values)
        {
            if (values.Length > 0)
            {
                double[] newVals = new double[values.Length];
                values.CopyTo(newVals, 0);
                Array.Sort(newVals);
                // Integer division picks the upper of the two middle elements for even lengths:
                // {1,2,3,4} gives index 2 and returns 3 rather than 2.5; odd lengths get the true
                // middle.
                int middle = values.Length / 2;
                return (newVals[middle]);
            }
            else
                return (0);
        }//end sub
        /// <summary>
        /// Simple moving average over the last points values, one output per input. The first
        /// points outputs are cumulative averages of everything seen so far, so there is no empty
        /// warm-up region. For {2,4,6,8} with points 2 the output is {2,3,5,7}.
        /// </summary>
        public double[] MovingAverage(double[] values, int points)
        {
            double[] returnArr = new double[values.Length];
            if (values.Length == 0)
                return (returnArr);//return empty array..
            double prev = values[0];
            returnArr[0] = prev;
            // Caps the window at the array length so the index a+1-points below stays in range
            // when points exceeds the data.
            points = Math.Min(values.Length, points);
            // Warm-up: turns the average of a+1 values into the average of a+2 by reweighting,
            // e.g. 2*1/2 + 4/2 = 3. The += adds to a slot that still holds 0.
            for (int a = 0; a < (points - 1); a++)
            {
                returnArr[a + 1] += returnArr[a] * (a + 1) / (a + 2) + values[a + 1] / (a + 2);
            }
            // Full window: adds the entering value and drops the leaving one, each divided by
            // points, e.g. 3 + (6-2)/2 = 5. The sum is rolled forward, so rounding error carries
            // along the array.
            for (int a = points - 1; a < (values.Length - 1); a++)
            {
                returnArr[a + 1] += returnArr[a] + (values[a + 1] - values[a + 1 - points]) / points;
            }
            return(returnArr);
        }//end sub
        /// <summary>
        /// Signed sum of the differences, so positive and negative gaps cancel; it equals
        /// RelativeUpperDistance minus RelativeLowerDistance for the same inputs.
        /// </summary>
        public double RelativeDistance(double[] vector1, double[] vector2)
        {
            double returnValue = 0;
            if (vector1.Length != vector2.Length)
                return (returnValue);
            for (int a = 0; a < vector1.Length; a++)
            {
                returnValue = returnValue + (vector1[a] - vector2[a]);
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// Sums only the positions where upperVector exceeds lowerVector; {3,1} against {1,2} gives
        /// 2.
        /// </summary>
        public double RelativeUpperDistance(double[] upperVector, double[] lowerVector)
        {
            double returnValue = 0;
            if (upperVector.Length != lowerVector.Length)
                return (returnValue);
            for (int a = 0; a < upperVector.Length; a++)
            {
                double temp = upperVector[a] - lowerVector[a];
                if (temp > 0)
                {
                    returnValue = returnValue + temp;
                }
            }
            return (returnValue);
        }
        /// <summary>
        /// Sums the size of the positions where upperVector falls below lowerVector; {3,1} against
        /// {1,2} gives 1. Added to RelativeUpperDistance it yields AbsoluteDistance.
        /// </summary>
        public double RelativeLowerDistance(double[] upperVector, double[] lowerVector)
        {
            double returnValue = 0;
            if (upperVector.Length != lowerVector.Length)
                return (returnValue);
            for (int a = 0; a < upperVector.Length; a++)
            {
                double temp = upperVector[a] - lowerVector[a];
                if (temp < 0)
                {
                    returnValue = returnValue - temp;
                }
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// Net change from first to last element divided by the total path length (the sum
        /// VectorPathLength computes), giving a value in [-1, 1]: plus or minus 1 for a one-way
        /// move and near 0 for choppy data. For {1,3,2}: net 1, path 2 + 1 = 3, ratio about 0.33.
        /// </summary>
        public double RelativeToAbsoluteDistanceRatio(double[] vector)
        {
            double returnValue = 0;
            double relDist = 0;
            double absDist = 0;
            if (vector.Length == 0)
                return (returnValue);
            relDist = vector[vector.Length - 1] - vector[0];
            for (int a = 0; a < vector.Length - 1; a++)
            {
                absDist = absDist + Math.Abs(vector[a + 1] - vector[a]);
            }
            // A flat series or a single element has zero path length and returns 0.
            if (absDist > 0)
            {
                returnValue = relDist / absDist;
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// Math.Round without a MidpointRounding argument rounds halves to even, so 2.5 with 0
        /// digits becomes 2. The input array is left unchanged.
        /// </summary>
        public double[] Round(double[] vector, int digits)
        {
            double[] returnArr = new double[vector.Length];
            for (int a = 0; a < vector.Length; a++)
            {
                returnArr[a] = Math.Round(vector[a], digits);
            }
            return (returnArr);
        }//end sub
        public double RoundToNearestInteger(double number)
        {
            double integerValue = Math.Floor(number);
            // Halves round upward whatever the sign: 2.5 floors to 2 with fraction 0.5 and returns
            // 3; -2.5 floors to -3 with fraction 0.5 and returns -2. This differs from the
            // half-to-even rule in Round.
            if ((number - integerValue) < 0.5f)
                return (integerValue);
            else
                return (integerValue + 1);
        }//end sub
        public double[] RunningMax(double[] vector)
        {
            //returns a vector containing the successive maximum values, starting from index 0
            double[] returnArr = new double[vector.Length];
            if (vector.Length == 0)
                return (returnArr);
            returnArr[0] = vector[0];
            // Each slot inherits the previous maximum and is only raised by a larger value, so the
            // output never decreases: {3,1,4,2} gives {3,3,4,4}.
            for (int a = 0; a < vector.Length - 1; a++)
            {
                returnArr[a + 1] = returnArr[a];
                if (vector[a + 1] > returnArr[a])
                    returnArr[a + 1] = vector[a + 1];
            }
            return (returnArr);
        }//end sub
        public double[] RunningMin(double[] vector)
        {
            //returns a vector containing the successive minimum values, starting from index 0
            double[] returnArr = new double[vector.Length];
            if (vector.Length == 0)
                return (returnArr);
            returnArr[0] = vector[0];
            // Same scheme downward, so the output never increases: {3,1,4,2} gives {3,1,1,1}.
            for (int a = 0; a < vector.Length - 1; a++)
            {
                returnArr[a + 1] = returnArr[a];
                if (vector[a + 1] < returnArr[a])
                    returnArr[a + 1] = vector[a + 1];
            }
            return (returnArr);
        }//end sub
        /// <summary>
        /// Spread between running max and running min at each index; {3,1,4,2} gives {0,2,3,3}. It
        /// starts at 0 and never decreases.
        /// </summary>
        public double[] RunningRange(double[] vector)
        {
            double[] range = new double[vector.Length];
            double[] runMin = RunningMin(vector);
            double[] runMax = RunningMax(vector);
            for (int a = 0; a < vector.Length; a++)
            {
                range[a] = runMax[a] - runMin[a];
            }
            return (range);
        }//end sub
        /// <summary>
        /// Cumulative sum; element a is the total of vector[0..a], so {1,2,3,4} gives {1,3,6,10}.
        /// </summary>
        public double[] RunningSum(double[] vector)
        {
            if (vector.Length == 0)
                return (new double[0]);
            double[] returnArr = new double[vector.Length];
            returnArr[0] = vector[0];
            for (int a = 1; a < vector.Length; a++)
            {
                returnArr[a] = returnArr[a - 1] + vector[a];
            }
            return (returnArr);
        }//end sub
        /// <summary>
        /// Sum over a trailing window of pointsUsed elements; until the window fills, the partial
        /// cumulative sum is returned.
        /// </summary>
        public double[] RunningSum(double[] vector, int pointsUsed)
        {
            if (vector.Length == 0)
                return (new double[0]);
            double[] returnArr = new double[vector.Length];
            returnArr[0] = vector[0];
            pointsUsed = Math.Min(pointsUsed, vector.Length);
            for (int a = 1; a < pointsUsed; a++)
            {
                returnArr[a] = returnArr[a - 1] + vector[a];
            }
            // Slides the window by adding the new element and subtracting the one that left;
            // {1,2,3,4} with pointsUsed 2 gives {1,3,5,7}.
            for (int a = pointsUsed; a < vector.Length; a++)
            {
                returnArr[a] = returnArr[a - 1] + vector[a] - vector[a - pointsUsed];
            }
            return (returnArr);
        }//end sub
        /// <summary>
        /// Largest minus smallest element; an empty array gives 0 - 0 = 0. IndicesOfTopsAndBottoms2
        /// applies this to slices to test for threshold crossings.
        /// </summary>
        public double Range(double[] vector)
        {
            double rangeVal = Max(vector) - Min(vector);
            return (rangeVal);
        }//end sub
        /// <summary>
        /// Sample standard deviation, dividing by n-1. Mean(values) binds to the ICollection
        /// overload. {2,4,6} has mean 4, squared deviations 4+0+4 = 8, variance 8/2 = 4 and
        /// deviation 2.
        /// </summary>
        public double StandardDeviation(double[] values)
        {
            double stdev = 0;
            double variance = 0;
            double mean = 0;
            mean = Mean(values);
            for (int a = 0; a < values.Length; a++)
            {
                double elem = values[a];
                variance = variance + (elem - mean) * (elem - mean);
            }
            // For a single element the division is skipped; the squared sum is then 0, so 0 is
            // returned.
            if (values.Length - 1 > 0)
                variance = variance / (values.Length - 1);
            stdev = Math.Sqrt(variance);
            return (stdev);
        }//end sub
        /// <summary>
        /// Sample deviation of one column over all rows, using the column Mean overload.
        /// </summary>
        public double StandardDeviation(double[,] values, int column)
        {
            double stdev = 0;
            double variance = 0;
            double mean = 0;
            mean = Mean(values, column);
            for (int a = 0; a < values.GetLength(0); a++)
            {
                double elem = values[a, column];
                variance = variance + (elem - mean) * (elem - mean);
            }
            if (values.GetLength(0) - 1 > 0)
                variance = variance / (values.GetLength(0) - 1);
            stdev = Math.Sqrt(variance);
            return (stdev);
        }//end sub
        /// <summary>
        /// Same computation as StandardDeviation without the square root; {2,4,6} gives 4.
        /// </summary>
        public double Variance(double[] values)
        {
            double variance = 0;
            double mean = 0;
            mean = Mean(values);
            for (int a = 0; a < values.Length; a++)
            {
                double elem = values[a];
                variance = variance + (elem - mean) * (elem - mean);
            }
            if (values.Length - 1 > 0)
                variance = variance / (values.Length - 1);
            return (variance);
        }//end sub
        /// <summary>
        /// Total distance travelled, the sum of absolute steps between neighbours; {1,3,2} gives 3.
        /// Fewer than two elements return 0.
        /// </summary>
        public double VectorPathLength(double[] vector)
        {
            double returnValue = 0;
            for (int a = 1; a < vector.Length; a++)
            {
                returnValue = returnValue + Math.Abs(vector[a] - vector[a - 1]);
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// Counts decimal places by scaling by powers of ten until no fraction remains. For 1.25m:
        /// 1.25 % 1 is nonzero, so the count starts at 1; 12.5 still has a fraction, so factor
        /// becomes 100 and the count 2; 125 is whole, so 2 is returned. Whole numbers return 0, and
        /// trailing zeros as in 1.50m are not counted because the remainder test works on the
        /// value.
        /// </summary>
        public static int GetDecimalPlaces(decimal decimalNumber)
        {
            int decimalPlaces = 0;

            // Decimal multiplication throws OverflowException past the decimal range; the empty
            // catch ends the count there and returns the places counted so far.
            try
            {
                decimal factor = 10.0m;
                if (decimalNumber % 1 != 0.0m)
                {
                    decimalPlaces = 1;
                    while ((decimalNumber * factor) % 1 != 0.0m)
                    {
                        factor *= 10.0m;
                        decimalPlaces += 1;
                    }
                }
            }
            catch
            {}
            return decimalPlaces;
        }//end sub
        /// <summary>
        /// Counts the characters after the decimal mark in a number's text, accepting either '.' or
        /// ','. Unlike GetDecimalPlaces it counts trailing zeros, so "12.50" gives 2; text with no
        /// separator gives 0.
        /// </summary>
        public static int GetDecimalLength(string valueString)
        {
            int decimalPlaces = 0;
            if ((valueString.Contains(".")) || (valueString.Contains(",")))
            {
                char[] seps = new char[] { '.' , ','};
                string[] valStrArray = valueString.Split(seps);
                // The count is the length of the piece following the first separator.
                decimalPlaces = valStrArray[1].Length;
            }
            return (decimalPlaces);
        }//end sub

        /// <summary>
        /// Index of the largest element, 0 for empty input; for {5,1,5} it returns 2.
        /// </summary>
        public int IndexOfMax(double[] vector)
        {
            int returnValue = 0;
            double tempValue = 0;
            if (vector.Length == 0)
                return (returnValue);
            tempValue = vector[0];
            for (int a = 0; a < vector.Length - 1; a++)
            {
                if (vector[a + 1] >= tempValue)
                //in this case will the returned MAX value be the final occurence in case of multiple same-valued MAXs
                {
                    tempValue = vector[a + 1];
                    returnValue = a + 1;
                }
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// With firstOccurence true the strict &gt; keeps the earliest of equal maxima, so {5,1,5}
        /// gives 0; false defers to the last-occurrence overload.
        /// </summary>
        public int IndexOfMax(double[] vector, bool firstOccurence)
        {
            int returnValue = 0;
            double tempValue = 0;
            if (vector.Length == 0)
                return (returnValue);
            tempValue = vector[0];
            if (firstOccurence)
            {
                for (int a = 0; a < vector.Length - 1; a++)
                {
                    if (vector[a + 1] > tempValue)
                    {
                        tempValue = vector[a + 1];
                        returnValue = a + 1;
                    }
                }
            }
            else
                returnValue = IndexOfMax(vector);
            return (returnValue);
        }//end sub
        /// <summary>
        /// Index of the smallest element; &lt;= resolves ties to the last occurrence, so {1,3,1}
        /// gives 2. Empty input returns 0.
        /// </summary>
        public int IndexOfMin(double[] vector)
        {
            int returnValue = 0;
            double tempValue = 0;
            if (vector.Length == 0)
                return (returnValue);
            tempValue = vector[0];
            for (int a = 0; a < vector.Length - 1; a++)
            {
                if (vector[a + 1] <= tempValue)
                {
                    tempValue = vector[a + 1];
                    returnValue = a + 1;//to return the most recent element
                }
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// With firstOccurence true the strict &lt; keeps the earliest of equal minima, so {1,3,1}
        /// gives 0.
        /// </summary>
        public int IndexOfMin(double[] vector, bool firstOccurence)
        {
            int returnValue = 0;
            double tempValue = 0;
            if (vector.Length == 0)
                return (returnValue);
            tempValue = vector[0];
            if (firstOccurence)
            {
                for (int a = 0; a < vector.Length - 1; a++)
                {
                    if (vector[a + 1] < tempValue)
                    {
                        tempValue = vector[a + 1];
                        returnValue = a + 1;
                    }
                }
            }
            else
                returnValue = IndexOfMin(vector);
            return (returnValue);
        }//end sub

        /// <summary>
        /// Returns an array one shorter with a single maximum taken out; as IndexOfMax picks the
        /// last occurrence, {5,1,5} becomes {5,1}. Empty input returns an empty array.
        /// </summary>
        public double[] RemoveMax(double[] vector)
        {
            double[] returnValue = new double[0];
            if (vector.Length == 0)
                return (returnValue);
            int index = IndexOfMax(vector);
            returnValue = new double[vector.Length - 1];
            int elCounter = 0;
            for (int a = 0; a < vector.Length; a++)
            {
                if (a != index)
                {
                    returnValue[elCounter] = vector[a];
                    elCounter++;
                }
            }
            return (returnValue);
        }//end sub
        /// <summary>
        /// Takes out one minimum, the last of any equal minima: {1,3,1} becomes {1,3}.
        /// </summary>
        public double[] RemoveMin(double[] vector)
        {
            double[] returnValue = new double[0];
            if (vector.Length == 0)
                return (returnValue);
            int index = IndexOfMin(vector);
            returnValue = new double[vector.Length - 1];
            int elCounter = 0;
            for (int a = 0; a < vector.Length; a++)
            {
                if (a != index)
                {
                    returnValue[elCounter] = vector[a];
                    elCounter++;
                }
            }
            return (returnValue);
        }//end sub

        public int[] RunningIndexOfMax(double[] data, int lookBackPeriod)
        {
            //returns all time points for all running local maximums
            //e.g. for input 1,1,2,3,1,0,2 and lookbackperiod=2, will the returned sequence be 0,1,2,3,3,3,6
            //i.e. when there is a new maximum will the corresponding index be the output, if not will the last index corresponding to a new max (that has ~disappeared)
            int[] maxArr = new int[data.Length];
            int nextIndex = 0;
            for (int a = 0; a < data.Length; a++)
            {
                double maxVal = data[a];
                // The window start stays at 0 until a exceeds lookBackPeriod and is a -
                // lookBackPeriod afterwards, so each window covers at most lookBackPeriod+1
                // elements ending at a.
                if (a > lookBackPeriod)
                    nextIndex = a - lookBackPeriod;
                int outDex = a;
                // Scans backward from a and replaces only on a strictly larger value, so among
                // equal maxima in the window the most recent index wins.
                for (int b = a; b >= nextIndex; b--)
                {
                    if (data[b] > maxVal)
                    {
                        maxVal = data[b];
                        outDex = b;
                    }
                }
                maxArr[a] = outDex;
            }
            return (maxArr);
        }//end sub
        public int[] RunningIndexOfMin(double[] data, int lookBackPeriod)
        {
            //returns all time points for all running local Minimums
            //e.g. for input 1,1,2,3,1,0,2 and lookbackperiod=2, will the returned sequence be 0,1,1,1,4,5,5
            //i.e. when there is a new Minimum will the corresponding index be the output, if not will the last index corresponding to a new min (that has ~disappeared)
            int[] minArr = new int[data.Length];
            int nextIndex = 0;
            for (int a = 0; a < data.Length; a++)
            {
                double minVal = data[a];
                // Same window rule as RunningIndexOfMax: start at 0 until a exceeds
                // lookBackPeriod, then a - lookBackPeriod.
                if (a > lookBackPeriod)
                    nextIndex = a - lookBackPeriod;
                int outDex = a;
                // Strict < while scanning backward keeps the most recent of equal minima.
                for (int b = a; b >= nextIndex; b--)
                {
                    if (data[b] < minVal)
                    {
                        minVal = data[b];
                        outDex = b;
                    }
                }
                minArr[a] = outDex;
            }
            return (minArr);
        }//end sub

        public int[] IndicesOfTopsAndBottoms2(double[] vector, double threshold)
        {
            //Steps:
            //1.) start at the beginning and look forward until the threshold is crossed
            //2.) if the last scanned value (open[a]) is lower than the first open-value (=open[0]) then
            //3.) do: if the last value was lower than the start value then set the new max to the max from open[0] to open[a] (not inclusive)
            //         after that set the next lowest value as the start point for a new maximum (=a)

            bool isTop = false;
            // Non-generic list of boxed ints; every read casts back to int.
            System.Collections.ArrayList returnValue = new System.Collections.ArrayList();
            int maxIndex = 0;
            int minIndex = 0;
            if (vector.Length == 0) return (new int[0]);
            // Index 0 is always the first entry and anchors the rising-index checks before each
            // Add below.
            returnValue.Add(0);
            int start = 0;
            // Grows the slice 0..start until its range reaches threshold or start hits the last
            // index. The loop runs while Range < threshold, so a crossing here means range >=
            // threshold, unlike the > threshold tests in the other detectors.
            while ((start < vector.Length -1) && (Range(GetSubArray(vector,0,start)) < threshold))
            {
                start++;
            }
            // Classification is skipped only when the scan reached the end without the range
            // reaching threshold; the result is then just the two endpoints.
            if (!((start == vector.Length - 1) && (Range(GetSubArray(vector, 0, start)) < threshold)))
            {
                // A first swing that ends below its start means the series fell, so the highest
                // point of the slice is the first top and isTop is set; otherwise it rose and the
                // slice's lowest point is recorded as a bottom.
                if (vector[start] < vector[0])
                {
                    maxIndex = IndexOfMax(GetSubArray(vector, 0, start));
                    if ((int)returnValue[returnValue.Count-1]<maxIndex) returnValue.Add(maxIndex);
                    isTop = true; //set the current max
                }
                else//if the value was higher than the first (-> Max found)
                {
                    minIndex = IndexOfMin(GetSubArray(vector, 0, start));
                    if ((int)returnValue[returnValue.Count-1]<minIndex) returnValue.Add(minIndex);//set the current min
                }
            }

            // Each pass measures one new segment that begins where the previous one ended
            // (tempStart).
            while (start < vector.Length - 1)
            {
                int tempStart = start;
                // The start == tempStart term forces at least one step, so every segment has two
                // or more points and the outer loop always advances.
                while ((start < vector.Length-1) && ((start == tempStart) || (Range(GetSubArray(vector, tempStart, start)) < threshold)))
                {
                    start++;
                }

                // Same end-of-data guard as above, applied to the current segment.
                if (!((start == vector.Length - 1) && (Range(GetSubArray(vector, tempStart, start)) < threshold)))
                {
                    // After a top, a segment ending at or above its start has turned up, so its
                    // lowest point is the new bottom; IndexOfMin works on the slice, so tempStart
                    // is added back to get an index into vector.
                    if ((isTop) && (vector[start] >= vector[tempStart]))
                    {
                        minIndex = tempStart + IndexOfMin(GetSubArray(vector, tempStart, start));
                        if ((int)returnValue[returnValue.Count-1]<minIndex) returnValue.Add(minIndex);
                        isTop = false;
                    }
                    else
                    {
                        // After a bottom, a segment ending below its start has turned down and its
                        // highest point becomes the next top. A segment that keeps the current
                        // direction records nothing.
                        if ((!isTop) && (vector[start] < vector[tempStart]))
                        {
                            maxIndex = tempStart + IndexOfMax(GetSubArray(vector, tempStart, start));
                            if ((int)returnValue[returnValue.Count-1]<maxIndex) returnValue.Add(maxIndex);
                            isTop = true;
                        }
                    }
                }
            }
            // The last index is appended unless already recorded, so the result ends there.
            if ((int)returnValue[returnValue.Count - 1] < (vector.Length - 1))
                returnValue.Add(vector.Length - 1);
            int[] retArr = new int[returnValue.Count];
            for (int a = 0; a < returnValue.Count; a++)
            {
                retArr[a] = (int)returnValue[a];
            }
            return (retArr);
        }//end sub

        /// <summary>
        /// Backward swing detector: scans from the last element toward index 0, starting a new leg
        /// whenever the value range since the last reference point exceeds threshold, and records
        /// the extreme at each change of direction. Indices are collected newest first and reversed
        /// at the end, so the result rises from 0 to Length-1.
        /// </summary>
        public int[] IndicesOfTopsAndBottoms(double[] vector, double threshold)
        {
            int maxIndex = 0;
            int minIndex = 0;
            int returnIndex = 0;
            List<int> returnValue = new List<int>();
            if (vector.Length == 0) return (new int[0]);
            // The last index is the first entry; later entries are only added when strictly
            // smaller, which keeps the list free of repeats.
            returnValue.Add(vector.Length - 1);
            bool previousValueWasATop = false;
            bool currentValueIsATop = false;
            int trackedIndex = vector.Length-1;
            int maxOrMinChangeIndex = vector.Length-1;
            double vectorRange = 0;
            double tempMax = vector[trackedIndex];//alternatively Double.Negative/PositiveInfinity..
            double tempMin = vector[trackedIndex];

            // Phase one: steps backward from the end until the range first exceeds threshold.
            while (trackedIndex > 0)
            {
                trackedIndex = trackedIndex - 1;
                // The else-if updates at most one extreme per step, and a value equal to the
                // current max or min updates neither, so among equal extremes the later index is
                // kept.
                if (vector[trackedIndex] > tempMax)
                {
                    tempMax = vector[trackedIndex];
                    maxIndex = trackedIndex;
                }
                else if (vector[trackedIndex] < tempMin)
                {
                    tempMin = vector[trackedIndex];
                    minIndex = trackedIndex;
                }
                vectorRange = tempMax - tempMin;

                // The point that breaks the threshold counts as a top when it sits above the final
                // value, meaning the series fell toward the end; both direction flags start with
                // that verdict.
                if (vectorRange > threshold)
                {
                    //check if new range is a top
                    if (vector[trackedIndex] > vector[vector.Length - 1])
                    {
                        previousValueWasATop = true;
                        currentValueIsATop = true;
                    }
                    else
                    {
                        previousValueWasATop = false;
                        currentValueIsATop = false;
                    }
                    // The break point becomes the reference level: max and min restart from its
                    // value, while maxIndex and minIndex keep their previous values until a new
                    // extreme replaces them.
                    maxOrMinChangeIndex = trackedIndex;
                    tempMax = tempMin = vector[trackedIndex];
                    break;
                }
            }

            // Phase two continues backward from the break point down to index 0.
            while (trackedIndex > 0)
            {
                trackedIndex -= 1;
                if (vector[trackedIndex] > tempMax)
                {
                    tempMax = vector[trackedIndex];
                    maxIndex = trackedIndex;
                }
                else if (vector[trackedIndex] < tempMin)
                {
                    tempMin = vector[trackedIndex];
                    minIndex = trackedIndex;
                }
                vectorRange = tempMax - tempMin;

                // Reaching index 0 always ends the scan, whether or not the threshold was crossed
                // there.
                if ((vectorRange > threshold) || (trackedIndex == 0))
                {
                    // At index 0 the extreme of the unfinished leg is recorded: the max if the
                    // previous verdict was a top, otherwise the min.
                    if (trackedIndex == 0)
                    {
                        if (previousValueWasATop)
                            returnIndex = maxIndex;
                        else
                            returnIndex = minIndex;
                        if (returnIndex < returnValue[returnValue.Count - 1])
                            returnValue.Add(returnIndex);
                        break;
                    }
                    //check if new range is a top
                    if (vector[trackedIndex] > vector[maxOrMinChangeIndex])
                    {
                        currentValueIsATop = true;
                    }
                    else
                        currentValueIsATop = false;
                    // The break point, compared above with the previous reference point, becomes
                    // the new reference; tempMax and tempMin restart from its value.
                    maxOrMinChangeIndex = trackedIndex;
                    tempMax = tempMin = vector[trackedIndex];

                    // A change of direction closes a swing: if the new break point is a top the
                    // turning point between was a bottom, so minIndex is recorded; otherwise
                    // maxIndex. An unchanged direction records nothing.
                    if (currentValueIsATop != previousValueWasATop)
                    {
                        if (currentValueIsATop)
                        {
                            returnIndex = minIndex;
                        }
                        else
                        {
                            returnIndex = maxIndex;
                        }
                        // Only indices strictly earlier than the last entry are kept, so a
                        // maxIndex or minIndex carried over from an earlier leg cannot repeat or
                        // reorder entries.
                        if (returnIndex < returnValue[returnValue.Count - 1])
                            returnValue.Add(returnIndex);
                        previousValueWasATop = currentValueIsATop;
                    }
                }
            }
            // Index 0 is appended so the reversed result starts there.
            if (0 < returnValue[returnValue.Count - 1])
                returnValue.Add(0);

            int[] returnArr = new int[returnValue.Count];
            for (int a = 0; a < returnValue.Count; a++)
            {
                // Reversal turns the newest-first list into ascending order.
                returnArr[a] = returnValue[returnValue.Count - 1 - a];
            }

            return (returnArr);
        }//end sub

        /// <summary>
        /// Forward swing detector that also records each threshold-crossing point (the transition
        /// that confirmed a turn). The result is ascending, starting at 0 and ending at the last
        /// index. Extremes update on &gt;= and &lt;=, so among equal values the later index is
        /// kept.
        /// </summary>
        public int[] IndicesOfTopsAndBottomsWithTransitions(double[] vector, double threshold)
        {
            int maxIndex = 0;
            int minIndex = 0;
            int returnIndex = 0;
            List<int> returnValue = new List<int>();
            if (vector.Length == 0) return (new int[0]);
            returnValue.Add(0);
            bool previousValueWasATop = false;
            bool currentValueIsATop = false;
            int trackedIndex = 0;
            int maxOrMinChangeIndex = 0;
            double vectorRange = 0;
            double tempMax = vector[trackedIndex];//alternatively Double.Negative/PositiveInfinity..
            double tempMin = vector[trackedIndex];
            int lastElementIndex = vector.Length - 1;

            while (trackedIndex < lastElementIndex)
            {
                trackedIndex = trackedIndex + 1;
                if (vector[trackedIndex] >= tempMax)
                {
                    tempMax = vector[trackedIndex];
                    maxIndex = trackedIndex;
                }
                if (vector[trackedIndex] <= tempMin)
                {
                    tempMin = vector[trackedIndex];
                    minIndex = trackedIndex;
                }
                vectorRange = tempMax - tempMin;

                // The first crossing sets the initial direction: above vector[0] means the series
                // rose (flags true), otherwise it fell; the crossing index is recorded as the
                // first transition.
                if (vectorRange > threshold)
                {
                    //check if new range is a top
                    if (vector[trackedIndex] > vector[0])
                    {
                        previousValueWasATop = true;
                        currentValueIsATop = true;
                    }
                    else
                    {
                        previousValueWasATop = false;
                        currentValueIsATop = false;
                    }
                    maxOrMinChangeIndex = trackedIndex;
                    tempMax = tempMin = vector[trackedIndex];
                    returnValue.Add(trackedIndex);
                    break;
                }
            }

            // Phase two runs to the last element, restarting tempMax and tempMin at each crossing.
            while (trackedIndex < lastElementIndex)
            {
                trackedIndex += 1;
                if (vector[trackedIndex] >= tempMax)
                {
                    tempMax = vector[trackedIndex];
                    maxIndex = trackedIndex;
                }
                if (vector[trackedIndex] <= tempMin)
                {
                    tempMin = vector[trackedIndex];
                    minIndex = trackedIndex;
                }
                vectorRange = tempMax - tempMin;

                if ((vectorRange > threshold) || (trackedIndex == lastElementIndex))
                {
                    // At the last element the current leg's extreme (max after a rise, min after a
                    // fall) is recorded if it lies after the last entry.
                    if (trackedIndex == lastElementIndex)
                    {
                        if (previousValueWasATop)
                            returnIndex = maxIndex;
                        else
                            returnIndex = minIndex;
                        if (returnIndex > returnValue[returnValue.Count - 1])
                            returnValue.Add(returnIndex);
                        break;
                    }
                    // The crossing point is a top when it lies above the previous reference point.
                    if (vector[trackedIndex] > vector[maxOrMinChangeIndex])
                    {
                        currentValueIsATop = true;
                    }
                    else
                        currentValueIsATop = false;
                    maxOrMinChangeIndex = trackedIndex;
                    tempMax = tempMin = vector[trackedIndex];

                    // On a change of direction the turning point is the min if the new leg rises
                    // and the max if it falls.
                    if (currentValueIsATop != previousValueWasATop)
                    {
                        if (currentValueIsATop)
                        {
                            returnIndex = minIndex;
                        }
                        else
                        {
                            returnIndex = maxIndex;
                        }
                        // The turning point is added followed by its crossing index; if the
                        // turning point is not after the last entry, only the crossing index is
                        // added, provided it lies further on.
                        if (returnIndex > returnValue[returnValue.Count - 1])
                        {
                            returnValue.Add(returnIndex);
                            returnValue.Add(trackedIndex);
                        }
                        else
                            if (trackedIndex > returnValue[returnValue.Count - 1])
                                returnValue.Add(trackedIndex);
                        previousValueWasATop = currentValueIsATop;
                    }
                }
            }
            // Appends the last index when no entry has reached it.
            if (lastElementIndex > returnValue[returnValue.Count - 1])
                returnValue.Add(lastElementIndex);

            int[] returnArr = new int[returnValue.Count];
            for (int a = 0; a < returnValue.Count; a++)
            {
                returnArr[a] = returnValue[a];
            }

            return (returnArr);
        }//end sub

        /// <summary>
        /// Labelled form of IndicesOfTopsAndBottomsWithTransitions: the same scan, but each
        /// recorded index maps to "isTop", "isBottom" or "isTransition". Dictionary.Add throws on a
        /// repeated key, which is why each Add follows a comparison with the last recorded index.
        /// Empty input returns an empty dictionary.
        /// </summary>
        public Dictionary<int, string> IndicesAndTypesOfTopsAndBottomsWithTransitions(double[] vector, double threshold)
        {
            int maxIndex = 0;
            int minIndex = 0;
            int returnIndex = 0;
            string isTop = "isTop";
            string isBottom = "isBottom";
            string isTransition = "isTransition";
            string wokingIsTopValue = "";
            List<int> returnValue = new List<int>();
            Dictionary<int, string> returnDict = new Dictionary<int, string>();
            if (vector.Length == 0) return (returnDict);
            returnValue.Add(0);
            // Index 0 starts labelled a top and is relabelled a bottom below if the first swing
            // rises.
            returnDict.Add(0, isTop);
            bool previousValueWasATop = false;
            bool currentValueIsATop = false;
            int trackedIndex = 0;
            int maxOrMinChangeIndex = 0;
            double vectorRange = 0;
            double tempMax = vector[trackedIndex];//alternatively Double.Negative/PositiveInfinity..
            double tempMin = vector[trackedIndex];
            int lastElementIndex = vector.Length - 1;

            while (trackedIndex < lastElementIndex)
            {
                trackedIndex = trackedIndex + 1;
                if (vector[trackedIndex] >= tempMax)
                {
                    tempMax = vector[trackedIndex];
                    maxIndex = trackedIndex;
                }
                if (vector[trackedIndex] <= tempMin)
                {
                    tempMin = vector[trackedIndex];
                    minIndex = trackedIndex;
                }
                vectorRange = tempMax - tempMin;

                if (vectorRange > threshold)
                {
                    //check if new range is a top
                    if (vector[trackedIndex] > vector[0])
                    {
                        previousValueWasATop = true;
                        currentValueIsATop = true;
                        // A first crossing above the starting value means the series rose from
                        // index 0, so that start is a bottom.
                        returnDict[0] = isBottom;
                    }
                    else
                    {
                        previousValueWasATop = false;
                        currentValueIsATop = false;
                    }
                    maxOrMinChangeIndex = trackedIndex;
                    tempMax = tempMin = vector[trackedIndex];
                    returnValue.Add(trackedIndex);
                    returnDict.Add(trackedIndex, isTransition);
                    break;
                }
            }

            while (trackedIndex < lastElementIndex)
            {
                trackedIndex += 1;
                if (vector[trackedIndex] >= tempMax)
                {
                    tempMax = vector[trackedIndex];
                    maxIndex = trackedIndex;
                }
                if (vector[trackedIndex] <= tempMin)
                {
                    tempMin = vector[trackedIndex];
                    minIndex = trackedIndex;
                }
                vectorRange = tempMax - tempMin;

                if ((vectorRange > threshold) || (trackedIndex == lastElementIndex))
                {
                    if (trackedIndex == lastElementIndex)
                    {
                        // At the last element the leg's extreme is labelled top after a rise and
                        // bottom after a fall.
                        if (previousValueWasATop)
                        {
                            returnIndex = maxIndex;
                            wokingIsTopValue = isTop;
                        }
                        else
                        {
                            returnIndex = minIndex;
                            wokingIsTopValue = isBottom;
                        }
                        if (returnIndex > returnValue[returnValue.Count - 1])
                        {
                            returnValue.Add(returnIndex);
                            returnDict.Add(returnIndex, wokingIsTopValue);
                        }
                        break;
                    }
                    if (vector[trackedIndex] > vector[maxOrMinChangeIndex])
                    {
                        currentValueIsATop = true;
                    }
                    else
                        currentValueIsATop = false;
                    maxOrMinChangeIndex = trackedIndex;
                    tempMax = tempMin = vector[trackedIndex];

                    // On a direction change the turning point is labelled bottom when the new leg
                    // rises and top when it falls; the crossing index then follows as a
                    // transition.
                    if (currentValueIsATop != previousValueWasATop)
                    {
                        if (currentValueIsATop)
                        {
                            returnIndex = minIndex;
                            wokingIsTopValue = isBottom;
                        }
                        else
                        {
                            returnIndex = maxIndex;
                            wokingIsTopValue = isTop;
                        }
                        if (returnIndex > returnValue[returnValue.Count - 1])
                        {
                            returnValue.Add(returnIndex);
                            returnDict.Add(returnIndex, wokingIsTopValue);
                            returnValue.Add(trackedIndex);
                            returnDict.Add(trackedIndex, isTransition);
                        }
                        else
                            if (trackedIndex > returnValue[returnValue.Count - 1])
                        {
                            // When the turning point does not lie after the last entry, the
                            // crossing index is stored with the turning point's label instead of
                            // as a transition.
                            returnValue.Add(trackedIndex);
                            returnDict.Add(trackedIndex, wokingIsTopValue);
                        }
                        previousValueWasATop = currentValueIsATop;
                    }
                }
            }
            // The final index, if not yet present, is labelled top when its value is above that of
            // the last recorded index, otherwise bottom.
            if (lastElementIndex > returnValue[returnValue.Count - 1])
            {
                wokingIsTopValue = isBottom;
                if (vector[lastElementIndex] > vector[returnValue[returnValue.Count - 1]])
                    wokingIsTopValue = isTop;
                returnValue.Add(lastElementIndex);
                returnDict.Add(lastElementIndex, wokingIsTopValue);
            }

            return (returnDict);
        }//end sub

        /// <summary>
        /// Returns the next-to-last entry of the IndicesOfTopsAndBottoms2 result, the latest
        /// recorded index before the final one; with fewer than two entries it returns 0.
        /// </summary>
        public int IndexOfMostRecentExtreme2(double[] vector, double threshold)
        {
            int returnValue = 0;
            int[] indDex = IndicesOfTopsAndBottoms2(vector, threshold);
            if (indDex.Length > 1)
                returnValue = indDex[indDex.Length - 2];
            return (returnValue);
        }//end sub

        /// <summary>
        /// Follows the same backward steps as IndicesOfTopsAndBottoms but returns at the first
        /// change of direction instead of collecting every turn. If the threshold is never exceeded
        /// the result stays 0; if index 0 is reached first, the current leg's extreme is returned.
        /// </summary>
        public int IndexOfMostRecentExtreme(double[] vector, double threshold)
        {
            int returnValue = 0;
            int maxIndex = 0;
            int minIndex = 0;
            if (vector.Length == 0)
                return (returnValue);
            bool previousValueWasATop = false;
            bool currentValueIsATop = false;
            int trackedIndex = vector.Length - 1;
            int maxOrMinChangeIndex = vector.Length - 1;
            double vectorRange = 0;
            double tempMax = vector[trackedIndex];//alternatively Double.Negative/PositiveInfinity..
            double tempMin = vector[trackedIndex];

            while (trackedIndex > 0)
            {
                trackedIndex = trackedIndex - 1;
                if (vector[trackedIndex] > tempMax)
                {
                    tempMax = vector[trackedIndex];
                    maxIndex = trackedIndex;
                }
                else if (vector[trackedIndex] < tempMin)
                {
                    tempMin = vector[trackedIndex];
                    minIndex = trackedIndex;
                }
                vectorRange = tempMax - tempMin;

                if (vectorRange > threshold)
                {
                    //check if new range is a top
                    if (vector[trackedIndex] > vector[vector.Length - 1])
                    {
                        previousValueWasATop = true;
                        currentValueIsATop = true;
                    }
                    else
                    {
                        previousValueWasATop = false;
                        currentValueIsATop = false;
                    }
                    maxOrMinChangeIndex = trackedIndex;
                    tempMax = tempMin = vector[trackedIndex];
                    break;
                }
            }

            while (trackedIndex > 0)
            {
                trackedIndex -= 1;
                if (vector[trackedIndex] > tempMax)
                {
                    tempMax = vector[trackedIndex];
                    maxIndex = trackedIndex;
                }
                else if (vector[trackedIndex] < tempMin)
                {
                    tempMin = vector[trackedIndex];
                    minIndex = trackedIndex;
                }
                vectorRange = tempMax - tempMin;

                if ((vectorRange > threshold) || (trackedIndex == 0))
                {
                    if (trackedIndex == 0)
                    {
                        if (previousValueWasATop)
                            returnValue = maxIndex;
                        else
                            returnValue = minIndex;
                        break;
                    }
                    //check if new range is a top
                    if (vector[trackedIndex] > vector[maxOrMinChangeIndex])
                        currentValueIsATop = true;
                    else
                        currentValueIsATop = false;
                    maxOrMinChangeIndex = trackedIndex;
                    tempMax = tempMin = vector[trackedIndex];

                    // The first flip marks the most recent completed swing: minIndex when the new
                    // break point is a top, maxIndex when it is not, and the scan stops there.
                    if (currentValueIsATop != previousValueWasATop)
                    {
                        if (currentValueIsATop)
                        {
                            returnValue = minIndex;
                        }
                        else
                        {
                            returnValue = maxIndex;
                        }
                        break;
                    }
                }
            }

            return (returnValue);
        }//end sub

        public int IndexOfFirstThresholdCrossing(double[] vector, double threshold)
        {
            //determines the first time that the threshold is crossed (in the "tops and bottoms algorithm sense")
            int returnValue = 0;
            if (vector.Length == 0)
                return (returnValue);
            int trackedIndex = 0;
            double vectorRange = 0;
            double tempMax = vector[trackedIndex];//alternatively Double.Negative/PositiveInfinity..
            double tempMin = vector[trackedIndex];

            while (trackedIndex < vector.Length - 1)
            {
                trackedIndex = trackedIndex + 1;
                // The range is only rechecked when a new extreme is set, since only then can it
                // grow. For {5,6,3} with threshold 2: index 1 gives range 1, index 2 lowers the
                // min to 3 for a range of 3, which exceeds 2, so 2 is returned. A result of 0
                // means no crossing, as index 0 can never be one.
                if (vector[trackedIndex] > tempMax)
                {
                    tempMax = vector[trackedIndex];
                    vectorRange = tempMax - tempMin;
                    if (vectorRange > threshold)
                    {
                        returnValue = trackedIndex;
                        break;
                    }
                }
                else if (vector[trackedIndex] < tempMin)
                {
                    tempMin = vector[trackedIndex];
                    vectorRange = tempMax - tempMin;
                    if (vectorRange > threshold)
                    {
                        returnValue = trackedIndex;
                        break;
                    }
                }
            }
            return (returnValue);
        }//end sub
    }
    //end class
}
