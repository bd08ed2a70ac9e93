/*
 * Classifies 16-bit values through an optional CaseStatement Layout, and with no Layout every test
 * returns false. Equals2 reports a value as skippable when its class's bit is set in the mask.
 * ClearBindings tests for class 3.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    #endregion

    #region Class SparkleGit

    internal class SparkleGit
    {
        public CaseStatement Layout;

        public bool Equals2(UInt16 Address1, UInt16 GetOnly)
        {
            if (Layout == null) return false;
            // Only three classes can be masked, using bits 2, 4 and 8 of GetOnly. Example: an
            // AllowNull value with mask 6 gives 6 & 2 = 2, so the result is true.
            switch ((InsideBehavior)Layout.ConvertCall(Address1))
            {
                case InsideBehavior.TypeLayout:
                    return false;

                case InsideBehavior.AllowNull:
                    return ((GetOnly & 2) != 0);

                case InsideBehavior.SavedHome:
                    return ((GetOnly & 4) != 0);

                case InsideBehavior.Password:
                    return ((GetOnly & 8) != 0);

                case InsideBehavior.ProtectThunk:
                    return false;


                default:
                    return false;
            }
        }

        internal bool ClearBindings(UInt16 FeatureArgs)
        {
            if (Layout == null) return false;
            return Layout.ConvertCall(FeatureArgs) == 3;
        }

    }
    #endregion
}
