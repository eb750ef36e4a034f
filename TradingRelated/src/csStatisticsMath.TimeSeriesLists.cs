using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataAccess;

namespace TradingRelated
{
	/// <summary>
	/// Statistical routines common to many of my trading-related projects.
	/// </summary>
	public partial class csStatisticsMath
	{	
		#region yield, price, and log price related statistical routines

		/// <summary>
		/// Return the indices of any apparent outliers in the supplied double[] data, 
		/// where maxJumpSize is the maximum allowed difference between 
		/// adjacent values.
		/// </summary>	
		public List<int> OutlierIndices(double[] data, double maxJumpSize)
		{
			// A point is an outlier only when the jumps on both sides exceed maxJumpSize, so a
			// lasting level shift (one big jump) is not flagged. Arrays shorter than 3 give an
			// empty list.
			List<int> outlierIndices = new List<int>();
			// the first and last levels in a series can't be outliers
			for (int i = 1, count = data.Length - 1; i < count; i++)
			{
				if (Math.Abs(data[i] - data[(i-1)]) > maxJumpSize 
					&& Math.Abs(data[(i+1)] - data[i]) > maxJumpSize )
				{
					outlierIndices.Add(i);
				}
			}
			return outlierIndices;
		} // end of OutlierIndices(double[] data, double maxJumpSize)

		/// <summary>
		/// Return the indices of any apparent outliers in the supplied double[] data, 
		/// where maxJumpSize is the maximum allowed difference between 
		/// adjacent values, and where another valid level must closely follow
		/// the second value after an outlier pair.
		/// </summary>
		public List<int> OutlierIndices(double[] data, double maxJumpSize, int consecutiveValidLevelsRequired)
		{
			List<int> outlierIndices = new List<int>();
			// the first and last levels in a series can't be outliers
			int count1 = data.Length - 1;
			// First pass: every index whose jump from the previous value exceeds maxJumpSize.
			// Index 0 is never included.
			List<int> outlierIndices1 = new List<int>();
			for (int i = 1; i < count1; i++)
			{
				if (Math.Abs(data[i] - data[(i-1)]) > maxJumpSize)
				{
						outlierIndices1.Add(i);
				}
			}
			
			// check for closely spaced outlier pairs like 0, 1, 10, 11, etc.
			// or the last 1 in a row for the data like 2, 5, 6, 9
			for (	int j = outlierIndices1.Count - 1, k = 1; 
					k <= j; 
					k++)
			{
				if (outlierIndices1[k] - outlierIndices1[(k-1)] <= consecutiveValidLevelsRequired)
				{
					for (
						int m = outlierIndices1[(k-1)]; 
						m < outlierIndices1[k]; 
						m++		
						)
					{
						// The later jump index itself is excluded, because at that index the
						// series returns to a valid level.
						outlierIndices.Add(m);					
					}						
				}
			}
			
			return outlierIndices;					
		} // end of OutlierIndices(double[] data, double maxJumpSize, int consecutiveValidLevelsRequired)

		/// <summary>
		/// Find the maximum allowable jump size as the specified mutiple 
		/// of the smallest jump size.
		/// </summary>
		public List<int> OutlierIndices(	double[] data, 
											int maxTicksAllowed, 
											int consecutiveValidLevelsRequired)
		{
			// Jumps at or below 1e-10 count as no change, so repeated values do not set the
			// minimum jump to zero.
			double unrealisticSmallNumberToCoun = 0.0000000001;
			double maxJumpSize = 0.0;
			
			// find the smallest jump size
			double size = 1000000000.0;
			double temp = 0.0;
			for (	int i = 1; 
					i < data.Length; 
					i++)
			{
				temp = Math.Abs(data[i] - data[(i-1)]);
				if (temp > unrealisticSmallNumberToCoun && temp < size)
				{				
					size = temp;
				}
			}
			
			// find the maximum allowable jump size as the 
			// specified mutiple of smallest jump size.
			// note .5 just adds a little cushion here 
			maxJumpSize = (maxTicksAllowed + 0.5) * size;
			
			return OutlierIndices(    data, 
			                       		maxJumpSize, 
			                       		consecutiveValidLevelsRequired);
		} // end of OutlierIndices(    double[] data, 
		  //	                        int maxTicksAllowed, 
		  //	                        int consecutiveValidLevelsRequired)
		#endregion yield, price, and log price related statistical routines
		
		#region get time series lists
		
		/// <summary>
		/// Take a yield, price, or log price data in the form of a double[] array
		/// and determine if the series has positive or negative bias.  For yields or 
		/// log prices  this bias is dertermined by the first threshold violation 
		/// in either direction.  For prices the default bias parameter is zero.
		/// </summary>		
		public double GetSeriesInitialUpBias(double[] vector, double threshold)
		{	
			// Returns 0 for an empty vector, or when the values up to the first crossing have zero
			// range. Otherwise it returns (vector[cross] - vector[0]) / range.
			double upBias = 0.0;
			
			if (vector.Length == 0)
			{
				return upBias;
			}
			
			// get the first value in the series to exceed the threshold
			int indexOfFirstThresholdCrossing = IndexOfFirstThresholdCrossing(vector, threshold);
			
			// extract the appropriate subarray
			double[] subArray = GetSubArray(vector, 0, indexOfFirstThresholdCrossing);
			
			// find the bias as:
			// (y[indexOfFirstThresholdCrossing] - y[0])/max fo preceding values
			double subArrayRange = Range(subArray);
			if (subArrayRange > 0.0)
			{
				upBias = (vector[indexOfFirstThresholdCrossing] - vector[0]) 
				/ subArrayRange;
			}
			
			return upBias;
		} // end of GetSeriesInitialUpBias
		
		/// <summary>
		/// For a given run code get a time series object that containing initialized 
		/// data from 7:20 to 14:00 on the specified date.
		/// </summary>
		public ArrayList GetTimeSeriesList(	DateTime date, 
											string[] runCodes, 
											double tickFrequencyInSeconds)
		{
			// Series that come back empty after loading and resampling are dropped, so the result
			// can be shorter than runCodes and its positions need not match runCodes.
			ArrayList timeSeriesList = new ArrayList();											
			csTimeSeries csTimeSeries;
			
			foreach (string runCode in runCodes)
			{
				csTimeSeries = new csTimeSeries(runCode, date, "lastYield");
				csTimeSeries.Load();
				csTimeSeries = csTimeSeries.TransformFrequency(tickFrequencyInSeconds, true);
				if (csTimeSeries.prop_time_series.Count > 0)
				{	
					timeSeriesList.Add(csTimeSeries);
				}
			}
			
			return timeSeriesList;			
		} // end of GetTimeSeriesList
		
