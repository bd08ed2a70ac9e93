using System;
using FlexCel.Core;
using System.Globalization;

#pragma warning disable 1591 

namespace FlexCel.Pdf
{
	#region ArrayByte
	
	internal static class ArraySeq_ulong
	{
		internal static void BindInvoke(RoundingMode CanRead, string IsoDateUtc, int CommentTags, string Anonymous)
		{
			// A negative CommentTags means no MCID. The property dictionary is always written, so
			// BDC has its operand; it is empty when there is no MCID and no extra text.
			DoublePoint.TestPushTwice(CanRead, "/" + IsoDateUtc);

			MyBinaryWriter.RemapToken(CanRead); 

			if (CommentTags >= 0)
			{
				DoublePoint.TestPushTwice(CanRead, MisfireJob.GenerateETag(TPdfToken.MCIDName));
				DoublePoint.TestPushTwice(CanRead, " ");
				DoublePoint.TestPushTwice(CanRead, CommentTags.ToString(CultureInfo.InvariantCulture));
			}
			// The extra text is written as given, inside the dictionary after any MCID.
			if (!String.IsNullOrEmpty(Anonymous)) DoublePoint.TestPushTwice(CanRead, Anonymous);

			MyBinaryWriter.PerformRight(CanRead);

			DoublePoint.IsCorrupt(CanRead, MisfireJob.GenerateETag(TPdfToken.CommandBDC));
		}

		internal static void TestSaveC(RoundingMode ExitKind)
		{
			// Closes the sequence opened by BindInvoke. Each call there needs exactly one call
			// here.
			DoublePoint.IsCorrupt(ExitKind, MisfireJob.GenerateETag(TPdfToken.CommandEMC));
		}
    }
	#endregion
}
#pragma warning restore 1591 
