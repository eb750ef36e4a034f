/*
 * Builds the x and y arrays a chart plots, with the volume series that go with them, from one of
 * three kinds of input. For formula input, Load finds the timestamps shared by the series that
 * match each selected run code and yield type. It then splits the formula into operator and
 * variable rows with CreateStringRunCodeShiftYieldTypeTable and evaluates it point by point with
 * an RPN parser, applying each variable's index shift. For tick input, LoadTickData merges per-day
 * series, resamples them to the analysis form's data frequency and reads last yields and volumes.
 * For OHLC input, LoadOHLCData plots each bar's close against its end time, and every loader
 * writes its results into the fields the properties expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ZedGraph;
using TradingRelated;
using DorvoTec.Properties;

namespace DorvoTec
{
    /// <summary>
    /// Inputs and results are both kept as mutable fields; a loader overwrites the result arrays
    /// and callers read them back through the properties after the call.
    /// </summary>
    public class csPlot
    {
        private DateTime m_value_time = Convert.ToDateTime(null);
        private string m_formula_to_parse = "";
        private string m_title = "";
        private int m_axis;
        private System.Collections.ArrayList m_selected_securities_time_series = new System.Collections.ArrayList();
        /// <summary>
        /// Indexed by variable number minus one, so the run code for S1 is element 0; kept parallel
        /// to m_yield_types_selected.
        /// </summary>
        private string[] m_securities_selected = new string[1];
        /// <summary>
        /// Yield type for each variable at the same index as its run code; the parser takes yield
        /// types from here, not from the formula text.
        /// </summary>
        private string[] m_yield_types_selected = new string[1];
        /// <summary>
        /// Its LoadedUsingTickFiles flag decides whether Load plots the first variable's raw yields
        /// or evaluates the formula.
        /// </summary>
        private csTimeSeries m_original_tick_data = new csTimeSeries();
        private List<csTimeSeries> m_original_tick_data_time_series_list = new List<csTimeSeries>();
        private List<csOHLCData> m_original_ohlc_data_list = new List<csOHLCData>();
        /// <summary>
        /// Variable names Load recognises; as initialised it holds only S1, so only the first
        /// selected security is looked up, and the volume block in Load runs only when the formula
        /// is exactly this name.
        /// </summary>
        private string[] allAvailableSecurities = new string[] { "S1" };
        /// <summary>
        /// Grows by one element, through a copy into a longer array, for each run code/yield type
        /// pair Load finds a series for.
        /// </summary>
        private string[] m_run_codes = new string[] { };
        /// <summary>
        /// Distinct {run code, yield type} arrays found for the formula, in discovery order; each
        /// element is also a key of m_runcodes_to_time_series_table.
        /// </summary>
        private System.Collections.ArrayList m_run_codes_and_yield_types = new System.Collections.ArrayList();
        /// <summary>
        /// Keys are string[] pairs, which hash and compare by reference, so lookups walk Keys and
        /// compare elements rather than indexing with a new array. Each value is an ArrayList
        /// holding a double[] of OLE Automation dates and a double[] of yields over the common
        /// timestamps.
        /// </summary>
        private System.Collections.Hashtable m_runcodes_to_time_series_table = new System.Collections.Hashtable();
        /// <summary>
        /// Main series: x holds OLE Automation dates and y the plotted value at the same index.
        /// </summary>
        private double[] m_x_values = new double[] { };
        private double[] m_y_values = new double[] { };
        private double[,] m_y_values_extended = new double[0, 0];
        private bool m_is_regression_plot = false;
        /// <summary>
        /// Rows of four strings: literal formula text, run code, shift, yield type. A row with an
        /// empty run code is literal text; a variable row has empty text in element 0.
        /// </summary>
        private System.Collections.ArrayList m_string_runcode_shift_yieldtype_table = new System.Collections.ArrayList();
        private double[] m_x_values_predicted = new double[] { };
        private double[] m_y_values_predicted = new double[] { };
        private double[] m_y_values_deviations = new double[] { };
        private double[] m_x_values_volume = new double[]{};
        private double[] m_y_values_volume = new double[]{};
        /// <summary>
        /// Maps a position in the positive-volume arrays to the position of the same point in the
        /// full series, so a volume bar can be traced back to its price point.
        /// </summary>
        private Dictionary<int, int> m_positiveVolumeIndicesToOriginalIndices = new Dictionary<int, int>();
        private double[] m_x_values_bid_volume = new double[] { };
        private double[] m_y_values_bid_volume = new double[]{};
        private Dictionary<int, int> m_positiveBidVolumeIndicesToOriginalIndices = new Dictionary<int, int>();
        private double[] m_x_values_ask_volume = new double[]{};
        private double[] m_y_values_ask_volume = new double[]{};
        private Dictionary<int, int> m_positiveAskVolumeIndicesToOriginalIndices = new Dictionary<int, int>();
        /// <summary>
        /// Assigned from the source series' aggregate properties in Load or LoadTickData; this
        /// class holds whatever object the series returns.
        /// </summary>
        private Dictionary<double, double> m_priceToVolume = new Dictionary<double, double>();
        private Dictionary<double, double> m_priceToBidVolume = new Dictionary<double, double>();
        private Dictionary<double, double> m_priceToAskVolume = new Dictionary<double, double>();
        /// <summary>
        /// The same aggregates keyed first by timestamp.
        /// </summary>
        private Dictionary<DateTime, Dictionary<double, double>> m_timeToPriceToVolume = new Dictionary<DateTime, Dictionary<double, double>>();
        private Dictionary<DateTime, Dictionary<double, double>> m_timeToPriceToBidVolume = new Dictionary<DateTime, Dictionary<double, double>>();
        private Dictionary<DateTime, Dictionary<double, double>> m_timeToPriceToAskVolume = new Dictionary<DateTime, Dictionary<double, double>>();
        
        // getter-setters
        public csTimeSeries prop_original_tick_data { get { return m_original_tick_data; } set { m_original_tick_data = value; } }
        public List<csOHLCData> prop_original_ohlc_data_list { get { return m_original_ohlc_data_list; } set { m_original_ohlc_data_list = value; } }
        public string prop_formula_to_parse { get { return m_formula_to_parse; } set { m_formula_to_parse = value; } }
        public int prop_axis { get { return m_axis; } set { m_axis = value; } }
        public string prop_title { get { return m_title; } set { m_title = value; } }
        public System.Collections.ArrayList prop_selected_securities_time_series { get { return m_selected_securities_time_series; } set { m_selected_securities_time_series = value; } }
        public string[] prop_securities_selected { get { return m_securities_selected; } set { m_securities_selected = value; } }
        public string[] prop_run_codes { get { return m_run_codes; } set { m_run_codes = value; } }
        public double[] prop_x_values { get { return m_x_values; } set { m_x_values = value; } }
        public double[] prop_y_values { get { return m_y_values; } set { m_y_values = value; } }
        public double[,] prop_y_values_extended { get { return m_y_values_extended; } set { m_y_values_extended = value; } }

        public double[] prop_x_values_predicted { get { return m_x_values_predicted; } set { m_x_values_predicted = value; } }
        public double[] prop_y_values_predicted { get { return m_y_values_predicted; } set { m_y_values_predicted = value; } }
        public double[] prop_y_values_deviations { get { return m_y_values_deviations; } set { m_y_values_deviations = value; } }
        public bool prop_is_regression_plot { get { return m_is_regression_plot; } set { m_is_regression_plot = value; } }
        public double[] prop_x_values_volume { get { return m_x_values_volume; } set { m_x_values_volume = value; } }
        public double[] prop_x_values_bid_volume { get { return m_x_values_bid_volume; } set { m_x_values_bid_volume = value; } }
        public double[] prop_x_values_ask_volume { get { return m_x_values_ask_volume; } set { m_x_values_ask_volume = value; } }
        public double[] prop_y_values_volume { get { return m_y_values_volume; } set { m_y_values_volume = value; } }
        public double[] prop_y_values_bid_volume { get { return m_y_values_bid_volume; } set { m_y_values_bid_volume = value; } }
        public double[] prop_y_values_ask_volume { get { return m_y_values_ask_volume; } set { m_y_values_ask_volume = value; } }
        public Dictionary<int, int> prop_positiveVolumeIndicesToOriginalIndices { get { return m_positiveVolumeIndicesToOriginalIndices; } set { m_positiveVolumeIndicesToOriginalIndices = value; } }
        public Dictionary<int, int> prop_positiveBidVolumeIndicesToOriginalIndices { get { return m_positiveBidVolumeIndicesToOriginalIndices; } set { m_positiveBidVolumeIndicesToOriginalIndices = value; } }
        public Dictionary<int, int> prop_positiveAskVolumeIndicesToOriginalIndices { get { return m_positiveAskVolumeIndicesToOriginalIndices; } set { m_positiveAskVolumeIndicesToOriginalIndices = value; } }
        public Dictionary<double, double> prop_priceToVolume { get { return m_priceToVolume; } set { m_priceToVolume = value; } }
        public Dictionary<double, double> prop_priceToBidVolume { get { return m_priceToBidVolume; } set { m_priceToBidVolume = value; } }
        public Dictionary<double, double> prop_priceToAskVolume { get { return m_priceToAskVolume; } set { m_priceToAskVolume = value; } }
        public Dictionary<DateTime, Dictionary<double, double>> prop_timeToPriceToVolume { get { return m_timeToPriceToVolume; } set { m_timeToPriceToVolume = value; } }
        public Dictionary<DateTime, Dictionary<double, double>> prop_timeToPriceToBidVolume { get { return m_timeToPriceToBidVolume; } set { m_timeToPriceToBidVolume = value; } }
        public Dictionary<DateTime, Dictionary<double, double>> prop_timeToPriceToAskVolume { get { return m_timeToPriceToAskVolume; } set { m_timeToPriceToAskVolume = value; } }

        // constructors and destructors
        public csPlot()
        {
        }

        /// <summary>
        /// Stores the formula, selections and candidate series by reference for Load. The two
        /// selection arrays must be parallel and cover every variable number used in the formula.
        /// </summary>
        public csPlot(string formulaToParse, int axis, string title, System.Collections.ArrayList securitiesTimeSeries, string[] securitiesSelected, string[] yieldTypesSelected)
        {
            m_formula_to_parse = formulaToParse;
            m_axis = axis;
            m_title = title;
            m_selected_securities_time_series = securitiesTimeSeries;
            m_securities_selected = securitiesSelected;
            m_yield_types_selected = yieldTypesSelected;
        }

        /// <summary>
        /// Same as the six-argument form, but also supplies the tick data whose
        /// LoadedUsingTickFiles flag steers Load.
        /// </summary>
        public csPlot(string formulaToParse, int axis, string title, System.Collections.ArrayList securitiesTimeSeries, string[] securitiesSelected, string[] yieldTypesSelected, csTimeSeries originalTickData)
        {
            m_formula_to_parse = formulaToParse;
            m_axis = axis;
            m_title = title;
            m_selected_securities_time_series = securitiesTimeSeries;
            m_securities_selected = securitiesSelected;
            m_yield_types_selected = yieldTypesSelected;
            m_original_tick_data = originalTickData;
        }

        /// <summary>
        /// Feeds LoadTickData, which concatenates these series' points in list order.
        /// </summary>
        public csPlot(List<csTimeSeries> originalTickData)
        {
            // treatment below is specific for dealing with data loaded via tick files
            // directly or indirectly (tick data -> minute files -> time series objects)
            // Feb 1, 2012: also liquid spreads data 
            m_original_tick_data_time_series_list = originalTickData;
        }

        /// <summary>
        /// Feeds LoadOHLCData; all other fields keep their defaults.
        /// </summary>
        public csPlot(List<csOHLCData> originalOHLCDataList)
        {
            //treatment specific for data loaded via OHLC files 
            //(e.g. liquid spreads data through Reuters)
            m_original_ohlc_data_list = originalOHLCDataList;
        }

        /// <summary>
        /// Tokenises the formula from left to right and appends rows to
        /// m_string_runcode_shift_yieldtype_table without clearing it first. Text between variables
        /// becomes a literal row, and each S followed by a digit becomes a variable row. Only one
        /// character after S is read, so variables run from S1 to S9.
        /// </summary>
        public void CreateStringRunCodeShiftYieldTypeTable(string formulaToParse)
        {
            string formulaBeingParsed = formulaToParse;

            // create table of strings that represent Run Code, Yield Type or Shift only, in right formulational order, from
            // something like "S1[s-1][bidYield] - S2[bidyield]", where S1 and S2 are variables that represent actual 
            // Run Code Yield Type combinations, Yield Type is any valid yield type sans quotes, and the shift is from the interval [-90, 90];
            // m_string_runcode_shift_yieldtype_table will look like:
            // \t                   \t -1 \t bidYield
            // + \t                 \t \t
            // \t S2 \t \t bidYield
            while (formulaBeingParsed != Convert.ToString(null) && formulaBeingParsed.Length > 0)
            {
                // No variable is left, so the rest of the string becomes a final literal row and
                // parsing stops.
                int indexS = formulaBeingParsed.IndexOf("S");
                if (indexS < 0)
                {
                    string[] remainingStatus = new string[] { formulaBeingParsed, "", "", "" };
                    m_string_runcode_shift_yieldtype_table.Add(remainingStatus);
                    return;
                }

                if (indexS >= 0)
                {
                    // Anything before the S, such as " - " in " - S1", is emitted as its own row
                    // ahead of the variable.
                    if (indexS > 0)
                    {
                        string formulaOperator = formulaBeingParsed.Substring(0, indexS);
                        string[] parsingStatus = new string[] { formulaOperator, "", "", "" };
                        m_string_runcode_shift_yieldtype_table.Add(parsingStatus);
                        formulaBeingParsed = formulaBeingParsed.Remove(0, indexS);
                    }

                    string runCodeOfSecurity = "";
                    // An unshifted variable gets "0" so Load can always convert the shift to an
                    // integer.
                    string shiftOfSecurity = "0";
                    string yieldTypeOfSecurity = "";

                    // The single character after S is the variable number. A non-digit makes
                    // Convert.ToInt32 throw, and 0 or a number past the selection arrays throws on
                    // the index below.
                    int indexOfSecurity = Convert.ToInt32(formulaBeingParsed.Substring(1, 1));
                    runCodeOfSecurity = m_securities_selected[indexOfSecurity - 1];
                    yieldTypeOfSecurity = m_yield_types_selected[indexOfSecurity - 1];

                    // A bracket directly after the two-character name, as in "S1[k-1]", carries a
                    // shift.
                    if (formulaBeingParsed.IndexOf("[") == 2)
                    {
                        // A "]" past index 4 leaves room for shift text inside the bracket.
                        if (formulaBeingParsed.IndexOf("]") > 4)
                        {
                            // Takes the characters after the first "k" up to the first "]"; for
                            // "S1[k-1]" that is Substring(4, 2), which is "-1".
                            shiftOfSecurity = formulaBeingParsed.Substring(formulaBeingParsed.IndexOf("k") + 1, formulaBeingParsed.IndexOf("]") - formulaBeingParsed.IndexOf("k") - 1);
                        }

                        // Removes the name and its bracket up to and including the first "]", or
                        // just the two-character name if there is no "]".
                        formulaBeingParsed = formulaBeingParsed.Remove(0, formulaBeingParsed.IndexOf("]") < 0 ? 2 : formulaBeingParsed.IndexOf("]") + 1);
                    }
                    else
                    {
                        // Plain variable: drop the two-character name and continue after it.
                        formulaBeingParsed = formulaBeingParsed.Remove(0, 2);
                    }

                    // The yield type comes from the selection arrays, whatever text the formula
                    // has.
                    string[] parsingStatus2 = new string[] { "", runCodeOfSecurity, shiftOfSecurity, yieldTypeOfSecurity };
                    m_string_runcode_shift_yieldtype_table.Add(parsingStatus2);
                }
            }
        }


        /// <summary>
        /// Evaluates m_formula_to_parse into m_x_values and m_y_values over the timestamps shared
        /// by every series the formula uses. It returns false for an empty formula or when a needed
        /// run code/yield type pair has no matching series in m_selected_securities_time_series,
        /// and true otherwise. It appends to m_run_codes, the pair list, the pair table and the
        /// parse table.
        /// </summary>
        public bool Load()
        {
            bool ret = true;

            // An empty formula returns false before any field is touched.
            if (m_formula_to_parse == Convert.ToString(null) || m_formula_to_parse == "")
            {
                return false;
            }

            // Ends up as the number of plotted points: the common-timestamp count, later reduced
            // by the shift range.
            Int32 maxNumberOfInputValuesToReturn = 0;
            System.Collections.ArrayList allRunCodesAndYieldTypesCombinations = new System.Collections.ArrayList();

            // find all Run Code/Yield Type combinations in Formula and add them to allRunCodesAndYieldTypesCombinations
            for (int i = 0; i < allAvailableSecurities.Length; i++)
            {
                // Variable i is used only if its name appears in the formula and a run code was
                // selected for it.
                if (m_formula_to_parse.IndexOf(allAvailableSecurities[i]) >= 0 && m_securities_selected[i] != Convert.ToString(null) && m_securities_selected[i].Length > 0)
                {
                    // Removes duplicates: the first pair is added directly, and a later one is
                    // added only after every existing entry has been compared without a match.
                    if (allRunCodesAndYieldTypesCombinations.Count == 0)
                    {
                        string[] newRunCodeAndYieldType = new string[] { m_securities_selected[i], m_yield_types_selected[i] };
                        allRunCodesAndYieldTypesCombinations.Add(newRunCodeAndYieldType);
                    }
                    else
                    {
                        int allRunCodesAndYieldTypesCombinationsCount = allRunCodesAndYieldTypesCombinations.Count;
                        for (int j = 0; j < allRunCodesAndYieldTypesCombinationsCount; j++)
                        {
                            string[] anotherRunCodeAndItsYieldType = (string[])allRunCodesAndYieldTypesCombinations[j];
                            if (anotherRunCodeAndItsYieldType[0] == m_securities_selected[i] && anotherRunCodeAndItsYieldType[1] == m_yield_types_selected[i])
                            {
                                break;
                            }
                            else
                            {
                                // Reached only when no earlier entry matched, because a match
                                // breaks out of the loop.
                                if (j == allRunCodesAndYieldTypesCombinationsCount - 1)
                                {
                                    string[] newRunCodeAndYieldType = new string[] { m_securities_selected[i], m_yield_types_selected[i] };
                                    allRunCodesAndYieldTypesCombinations.Add(newRunCodeAndYieldType);
                                }
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < allRunCodesAndYieldTypesCombinations.Count; i++)
            {
                m_run_codes_and_yield_types.Add((string[])allRunCodesAndYieldTypesCombinations[i]);
                // Placeholder value, replaced by the common-time arrays below. The key is the same
                // array instance held in m_run_codes_and_yield_types, and the later assignment by
                // key relies on that.
                m_runcodes_to_time_series_table.Add((string[])allRunCodesAndYieldTypesCombinations[i], null);
            }

            // find out the datetimes at which there are Yields available for all the selected Run Code & Yield Type Pairs to be used in Formula;
            // in m_runcodes_to_time_series, save the yield type and its arraylist of values corresponding to indexInCommonTimes:
            System.Collections.ArrayList selectedTimeSeriesInFormula = new System.Collections.ArrayList();
            System.Collections.ArrayList arrayListOfDateTimeArrayLists = new System.Collections.ArrayList();
            System.Collections.ArrayList dateTimesInCommon = new System.Collections.ArrayList();
            System.Collections.ArrayList candidateDateTimes = new System.Collections.ArrayList();

            // This first pass only collects each pair's timestamp list to find the common times;
            // the values are read in the second pass below.
            foreach (string[] runCodeYieldTypePair in m_run_codes_and_yield_types)
            {
                foreach (csTimeSeries aTimeSeries in m_selected_securities_time_series)
                {
                    // Matching ignores case, and only the first matching series is used for each
                    // pair.
                    if (aTimeSeries.prop_run_code.ToUpper() == runCodeYieldTypePair[0].ToUpper() && aTimeSeries.prop_yield_property_selected.ToUpper() == runCodeYieldTypePair[1].ToUpper())
                    {
                        selectedTimeSeriesInFormula.Add(aTimeSeries);
                        DateTime[] dateTimeArray = aTimeSeries.GetDateTimeColumn(true);
                        System.Collections.ArrayList arrayListOfDateTimes = new System.Collections.ArrayList();
                        for (int i = 0; i < dateTimeArray.Length; i++)
                        {
                            arrayListOfDateTimes.Add(dateTimeArray[i]);
                        }

                        arrayListOfDateTimeArrayLists.Add(arrayListOfDateTimes);
                        break;
                    }
                }
            }

            // Starts from the first non-empty timestamp list; if every list is empty there are no
            // candidates and no common times.
            foreach (System.Collections.ArrayList anArrayListOfDateTimes in arrayListOfDateTimeArrayLists)
            {
                if (anArrayListOfDateTimes.Count > 0)
                {
                    candidateDateTimes = anArrayListOfDateTimes;
                    break;
                }
            }

            // A candidate survives only if it is in every list, so one empty list yields no common
            // times. Lists {t1, t2, t3} and {t2, t3, t4} give t2 and t3, in the order of the first
            // list.
            foreach (DateTime aDateTime in candidateDateTimes)
            {
                bool dateTimeInCommon = true;
                foreach (System.Collections.ArrayList anArrayListOfDateTimes in arrayListOfDateTimeArrayLists)
                {
                    if (anArrayListOfDateTimes.IndexOf(aDateTime) < 0)
                    {
                        dateTimeInCommon = false;
                        break;
                    }
                }

                if (dateTimeInCommon)
                {
                    dateTimesInCommon.Add(aDateTime);
                }
            }

            // Every pair's arrays below get exactly this length.
            Int32 indexInCommonTimesCount = dateTimesInCommon.Count;
            foreach (string[] runCodeYieldTypePair in m_run_codes_and_yield_types)
            {
                bool foundRunCodeYieldTypePair = false;
                foreach (csTimeSeries aTimeSeries in m_selected_securities_time_series)
                {
                    if (aTimeSeries.prop_run_code.ToUpper() == runCodeYieldTypePair[0].ToUpper() && aTimeSeries.prop_yield_property_selected.ToUpper() == runCodeYieldTypePair[1].ToUpper())
                    {
                        foundRunCodeYieldTypePair = true;

                        // Appends the run code by copying into an array one element longer.
                        string[] backupRunCodes = new string[m_run_codes.Length];
                        for (int i = 0; i < m_run_codes.Length; i++)
                        {
                            backupRunCodes[i] = m_run_codes[i];
                        }

                        m_run_codes = new string[m_run_codes.Length + 1];
                        for (int i = 0; i < m_run_codes.Length - 1; i++)
                        {
                            m_run_codes[i] = backupRunCodes[i];
                        }

                        m_run_codes[m_run_codes.Length - 1] = aTimeSeries.prop_run_code;
                        // A series with an empty yield property falls back to bid yield for its
                        // value column.
                        string yieldType = "bidYield";
                        if (aTimeSeries.prop_yield_property_selected != Convert.ToString(null) && aTimeSeries.prop_yield_property_selected != "")
                        {
                            yieldType = aTimeSeries.prop_yield_property_selected;
                        }

                        DateTime[] dateTimeArray = aTimeSeries.GetDateTimeColumn(true);
                        System.Collections.ArrayList arrayListOfDateTimes = new System.Collections.ArrayList();
                        for (int i = 0; i < dateTimeArray.Length; i++)
                        {
                            arrayListOfDateTimes.Add(dateTimeArray[i]);
                        }

                        // Position in this series of each common timestamp. Each common time
                        // appears in every list, so every slot is filled. IndexOf returns the
                        // first occurrence of a repeated timestamp.
                        int[] indexInInterDateTimeFilteredStartFinish = new int[indexInCommonTimesCount];

                        int l = 0;
                        foreach (DateTime aDateTime in dateTimesInCommon)
                        {
                            if (arrayListOfDateTimes.IndexOf(aDateTime) >= 0)
                            {
                                indexInInterDateTimeFilteredStartFinish[l] = arrayListOfDateTimes.IndexOf(aDateTime);
                                l++;
                            }
                        }

                        // One slot per common time, so the date and yield arrays of all pairs line
                        // up index by index.
                        double[] dateTimeForRunCodeAndYieldTypeInCommon = new double[indexInCommonTimesCount];
                        double[] yieldsForRunCodeAndYieldTypeInCommon = new double[indexInCommonTimesCount];

                        // The full value column, indexed by the positions found above so that each
                        // yield lines up with its common time.
                        double[] yieldType_inAllDates = aTimeSeries.GetYieldDataColumn(yieldType, true);
                        for (int i = 0; i < indexInCommonTimesCount; i++)
                        {
                            DateTime dateAt = (DateTime)dateTimesInCommon[i];
                            dateTimeForRunCodeAndYieldTypeInCommon[i] = dateAt.ToOADate();
                            yieldsForRunCodeAndYieldTypeInCommon[i] = yieldType_inAllDates[indexInInterDateTimeFilteredStartFinish[i]];
                        }

                        System.Collections.ArrayList dateTimeAndYieldValues_inCommon = new System.Collections.ArrayList();
                        dateTimeAndYieldValues_inCommon.Add(dateTimeForRunCodeAndYieldTypeInCommon);
                        dateTimeAndYieldValues_inCommon.Add(yieldsForRunCodeAndYieldTypeInCommon);
                        // Writes through the original key instance, so the later key scans find
                        // this pair's data.
                        m_runcodes_to_time_series_table[runCodeYieldTypePair] = dateTimeAndYieldValues_inCommon;

                        // keep the smallest number of data points over all Run Code/Yield Types
                        if (maxNumberOfInputValuesToReturn == 0)
                        {
                            // Both arrays have the common-time length, so the minimum stays equal
                            // to the common count; with no common times it stays 0.
                            maxNumberOfInputValuesToReturn = Math.Min(dateTimeForRunCodeAndYieldTypeInCommon.Length, yieldsForRunCodeAndYieldTypeInCommon.Length);
                        }
                        else
                        {
                            if (maxNumberOfInputValuesToReturn > Math.Min(dateTimeForRunCodeAndYieldTypeInCommon.Length, yieldsForRunCodeAndYieldTypeInCommon.Length))
                            {
                                maxNumberOfInputValuesToReturn = Math.Min(dateTimeForRunCodeAndYieldTypeInCommon.Length, yieldsForRunCodeAndYieldTypeInCommon.Length);
                            }
                        }

                        break;
                    }

                }

                // A single pair without a series aborts the whole load with false.
                if (!foundRunCodeYieldTypePair)
                {
                    ret = false;
                    break;
                }
            }

            if (!ret)
            {
                return ret;
            }

            //  populate Yields through the formula:
            CreateStringRunCodeShiftYieldTypeTable(m_formula_to_parse);

            // These track the most negative and the most positive shift over the variable rows;
            // because of the else, one row moves only one of them.
            int indexOfTheLowestShift = 0;
            int indexOfTheHighestShift = 0;
            foreach (string[] aRow in m_string_runcode_shift_yieldtype_table)
            {
                if (aRow[1] != "")
                {
                    // Shift text from the parser, such as "-1"; non-numeric text makes
                    // Convert.ToInt32 throw.
                    Int32 currentShift = Convert.ToInt32(aRow[2]);
                    if (currentShift > indexOfTheHighestShift)
                    {
                        indexOfTheHighestShift = currentShift;
                    }
                    else
                    {
                        if (currentShift < indexOfTheLowestShift)
                        {
                            indexOfTheLowestShift = currentShift;
                        }
                    }
                }
            }

            // Drops the shift range so that i - lowest shift + shift stays in bounds. For example,
            // 100 common points with shifts -2 and 3 leave 100 - 5 = 95 points. The lowest shift is never
            // above 0, and the highest is never below 0.
            maxNumberOfInputValuesToReturn = maxNumberOfInputValuesToReturn - (indexOfTheHighestShift - indexOfTheLowestShift);

            m_x_values = new double[maxNumberOfInputValuesToReturn];
            m_y_values = new double[maxNumberOfInputValuesToReturn];

            // The x axis uses the common dates of the first variable from index i - lowest shift, the
            // index of each point's unshifted value, so each time stays paired with its y value.
            foreach (string[] aRow in m_string_runcode_shift_yieldtype_table)
            {
                // ret marks whether this row supplied x; the loop stops after the first variable
                // row whose pair is in the table.
                ret = false;
                if (aRow[1] != "")
                {
                    // Elements 1 and 3 of the row are its run code and yield type, the same order
                    // as the table keys.
                    string[] aRunCodeYieldType = new string[] { aRow[1], aRow[3] };
                    System.Collections.ArrayList dateTimeAndYields = new System.Collections.ArrayList();

                    foreach (string[] key in m_runcodes_to_time_series_table.Keys)
                    {
                        if (key[0] == aRunCodeYieldType[0] && key[1] == aRunCodeYieldType[1])
                        {
                            ret = true;
                            dateTimeAndYields = (System.Collections.ArrayList)m_runcodes_to_time_series_table[key];
                            double[] time_array_decimal = (double[])dateTimeAndYields[0];
                            for (int i = 0; i < maxNumberOfInputValuesToReturn; i++)
                            {
                                // With a lowest shift of -1, x[0] is the second common time.
                                m_x_values[i] = time_array_decimal[i - indexOfTheLowestShift];
                            }

                            break;
                        }
                    }
                }

                if (ret)
                {
                    break;
                }
            }

            // When the tick-data flag is set, y is the first variable's raw yield and the formula
            // is not evaluated. It is read from the same index as x.
            if (m_original_tick_data.LoadedUsingTickFiles)
            {
                foreach (string[] aRow in m_string_runcode_shift_yieldtype_table)
                {
                    ret = false;
                    if (aRow[1] != "")
                    {
                        string[] aRunCodeYieldType = new string[] { aRow[1], aRow[3] };
                        System.Collections.ArrayList dateTimeAndYields = new System.Collections.ArrayList();

                        foreach (string[] key in m_runcodes_to_time_series_table.Keys)
                        {
                            if (key[0] == aRunCodeYieldType[0] && key[1] == aRunCodeYieldType[1])
                            {
                                ret = true;

                                dateTimeAndYields = (System.Collections.ArrayList)m_runcodes_to_time_series_table[key];
                                double[] yield_array_propogated = (double[])dateTimeAndYields[1];
                                for (int i = 0; i < maxNumberOfInputValuesToReturn; i++)
                                {
                                    // This uses the same index as x, so with a lowest shift of -2,
                                    // y[0] is the third common yield.
                                    m_y_values[i] = yield_array_propogated[i - indexOfTheLowestShift];
                                }
                                break;
                            }
                        }
                    }

                    if (ret)
                    {
                        break;
                    }
                }
            }
            else
            {
                // if the there is a single formula then treat the variables S1, S2, ...
                // as strings and parse the formula from beginning to the end; otherwise:
                //	evaluate the parenthesized element of the formula
                //	see assumptions made below on order and the treament of
                //	the RPN function

                ExpressionParser.RPNParser anRPNParser = new ExpressionParser.RPNParser();
                // One evaluation per point; the expression string is rebuilt from the parse table
                // for each point with that point's values.
                for (int i = 0; i < maxNumberOfInputValuesToReturn; i++)
                {
                    // Starts as null; C# string concatenation treats null as empty.
                    string formulaStringAtBeginToEnd = Convert.ToString(null);
                    // parse through the formula from the first element to the last:
                    foreach (string[] aRow in m_string_runcode_shift_yieldtype_table)
                    {
                        // Literal rows are copied as they are, spaces included.
                        if (aRow[1] == "")
                        {
                            // it's a formula operator
                            formulaStringAtBeginToEnd = formulaStringAtBeginToEnd + aRow[0];
                        }
                        else
                        {
                            // it's a security with a runcode a shift and a yield type:
                            string[] aRunCodeYieldType = new string[] { aRow[1], aRow[3] };
                            // For "S1 - S1[k-1]" the rows carry shifts 0 and -1, so the lowest is
                            // -1 and the highest 0. With 100 common points, 99 remain, and for i =
                            // 0 the string is yield[1] - yield[0], plotted at x = time[1].
                            Int32 aShift = Convert.ToInt32(aRow[2]);
                            System.Collections.ArrayList dateTimeAndYields = new System.Collections.ArrayList();

                            foreach (string[] key in m_runcodes_to_time_series_table.Keys)
                            {
                                if (key[0] == aRunCodeYieldType[0] && key[1] == aRunCodeYieldType[1])
                                {
                                    dateTimeAndYields = (System.Collections.ArrayList)m_runcodes_to_time_series_table[key];
                                    double[] yield_array_propogated = (double[])dateTimeAndYields[1];
                                    // i - indexOfTheLowestShift + aShift is used to propogate any shift that might be present in the 
                                    // RunCodeShiftYieldType structures that are added as strings to formulaStringAtBeginToEnd
                                    formulaStringAtBeginToEnd = formulaStringAtBeginToEnd + Convert.ToString(yield_array_propogated[i - indexOfTheLowestShift + aShift]);
                                    break;
                                }
                            }
                        }
                    }
                    // The built text, for example "4.1 - 4.05", goes to the RPN parser, and its
                    // result is turned into a string and converted back to double.
                    string evaluatedValue = anRPNParser.EvaluateExpression(formulaStringAtBeginToEnd, typeof(double), false, null).ToString();
                    m_y_values[i] = Convert.ToDouble(evaluatedValue);
                }
            }

            // treatment below is specific for dealing with data loaded via tick files
            // directly or indirectly (tick data -> minute files -> time series objects);
            // NOTE (2/1/12) this also includes data loaded from liquid spreads into the
            // time series object
            foreach (string securityVariable in allAvailableSecurities)
            {
                // Volume series are built only when the formula equals a variable name such as
                // "S1". With any operator or shift present this block is skipped, and the volume
                // fields keep whatever they held.
                if (m_formula_to_parse == securityVariable)
                {
                    foreach (string[] runCodeYieldTypePair in m_run_codes_and_yield_types)
                    {
                        foreach (csTimeSeries aTimeSeries in m_selected_securities_time_series)
                        {
                            // There is no break after a match, so if several series match a pair,
                            // the data of the last one remains in the fields.
                            if (aTimeSeries.prop_run_code.ToUpper() == runCodeYieldTypePair[0].ToUpper() && aTimeSeries.prop_yield_property_selected.ToUpper() == runCodeYieldTypePair[1].ToUpper())
                            {
                                DateTime[] dateTimesAllTimeSeries = aTimeSeries.GetDateTimeColumn(true);
                                // The loop below indexes this column by timestamp position, so it
                                // must be at least as long as the timestamp column.
                                double[] volumeTimeSeries = aTimeSeries.GetYieldDataColumn("Volume", true);
                                List<DateTime> dateTimesAllTimeSeriesPositiveVolumes = new List<DateTime>();
                                List<double> volumes = new List<double>();
                                Dictionary<int, int> positiveVolumeIndicesToOriginalIndices = new Dictionary<int,int>();
                                // Keeps only points with volume above zero. Volumes {0, 5, 0, 3}
                                // give volume arrays of length 2 and the map 0 to 1, 1 to 3.
                                for (int i = 0; i < dateTimesAllTimeSeries.Length; i++)
                                {
                                    if (volumeTimeSeries[i] > 0.0)
                                    {
                                        positiveVolumeIndicesToOriginalIndices.Add(volumes.Count, i);

                                        dateTimesAllTimeSeriesPositiveVolumes.Add(dateTimesAllTimeSeries[i]);
                                        
                                        volumes.Add(volumeTimeSeries[i]);
                                    }
                                }

                                m_positiveVolumeIndicesToOriginalIndices = positiveVolumeIndicesToOriginalIndices;

                                m_x_values_volume = new double[Math.Min(dateTimesAllTimeSeriesPositiveVolumes.Count,volumes.Count)];
                                m_y_values_volume = new double[Math.Min(dateTimesAllTimeSeriesPositiveVolumes.Count, volumes.Count)];

                                for (int i = 0; i < m_x_values_volume.Length; i++)
                                {
                                    m_x_values_volume[i] = dateTimesAllTimeSeriesPositiveVolumes[i].ToOADate();
                                    m_y_values_volume[i] = volumes[i];
                                }


                                // Bid and ask volumes cover every point of the series, zero or
                                // not, in prop_time_series order.
                                m_x_values_bid_volume = new double[aTimeSeries.prop_time_series.Count];
                                m_y_values_bid_volume = new double[aTimeSeries.prop_time_series.Count];
                                m_x_values_ask_volume = new double[aTimeSeries.prop_time_series.Count];
                                m_y_values_ask_volume = new double[aTimeSeries.prop_time_series.Count];
                                int j = 0;
                                foreach (csYieldData aYieldData in aTimeSeries.prop_time_series)
                                {
                                    m_x_values_bid_volume[j] = m_x_values_ask_volume[j] = aYieldData.prop_value_time.ToOADate();
                                    m_y_values_bid_volume[j] = aYieldData.prop_bid_volume;
                                    m_y_values_ask_volume[j] = aYieldData.prop_ask_volume;
                                    j++;
                                }

                                // The aggregates are taken from the series as it returns them.
                                m_priceToVolume = aTimeSeries.PriceToVolume;
                                m_priceToBidVolume = aTimeSeries.PriceToBidVolume;
                                m_priceToAskVolume = aTimeSeries.PriceToAskVolume;
                                m_timeToPriceToVolume = aTimeSeries.TimeToPriceToVolume;
                                m_timeToPriceToBidVolume = aTimeSeries.TimeToPriceToBidVolume;
                                m_timeToPriceToAskVolume = aTimeSeries.TimeToPriceToAskVolume;
                            }
                        }
                    }
                    // At most one variable name can equal the formula, so the search stops after
                    // it.
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the plot from the per-day tick series given to the list constructor. It
        /// concatenates their points in list order, keeps the unresampled merged data in
        /// m_original_tick_data, then resamples and plots the last yields. Bid, ask and
        /// positive-volume series come from the resampled points, and the method always returns
        /// true.
        /// </summary>
        public bool LoadTickData()
        {
            // Resampling interval in seconds, read from the analysis form's static setting when
            // the method runs.
            double sampleInterval = frmTimeSeriesAnalysis.DataFrequencyInSeconds;
            List<csYieldData> originalYieldDataList = new List<csYieldData>();

            foreach (csTimeSeries aTickSeriesPerDay in m_original_tick_data_time_series_list)
            {
                foreach (csYieldData aYieldData in aTickSeriesPerDay.prop_time_series)
                {
                    originalYieldDataList.Add(aYieldData);
                }
            }

            // Merged raw series, before any resampling.
            csTimeSeries originalTickData = new csTimeSeries();
            originalTickData.LoadUsingSuppliedData(originalYieldDataList);
            m_original_tick_data.LoadedUsingTickFiles = true;
            // m_original_tick_data ends up holding the clone taken before resampling.
            m_original_tick_data = originalTickData.Clone();

            originalTickData.LoadedUsingTickFiles = true;
            // The resampled series replaces the local, and every plot array below is read from it.
            originalTickData = originalTickData.TransformFrequency(sampleInterval);

            // The x, y, bid and ask arrays are sized to the resampled count; the volume arrays are
            // sized later to the positive-volume count.
            m_x_values = new double[originalTickData.prop_time_series.Count];
            m_y_values = new double[originalTickData.prop_time_series.Count];
            m_x_values_bid_volume = new double[originalTickData.prop_time_series.Count];
            m_y_values_bid_volume = new double[originalTickData.prop_time_series.Count];
            m_x_values_ask_volume = new double[originalTickData.prop_time_series.Count];
            m_y_values_ask_volume = new double[originalTickData.prop_time_series.Count];

            List<DateTime> dateTimesAllTimeSeriesPositiveVolumes = new List<DateTime>();
            List<double> volumes = new List<double>();
            Dictionary<int, int> positiveVolumeIndicesToOriginalIndices = new Dictionary<int, int>();
            {
                // The braces scope i so the second block can declare its own.
                int i = 0;
                foreach (csYieldData aYieldData in originalTickData.prop_time_series)
                {
                    // One timestamp is shared by the price, bid and ask arrays.
                    m_x_values[i] = m_x_values_bid_volume[i] = m_x_values_ask_volume[i] = aYieldData.prop_value_time.ToOADate();
                    m_y_values[i] = aYieldData.prop_last_yield;
                    m_y_values_bid_volume[i] = aYieldData.prop_bid_volume;
                    m_y_values_ask_volume[i] = aYieldData.prop_ask_volume;

                    // Same filter and index map as in Load; i is the index in the resampled
                    // series.
                    if (aYieldData.prop_volume > 0.0)
                    {
                        positiveVolumeIndicesToOriginalIndices.Add(volumes.Count, i);

                        dateTimesAllTimeSeriesPositiveVolumes.Add(aYieldData.prop_value_time);
                        
                        volumes.Add(aYieldData.prop_volume);
                    }

                    i = i + 1;
                }
            }

            m_positiveVolumeIndicesToOriginalIndices = positiveVolumeIndicesToOriginalIndices;

            m_x_values_volume = new double[Math.Min(dateTimesAllTimeSeriesPositiveVolumes.Count, volumes.Count)];
            m_y_values_volume = new double[Math.Min(dateTimesAllTimeSeriesPositiveVolumes.Count, volumes.Count)];
            {
                int i;
                for (i = 0; i < m_x_values_volume.Length; i++)
                {
                    m_x_values_volume[i] = dateTimesAllTimeSeriesPositiveVolumes[i].ToOADate();
                    m_y_values_volume[i] = volumes[i];
                }


                // The aggregates come from the resampled series, not from the raw clone.
                m_priceToVolume = originalTickData.PriceToVolume;
                m_priceToBidVolume = originalTickData.PriceToBidVolume;
                m_priceToAskVolume = originalTickData.PriceToAskVolume;
                m_timeToPriceToVolume = originalTickData.TimeToPriceToVolume;
                m_timeToPriceToBidVolume = originalTickData.TimeToPriceToBidVolume;
                m_timeToPriceToAskVolume = originalTickData.TimeToPriceToAskVolume;

                return true;
            }
        }

        /// <summary>
        /// Plots each bar's close at its end time, in list order; an empty list gives empty arrays.
        /// Bid, ask and volume fields are left as they were, and the method always returns true.
        /// </summary>
        public bool LoadOHLCData()
        {
            m_x_values = new double[m_original_ohlc_data_list.Count];
            m_y_values = new double[m_original_ohlc_data_list.Count];
            for (int i = 0; i < m_original_ohlc_data_list.Count; i++)
            {
                m_x_values[i] = m_original_ohlc_data_list[i].EndTime.ToOADate();
                m_y_values[i] = m_original_ohlc_data_list[i].Close;
            }

            return true;
        }
    }
}
