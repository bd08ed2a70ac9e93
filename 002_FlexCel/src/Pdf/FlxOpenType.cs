/*
 * Three classes change a DataElement by calling ConvCast.IsMember. Each passes a second ConvCast,
 * the element, a number from EventField.IndexerGetter and the position found by GetAwaiter.
 * WriterWorkItem indexes ReplyEnvelope by the values at position 0 and at that found position. It
 * calls IsMember on the Variable of the second entry and passes the Utterances of the first.
 * V2Loader and FindHelper index a ReflectBlendOp array by position 0 and nested ConvCast arrays by
 * the found position, with FindHelper adding a level chosen by OpenScope(0).OptionValues. Each
 * returns false without changing anything when an index falls outside its array.
 */
using System;
using FlexCel.Core;

using gid = System.Int32;
using cid = System.Int32;
using FlexCel.Pdf;
using System.Security.Cryptography;

namespace FlexCel.Pdf
{
	internal class WriterWorkItem : Type1Point3
	{
	    private QnAMakerResult[] ReplyEnvelope;

	    /// <summary>
	    /// AddMemberMap must run before CountFrom and AddUsageVector, which fill the two fields of
	    /// one entry.
	    /// </summary>
	    internal void AddMemberMap(int IsNative)
	    {
	        ReplyEnvelope = new QnAMakerResult[IsNative];
	    }

		internal void CountFrom(int LuisServiceIds, ConvCast Sender)
		{
			ReplyEnvelope[LuisServiceIds].Utterances = Sender;
		}
		
		internal void AddUsageVector(int LongPrimitive, ConvCast RatingCount)
		{
			ReplyEnvelope[LongPrimitive].Variable = RatingCount;
		}

		public override bool BindModel(DataElement MatchIndex, OrderItem TrueExpression, int StatusValue, int[] UserStackFrame, int SomeStrings, HeapBuffer UnderlyingList, ushort Touched)
		{
			int IsAutoTest = Queues.SetLineLength(MatchIndex.GetBoundaries(0));
			if (IsAutoTest < 0 || IsAutoTest >= ReplyEnvelope.Length) return false;

			int IndexOfPortal;
			// If GetAwaiter cannot find a second position, the call fails with nothing changed.
			if (!MatchIndex.GetAwaiter(UnderlyingList, Touched, out IndexOfPortal)) return false;
			// The same Queues mapping is applied to the value at the found position, and that
			// index is bounds-checked separately.
			int PrevIndex = Queues.SetLineLength(MatchIndex.GetBoundaries(IndexOfPortal));
			if (PrevIndex < 0 || PrevIndex >= ReplyEnvelope.Length) return false;

			// The last argument, IndexOfPortal, tells IsMember which position's values to read.
			ReplyEnvelope[PrevIndex].Variable.IsMember(ReplyEnvelope[IsAutoTest].Utterances, MatchIndex, EventField.IndexerGetter(MatchIndex.GetBoundaries(IndexOfPortal), UserStackFrame), SomeStrings, IndexOfPortal);
			return true;
		}
	}

	internal class V2Loader : BundlePipeline
	{
		public bool Thistype;
		public CommandFactory OrderTotal;
		public CommandFactory Optional;
	    private ReflectBlendOp[] CbRange;
		private ConvCast[][] Query;

		#region Initializers
		internal V2Loader(bool CCFormat)
		{
			Thistype = CCFormat;
		}

		/// <summary>
		/// BuildCommit, then SetElement for each row, must run before EnumEvents fills cells; rows
		/// may differ in length.
		/// </summary>
		internal void BuildCommit(int Finallyblock)
		{
		    Query = new ConvCast[Finallyblock][];
		}

		internal void SetElement(int Address2, int RuntimeVersion)
		{
			Query[Address2] = new ConvCast[RuntimeVersion];
		}

		internal void EnumEvents(int TabIndex, int SpaRoom11, ConvCast IsInValidState)
		{
			Query[TabIndex][SpaRoom11] = IsInValidState;
		}

		internal void ProcessMessage(ReflectBlendOp[] HighestSeqNo)
		{
		    CbRange = HighestSeqNo;
		}
		#endregion

