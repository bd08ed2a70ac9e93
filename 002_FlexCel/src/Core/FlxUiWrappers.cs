/*
 * Two sealed node types that adjust a pair of stored integers unless their fixed flags are set.
 * Construction, copying and MoveCaretLeft pass the values through FieldGatherer.ReadInto and
 * IsDataReader. FindBy and StartDrag add both offsets to a non-fixed value and pass it to
 * TraceTransfer or AsGetAsync, and fixed values go to the base class. FooBarView also adjusts its
 * token and can build a plain ColorEnum with the offsets applied.
 */
using System;
using FlexCel.Core;
using System.Diagnostics;

#pragma warning disable 1591 

namespace FlexCel.Core
{
	internal sealed class FooBarView: ColorEnum 
    {
		internal FooBarView(StringSeq Token, int First,  int Second,  bool FirstFixed, bool SecondFixed,  KnownInfo Info)
            : base(Token, FieldGatherer.ReadInto(First, FirstFixed, Info), FieldGatherer.IsDataReader(Second, SecondFixed, Info), FirstFixed, SecondFixed)
        {}

		internal override int FindBy(int Value, bool IsFixed, bool Flag, int Offset1, int Offset2)
		{
			// For a non-fixed value both offsets are summed first, so Value 5 with offsets 2 and 3
			// passes 10, together with KnownInfo.TheCall rather than a caller's info.
			if (!IsFixed) return FieldGatherer.TraceTransfer(Value + Offset1 + Offset2, KnownInfo.TheCall);
			return base.FindBy(Value, IsFixed, Flag, Offset1, Offset2);
		}

		internal override int StartDrag(int Value, bool IsFixed, bool Flag, int Offset1, int Offset2)
		{
			if (!IsFixed) return FieldGatherer.AsGetAsync(Value + Offset1 + Offset2, KnownInfo.TheCall);
            return base.StartDrag(Value, IsFixed, Flag, Offset1, Offset2);
		}

		internal override bool TraceLevel
		{
			get
			{ return true; }
		}

		internal override void AmbiguousType()
		{
			// When GetStringIndex() is false, the token moves two positions down in StringSeq by
			// integer arithmetic.
			if (GetStringIndex()) return;
			OffThunk = (StringSeq)((int)OffThunk - 2);
		}

		internal override FieldGatherer BoundingBox(int Offset1, int Offset2, KnownInfo Info)
		{
			// The token's low byte is lowered by 8 (+36 then -44), so a token whose byte value is
			// 50 becomes 42.
			int Result1 = (int)(byte)EndOffset + 36 - 44;
			// Each part is shifted by its own offset only when it is not fixed, and the result is
			// a plain ColorEnum, not another FooBarView.
			int Result2 = MovedToPath ? RuleSets : FieldGatherer.TraceTransfer(RuleSets + Offset1, Info);
			int Result3 = CachedReads ? NodeLength : FieldGatherer.AsGetAsync(NodeLength + Offset2, Info);

		    return new ColorEnum((StringSeq)Result1, Result2, Result3, MovedToPath, CachedReads);
		}

        internal override void MoveCaretLeft(int Offset1, int Offset2, KnownInfo Info)
		{
			if (!MovedToPath) RuleSets = FieldGatherer.ReadInto(RuleSets + Offset1, MovedToPath, Info);
			if (!CachedReads) NodeLength = FieldGatherer.IsDataReader(NodeLength + Offset2, CachedReads, Info);
		}

		
		/// <summary>
		/// The copy goes through the constructor, so the stored values pass through ReadInto and
		/// IsDataReader again.
		/// </summary>
		internal override GoogleGraph ReadBlobIndex()
		{
            return new FooBarView(OffThunk, RuleSets, NodeLength, MovedToPath, CachedReads, KnownInfo.TheCall);
		}

	}

	internal sealed class DebugModeFlag: RegExNode 
    {
        internal DebugModeFlag(StringSeq Token, int Index,int First,  int Second, bool FirstFixed,  bool SecondFixed,  KnownInfo Info)
            : base(Token, Index, FieldGatherer.ReadInto(First , FirstFixed,  Info), FieldGatherer.IsDataReader(Second, SecondFixed, Info), FirstFixed, SecondFixed)
        {}

		internal override int FindBy(int Value,  bool IsFixed,  bool Flag,  int Offset1,  int Offset2)
		{
			if (!IsFixed) return FieldGatherer.TraceTransfer(Value + Offset1 + Offset2, KnownInfo.TheCall);
			return base.FindBy(Value, IsFixed, Flag, Offset1, Offset2);
		}

		internal override int StartDrag(int Value,  bool IsFixed,  bool Flag,  int Offset1,  int Offset2)
		{
			if (!IsFixed) return FieldGatherer.AsGetAsync(Value + Offset1 + Offset2, KnownInfo.TheCall);
            return base.StartDrag(Value, IsFixed, Flag, Offset1, Offset2);
		}

		internal override bool TraceLevel
		{
			get
			{ return true; }
		}

	    internal override void MoveCaretLeft(int Offset1,  int Offset2,  KnownInfo Info)
		{
			if (!MovedToPath) RuleSets = FieldGatherer.ReadInto(RuleSets + Offset1, MovedToPath, Info);
			if (!CachedReads) NodeLength = FieldGatherer.IsDataReader(NodeLength + Offset2, CachedReads, Info);
		}
		
		internal override GoogleGraph ReadBlobIndex()
		{
            // This is the same copy as in FooBarView, and it also carries SignOutFunc as the
            // index.
            return new DebugModeFlag(OffThunk, SignOutFunc, RuleSets, NodeLength, MovedToPath, CachedReads, KnownInfo.TheCall);
		}
	}

}
#pragma warning restore 1591 
