/*
 * Holds an array of SeqEnumerator entries created by FromRgb, and finds the glyph list stored for
 * a given key.
 */
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// A list of features with their lookup indices. For internal use only.
    /// </summary>
    internal sealed class RequireJs
    {
        private SeqEnumerator[] seqEnumerators;
        /// <summary>
        /// Reads 0 before FromRgb has run, so Decrypt then returns null.
        /// </summary>
        public int IsSorted { get {return seqEnumerators == null? 0: seqEnumerators.Length; } }
        internal void FromRgb(int p)
        {
            seqEnumerators = new SeqEnumerator[p];
            for (int i = 0; i < p; i++)
                seqEnumerators[i] = new SeqEnumerator();
        }

        public SeqEnumerator this[int i]
        {
            get
            {
                return seqEnumerators[i];
            }
        }

        public ushort[] Decrypt(Candidate glyph)
        {
            for (int i = 0; i < IsSorted; i++)
            {
                // Scans linearly, comparing the key as an int reinterpreted as uint. The first
                // matching entry wins, and null means no entry matched.
                if ((uint)(int)glyph == seqEnumerators[i].AddToCatalog)
                    return seqEnumerators[i].MasterBus;
            }
            return null;
        }
    }
}
