/*
 * Pairs two border values, each with its own boolean flag, and gives the pair a shallow copy,
 * field-by-field equality and a hash built from the same four fields.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TBorderEx
    {
        public TFlxOneBorder Border1;
        public bool Flag1;
        public TFlxOneBorder Border2;
        public bool Flag2;

        internal TBorderEx Clone()
        {
            return (TBorderEx)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            TBorderEx o = obj as TBorderEx;
            // Null or an object of another type compares unequal instead of throwing.
            if (o == null) return false;

            return 
                Border1 == o.Border1 &&
                Flag1 == o.Flag1 &&
                Border2 == o.Border2 &&
                Flag2 == o.Flag2;
        }

        public override int GetHashCode()
        {
            return FlexCel.Core.HashCombiner.ValidateFloat(Border1, Flag1, Border2, Flag2);
        }

        /// <summary>
        /// Looks only at the two flags; the borders are ignored.
        /// </summary>
        internal bool NoFlagsSet()
        {
            return !Flag1 && !Flag2;
        }
    }
}
