/*
 * Pairs a UInt16 sequence with a value. CouldBeJson checks whether the RestClient's values
 * starting at FloatGlobalId match that sequence, skipping values that SparkleGit.Equals2 marks as
 * skippable under the SomeStrings mask.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    #endregion

    #region Struct TextLayer

    internal struct TextLayer
    {

        public UInt16 ShortName;
        public UInt16[] MutableS;

        public TextLayer(UInt16[] CreatorMaps, UInt16 IsParams) { ShortName = IsParams; MutableS = CreatorMaps; }

        internal bool CouldBeJson(RestClient Company, int FloatGlobalId, SparkleGit AsBsonMinKey, UInt16 SomeStrings, out int NegativeOne)
        {
            NegativeOne = 0;
            // A true result for the last position the sequence needs ends the check with no match.
            if (Company.AddGotoOrigin(FloatGlobalId + MutableS.Length - 1)) return false;

            int j = 0;
            int i = FloatGlobalId - 1;
            while (j < MutableS.Length)
            {
                i++;
                if (Company.AddGotoOrigin(i)) return false;
                UInt16 glId = Company.OddPow(i);
                if (AsBsonMinKey.Equals2(glId, SomeStrings)) continue;
                if (MutableS[j] != glId) return false;
                j++;
            }

            // Example: start 5, a sequence of two values and one skipped value in between leave i
            // at 7, so NegativeOne = 7 - 5 + 2 = 4.
            NegativeOne = i - FloatGlobalId + 2;
            return true;

        }

    }
    #endregion
}
