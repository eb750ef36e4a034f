/*
 * Replays a binary order-book tick file into rows of a record time plus price and volume entries.
 * While replaying, it keeps two price ladders, one step apart per level: an open ("B") side that
 * runs down from its best price and a close side that runs up from its lowest price. A first pass
 * over the bytes only finds a reference price, which is the best open level once both ladders hold
 * more than one level with volume. A second pass replays the file again and keeps only entries
 * within a 500-pip band around that price. Overloads build the file path from a run code and a
 * date or a date range. The remaining methods are array helpers: clamped sub-array copies,
 * element-wise arithmetic into new arrays, joins, in-place quicksorts, smallest-step tick-size
 * estimates, and summing volume by price before a value-area calculation.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using QLNet;
using Microsoft.Win32;
using DataAccess;

namespace TradingRelated
{
  public partial class csStatisticsMath
  {
    /// <summary>
    /// Returns one row per time record in the file. Element 0 is the record time as an OLE
    /// Automation date, followed by one triple per kept entry: a side flag (1 for label B, 0 for
    /// any other label), the price, and the volume. A record whose entries all fall outside the
    /// price band still gives a row holding only its time.
    /// </summary>
    public List<List<double>> GetByteEntriesOBFXTickData(string filePath, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
    {
      List<List<double>> returnValue = new List<List<double>>();

      byte[] sourceFileAsBytes = csIO.ReadBinaryFile(filePath);
      // An empty file returns an empty list before any path parsing or ladder work.
      if (sourceFileAsBytes.LongLength == 0)
      {
        return returnValue;
      }
      
      // Each ladder has one price per step with no gaps. Open levels descend from index 0, the
      // highest open price, and close levels ascend from index 0, the lowest close price. The
      // parallel volume lists hold 0 at steps no entry has filled. This layout turns a price into
      // an index by rounding its distance from index 0 in steps.
      List<double> openDepthAll = new List<double>();
      List<double> closeDepthAll = new List<double>();
      List<double> openDepthAllVolumes = new List<double>();
      List<double> closeDepthAllVolumes = new List<double>();
      double intervalMinutes = Convert.ToDouble(timeIntervalInMinutes);
      // Interval tracking starts at midnight of the date parsed from the path and moves forward as
      // record times pass each interval end.
      DateTime intervalStart = csDatabaseRelated.GetDateFromSourcePath(filePath).Date;
      DateTime intervalEnd = intervalStart.AddMinutes(intervalMinutes);
      // Running sums of volume at levels within the depth limit of each side's best level. They
      // are adjusted on every add, overwrite and cross removal, and reset at each new interval.
      double openDepthTotalVolume = 0.0, closeDepthTotalVolume = 0.0;
      int doubleByteCount = 8, intByteCount = 4;

      string pairName = "";
      string pathWithoutExtension = "";
      int backslashIndex;
      // The pair name is the file name, without ".bin", after the last backslash. A path without
      // that extension or without a backslash leaves it empty, which selects the non-JPY step
      // size.
      if (filePath.EndsWith(".bin"))
      {
        pathWithoutExtension = filePath.Substring(0, filePath.Length - 4);//first strip extenion
        backslashIndex = pathWithoutExtension.LastIndexOf("\\");
        if (backslashIndex >= 0)
        {
          pairName = pathWithoutExtension.Substring(backslashIndex + 1);
        }
      }

      int bytesCount = 0;
      int charCount = 0;

      byte[] timeBytes = new byte[doubleByteCount];
      byte[] volumeBytes = new byte[intByteCount];

      double pipSize = 0.0;
      // Ladder steps are a tenth of a pip: 0.00001 normally, and 0.001 when the pair name contains
      // "JPY". Half a step is the tolerance in every price comparison, so float noise neither
      // creates nor misses a level.
      double tinyPipSize = 0.00001, normalPipSize = 0.001;
      if (pairName.Contains("JPY"))
      {
        pipSize = normalPipSize;
      }
      else
      {
        pipSize = tinyPipSize;
      }
      
      double halfPipSize = pipSize / 2.0; 

      // Depth limit in price from the best level: pips times ten steps, plus half a step. For
      // example, 5 pips on a non-JPY pair gives 5 × 0.00001 × 10 + 0.000005 = 0.000505, so levels
      // up to 50 steps from the best price count toward a side's total.
      double maxObfxDepthInPrice = obfxMFSIDepthInPips * pipSize * 10 + halfPipSize;

      ASCIIEncoding ascii = new ASCIIEncoding();
      // Only "B" selects the open branch; every other label byte, including "A" and "T", goes down
      // the close branch. "E" starts each entry.
      Byte byteOpenDepthStartCharacter = ascii.GetBytes("B")[0];
      Byte byteCloseDepthStartCharacter = ascii.GetBytes("A")[0];
      Byte byteBestBidAskStartCharacter = ascii.GetBytes("T")[0];
      Byte byteEntryStartCharacter = ascii.GetBytes("E")[0];

      Byte labelCharacter = byteCloseDepthStartCharacter;

      var firstPrice = 0.0;

      // First pass. Each record is one leading byte, an 8-byte time, then zero or more 14-byte
      // entries: "E", a label byte, an 8-byte double price and a 4-byte Int32 volume. The pass
      // stops once both ladders have more than one level with positive volume. A record cut short
      // throws an index exception, because the byte reads inside a record don't check the length.
      while (bytesCount < sourceFileAsBytes.LongLength)
      {
        
        bytesCount++;//move to the time bytes

        charCount = 0;
        //now get time bytes
        while (charCount < doubleByteCount)
        {
          // The time bytes are read here only to move the cursor; this pass never decodes them.
          timeBytes[charCount] = sourceFileAsBytes[bytesCount];
          charCount++;
          bytesCount++;//move to the close/open.best type bytes 
        }

        // The entry loop ends at the first byte that isn't "E", which is treated as the leading
        // byte of the next record.
        while ((bytesCount < sourceFileAsBytes.LongLength) && sourceFileAsBytes[bytesCount] == byteEntryStartCharacter)
        {
          bytesCount++;//move to the labelChar or A B T type byte
          labelCharacter = sourceFileAsBytes[bytesCount];
            bytesCount++;//move to the price bytes
            charCount = 0;
            //now get price bytes
            while (charCount < doubleByteCount)
            {
              // The time buffer is reused to hold the 8 price bytes.
              timeBytes[charCount] = sourceFileAsBytes[bytesCount];
              charCount++;
              bytesCount++;//move to the volume bytes 
            }

            double price = BitConverter.ToDouble(timeBytes, 0);

            charCount = 0;
            while (charCount < intByteCount)
            {
              volumeBytes[charCount] = sourceFileAsBytes[bytesCount];
              charCount++;
              bytesCount++;//move to the next entry start char or the next time char
            }

            // The volume is read as a signed Int32 and widened to double.
            double volume = BitConverter.ToInt32(volumeBytes, 0);

            if (labelCharacter == byteOpenDepthStartCharacter)
            {
              int count = openDepthAll.Count;
              // A positive volume adds or overwrites a level and grows the ladder if needed. A
              // zero or negative volume only overwrites a level already inside the ladder.
              if (volume > 0)
              {
                if (count == 0)
                {
                  openDepthAll.Add(price);
                  openDepthAllVolumes.Add(volume);
                  openDepthTotalVolume += volume;
                }
                else if (price > openDepthAll[0] + halfPipSize)
                {
                  // Price above the best open level: prepend one level per step down to just above
                  // the old top. For example, top 1.10000 and price 1.10003 give round(0.00003 /
                  // 0.00001) = 3 levels: 1.10003, 1.10002, 1.10001. Only the first level gets the
                  // volume, and the total always gains it because this level becomes the new best.
                  double currentPrice = price;
                  double[] insertDepthOpenValues = new double[Convert.ToInt32(Math.Round((price - openDepthAll[0]) / pipSize, 0))];
                  for (int x = 0; x < insertDepthOpenValues.Length; x++)
                  {
                    insertDepthOpenValues[x] = currentPrice;
                    currentPrice -= pipSize;
                  }

                  double[] insertDepthOpenVolumeValues = new double[insertDepthOpenValues.Length];
                  insertDepthOpenVolumeValues[0] = volume;

                  openDepthAll.InsertRange(0, insertDepthOpenValues);
                  openDepthAllVolumes.InsertRange(0, insertDepthOpenVolumeValues);

                  openDepthTotalVolume += volume;
                }
                else if (price < openDepthAll[count - 1] - halfPipSize)
                {
                  // Price below the lowest open level: append levels filled from the end so the
                  // last one equals the price. For example, bottom 1.09990 and price 1.09987 give
                  // 1.09989, 1.09988, 1.09987, with the volume only at the last. The total gains
                  // the volume only if the price is within the depth limit of the best level.
                  double currentPrice = price;
                  double[] insertDepthOpenValues = new double[Convert.ToInt32(Math.Round((openDepthAll[count - 1] - price) / pipSize, 0))];
                  for (int x = insertDepthOpenValues.Length - 1; x >= 0; x--)
                  {
                    insertDepthOpenValues[x] = currentPrice;
                    currentPrice += pipSize;
                  }

                  double[] insertDepthOpenVolumeValues = new double[insertDepthOpenValues.Length];
                  insertDepthOpenVolumeValues[insertDepthOpenValues.Length - 1] = volume;

                  openDepthAll.AddRange(insertDepthOpenValues);
                  openDepthAllVolumes.AddRange(insertDepthOpenVolumeValues);

                  if (price > openDepthAll[0] - maxObfxDepthInPrice)
                  {
                    openDepthTotalVolume += volume;
                  }
                }
                else
                {

                  // Price inside the ladder: the index is its distance in steps below the best
                  // level, so best 1.10000 and price 1.09996 give index 4. Within the depth limit,
                  // the total is corrected by new minus old volume, so a level is never counted
                  // twice.
                  int index = Convert.ToInt32(Math.Round((openDepthAll[0] - price) / pipSize, 0));

                  if (price > openDepthAll[0] - maxObfxDepthInPrice)
                  {
                    openDepthTotalVolume += volume - openDepthAllVolumes[index];
                  }
                  openDepthAllVolumes[index] = volume;
                }

                // A positive open entry crosses the close side. Close levels are removed from the
                // lowest upward while each lies no more than half a step above the open price, and
                // their volumes leave the close total. Because the close ladder ascends, only a
                // leading run can match.
                int noOfRemoves = 0;
                int count2 = closeDepthAll.Count;
                for (int x = 0; x < count2; x++)
                {
                  if (price > closeDepthAll[x] - halfPipSize)
                  {
                    closeDepthTotalVolume -= closeDepthAllVolumes[x];
                    noOfRemoves = x + 1;
                  }
                  else
                  {
                    break;
                  }
                }

                if (noOfRemoves > 0)
                {
                  closeDepthAll.RemoveRange(0, noOfRemoves);
                  closeDepthAllVolumes.RemoveRange(0, noOfRemoves);
                }
              }
              else if (count > 0 && (price > openDepthAll[count - 1] - halfPipSize) && price < openDepthAll[0] + halfPipSize)
              {
                // An open entry with zero or negative volume inside the ladder overwrites that
                // level and corrects the total. One outside the ladder is ignored, so a removal
                // never grows the ladder.
                int index = Convert.ToInt32(Math.Round((openDepthAll[0] - price) / pipSize, 0));

                if (price > openDepthAll[0] - maxObfxDepthInPrice)
                {
                  openDepthTotalVolume += volume - openDepthAllVolumes[index];
                }
                openDepthAllVolumes[index] = volume;
              }
            }
            else
            {
              // The close side mirrors the open side, with index 0 as the lowest price and indices
              // counting upward.
              int count = closeDepthAll.Count;
              if (volume > 0)
              {
                if (count == 0)
                {
                  closeDepthAll.Add(price);
                  closeDepthAllVolumes.Add(volume);
                  closeDepthTotalVolume += volume;
                }
                else if (price < closeDepthAll[0] - halfPipSize)
                {
                  // Price below the lowest close level: prepend levels rising from the price. For
                  // example, lowest 1.10010 and price 1.10007 give 1.10007, 1.10008, 1.10009, with
                  // the volume only at the first; this becomes the new best, so the total always
                  // gains it.
                  double currentPrice = price;
                  double[] insertDepthCloseValues = new double[Convert.ToInt32(Math.Round((closeDepthAll[0] - price) / pipSize, 0))];
                  for (int x = 0; x < insertDepthCloseValues.Length; x++)
                  {
                    insertDepthCloseValues[x] = currentPrice;
                    currentPrice += pipSize;
                  }

                  double[] insertDepthCloseVolumeValues = new double[insertDepthCloseValues.Length];
                  insertDepthCloseVolumeValues[0] = volume;

                  closeDepthAll.InsertRange(0, insertDepthCloseValues);
                  closeDepthAllVolumes.InsertRange(0, insertDepthCloseVolumeValues);

                  closeDepthTotalVolume += volume;
                }
                else if (price > closeDepthAll[count - 1] + halfPipSize)
                {
                  // Price above the highest close level: append levels ending at the price. The
                  // total gains the volume only within the depth limit above the lowest close
                  // level.
                  double currentPrice = price;
                  double[] insertDepthCloseValues = new double[Convert.ToInt32(Math.Round((price - closeDepthAll[count - 1]) / pipSize, 0))];
                  for (int x = insertDepthCloseValues.Length - 1; x >= 0; x--)
                  {
                    insertDepthCloseValues[x] = currentPrice;
                    currentPrice -= pipSize;
                  }

                  double[] insertDepthCloseVolumeValues = new double[insertDepthCloseValues.Length];
                  insertDepthCloseVolumeValues[insertDepthCloseValues.Length - 1] = volume;

                  closeDepthAll.AddRange(insertDepthCloseValues);
                  closeDepthAllVolumes.AddRange(insertDepthCloseVolumeValues);

                  if (price < closeDepthAll[0] + maxObfxDepthInPrice)
                  {
                    closeDepthTotalVolume += volume;
                  }
                }
                else
                {
                  // The index counts steps up from the lowest close level, so lowest 1.10010 and
                  // price 1.10013 give index 3.
                  int index = Convert.ToInt32(Math.Round((price - closeDepthAll[0]) / pipSize, 0));
                  if (price < closeDepthAll[0] + maxObfxDepthInPrice)
                  {
                    closeDepthTotalVolume += volume - closeDepthAllVolumes[index];
                  }
                  closeDepthAllVolumes[index] = volume;
                }

                // A positive close entry crosses the open side. Open levels are removed from the
                // highest downward while each lies no more than half a step below the close price,
                // and their volumes leave the open total.
                int noOfRemoves = 0;
                int count2 = openDepthAll.Count;
                for (int x = 0; x < count2; x++)
                {
                  if (price < openDepthAll[x] + halfPipSize)
                  {
                    openDepthTotalVolume -= openDepthAllVolumes[x];
                    noOfRemoves = x + 1;
                  }
                  else
                  {
                    break;
                  }
                }

                if (noOfRemoves > 0)
                {
                  openDepthAll.RemoveRange(0, noOfRemoves);
                  openDepthAllVolumes.RemoveRange(0, noOfRemoves);
                }
              }
              else if (count > 0 && (price < closeDepthAll[count - 1] + halfPipSize) && price > closeDepthAll[0] - halfPipSize)
              {
                // This mirrors the open-side overwrite: a non-positive close volume inside the
                // ladder overwrites its level, and one outside is ignored.
                int index = Convert.ToInt32(Math.Round((price - closeDepthAll[0]) / pipSize, 0));
                if (price < closeDepthAll[0] + maxObfxDepthInPrice)
                {
                  closeDepthTotalVolume += volume - closeDepthAllVolumes[index];
                }
                closeDepthAllVolumes[index] = volume;
              }
            }
        }

        // If the file ends before this condition holds, firstPrice stays 0 and the second pass's
        // band is centred on zero.
        if (openDepthAll.Count > 1 && closeDepthAll.Count > 1)
        {
          var nonZeroVolumeOpenDepths = openDepthAllVolumes.Where(t => t > 0).ToList();
          var nonZeroVolumeCloseDepths = closeDepthAllVolumes.Where(t => t > 0).ToList();
          if (nonZeroVolumeOpenDepths.Count > 1 && nonZeroVolumeCloseDepths.Count > 1)
          {
            firstPrice = openDepthAll[0];
            break;
          }
        }
      }

      // The cursor, ladders and totals are reset so the second pass replays the file from its
      // first record without state from the first pass.
      bytesCount = 0;
      charCount = 0;

      timeBytes = new byte[doubleByteCount];

      openDepthAll.Clear();
      closeDepthAll.Clear();
      openDepthAllVolumes.Clear();
      closeDepthAllVolumes.Clear();

      openDepthTotalVolume = 0.0;
      closeDepthTotalVolume = 0.0;

      // The band is 500 pips (5000 steps) either side of firstPrice, with exclusive bounds. For
      // example, firstPrice 1.10000 on a non-JPY pair keeps only prices strictly between 1.05000
      // and 1.15000.
      double maxPrice = firstPrice + pipSize * 10 * 500;
      double minPrice = firstPrice - pipSize * 10 * 500;

      while (bytesCount < sourceFileAsBytes.LongLength)
      {

        // we already have loaded the code and date from the file name, so just get the time
        bytesCount = bytesCount + 1;//move to the time bytes

        charCount = 0;
        //now get time bytes
        while (charCount < doubleByteCount)
        {
          timeBytes[charCount] = sourceFileAsBytes[bytesCount];
          charCount++;
          bytesCount++;//move to the close/open.best type bytes 
        }

        // The 8 bytes are decoded as DateTime ticks in the machine's byte order, as BitConverter
        // does.
        long timeAsLong = BitConverter.ToInt64(timeBytes, 0);

        DateTime timeFromFile = new DateTime(timeAsLong);

        var inputRowToAdd = new List<double>();

        inputRowToAdd.Add(timeFromFile.ToOADate());
        // The row is added to the result before its entries are read, so later Adds fill it in
        // place and a record without kept entries still yields a one-element row.
        returnValue.Add(inputRowToAdd);

        // When a record time passes the interval end, both totals reset and a new interval starts
        // at that time truncated to the minute. For example, 10:07:42 with 5-minute intervals
        // starts at 10:07:00 and ends at 10:12:00.
        if (timeFromFile > intervalEnd)
        {
          DateTime intervalStartActual = new DateTime(timeFromFile.Year, timeFromFile.Month, timeFromFile.Day, timeFromFile.Hour, timeFromFile.Minute, 0);//this removes the seconds, milli-seconds, etc. 

          closeDepthTotalVolume = 0.0;
          openDepthTotalVolume = 0.0;

          intervalStart = intervalStartActual;//we do this because in repeated calls the upper time is changed to the next start time and is not what the user entered
          intervalEnd = intervalStart.AddMinutes(intervalMinutes);
        }

        bool openDepthTickFoundThisTime = false;
        while ((bytesCount < sourceFileAsBytes.LongLength) && sourceFileAsBytes[bytesCount] == byteEntryStartCharacter)
        {
          openDepthTickFoundThisTime = true;
          bytesCount++;//move to the labelChar or A B T type byte
          labelCharacter = sourceFileAsBytes[bytesCount];
            bytesCount++;//move to the price bytes
            charCount = 0;
            //now get price bytes
            while (charCount < doubleByteCount)
            {
              timeBytes[charCount] = sourceFileAsBytes[bytesCount];
              charCount++;
              bytesCount++;//move to the volume bytes 
            }

            double price = BitConverter.ToDouble(timeBytes, 0);

            charCount = 0;
            while (charCount < intByteCount)
            {
              volumeBytes[charCount] = sourceFileAsBytes[bytesCount];
              charCount++;
              bytesCount++;//move to the next entry start char or the next time char
            }

            double volume = BitConverter.ToInt32(volumeBytes, 0);
            // Entries outside the band are skipped entirely: they neither reach the row nor touch
            // the ladders.
            if (price > minPrice && price < maxPrice)
            {
              if (labelCharacter == byteOpenDepthStartCharacter)
              {
                // Open-side triple: flag 1, then price and volume.
                inputRowToAdd.Add(1);
                inputRowToAdd.Add(price);
                inputRowToAdd.Add(volume);

                //handle the old open depth stuff
                int count = openDepthAll.Count;
                if (volume > 0)
                {
                  if (count == 0)
                  {
                    openDepthAll.Add(price);
                    openDepthAllVolumes.Add(volume);
                    openDepthTotalVolume += volume;
                  }
                  else if (price > openDepthAll[0] + halfPipSize)
                  {
                    double currentPrice = price;
                    double[] insertDepthOpenValues = new double[Convert.ToInt32(Math.Round((price - openDepthAll[0]) / pipSize, 0))];
                    for (int x = 0; x < insertDepthOpenValues.Length; x++)
                    {
                      insertDepthOpenValues[x] = currentPrice;
                      currentPrice -= pipSize;
                    }

                    double[] insertDepthOpenVolumeValues = new double[insertDepthOpenValues.Length];
                    insertDepthOpenVolumeValues[0] = volume;

                    openDepthAll.InsertRange(0, insertDepthOpenValues);
                    openDepthAllVolumes.InsertRange(0, insertDepthOpenVolumeValues);

                    openDepthTotalVolume += volume;
                  }
                  else if (price < openDepthAll[count - 1] - halfPipSize)
                  {
                    double currentPrice = price;
                    double[] insertDepthOpenValues = new double[Convert.ToInt32(Math.Round((openDepthAll[count - 1] - price) / pipSize, 0))];
                    for (int x = insertDepthOpenValues.Length - 1; x >= 0; x--)
                    {
                      insertDepthOpenValues[x] = currentPrice;
                      currentPrice += pipSize;
                    }

                    double[] insertDepthOpenVolumeValues = new double[insertDepthOpenValues.Length];
                    insertDepthOpenVolumeValues[insertDepthOpenValues.Length - 1] = volume;

                    openDepthAll.AddRange(insertDepthOpenValues);
                    openDepthAllVolumes.AddRange(insertDepthOpenVolumeValues);

                    if (price > openDepthAll[0] - maxObfxDepthInPrice)
                    {
                      openDepthTotalVolume += volume;
                    }
                  }
                  else
                  {

                    int index = Convert.ToInt32(Math.Round((openDepthAll[0] - price) / pipSize, 0));

                    if (price > openDepthAll[0] - maxObfxDepthInPrice)
                    {
                      openDepthTotalVolume += volume - openDepthAllVolumes[index];
                    }
                    openDepthAllVolumes[index] = volume;
                  }

                  int noOfRemoves = 0;
                  int count2 = closeDepthAll.Count;
                  for (int x = 0; x < count2; x++)
                  {
                    if (price > closeDepthAll[x] - halfPipSize)
                    {
                      closeDepthTotalVolume -= closeDepthAllVolumes[x];
                      noOfRemoves = x + 1;
                    }
                    else
                    {
                      break;
                    }
                  }

                  if (noOfRemoves > 0)
                  {
                    closeDepthAll.RemoveRange(0, noOfRemoves);
                    closeDepthAllVolumes.RemoveRange(0, noOfRemoves);
                  }
                }
                else if (count > 0 && (price > openDepthAll[count - 1] - halfPipSize) && price < openDepthAll[0] + halfPipSize)
                {
                  int index = Convert.ToInt32(Math.Round((openDepthAll[0] - price) / pipSize, 0));

                  if (price > openDepthAll[0] - maxObfxDepthInPrice)
                  {
                    openDepthTotalVolume += volume - openDepthAllVolumes[index];
                  }
                  openDepthAllVolumes[index] = volume;

                  // Only in this pass: when the best open level is overwritten with zero or less,
                  // leading levels are dropped up to the next level with positive volume, so index
                  // 0 stays a live price. For example, volumes [0, 0, 5, 3] drop two levels. If no
                  // later level has volume, volIndex stays at count and the whole ladder is
                  // cleared.
                  if (index == 0)//we fetched the best eurusd open depth price 
                  {
                    //we need to get the volume at the next EURUSD price level
                    int volIndex = count;
                    for (int x = 1; x < count; x++)
                    {
                      if (openDepthAllVolumes[x] > 0)
                      {
                        volIndex = x;
                        break;
                      }
                    }

                    openDepthAll.RemoveRange(0, volIndex);
                    openDepthAllVolumes.RemoveRange(0, volIndex);
                  }
                }
              }
              else
              {
                // Any label other than "B" is written with flag 0.
                inputRowToAdd.Add(0);
                inputRowToAdd.Add(price);
                inputRowToAdd.Add(volume);

                //handle the old open depth stuff
                int count = closeDepthAll.Count;
                if (volume > 0)
                {
                  if (count == 0)
                  {
                    closeDepthAll.Add(price);
                    closeDepthAllVolumes.Add(volume);
                    closeDepthTotalVolume += volume;
                  }
                  else if (price < closeDepthAll[0] - halfPipSize)
                  {
                    double currentPrice = price;
                    double[] insertDepthCloseValues = new double[Convert.ToInt32(Math.Round((closeDepthAll[0] - price) / pipSize, 0))];
                    for (int x = 0; x < insertDepthCloseValues.Length; x++)
                    {
                      insertDepthCloseValues[x] = currentPrice;
                      currentPrice += pipSize;
                    }

                    double[] insertDepthCloseVolumeValues = new double[insertDepthCloseValues.Length];
                    insertDepthCloseVolumeValues[0] = volume;

                    closeDepthAll.InsertRange(0, insertDepthCloseValues);
                    closeDepthAllVolumes.InsertRange(0, insertDepthCloseVolumeValues);

                    closeDepthTotalVolume += volume;
                  }
                  else if (price > closeDepthAll[count - 1] + halfPipSize)
                  {
                    double currentPrice = price;
                    double[] insertDepthCloseValues = new double[Convert.ToInt32(Math.Round((price - closeDepthAll[count - 1]) / pipSize, 0))];
                    for (int x = insertDepthCloseValues.Length - 1; x >= 0; x--)
                    {
                      insertDepthCloseValues[x] = currentPrice;
                      currentPrice -= pipSize;
                    }

                    double[] insertDepthCloseVolumeValues = new double[insertDepthCloseValues.Length];
                    insertDepthCloseVolumeValues[insertDepthCloseValues.Length - 1] = volume;

                    closeDepthAll.AddRange(insertDepthCloseValues);
                    closeDepthAllVolumes.AddRange(insertDepthCloseVolumeValues);

                    if (price < closeDepthAll[0] + maxObfxDepthInPrice)
                    {
                      closeDepthTotalVolume += volume;
                    }
                  }
                  else
                  {
                    int index = Convert.ToInt32(Math.Round((price - closeDepthAll[0]) / pipSize, 0));
                    if (price < closeDepthAll[0] + maxObfxDepthInPrice)
                    {
                      closeDepthTotalVolume += volume - closeDepthAllVolumes[index];
                    }
                    closeDepthAllVolumes[index] = volume;
                  }

                  int noOfRemoves = 0;
                  int count2 = openDepthAll.Count;
                  for (int x = 0; x < count2; x++)
                  {
                    if (price < openDepthAll[x] + halfPipSize)
                    {
                      openDepthTotalVolume -= openDepthAllVolumes[x];
                      noOfRemoves = x + 1;
                    }
                    else
                    {
                      break;
                    }
                  }

                  if (noOfRemoves > 0)
                  {
                    openDepthAll.RemoveRange(0, noOfRemoves);
                    openDepthAllVolumes.RemoveRange(0, noOfRemoves);
                  }
                }
                else if (count > 0 && (price < closeDepthAll[count - 1] + halfPipSize) && price > closeDepthAll[0] - halfPipSize)
                {
                  int index = Convert.ToInt32(Math.Round((price - closeDepthAll[0]) / pipSize, 0));
                  if (price < closeDepthAll[0] + maxObfxDepthInPrice)
                  {
                    closeDepthTotalVolume += volume - closeDepthAllVolumes[index];
                  }
                  closeDepthAllVolumes[index] = volume;
                  // This mirrors the open side: zeroing the lowest close level drops leading
                  // levels up to the next positive volume, or clears the ladder if there is none.
                  if (index == 0)//we fetched the best eurusd close depth price
                  {
                    //we need to get the volume at the next EURUSD price level
                    int volIndex = count;
                    for (int x = 1; x < count; x++)
                    {
                      if (closeDepthAllVolumes[x] > 0)
                      {
                        volIndex = x;
                        break;
                      }
                    }

                    closeDepthAll.RemoveRange(0, volIndex);
                    closeDepthAllVolumes.RemoveRange(0, volIndex);
                  }
                }
              }
            }
        }

        if (bytesCount == sourceFileAsBytes.LongLength)
        {
          if (openDepthTickFoundThisTime)
          {
            DateTime upperLimitTimeActual = new DateTime(timeFromFile.Year, timeFromFile.Month, timeFromFile.Day, timeFromFile.Hour, timeFromFile.Minute, 0);
            if (timeFromFile.Second != 0)
            {
              upperLimitTimeActual = upperLimitTimeActual.AddMinutes(1);
            }
          }
        }
      }

      return returnValue;
    }

    public List<List<double>> GetByteEntriesOBFXTickData(string runCode, DateTime date, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
    {
      // Builds the path from the folder path, the date's directory extension and the run code plus
      // ".bin", then processes that one file.
      string filePath = csUtilities.orderBookFXBinaryFolderPath + csUtilities.GetDateDirectoryExtension(date) + runCode + ".bin";

      return GetByteEntriesOBFXTickData(filePath, obfxMFSIDepthInPips, timeIntervalInMinutes);
    }

    public List<List<double>> GetByteEntriesOBFXTickData(string runCode, DateTime startDate, DateTime endDate, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
    {
      List<List<double>> returnValue = new List<List<double>>();

      // The loop compares dates only, so times of day are ignored and both ends are inclusive.
      // Saturdays are skipped. Each other day's file is read on its own, with its own reference
      // price, and its rows are appended in date order.
      for (DateTime date = startDate.Date; date.Date <= endDate.Date; date = date.AddDays(1))
      {
        if (date.DayOfWeek != DayOfWeek.Saturday)
        {
          string filePath = csUtilities.orderBookFXBinaryFolderPath + csUtilities.GetDateDirectoryExtension(date) + runCode + ".bin";
          returnValue.AddRange(GetByteEntriesOBFXTickData(filePath, obfxMFSIDepthInPips, timeIntervalInMinutes));
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Copies element by element into a new array of the same length, so later changes to either
    /// array don't affect the other.
    /// </summary>
    public double[] CloneArray(double[] values)
    {
      int rowLength = values.GetLength(0);
      double[] returnValue = new double[rowLength];
      for (int row = 0; row < rowLength; row++)
      {
        returnValue[row] = values[row];
      }
      return returnValue;
    }

    /// <summary>
    /// Copies cell by cell into a new array of the same dimensions.
    /// </summary>
    public double[,] CloneArray(double[,] values)
    {
      int rowLength = values.GetLength(0);
      int colLength = values.GetLength(1);
      double[,] returnValue = new double[rowLength, colLength];
      for (int row = 0; row < rowLength; row++)
      {
        for (int col = 0; col < colLength; col++)
        {
          returnValue[row, col] = values[row, col];
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Clamps the inclusive range to the array bounds before copying. For example, length 5 with
    /// start -2 and end 10 copies indices 0 to 4. A range that is reversed or wholly outside the
    /// array returns an empty array.
    /// </summary>
    public static double[] GetSubArray(double[] values, int startIndex, int endIndex)
    {
      double[] returnValue = new double[0];
      int actualStartValue = Math.Max(0, startIndex);
      int actualEndValue = Math.Min(values.GetLength(0) - 1, endIndex);
      if (actualStartValue <= actualEndValue)
      {
        returnValue = new double[actualEndValue - actualStartValue + 1];
        for (int i = actualStartValue; i <= actualEndValue; i++)
        {
          returnValue[i - actualStartValue] = values[i];
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Uses the same row clamping and copies every column. An empty row range returns a 0×0 array.
    /// </summary>
    public static double[,] GetSubArray(double[,] values, int startRow, int endRow)
    {
      double[,] returnValue = new double[0, 0];
      int actualStartValue = Math.Max(0, startRow);
      int actualEndValue = Math.Min(values.GetLength(0) - 1, endRow);
      if (actualStartValue <= actualEndValue)
      {
        int rowLength = (actualEndValue - actualStartValue + 1);
        int colLength = values.GetLength(1);
        returnValue = new double[rowLength, colLength];
        for (int row = actualStartValue; row <= actualEndValue; row++)
        {
          for (int col = 0; col < colLength; col++)
          {
            returnValue[row - actualStartValue, col] = values[row, col];
          }
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Picks values in the order of the given indices, so a repeated index repeats its value. An
    /// out-of-range index stops the copy at that point, and the array is returned with that slot
    /// and all later slots left at 0.
    /// </summary>
    public static double[] GetSubArray(double[] values, int[] indicesToUse)
    {
      double[] returnValue = new double[indicesToUse.Length];
      try
      {
        for (int i = 0; i < indicesToUse.Length; i++)
        {
          returnValue[i] = values[indicesToUse[i]];
        }
      }
      catch
      {

      }

      return returnValue;
    }

    /// <summary>
    /// Copies one column over the clamped row range. The column index isn't clamped, so an
    /// out-of-range column throws.
    /// </summary>
    public static double[] GetSubArray(double[,] values, int column, int startRow, int endRow)
    {
      double[] returnValue = new double[0];
      int actualStartValue = Math.Max(0, startRow);
      int actualEndValue = Math.Min(values.GetLength(0) - 1, endRow);
      if (actualStartValue <= actualEndValue)
      {
        int rowLength = (actualEndValue - actualStartValue + 1);
        returnValue = new double[rowLength];
        for (int row = actualStartValue; row <= actualEndValue; row++)
        {
          returnValue[row - actualStartValue] = values[row, column];
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Delegates to the array version through ToArray, so the clamping rules are the same.
    /// </summary>
    public static List<double> GetSubArray(List<double> values, int startIndex, int endIndex)
    {
      List<double> returnValue = new List<double>();
      returnValue.AddRange(GetSubArray(values.ToArray(), startIndex, endIndex));
      return returnValue;
    }

    /// <summary>
    /// Returns a new array with one value per row. The column index isn't checked.
    /// </summary>
    public double[] GetColumn(double[,] values, int column)
    {
      double[] returnValue = new double[values.GetLength(0)];
      for (int row = 0; row < values.GetLength(0); row++)
      {
        returnValue[row] = values[row, column];
      }
      return returnValue;
    }

    /// <summary>
    /// Writes into the given array and returns that same array. Nothing is written if the new
    /// column has more rows than the matrix or the column index is too large. A shorter new column
    /// overwrites only the top rows.
    /// </summary>
    public double[,] SetColumn(double[,] allValues, int column, double[] columnNewValues)
    {
      if ((columnNewValues.Length <= allValues.GetLength(0)) && (column < allValues.GetLength(1)))
      {
        for (int row = 0; row < columnNewValues.Length; row++)
        {
          allValues[row, column] = columnNewValues[row];
        }
      }
      return allValues;
    }

    /// <summary>
    /// Returns a new array; the input is left unchanged.
    /// </summary>
    public double[] MultiplyArray(double[] values, double multiple)
    {
      double[] returnValue = new double[values.Length];
      for (int row = 0; row < values.Length; row++)
      {
        returnValue[row] = multiple * values[row];
      }
      return returnValue;
    }

    /// <summary>
    /// The result is as long as values. Rows past the end of multiples stay 0, so values [1, 2, 3]
    /// with multiples [2, 2] give [2, 4, 0].
    /// </summary>
    public double[] MultiplyArray(double[] values, double[] multiples)
    {
      double[] returnValue = new double[values.Length];
      int rowMax = Math.Min(values.Length, multiples.Length);
      for (int row = 0; row < rowMax; row++)
      {
        returnValue[row] = multiples[row] * values[row];
      }
      return returnValue;
    }

    /// <summary>
    /// The result is as long as the shorter input; the extra elements of the longer input are
    /// dropped.
    /// </summary>
    public double[] AddArrays(double[] values1, double[] values2)
    {
      int rowMax = Math.Min(values1.Length, values2.Length);
      double[] returnValue = new double[rowMax];
      for (int row = 0; row < rowMax; row++)
      {
        returnValue[row] = values1[row] + values2[row];
      }
      return returnValue;
    }

    public double[] AddToArray(double[] values, double valueToAdd)
    {
      double[] returnValue = new double[values.Length];
      for (int row = 0; row < values.Length; row++)
      {
        returnValue[row] = values[row] + valueToAdd;
      }
      return returnValue;
    }

    /// <summary>
    /// Uses the same length rule as AddArrays and computes values1 minus values2.
    /// </summary>
    public double[] SubtractArrays(double[] values1, double[] values2)
    {
      int rowMax = Math.Min(values1.Length, values2.Length);
      double[] returnValue = new double[rowMax];
      for (int row = 0; row < rowMax; row++)
      {
        returnValue[row] = values1[row] - values2[row];
      }
      return returnValue;
    }

    /// <summary>
    /// Zero elements map to 0 rather than infinity.
    /// </summary>
    public double[] ArrayReciprocal(double[] values)
    {
      double[] returnValue = new double[values.Length];
      for (int row = 0; row < values.Length; row++)
      {
        if (values[row] != 0)
        {
          returnValue[row] = 1 / values[row];
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Copies values1 first, then values2 after it.
    /// </summary>
    public double[] JoinArrays(double[] values1, double[] values2)
    {
      double[] returnValue = new double[values1.Length + values2.Length];
      for (int row = 0; row < values1.Length; row++)
      {
        returnValue[row] = values1[row];
      }
      for (int row = 0; row < values2.Length; row++)
      {
        returnValue[row + values1.Length] = values2[row];
      }
      return returnValue;
    }

    public List<double> JoinArrays(List<double> values1, List<double> values2)
    {
      List<double> returnValue = new List<double>();
      for (int row = 0; row < values1.Count; row++)
      {
        returnValue.Add(values1[row]);
      }
      for (int row = 0; row < values2.Count; row++)
      {
        returnValue.Add(values2[row]);
      }
      return returnValue;
    }

    public List<DateTime> JoinArrays(List<DateTime> values1, List<DateTime> values2)
    {
      List<DateTime> returnValue = new List<DateTime>();
      for (int row = 0; row < values1.Count; row++)
      {
        returnValue.Add(values1[row]);
      }
      for (int row = 0; row < values2.Count; row++)
      {
        returnValue.Add(values2[row]);
      }
      return returnValue;
    }

    public List<bool> JoinArrays(List<bool> values1, List<bool> values2)
    {
      List<bool> returnValue = new List<bool>();
      for (int row = 0; row < values1.Count; row++)
      {
        returnValue.Add(values1[row]);
      }
      for (int row = 0; row < values2.Count; row++)
      {
        returnValue.Add(values2[row]);
      }
      return returnValue;
    }

    /// <summary>
    /// The result has the rows of both inputs and the larger column count. Rows from the narrower
    /// input are padded with 0, so a 2×3 and a 1×2 give a 3×3 whose last row ends in 0.
    /// </summary>
    public double[,] JoinArrays(double[,] values1, double[,] values2)
    {
      double[,] returnValue = new double[values1.GetLength(0) + values2.GetLength(0), Math.Max(values1.GetLength(1), values2.GetLength(1))];
      for (int row = 0; row < values1.GetLength(0); row++)
      {
        for (int col = 0; col < values1.GetLength(1); col++)
        {
          returnValue[row, col] = values1[row, col];
        }
      }
      for (int row = 0; row < values2.GetLength(0); row++)
      {
        for (int col = 0; col < values2.GetLength(1); col++)
        {
          returnValue[row + values1.GetLength(0), col] = values2[row, col];
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Non-positive values are negated, so zero stays zero.
    /// </summary>
    public double[] AbsoluteValuesArrayFromArray(double[] values)
    {
      double[] returnValue = new double[values.Length];
      for (int row = 0; row < values.Length; row++)
      {
        if (values[row] > 0)
        {
          returnValue[row] = values[row];
        }
        else
        {
          returnValue[row] = -values[row];
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Running total: [1, 2, 3] gives [1, 3, 6].
    /// </summary>
    public double[] PartialSumArray(double[] values)
    {
      double[] returnValue = new double[values.Length];
      double currentSum = 0;
      for (int row = 0; row < values.Length; row++)
      {
        currentSum = currentSum + values[row];
        returnValue[row] = currentSum;
      }
      return returnValue;
    }

    /// <summary>
    /// Sorts ascending in place. The empty check matters because q_sort reads numbers[left]
    /// immediately.
    /// </summary>
    public void QuickSort(int[] numbers)
    {
      if (numbers.Length > 0)
      {
        q_sort(numbers, 0, numbers.Length - 1);
      }
    }

    public void QuickSort(double[] numbers)
    {
      if (numbers.Length > 0)
      {
        q_sort(numbers, 0, numbers.Length - 1);
      }
    }

    public void QuickSort(decimal[] numbers)
    {
      if (numbers.Length > 0)
      {
        q_sort(numbers, 0, numbers.Length - 1);
      }
    }

    /// <summary>
    /// Partitions by filling holes, with the first element as the pivot. Trace [3, 1, 4, 2]: pivot
    /// 3; scanning from the right, 2 fills index 0; scanning from the left, 4 fills index 3; the
    /// pointers meet at 2, where the pivot goes, giving [2, 1, 3, 4]. The left part [2, 1] then
    /// sorts to [1, 2]. Already sorted input splits off one element per call, so recursion depth
    /// grows with the length.
    /// </summary>
    public void q_sort(int[] numbers, int left, int right)
    {
      int pivot, l_hold, r_hold;

      l_hold = left;
      r_hold = right;
      pivot = numbers[left];
      while (left < right)
      {
        while ((numbers[right] >= pivot) && (left < right))
        {
          right--;
        }
        if (left != right)
        {
          numbers[left] = numbers[right];
          left++;
        }
        while ((numbers[left] <= pivot) && (left < right))
        {
          left++;
        }
        if (left != right)
        {
          numbers[right] = numbers[left];
          right--;
        }
      }
      // The pivot value goes into the final hole, and the variable is then reused as the pivot's
      // index for the two recursive calls.
      numbers[left] = pivot;
      pivot = left;
      left = l_hold;
      right = r_hold;
      if (left < pivot)
      {
        q_sort(numbers, left, pivot - 1);
      }
      if (right > pivot)
      {
        q_sort(numbers, pivot + 1, right);
      }
    }

    /// <summary>
    /// Uses the same algorithm as the int version. The pivot variable holds the value, then the
    /// index as a double, hence the casts.
    /// </summary>
    public void q_sort(double[] numbers, int left, int right)
    {
      int l_hold, r_hold;
      double pivot;
      l_hold = left;
      r_hold = right;
      pivot = numbers[left];
      while (left < right)
      {
        while ((numbers[right] >= pivot) && (left < right))
        {
          right--;
        }
        if (left != right)
        {
          numbers[left] = numbers[right];
          left++;
        }
        while ((numbers[left] <= pivot) && (left < right))
        {
          left++;
        }
        if (left != right)
        {
          numbers[right] = numbers[left];
          right--;
        }
      }
      numbers[left] = pivot;
      pivot = left;
      left = l_hold;
      right = r_hold;
      if (left < pivot)
      {
        q_sort(numbers, left, (int)(pivot) - 1);
      }
      if (right > pivot)
      {
        q_sort(numbers, (int)(pivot) + 1, right);
      }
    }

    //Recursive part of the quicksort, finding the pivot and
    //then switching around the numbers until the left and
    //right are equal. Then set pivot number and 
    //recursively sort the numbers on the left and right.
    public void q_sort(decimal[] numbers, int left, int right)
    {
      int l_hold, r_hold;
      decimal pivot;
      l_hold = left;
      r_hold = right;
      pivot = numbers[left];
      while (left < right)
      {
        while ((numbers[right] >= pivot) && (left < right))
        {
          right--;
        }
        if (left != right)
        {
          numbers[left] = numbers[right];
          left++;
        }
        while ((numbers[left] <= pivot) && (left < right))
        {
          left++;
        }
        if (left != right)
        {
          numbers[right] = numbers[left];
          right--;
        }
      }
      numbers[left] = pivot;
      // The decimal pivot variable is reused for the index and cast back to int for recursion.
      pivot = left;
      left = l_hold;
      right = r_hold;
      if (left < pivot)
      {
        q_sort(numbers, left, (int)(pivot) - 1);
      }
      if (right > pivot)
      {
        q_sort(numbers, (int)(pivot) + 1, right);
      }
    }

    /// <summary>
    /// Returns the smallest absolute change between consecutive prices that exceeds 1e-10, rounded
    /// to decimalsToRoundPricesTo places. For example, [1.1000, 1.1002, 1.1001] gives changes
    /// 0.0002 and 0.0001, so 0.0001. With fewer than two prices, or no change above 1e-10, it
    /// returns 1e10.
    /// </summary>
    public double GetTickSize(double[] priceSeries)
    {
      double minPriceChange = 1e-10, tickSize = 1e10;
      for (int i = 1; i < priceSeries.Length; i++)
      {
        double absPriceChg = Math.Abs(priceSeries[i] - priceSeries[i - 1]);
        if (absPriceChg < tickSize && absPriceChg > minPriceChange)
        {
          tickSize = absPriceChg;
        }
      }
      return Math.Round(tickSize, decimalsToRoundPricesTo);
    }

    /// <summary>
    /// Only the first maxIterations prices are considered, giving at most maxIterations − 1
    /// differences; maxIterations 3 checks the changes between prices 0 and 1 and between 1 and 2.
    /// </summary>
    public double GetTickSize(double[] priceSeries, int maxIterations)
    {
      double minPriceChange = 1e-10, tickSize = 1e10;
      int maxVal = Math.Min(maxIterations, priceSeries.Length);
      for (int i = 1; i < maxVal; i++)
      {
        double absPriceChg = Math.Abs(priceSeries[i] - priceSeries[i - 1]);
        if (absPriceChg < tickSize && absPriceChg > minPriceChange)
        {
          tickSize = absPriceChg;
        }
      }
      return Math.Round(tickSize, decimalsToRoundPricesTo);
    }

    /// <summary>
    /// Skips the opening run of prices equal to the first one, then checks up to maxIterations
    /// differences from the first change. For example, [5, 5, 5, 5.25, 5.5] with maxIterations 2
    /// starts at index 3, checks 0.25 twice and returns 0.25. The start index is at least 1, so i −
    /// 1 is never negative. An all-equal series leaves the loop empty and returns 1e10.
    /// </summary>
    public double GetTickSize(double[] priceSeries, int maxIterations, bool iterationsCountSinceFirstPriceChange)
    {
      double minPriceChange = 1e-10, tickSize = 1e10;
      int startIndexOfPriceChanges = 0;
      if (priceSeries.Length > 0)
      {
        double priceStart = priceSeries[0];
        for (; startIndexOfPriceChanges < priceSeries.Length; startIndexOfPriceChanges++)
        {
          if (priceSeries[startIndexOfPriceChanges] != priceStart)
          {
            break;
          }
        }

        int maxVal = Math.Min(startIndexOfPriceChanges + maxIterations, priceSeries.Length);
        for (int i = startIndexOfPriceChanges; i < maxVal; i++)
        {
          double absPriceChg = Math.Abs(priceSeries[i] - priceSeries[i - 1]);
          if (absPriceChg < tickSize && absPriceChg > minPriceChange)
          {
            tickSize = absPriceChg;
          }
        }
      }

      return Math.Round(tickSize, decimalsToRoundPricesTo);
    }

    /// <summary>
    /// Uses the same smallest-change rule as the array version, applied to prop_last_yield of
    /// consecutive items.
    /// </summary>
    public double GetTickSize(List<csYieldData> priceSeries)
    {
      double minPriceChange = 1e-10, tickSize = 1e10;
      for (int i = 1; i < priceSeries.Count; i++)
      {
        double absPriceChg = Math.Abs(priceSeries[i].prop_last_yield - priceSeries[i - 1].prop_last_yield);
        if (absPriceChg < tickSize && absPriceChg > minPriceChange)
        {
          tickSize = absPriceChg;
        }
      }
      return Math.Round(tickSize, decimalsToRoundPricesTo);
    }

    /// <summary>
    /// Applies the maxIterations limit to prop_last_yield, checking at most maxIterations − 1
    /// consecutive differences.
    /// </summary>
    public double GetTickSize(List<csYieldData> priceSeries, int maxIterations)
    {
      double minPriceChange = 1e-10, tickSize = 1e10;
      int maxVal = Math.Min(maxIterations, priceSeries.Count);
      for (int i = 1; i < maxVal; i++)
      {
        double absPriceChg = Math.Abs(priceSeries[i].prop_last_yield - priceSeries[i - 1].prop_last_yield);
        if (absPriceChg < tickSize && absPriceChg > minPriceChange)
        {
          tickSize = absPriceChg;
        }
      }
      return Math.Round(tickSize, decimalsToRoundPricesTo);
    }

    /// <summary>
    /// Sums volume per exact price key, so repeated prices merge: prices [1.1, 1.1, 1.2] with
    /// volumes [2, 3, 4] give {1.1: 5, 1.2: 4}. Prices that differ only by float rounding stay
    /// separate keys. volumes must be at least as long as prices. The map is then passed with
    /// tickSize and the fraction to the dictionary overload.
    /// </summary>
    public double[] GetValueAreaLowMeanModeHigh(double[] prices, double[] volumes, double tickSize, double fractionOfAreaToExceed)
    {
      Dictionary<double, double> pricesAndVolumes = new Dictionary<double, double>();

      for (int i = 0; i < prices.Length; i++)
      {
        if (!pricesAndVolumes.ContainsKey(prices[i]))
        {
          pricesAndVolumes.Add(prices[i], volumes[i]);
        }
        else
        {
          pricesAndVolumes[prices[i]] += volumes[i];
        }
      }

      return GetValueAreaLowMeanModeHigh(pricesAndVolumes, tickSize, fractionOfAreaToExceed);
    }
  }
}
