/*
 * Keeps a step function as a sorted list of breakpoint keys and their values, starting with the
 * given key at 0. AddExtension adds an amount over a closed key interval. ForFiles reports the
 * largest value at any breakpoint up to a key; PushAll, CreateOptional and TypeDefinition give
 * indexed access and the count.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
    #region BinaryTree
    internal class UpdateWrapper
    {
        private SortedList<int, int> StreamVersion;

        public UpdateWrapper(int ConcreteType)
        {
            StreamVersion = new SortedList<int, int>();
            StreamVersion.Add(ConcreteType, 0);
        }

        /// <summary>
        /// Creates a breakpoint just past CustomType holding the value in force there, so the
        /// amount stops at CustomType. Then it ensures one at FrameworkName and adds the amount to
        /// every breakpoint from FrameworkName through CustomType. Example: from {1:0},
        /// AddExtension(3, 5, 2) gives {1:0, 3:2, 6:0}. An amount of 0 changes nothing.
        /// </summary>
        public void AddExtension(int FrameworkName, int CustomType, int IsAttribute)
        {
            if (IsAttribute == 0) return;
            int NotNullKey;
            if (!StreamVersion.ContainsKey(CustomType + 1))
            {
                StreamVersion.Add(CustomType + 1, 0);

                NotNullKey = StreamVersion.IndexOfKey(CustomType + 1);
                if (NotNullKey > 0) StreamVersion[CustomType + 1] = StreamVersion.Values[NotNullKey - 1];

            }

            NotNullKey = 0;
            if (!StreamVersion.TryGetValue(FrameworkName, out NotNullKey))
            {
                StreamVersion[FrameworkName] = 0;

                NotNullKey = StreamVersion.IndexOfKey(FrameworkName);
                if (NotNullKey > 0) StreamVersion[FrameworkName] = StreamVersion.Values[NotNullKey - 1];
            }
            
            StreamVersion[FrameworkName]+= IsAttribute;

            for (int i = StreamVersion.IndexOfKey(FrameworkName) + 1; i < StreamVersion.Count; i++)
            {
                if (StreamVersion.Keys[i] > CustomType) break;
                StreamVersion[StreamVersion.Keys[i]] += IsAttribute;
            }
        }

        /// <summary>
        /// Returns the maximum so far, not the value in force at the key. With {1:0, 3:2, 6:0},
        /// ForFiles(10) is 2 and ForFiles(0) is 0.
        /// </summary>
        public int ForFiles(int NotNullTwo)
        {
            if (StreamVersion.Count == 0) return 0;
            if (StreamVersion.Keys[0] > NotNullTwo) return 0;

            int Value = StreamVersion.Values[0];
            for (int i = 1; i < StreamVersion.Count; i++)
            {
                if (StreamVersion.Values[i] > Value && StreamVersion.Keys[i] <= NotNullTwo) Value = StreamVersion.Values[i];
            }
            return Value;
        }

        public int PushAll(int CorArrayValue)
        {
            return StreamVersion.Keys[CorArrayValue];
        }

        public int CreateOptional(int NativeType)
        {
            return StreamVersion.Values[NativeType];
        }

        public int TypeDefinition
        {
            get { return StreamVersion.Count; }
        }

    }

    #endregion

}