		public ArrayList GetTimeSeriesListWithoutGapsFilledIn(DateTime date, string[] runCodes)
		{
			ArrayList timeSeriesList = new ArrayList();											
			csTimeSeries csTimeSeries;
			
			foreach (string runCode in runCodes)
			{
				csTimeSeries = new csTimeSeries(runCode, date, "lastYield");
				csTimeSeries.Load();
				if (csTimeSeries.prop_time_series.Count > 0)
				{	
					timeSeriesList.Add(csTimeSeries);
				}
			}
			
			return timeSeriesList;			
		} // end GetTimeSeriesListWithoutGapsFilledIn

		public ArrayList GetTimeSeriesListWithoutGapsFilledIn(	DateTime startTime,
																DateTime endTime,
																string[] runCodes)
		{
			ArrayList timeSeriesList = new ArrayList();											
			// The series is constructed with the start day at midnight; the actual window comes
			// only from startTime/endTime passed to Load.
			DateTime arbitraryDate = new DateTime(	startTime.Year, 
													startTime.Month, 
													startTime.Day, 
													0, 
													0, 
													0, 
													0);
			csTimeSeries csTimeSeries;
			
			foreach (string runCode in runCodes)
			{
				csTimeSeries = new csTimeSeries(runCode, arbitraryDate, "lastYield");
				csTimeSeries.Load(startTime, endTime);
				if (csTimeSeries.prop_time_series.Count > 0)
				{	
					timeSeriesList.Add(csTimeSeries);
				}
			}
			
			return timeSeriesList;			
		} //end GetTimeSeriesListWithoutGapsFilledIn

		public ArrayList GetTimeSeriesListWithoutGapsFilledIn(	DateTime startTime,
																DateTime endTime,
																string[] runCodes,
																bool usePricesInsteadOfYields)
		{
			ArrayList timeSeriesList = new ArrayList();											
			DateTime arbitraryDate = new DateTime(	
				startTime.Year, startTime.Month, startTime.Day, 0, 0, 0, 0);
			csTimeSeries csTimeSeries;
			
			foreach (string runCode in runCodes)
			{
				csTimeSeries = new csTimeSeries(runCode, arbitraryDate, "lastYield");
				// Whichever loader runs, the series is still constructed with the "lastYield"
				// property name.
				if (!usePricesInsteadOfYields)
				{
					csTimeSeries.Load(startTime, endTime);					
				}
				else
				{
					csTimeSeries.LoadUsingPrices(startTime, endTime);
				}
				if (csTimeSeries.prop_time_series.Count > 0)
				{	
					timeSeriesList.Add(csTimeSeries);
				}
			}
			
			return timeSeriesList;			
		} //end GetTimeSeriesListWithoutGapsFilledIn
		#endregion

		#region synchronized time series lists
		
		/// <summary>
		/// For a given run code get a time series object that containing initialized 
		/// data from 7:20 to 14:00 on the specified date.
		/// </summary>
		public ArrayList GetSynchronizedTimeSeriesList(	DateTime date, 
														string[] runCodes, 
														double tickFrequencyInSeconds)
		{
			string yieldProperty = "lastYield";
			ArrayList timeSeriesList = GetSynchronizedTimeSeriesList( 
				date, runCodes, tickFrequencyInSeconds, yieldProperty);
			
			return timeSeriesList;			
		} // end of GetSynchronizedTimeSeriesList
						  
		public ArrayList GetSynchronizedTimeSeriesList(	DateTime date, 
														string[] runCodes, 
														double tickFrequencyInSeconds,
														string yieldType)
		{
			// get an array list of the repsective time series
			ArrayList timeSeriesList = new ArrayList();				
			
			// get the common start and end times.
			// the start time will be the latest first update at or after 7:20 am
			// whereas the end time will be the earliest last update at or before 2:00 pm
			DateTime endTime = new DateTime(date.Year, date.Month, date.Day, 14, 0, 0);
			DateTime startTime = new DateTime(date.Year, date.Month, date.Day, 7, 20, 0);
			csTimeSeries csTimeSeries;
			csYieldData endYieldData, startYieldData;
			foreach (string runCode in runCodes)
			{
				csTimeSeries = new csTimeSeries(runCode, date, yieldType);
				csTimeSeries.Load();
				csTimeSeries = csTimeSeries.TransformFrequency(tickFrequencyInSeconds, true);
				if (csTimeSeries.prop_time_series.Count > 0)
				{	
					endYieldData = csTimeSeries.prop_time_series[(csTimeSeries.prop_time_series.Count - 1)];				
					startYieldData = csTimeSeries.prop_time_series[0];								
					if (endYieldData.prop_value_time < endTime)
					{
						endTime = endYieldData.prop_value_time;
					}
					if (startYieldData.prop_value_time > startTime)
					{
						startTime = startYieldData.prop_value_time;
					}
					timeSeriesList.Add(csTimeSeries);
				}
			}
			
			// select the appropriate data series based on start time and end time
			csTimeSeries tempCsTimeSeriesObject;
			// Trimming runs only after every series has been loaded, because the window can only
			// narrow as more series are seen.
			for (int i = 0; i < timeSeriesList.Count; i++)
			{
				tempCsTimeSeriesObject = (csTimeSeries)timeSeriesList[i];
				timeSeriesList[i] = tempCsTimeSeriesObject.SelectRangeSeries(startTime, endTime, false);
			}
			
			return timeSeriesList;			
		} // end of GetSynchronizedTimeSeriesList

		
		/// <summary>
		/// Return a 2-D double array of last yields with one column for each
		/// csTimeSeries object in the supplied synchronized list.
		/// </summary>
		public double[,] ExtractYieldsFromSynchronizedTimeSeriesList(ArrayList timeSeriesList)
		{
			string yieldType = "lastYield";
			double[,] yieldSeries = ExtractYieldsFromSynchronizedTimeSeriesList(    timeSeriesList, yieldType);
			
			return yieldSeries;
		} // ExtractYieldsFromSynchronizedTimeSeriesList

