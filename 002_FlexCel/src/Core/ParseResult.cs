/*
 * Resolves paired brackets for the Unicode Bidirectional Algorithm over one run of characters.
 * StringLength or FailConversion stores the run arrays in fields, CheckStacks collects the bracket
 * pairs, and then each pair is given a strong direction through OpenBlock. resolvedClasses is
 * indexed by run position, while bracketTypes, pairValues and initialClasses are read through
 * indexes[position]. resolvedClasses is written in place, and pairs are handled in bracketPairs
 * key order, so directions set for earlier pairs are seen by the scans of later ones.
 */
#region Using Directives


using System.Collections.Generic;
#endregion 

#pragma warning disable 1591

namespace FlexCel.Core
{
    internal sealed class ParseResult
    {
        /// <summary>
        /// Bracket kinds in bracketTypes: 0 is not a bracket, 1 is an opener pushed on the stack, 2
        /// is a closer matched against it.
        /// </summary>
        public const sbyte HTTOPLEFT = 0;
        public const sbyte MissingType = 1;
        public const sbyte DispatchFn = 2;

        /// <summary>
        /// The sos value; GetImageBytes falls back to it when no strong type precedes an opener.
        /// </summary>
        internal sbyte Configurator;
        public const int TokenExpired = 63; //max stack size

        private int[] openerStack;
        private int stackSize;

        private SortedList<HintAttribute, int> bracketPairs;

        private sbyte[] initialClasses;
        private sbyte[] resolvedClasses;
        private int[] indexes;
        public ParseResult()
        {
        }

        #region Check Stacks

        /// <summary>
        /// Two run positions pair up when their pairValues, looked up through indexes, are equal.
        /// </summary>
        private bool IsMatchingPair(int[] pairValues, int opener, int closer)
        {
            return pairValues[indexes[opener]] == pairValues[indexes[closer]];
        }

