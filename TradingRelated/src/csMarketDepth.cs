/*
 * Maintains a local market-depth book as parallel lists per side (price, size, valid flag), index
 * 0 holding the best level, with bids falling and asks rising as the index grows. Update applies a
 * two-sided row at a given depth and hands one-sided rows to UpdateOneSideSierra, while
 * UpdateOneSide_Original and UpdateOneSide take an explicit depth and operation. Every update
 * method stamps updateTime and resets changeOccurred, bidMoved and askMoved before touching the
 * lists, so the properties describe only the latest call. Levels pushed out of order are flagged
 * invalid by the two-sided path and UpdateOneSide_Original, clamped by UpdateOneSide and merged
 * away by UpdateOneSideSierra. CopyTo snapshots the whole state into another instance.
 */
using System;
using System.Collections.Generic;

namespace TradingRelated
{
    /// <summary>
    /// For each side, the price, size and valid lists are read and written with the same index, so
    /// entry i of all three describes one level. The update methods assume the three lists of a
    /// side always have the same Count.
    /// </summary>
    public class csMarketDepth
    {
        private DateTime updateTime;
        /// <summary>
        /// Each update method sets changeOccurred to true and both moved flags to false at entry,
        /// then adjusts them. Reading them after a call therefore reports only that call.
        /// </summary>
        private bool changeOccurred, bidMoved, askMoved;
        public DateTime UpdateTime { get { return updateTime; } set { updateTime = value; } }
        public bool ChangeOccurred { get { return changeOccurred; } }
        public bool BidMoved { get { return bidMoved; } }
        public bool AskMoved { get { return askMoved; } }
        /// <summary>
        /// Bids are kept with the highest price at index 0 and asks with the lowest price at index
        /// 0; the update methods compare neighbours on that assumption.
        /// </summary>
        private List<double> bids, asks;
        private List<int> bidSizes, askSizes;
        /// <summary>
        /// A false entry marks a placeholder level. Its price slot may hold 0 from padding or a
        /// price copied in while pushing another level, so callers should check the flag before
        /// using the price.
        /// </summary>
        private List<bool> bidValid, askValid;
        /// <summary>
        /// The setters replace the list references outright. A caller that assigns one of them must
        /// keep it the same length as the other two lists of that side, because the update methods
        /// index all three together without checking.
        /// </summary>
        public List<double> Bids { get { return bids; } set { bids = value; } }
        public List<double> Asks { get { return asks; } set { asks = value; } }
        public List<int> BidSizes { get { return bidSizes; } set { bidSizes = value; } }
        public List<int> AskSizes { get { return askSizes; } set { askSizes = value; } }
        public List<bool> BidValid { get { return bidValid; } set { bidValid = value; } }
        public List<bool> AskValid { get { return askValid; } set { askValid = value; } }
        /// <summary>
        /// Prices are doubles, so equality is tested with this tolerance: 10.0 and 10.00000000001
        /// differ by 1e-11, which is less than 1e-10, and count as the same level, while 10.0 and
        /// 10.001 do not.
        /// </summary>
        readonly private double lessThanTick = 0.0000000001;
        /// <summary>
        /// Used as the initial list capacity, as the size of the scratch buffers, as the cap that
        /// UpdateOneSideSierra trims a side to after an insert, and as that method's "no level
        /// found" depth value.
        /// </summary>
        readonly private int bookMaxDepth = 10;
        /// <summary>
        /// Operation codes compared against the Operation byte of each update. insert has no
        /// initializer, so it is 0; these are instance fields rather than constants.
        /// </summary>
        private byte insert, update = 1, remove = 2, insertUpdateBestLevel = 3, ignore = 4;

        /// <summary>
        /// Both sides start empty. The scratch buffers are filled with 10 entries here because the
        /// copy loops assign them by index, and List indexing only works on existing entries; those
        /// loops therefore rely on a side never holding more than bookMaxDepth levels.
        /// </summary>
        public csMarketDepth()
        {
            updateTime = DateTime.MinValue;
            bids = new List<double>(bookMaxDepth);
            asks = new List<double>(bookMaxDepth);
            bidSizes = new List<int>(bookMaxDepth);
            askSizes = new List<int>(bookMaxDepth);
            bidValid = new List<bool>(bookMaxDepth);
            askValid = new List<bool>(bookMaxDepth);

            priceCopy = new List<double>(bookMaxDepth);
            sizeCopy = new List<int>(bookMaxDepth);
            validCopy = new List<bool>(bookMaxDepth);
            for (int i = 0; i < bookMaxDepth; i++)
            {
                priceCopy.Add(0);
                sizeCopy.Add(0);
                validCopy.Add(false);
            }
        }

