/*
 * Keeps a sorted list of JObject ranges and merges any that overlap on their
 * WindowsRuntime..NewNode span, then answers which stored range covers a position. CreateTextNode
 * inserts and merges, widening the caller's range through ref. UpdateInfo finds the covering range
 * and falls back to a single-position range.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class SessionMock
    {
        private List<JObject> CurrentMethod;

        internal SessionMock()
        {
            CurrentMethod = new List<JObject>();
        }

        /// <summary>
        /// The scan starts one slot before the search position, because the previous range may
        /// reach into the new one. Each overlapping range is folded into AddressFamily: the first
        /// one's slot is reused and later ones are removed. Example: with 1–3 and 5–8 stored and
        /// 2–6 inserted from the slot holding 1–3, one range 1–8 remains, and its other bounds are
        /// widened to their union as well.
        /// </summary>
        internal void CreateTextNode(ref JObject AddressFamily)
        {
            if (CurrentMethod.Count == 0)
            {
                CurrentMethod.Add(AddressFamily);
                return;
            }

            int insertioni = -1;
            int i = CurrentMethod.BinarySearch(AddressFamily);
            if (i < 0)
            {
                insertioni = ~i;
                i = insertioni - 1;
                if (i < 0) { i = 0; }
            }

            int added = -1;
            int upperBound = i;
            while (upperBound < CurrentMethod.Count)
            {
                JObject jp = CurrentMethod[upperBound];
                if (jp.WindowsRuntime <= AddressFamily.NewNode && jp.NewNode >= AddressFamily.WindowsRuntime)//We need to take into account our own firstrun and lastrun.
                {
                    AddressFamily.WindowsRuntime = Math.Min(jp.WindowsRuntime, AddressFamily.WindowsRuntime);
                    AddressFamily.NewNode = Math.Max(jp.NewNode, AddressFamily.NewNode);
                    AddressFamily.Pseudo = Math.Min(jp.Pseudo, AddressFamily.Pseudo);
                    AddressFamily.Contexts = Math.Max(jp.Contexts, AddressFamily.Contexts);

                    if (added < 0) { added = upperBound; }
                    CurrentMethod[added] = AddressFamily;
                    
                    if (added == upperBound)
                    {
                        upperBound++;
                    }
                    else
                    {
                        CurrentMethod.RemoveAt(upperBound);
                    }
                    continue;
                }
                
                // The starting slot may be a predecessor that does not overlap; it is skipped
                // instead of ending the scan.
                if (upperBound == i)
                {
                    upperBound++;
                    continue;
                }

                //We have to break.
                if (added < 0)
                {
                    CurrentMethod.Insert(insertioni, AddressFamily);
                }
                return;
            }

            if (added < 0)
            {
                CurrentMethod.Insert(insertioni, AddressFamily);
            }
        }

        /// <summary>
        /// Probes with a one-position range at CanBeSet, then checks the slot at or just before the
        /// search position and the slot after it.
        /// </summary>
        internal FlexCel.Core.TXlsCellRange UpdateInfo(int CanBeSet, int WhiteSpaceText)
        {
            JObject Test = new JObject(CanBeSet, 1, CanBeSet, 1);

            int i = CurrentMethod.BinarySearch(Test);
            if (i < 0)
            {
                i = ~i - 1;
                if (i < 0) { i = 0; }
            }

            for (int j = i; j <= i + 1; j++)
            {
                FlexCel.Core.TXlsCellRange Color = ConvertValue(CanBeSet, j);
                if (Color != null) { return Color; }
            }

            // No stored range covers CanBeSet, so the result is a range of just CanBeSet and
            // WhiteSpaceText.
            return new FlexCel.Core.TXlsCellRange(CanBeSet, WhiteSpaceText, CanBeSet, WhiteSpaceText);
        }

        private FlexCel.Core.TXlsCellRange ConvertValue(int NullObject, int OptionIndex)
        {
            if (OptionIndex >= CurrentMethod.Count) { return null; }
            JObject Test = CurrentMethod[OptionIndex];
            // Both bounds are inclusive.
            if (Test.WindowsRuntime <= NullObject && Test.NewNode >= NullObject)
                return new FlexCel.Core.TXlsCellRange(Test.WindowsRuntime, Test.Pseudo, Test.NewNode, Test.Contexts);
            return null;
        }
    }
}
