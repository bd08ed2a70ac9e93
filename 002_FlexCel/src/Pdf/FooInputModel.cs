/*
 * Stores a ushort sequence and tests whether it occurs in an OpenIdLogin sequence from a given
 * position on, stepping over the items that PixelOp.DrawSpline says to skip.
 */
namespace FlexCel.Pdf
{
    internal struct FooInputModel
    {
        #region Variables
        public ushort DataFilters;
        public ushort[] StateExpandUp;
        #endregion

        #region Constructors

        public FooInputModel(ushort[] CleanShutdown, ushort ShowSpinner)
        {
            DataFilters = ShowSpinner;
            StateExpandUp = CleanShutdown;
        }
        #endregion
    

        #region Internal methods
        internal bool ToXmlString(OpenIdLogin AssemblyList, int FinalValue, PixelOp IsolationLevel, ushort AddNewLayer, out int NextRowKey)
        {
            NextRowKey = 0;

            // Fails at once when even a match with no skipped items would run past the end, that
            // is, when IsEnum is true at its last position.
            if (AssemblyList.IsEnum(FinalValue + StateExpandUp.Length - 1)) return false;

            int j = 0;
            int i = FinalValue - 1;
            // A skipped item moves i but not j, so a match can cover more positions than
            // StateExpandUp holds.
            while (j < StateExpandUp.Length)
            {
                i++;
                if (AssemblyList.IsEnum(i)) return false;
                ushort ch = AssemblyList.LookupAlias(i);
                if (IsolationLevel.DrawSpline(ch, AddNewLayer)) continue;
                if (StateExpandUp[j] != ch) return false;

                j++;
            }
            // Counts the positions from the one before FinalValue through the last match. For
            // example, FinalValue 1 and two values with one skipped item between them end at i =
            // 3, which gives 3 - 1 + 2 = 4.
            NextRowKey = i - FinalValue + 2;
            return true;
        }
        #endregion
    }
}