		public double[,] ExtractYieldsFromSynchronizedTimeSeriesList(ArrayList timeSeriesList, string yieldType)
		{
			// find the largest number of data points
			int maxDataPoints = 0;
			foreach (csTimeSeries csTimeSeries in timeSeriesList)
			{
				// Rows are sized to the longest series, so the synchronized series are expected to
				// have equal lengths.
				maxDataPoints = Math.Max(maxDataPoints, (csTimeSeries.prop_time_series.Count));
			}
			double[,] synchronizedTimeSeries = new double[maxDataPoints, timeSeriesList.Count];
			csTimeSeries csTimeSeries1;
			for (int i = 0; i < timeSeriesList.Count; i++)
			{
				csTimeSeries1 = (csTimeSeries)timeSeriesList[i];
				SetColumn(synchronizedTimeSeries, i, (csTimeSeries1.GetYieldDataColumn(yieldType, false)));
			}
			
			return synchronizedTimeSeries;
		} // ExtractYieldsFromSynchronizedTimeSeriesList

		/// <summary>
		/// returns a simple vector containing the time column of the first csTimeSeries object
		/// </summary>
		public double[] ExtractTimesFromSynchronizedTimeSeriesList(ArrayList timeSeriesList)
		{
			// Times come from the first series only, on the assumption that all series in the list
			// share the same timestamps. An empty list gives an empty array.
			double[] timeSeries = new double[0];
			if (timeSeriesList.Count > 0)
			{
				csTimeSeries csTimeSeries = (csTimeSeries)timeSeriesList[0];
				DateTime[] dateTimeColumn = csTimeSeries.GetDateTimeColumn(false);
				timeSeries = new double[dateTimeColumn.Length];
				for (int i = 0; i < dateTimeColumn.Length; i++)
				{
					// Times are returned as OLE Automation dates (days since 30 Dec 1899 as a
					// double), which fit the double[] shape of the yield output.
					timeSeries[i] = dateTimeColumn[i].ToOADate();
				}			
			}
			return timeSeries; 
		}

		public ArrayList SynchronizeTimeSeriesList(ArrayList timeSeriesList)
		{
			ArrayList selectedTimeSeriesList = new ArrayList();
			// endTime starts at the closing bound (14:00) and shrinks to the earliest last update,
			// while startTime starts at the opening bound (7:20) and grows to the latest first
			// update. The SelectRangeSeries(startTime, endTime) call below passes open, then close.
			DateTime endTime = new DateTime(1, 1, 1);
			DateTime startTime = new DateTime(1, 1, 1);
			// get reasonable starting and ending times
			foreach (csTimeSeries csTimeSeries in timeSeriesList)
			{
				if (csTimeSeries.prop_time_series.Count > 0)
				{	
					// The bounds use the value date of the first non-empty series, so all series
					// are assumed to be on that date. If every series is empty, the list returned
					// is empty.
					endTime = new DateTime(	csTimeSeries.prop_value_date.Year, 
												csTimeSeries.prop_value_date.Month, 
												csTimeSeries.prop_value_date.Day, 
												14, 
												0, 
												0);
					startTime = new DateTime(	csTimeSeries.prop_value_date.Year, 
											csTimeSeries.prop_value_date.Month, 
											csTimeSeries.prop_value_date.Day, 
											7, 
											20, 
											0);
					break;
				}
			}
			
			foreach (csTimeSeries csTimeSeries in timeSeriesList)
			{
				
				if (csTimeSeries.prop_time_series.Count > 0)
				{	
					csYieldData endYieldData = csTimeSeries.prop_time_series[(csTimeSeries.prop_time_series.Count - 1)];				
					csYieldData startYieldData = csTimeSeries.prop_time_series[0];								
					if (endYieldData.prop_value_time < endTime)
					{
						endTime = endYieldData.prop_value_time;
					}
					if (startYieldData.prop_value_time > startTime)
					{
						startTime = startYieldData.prop_value_time;
					}
					selectedTimeSeriesList.Add(csTimeSeries);
				}
			}
			// select the appropriate data series based on start time and end time
			csTimeSeries tempCsTimeSeriesObject;
			for (int i = 0; i < selectedTimeSeriesList.Count; i++)
			{
				tempCsTimeSeriesObject = (csTimeSeries)selectedTimeSeriesList[i];
				selectedTimeSeriesList[i] = tempCsTimeSeriesObject.SelectRangeSeries(startTime, endTime, false);
			}
			
			return selectedTimeSeriesList;
		}

		public ArrayList SynchronizeTimeSeriesList(	ArrayList timeSeriesList, 
													double openTimeInHours, 
													double closeTimeInHours)
		{
			ArrayList selectedTimeSeriesList = new ArrayList();
			DateTime endTime = new DateTime(1, 1, 1);
			DateTime startTime = new DateTime(1, 1, 1);
			// get reasonable starting and ending times
			foreach (csTimeSeries csTimeSeries in timeSeriesList)
			{
				if (csTimeSeries.prop_time_series.Count > 0)
				{	
					// Same roles as the overload above, with open and close given in
					// fractional hours from midnight; 7.333 is about 7:20.
					endTime = new DateTime(	csTimeSeries.prop_value_date.Year, 
												csTimeSeries.prop_value_date.Month, 
												csTimeSeries.prop_value_date.Day, 
												0, 
												0, 
												0);
					endTime = endTime.AddHours(closeTimeInHours);
					startTime = new DateTime(	csTimeSeries.prop_value_date.Year, 
											csTimeSeries.prop_value_date.Month, 
											csTimeSeries.prop_value_date.Day, 
											0, 
											0, 
											0);
					startTime = startTime.AddHours(openTimeInHours);
					break;
				}
			}
			
			foreach (csTimeSeries csTimeSeries in timeSeriesList)
			{
				
				if (csTimeSeries.prop_time_series.Count > 0)
				{	
					csYieldData endYieldData = csTimeSeries.prop_time_series[(csTimeSeries.prop_time_series.Count - 1)];				
					csYieldData startYieldData = csTimeSeries.prop_time_series[0];								
					if (endYieldData.prop_value_time < endTime)
					{
						endTime = endYieldData.prop_value_time;
					}
					if (startYieldData.prop_value_time > startTime)
					{
						startTime = startYieldData.prop_value_time;
					}
					selectedTimeSeriesList.Add(csTimeSeries);
				}
			}			
			// select the appropriate data series based on start time and end time
			csTimeSeries tempCsTimeSeriesObject;
			for (int i = 0; i < selectedTimeSeriesList.Count; i++)
			{
				tempCsTimeSeriesObject = (csTimeSeries)selectedTimeSeriesList[i];
				selectedTimeSeriesList[i] = tempCsTimeSeriesObject.SelectRangeSeries(startTime, endTime, false);
			}
			
			return selectedTimeSeriesList;
		}
		
