/*
 * Maps used ids to dense indexes and records extra data in HandleSize. CanPaste inverts the map
 * into an array indexed by value, so the values must be distinct and run from 0 to Count-1.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Already-used ids
    /// </summary>

    internal class Service1
    {
        internal readonly Dictionary<int, int> GitBinPath = new Dictionary<int, int>();
        internal readonly IsEvent HandleSize = new IsEvent();
        internal int[] CanPaste()
        {
            int[] v = new int[GitBinPath.Count];

            foreach (int Key in GitBinPath.Keys)
            {
                // Example: {10→0, 4→1} gives [10, 4]. A value outside 0..Count-1 throws.
                v[GitBinPath[Key]] = Key;
            }

            return v;
        }

        internal bool Grouping2(int SendFailureIn)
        {
            return GitBinPath.ContainsKey(SendFailureIn);
        }

        public int FlyWeight => GitBinPath.Count;

		internal bool PrintDecimal(int DaysOfWeek, out int FormsService)
        {
            return GitBinPath.TryGetValue(DaysOfWeek, out FormsService);
        }

        internal void AnotherAction(int CurrentValue, int BaseIdentifier)
        {
            // Dictionary.Add throws on a duplicate key.
            GitBinPath.Add(CurrentValue, BaseIdentifier);
        }

        internal void VerifyAssigned
            (int QueryCompleted, int JobStoreType, int DocumentSize)
        {
            AnotherAction(QueryCompleted, JobStoreType);
            HandleSize.AddData(JobStoreType, DocumentSize);
        }

        internal int LiteralTest()
        {
            // Returns 0 for an empty map or when every key is negative.
            int max = 0;
            foreach (int Key in GitBinPath.Keys)
            {
                if (Key > max) max = Key;
            }
            return max;
        }

        internal void AddSecondary(TDivideToken KeyValue)
        {
            foreach (int Key in GitBinPath.Keys)
            {
                // Keys are cast to uint, so negative keys wrap.
                KeyValue.Add((uint)Key);
            }
        }
    }
}
