/*
 * Value type pairing two integer shifts, compared field by field so that equal pairs act as the
 * same key.
 */
namespace FlexCel.Render
{
    #region PrepareFlags

    internal struct PrepareFlags
    {
        /// <summary>
        /// Set only by the constructor, so a value never changes after creation.
        /// </summary>
        private int BoldShift;
        private int KerningShift;

        public PrepareFlags(int boldShift, int kerningShift)
        {
            BoldShift = boldShift;
            KerningShift = kerningShift;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is PrepareFlags))
            {
                return false;
            }
            PrepareFlags o = (PrepareFlags)obj;
            return BoldShift == o.BoldShift && KerningShift == o.KerningShift;
        }

        public override int GetHashCode()
        {
            // Both fields go into the array in a fixed order, so values equal under Equals pass
            // identical input.
            return FlexCel.Core.ArrayMapper.ParseJoin(new int[] {BoldShift, KerningShift});
        }

        public static bool operator == (PrepareFlags X1, PrepareFlags X2)
        {
            // Matches Equals without boxing; != negates this, so the two operators always agree.
            return X1.BoldShift == X2.BoldShift && X1.KerningShift == X2.KerningShift;
        }
    
        public static bool operator != (PrepareFlags X1, PrepareFlags X2)
        {
            return !(X1 == X2);
        }
    
    }

    #endregion
}