		// returns a new ArrayList after removing bid/ask outliers from the input list
		public ArrayList RemoveBidAskOutliersFromSynchronizedTimeSeriesList(ArrayList timeSeriesList)
		{
			ArrayList returnTimeSeriesList = new ArrayList();
			// populate a dictionary of times
			Dictionary<DateTime, DateTime> masterTimeDictionary = new Dictionary<DateTime, DateTime>();
			// outlier if abs(bid - ask) is more than 2.5 times the reference spread
			double outlierFactor = 2.5;
			foreach (csTimeSeries csTimeSeries in timeSeriesList)
			{
				double tempMedianSpread = 10.0;
				double minSpread = 0.0005;
				for (int i = 0, n = Math.Min(100, csTimeSeries.prop_time_series.Count); i < n; i++)
				{
					csYieldData csYieldData = csTimeSeries.prop_time_series[i];
					double tempSpread = Math.Abs(csYieldData.prop_bid_yld - csYieldData.prop_ask_yield);
					if (tempSpread < tempMedianSpread && tempSpread > minSpread)
					{
						tempMedianSpread = tempSpread;
					}
				}
				for (int i = 0; i < csTimeSeries.prop_time_series.Count; i++)
				{
					csYieldData csYieldData = csTimeSeries.prop_time_series[i];
					double ratio = Math.Abs(csYieldData.prop_bid_yld - csYieldData.prop_ask_yield) 
												/ tempMedianSpread;
					// if ratio > outlierFactor or either of the quantities are 0 then get rid of the data						
					if (ratio > outlierFactor 
								|| csYieldData.prop_bid_quantity == 0.0 
								|| csYieldData.prop_ask_quantity == 0.0)
					{
						// A timestamp flagged in any series is removed from all of them, so the
						// series stay aligned point for point.
						if (!masterTimeDictionary.ContainsKey(csYieldData.prop_value_time))
						{
							masterTimeDictionary.Add(csYieldData.prop_value_time, csYieldData.prop_value_time);
						}						
					}
				}
			}
			// build the time series back from the masterTimeDictionary
			csTimeSeries newCsTimeSeries;
			foreach (csTimeSeries csTimeSeries in timeSeriesList)
			{
				// A new object is built, so the input series are left as they were. Filtered and
				// previous-filtered lists are reset to the surviving points.
				newCsTimeSeries = new csTimeSeries(	csTimeSeries.prop_run_code, 
													csTimeSeries.prop_value_date,
													csTimeSeries.prop_yield_property_selected);
				List<csYieldData> timeSeries = csTimeSeries.prop_time_series;
				foreach (csYieldData csYieldData in timeSeries)
				{
					if (!masterTimeDictionary.ContainsKey(csYieldData.prop_value_time))
					{
						newCsTimeSeries.prop_time_series.Add(csYieldData);
						newCsTimeSeries.prop_filtered_time_series.Add(csYieldData);
						newCsTimeSeries.prop_previous_filtered_time_series.Add(csYieldData);
					}
				}
				returnTimeSeriesList.Add(newCsTimeSeries);				
			}
			
			return returnTimeSeriesList;
		}

		#endregion

		/// <summary>
		/// Load csTimeSeries objects for the supplied run codes and return a 2-D double array
		/// of spreads between adjacent run codes.
		/// </summary>
		public double[,] GetSpreadSeriesLast(    DateTime rateDate, string[] runCodes)
															
		{
			// Only series with more than 100 points after 5-second resampling are kept. Column j
			// is kept series j+1 minus kept series j, in yield, for the common window.
			double[,] spreadSeries = new double[0,0];
			ArrayList timeSeriesList = new ArrayList();
			int numDataPoints = 0;
			// decimate all quotes
			double tickFrequencyInSeconds = 5.0;
			csTimeSeries csTimeSeries; 
			DateTime tempDate = rateDate;
			// get the common start and end times.
			// the start time will be the latest first update at or after 7:20 am
			// whereas the end time will be the earliest last update at or before 2:00 pm
			DateTime endTime = new DateTime(	tempDate.Year, 
												tempDate.Month, 
												tempDate.Day, 
												14, 
												0, 
												0);
			DateTime startTime = new DateTime(	tempDate.Year, 
												tempDate.Month, 
												tempDate.Day, 
												7, 
												20, 
												0);
			foreach (string runCode in runCodes)
			{
				csTimeSeries = new csTimeSeries(runCode, tempDate, "lastYield");
				csTimeSeries.Load();
				csTimeSeries = csTimeSeries.TransformFrequency(tickFrequencyInSeconds, true);
				if (csTimeSeries.prop_time_series.Count > 100)
				{
					csYieldData endYieldData = csTimeSeries.prop_time_series[(csTimeSeries.prop_time_series.Count - 1)];				
					csYieldData startYieldData = csTimeSeries.prop_time_series[0];								
					if (endYieldData.prop_value_time < endTime)
					{
						endTime = endYieldData.prop_value_time;
					}
					if (startYieldData.prop_value_time > startTime)
					{
						startTime = startYieldData.prop_value_time;
					}
					timeSeriesList.Add(csTimeSeries);
				}
			}
			// select the appropriate data series based on start time and end time
			for (int i = 0; i < timeSeriesList.Count; i++)
			{
				csTimeSeries = (csTimeSeries)timeSeriesList[i];
				timeSeriesList[i] = csTimeSeries.SelectRangeSeries(startTime, endTime, false);
				csTimeSeries = (csTimeSeries)timeSeriesList[i];
				// numDataPoints is taken from the last trimmed series, so all trimmed series are
				// expected to have the same count.
				numDataPoints = csTimeSeries.prop_time_series.Count;
			}
			// extract first runcode's yield series as reference
			csYieldData csYieldData;
			if (timeSeriesList.Count > 0)
			{
				// get the yield values into a numDataPoints - by - kept series array
				double[,] temp = new double[numDataPoints, timeSeriesList.Count];
				for (int i = 0; i < numDataPoints; i++)
				{
					int j = 0;
					foreach (csTimeSeries csTimeSeries1 in timeSeriesList)
					{
						csYieldData = (csYieldData)csTimeSeries1.prop_time_series[i];
						temp[i, j] = csYieldData.prop_last_yield;
						j++;
					}
				}
				// get the differences between each of the columns of the previous
				// arrat and place in a new matrix
				double[,] temp1 = new double[numDataPoints, timeSeriesList.Count - 1];
				for (int i = 0; i < temp1.GetLength(0); i++)
				{
					for (int j = 0; j < temp1.GetLength(1); j++)
					{
						temp1[i,j] = temp[i, j+1] - temp[i, j];
					}
				}
				spreadSeries = temp1;
			}
			
			return spreadSeries;
		}		
				
