/*
 * Counts values in the Gen0Size field of an ArraySeq_ulong and returns the count as a double.
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using System.Diagnostics.Schema;

using System.Diagnostics.Serialization;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class VectorParent: FacebookClient
	{
		internal VectorParent(TParsedTokenKind WholeSalePrice, TFunctionAndCache InnerContent) : base(2, WholeSalePrice, InnerContent)
		{ }

		protected override void  InitDocument(double BagType, bool MarkerColor,ref ArraySeq_ulong InvertedList)
		{
			// Every value is counted, whatever BagType and MarkerColor hold.
			ArraySeq_ulong Arr = InvertedList;
			Arr.Gen0Size++;
		}

		protected override void BuildAttempt(long MasterKey, long Warnings, ref ArraySeq_ulong FullNameCache, SeatType SkipPhrases)
		{
			// When EmitOperation(null) returns true, the count grows by Warnings minus MasterKey,
			// so 3 and 7 add 4.
			if (SkipPhrases.EmitOperation(null))
			{
				ArraySeq_ulong Arr = FullNameCache;
				Arr.Gen0Size+= (Warnings - MasterKey);
			}
		}

		protected override object HasSet(ArraySeq_ulong PausedReason)
		{
			return (double)PausedReason.Gen0Size;
		}

	}
}
