/*
 * CommandFactory maps a ushort to an int, with negative results meaning no match. RepositoryStub
 * implements it with a binary search over LeafCmplx80 ranges, where MockContext is the start,
 * SpacesRegex the end and IsByteArray the base result. FancyWriter treats two ranges as equal when
 * they overlap, so searching with a one-value range finds the range that contains that value.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

using gid = System.Int32;

namespace FlexCel.Pdf
{
	internal abstract class CommandFactory
	{
	    public abstract int SetLineLength(ushort RequiresSSL);
	}

	internal struct LeafCmplx80
	{
		public ushort MockContext;
		public ushort SpacesRegex;
		public ushort IsByteArray;

		public LeafCmplx80(ushort IsProtected, ushort Rollovers, ushort Reporting)
		{
			MockContext = IsProtected;
		    SpacesRegex = Rollovers;
		    IsByteArray = Reporting;
		}
	}

	internal class FancyWriter : IComparer<LeafCmplx80>
	{
		#region IComparer<LeafCmplx80> Members

		public int Compare(LeafCmplx80 NoCallback, LeafCmplx80 InsertMode)
		{
			// A range ending before the other's start sorts lower, and one starting after the
			// other's end sorts higher.
			if (NoCallback.SpacesRegex < InsertMode.MockContext) return -1;
			if (InsertMode.SpacesRegex < NoCallback.MockContext) return 1;
			return 0;
		}

        public static FancyWriter MaxFileCount = new FancyWriter();
        #endregion
	}

	internal class RepositoryStub : CommandFactory
	{
		private LeafCmplx80[] AskForTitle;
		public void ClearHandlers(int NullByteArray)
		{
		    AskForTitle = new LeafCmplx80[NullByteArray];
		}

		public override int SetLineLength(ushort Contacts)
		{
			LeafCmplx80 Driver = new LeafCmplx80(Contacts, Contacts, 0);
			// BinarySearch finds the right entry only when AskForTitle is sorted by start and its
			// ranges do not overlap.
			int EmptyPageCount = Array.BinarySearch(AskForTitle, Driver, FancyWriter.MaxFileCount);
			if (EmptyPageCount < 0) return -1;
			// The result is the base plus the offset into the range. For example, range 10..20
			// with base 5 maps 13 to 8.
			return (int)AskForTitle[EmptyPageCount].IsByteArray + Contacts - AskForTitle[EmptyPageCount].MockContext;
		}

		internal void ReadOperator(int TypeSpec, ushort MemberMapping, ushort OptionOne, ushort PrimaryAddress)
		{
			AskForTitle[TypeSpec] = new LeafCmplx80(MemberMapping, OptionOne, PrimaryAddress);
		}
	}

}
