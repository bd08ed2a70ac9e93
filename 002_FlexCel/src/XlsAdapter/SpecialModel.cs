/*
 * Stores two level counts in an eight-byte payload, each with a derived size: sizes go at offsets
 * 0 and 2, counts at offsets 4 and 6.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class SpecialModel: HexFixture
    {
        /// <summary>
        /// True only for instances built by the parameterless constructor.
        /// </summary>
        internal bool KeyField;

        internal SpecialModel(int PixelGrid, byte[] DataSubtype, BindingInit Clients)
            :base(PixelGrid, DataSubtype, Clients)
        {
            KeyField = false;
        }

        internal SpecialModel()
            :this(128, new byte[8], null)
        {
            KeyField = true;
        }

        internal int AppInfo
        {
            get { return CreateMatch(4); }
            set { SetLevelCount(0, 4, value); }
        }

        internal int VarianceToken
        {
            get { return CreateMatch(6); }
            set { SetLevelCount(2, 6, value); }
        }

        /// <summary>
        /// Zero or negative levels clear both fields. Otherwise count = levels + 1, capped at 8,
        /// and size = 17 + 12 × count. Example: 3 levels give 4 and 65, and 10 levels give 8 and
        /// 113.
        /// </summary>
        private void SetLevelCount(int SizePos, int CountPos, int Levels)
        {
            if (Levels <= 0)
            {
                TestDistinctId(SizePos, 0);
                TestDistinctId(CountPos, 0);
                return;
            }

            int count = Levels < 8 ? 1 + Levels : 8;
            TestDistinctId(SizePos, 17 + count * 12);
            TestDistinctId(CountPos, count);
        }
    }
}
