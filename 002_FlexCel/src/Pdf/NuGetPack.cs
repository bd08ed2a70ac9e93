/*
 * Keeps a map from int keys to int values in Operator and can turn it into an array indexed by
 * value. GetContent assumes the values are exactly 0 to Count - 1 with no repeats; for {5→0, 9→1}
 * it returns [5, 9].
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class NuGetPack
    {
        internal int[] GetContent()
        {
            int[] ret = new int[Operator.Count];

            foreach (int k in Operator.Keys)
            {
                ret[Operator[k]] = k;
            }
            return ret;
        }

        internal bool GetProperty(int key)
        {
            return Operator.ContainsKey(key);
        }

        public int SomeList
        {
            get { return Operator.Count; }
        }

        internal bool FindControl(int key, out int value)
        {
            return Operator.TryGetValue(key, out value);
        }

        internal void GetUnmanaged(int key, int value)
        {
            // Dictionary.Add throws when the key is already present.
            Operator.Add(key, value);
        }

        internal void HasNewEndpoint(int index, int oldNo, int newNo)
        {
            GetUnmanaged(index, oldNo);
            SeqNoComparer.TransformBlock(oldNo, newNo);
        }

        internal int CustomMarshal2()
        {
            // Starts at 0, so an empty map or one with only negative keys gives 0.
            int ret = 0;
            foreach (int num in Operator.Keys)
            {
                if (num > ret)
                    ret = num;
            }
            return ret;
        }

        internal void ExactInference(Indexed sl)
        {
            foreach (int num in Operator.Keys)
            {
                // Keys are added in the dictionary's enumeration order.
                sl.Add((uint)num);
            }
        }

        internal Dictionary<int, int> Operator = new Dictionary<int, int>();
        internal ResolveContext SeqNoComparer = new ResolveContext();
    }

}
