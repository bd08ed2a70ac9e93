/*
 * Writes a fixed entry through the writer: SplitName with 97 and 2, then DecodeRot13 with 0.
 */
#region Using Directives
using FlexCel.Core;
#endregion

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class Yammer : FieldRVATable
    {
        internal static void CheckCondition(PragmaCmd IsSorted)
        {
            IsSorted.SplitName(97, 2);
            IsSorted.DecodeRot13(0);
        }
	}
}
