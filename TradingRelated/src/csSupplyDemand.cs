/*
 * Represents a supply or demand price zone and links it to other zones through four relation
 * lists: zones enclosing it, zones inside it, and zones intersecting it from the left or right.
 * Static methods walk these links from a root zone, leftward through enclosing and
 * left-intersecting zones and rightward through inside and right-intersecting zones that are not
 * broken. At each step they drop candidates that another candidate already points to. GetChains
 * joins every leftward chain with every rightward chain into one ordered sequence, and the other
 * helpers compare chains and total their bounces. Nothing in this class adds to the relation
 * lists; the traversals only read them.
 */
using System;
using System.Collections.Generic;

namespace TradingRelated
{
    /// <summary>
    /// This is a single supply/demand zone with an input interval strength, type and value
    /// </summary>
    public class csSupplyDemand
    {
        public enum InputIntervalType { TimeInMinutes, Range, Renko, Volume, Tick };

        bool isSupplyZone;
        bool isBroken;

        /// <summary>
        /// These defaults of 3 and 1 apply until the properties are set; no method in this class
        /// reads them.
        /// </summary>
        int intervalStrength = 3;
        /// <summary>
        /// There is no initializer, so this starts as TimeInMinutes, the first enum member.
        /// </summary>
        InputIntervalType intervalType;
        double intervalValue = 1;

        double top;
        double bottom;

        /// <summary>
        /// The index fields default to 0, so a zone with no recorded break reports IndexOfBreak 0.
        /// The traversals decide on breaks from IsBroken alone.
        /// </summary>
        int indexOfSwingPoint;
        List<int> indicesOfBounces = new List<int>();
        int indexOfBreak;

        /// <summary>
        /// The relation lists start empty. The traversals read their Count directly, so none of
        /// them may be set to null through the properties.
        /// </summary>
        List<csSupplyDemand> zonesEnclosing = new List<csSupplyDemand>();
        List<csSupplyDemand> zonesInside = new List<csSupplyDemand>();

        List<csSupplyDemand> zonesIntersectingFromRight = new List<csSupplyDemand>();
        List<csSupplyDemand> zonesIntersectingFromLeft = new List<csSupplyDemand>();

        /*************** PROPERTIES ***************/

        public bool IsSupplyZone
        {
            get { return isSupplyZone; }
            set { isSupplyZone = value; }
        }

        public bool IsBroken
        {
            get { return isBroken; }
            set { isBroken = value; }
        }

        public int IntervalStrength
        {
            get { return intervalStrength; }
            set { intervalStrength = value; }
        }

        public InputIntervalType IntervalType
        {
            get { return intervalType; }
            set { intervalType = value; }
        }

        public double IntervalValue
        {
            get { return intervalValue; }
            set { intervalValue = value; }
        }

        public double Top
        {
            get { return top; }
            set { top = value; }
        }

        public double Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }

        public int IndexOfSwingPoint
        {
            get { return indexOfSwingPoint; }
            set { indexOfSwingPoint = value; }
        }

        public List<int> IndicesOfBounces
        {
            get { return indicesOfBounces; }
            set { indicesOfBounces = value; }
        }

        public int IndexOfBreak
        {
            get { return indexOfBreak; }
            set { indexOfBreak = value; }
        }

        public List<csSupplyDemand> ZonesEnclosing
        {
            get { return zonesEnclosing; }
            set { zonesEnclosing = value; }
        }

        public List<csSupplyDemand> ZonesInside
        {
            get { return zonesInside; }
            set { zonesInside = value; }
        }

        public List<csSupplyDemand> ZonesIntersectingFromRight
        {
            get { return zonesIntersectingFromRight; }
            set { zonesIntersectingFromRight = value; }
        }

        public List<csSupplyDemand> ZonesIntersectingFromLeft
        {
            get { return zonesIntersectingFromLeft; }
            set { zonesIntersectingFromLeft = value; }
        }

        /*************** FUNCTIONS ***************/

        public csSupplyDemand(bool isSupplyZone) {
            this.isSupplyZone = isSupplyZone;
        }
        