        private void CheckStacks(sbyte[] bracketTypes, int[] pairValues)
        {
            openerStack = new int[TokenExpired + 1];
            stackSize = 0;
            bracketPairs = new SortedList<HintAttribute, int>();

            for (int i = 0; i < indexes.Length; i++)
            {
                // Only characters still classed ON are considered, so a bracket that already has a
                // strong type is skipped.
                if (bracketTypes[indexes[i]] != HTTOPLEFT && resolvedClasses[i] == (sbyte)BidiClass.ON)
                {
                    switch (bracketTypes[indexes[i]])
                    {
                        case MissingType:
                            // Once 63 openers are pending, the stack is emptied and the scan ends;
                            // pairs already added stay in bracketPairs.
                            if (stackSize == TokenExpired)
                            {
                                stackSize = 0;
                                return;
                            }
                            openerStack[stackSize] = i;
                            stackSize++;
                            break;
                        case DispatchFn:
                            if (stackSize == 0) break;
                            // Searching from the top, a match pops that opener and every opener
                            // above it by cutting stackSize to j; a closer with no match leaves
                            // the stack as it is. Example: stack [2,5], closer at 9 matching only
                            // 2, gives pair (2,9) and an empty stack.
                            for (int j = stackSize - 1; j >= 0; j--)
                            {
                                int m = openerStack[j];
                                if (IsMatchingPair(pairValues, m, i))
                                {
                                    bracketPairs.Add(new HintAttribute(m, i), 0);
                                    stackSize = j;
                                    break;
                                }
                            }
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// EN and AN count as R together with R and AL; anything not strong yields ON.
        /// </summary>
        private sbyte StrongDirection(int n)
        {
            switch (resolvedClasses[n])
            {
                case (sbyte)BidiClass.L:
                    return (sbyte)BidiClass.L;
                case (sbyte)BidiClass.R:
                case (sbyte)BidiClass.AL:
                case (sbyte)BidiClass.EN:
                case (sbyte)BidiClass.AN:
                    return (sbyte)BidiClass.R;
                default:
                    return (sbyte)BidiClass.ON;
            }
        }

        /// <summary>
        /// Scans strictly inside the pair and returns currentState as soon as it appears; otherwise
        /// it returns the last opposite strong type, or ON if there is no strong type inside.
        /// </summary>
        internal sbyte OnNormalize(HintAttribute i, sbyte currentState)
        {
            sbyte dn = (sbyte)BidiClass.ON;
            for (int j = i.NetStream + 1; j < i.EtagElement; j++)
            {
                sbyte ds = StrongDirection(j);
                if (ds != (sbyte)BidiClass.ON)
                {
                    if (ds == currentState) return ds;
                    dn = ds;
                }
            }
            return dn;
        }

        internal sbyte GetImageBytes(HintAttribute i)
        {
            for (int j = i.NetStream - 1; j >= 0; j--)
            {
                sbyte ds = StrongDirection(j);
                if (ds != (sbyte)BidiClass.ON)
                {
                    return ds;
                }
            }
            return Configurator;
        }

        /// <summary>
        /// A pair with no strong type inside is left unchanged. If the embedding direction st is
        /// inside, it wins. If only the opposite direction is inside, the preceding context
        /// decides: an opposite context keeps that direction, while st or neutral falls back to st.
        /// Example: st = L with only R inside gives R when preceded by R and L when preceded by L.
        /// </summary>
        internal void OpenBlock(HintAttribute i, sbyte st)
        {
            sbyte dn = OnNormalize(i, st);
            if (dn == (sbyte)BidiClass.ON) return;
            if (dn != st)
            {
                dn = GetImageBytes(i);
                if (dn == st || dn == (sbyte)BidiClass.ON)
                {
                    dn = st;
                }
            }
            Complete(i, dn);
        }

        /// <summary>
        /// Original NSM characters directly after the opener or the closer take the same direction,
        /// up to the first non-NSM.
        /// </summary>
        private void Complete(HintAttribute i, sbyte st)
        {
            resolvedClasses[i.NetStream] = st;
            resolvedClasses[i.EtagElement] = st;

            for (int j = i.NetStream + 1; j < i.EtagElement; j++)
            {
                int m = indexes[j];
                if (initialClasses[m] != (sbyte)BidiClass.NSM) break;
                resolvedClasses[j] = st;
            }

            for (int j = i.EtagElement + 1; j < indexes.Length; j++)
            {
                int m = indexes[j];
                if (initialClasses[m] != (sbyte)BidiClass.NSM) break;
                resolvedClasses[j] = st;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// bracketPairs exists only after CheckStacks, so FailConversion must run first.
        /// </summary>
        public void RoutePrefixUrl(sbyte st)
        {
            foreach (HintAttribute o in bracketPairs.Keys)
            {
                OpenBlock(o, st);
            }
        }
        #endregion

        #region AddCharInfo
        public void FailConversion(int[] charIndexes, sbyte[] initialTypes, sbyte[] resolvedTypes, sbyte[] bracketTypes, int[] pairValues, sbyte sos, sbyte embeddingLevel)
        {
            // Odd levels give R and even levels give L, e.g. level 1 gives R and level 2 gives L.
            sbyte ds = (embeddingLevel & 1) == 1 ? (sbyte)BidiClass.R : (sbyte)BidiClass.L;

            Configurator = sos;
            indexes = charIndexes;
            resolvedClasses = resolvedTypes;
            initialClasses = initialTypes;

            CheckStacks(bracketTypes, pairValues);
            RoutePrefixUrl(ds);
        }


        public void StringLength(sbyte[] types, sbyte[] bracketTypes, int[] pairValues, sbyte sos, sbyte embeddingLevel)
        {
            // This is an identity mapping, and types is passed as both the initial and the
            // resolved array, so results are written back into types.
            indexes = new int[types.Length];
            for (int i = 0; i < indexes.Length; i++) indexes[i] = i;
            FailConversion(indexes, types, types, bracketTypes, pairValues, sos, embeddingLevel);
        }
        #endregion
    }
}
