/*
 * Holds four integers and prints them as space-separated numbers rescaled to 1000 units per
 * IsResuming.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct LeafDimArray
    {
        internal Int32 LocalCount;
        internal Int32 UpdateInterval;
        internal Int32 RequestMock;
        internal Int32 VarianceRole;
        

        internal LeafDimArray(Int32 IndentLevel, Int32 ShowLogo, Int32 SubFlowMode, Int32 AccessorSecond)
        {
            LocalCount = IndentLevel;
            RequestMock = SubFlowMode;
            UpdateInterval = ShowLogo;
			VarianceRole = AccessorSecond;
        }

        /// <summary>
        /// Each value is multiplied by 1000.0, divided by IsResuming, truncated toward zero and
        /// printed in invariant culture: (100, -50, 2048, 700) with 2048 gives "48 -24 1000 341".
        /// </summary>
        internal string SplitFullName(int IsResuming)
        {
            return ((Int32)(LocalCount*1000.0/IsResuming)).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
                ((Int32)(UpdateInterval*1000.0/IsResuming)).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
                ((Int32)(RequestMock*1000.0 / IsResuming)).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " +
                ((Int32)(VarianceRole*1000.0 / IsResuming)).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

    }
}
