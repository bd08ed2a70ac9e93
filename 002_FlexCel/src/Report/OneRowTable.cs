/*
 * Keeps a sorted map from key to value that acts as a step function, so amounts can be added over
 * a key range and the highest value up to a key can be read. GetCommitPoint adds IsToken to every
 * stored step from NestedStruct through OwnerType. It first inserts boundary keys at NestedStruct
 * and at OwnerType + 1, each copying its predecessor's value. ParseRuleSet returns the largest
 * value among keys not above a limit. TaggedError, MultiModules and LabelText expose the map by
 * position.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Represents a set of rows within a collection where the total sum is maintained
    /// </summary>
	class OneRowTable
    {
        private SortedList<int, int> modules;
        public OneRowTable(int IsEmptyTag)
        {
            // The initial key with value 0 makes sure the map is never empty and gives later
            // boundaries a value to copy.
            modules = new SortedList<int, int> { { IsEmptyTag, 0 } }; /* Sentinel */
        }

        public void GetCommitPoint(int NestedStruct, int OwnerType, int IsToken)
        {
            // A zero amount returns at once and adds no keys.
            if (IsToken == 0) return;
            int nextPos;
            int prevPos;
            if (!modules.ContainsKey(OwnerType + 1)) //This is to prevent adding a row when it will be removed inmediately, causing OutOfBounds.
            {
                modules.Add(OwnerType + 1, 0);
                nextPos = modules.IndexOfKey(OwnerType + 1);
                // The new end boundary copies its predecessor's value, so keys above OwnerType
                // keep their old level; if it sorts first it stays 0.
                if (nextPos > 0) modules[OwnerType + 1] = modules.Values[nextPos - 1];
            }

            int start;
            bool found = modules.TryGetValue(NestedStruct, out start);
            if (!found)
            {
                modules[NestedStruct] = 0;
                prevPos = modules.IndexOfKey(NestedStruct);
                // The start boundary likewise copies its predecessor before the amount is added.
                if (prevPos > 0) modules[NestedStruct] = modules.Values[prevPos - 1];
            }

            modules[NestedStruct] += IsToken;
            int i = modules.IndexOfKey(NestedStruct);
            for (nextPos = i + 1; nextPos < modules.Count; nextPos++)
            {
                // Steps stop at the first key above OwnerType. Starting from {0:0},
                // GetCommitPoint(2, 4, 3) gives {0:0, 2:3, 5:0}.
                if (modules.Keys[nextPos] > OwnerType) return;
                modules[modules.Keys[nextPos]] += IsToken;
            }
        }

        public int ParseRuleSet(int ForeignKeysSql)
        {
            if (modules.Count == 0) return 0;
            // A limit below the smallest key returns 0.
            if (modules.Keys[0] > ForeignKeysSql) return 0;

            int found = modules.Values[0];
            for (int i = 1; i < modules.Count; i++)
            {
                // This is the maximum, not a sum. With {0:0, 2:3, 5:0}, both ParseRuleSet(3) and
                // ParseRuleSet(6) return 3.
                if (modules.Values[i] > found && modules.Keys[i] <= ForeignKeysSql) found = modules.Values[i];
            }
            return found;
        }

		/// <summary>
		/// The argument is a position in sorted order, not a key.
		/// </summary>
		public int TaggedError(int ExtentCount)
		{
			return this.modules.Keys[ExtentCount];
		}

		public int MultiModules(int Locale)
		{
			return this.modules.Values[Locale];
		}


		/// <summary>
		/// Count includes the initial key.
		/// </summary>
		public int LabelText
		{
			get
			{
				return this.modules.Count;
			}
		}
	}
}