        /// <summary>
        /// Seeds one chain holding only the root and lets the recursive overload extend it, so the
        /// root is the first element of every chain returned.
        /// </summary>
        public static List<List<csSupplyDemand>> GetChainsToTheLeft(csSupplyDemand rootZone) {
            List<List<csSupplyDemand>> zoneChains = new List<List<csSupplyDemand>>();
            List<csSupplyDemand> initZoneChain = new List<csSupplyDemand>();
            initZoneChain.Add(rootZone);
            zoneChains.Add(initZoneChain);

            return GetChainsToTheLeft(zoneChains);
        }

        /// <summary>
        /// Each round first checks whether any chain's last zone still has enclosing or
        /// left-intersecting zones; if none has, the chains are final. Otherwise each chain whose
        /// last zone has such neighbours is copied once per surviving candidate, the other chains
        /// pass through unchanged, and the method recurses on the new set. Recursion ends only when
        /// no chain can grow, so these links must not lead back to a zone already in the chain.
        /// </summary>
        public static List<List<csSupplyDemand>> GetChainsToTheLeft(List<List<csSupplyDemand>> zoneChains) {
            bool noChangesMade = true;
            for(int i=0; i<zoneChains.Count; i++){
                if (zoneChains[i][zoneChains[i].Count - 1].ZonesEnclosing.Count > 0 ||
                    zoneChains[i][zoneChains[i].Count - 1].ZonesIntersectingFromLeft.Count > 0)
                {
                    noChangesMade = false;
                    break;
                }
            }
            if(noChangesMade) return zoneChains;

            List<List<csSupplyDemand>> newZoneChains = new List<List<csSupplyDemand>>();
            for (int i=0; i<zoneChains.Count; i++){
                csSupplyDemand lastZone = zoneChains[i][zoneChains[i].Count - 1];

                if (lastZone.ZonesEnclosing.Count > 0 || lastZone.ZonesIntersectingFromLeft.Count > 0)
                {
                    // A zone present in both lists appears twice among the candidates and yields
                    // two identical chains.
                    List<csSupplyDemand> possiblePaths = new List<csSupplyDemand>();
                    possiblePaths.AddRange(lastZone.ZonesEnclosing);
                    possiblePaths.AddRange(lastZone.ZonesIntersectingFromLeft);

                    // Pruning keeps only candidates that no other candidate points to. For
                    // example, with candidates A and B where A's enclosing list contains B, B is
                    // dropped here and can be reached later through A.
                    possiblePaths = csSupplyDemand.RemoveRedundantZonesEnclosing(possiblePaths);
                    possiblePaths = csSupplyDemand.RemoveRedundantZonesIntersectingFromLeft(possiblePaths);

                    // If pruning removed every candidate, as when A and B each list the other,
                    // nothing is added for this chain and it drops out of the result. The leftward
                    // walk has no fallback that keeps it.
                    for(int j=0; j<possiblePaths.Count; j++){
                        List<csSupplyDemand> newZoneChain = new List<csSupplyDemand>();
                        newZoneChain.AddRange(zoneChains[i]);
                        newZoneChain.Add(possiblePaths[j]);
                        newZoneChains.Add(newZoneChain);
                    }
                }else{
                    newZoneChains.Add(zoneChains[i]);
                }
            }
            return csSupplyDemand.GetChainsToTheLeft(newZoneChains);
        }

        /// <summary>
        /// A broken root yields only the one-element chain, so a broken zone is never extended to
        /// the right.
        /// </summary>
        public static List<List<csSupplyDemand>> GetChainsToTheRight(csSupplyDemand rootZone) {
            List<List<csSupplyDemand>> zoneChains = new List<List<csSupplyDemand>>();
            List<csSupplyDemand> initZoneChain = new List<csSupplyDemand>();
            initZoneChain.Add(rootZone);
            zoneChains.Add(initZoneChain);

            if (rootZone.isBroken == true) return zoneChains;

            return csSupplyDemand.GetChainsToTheRight(zoneChains);
        }

