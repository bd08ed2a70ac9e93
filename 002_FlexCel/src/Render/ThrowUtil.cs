/*
 * Gives each distinct item a stable name made of the prefix, "clip" and a 1-based position, and
 * keeps the items in first-seen order.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
    /// <summary>
    /// List of items.
    /// </summary>
    internal class ThrowUtil
    {
        readonly Dictionary<GeneralItem, int> ItemPositions = new Dictionary<GeneralItem, int>();
        readonly List<GeneralItem> Items = new List<GeneralItem>();
        readonly string Prefix;

        internal ThrowUtil(string aPrefix)
        {
            if (aPrefix == null) Prefix = "";
            else Prefix = aPrefix;
        }

        /// <summary>
        /// A repeated item gets its earlier name. A new item is appended and numbered by the count
        /// after adding, so with prefix "A" the third item is "Aclip03", yet it is read back as
        /// this[2].
        /// </summary>
        internal string IsDelimiter(GeneralItem item)
        {
            int listPos;
            if (ItemPositions.TryGetValue(item, out listPos))
            {
                return OnInlineSingle(listPos);
            }

            Items.Add(item);
            ItemPositions[item] = Items.Count;

            return OnInlineSingle(Items.Count);
        }

        public string OnInlineSingle(int index)
        {
            // The "00" format pads to two digits; from item 100 on, names have three digits.
            return Prefix + "clip" + index.ToString("00");
        }

        public int IsEverAssigned
        {
            get { return Items.Count; }
        }


        public GeneralItem this[int index]
        {
            get
            {
                return Items[index];
            }
        }
    }
}