		/// <summary>
		/// Load csTimeSeries objects for the two run codes and return a 2-D double array
		/// of spread prices formatted as dateTime, spread pairs.
		/// </summary>
		public double[,] GetSpreadSeriesLastWithTimes(DateTime rateDate, 
													string runCode1, 
													string runCode2)
		{
			double[,] spreadSeriesWithTimes = new double[0,0];
			string[] runCodes = {runCode1, runCode2};
			ArrayList timeSeriesList = new ArrayList();
			int numDataPoints = 0;
			// decimate all quotes
			double tickFrequencyInSeconds = 5.0;
			csTimeSeries csTimeSeries;
			DateTime tempDate = rateDate;
			// get the common start and end times.
			// the start time will be the latest first update at or after 7:20 am
			// whereas the end time will be the earliest last update at or before 2:00 pm
			DateTime endTime = new DateTime(	tempDate.Year, 
												tempDate.Month, 
												tempDate.Day, 
												14, 
												0, 
												0);
			DateTime startTime = new DateTime(	tempDate.Year, 
												tempDate.Month, 
												tempDate.Day, 
												7, 
												20, 
												0);
			foreach (string runCode in runCodes)
			{
				csTimeSeries = new csTimeSeries(runCode, tempDate, "lastYield");
				csTimeSeries.Load();
				csTimeSeries = csTimeSeries.TransformFrequency(tickFrequencyInSeconds, true);
				if (csTimeSeries.prop_time_series.Count > 100)
				{
					csYieldData endYieldData = csTimeSeries.prop_time_series[(csTimeSeries.prop_time_series.Count - 1)];				
					csYieldData startYieldData = csTimeSeries.prop_time_series[0];								
					if (endYieldData.prop_value_time < endTime)
					{
						endTime = endYieldData.prop_value_time;
					}
					if (startYieldData.prop_value_time > startTime)
					{
						startTime = startYieldData.prop_value_time;
					}
					timeSeriesList.Add(csTimeSeries);
				}
			}
			// select the appropriate data series based on start time and end time
			for (int i = 0; i < timeSeriesList.Count; i++)
			{
				csTimeSeries = (csTimeSeries)timeSeriesList[i];
				timeSeriesList[i] = csTimeSeries.SelectRangeSeries(startTime, endTime, false);
				csTimeSeries = (csTimeSeries)timeSeriesList[i];
				numDataPoints = csTimeSeries.prop_time_series.Count;
			}
			// extract first runcode's yield series as reference
			csYieldData csYieldData;
			// Output exists only when both run codes pass the 100-point check. Otherwise it is a
			// 0x0 array.
			if (timeSeriesList.Count == 2)
			{
				// get the yield values into a numDataPoints - by - runCodes.Length array
				double[,] temp = new double[numDataPoints, runCodes.Length];
				double[] time = new double[numDataPoints];
				for (int i = 0; i < numDataPoints; i++)
				{
					int j = 0;
					foreach (csTimeSeries csTimeSeries1 in timeSeriesList)
					{
						csYieldData = (csYieldData)csTimeSeries1.prop_time_series[i];
						temp[i, j] = csYieldData.prop_last_yield;
						if (j == 0)
						{
							time[i] = csYieldData.prop_value_time.ToOADate();
						}
						j++;
					}
				}
				// get the differences between each of the columns of the previous
				// arrat and place in a new matrix
				double[,] temp1 = new double[numDataPoints, runCodes.Length - 1];
				for (int i = 0; i < temp1.GetLength(0); i++)
				{
					for (int j = 0; j < temp1.GetLength(1); j++)
					{
						temp1[i,j] = temp[i, j+1] - temp[i, j];
					}
				}
				spreadSeriesWithTimes = new double[temp1.GetLength(0), runCodes.Length];
				// append the tiem information
				for (int i = 0; i < temp1.GetLength(0); i++)
				{
					spreadSeriesWithTimes[i, 0] = time[i];
					// Column 1 is runCode2's yield minus runCode1's yield.
					spreadSeriesWithTimes[i, 1] = temp1[i, 0];
				}				
			}

			return spreadSeriesWithTimes;
		}
		
		public double[,] GetSpreadExtremeValues(DateTime rateDate, 
												string runCode1, 
												string runCode2,
												double threshold)
		{
			DateTime[] rateDateVector = new DateTime[0];
			double[] spreadExtremeValue = new double[0];
			// Covers midnight to 14:00 of rateDate, sorted by RateDate. Single quotes in run codes
			// are doubled so they stay inside the SQL string literals.
			DateTime startTime = new DateTime(	rateDate.Year, 
												rateDate.Month, 
												rateDate.Day, 
												0, 
												0, 
												0);
			DateTime endTime = new DateTime(	rateDate.Year, 
												rateDate.Month, 
												rateDate.Day, 
												14, 
												0, 
												0);
			string sqlString = "SELECT RateDate, ExtremeValue from tblspreadextremevalues " 
			+	" where RateDate between '"
			+	GetDatabaseDateTimeStringFromSystemDateTime(startTime) + "'"
					+ " and  '" 
			+	GetDatabaseDateTimeStringFromSystemDateTime(endTime ) + "'"
					+ " and  threshold = " + threshold
					+ " and  run_code1 = '" + (runCode1 ?? "").Replace("'", "''") + "'" 
					+ " and  run_code2 = '" + (runCode2 ?? "").Replace("'", "''") + "'"
					+ " order by RateDate";
			csQuery csQuery = new csQuery();
			DataSet dataSet = csQuery.GenericQuery(sqlString, DataAccess.Database.PersonalFutures);
			if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
			{
				rateDateVector = new DateTime[dataSet.Tables[0].Rows.Count];
				spreadExtremeValue = new double[dataSet.Tables[0].Rows.Count];
				int i = 0;
				foreach (DataRow dataRow in dataSet.Tables[0].Rows)
				{
					// A null column leaves its default slot (DateTime.MinValue or 0.0) in place,
					// so rows stay aligned by index.
					if (!dataRow.IsNull("RateDate"))
					{
						rateDateVector[i] = Convert.ToDateTime(dataRow["RateDate"].ToString().Trim());
					}
					if (!dataRow.IsNull("ExtremeValue"))
					{						
						spreadExtremeValue[i] = Convert.ToDouble(dataRow["ExtremeValue"].ToString().Trim());			
					}
					i++;
				}
			}

			double[,] dateExtremeValues = new double[rateDateVector.Length, 2];
			for (int i = 0; i < rateDateVector.Length; i++)
			{
				dateExtremeValues[i, 0] = rateDateVector[i].ToOADate();
				dateExtremeValues[i, 1] = spreadExtremeValue[i];
			}

			return dateExtremeValues;
		}
	
