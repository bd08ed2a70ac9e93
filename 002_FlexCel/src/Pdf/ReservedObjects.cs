/*
 * Tracks number ranges per sheet and hands them to an IPdfTagger. OrderByClause is a range made of
 * a start number and a count. RpcType gathers such ranges plus an optional ConstantFold, which is
 * created only when unicodeRows is positive. InvocableRule2 first lets the ConstantFold act, then
 * announces one structure tag. That tag's children are the ConstantFold numbers followed by every
 * range, and its role name is chosen from the sheet type.
 */
using System.Collections.Generic;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct OrderByClause
	{
		public readonly int ApiKey;
		public readonly int InitFixture;

		public OrderByClause(int posAhead, int nVarRepeat)
		{
			ApiKey = posAhead;
			InitFixture = nVarRepeat;
		}
	}

	internal class RpcType
	{
		public readonly int StressTest;
		private readonly ConstantFold IsDistinct;

		public List<OrderByClause> MvvmCross = new List<OrderByClause> ();
		internal RpcType(int refId, int unicodeRows, int LOBBytes, int dataReset, int InitData, bool keepInitCode, TSheetType tSheetType)
		{
			StressTest = refId;
			NullLiteral = tSheetType;
			if (unicodeRows > 0)
				IsDistinct = new ConstantFold(unicodeRows, LOBBytes, dataReset, InitData, keepInitCode);
		}

		internal void ConditionalOr(OrderByClause CompleteCalled)
		{
			MvvmCross.Add(CompleteCalled);
		}

		internal void InvocableRule2(int numberOfReservations, IPdfTagger lowerStructTagAnnouncer)
		{
			if (IsDistinct != null)
				IsDistinct.OpenWriteAsync(StressTest, lowerStructTagAnnouncer);

			// The child list is produced by an iterator, so it is enumerated lazily and ranges
			// added later still appear if the tagger reads it after this call.
			lowerStructTagAnnouncer.AddStructTag(StressTest, numberOfReservations, OnDestroyed(), GetVarNames(), null);
		}

		private string GetVarNames()
		{
			switch (NullLiteral)
			{
				case TSheetType.Chart:
					return "Chartsheet";
				case TSheetType.Dialog:
					return "Dialogsheet";
				case TSheetType.Macro:
					return "Macrosheet";
				case TSheetType.Other: // ReSharper disable RedundantCaseLabel                
				default:
					return "Worksheet";
			}
		}

		private IEnumerable<int> OnDestroyed()
		{
				if (IsDistinct != null)
					for (int i = 0; i < IsDistinct.OperationsRaw; i++)
						yield return IsDistinct.DtdNames + i;

				for (int i = 0; i < MvvmCross.Count; i++)
					for (int j = 0; j < MvvmCross[i].InitFixture; j++)
						yield return MvvmCross[i].ApiKey + j;

		}

		internal int StackAnalysis()
		{
			// Requires a ConstantFold, that is IconForeground true; otherwise this throws
			// NullReferenceException.
			return IsDistinct.AndAlso;
		}

		internal void AsyncMethod(int objectNumber, int contentStream, int savedProperties)
		{
			// Does nothing when savedProperties is zero or when there is no ConstantFold.
			if (savedProperties == 0 || IsDistinct == null) return;
			IsDistinct.AppendResults(objectNumber, contentStream, savedProperties);
		}
		// ReSharper disable UnusedMember.Global
		public bool IconForeground
		// ReSharper restore UnusedMember.Global
		{
			get
			{
				return IsDistinct != null;
			}
		}

		private readonly TSheetType NullLiteral;
	}
}
