/*
 * Reads strategy, statistics and open-high-low-close rows from tables in the Center database and
 * writes trade and extreme-value rows back, building each SQL statement as text and running it
 * through a fresh csQuery. Read methods first copy each column into parallel arrays sized to the
 * row count, then pack them into a double matrix with one row per record and times stored as OLE
 * Automation dates. Several dictionary and object-returning overloads call the matrix versions and
 * unpack that layout, so the column order of the matrices is a contract between them. The class
 * holds no fields, so the methods share no state and need no call order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using System.Linq;

using System.Timers;

using DataAccess;
using QLNet;
using DayCounter = QLNet.DayCounter;

namespace TradingRelated
{
    public partial class csDatabaseRelated:TradingRelated.csStatisticsMath
    {
        #region Constructor
        public csDatabaseRelated()
        {

        }
        #endregion Constructor

        #region SOME RUNS FOR STRATEGIES
        /// <summary>
        /// Returns one row per tblDummyTradeData record for the spread type and time window, as
        /// [time as OLE date, spread value, unwind 1/0, buy-wing-1 flag 1/0]; with no rows it
        /// returns a 0-by-4 matrix rather than null.
        /// </summary>
        public double[,] GetDummyTradeData(DateTime startOfData, DateTime endOfData, string spreadType)
        {
            // Replaced at the end in every case, so the initial empty matrix is never what the
            // caller receives.
            double[,] times_values_unwinds_buyWing1s = new double[0, 0];

            // Empty arrays, not null, so that the packing loop below runs zero times when the
            // query returns nothing.
            DateTime[] valueTimes = new DateTime[] { };
            double[] spreadValues = new double[] { };
            bool[] unwinds = new bool[] { };
            bool[] buyWing1s = new bool[] { };

            string sqlQuery = "SELECT ValueTime, SpreadValue, Unwind, BuyWing1 from tblDummyTradeData ";
            // A null spread type becomes an empty string, and each single quote is doubled so the
            // value stays inside the SQL literal, e.g. a'b becomes 'a''b'.
            sqlQuery = sqlQuery + " where SpreadType = '" + (spreadType ?? "").Replace("'", "''") + "'";
            // BETWEEN includes both ends, so records stamped exactly at the start or end time are
            // returned.
            sqlQuery = sqlQuery + " and ValueTime between '" + GetDatabaseDateTimeStringFromSystemDateTime(startOfData) + "'";
            sqlQuery = sqlQuery + " and '" + GetDatabaseDateTimeStringFromSystemDateTime(endOfData) + "'";

            // Sorting by TradeID groups each trade's records together; Unwind comes before
            // ValueTime, so the rows a trade stores with Unwind 0 precede those with Unwind 1,
            // each group in time order.
            sqlQuery = sqlQuery + "" + " order by TradeID, Unwind, ValueTime";


            csQuery q = new csQuery();
            DataSet ds = q.GenericQuery(sqlQuery, Database.Center);
            // A null DataSet, no table or zero rows all leave the arrays empty instead of failing.
            if (ds != null && ds.Tables.Count > 0 &&
               ds.Tables[0].Rows.Count > 0)
            {
                valueTimes = new DateTime[ds.Tables[0].Rows.Count];
                spreadValues = new double[ds.Tables[0].Rows.Count];
                unwinds = new bool[ds.Tables[0].Rows.Count];
                buyWing1s = new bool[ds.Tables[0].Rows.Count];

                // The arrays were sized to the row count, so i, advanced once per row, always
                // stays in range.
                int i = 0;
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // A null column is skipped and leaves the array default: DateTime.MinValue for
                    // the time, which ToOADate turns into 0, and 0 or false for the other columns.
                    if (!row.IsNull("ValueTime"))
                    {
                        valueTimes[i] = (DateTime)row["ValueTime"];
                    }
                    if (!row.IsNull("SpreadValue"))
                    {
                        // Values go through their text form and are trimmed before conversion, so
                        // padded text converts the same as unpadded text.
                        spreadValues[i] = Convert.ToDouble(row["SpreadValue"].ToString().Trim());
                    }
                    if (!row.IsNull("Unwind"))
                    {
                        // Convert.ToBoolean on a string accepts only Boolean text such as True or
                        // False, so the cell's text form must be one of those.
                        unwinds[i] = Convert.ToBoolean(row["Unwind"].ToString().Trim());
                    }
                    if (!row.IsNull("BuyWing1"))
                    {
                        buyWing1s[i] = Convert.ToBoolean(row["BuyWing1"].ToString().Trim());
                    }
                    i++;
                }

            }
            // Four columns in fixed order; callers index columns 0 to 3 by position, so reordering
            // these assignments changes what every caller reads.
            times_values_unwinds_buyWing1s = new double[valueTimes.Length, 4];
            for (int i = 0; i < valueTimes.Length; i++)
            {
                // OLE Automation dates keep the time in the same double matrix as the values;
                // DateTime.FromOADate reverses it.
                times_values_unwinds_buyWing1s[i, 0] = valueTimes[i].ToOADate();
                times_values_unwinds_buyWing1s[i, 1] = spreadValues[i];
                // Flags are stored as 1.0 and 0.0 so they fit the double matrix.
                times_values_unwinds_buyWing1s[i, 2] = unwinds[i] ? 1.0 : 0.0;
                times_values_unwinds_buyWing1s[i, 3] = buyWing1s[i] ? 1.0 : 0.0;
            }

            return times_values_unwinds_buyWing1s;
        }
        /// <summary>
        /// Same as the four-column overload, but also filters on Parameter1 and adds five columns:
        /// [4] TradeID, [5] InitialRisk, [6] TickSize, [7] WorstValueBeforeBest, [8] BestValue,
        /// giving a nine-column matrix.
        /// </summary>
        public double[,] GetDummyTradeData(DateTime startOfData, DateTime endOfData, string spreadType
                                            , double parameter1)
        {
            double[,] times_values_unwinds_buyWing1s = new double[0, 0];

            DateTime[] valueTimes = new DateTime[] { };
            double[] spreadValues = new double[] { };
            bool[] unwinds = new bool[] { };
            bool[] buyWing1s = new bool[] { };

            double[] tradeIDs = new double[] { };
            double[] initialRisks = new double[] { };
            double[] tickSizes = new double[] { };
            double[] worstValueBeforeBests = new double[] { };
            double[] bestValues = new double[] { };

            string sqlQuery = "SELECT ValueTime, SpreadValue, Unwind, BuyWing1, TradeID, InitialRisk, TickSize, WorstValueBeforeBest, BestValue from tblDummyTradeData ";
            sqlQuery = sqlQuery + " where SpreadType = '" + (spreadType ?? "").Replace("'", "''") + "'";
            sqlQuery = sqlQuery + " and ValueTime between '" + GetDatabaseDateTimeStringFromSystemDateTime(startOfData) + "'";
            sqlQuery = sqlQuery + " and '" + GetDatabaseDateTimeStringFromSystemDateTime(endOfData) + "'";
            // The number is compared as quoted text built with ToString, e.g. 0.5 becomes '0.5',
            // so the match depends on the stored value converting to the same text.
            sqlQuery = sqlQuery + " and Parameter1 = '" + parameter1.ToString() + "'";
            sqlQuery = sqlQuery + "" + " order by TradeID, Unwind, ValueTime";


            csQuery q = new csQuery();
            DataSet ds = q.GenericQuery(sqlQuery, Database.Center);
            if (ds != null && ds.Tables.Count > 0 &&
               ds.Tables[0].Rows.Count > 0)
            {
                valueTimes = new DateTime[ds.Tables[0].Rows.Count];
                spreadValues = new double[ds.Tables[0].Rows.Count];
                unwinds = new bool[ds.Tables[0].Rows.Count];
                buyWing1s = new bool[ds.Tables[0].Rows.Count];

                tradeIDs = new double[ds.Tables[0].Rows.Count];
                initialRisks = new double[ds.Tables[0].Rows.Count];
                tickSizes = new double[ds.Tables[0].Rows.Count];
                worstValueBeforeBests = new double[ds.Tables[0].Rows.Count];
                bestValues = new double[ds.Tables[0].Rows.Count];


                int i = 0;
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (!row.IsNull("ValueTime"))
                    {
                        valueTimes[i] = (DateTime)row["ValueTime"];
                    }
                    if (!row.IsNull("SpreadValue"))
                    {
                        spreadValues[i] = Convert.ToDouble(row["SpreadValue"].ToString().Trim());
                    }
                    if (!row.IsNull("Unwind"))
                    {
                        unwinds[i] = Convert.ToBoolean(row["Unwind"].ToString().Trim());
                    }
                    if (!row.IsNull("BuyWing1"))
                    {
                        buyWing1s[i] = Convert.ToBoolean(row["BuyWing1"].ToString().Trim());
                    }


                    if (!row.IsNull("TradeID"))
                    {
                        tradeIDs[i] = Convert.ToDouble(row["TradeID"].ToString().Trim());
                    }
                    if (!row.IsNull("InitialRisk"))
                    {
                        initialRisks[i] = Convert.ToDouble(row["InitialRisk"].ToString().Trim());
                    }
                    if (!row.IsNull("TickSize"))
                    {
                        tickSizes[i] = Convert.ToDouble(row["TickSize"].ToString().Trim());
                    }
                    if (!row.IsNull("WorstValueBeforeBest"))
                    {
                        worstValueBeforeBests[i] = Convert.ToDouble(row["WorstValueBeforeBest"].ToString().Trim());
                    }
                    if (!row.IsNull("BestValue"))
                    {
                        bestValues[i] = Convert.ToDouble(row["BestValue"].ToString().Trim());
                    }
                    i++;
                }

            }
            // Nine columns; the first four match the shorter overload's layout, so code reading
            // columns 0 to 3 works with either result.
            times_values_unwinds_buyWing1s = new double[valueTimes.Length, 9];
            for (int i = 0; i < valueTimes.Length; i++)
            {
                times_values_unwinds_buyWing1s[i, 0] = valueTimes[i].ToOADate();
                times_values_unwinds_buyWing1s[i, 1] = spreadValues[i];
                times_values_unwinds_buyWing1s[i, 2] = unwinds[i] ? 1.0 : 0.0;
                times_values_unwinds_buyWing1s[i, 3] = buyWing1s[i] ? 1.0 : 0.0;



                // TradeID is held as a double like the other values; a null TradeID leaves 0.
                times_values_unwinds_buyWing1s[i, 4] = tradeIDs[i];
                times_values_unwinds_buyWing1s[i, 5] = initialRisks[i];
                times_values_unwinds_buyWing1s[i, 6] = tickSizes[i];
                times_values_unwinds_buyWing1s[i, 7] = worstValueBeforeBests[i];
                times_values_unwinds_buyWing1s[i, 8] = bestValues[i];
            }

            return times_values_unwinds_buyWing1s;
        }



        /// <summary>
        /// Returns daily rows from tblVariousStats2 for one Run_Code_Initial as [date as OLE date,
        /// Volume, Range, Delta_Range], sorted by date, or a 0-by-4 matrix when nothing matches.
        /// </summary>
        public double[,] GetVariousStats2(DateTime startOfData, DateTime endOfData, string runCodeInitial)
        {
            double[,] dateVolumeRangeDeltaRanges = new double[0, 0];

            DateTime[] dates = new DateTime[] { };
            double[] volumes = new double[] { };
            double[] ranges = new double[] { };
            double[] deltaRanges = new double[] { };

            string sqlQuery = "SELECT RateDate, Volume, Range, Delta_Range from tblVariousStats2 ";
            sqlQuery = sqlQuery + " where Run_Code_Initial = '" + (runCodeInitial ?? "").Replace("'", "''") + "'";
            // The bounds are written with ToShortDateString, so only the date part is used and the
            // text format follows the current culture.
            sqlQuery = sqlQuery + " and RateDate between '" + startOfData.ToShortDateString() +
               "' and '" + endOfData.ToShortDateString() + "'";
            sqlQuery += " order by RateDate";


            csQuery q = new csQuery();
            DataSet ds = q.GenericQuery(sqlQuery, Database.Center);
            if (ds != null && ds.Tables.Count > 0 &&
               ds.Tables[0].Rows.Count > 0)
            {
                dates = new DateTime[ds.Tables[0].Rows.Count];
                volumes = new double[ds.Tables[0].Rows.Count];
                ranges = new double[ds.Tables[0].Rows.Count];
                deltaRanges = new double[ds.Tables[0].Rows.Count];


                int i = 0;
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (!row.IsNull("RateDate"))
                    {
                        // Here the date goes through its text form and Convert.ToDateTime rather
                        // than a direct cast, so it is parsed with the current culture.
                        dates[i] = Convert.ToDateTime(row["RateDate"].ToString().Trim());
                    }
                    if (!row.IsNull("Volume"))
                    {
                        volumes[i] = Convert.ToDouble(row["Volume"].ToString().Trim());
                    }
                    if (!row.IsNull("Range"))
                    {
                        ranges[i] = Convert.ToDouble(row["Range"].ToString().Trim());
                    }
                    if (!row.IsNull("Delta_Range"))
                    {
                        deltaRanges[i] = Convert.ToDouble(row["Delta_Range"].ToString().Trim());
                    }
                    i++;
                }

            }
            // A null RateDate leaves DateTime.MinValue, which becomes 0 in column 0.
            dateVolumeRangeDeltaRanges = new double[dates.Length, 4];
            for (int i = 0; i < dates.Length; i++)
            {
                dateVolumeRangeDeltaRanges[i, 0] = dates[i].ToOADate();
                dateVolumeRangeDeltaRanges[i, 1] = volumes[i];
                dateVolumeRangeDeltaRanges[i, 2] = ranges[i];
                dateVolumeRangeDeltaRanges[i, 3] = deltaRanges[i];
            }

            return dateVolumeRangeDeltaRanges;
        }
        #endregion SOME RUNS FOR STRATEGIES

        #region MISCELLANEOUS
        /// <summary>
        /// Returns daily bars from tblOpenHighLowClose for an exact Run_Code as [date as OLE date,
        /// High, Low, Open, Close], in date order; note High comes before Open in the column order.
        /// </summary>
        public double[,] GetHighLowOpenClose(DateTime startOfData, DateTime endOfData, string runCode)
        {
            double[,] dateHighLowOpenCloseValues = new double[0, 0];

            DateTime[] dates = new DateTime[] { };
            double[] highValues = new double[] { };
            double[] lowValues = new double[] { };
            double[] openValues = new double[] { };
            double[] closeValues = new double[] { };

            // The SELECT lists High, Low, Open, Close, and the packing loop below keeps that
            // order, not the order the arrays are allocated in.
            string sqlQuery = "SELECT RateDate, HighValue, LowValue, OpenValue, CloseValue from tblOpenHighLowClose ";
            sqlQuery = sqlQuery + " where Run_Code = '" + (runCode ?? "").Replace("'", "''") + "'";
            sqlQuery = sqlQuery + " and RateDate between '" + startOfData.ToShortDateString() +
               "' and '" + endOfData.ToShortDateString() + "'";
            sqlQuery += " order by RateDate";


            csQuery q = new csQuery();
            DataSet ds = q.GenericQuery(sqlQuery, Database.Center);
            if (ds != null && ds.Tables.Count > 0 &&
               ds.Tables[0].Rows.Count > 0)
            {
                dates = new DateTime[ds.Tables[0].Rows.Count];
                // The array allocation order does not matter; only the packing loop fixes the
                // column positions.
                openValues = new double[ds.Tables[0].Rows.Count];
                highValues = new double[ds.Tables[0].Rows.Count];
                lowValues = new double[ds.Tables[0].Rows.Count];
                closeValues = new double[ds.Tables[0].Rows.Count];


                int i = 0;
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (!row.IsNull("RateDate"))
                    {
                        dates[i] = Convert.ToDateTime(row["RateDate"].ToString().Trim());
                    }
                    if (!row.IsNull("HighValue"))
                    {
                        highValues[i] = Convert.ToDouble(row["HighValue"].ToString().Trim());
                    }
                    if (!row.IsNull("LowValue"))
                    {
                        lowValues[i] = Convert.ToDouble(row["LowValue"].ToString().Trim());
                    }
                    if (!row.IsNull("OpenValue"))
                    {
                        openValues[i] = Convert.ToDouble(row["OpenValue"].ToString().Trim());
                    }
                    if (!row.IsNull("CloseValue"))
                    {
                        closeValues[i] = Convert.ToDouble(row["CloseValue"].ToString().Trim());
                    }
                    i++;
                }

            }
            // Five columns: [0] date, [1] high, [2] low, [3] open, [4] close.
            dateHighLowOpenCloseValues = new double[dates.Length, 5];
            for (int i = 0; i < dates.Length; i++)
            {
                dateHighLowOpenCloseValues[i, 0] = dates[i].ToOADate();
                dateHighLowOpenCloseValues[i, 1] = highValues[i];
                dateHighLowOpenCloseValues[i, 2] = lowValues[i];
                dateHighLowOpenCloseValues[i, 3] = openValues[i];
                dateHighLowOpenCloseValues[i, 4] = closeValues[i];
            }

            return dateHighLowOpenCloseValues;
        }
      
        /// <summary>
        /// Same data as the matrix overload, keyed by date; the arguments come in a different
        /// order, which is how the two overloads differ.
        /// </summary>
        public Dictionary<DateTime, List<double>> GetHighLowOpenClose(string runCode, DateTime startOfData, DateTime endOfData)
        {
            // The list for each date holds the matrix columns 1 to 4, so list index 0 is High, 1
            // Low, 2 Open, 3 Close.
            double[,] dateHighLowOpenCloseValues = GetHighLowOpenClose(startOfData, endOfData, runCode);

            Dictionary<DateTime, List<double>> dateHighLowOpenCloses = new Dictionary<DateTime, List<double>>();

            for (int i = 0; i < dateHighLowOpenCloseValues.GetLength(0); i++)
            {
                List<double> highLowOpenCloses = new List<double>();
                // Starts at j = 1 to skip the date column, e.g. a row [d, 1.5, 1.2, 1.3, 1.4]
                // gives the list [1.5, 1.2, 1.3, 1.4].
                for (int j = 1; j < dateHighLowOpenCloseValues.GetLength(1); j++)
                {
                    highLowOpenCloses.Add(dateHighLowOpenCloseValues[i, j]);
                }

                // Dictionary.Add throws ArgumentException if two rows carry the same date, so the
                // table must hold one row per date for this run code.
                dateHighLowOpenCloses.Add(DateTime.FromOADate( dateHighLowOpenCloseValues[i, 0]), highLowOpenCloses);
            }

            return dateHighLowOpenCloses;
        }



        /// <summary>
        /// Like GetHighLowOpenClose, but matches every Run_Code that begins with runCodeInitial, so
        /// rows from several run codes can be returned and share a date.
        /// </summary>
        public double[,] GetHighLowOpenCloseFromRunCodeInitial(DateTime startOfData, DateTime endOfData, string runCodeInitial)
        {
            double[,] dateHighLowOpenCloseValues = new double[0, 0];

            DateTime[] dates = new DateTime[] { };
            double[] highValues = new double[] { };
            double[] lowValues = new double[] { };
            double[] openValues = new double[] { };
            double[] closeValues = new double[] { };

            string sqlQuery = "SELECT RateDate, HighValue, LowValue, OpenValue, CloseValue from tblOpenHighLowClose ";
            // LIKE with a trailing % makes this a prefix match, e.g. runCodeInitial AB matches AB,
            // AB1 and ABX; any % or _ inside the argument also acts as a wildcard.
            sqlQuery = sqlQuery + " where Run_Code like '" + (runCodeInitial ?? "").Replace("'", "''") + "%'";
            sqlQuery = sqlQuery + " and RateDate between '" + startOfData.ToShortDateString() +
               "' and '" + endOfData.ToShortDateString() + "'";
            sqlQuery += " order by RateDate";


            csQuery q = new csQuery();
            DataSet ds = q.GenericQuery(sqlQuery, Database.Center);
            if (ds != null && ds.Tables.Count > 0 &&
               ds.Tables[0].Rows.Count > 0)
            {
                dates = new DateTime[ds.Tables[0].Rows.Count];
                openValues = new double[ds.Tables[0].Rows.Count];
                highValues = new double[ds.Tables[0].Rows.Count];
                lowValues = new double[ds.Tables[0].Rows.Count];
                closeValues = new double[ds.Tables[0].Rows.Count];


                int i = 0;
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (!row.IsNull("RateDate"))
                    {
                        dates[i] = Convert.ToDateTime(row["RateDate"].ToString().Trim());
                    }
                    if (!row.IsNull("HighValue"))
                    {
                        highValues[i] = Convert.ToDouble(row["HighValue"].ToString().Trim());
                    }
                    if (!row.IsNull("LowValue"))
                    {
                        lowValues[i] = Convert.ToDouble(row["LowValue"].ToString().Trim());
                    }
                    if (!row.IsNull("OpenValue"))
                    {
                        openValues[i] = Convert.ToDouble(row["OpenValue"].ToString().Trim());
                    }
                    if (!row.IsNull("CloseValue"))
                    {
                        closeValues[i] = Convert.ToDouble(row["CloseValue"].ToString().Trim());
                    }
                    i++;
                }

            }
            // Same five-column layout as GetHighLowOpenClose: [0] date, [1] high, [2] low, [3]
            // open, [4] close.
            dateHighLowOpenCloseValues = new double[dates.Length, 5];
            for (int i = 0; i < dates.Length; i++)
            {
                dateHighLowOpenCloseValues[i, 0] = dates[i].ToOADate();
                dateHighLowOpenCloseValues[i, 1] = highValues[i];
                dateHighLowOpenCloseValues[i, 2] = lowValues[i];
                dateHighLowOpenCloseValues[i, 3] = openValues[i];
               dateHighLowOpenCloseValues[i, 4] = closeValues[i];
            }

            return dateHighLowOpenCloseValues;
        }

        /// <summary>
        /// Wraps each matrix row as a csOHLCData keyed by its start time; the arguments come in a
        /// different order than the matrix overload.
        /// </summary>
        public Dictionary<DateTime, csOHLCData> GetHighLowOpenCloseFromRunCodeInitial(string runCodeInitial, DateTime startOfData, DateTime endOfData)
        {
            double[,] dateHighLowOpenCloseValues = GetHighLowOpenCloseFromRunCodeInitial(startOfData, endOfData, runCodeInitial);

            Dictionary<DateTime, csOHLCData> ohlcs = new Dictionary<DateTime, csOHLCData>();

            for (int i = 0; i < dateHighLowOpenCloseValues.GetLength(0); i++)
            {
                csOHLCData ohlc = new csOHLCData();
                // The stored run code is the prefix that was asked for, not the full Run_Code of
                // the row.
                ohlc.RunCode = runCodeInitial;
                ohlc.StartTime = DateTime.FromOADate(dateHighLowOpenCloseValues[i, 0]);
                // Each bar spans exactly 24 hours from its date, e.g. a RateDate at midnight ends
                // at midnight of the next day.
                ohlc.EndTime = ohlc.StartTime.AddHours(24);

                ohlc.High = dateHighLowOpenCloseValues[i, 1];
                ohlc.Low = dateHighLowOpenCloseValues[i, 2];
                ohlc.Open = dateHighLowOpenCloseValues[i, 3];
                ohlc.Close = dateHighLowOpenCloseValues[i, 4];

                // Add throws on a repeated start time, which happens when two run codes sharing
                // the prefix both have a row for the same date.
                ohlcs.Add(ohlc.StartTime, ohlc);
            }

            return ohlcs;
        }

        /// <summary>
        /// Returns [High, Low, Open, Close] from tblDailyData for one run code and date; only the
        /// first row is used, and with no row the result is four zeros rather than an empty array.
        /// </summary>
        public static double[] GetHighLowOpenCloseFromTblDailyData(DateTime date, string runCode)
        {
            double[] highLowOpenCloseValues = new double[0];

            double[] highValues = new double[] { };
            double[] lowValues = new double[] { };
            double[] openValues = new double[] { };
            double[] closeValues = new double[] { };

            string sqlQuery = "SELECT HighValue, LowValue, OpenValue, CloseValue from tblDailyData ";
            sqlQuery = sqlQuery + " where Run_Code = '" + (runCode ?? "").Replace("'", "''") + "'";
            // Equality against the short date text, so the stored RateDate must carry no time part
            // for a row to match.
            sqlQuery = sqlQuery + " and RateDate = '" + date.ToShortDateString() + "'";


            csQuery q = new csQuery();
            DataSet ds = q.GenericQuery(sqlQuery, Database.Center);
            if (ds != null && ds.Tables.Count > 0 &&
               ds.Tables[0].Rows.Count > 0)
            {
                openValues = new double[ds.Tables[0].Rows.Count];
                highValues = new double[ds.Tables[0].Rows.Count];
                lowValues = new double[ds.Tables[0].Rows.Count];
                closeValues = new double[ds.Tables[0].Rows.Count];


                int i = 0;
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    if (!row.IsNull("HighValue"))
                    {
                        highValues[i] = Convert.ToDouble(row["HighValue"].ToString().Trim());
                    }
                    if (!row.IsNull("LowValue"))
                    {
                        lowValues[i] = Convert.ToDouble(row["LowValue"].ToString().Trim());
                    }
                    if (!row.IsNull("OpenValue"))
                    {
                        openValues[i] = Convert.ToDouble(row["OpenValue"].ToString().Trim());
                    }
                    if (!row.IsNull("CloseValue"))
                    {
                        closeValues[i] = Convert.ToDouble(row["CloseValue"].ToString().Trim());
                    }
                    i++;
                }

            }
            // Always four elements, so callers can index 0 to 3 without checking the length.
            highLowOpenCloseValues = new double[4];
            // Only highValues is tested; all four arrays were sized together, so the others have
            // at least one element too.
            if (highValues.Length > 0)
            {
                highLowOpenCloseValues[0] = highValues[0];
                highLowOpenCloseValues[1] = lowValues[0];
                highLowOpenCloseValues[2] = openValues[0];
                highLowOpenCloseValues[3] = closeValues[0];

            }

            return highLowOpenCloseValues;
        }
        #endregion MISCELLANEOUS



        #region POPULATING DATABASE
        /// <summary>
        /// Inserts one tblDummyTradeData row holding Parameter1 only; numbers are written with
        /// ToString and the flags as 1 or 0.
        /// </summary>
        public void PopulateDummyTradeData(DateTime time, string spreadType, double spreadValue, bool unwind, bool buyWing1,
                        int tradeID, double parameter1, double initialRisk, double tickSize, double worstValueBeforeBest, double bestValue)
        {
            // Flags become the literals 1 and 0, which the read methods later turn back into 1.0
            // and 0.0.
            string unwindString = unwind ? "1" : "0";
            string buyWing1String = buyWing1 ? "1" : "0";

            string sqlQuery;

            sqlQuery = "Insert into tblDummyTradeData ";
            sqlQuery += "( ValueTime, SpreadType, SpreadValue, Unwind, BuyWing1, TradeID, Parameter1, InitialRisk, TickSize, WorstValueBeforeBest, BestValue)";
            // The opening quote here wraps the time text added on the next line.
            sqlQuery += " Values ('";
            sqlQuery = sqlQuery + GetDatabaseDateTimeStringFromSystemDateTime(time) + "',";
            sqlQuery = sqlQuery + "'" + (spreadType ?? "").Replace("'", "''") + "',";
            // Numbers are written unquoted using ToString in the current culture, so the text must
            // be a number the database accepts.
            sqlQuery = sqlQuery + spreadValue.ToString() + ",";
            sqlQuery = sqlQuery + unwindString + ",";
            sqlQuery = sqlQuery + buyWing1String + ",";
            sqlQuery = sqlQuery + tradeID.ToString() + ",";
            sqlQuery = sqlQuery + parameter1.ToString() + ",";
            sqlQuery = sqlQuery + initialRisk.ToString() + ",";
            sqlQuery = sqlQuery + tickSize.ToString() + ",";
            sqlQuery = sqlQuery + worstValueBeforeBest.ToString() + ",";
            sqlQuery = sqlQuery + bestValue.ToString() + ")";

            csQuery q = new csQuery();
            // The Boolean returned by GenericNonQuery_Bool is not checked, so this method reports
            // nothing to its caller.
            q.GenericNonQuery_Bool(sqlQuery, Database.Center);
        }
        /// <summary>
        /// Inserts a row with WorstValue, Parameter1 and Parameter2; parameter1 sits near the end
        /// of the argument list here but before initialRisk in the 11-argument overload, so calls
        /// must match the intended overload by count.
        /// </summary>
        public void PopulateDummyTradeData(DateTime time, string spreadType, double spreadValue, bool unwind, bool buyWing1,
                    int tradeID, double initialRisk, double tickSize, double worstValueBeforeBest, double bestValue, double worstValue, double parameter1, double parameter2)
        {
            string unwindString = unwind ? "1" : "0";
            string buyWing1String = buyWing1 ? "1" : "0";

            string sqlQuery;

            sqlQuery = "Insert into tblDummyTradeData ";
            // Column names and the values below must stay in the same order; the statement pairs
            // them by position.
            sqlQuery += "( ValueTime, SpreadType, SpreadValue, Unwind, BuyWing1, TradeID, InitialRisk, TickSize, WorstValueBeforeBest, BestValue, WorstValue, Parameter1, Parameter2)";
            sqlQuery += " Values ('";
            sqlQuery = sqlQuery + GetDatabaseDateTimeStringFromSystemDateTime(time) + "',";
            sqlQuery = sqlQuery + "'" + (spreadType ?? "").Replace("'", "''") + "',";
            sqlQuery = sqlQuery + spreadValue.ToString() + ",";
            sqlQuery = sqlQuery + unwindString + ",";
            sqlQuery = sqlQuery + buyWing1String + ",";
            sqlQuery = sqlQuery + tradeID.ToString() + ",";
            sqlQuery = sqlQuery + initialRisk.ToString() + ",";
            sqlQuery = sqlQuery + tickSize.ToString() + ",";
            sqlQuery = sqlQuery + worstValueBeforeBest.ToString() + ",";
            sqlQuery = sqlQuery + bestValue.ToString() + ",";
            sqlQuery = sqlQuery + worstValue.ToString() + ",";
            sqlQuery = sqlQuery + parameter1.ToString() + ",";
            sqlQuery = sqlQuery + parameter2.ToString() + ")";

            csQuery q = new csQuery();
            q.GenericNonQuery_Bool(sqlQuery, Database.Center);
        }

        /// <summary>
        /// Inserts a row with a variable number of parameters; parameters[k] is written to column
        /// Parameter(k+1), so the list must not be null and its length must not exceed the
        /// Parameter columns in the table.
        /// </summary>
        public void PopulateDummyTradeData(DateTime time, string spreadType, double spreadValue, bool unwind, bool buyWing1,
                    int tradeID, double initialRisk, double tickSize, double worstValueBeforeBest, double bestValue, double worstValue, List<double> parameters)
        {
            string unwindString = unwind ? "1" : "0";
            string buyWing1String = buyWing1 ? "1" : "0";

            string sqlQuery;

            sqlQuery = "Insert into tblDummyTradeData ";
            // The column list is left open so the loop below can append the parameter columns
            // before closing it.
            sqlQuery += "( ValueTime, SpreadType, SpreadValue, Unwind, BuyWing1, TradeID, InitialRisk, TickSize, WorstValueBeforeBest, BestValue, WorstValue";

            // For two parameters this appends ", Parameter1, Parameter2"; an empty list adds
            // nothing and the row stores only the fixed columns.
            for (int i = 0; i < parameters.Count; i++)
            {
                sqlQuery = sqlQuery + ", Parameter" + (i + 1).ToString();
            }
            sqlQuery += ")";

            sqlQuery += " Values ('";
            sqlQuery = sqlQuery + GetDatabaseDateTimeStringFromSystemDateTime(time) + "',";
            sqlQuery = sqlQuery + "'" + (spreadType ?? "").Replace("'", "''") + "',";
            sqlQuery = sqlQuery + spreadValue.ToString() + ",";
            sqlQuery = sqlQuery + unwindString + ",";
            sqlQuery = sqlQuery + buyWing1String + ",";
            sqlQuery = sqlQuery + tradeID.ToString() + ",";
            sqlQuery = sqlQuery + initialRisk.ToString() + ",";
            sqlQuery = sqlQuery + tickSize.ToString() + ",";
            sqlQuery = sqlQuery + worstValueBeforeBest.ToString() + ",";
            sqlQuery = sqlQuery + bestValue.ToString() + ",";
            // No trailing comma here; each parameter value below brings its own leading separator.
            sqlQuery = sqlQuery + worstValue.ToString();

            // Runs over the same list as the column loop, so column and value counts match, e.g.
            // [0.5, 3] appends ", 0.5, 3".
            for (int i = 0; i < parameters.Count; i++)
            {
                sqlQuery = sqlQuery + ", " + parameters[i].ToString();
            }

            sqlQuery += ")";

            csQuery q = new csQuery();
            q.GenericNonQuery_Bool(sqlQuery, Database.Center);
        }
        #endregion POPULATING DATABASE


        /// <summary>
        /// For one date, pulls each fixed pair's spread series, scales it by 100, finds tops and
        /// bottoms at each threshold and stores every extreme through the InsSpreadExtremeValues
        /// procedure.
        /// </summary>
        public void PopulateTblDirectionalExtremes(DateTime rateDate, double[] thresholds)
        {
            ArrayList spreadPairs = new ArrayList();

            // The pairs are formed by index, so pair i is frontRuns[i] with backRuns[i]; the line
            // breaks in the two lists do not line up, e.g. index 5 pairs CT5A with CT7A. Both
            // lists must keep the same length.
            string[] frontRuns = new string[] {"CT2A", "CT2A", "CT2A",
                                               "CT3A", "CT3A",
                                               "CT5A", "CT5A", "CT5A", "CT5A", "CT5A",
                                               "TY1", "TY2",
                                               "CT10A", "CT10A",
                                               "US1", "US2","ED4","ED6","ED4"
                                             };
            string[] backRuns = new string[] {"CT3A", "CT5A", "ED4",
                                               "CT5A", "ED6",
                                               "CT7A",
                                               "TY1", "TY2",
                                               "CT10A", "ED8",
                                               "CT10A", "CT10A",
                                               "US1", "US2",
                                               "CT30A", "CT30A",
                                               "ED6", "ED8", "ED8"
                                             };

            // Each pair is stored as a two-element string array: [0] the front run code, [1] the
            // back run code.
            for (int i = 0; i < frontRuns.Length; i++)
            {
                string[] spreadPair = new string[] { frontRuns[i], backRuns[i] };
                spreadPairs.Add(spreadPair);
            }

            foreach (string[] spreadPair in spreadPairs)
            {
                // Column 0 of the result is read as OLE-date times and column 1 as spread values.
                double[,] valueTimesAndspreads = GetSpreadSeriesLastWithTimes(rateDate, spreadPair[0], spreadPair[1]);

                double[] valueTimes = GetColumn(valueTimesAndspreads, 0);
                // Spreads are multiplied by 100 before searching, so thresholds are given in the
                // scaled units, e.g. 0.015 becomes 1.5.
                double[] spreads = MultiplyArray(GetColumn(valueTimesAndspreads, 1), 100.0);

                // Any exception for one pair is caught here, so the remaining pairs still run.
                try
                {
                    // Length counts every element of the 2D array, not rows, so the cut-off
                    // depends on how many columns the series carries.
                    if (valueTimesAndspreads.Length > 200 && valueTimes.Length == spreads.Length)
                    {
                        for (int i = 0; i < thresholds.Length; i++)
                        {
                            // The returned indices point into the scaled spread array and, since
                            // both columns come from the same rows, into the times array too.
                            int[] indices = IndicesOfTopsAndBottoms(spreads, thresholds[i]);

                            // Picking times and values with the same indices keeps each extreme
                            // paired with its own time.
                            double[] valueTimesExtremeValues = GetSubArray(valueTimes, indices);
                            double[] spreadExtremeValues = GetSubArray(spreads, indices);


                            for (int j = 0; j < valueTimesExtremeValues.Length; j++)
                            {
                                // The stored time is the time of the extreme, rebuilt from its OLE
                                // date.
                                DateTime thisValueTime = DateTime.FromOADate(valueTimesExtremeValues[j]);

                                String sqlQuery = "exec InsSpreadExtremeValues ";
                                // Hours, minutes and seconds are written without zero padding,
                                // e.g. 9:05:03 becomes 9:5:3.
                                sqlQuery += "'" + thisValueTime.ToShortDateString() + " " +
                                         thisValueTime.Hour.ToString() + ":" +
                                         thisValueTime.Minute.ToString() + ":" +
                                         thisValueTime.Second.ToString() + "', ";
                                // Procedure arguments in order: time text, front run code, back
                                // run code, threshold, extreme spread value in scaled units.
                                sqlQuery += "'" + spreadPair[0] + "', '" + spreadPair[1] + "', " +
                                            thresholds[i].ToString() + ", " +
                                            spreadExtremeValues[j].ToString();


                                if (sqlQuery != "")
                                {
                                    csQuery q = new csQuery();
                                    bool success = q.GenericNonQuery_Bool(sqlQuery, Database.Center);
                                }
                            }

                        }

                    }
                }
                catch
                {
                }



            }

        }
        /// <summary>
        /// For each forex run code, walks a fixed span one week at a time, loads that week's
        /// one-minute bars from files, finds tops, bottoms and transitions in the closes per
        /// threshold, and inserts each into tblDirectionalExtremes.
        /// </summary>
        public void PopulateTblDirectionalExtremes(double[] thresholds)
        {
            // Fixed bounds; only the date part of the end is used by the week loop.
            DateTime startDateTime = DateTime.Parse("1/1/2001");
            DateTime endDateTime = DateTime.Parse("12/31/2001", System.Globalization.CultureInfo.InvariantCulture);

            // The run codes come from GetListOfForexPairsInterestedIn, and the folder from
            // csUtilities, which GetOHLCData reads for each day.
            List<string> runCodes = GetListOfForexPairsInterestedIn();
            string oneMinuteOHLCHistoryFolder = csUtilities.oneMinuteOHLCHistoryFolderPath;

            for (int i = 0; i < runCodes.Count; i++)
            {
                DateTime date = startDateTime;
                // The end date is checked only before each week, so the last week gathered can run
                // past it.
                while (date.Date < endDateTime.Date)
                {
                    // Moves forward to the next Sunday; when the previous week ended on a Saturday
                    // this takes one step.
                    while (date.DayOfWeek != DayOfWeek.Sunday)
                    {
                        date = date.AddDays(1);
                    }

                    List<DateTime> dates = new List<DateTime>();
                    // Collects Sunday through Friday, six days, leaving date on Saturday for the
                    // next pass.
                    while (date.DayOfWeek != DayOfWeek.Saturday)
                    {
                        dates.Add(date);
                        date = date.AddDays(1);
                    }

                    List<csOHLCData> oneMinuteOHLCHistoryData = new List<csOHLCData>();

                    foreach (DateTime tempDate in dates)
                    {
                        // Bars from all six days are joined in day order, so indices into closes
                        // and into this list refer to the same bar.
                        oneMinuteOHLCHistoryData.AddRange(GetOHLCData(tempDate, runCodes[i], oneMinuteOHLCHistoryFolder));
                    }

                    // Only closing prices are searched for extremes; times are read back from the
                    // bars by index.
                    double[] closes = new double[oneMinuteOHLCHistoryData.Count];
                    for (int j = 0; j < oneMinuteOHLCHistoryData.Count; j++)
                    {
                        closes[j] = oneMinuteOHLCHistoryData[j].Close;
                    }


                    for (int j = 0; j < thresholds.Length; j++)
                    {
                        // Each key is an index into closes and the bar list; its value labels it
                        // isTop, isTransition or, by elimination, a bottom.
                        Dictionary<int, string> indicesAndTypesOfTopsAndBottomsWithTransitions = IndicesAndTypesOfTopsAndBottomsWithTransitions(closes, thresholds[j]);

                        foreach (int index in indicesAndTypesOfTopsAndBottomsWithTransitions.Keys)
                        {
                            // Populate for thresholds[j]

                            string IsTop = "0";
                            // A label other than isTop and isTransition leaves both flags at 0,
                            // which is how a bottom is stored.
                            if (indicesAndTypesOfTopsAndBottomsWithTransitions[index] == "isTop")
                            {
                                IsTop = "1";
                            }
                            string IsTransition = "0";
                            if (indicesAndTypesOfTopsAndBottomsWithTransitions[index] == "isTransition")
                            {
                                IsTransition = "1";
                            }
                            string sqlQuery;

                            sqlQuery = "Insert into tblDirectionalExtremes ";
                            sqlQuery += "( ValueTime, RunCode, ExtremeValue, IsTop, IsTransition, DirectionalThreshold)";
                            sqlQuery += " Values ('";
                            // The bar's EndTime, not its start, is stored as the time of the
                            // extreme.
                            sqlQuery = sqlQuery + GetDatabaseDateTimeStringFromSystemDateTime(oneMinuteOHLCHistoryData[index].EndTime) + "',";
                            sqlQuery = sqlQuery + "'" + runCodes[i] + "',";
                            sqlQuery = sqlQuery + oneMinuteOHLCHistoryData[index].Close.ToString() + ",";
                            sqlQuery = sqlQuery + IsTop + ",";
                            sqlQuery = sqlQuery + IsTransition + ",";
                            sqlQuery = sqlQuery + thresholds[j].ToString() + ")";

                            // One insert per extreme per threshold, so the same bar can be stored
                            // several times with different DirectionalThreshold values.
                            csQuery q = new csQuery();
                            q.GenericNonQuery_Bool(sqlQuery, Database.Center);

                        }


                    }
                }
            }

        }




    }
}