		public double[,] GetSpreadExtremeValues(	DateTime startDate, 
													DateTime endDate, 
													string runCode1, 
													string runCode2,
													double threshold)
		{
			DateTime[] rateDateVector = new DateTime[0];
			double[] spreadExtremeValue = new double[0];
			// Covers midnight of startDate through 14:00 of endDate.
			DateTime startTime = new DateTime(	startDate.Year, 
												startDate.Month, 
												startDate.Day, 
												0, 
												0, 
												0);
			DateTime endTime = new DateTime(	endDate.Year, 
											endDate.Month, 
											endDate.Day, 
											14, 
											0, 
											0);
			string sqlString = "SELECT RateDate, ExtremeValue from tblspreadextremevalues " 
			+	" where RateDate between '"
			+	GetDatabaseDateTimeStringFromSystemDateTime(startTime) + "'"
					+ " and  '" 
			+	GetDatabaseDateTimeStringFromSystemDateTime(endTime ) + "'"
					+ " and  threshold = " + threshold
					+ " and  run_code1 = '" + (runCode1 ?? "").Replace("'", "''") + "'" 
					+ " and  run_code2 = '" + (runCode2 ?? "").Replace("'", "''") + "'"
					+ " order by RateDate";
			csQuery csQuery = new csQuery();
			DataSet dataSet = csQuery.GenericQuery(sqlString, DataAccess.Database.PersonalFutures);
			if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
			{
				rateDateVector = new DateTime[dataSet.Tables[0].Rows.Count];
				spreadExtremeValue = new double[dataSet.Tables[0].Rows.Count];
				int i = 0;
				foreach (DataRow dataRow in dataSet.Tables[0].Rows)
				{
					if (!dataRow.IsNull("RateDate"))
					{
						rateDateVector[i] = Convert.ToDateTime(dataRow["RateDate"].ToString().Trim());
					}
					if (!dataRow.IsNull("ExtremeValue"))
					{						
						spreadExtremeValue[i] = Convert.ToDouble(dataRow["ExtremeValue"].ToString().Trim());			
					}
					i++;
				}
			}

			double[,] dateExtremeValues = new double[rateDateVector.Length, 2];
			for (int i = 0; i < rateDateVector.Length; i++)
			{
				dateExtremeValues[i, 0] = rateDateVector[i].ToOADate();
				dateExtremeValues[i, 1] = spreadExtremeValue[i];
			}

			return dateExtremeValues;
		}
		
		/// <summary>
		/// Load tick data for two run codes and return a 2-D double array
		/// of times, ask/bid spreads, bid/ask spreads and their difference.
		/// </summary>
		public double[,] GetSpreadSeries(	DateTime date, 
											string runCode1, 
											string runCode2)
															
		{
			// Pairs each tick of runCode1 with the latest runCode2 tick at or before it. The
			// columns are [OADate, ask1 - bid2, bid1 - ask2, (bid1 - ask2) - (ask1 - bid2)]. Fewer
			// than 10 ticks in either series returns a 0x0 array.
			double[,] spreadSeries = new double[0,0];
			ArrayList timeArraylist = new ArrayList();
			ArrayList temp1Arraylist = new ArrayList();
			ArrayList temp2Arraylist = new ArrayList();
			DateTime startTime = new DateTime(	date.Year, 
												date.Month, 
												date.Day, 
												7, 
												0, 
												0);
			csTimeSeries csTimeSeries1 = new csTimeSeries(runCode1, startTime);
			csTimeSeries1.LoadTickData(startTime); 
			csTimeSeries csTimeSeries2 = new csTimeSeries(runCode2, startTime);
			csTimeSeries2.LoadTickData(startTime); 
			if (csTimeSeries1.prop_time_series.Count < 10 || csTimeSeries2.prop_time_series.Count < 10)
			{
				return spreadSeries;
			}
			csYieldData yieldDataTemp = (csYieldData)csTimeSeries2.prop_time_series[0];
			csYieldData yieldData2 = (csYieldData)csTimeSeries2.prop_time_series[(csTimeSeries2.prop_time_series.Count - 1)];
			// counter2 walks forward only, so the pairing is a single merge pass. This relies on
			// both tick lists being in time order.
			int startCounter = 0, endCounter = 0, counter2 = 0;
			// find the begining of the csTimeSeries2 data
			for (int j = 0; j < csTimeSeries1.prop_time_series.Count; j++)
			{
				csYieldData yieldDataTemp2 = (csYieldData)csTimeSeries1.prop_time_series[j];
				// Strictly after runCode2's first tick, so the while loop below advances counter2
				// at least once and counter2 - 1 is never negative.
				if (yieldDataTemp2.prop_value_time > yieldDataTemp.prop_value_time)
				{
					startCounter = j;
					break;
				}
			}
			// find the end of the csTimeSeries2 data	
			for (int j = (csTimeSeries1.prop_time_series.Count - 1); j >= 0; j--)
			{
				csYieldData yieldDataTemp2 = (csYieldData)csTimeSeries1.prop_time_series[j];
				// Strictly before runCode2's last tick, so the while loop always stops before
				// running past the end of runCode2's ticks.
				if (yieldDataTemp2.prop_value_time < yieldData2.prop_value_time)
				{
					endCounter = j;
					break;
				}
			}
				
			for (int j = startCounter; j <= endCounter; j++)
			{
				csYieldData yieldDataTemp2 = (csYieldData)csTimeSeries1.prop_time_series[j];
				// Stops at the first runCode2 tick later than the runCode1 tick. The one before it
				// (counter2 - 1) is the latest quote at or before that time.
				while(((csYieldData)csTimeSeries2.prop_time_series[counter2]).prop_value_time <= yieldDataTemp2.prop_value_time)
				{
					counter2++;
				}
				csYieldData yieldDataTemp3 = (csYieldData)csTimeSeries2.prop_time_series[counter2 - 1];
				timeArraylist.Add(yieldDataTemp2.prop_value_time);
				temp1Arraylist.Add(yieldDataTemp2.prop_ask_yield - yieldDataTemp3.prop_bid_yld);
				temp2Arraylist.Add(yieldDataTemp2.prop_bid_yld - yieldDataTemp3.prop_ask_yield);
			}	
			spreadSeries = new double[timeArraylist.Count, 4];
			for (int i = 0; i < timeArraylist.Count; i++)
			{
				spreadSeries[i, 0] = ((DateTime)timeArraylist[i]).ToOADate();
				spreadSeries[i, 1] = (double)temp1Arraylist[i];
				spreadSeries[i, 2] = (double)temp2Arraylist[i];
				// Example: ask1 - bid2 = 0.03 and bid1 - ask2 = 0.01 give -0.02 in column 3.
				spreadSeries[i, 3] = spreadSeries[i, 2] - spreadSeries[i, 1];
			}

			return spreadSeries;
		}