        #region csMarketDepthLevel2
        /// <summary>
        /// 更新本地档口数据
        /// </summary>
        /// <param name="updateData">level2</param>
        /// <returns>是否发生变化</returns>
        public bool Update(csLevel2Update updateData)
        {
            // A row with zero ask size is treated as bid-only and handed to UpdateOneSideSierra
            // with the insert code. That method locates the level by price and never reads Depth.
            // If both sizes are 0, this branch wins and a bid of size 0 is applied.
            if (updateData.AskSize == 0)
            {
                csLevel2UpdateOneSide u = new csLevel2UpdateOneSide(updateData.UpdateTime, updateData.Depth, updateData.Bid, updateData.BidSize, true, insert);
                return UpdateOneSideSierra(u);
            }
            else if (updateData.BidSize == 0)
            {
                // Ask-only row, reached when the bid size is 0 and the ask size is not; it is
                // routed the same way as the bid-only case.
                csLevel2UpdateOneSide u = new csLevel2UpdateOneSide(updateData.UpdateTime, updateData.Depth, updateData.Ask, updateData.AskSize, false, insert);
                return UpdateOneSideSierra(u);
            }
            else
            {
                // Two-sided row: bid and ask are written at the same Depth index, so the ask side
                // must cover every bid index first.
                updateTime = updateData.UpdateTime;
                changeOccurred = true;
                bidMoved = false;
                askMoved = false;
                // Both sides are written at the same index, so the ask side is first padded with
                // invalid levels up to the bid Count. It grows both together below.
                while (asks.Count < bids.Count)
                {
                    asks.Add(0);
                    askSizes.Add(0);
                    askValid.Add(false);
                }
                // Depth inside the current bid list updates an existing slot. Otherwise the row
                // extends the book at the end.
                if (updateData.Depth < bids.Count)
                {//更新档口
                    if (bidValid[updateData.Depth])
                    {//之前合法
                        // The new bid is higher than the stored one. It is written at Depth, and
                        // any level above it that is now lower is overwritten with the same price
                        // and flagged invalid. Example: bids [10, 9, 8], Depth 2, bid 9.5 gives
                        // [10, 9.5 invalid, 9.5]; the walk stops at 10.
                        if (updateData.Bid - lessThanTick > bids[updateData.Depth])
                        {//档口提升,后面需删除
                            bidMoved = true;
                            bids[updateData.Depth] = updateData.Bid;
                            bidSizes[updateData.Depth] = updateData.BidSize;
                            if (updateData.Depth > 0)
                            {
                                byte depth = updateData.Depth;
                                // The pre-decrement makes each test look at the level above the
                                // current one. The walk stops at the first level still higher than
                                // the new bid or at index 0.
                                while (depth > 0 && updateData.Bid - lessThanTick > bids[--depth])
                                {
                                    bids[depth] = updateData.Bid;
                                    bidSizes[depth] = updateData.BidSize;
                                    bidValid[depth] = false;
                                }
                            }
                        }
                        else if (updateData.Bid + lessThanTick < bids[updateData.Depth])
                        {//档口下降,后面需删除
                            // The new bid is lower than the stored one. Levels below it whose
                            // price is at or above the new bid are removed by shifting the tail
                            // up. Example: bids [10, 9, 8, 7], Depth 0, bid 8.5 gives [8.5, 8, 7,
                            // 7 invalid].
                            bidMoved = true;
                            bids[updateData.Depth] = updateData.Bid;
                            bidSizes[updateData.Depth] = updateData.BidSize;
                            if (updateData.Depth < (bids.Count - 1))
                            {
                                // Skipped when Depth is the last index, since no level lies below
                                // it.
                                int i = updateData.Depth;
                                //后面不全都删除了
                                if (updateData.Bid - lessThanTick < bids[++i])
                                {
                                    // Advances i to the first level strictly below the new bid, or
                                    // to Count if none is.
                                    for (; i < bids.Count && updateData.Bid - lessThanTick < bids[i]; i++) ;
                                    // Number of levels between Depth and i that sit at or above
                                    // the new bid. In the example above, i stops at 2 and deleted
                                    // is 2 - 0 - 1 = 1.
                                    int deleted = i - updateData.Depth - 1;
                                    // Moves the levels from i onward up by deleted places. The
                                    // list keeps its length, so the last deleted slots still hold
                                    // stale copies.
                                    for (int j = i; j < bids.Count; j++)
                                    {
                                        bids[j - deleted] = bids[j];
                                        bidSizes[j - deleted] = bidSizes[j];
                                        bidValid[j - deleted] = bidValid[j];
                                    }
                                    // Those trailing stale copies are flagged invalid instead of
                                    // being removed.
                                    for (int j = bids.Count - deleted; j < bids.Count; j++)
                                    {
                                        bidValid[j] = false;
                                    }
                                }
                            }
                        }
                        else
                        {//档口未变，只改变量
                            // Same price within tolerance: only the size can change. If it also
                            // matches, the bid side reports no change.
                            if (updateData.BidSize != bidSizes[updateData.Depth])
                            {
                                bidSizes[updateData.Depth] = updateData.BidSize;
                            }
                            else
                            {
                                // Only the ask branch below can turn this back to true; no later
                                // bid step does.
                                changeOccurred = false;
                            }
                        }
                    }
                    else
                    {//之前不合法，设置合法
                        // A placeholder slot becomes a real level. Neighbours are not checked for
                        // order here.
                        bidMoved = true;
                        bids[updateData.Depth] = updateData.Bid;
                        bidSizes[updateData.Depth] = updateData.BidSize;
                        bidValid[updateData.Depth] = true;
                    }


                    // Safe to index because the ask side was padded to the bid Count above. The
                    // ask logic mirrors the bid logic, since a lower ask is a better one.
                    if (askValid[updateData.Depth])
                    {//之前合法
                        // A lower ask at Depth: better levels above it that are now higher than it
                        // get the new price and are flagged invalid, walking up until an ask lower
                        // than the new one is met.
                        if (updateData.Ask + lessThanTick < asks[updateData.Depth])
                        {//档口提升,后面需删除
                            askMoved = true;
                            asks[updateData.Depth] = updateData.Ask;
                            askSizes[updateData.Depth] = updateData.AskSize;
                            if (updateData.Depth > 0)
                            {
                                byte depth = updateData.Depth;
                                while (depth > 0 && updateData.Ask + lessThanTick < asks[--depth])
                                {
                                    asks[depth] = updateData.Ask;
                                    askSizes[depth] = updateData.AskSize;
                                    askValid[depth] = false;
                                }
                            }
                        }
                        else if (updateData.Ask - lessThanTick > asks[updateData.Depth])
                        {//档口下降,后面需删除
                            // A higher ask at Depth: asks below it at or under the new price are
                            // removed by shifting the tail up, and the vacated trailing slots are
                            // flagged invalid, as on the bid side.
                            askMoved = true;
                            asks[updateData.Depth] = updateData.Ask;
                            askSizes[updateData.Depth] = updateData.AskSize;
                            if (updateData.Depth < (asks.Count - 1))
                            {
                                int i = updateData.Depth;
                                //后面不全都删除了
                                if (updateData.Ask - lessThanTick > asks[++i])
                                {
                                    for (; i < asks.Count && updateData.Ask - lessThanTick > asks[i]; i++) ;
                                    int deleted = i - updateData.Depth - 1;
                                    for (int j = i; j < asks.Count; j++)
                                    {
                                        asks[j - deleted] = asks[j];
                                        askSizes[j - deleted] = askSizes[j];
                                        askValid[j - deleted] = askValid[j];
                                    }
                                    for (int j = asks.Count - deleted; j < asks.Count; j++)
                                    {
                                        askValid[j] = false;
                                    }
                                }
                            }
                        }
                        else if (updateData.AskSize != askSizes[updateData.Depth])
                        {//档口未变，只改变量
                            // Ask price unchanged but size differs. There is no branch here that
                            // clears changeOccurred, so an unchanged ask leaves whatever the bid
                            // side decided.
                            askSizes[updateData.Depth] = updateData.AskSize;
                            changeOccurred = true;
                        }
                    }
                    else
                    {//之前不合法，设置合法
                        // A placeholder ask slot becomes a real level without any neighbour check.
                        askMoved = true;
                        asks[updateData.Depth] = updateData.Ask;
                        askSizes[updateData.Depth] = updateData.AskSize;
                        askValid[updateData.Depth] = true;
                    }
                }
                else if (updateData.Depth >= bids.Count)
                {//深度大于当前档口，后面的清空
                    // Depth at or beyond the end. Both sides are padded with invalid zero levels
                    // up to Depth, then the row is appended to both. Example: Count 1 and Depth 3
                    // add placeholder slots 1 and 2, then the real level at 3.
                    bidMoved = true;
                    askMoved = true;
                    while (updateData.Depth > bids.Count)
                    {
                        bids.Add(0);
                        asks.Add(0);
                        bidSizes.Add(0);
                        askSizes.Add(0);
                        bidValid.Add(false);
                        askValid.Add(false);
                    }
                    bids.Add(updateData.Bid);
                    asks.Add(updateData.Ask);
                    bidSizes.Add(updateData.BidSize);
                    askSizes.Add(updateData.AskSize);
                    bidValid.Add(true);
                    askValid.Add(true);
                }
                // Any ask movement forces a true result, even if the bid side matched exactly.
                if (askMoved)
                {
                    changeOccurred = true;
                }
                return changeOccurred;
            }
        }
        /// <summary>
        /// 更新档口数据
        /// </summary>
        /// <param name="updateData">更新信息</param>
        /// <returns>是否发生变化</returns>
        public bool UpdateOneSide_Original(csLevel2UpdateOneSide updateData)
        {
            // Applies one side of an update at an explicit depth and operation. Out-of-order
            // neighbours are overwritten with the new price and flagged invalid rather than
            // removed, so list lengths change only when the update lands past the end.
            updateTime = updateData.UpdateTime;
            changeOccurred = true;
            bidMoved = false;
            askMoved = false;
            byte depth = updateData.Depth, operation = updateData.Operation;
            double price = updateData.Price;
            int size = updateData.Size;
            if (updateData.IsBidUpdate)
            {
                if (depth < bids.Count)
                {
                    if (operation == remove)
                    {
                        // Remove shifts later levels up by one and flags the last slot invalid.
                        // The list length stays the same, and no crossed-book check follows.
                        bidMoved = true;
                        for (int i = depth; i < bids.Count - 1; i++)
                        {
                            bids[i] = bids[i + 1];
                            bidSizes[i] = bidSizes[i + 1];
                            bidValid[i] = bidValid[i + 1];
                        }
                        bidValid[bids.Count - 1] = false;
                    }
                    else
                    {
                        // Any operation other than remove is handled by comparing the new price
                        // with the one stored at depth.
                        if (bidValid[depth])
                        {
                            // Higher bid at a valid slot: it is treated as an insert. Levels from
                            // depth down move one place lower, the last level drops off, and the
                            // new price goes in at depth. Example: [10, 9, 8], depth 1, price 9.5
                            // gives [10, 9.5, 9].
                            if (price - lessThanTick > bids[depth])
                            {
                                // The shift reads each previous entry after its neighbour has been
                                // overwritten, so it works from a snapshot rather than shifting
                                // the lists in place.
                                for (int i = 0; i < bids.Count; i++)
                                {
                                    priceCopy[i] = bids[i];
                                    sizeCopy[i] = bidSizes[i];
                                    validCopy[i] = bidValid[i];
                                }
                                for (int i = depth + 1; i < bids.Count; i++)
                                {
                                    bids[i] = priceCopy[i - 1];
                                    bidSizes[i] = sizeCopy[i - 1];
                                    bidValid[i] = validCopy[i - 1];
                                }

                                bidMoved = true;
                                bids[depth] = price;
                                bidSizes[depth] = size;
                                if (depth > 0)
                                {
                                    // Walks upward and overwrites, as invalid, every level that is
                                    // at or below the new price or already invalid. It stops at
                                    // the first valid level strictly above the new price.
                                    for (int i = depth - 1; i >= 0; i--)
                                    {
                                        if (price + lessThanTick > bids[i] || !bidValid[i])
                                        {
                                            bids[i] = price;
                                            bidSizes[i] = size;
                                            bidValid[i] = false;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (price + lessThanTick < bids[depth])
                            {
                                // Lower bid at a valid slot: levels 1 through depth move up one
                                // place, discarding the old best level, and the new price goes in
                                // at depth. Example: [10, 9, 8, 7], depth 1, price 7.5 gives [9,
                                // 7.5, 7.5 invalid, 7].
                                for (int i = 0; i < bids.Count; i++)
                                {
                                    priceCopy[i] = bids[i];
                                    sizeCopy[i] = bidSizes[i];
                                    validCopy[i] = bidValid[i];
                                }
                                // A level whose snapshot neighbour below is invalid is left
                                // untouched instead of receiving the placeholder.
                                for (int i = depth - 1; i >= 0; i--)
                                {
                                    if (!validCopy[i + 1])
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        bids[i] = priceCopy[i + 1];
                                        bidSizes[i] = sizeCopy[i + 1];
                                        bidValid[i] = validCopy[i + 1];
                                    }
                                }

                                bidMoved = true;
                                bids[depth] = price;
                                bidSizes[depth] = size;
                                if (depth < (bids.Count - 1))
                                {
                                    // Below depth, levels at or above the new price, or invalid
                                    // ones, are overwritten with the new price and flagged
                                    // invalid. The walk stops at the first valid level lower than
                                    // the new price.
                                    for (int i = depth + 1; i < bids.Count; i++)
                                    {
                                        if (price - lessThanTick >= bids[i] && bidValid[i])
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            bids[i] = price;
                                            bidSizes[i] = size;
                                            bidValid[i] = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Same price within tolerance: only the size is compared. A
                                // matching size makes the call report no change.
                                if (!bidValid[depth])
                                {
                                    bidValid[depth] = true;
                                }
                                if (size != bidSizes[depth])
                                {
                                    bidSizes[depth] = size;
                                }
                                else
                                {
                                    changeOccurred = false;
                                }
                            }
                        }
                        else
                        {
                            // Filling a placeholder slot. Unlike the valid-slot branches, both
                            // loops below scan the whole side without stopping, invalidating every
                            // valid level that is out of order with the new price.
                            bidMoved = true;
                            bids[depth] = price;
                            bidSizes[depth] = size;
                            bidValid[depth] = true;

                            for (int i = depth - 1; i >= 0; i--)
                            {//之后的某处多删没事反正前面也会转正
                                if (price + lessThanTick > bids[i] && bidValid[i])
                                {
                                    bids[i] = price;
                                    bidSizes[i] = size;
                                    bidValid[i] = false;
                                }
                            }
                            for (int i = depth + 1; i < bids.Count; i++)
                            {//之后的某处多删没事反正前面也会转正
                                if (price - lessThanTick < bids[i] && bidValid[i])
                                {
                                    bids[i] = price;
                                    bidSizes[i] = size;
                                    bidValid[i] = false;
                                }
                            }
                        }

                        // After any non-remove bid update, the book is checked for crossing: best
                        // ask at or below best bid, with both tops valid. Example: best bid 10 and
                        // asks [9.5, 10, 10.5] set crossed to 2 and leave [10.5, 10 invalid, 10.5
                        // invalid].
                        if (asks.Count > 0 && asks[0] - lessThanTick < bids[0] && askValid[0] && bidValid[0])
                        {
                            askMoved = true;
                            int crossed = 0;
                            for (int i = 0; i < asks.Count; i++)//全都重置会出现转正问题
                            {
                                // crossed ends as one past the last valid ask at or below the best
                                // bid. Asks are scanned to the end, so a later valid crossing
                                // level also counts.
                                if (askValid[i] && asks[i] - lessThanTick < bids[0])
                                {
                                    crossed = i + 1;
                                }
                            }
                            // Shifts the asks up by crossed places without shrinking the list.
                            for (int j = crossed; j < asks.Count; j++)
                            {//覆盖
                                asks[j - crossed] = asks[j];
                                askSizes[j - crossed] = askSizes[j];
                                askValid[j - crossed] = askValid[j];
                            }
                            // The last crossed slots now hold stale copies and are flagged
                            // invalid.
                            for (int j = asks.Count - crossed; j < asks.Count; j++)
                            {//删除
                                askValid[j] = false;
                            }
                        }
                    }
                }
                else if (depth >= bids.Count)
                {
                    // Padding happens before the operation is checked, so a remove beyond the end
                    // still lengthens the side with invalid placeholder slots.
                    bidMoved = true;
                    while (depth > bids.Count)
                    {
                        bids.Add(0);
                        bidSizes.Add(0);
                        bidValid.Add(false);
                    }
                    if (operation == insert || operation == update)
                    {//插入会乱序，update加等号后会出问题
                        bids.Add(price);
                        bidSizes.Add(size);
                        bidValid.Add(true);
                    }
                    else
                    {
                        // Nothing is appended for other operations, so the moved flag is cleared
                        // again even though placeholders may have been added.
                        bidMoved = false;
                    }
                }
            }
            else
            {
                // Ask side mirrors the bid logic with the comparisons reversed, since a lower ask
                // is a better level.
                if (depth < asks.Count)
                {
                    if (operation == remove)
                    {
                        askMoved = true;
                        for (int i = depth; i < asks.Count - 1; i++)
                        {
                            asks[i] = asks[i + 1];
                            askSizes[i] = askSizes[i + 1];
                            askValid[i] = askValid[i + 1];
                        }
                        askValid[asks.Count - 1] = false;
                    }
                    else
                    {
                        if (askValid[depth])
                        {
                            // Lower ask at a valid slot is treated as an insert: levels from depth
                            // move down one place, the last drops off, and asks above that are at
                            // or above the new price, or invalid, are overwritten and flagged
                            // invalid.
                            if (price + lessThanTick < asks[depth])
                            {
                                for (int i = 0; i < asks.Count; i++)
                                {
                                    priceCopy[i] = asks[i];
                                    sizeCopy[i] = askSizes[i];
                                    validCopy[i] = askValid[i];
                                }
                                for (int i = depth + 1; i < asks.Count; i++)
                                {
                                    asks[i] = priceCopy[i - 1];
                                    askSizes[i] = sizeCopy[i - 1];
                                    askValid[i] = validCopy[i - 1];
                                }

                                askMoved = true;
                                asks[depth] = price;
                                askSizes[depth] = size;
                                if (depth > 0)
                                {
                                    for (int i = depth - 1; i >= 0; i--)
                                    {
                                        if (price - lessThanTick < asks[i] || !askValid[i])
                                        {
                                            asks[i] = price;
                                            askSizes[i] = size;
                                            askValid[i] = false;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (price - lessThanTick > asks[depth])
                            {
                                // Higher ask at a valid slot: levels 1 through depth move up one
                                // place, then asks below that are at or under the new price, or
                                // invalid, are overwritten and flagged invalid until a valid
                                // higher ask is met.
                                for (int i = 0; i < asks.Count; i++)
                                {
                                    priceCopy[i] = asks[i];
                                    sizeCopy[i] = askSizes[i];
                                    validCopy[i] = askValid[i];
                                }
                                for (int i = depth - 1; i >= 0; i--)
                                {
                                    if (!validCopy[i + 1])
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        asks[i] = priceCopy[i + 1];
                                        askSizes[i] = sizeCopy[i + 1];
                                        askValid[i] = validCopy[i + 1];
                                    }
                                }

                                askMoved = true;
                                asks[depth] = price;
                                askSizes[depth] = size;
                                if (depth < (asks.Count - 1))
                                {
                                    for (int i = depth + 1; i < asks.Count; i++)
                                    {
                                        if (price + lessThanTick > asks[i] || !askValid[i])
                                        {
                                            asks[i] = price;
                                            askSizes[i] = size;
                                            askValid[i] = false;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (size != askSizes[depth])
                            {
                                // Same ask price with a new size. No branch on the ask side clears
                                // changeOccurred, so an identical ask update still returns true.
                                askSizes[depth] = size;
                                changeOccurred = true;
                            }
                        }
                        else
                        {
                            // Filling a placeholder ask slot: valid levels above that are at or
                            // above the new price, and valid levels below that are at or under it,
                            // are overwritten and flagged invalid across the whole side.
                            askMoved = true;
                            asks[depth] = price;
                            askSizes[depth] = size;
                            askValid[depth] = true;
                            for (int i = depth - 1; i >= 0; i--)
                            {//之后的没事反正前面也会转正
                                if (price - lessThanTick < asks[i] && askValid[i])
                                {
                                    asks[i] = price;
                                    askSizes[i] = size;
                                    askValid[i] = false;
                                }
                            }
                            for (int i = depth + 1; i < asks.Count; i++)
                            {//之后的没事反正前面也会转正
                                if (price + lessThanTick > asks[i] && askValid[i])
                                {
                                    asks[i] = price;
                                    askSizes[i] = size;
                                    askValid[i] = false;
                                }
                            }
                        }

                        // Crossing check from the ask side: when the best bid is at or above the
                        // best ask and both tops are valid, every bid level down to the last valid
                        // one at or above the best ask is shifted out, and the vacated trailing
                        // slots are flagged invalid.
                        if (bids.Count > 0 && bids[0] + lessThanTick > asks[0] && askValid[0] && bidValid[0])
                        {
                            bidMoved = true;
                            int crossed = 0;
                            for (int i = 0; i < bids.Count; i++)
                            {
                                if (bidValid[i] && bids[i] + lessThanTick > asks[0])
                                {
                                    crossed = i + 1;
                                }
                            }
                            for (int j = crossed; j < bids.Count; j++)
                            {
                                bids[j - crossed] = bids[j];
                                bidSizes[j - crossed] = bidSizes[j];
                                bidValid[j - crossed] = bidValid[j];
                            }
                            for (int j = bids.Count - crossed; j < bids.Count; j++)
                            {
                                bidValid[j] = false;
                            }
                        }
                    }
                }
                else if (depth >= asks.Count)
                {
                    // Unlike the bid side, the operation is not checked here, so a remove past the
                    // end also appends the price as a valid level.
                    askMoved = true;
                    while (depth > asks.Count)
                    {
                        asks.Add(0);
                        askSizes.Add(0);
                        askValid.Add(false);
                    }
                    asks.Add(price);
                    askSizes.Add(size);
                    askValid.Add(true);
                }
            }
            return changeOccurred;
        }
        #endregion
        #region csMarketDepthSierraLevel2
        /// <summary>
        /// Variant taking an explicit depth and operation that keeps every touched level valid.
        /// Out-of-order neighbours are clamped to the new price and size instead of being
        /// invalidated. changeOccurred is never cleared here, so the method always returns true.
        /// </summary>
        public bool UpdateOneSide(csLevel2UpdateOneSide updateData)
        {
            updateTime = updateData.UpdateTime;
            changeOccurred = true;
            bidMoved = false;
            askMoved = false;
            byte depth = updateData.Depth, operation = updateData.Operation;
            double price = updateData.Price;
            int size = updateData.Size;
            if (updateData.IsBidUpdate)
            {
                if (depth < bids.Count)
                {
                    if (operation == remove)
                    {
                        bidMoved = true;
                        // The remove shifts levels up by one without shrinking the list, so the
                        // last slot is marked invalid.
                        for (int i = depth; i < bids.Count - 1; i++)
                        {
                            bids[i] = bids[i + 1];
                            bidSizes[i] = bidSizes[i + 1];
                            bidValid[i] = bidValid[i + 1];
                        }
                        bidValid[bids.Count - 1] = false;
                    }
                    else if (operation == insert)
                    {
                        // Insert pushes levels from depth down one place from a snapshot, the last
                        // level drops off, and the new price is written as valid at depth.
                        bidMoved = true;
                        for (int i = 0; i < bids.Count; i++)
                        {
                            priceCopy[i] = bids[i];
                            sizeCopy[i] = bidSizes[i];
                            validCopy[i] = bidValid[i];
                        }
                        for (int i = depth + 1; i < bids.Count; i++)
                        {
                            bids[i] = priceCopy[i - 1];
                            bidSizes[i] = sizeCopy[i - 1];
                            bidValid[i] = validCopy[i - 1];
                        }

                        bids[depth] = price;
                        bidSizes[depth] = size;
                        bidValid[depth] = true;

                        // Valid bids above depth that are lower than the new price are given the
                        // new price and size but stay valid, so the side can hold several valid
                        // levels at the same price.
                        for (int i = depth - 1; i >= 0; i--)
                        {//之后的某处多删没事反正前面也会转正
                            if (bidValid[i] && bids[i] + lessThanTick < price)
                            {
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                        // Valid bids below depth that are higher than the new price are clamped
                        // down to it the same way.
                        for (int i = depth + 1; i < bids.Count; i++)
                        {//之后的某处多删没事反正前面也会转正
                            if (bidValid[i] && bids[i] - lessThanTick > price)
                            {
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                    }
                    else
                    {
                        // Update, or any other code, overwrites the slot in place and clamps
                        // neighbours as above. bidMoved is not set on this path.
                        bids[depth] = price;
                        bidSizes[depth] = size;
                        bidValid[depth] = true;

                        for (int i = depth - 1; i >= 0; i--)
                        {//之后的某处多删没事反正前面也会转正
                            if (bidValid[i] && bids[i] + lessThanTick < price)
                            {
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                        for (int i = depth + 1; i < bids.Count; i++)
                        {//之后的某处多删没事反正前面也会转正
                            if (bidValid[i] && bids[i] - lessThanTick > price)
                            {
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                    }
                }
                else if (depth >= bids.Count)
                {
                    // Beyond the end, placeholders pad up to depth and only insert or update
                    // append. For a remove, the moved flag is cleared again, although any padding
                    // stays.
                    bidMoved = true;
                    while (depth > bids.Count)
                    {
                        bids.Add(0);
                        bidSizes.Add(0);
                        bidValid.Add(false);
                    }
                    if (operation == insert || operation == update)
                    {//插入会乱序，update加等号后会出问题
                        bids.Add(price);
                        bidSizes.Add(size);
                        bidValid.Add(true);

                        // Valid bids above the appended level that are lower than its price are
                        // clamped to it.
                        for (int i = depth - 1; i >= 0; i--)
                        {//之后的某处多删没事反正前面也会转正
                            if (bidValid[i] && bids[i] + lessThanTick < price)
                            {
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                        for (int i = depth + 1; i < bids.Count; i++)
                        {//之后的某处多删没事反正前面也会转正
                            if (bidValid[i] && bids[i] - lessThanTick > price)
                            {
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                    }
                    else
                    {
                        bidMoved = false;
                    }
                }
            }
            else
            {
                // Ask side mirrors the bid side, with asks above the new level clamped when they
                // are higher than it and asks below clamped when they are lower.
                if (depth < asks.Count)
                {
                    if (operation == remove)
                    {
                        askMoved = true;
                        for (int i = depth; i < asks.Count - 1; i++)
                        {
                            asks[i] = asks[i + 1];
                            askSizes[i] = askSizes[i + 1];
                            askValid[i] = askValid[i + 1];
                        }
                        askValid[asks.Count - 1] = false;
                    }
                    else if (operation == insert)
                    {
                        // Ask insert: the snapshot shift pushes levels from depth down one place
                        // and drops the last, then the new ask is written as valid at depth.
                        askMoved = true;
                        for (int i = 0; i < asks.Count; i++)
                        {
                            priceCopy[i] = asks[i];
                            sizeCopy[i] = askSizes[i];
                            validCopy[i] = askValid[i];
                        }
                        for (int i = depth + 1; i < asks.Count; i++)
                        {
                            asks[i] = priceCopy[i - 1];
                            askSizes[i] = sizeCopy[i - 1];
                            askValid[i] = validCopy[i - 1];
                        }

                        asks[depth] = price;
                        askSizes[depth] = size;
                        askValid[depth] = true;
                        for (int i = depth - 1; i >= 0; i--)
                        {//之后的没事反正前面也会转正
                            if (askValid[i] && asks[i] - lessThanTick > price)
                            {
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                        for (int i = depth + 1; i < asks.Count; i++)
                        {//之后的没事反正前面也会转正
                            if (askValid[i] && asks[i] + lessThanTick < price)
                            {
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                    }
                    else
                    {
                        // In-place ask overwrite for update and any other non-remove code;
                        // askMoved is not set here.
                        asks[depth] = price;
                        askSizes[depth] = size;
                        askValid[depth] = true;
                        for (int i = depth - 1; i >= 0; i--)
                        {//之后的没事反正前面也会转正
                            if (askValid[i] && asks[i] - lessThanTick > price)
                            {
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                        for (int i = depth + 1; i < asks.Count; i++)
                        {//之后的没事反正前面也会转正
                            if (askValid[i] && asks[i] + lessThanTick < price)
                            {
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                    }
                }
                else if (depth >= asks.Count)
                {
                    // Beyond the end, the ask side is padded. Only insert or update append and
                    // clamp; a remove leaves the padding and clears askMoved.
                    askMoved = true;
                    while (depth > asks.Count)
                    {
                        asks.Add(0);
                        askSizes.Add(0);
                        askValid.Add(false);
                    }
                    if (operation == insert || operation == update)
                    {//插入会乱序
                        asks.Add(price);
                        askSizes.Add(size);
                        askValid.Add(true);

                        for (int i = depth - 1; i >= 0; i--)
                        {//之后的没事反正前面也会转正
                            if (askValid[i] && asks[i] - lessThanTick > price)
                            {
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                        for (int i = depth + 1; i < asks.Count; i++)
                        {//之后的没事反正前面也会转正
                            if (askValid[i] && asks[i] + lessThanTick < price)
                            {
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                    }
                    else
                    {
                        askMoved = false;
                    }
                }
            }
            // Always true, because nothing in this method changes the value set at entry.
            return changeOccurred;
        }
        /// <summary>
        /// Applies one side of an update by locating its level by price rather than by the incoming
        /// depth, then removes, inserts or overwrites with real list insertions and removals. Lists
        /// therefore grow and shrink, inserts are trimmed to bookMaxDepth, and levels pushed out of
        /// order are overwritten and collapsed into one entry.
        /// </summary>
        public bool UpdateOneSideSierra(csLevel2UpdateOneSide updateData)
        {
            updateTime = updateData.UpdateTime;
            changeOccurred = true;
            bidMoved = false;
            askMoved = false;
            // depth starts at 0 and is never taken from updateData. Only the price search in the
            // else branch below moves it.
            byte depth = 0, operation = updateData.Operation;
            double price = updateData.Price;
            int size = updateData.Size;
            // The best-level code resolves to insert or update against the top of the book and
            // always works at depth 0.
            if (operation == insertUpdateBestLevel)
            {
                if (updateData.IsBidUpdate)
                {
                    // Checks only the first valid bid. Example with [10, 9.5]: 10.2 becomes insert
                    // at 0, 10 becomes update, and 9.8 keeps code 3. The apply step handles code 3
                    // like update, overwriting index 0, which gives [9.8, 9.5].
                    for (int i = 0; i < bids.Count; i++)
                    {
                        if (bidValid[i])
                        {
                            if (price > bids[i] + lessThanTick)
                            {
                                operation = insert;
                                break;
                            }
                            if (price > bids[i] - lessThanTick)
                            {
                                operation = update;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // Unlike the bid loop, this one does not stop at the first valid ask. A higher
                    // price keeps scanning, and a match at a deeper level still sets the operation
                    // while depth stays 0.
                    for (int i = 0; i < asks.Count; i++)
                    {
                        if (askValid[i] && price < asks[i] - lessThanTick)
                        {
                            operation = insert;
                            break;
                        }
                        if (askValid[i] && price < asks[i] + lessThanTick)
                        {
                            operation = update;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Every other code becomes insert unless it is remove. Then the side is scanned
                // for the first valid level the price reaches.
                if (operation != remove)
                {
                    operation = insert;
                }
                // bookMaxDepth serves as the "not found" value, because a found depth is always
                // below it.
                depth = (byte)bookMaxDepth;
                if (updateData.IsBidUpdate)
                {
                    // Scans valid levels from the best. Example with [10, 9.5, 9]: insert 9.7 gets
                    // depth 1, update 9.5 gets depth 1, remove 9.5 keeps depth 1, and remove 9.7
                    // becomes ignore because that price is not in the book.
                    for (int i = 0; i < bids.Count; i++)
                    {
                        if (bidValid[i])
                        {
                            if (price > bids[i] + lessThanTick)
                            {
                                if (operation == remove)
                                {
                                    operation = ignore;
                                    break;
                                }
                                else
                                {
                                    depth = (byte)i;
                                    operation = insert;
                                    break;
                                }
                            }
                            else if (price > bids[i] - lessThanTick)
                            {
                                // Price matches this level within tolerance. A remove keeps its
                                // code and targets this index; anything else becomes an update of
                                // it.
                                depth = (byte)i;
                                if (operation == remove)
                                {
                                    break;
                                }
                                else
                                {
                                    operation = update;
                                    break;
                                }
                            }
                        }
                    }
                    // No valid level at or below the price was found. A remove has nothing to
                    // delete and is ignored.
                    if (depth > bookMaxDepth - 1)
                    {
                        if (operation == remove)
                        {
                            operation = ignore;
                        }
                        else
                        {
                            // Otherwise the price goes at the end: index Count while the side is
                            // short, or 9 once it holds 10 levels. In that case the insert below
                            // puts it ahead of the old worst level, which the trim then drops.
                            depth = (byte)(bookMaxDepth - 1 < bids.Count ? bookMaxDepth - 1 : bids.Count);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < asks.Count; i++)
                    {
                        if (askValid[i])
                        {
                            if (price < asks[i] - lessThanTick)
                            {
                                if (operation == remove)
                                {
                                    operation = ignore;
                                    break;
                                }
                                else
                                {
                                    depth = (byte)i;
                                    operation = insert;
                                    break;
                                }
                            }
                            else if (price < asks[i] + lessThanTick)
                            {
                                depth = (byte)i;
                                if (operation == remove)
                                {
                                    break;
                                }
                                else
                                {
                                    operation = update;
                                    break;
                                }
                            }
                        }
                    }
                    if (depth > bookMaxDepth - 1)
                    {
                        if (operation == remove)
                        {
                            operation = ignore;
                        }
                        else
                        {
                            depth = (byte)(bookMaxDepth - 1 < asks.Count ? bookMaxDepth - 1 : asks.Count);
                        }
                    }
                }
            }

            // Ignore is the only path that returns false.
            if (operation == ignore)
            {
                return false;
            }
            else if (updateData.IsBidUpdate)
            {
                if (depth < bids.Count)
                {
                    if (operation == remove)
                    {
                        bidMoved = true;
                        // Unlike the other update methods, remove actually shortens the lists.
                        bids.RemoveAt(depth);
                        bidSizes.RemoveAt(depth);
                        bidValid.RemoveAt(depth);
                    }
                    else if (operation == insert)
                    {
                        bidMoved = true;
                        // Real insertion shifts later levels down. When the side already held
                        // bookMaxDepth levels, the extra one at the end is trimmed below.
                        bids.Insert(depth, price);
                        bidSizes.Insert(depth, size);
                        bidValid.Insert(depth, true);

                        if (bids.Count > bookMaxDepth)
                        {
                            bids.RemoveAt(bookMaxDepth);
                            bidSizes.RemoveAt(bookMaxDepth);
                            bidValid.RemoveAt(bookMaxDepth);
                        }
                        // from and to track the span of levels overwritten with the new price, so
                        // it can be collapsed into a single entry afterwards.
                        int from = depth, to = depth;

                        // Walking up, valid bids at or below the new price are overwritten, and
                        // from is moved to the highest of them. Invalid levels are skipped, not
                        // treated as a stop.
                        for (int i = depth - 1; i >= 0; i--)
                        {
                            if (bidValid[i])
                            {
                                if (!(bids[i] - lessThanTick < price))
                                {
                                    break;
                                }
                                from = i;
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                        // Walking down, valid bids at or above the new price are overwritten, and
                        // to is moved to the lowest of them.
                        for (int i = depth + 1; i < bids.Count; i++)
                        {
                            if (bidValid[i])
                            {
                                if (!(bids[i] + lessThanTick > price))
                                {
                                    break;
                                }
                                to = i;
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }

                        // Keeps index from and removes from+1 through to, including any invalid
                        // levels in between. For example, from 1 and to 3 remove indices 2 and 3.
                        if (to > from)
                        {
                            bids.RemoveRange(from + 1, to - from);
                            bidSizes.RemoveRange(from + 1, to - from);
                            bidValid.RemoveRange(from + 1, to - from);
                        }
                    }
                    else
                    {
                        // Update and an unresolved best-level code overwrite in place, then merge.
                        // Example with [10, 9.5, 9] and 9.5 at depth 0: level 1 matches, so to
                        // becomes 1 and the result is [9.5, 9].
                        bids[depth] = price;
                        bidSizes[depth] = size;
                        bidValid[depth] = true;

                        int from = depth, to = depth;
                        for (int i = depth - 1; i >= 0; i--)
                        {
                            if (bidValid[i])
                            {
                                if (!(bids[i] - lessThanTick < price))
                                {
                                    break;
                                }
                                from = i;
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                        for (int i = depth + 1; i < bids.Count; i++)
                        {
                            if (bidValid[i])
                            {
                                if (!(bids[i] + lessThanTick > price))
                                {
                                    break;
                                }
                                to = i;
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                        if (to > from)
                        {
                            bids.RemoveRange(from + 1, to - from);
                            bidSizes.RemoveRange(from + 1, to - from);
                            bidValid.RemoveRange(from + 1, to - from);
                        }
                    }
                }
                else if (depth >= bids.Count)
                {
                    // Reached when depth equals Count, or lies beyond it. Padding adds
                    // placeholders, then a non-remove appends the level and merges any neighbours
                    // it now duplicates.
                    bidMoved = true;
                    while (depth > bids.Count)
                    {
                        bids.Add(0);
                        bidSizes.Add(0);
                        bidValid.Add(false);
                    }
                    if (operation != remove)
                    {
                        bids.Add(price);
                        bidSizes.Add(size);
                        bidValid.Add(true);

                        int from = depth, to = depth;
                        for (int i = depth - 1; i >= 0; i--)
                        {
                            if (bidValid[i])
                            {
                                if (!(bids[i] - lessThanTick < price))
                                {
                                    break;
                                }
                                from = i;
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                        for (int i = depth + 1; i < bids.Count; i++)
                        {
                            if (bidValid[i])
                            {
                                if (!(bids[i] + lessThanTick > price))
                                {
                                    break;
                                }
                                to = i;
                                bids[i] = price;
                                bidSizes[i] = size;
                            }
                        }
                        if (to > from)
                        {
                            bids.RemoveRange(from + 1, to - from);
                            bidSizes.RemoveRange(from + 1, to - from);
                            bidValid.RemoveRange(from + 1, to - from);
                        }
                    }
                    else
                    {
                        bidMoved = true;
                        bids.RemoveAt(depth);
                        bidSizes.RemoveAt(depth);
                        bidValid.RemoveAt(depth);
                    }
                }
            }
            else
            {
                // Ask side mirrors the bid side with reversed comparisons: asks above the new
                // level that are at or above it, and asks below that are at or under it, are
                // overwritten and collapsed.
                if (depth < asks.Count)
                {
                    if (operation == remove)
                    {
                        askMoved = true;
                        asks.RemoveAt(depth);
                        askSizes.RemoveAt(depth);
                        askValid.RemoveAt(depth);
                    }
                    else if (operation == insert)
                    {
                        askMoved = true;
                        // Ask insert is trimmed back to bookMaxDepth levels in the same way as the
                        // bid side.
                        asks.Insert(depth, price);
                        askSizes.Insert(depth, size);
                        askValid.Insert(depth, true);

                        if (asks.Count > bookMaxDepth)
                        {
                            asks.RemoveAt(bookMaxDepth);
                            askSizes.RemoveAt(bookMaxDepth);
                            askValid.RemoveAt(bookMaxDepth);
                        }

                        // Walking up, valid asks at or above the new price are overwritten;
                        // walking down, valid asks at or below it are. Invalid levels are skipped
                        // in both directions.
                        int from = depth, to = depth;
                        for (int i = depth - 1; i >= 0; i--)
                        {
                            if (askValid[i])
                            {
                                if (!(asks[i] + lessThanTick > price))
                                {
                                    break;
                                }
                                from = i;
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                        for (int i = depth + 1; i < asks.Count; i++)
                        {
                            if (askValid[i])
                            {
                                if (!(asks[i] - lessThanTick < price))
                                {
                                    break;
                                }
                                to = i;
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                        if (to > from)
                        {
                            asks.RemoveRange(from + 1, to - from);
                            askSizes.RemoveRange(from + 1, to - from);
                            askValid.RemoveRange(from + 1, to - from);
                        }
                    }
                    else
                    {
                        // Ask update or unresolved best-level code overwrites in place, then the
                        // merge collapses duplicates of the new price.
                        asks[depth] = price;
                        askSizes[depth] = size;
                        askValid[depth] = true;

                        int from = depth, to = depth;
                        for (int i = depth - 1; i >= 0; i--)
                        {
                            if (askValid[i])
                            {
                                if (!(asks[i] + lessThanTick > price))
                                {
                                    break;
                                }
                                from = i;
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                        for (int i = depth + 1; i < asks.Count; i++)
                        {
                            if (askValid[i])
                            {
                                if (!(asks[i] - lessThanTick < price))
                                {
                                    break;
                                }
                                to = i;
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                        if (to > from)
                        {
                            asks.RemoveRange(from + 1, to - from);
                            askSizes.RemoveRange(from + 1, to - from);
                            askValid.RemoveRange(from + 1, to - from);
                        }
                    }
                }
                else if (depth >= asks.Count)
                {
                    // Ask append at the end, with padding first and merging of duplicates after,
                    // mirroring the bid side.
                    askMoved = true;
                    while (depth > asks.Count)
                    {
                        asks.Add(0);
                        askSizes.Add(0);
                        askValid.Add(false);
                    }
                    if (operation != remove)
                    {
                        asks.Add(price);
                        askSizes.Add(size);
                        askValid.Add(true);

                        int from = depth, to = depth;
                        for (int i = depth - 1; i >= 0; i--)
                        {
                            if (askValid[i])
                            {
                                if (!(asks[i] + lessThanTick > price))
                                {
                                    break;
                                }
                                from = i;
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                        for (int i = depth + 1; i < asks.Count; i++)
                        {
                            if (askValid[i])
                            {
                                if (!(asks[i] - lessThanTick < price))
                                {
                                    break;
                                }
                                to = i;
                                asks[i] = price;
                                askSizes[i] = size;
                            }
                        }
                        if (to > from)
                        {
                            asks.RemoveRange(from + 1, to - from);
                            askSizes.RemoveRange(from + 1, to - from);
                            askValid.RemoveRange(from + 1, to - from);
                        }
                    }
                    else
                    {
                        askMoved = false;
                        asks.RemoveAt(depth);
                        askSizes.RemoveAt(depth);
                        askValid.RemoveAt(depth);
                    }
                }
            }
            // True for every operation except ignore, since changeOccurred is never cleared in
            // this method.
            return changeOccurred;
        }
        #endregion

        /// <summary>
        /// Copies the flags and time, and gives the target new lists built from this instance's
        /// current contents. Later updates on either object do not affect the other's levels. The
        /// target keeps its own scratch buffers.
        /// </summary>
        public void CopyTo(csMarketDepth objectToCopyTo)
        {
            objectToCopyTo.updateTime = updateTime;
            objectToCopyTo.changeOccurred = changeOccurred;
            objectToCopyTo.bidMoved = bidMoved;
            objectToCopyTo.askMoved = askMoved;
            // GetRange over the full Count creates a new list holding the same values. Because the
            // elements are value types, the copy is fully independent.
            objectToCopyTo.bids = bids.GetRange(0, bids.Count);
            objectToCopyTo.asks = asks.GetRange(0, asks.Count);
            objectToCopyTo.bidSizes = bidSizes.GetRange(0, bidSizes.Count);
            objectToCopyTo.askSizes = askSizes.GetRange(0, askSizes.Count);
            objectToCopyTo.bidValid = bidValid.GetRange(0, bidValid.Count);
            objectToCopyTo.askValid = askValid.GetRange(0, askValid.Count);
        }

        /// <summary>
        /// Scratch snapshot used by the shifting branches of UpdateOneSide_Original and
        /// UpdateOneSide. Whichever side is being shifted shares it, and its contents matter only
        /// within a single call.
        /// </summary>
        private List<double> priceCopy;
        private List<int> sizeCopy;
        private List<bool> validCopy;
    }
}
