/*
 * WritePrepares holds four doubles. ConditionAdded and ConvCast adjust them in a DataElement: they
 * read them with GetBytesLE and store them back with CallInGuard. ConditionAdded adds its four
 * shorts to the fields its StandardDomain flags select. PersonalInfo picks a ConditionAdded by
 * mapping position 0 through Queues and applies it there. ConvCast.IsMember sets the first two
 * doubles at position 0 from another position's values, offset by the given pair and by the OptOut
 * and Cancelled of both ConvCast values.
 */
using System;
using FlexCel.Core;

using gid = System.Int32;
using cid = System.Int32;
using FlexCel.Pdf;
using System.Security.Cryptography;

namespace FlexCel.Pdf
{
	#region Tables
	internal struct WritePrepares
	{
		internal double NotCachedReads;
		internal double DumpStatistics;

		public bool SomeProperty
		{
			get
			{
				return NotCachedReads != 0 || DumpStatistics != 0;
			}
		}

		internal double ReadForStage;
		internal double Delete2;
		public bool AStringArray
		{
			get
			{
				return ReadForStage != 0 || Delete2 != 0;
			}
		}
	}

	internal struct ConditionAdded
	{
		public bool Somethings {get{return (FromPositions & StandardDomain.Namespaces) != 0;}}
		public bool AfterMap {get{return (FromPositions & StandardDomain.IsAtEnd) != 0;}}
		public bool ArrayLength {get{return (FromPositions & StandardDomain.ChunkLower) != 0;}}
		public bool CustomType {get{return (FromPositions & StandardDomain.CommandConfig) != 0;}}

		internal StandardDomain FromPositions;
		internal short Setupv2;
		internal short StartedDialog;
		internal short BaseClassMap;
		internal short MemorySet;

		/// <summary>
		/// Returns twice the number of set bits among the low eight flag bits. For example, flags
		/// 0x05 give 4.
		/// </summary>
		internal static int TestNotEquals(StandardDomain Orderings)
		{
			int Stle5 = 0;
			uint NotificationResolver = 1U;
			for (int j = 0; j < 8; j++)
			{
				if (((uint)Orderings & NotificationResolver) != 0) Stle5 += 2;
				NotificationResolver <<= 1;
			}

			return Stle5;
		}

		internal void RemoveItemsAt(DataElement InfoLink, int SpaRoom8)
		{
		    WritePrepares Scrapped = InfoLink.GetBytesLE(SpaRoom8);

			// With no flags set, the element is left untouched and nothing is written back.
			if (FromPositions == 0) return;

			if (Somethings) Scrapped.NotCachedReads += Setupv2;
			if (AfterMap) Scrapped.DumpStatistics += StartedDialog;
			if (ArrayLength) Scrapped.ReadForStage += BaseClassMap;
			if (CustomType) Scrapped.Delete2 += MemorySet;
			
			// WritePrepares is a struct, so Scrapped is a copy, and the additions reach the
			// element only through this write.
			InfoLink.CallInGuard(SpaRoom8, Scrapped);
		}
	}

	internal struct ConvCast
	{
		public static ConvCast Stacktrace;
		public DiscardedSym ThenExpr;
	    public short OptOut;
		public short Cancelled;

		public ushort Responder;

		internal int GetFakeEvents()
		{
			// Any ThenExpr other than the four listed values throws ErrInternal.
			switch (ThenExpr)
			{
				case DiscardedSym.CheckpointBuf:
					return 0;

                case DiscardedSym.HttpImageShown:
					return 6;

                case DiscardedSym.ReturnLabel:
		            return 8;

		        case DiscardedSym.Visuals:
		            return 10;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return -1;
			}
		}

		internal void IsMember(ConvCast TypeUnderTest, DataElement BookPrice, double CommandNames, double BuilderStack, int Writable)
		{
			// A zero ThenExpr on either value makes the call do nothing.
			if (ThenExpr == 0 || TypeUnderTest.ThenExpr == 0) return;

			WritePrepares Scrapped = BookPrice.GetBytesLE(Writable);
			// Seach starts from position 0's own values, so only its first two fields change.
			WritePrepares Seach = BookPrice.GetBytesLE(0);

			// For example, Scrapped.NotCachedReads 100, CommandNames 30, OptOut 5 and
			// TypeUnderTest.OptOut 2 give 100 - (30 - 5 + 2) = 73.
			Seach.NotCachedReads = (Scrapped.NotCachedReads - (CommandNames - OptOut + TypeUnderTest.OptOut));
			Seach.DumpStatistics = (Scrapped.DumpStatistics - (BuilderStack - Cancelled + TypeUnderTest.Cancelled));
			BookPrice.CallInGuard(0, Seach);
		}
	}
	#endregion

    internal class PersonalInfo : Type1Point3
    {
        public ConditionAdded[] FdFamANDAssem;

        public override bool BindModel(DataElement TextSnapshot, OrderItem IsPositive, int ParentTreeView, int[] InsertSQL, int IsAbsolute, HeapBuffer ShowToDoList, ushort CssResponse)
        {
            int Listview = Queues.SetLineLength(TextSnapshot.GetBoundaries(0));
            // An index outside FdFamANDAssem fails the call and leaves the element unchanged.
            if (Listview < 0 || Listview >= FdFamANDAssem.Length) return false;

            FdFamANDAssem[Listview].RemoveItemsAt(TextSnapshot, 0);
            return true;
        }
    }
}