		public csTimeSeries GetRateTimeSeries(	DateTime rateDate, 
												string runCode)
		{
			// If 100 or fewer points remain after filtering and resampling, the empty object
			// created here is what gets returned.
			csTimeSeries csTimeSeries = new csTimeSeries();
			ArrayList timeSeriesList = new ArrayList();
			// decimate all quotes
			double tickFrequencyInSeconds = 5.0;
			// get the common start and end times.
			// the start time will be the first update at or after 7:20 am
			// whereas the end time will be the last update at or before 2:00 pm
			DateTime tempDate = rateDate;
			DateTime endTime = new DateTime(	tempDate.Year, 
												tempDate.Month, 
												tempDate.Day, 
												14, 
												0, 
												0);
			DateTime startTime = new DateTime(	tempDate.Year, 
												tempDate.Month, 
												tempDate.Day, 
												7, 
												20, 
												0);												
			csTimeSeries = new csTimeSeries(runCode, tempDate, "bidYield");
			csTimeSeries.Load();
			// Filtering runs before resampling, so crossed quotes and zero bid quantities never
			// feed the 5-second buckets.
			csTimeSeries.FilterXGreaterEqualThanY("bidYield", "askYield", false);
			csTimeSeries.Filter("bidQty", 0.0, true);
			csTimeSeries = csTimeSeries.TransformFrequency(tickFrequencyInSeconds, true);
			if (csTimeSeries.prop_time_series.Count > 100)
			{
				csYieldData endYieldData = csTimeSeries.prop_time_series[(csTimeSeries.prop_time_series.Count - 1)];				
				csYieldData startYieldData = csTimeSeries.prop_time_series[0];								
				if (endYieldData.prop_value_time < endTime)
				{
					endTime = endYieldData.prop_value_time;
				}
				if (startYieldData.prop_value_time > startTime)
				{
					startTime = startYieldData.prop_value_time;
				}
				timeSeriesList.Add(csTimeSeries);
			}
			// select the appropriate data series based on start time and end time
			for (int i = 0; i < timeSeriesList.Count; i++)
			{
				csTimeSeries = (csTimeSeries)timeSeriesList[i];
				timeSeriesList[i] = csTimeSeries.SelectRangeSeries(startTime, endTime, false);
			}
			if (timeSeriesList.Count > 0)
			{
				csTimeSeries = (csTimeSeries)timeSeriesList[0];
			}
			return csTimeSeries;
		}
		