        /// <summary>
        /// The first loop decides whether another round is needed. One is needed as soon as any
        /// chain's last zone has at least one unbroken zone among its inside or right-intersecting
        /// zones. A zone whose neighbours are all broken therefore counts as an end, which lets
        /// recursion stop even though its lists are not empty.
        /// </summary>
        public static List<List<csSupplyDemand>> GetChainsToTheRight(List<List<csSupplyDemand>> zoneChains) {
            bool noChangesMade = true;
            for (int i = 0; i < zoneChains.Count; i++) {
                if (zoneChains[i][zoneChains[i].Count - 1].ZonesInside.Count > 0 ||
                        zoneChains[i][zoneChains[i].Count - 1].ZonesIntersectingFromRight.Count > 0)
                {
                    // allBroken starts true and stays true only if every inside zone and then
                    // every right-intersecting zone is broken. The second list is checked only
                    // when the first had no unbroken zone.
                    bool allBroken = true;
                    for (int j = 0; j < zoneChains[i][zoneChains[i].Count - 1].ZonesInside.Count; j++)
                    {
                        if (zoneChains[i][zoneChains[i].Count - 1].ZonesInside[j].isBroken == false)
                        {
                            allBroken = false;
                            break;
                        }
                    }
                    if (allBroken)
                    {
                        for (int j = 0; j < zoneChains[i][zoneChains[i].Count - 1].ZonesIntersectingFromRight.Count; j++)
                        {
                            if (zoneChains[i][zoneChains[i].Count - 1].ZonesIntersectingFromRight[j].isBroken == false)
                            {
                                allBroken = false;
                                break;
                            }
                        }
                    }

                    if (allBroken == false)
                    {
                        noChangesMade = false;
                        break;
                    }
                }
            }
            if(noChangesMade) return zoneChains;

            List<List<csSupplyDemand>> newZoneChains = new List<List<csSupplyDemand>>();
            for (int i = 0; i < zoneChains.Count; i++)
            {
                csSupplyDemand lastZone = zoneChains[i][zoneChains[i].Count - 1];

                if (lastZone.ZonesInside.Count > 0 || lastZone.ZonesIntersectingFromRight.Count > 0)
                {
                    List<csSupplyDemand> possiblePaths = new List<csSupplyDemand>();
                    possiblePaths.AddRange(lastZone.ZonesInside);
                    possiblePaths.AddRange(lastZone.ZonesIntersectingFromRight);

                    // Broken zones are dropped before pruning, so a broken candidate can never
                    // cause an unbroken one to be pruned.
                    possiblePaths = csSupplyDemand.RemoveBrokenZones(possiblePaths);

                    possiblePaths = csSupplyDemand.RemoveRedundantZonesInside(possiblePaths);
                    possiblePaths = csSupplyDemand.RemoveRedundantZonesIntersectingFromRight(possiblePaths);

                    for (int j = 0; j < possiblePaths.Count; j++)
                    {
                        List<csSupplyDemand> newZoneChain = new List<csSupplyDemand>();
                        newZoneChain.AddRange(zoneChains[i]);
                        newZoneChain.Add(possiblePaths[j]);
                        newZoneChains.Add(newZoneChain);
                    }

                    // Boom. All inside zones have been broken... This happens in the traversal to the right
                    if (possiblePaths.Count == 0)
                    {
                        // Keeping the chain unchanged also covers candidates lost to pruning, so
                        // this chain still ends here instead of vanishing.
                        newZoneChains.Add(zoneChains[i]);
                    }
                }
                else
                {
                    newZoneChains.Add(zoneChains[i]);
                }
            }
            // Each round repeats while any chain end has an unbroken neighbour, so the inside and
            // right-intersecting links between unbroken zones must not loop.
            return csSupplyDemand.GetChainsToTheRight(newZoneChains);
        }