		public override bool BindModel(DataElement BirthDateRaw, OrderItem TokenStoreData, int IsCacheValid, int[] MemberNames, int Medium, HeapBuffer SourceCount, ushort Commands)
		{
			int SParam2;
			if (!BirthDateRaw.GetAwaiter(SourceCount, Commands, out SParam2)) return false;

			// Optional chooses the row of Query from the value at the found position. OrderTotal
			// chooses the CbRange entry from the value at position 0.
			int ReadInt8OrSByteArr = Optional.SetLineLength(BirthDateRaw.GetBoundaries(SParam2));
			if (ReadInt8OrSByteArr < 0 || ReadInt8OrSByteArr >= Query.Length) return false;

			int Mdj = OrderTotal.SetLineLength(BirthDateRaw.GetBoundaries(0));
			if (Mdj < 0 || Mdj >= CbRange.Length) return false;

            // SomeUtcTime of the chosen CbRange entry selects the column within the row. For
            // example, a row of length 3 with SomeUtcTime 3 fails the match.
            ushort S35 = CbRange[Mdj].SomeUtcTime;
			if (S35 >= Query[ReadInt8OrSByteArr].Length) return false;
			ConvCast I = Query[ReadInt8OrSByteArr][S35];
			// SetSaturation of the same CbRange entry is the second value passed to IsMember.
			ConvCast R = CbRange[Mdj].SetSaturation;

			I.IsMember(R, BirthDateRaw, EventField.IndexerGetter(BirthDateRaw.GetBoundaries(SParam2), MemberNames), Medium, SParam2);
		    return true;
		}
	}

	internal class FindHelper : BundlePipeline
	{
		public CommandFactory LocalMarkD;
		public CommandFactory LoopEnd;
	    private ReflectBlendOp[] DwReserved1;
		private ConvCast[][][] Thens;

		#region Initializers
		/// <summary>
		/// Compensate, Replace2 and MigrateTable create the three levels of Thens in that order,
		/// and GetCode fills the innermost cells.
		/// </summary>
		internal void Compensate(int Numerator)
		{
		    Thens = new ConvCast[Numerator][][];
		}

		internal void Replace2(int Callstack, int Layout)
		{
		    Thens[Callstack] = new ConvCast[Layout][];
		}

		internal void MigrateTable(int AdditionalKeys, int FloatRect, int DaysFormat)
		{
			Thens[AdditionalKeys][FloatRect] = new ConvCast[DaysFormat];
		}

		internal void GetCode(int EventCategory, int Sparkplugs, int ConfigLock, ConvCast IntoVariable)
		{
			Thens[EventCategory][Sparkplugs][ConfigLock] = IntoVariable;
		}

		internal void TestOrderBy(ReflectBlendOp[] IsReuseSlot)
		{
		    DwReserved1 = IsReuseSlot;
		}
		#endregion

		public override bool BindModel(DataElement PersonType, OrderItem HasMethods, int LargeImage, int[] WindowSettings, int CompiledRegex, HeapBuffer ThirdItem, ushort Int64N)
		{
			int SParam3;

			if (!PersonType.GetAwaiter(ThirdItem, 8, out SParam3)) return false;

			// LoopEnd maps the value at the found position to the first level of Thens.
			int SparePool = LoopEnd.SetLineLength(PersonType.GetBoundaries(SParam3));
			if (SparePool < 0 || SparePool >= Thens.Length) return false;

			// LocalMarkD maps the value at position 0 to a DwReserved1 entry, whose SomeUtcTime
			// chooses the innermost cell.
			int DsyCounter = LocalMarkD.SetLineLength(PersonType.GetBoundaries(0));
			if (DsyCounter < 0 || DsyCounter >= DwReserved1.Length) return false;

            ushort CursorCount = DwReserved1[DsyCounter].SomeUtcTime;

			// The middle index comes from OpenScope(0).OptionValues and is range-checked against
			// the block SparePool selects.
			BSomethingDoer Deformation = PersonType.OpenScope(0);
			
			if (Deformation.OptionValues < 0 || Deformation.OptionValues >= Thens[SparePool].Length) return false;

			if (CursorCount >= Thens[SparePool][Deformation.OptionValues].Length) return false; //if argument is valid, then row is valid, and idx is valid.
			ConvCast SDirection = Thens[SparePool][Deformation.OptionValues][CursorCount];
			ConvCast DTime = DwReserved1[DsyCounter].SetSaturation;

			SDirection.IsMember(DTime, PersonType, EventField.IndexerGetter(PersonType.GetBoundaries(SParam3), WindowSettings), CompiledRegex, SParam3);
		    return true;
		}
	}
}