		/// <summary>
		/// 	Parse a tick file	 		
		/// </summary>
		public List<csYieldData> GetDataFromTickFiles(	string filePath, 
														DateTime date)
		{
			// Parses one trade tick file into csYieldData rows. Lines that fail to split or
			// convert are skipped by the empty catch, so a bad line never aborts the file, and an
			// unreadable file gives an empty list.
			List<csYieldData> dataReturnList = new List<csYieldData>();	
			List<string> temp = csIO.ReadFile( filePath );
			char[] delimiterChars = {','};		
			char[] delimiterChars1 = {':'};		
			char[] delimiterChars2 = {'.'};			
			long timeInTicks = 0, millisecondInTicks = 10000L;
			long secondInTicks = millisecondInTicks * 1000L;
			long minuteInTicks = secondInTicks * 60L;
			long hourInTicks = minuteInTicks * 60L;
			string hitString = "hit";
			// This is reassigned on every trade line before it is used, so the value set here is
			// never carried into a row.
			csYieldData.HitTake hitTake = csYieldData.HitTake.Hit;
			// Rows built here always carry an empty run code.
			string runCode = "";
			for (int i = 0; i < temp.Count; i++)
			{      
				try
				{
					// Splits into at most 10 fields, so any commas after the ninth field stay
					// inside words[9]. Only words[0] and words[4]..words[6] are read.
					string[] words = temp[i].Split(delimiterChars, 10);   
					// Only lines whose second field starts with "Tr" become rows. Every other line
					// is ignored.
					if (words[1].StartsWith("Tr"))
					{
						// The time field is split into hours, minutes and seconds. At most 3
						// parts, so hh:mm:ss.fff keeps the fraction in the third part.
						string[] words1 = words[0].Split(delimiterChars1, 3);
						long hours = 0, minutes = 0, seconds = 0, milliSeconds = 0;
						// get hours
						hours = Convert.ToInt64(words1[0]);
						// get minutes
						minutes = Convert.ToInt64(words1[1]);
						// get seconds and milliseconds if available
						if (words1[2].Length > 2)
						{
							string[] words2 = words1[2].Split(delimiterChars2, 2);
							seconds = Convert.ToInt64(words2[0]);
							// The digits after the dot are counted as whole milliseconds: "15.250"
							// gives 250 ms, but "15.25" gives 25 ms, not 250.
							milliSeconds = Convert.ToInt64(words2[1]);
						}
						else 
						{
							seconds = Convert.ToInt64(words1[2]);
						}
						// Example: "09:30:15.250" gives 9*36e9 + 30*6e8 + 15*1e7 + 250*1e4 =
						// 342,152,500,000 ticks. That is 09:30:15.250 after the date passed in, so
						// that date should be at midnight.
						timeInTicks = hourInTicks * hours 
										+ minuteInTicks * minutes 
										+ secondInTicks * seconds 
										+ millisecondInTicks * milliSeconds;
						DateTime tempDate = date.AddTicks(timeInTicks);
						double price = Convert.ToDouble(words[4]);
						double quantity = Convert.ToDouble(words[5]);
						double hitPrice = 0.0, takePrice = 0.0;
						// Any value other than the exact, case-sensitive "hit" is treated as a
						// take.
						if (words[6] == hitString)
						{
							hitPrice = quantity;
							hitTake = csYieldData.HitTake.Hit;
						}
						else
						{
							takePrice = quantity;
							hitTake = csYieldData.HitTake.Take;
						}
						// Bid/ask yields and quantities are zero. The traded quantity fills both
						// quantity slots and the hit or take slot, and the other slot stays 0.
						csYieldData yieldDataRow = new csYieldData(	
							runCode, tempDate,
							0.0, 0.0, 0.0, 0.0,
							price, quantity, quantity,
							hitPrice, takePrice, hitTake);
						dataReturnList.Add(yieldDataRow);
					}
				}
				catch 
				{
				}
			} // end of outer for
			return dataReturnList;
		} // end of GetDataFromTickFiles
		
		
		public List<csYieldData> GetDataFromTickFiles(	DateTime date,
														string runCode)
		{

			string filePartialPath = "";
			// Folder is <root>year\month\day\ with no zero padding, e.g. ...\2\7\ for 7 February.
			string temp = csUtilities.splicedTickDataFolderPath + date.Year + @"\" + date.Month + @"\" + date.Day + @"\";
			string asaRunCodeToTickFilesRunCodeInitial = csExchangeRules.AsaRunCodeToTickFilesRunCodeInitial(runCode);
			if (!csExchangeRules.IsFuturesContract(asaRunCodeToTickFilesRunCodeInitial))
			{
				filePartialPath = temp + asaRunCodeToTickFilesRunCodeInitial + ".txt";
			}	
			else
			{
				DateTime mostLiquidExpiryDate = csExchangeRules.MostLiquidExpiryMonth(asaRunCodeToTickFilesRunCodeInitial, date);
				// take into account ED1 - ED18 runcodes
				if (runCode.ToUpper().StartsWith("ED"))
				{
					// The digits after "ED" select the strip contract: ED1 keeps the most liquid
					// expiry, and ED3 moves it 6 months later (3 months per step). A run code such
					// as "ED" with no number throws here.
					int stripPosition = Convert.ToInt32(runCode.Substring(2, runCode.Length - 2));
					mostLiquidExpiryDate = mostLiquidExpiryDate.AddMonths(3 * (stripPosition - 1));
				}					
				string futuresTickerExtension = csExchangeRules.DateToTickerExtension(mostLiquidExpiryDate);
				filePartialPath = temp + asaRunCodeToTickFilesRunCodeInitial + futuresTickerExtension + ".txt";
			}		
			
			return GetDataFromTickFiles(filePartialPath, date); 
		} // end of GetDataFromTickFiles
	
		public List<csYieldData> GetDataFromTickFiles(	DateTime date,
																string runCode,
																string initialFilePath)
		{

			string filePartialPath = "";
			// Same as the overload above, but under a caller-supplied root folder instead of
			// csUtilities.splicedTickDataFolderPath.
			string temp = initialFilePath + date.Year + @"\" + date.Month + @"\" + date.Day + @"\";
			string asaRunCodeToTickFilesRunCodeInitial = csExchangeRules.AsaRunCodeToTickFilesRunCodeInitial(runCode);
			if (!csExchangeRules.IsFuturesContract(asaRunCodeToTickFilesRunCodeInitial))
			{
				filePartialPath = temp + asaRunCodeToTickFilesRunCodeInitial + ".txt";
			}	
			else
			{
				DateTime mostLiquidExpiryDate = csExchangeRules.MostLiquidExpiryMonth(asaRunCodeToTickFilesRunCodeInitial, date);
				// take into account ED1 - ED18 runcodes
				if (runCode.ToUpper().StartsWith("ED"))
				{
					int stripPosition = Convert.ToInt32(runCode.Substring(2, runCode.Length - 2));
					mostLiquidExpiryDate = mostLiquidExpiryDate.AddMonths(3 * (stripPosition - 1));
				}					
				string futuresTickerExtension = csExchangeRules.DateToTickerExtension(mostLiquidExpiryDate);
				filePartialPath = temp + asaRunCodeToTickFilesRunCodeInitial + futuresTickerExtension + ".txt";
			}		
			
			return GetDataFromTickFiles(filePartialPath, date); 
		} // end of GetDataFromTickFiles
	
		public List<csYieldData> GetDataFromTickFiles(DateTime date,
		                                                     string runCode,
		                                                     string initialFilePath,
		                                                     string expirationInfo)
		{

			string filePartialPath = "";
			string temp = initialFilePath + date.Year + @"\" + date.Month + @"\" + date.Day + @"\";
			string asaRunCodeToTickFilesRunCodeInitial = csExchangeRules.AsaRunCodeToTickFilesRunCodeInitial(runCode);
			if (!csExchangeRules.IsFuturesContract(asaRunCodeToTickFilesRunCodeInitial))
			{
				filePartialPath = temp + asaRunCodeToTickFilesRunCodeInitial + ".txt";
			}	
			else
			{
				DateTime mostLiquidExpiryDate;
				// get expiration date
				if (expirationInfo.Length > 2)
				{
					if (expirationInfo == "Volume")
					{
						mostLiquidExpiryDate = 
							csExchangeRules.MostLiquidExpiryMonth(asaRunCodeToTickFilesRunCodeInitial, date, initialFilePath);
					}
					else
					{
						mostLiquidExpiryDate = 
							csExchangeRules.MostLiquidExpiryMonth(asaRunCodeToTickFilesRunCodeInitial, date);
					}
				}
				else
				{
					mostLiquidExpiryDate = 
						csExchangeRules.NthExpiryMonth(asaRunCodeToTickFilesRunCodeInitial, date, Convert.ToInt32(expirationInfo));
				}
				string futuresTickerExtension = csExchangeRules.DateToTickerExtension(mostLiquidExpiryDate);
				filePartialPath = temp + asaRunCodeToTickFilesRunCodeInitial + futuresTickerExtension + ".txt";
			}		
			
			return GetDataFromTickFiles(filePartialPath, date); 
		} // end of GetDataFromTickFiles
	}

} // end of namespace
