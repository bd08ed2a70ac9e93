using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Stores a parsed list of the legend options. Use the [] operator to query the binding of 
    /// point numbers to options.
    /// </summary>
    public class TLegendOptionsList : IEnumerable<int>
    {
        private readonly Dictionary<int, TLegendEntryOptions> ExactBinding = new Dictionary<int, TLegendEntryOptions>();

        public TLegendOptionsList()
        {
        }

        /// <summary>
        /// Gets an IEnumerator over all the point numbers that are defined in this list.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ExactBinding.Keys.GetEnumerator();
        }
        
        IEnumerator<int> IEnumerable<int>.GetEnumerator()
        {
            return ExactBinding.Keys.GetEnumerator();
        }

        public TLegendEntryOptions this[int key]
        {
            get
            {
                // Point numbers with no stored options return null rather than throwing, so
                // callers must check for null.
                if (ExactBinding.TryGetValue(key, out TLegendEntryOptions Result)) return Result;
                return null; 
            }
            // Unlike Add, the setter stores a null value, and such a key is still listed by the
            // enumerators.
            set { ExactBinding[key] = value; }
        }

        public void Add(int PointNumber, TLegendEntryOptions Options)
        {
            // Null options are ignored, so an existing entry for that point is kept.
            if (Options == null) return;
            // A repeated point number replaces the earlier options instead of failing.
            ExactBinding[PointNumber] = Options;
        }

        public TLegendEntryOptions[] GetValues()
        {
            TLegendEntryOptions[] Res = new TLegendEntryOptions[ExactBinding.Count];
            // Order follows the dictionary and is not sorted by point number.
            ExactBinding.Values.CopyTo(Res, 0);
            return Res;
        }
    }
}
