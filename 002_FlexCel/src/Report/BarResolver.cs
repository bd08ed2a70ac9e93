/*
 * Holds lookup settings and a list of them for the report engine. Each BarResolver stores two
 * names and two string arrays set once in its constructor, and offers them only through read-only
 * properties. BarResolverCollection wraps a private List, letting callers add, clear, index, count
 * and enumerate resolvers in the order they were added.
 */
using System.Collections;
using System.Collections.Generic;
namespace FlexCel.Report
{
    #region Helper_classes
    internal class BarResolver
    {
        readonly string fKeyfieldsName;
        readonly string fResultfieldname;
        readonly string[] fKeyFields;
        readonly string[] fChainFields;

        /// <summary>
        /// The arrays are stored by reference, so later changes a caller makes to them show up
        /// through KeyFields and ChainFields.
        /// </summary>
        public BarResolver(string KeyfieldsName, string ResultfieldName, string[] KeyFields, string[] ChainFields)
        {
            fKeyfieldsName = KeyfieldsName;
            fResultfieldname = ResultfieldName;
            fKeyFields = KeyFields;
            fChainFields = ChainFields;
        }

        public string[] ChainFields { get { return fChainFields; } }

        public string[] KeyFields { get { return fKeyFields; } }

        public string KeyfieldsName { get { return fKeyfieldsName; } }

        public string ResultfieldName { get { return fResultfieldname; } }
    }

    internal sealed class BarResolverCollection : IEnumerable<BarResolver>
    {
        readonly List<BarResolver> FItems = new List<BarResolver>();

        public void Clear()
        {
            FItems.Clear();
        }

        public void Add(BarResolver C)
        {
            FItems.Add(C);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException outside 0..Count-1, as List does.
        /// </summary>
        public BarResolver this[int i] { get { return FItems[i]; } }

        public int Count { get { return FItems.Count; } }

        IEnumerator<BarResolver> IEnumerable<BarResolver>.GetEnumerator()
        {
            return FItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return FItems.GetEnumerator();
        }
    }
    #endregion
}
