/*
 * Wraps the inherited list of MvxFullBinding entries with a swap, a count under two names, and an
 * indexed read.
 */
namespace FlexCel.XlsAdapter
{
    internal class UlongParser : ConstantExpr<MvxFullBinding>
    {
        #region real implementation
        internal UlongParser()
        {
        }

        internal void LoadSettings(int first, int second)
        {
            var temp = DefaultLines[first];
            DefaultLines[first] = DefaultLines[second];
            DefaultLines[second] = temp;
            // A swap can break the order, so Aggregates is cleared; in this base class, lookups
            // that check it call OpenBlock first.
            Aggregates = false;
        }

        internal int RawEquals()
        {
            return DefaultLines.Count;
        }

        /// <summary>
        /// The number of objects, under the name the object lookup reads it.
        /// </summary>
        internal int FileReadRequests => RawEquals();
        internal int ya0c1b7a44c604f8cba45d13a10f6b763 => RawEquals();

        internal MvxFullBinding AddAttachment(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Maps a position to itself, so the result always equals the given index.
        /// </summary>
        internal int CreateTable(int index)
        {
            return index;
        }
        #endregion
    }
}