        /// <summary>
        /// The result holds one chain per pair of left and right chains, so 2 leftward and 3
        /// rightward chains give 6. If either side returns no chains, the result is empty.
        /// </summary>
        public static List<List<csSupplyDemand>> GetChains(csSupplyDemand rootZone)
        {
            List<List<csSupplyDemand>> chains = new List<List<csSupplyDemand>>();
            List<List<csSupplyDemand>> zoneChainsToTheLeft = csSupplyDemand.GetChainsToTheLeft(rootZone);
            List<List<csSupplyDemand>> zoneChainsToTheRight = csSupplyDemand.GetChainsToTheRight(rootZone);

            for (int i = 0; i < zoneChainsToTheLeft.Count; i++)
            {
                for (int j = 0; j < zoneChainsToTheRight.Count; j++)
                {
                    List<csSupplyDemand> theNewChain = new List<csSupplyDemand>(zoneChainsToTheLeft[i].Count + zoneChainsToTheRight[j].Count);
                    // Left chains run root-first, so they are copied in reverse and without index
                    // 0, and the root then comes only from the right chain. For example, left [R,
                    // L1, L2] and right [R, X1] become [L2, L1, R, X1].
                    for (int k = zoneChainsToTheLeft[i].Count - 1; k >= 1; k--) theNewChain.Add(zoneChainsToTheLeft[i][k]);
                    theNewChain.AddRange(zoneChainsToTheRight[j]);
                    chains.Add(theNewChain);
                }
            }
            return chains;
        }

        /// <summary>
        /// Keeps a candidate only if no other candidate lists it among its enclosing zones, and
        /// survivors keep their input order. When nothing is removed, the input list itself is
        /// returned rather than a copy.
        /// </summary>
        public static List<csSupplyDemand> RemoveRedundantZonesEnclosing(List<csSupplyDemand> zones){
            List<csSupplyDemand> zonesToReturn = new List<csSupplyDemand>();
            List<int> toRemove = new List<int>();

            for (int i = 0; i < zones.Count; i++)
            {
                for(int j=0; j<zones.Count; j++){
                    if (j != i && zones[i].ZonesEnclosing.Contains(zones[j]) && !toRemove.Contains(j))
                    {
                        toRemove.Add(j);
                    }
                }
            }
            if (toRemove.Count > 0)
            {
                for (int i = 0; i < zones.Count; i++)
                {
                    if (!toRemove.Contains(i)) zonesToReturn.Add(zones[i]);
                }
            }
            else
            {
                zonesToReturn = zones;
            }

            return zonesToReturn;
        }

        /// <summary>
        /// Applies the same pruning as RemoveRedundantZonesEnclosing, but using ZonesInside: a
        /// candidate listed inside another candidate is dropped, and two zones listing each other
        /// are both dropped.
        /// </summary>
        public static List<csSupplyDemand> RemoveRedundantZonesInside(List<csSupplyDemand> zones)
        {
            List<csSupplyDemand> zonesToReturn = new List<csSupplyDemand>();
            List<int> toRemove = new List<int>();

            for (int i = 0; i < zones.Count; i++)
            {
                for (int j = 0; j < zones.Count; j++)
                {
                    if (j != i && zones[i].ZonesInside.Contains(zones[j]) && !toRemove.Contains(j))
                    {
                        toRemove.Add(j);
                    }
                }
            }
            if (toRemove.Count > 0)
            {
                for (int i = 0; i < zones.Count; i++)
                {
                    if (!toRemove.Contains(i)) zonesToReturn.Add(zones[i]);
                }
            }
            else
            {
                zonesToReturn = zones;
            }

            return zonesToReturn;
        }

        /// <summary>
        /// Applies the same pruning, this time on ZonesIntersectingFromRight, and also returns the
        /// input list itself when nothing is removed.
        /// </summary>
        public static List<csSupplyDemand> RemoveRedundantZonesIntersectingFromRight(List<csSupplyDemand> zones)
        {
            List<csSupplyDemand> zonesToReturn = new List<csSupplyDemand>();
            List<int> toRemove = new List<int>();

            for (int i = 0; i < zones.Count; i++)
            {
                for (int j = 0; j < zones.Count; j++)
                {
                    if (j != i && zones[i].ZonesIntersectingFromRight.Contains(zones[j]) && !toRemove.Contains(j))
                    {
                        toRemove.Add(j);
                    }
                }
            }
            if (toRemove.Count > 0)
            {
                for (int i = 0; i < zones.Count; i++)
                {
                    if (!toRemove.Contains(i)) zonesToReturn.Add(zones[i]);
                }
            }
            else
            {
                zonesToReturn = zones;
            }

            return zonesToReturn;
        }

