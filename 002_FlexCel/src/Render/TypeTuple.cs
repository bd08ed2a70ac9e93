/*
 * Holds two integer ranges, starting at CbThunk with upper bound LayoutMask and starting at
 * SetterBuilder with upper bound Values. It counts how many indices of each range lie below a
 * given limit.
 */
namespace FlexCel.Render

{

    internal class TypeTuple

    {
        internal int CbThunk;


        internal int LayoutMask;


        internal int SetterBuilder;


        internal int Values;


        internal TypeTuple(int MethodGroup, int LanguageVendor, int Neighborhood, int PrivateWrite)
        {
            CbThunk = MethodGroup;
            LayoutMask = LanguageVendor;
            SetterBuilder = Neighborhood;
            Values = PrivateWrite;
        }


        /// <summary>
        /// Clamps the last index to limit - 1, so the limit itself is excluded.
        /// </summary>
        internal int SetSaveContext(int RecreateState)

        {
            return System.Math.Min(LayoutMask, RecreateState - 1);
        }





        internal int SetStartMode(int IsVerbatim)

        {
            return System.Math.Min(Values, IsVerbatim - 1);
        }





        /// <summary>
        /// Counts indices from CbThunk through the clamped end inclusive. For example, CbThunk 2,
        /// LayoutMask 10 and limit 6 give min(10, 5) = 5, so 4.
        /// </summary>
        internal int MoveCaretRight(int SomeCoolValues)

        {
            int SubAnnouncementOrder = SetSaveContext(SomeCoolValues);

            if (SubAnnouncementOrder >= CbThunk)
            {
                return SubAnnouncementOrder - CbThunk + 1;
            }

            return 0;
        }





        internal int TestAsString(int TheInt1)

        {
            int SubEmitter = SetStartMode(TheInt1);

            if (SubEmitter >= SetterBuilder)
            {
                return SubEmitter - SetterBuilder + 1;
            }

            return 0;
        }
    }
}