        /// <summary>
        /// Applies the same pruning on ZonesIntersectingFromLeft; GetChainsToTheLeft runs it after
        /// the enclosing pruning, on that step's survivors.
        /// </summary>
        public static List<csSupplyDemand> RemoveRedundantZonesIntersectingFromLeft(List<csSupplyDemand> zones)
        {
            List<csSupplyDemand> zonesToReturn = new List<csSupplyDemand>();
            List<int> toRemove = new List<int>();

            for (int i = 0; i < zones.Count; i++)
            {
                for (int j = 0; j < zones.Count; j++)
                {
                    if (j != i && zones[i].ZonesIntersectingFromLeft.Contains(zones[j]) && !toRemove.Contains(j))
                    {
                        toRemove.Add(j);
                    }
                }
            }
            if (toRemove.Count > 0)
            {
                for (int i = 0; i < zones.Count; i++)
                {
                    if (!toRemove.Contains(i)) zonesToReturn.Add(zones[i]);
                }
            }
            else
            {
                zonesToReturn = zones;
            }

            return zonesToReturn;
        }

        /// <summary>
        /// Keeps unbroken zones in their original order, and returns the input list itself when no
        /// zone is broken.
        /// </summary>
        public static List<csSupplyDemand> RemoveBrokenZones(List<csSupplyDemand> zones)
        {
            List<csSupplyDemand> zonesToReturn = new List<csSupplyDemand>();
            List<int> toRemove = new List<int>();

            for (int i = 0; i < zones.Count; i++)
            {
                if (zones[i].isBroken)
                {
                    toRemove.Add(i);
                } 
            }
            if (toRemove.Count > 0)
            {
                for (int i = 0; i < zones.Count; i++)
                {
                    if (!toRemove.Contains(i)) zonesToReturn.Add(zones[i]);
                }
            }
            else
            {
                zonesToReturn = zones;
            }

            return zonesToReturn;
        }

        /// <summary>
        /// Tests whether every zone of the shorter chain occurs somewhere in the longer one.
        /// Membership uses reference equality, since Equals is not overridden here, and order is
        /// ignored, so [A, B] counts as a sub-chain of [B, C, A]. With equal lengths, chain2 is
        /// checked against chain1, and an empty chain counts as a sub-chain of any chain.
        /// </summary>
        public static bool IsSubChain(List<csSupplyDemand> chain1, List<csSupplyDemand> chain2)
        {
            bool result = true;
            if (chain1.Count >= chain2.Count)
            {
                for (int i = 0; i < chain2.Count; i++)
                {
                    if (!chain1.Contains(chain2[i]))
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < chain1.Count; i++)
                {
                    if (!chain2.Contains(chain1[i]))
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Compares each pair once, since j starts after i, and stops at the first match; fewer
        /// than two chains gives false.
        /// </summary>
        public static bool ContainsSubChain(List<List<csSupplyDemand>> chains)
        {
            bool result = false;
            for (int i = 0; i < chains.Count; i++)
            {
                for (int j = i + 1; j < chains.Count; j++)
                {
                    if (csSupplyDemand.IsSubChain(chains[i], chains[j]))
                    {
                        result = true;
                        break;
                    }
                }
                if (result) break;
            }
            return result;
        }

        /// <summary>
        /// Adds up the bounce counts of every zone in the chain. A zone that appears twice is
        /// counted twice, and an empty chain gives 0.
        /// </summary>
        public static int ChainBounceCount(List<csSupplyDemand> chain)
        {
            int bounceCount = 0;
            for (int i = 0; i < chain.Count; i++)
            {
                bounceCount += chain[i].IndicesOfBounces.Count;
            }
            return bounceCount;
        }
    }
}
