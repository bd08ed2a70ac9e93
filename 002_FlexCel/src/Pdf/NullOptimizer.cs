/*
 * Routes a record to a handler picked from a three-level jagged table: OutputTypes maps two ushort
 * codes through the ThingOne mappers to indexes, takes a third index from the record and one from
 * ReadInsights, and hands the record to the chosen TcpMessage. The table must be built top-down:
 * TestInt32, then Listen per first index, RemoveListener per second index, then RemapToken per
 * cell. LogRecord maps codes by exact match; ValueGetter maps them through ranges.
 */
#region Using directives

using System;

using FlexCel.Core;
using System.Collections.Generic;

#endregion

namespace FlexCel.Pdf
{
	internal class NullOptimizer: DiskIo
	{
		public ThingOne ReduceFunc;
		public ThingOne Floating;
		DisplayHelper[] ReadInsights;

		/// <summary>
		/// Indexed as [Floating-mapped code][PathSegment DebuggeeState][Ignore value of the
		/// ReadInsights entry]; each level stays null until its builder method creates it.
		/// </summary>
		TcpMessage[][][] OrigSeq;
		
		internal void TestInt32(int DefaultVisible)
		{
			OrigSeq = new TcpMessage[DefaultVisible][][];
		}

		internal void Listen(int SortFly, int Uppercase)
		{
			OrigSeq[SortFly] = new TcpMessage[Uppercase][];
		}

		internal void RemoveListener(int IgnoreProxy, int Department, int OptionValues)
		{
			OrigSeq[IgnoreProxy][Department] = new TcpMessage[OptionValues];
		}

		internal void RemapToken(int ResponseFlags, int Prototype, int NewImageHeight, TcpMessage AddressLine)
		{
			OrigSeq[ResponseFlags][Prototype][NewImageHeight] = AddressLine;
		}

		internal void IsDigit1(DisplayHelper[] CanvasSize)
		{
			ReadInsights = CanvasSize;
		}

		public override bool OutputTypes(DbiHeader RoleName, ValueConverter Antonym, int TypeOfToken, int[] MoveTimeSpan, int RealMethodName, VenueResponse IsCompiling, ushort EndDate)
		{
			int TTxs;
			// A false result from AddPartial ends the lookup before any table access; TTxs then
			// gives the position of the code mapped through Floating.
			if (!RoleName.AddPartial(IsCompiling, 8, out TTxs)) return false;
			
			int AirCarriers = Floating.CreateFile(RoleName.EndUndoGroup(TTxs));
			// Mappers return a negative value for unknown codes, so the lower bound check also
			// rejects misses.
			if (AirCarriers < 0 || AirCarriers >= OrigSeq.Length) return false;
			
			int BlockRenderers = ReduceFunc.CreateFile(RoleName.EndUndoGroup(0));
			if (BlockRenderers < 0 || BlockRenderers >= ReadInsights.Length) return false;
			
			ushort EnableState = ReadInsights[BlockRenderers].Ignore;
			PathSegment PathSegment1 = RoleName.Connect(0);
			
			if (PathSegment1.DebuggeeState < 0 || PathSegment1.DebuggeeState >= OrigSeq[AirCarriers].Length) return false;
			
			// EnableState is a ushort and cannot be negative, so only the upper bound is checked.
			if (EnableState >= OrigSeq[AirCarriers][PathSegment1.DebuggeeState].Length) return false;
			
			TcpMessage ImageControl = OrigSeq[AirCarriers][PathSegment1.DebuggeeState][EnableState];
			
			TcpMessage RetrunCode = ReadInsights[BlockRenderers].InlineObjects;
			ImageControl.DeleteTaskTest(RetrunCode, RoleName, AdalTokenCache.Overflow(RoleName.EndUndoGroup(TTxs), MoveTimeSpan), RealMethodName, TTxs);
			
			return true;
		}

	}

	internal abstract class ThingOne
	{
		public abstract int CreateFile(ushort HandlesClause);
	}

	internal class LogRecord: ThingOne
	{
		ushort[] DataGrid;

		public void SaveModule(int AsInt64)
		{
			DataGrid = new ushort[AsInt64];
		}

		public void RaiseError(int InitCount, ushort ThrowException)
		{
			DataGrid[InitCount] = ThrowException;
		}

		/// <summary>
		/// BinarySearch needs DataGrid sorted ascending; a missing code yields a negative
		/// complement, which OutputTypes treats as no match.
		/// </summary>
		public override int CreateFile(ushort ReduceFunction)
		{
			return Array.BinarySearch(DataGrid, ReduceFunction);
		}

	}

	/// <summary>
	/// An inclusive code range from TfPosition to HZZTerms, with Synchronize as the index assigned
	/// to its first code.
	/// </summary>
	internal struct ReaderContext
	{
		public ushort TfPosition;
		public ushort HZZTerms;
		public ushort Synchronize;

		public ReaderContext(ushort OriginName, ushort OperatorName, ushort LogOnMode)
		{
			TfPosition = OriginName;
			HZZTerms = OperatorName;
			Synchronize = LogOnMode;
		}
	}

	internal class AnchorElement: IComparer<ReaderContext>
	{
		public static AnchorElement MyVidoop = new AnchorElement();

		/// <summary>
		/// Ranges compare equal whenever they overlap, so a single-point probe matches the range
		/// that contains it; binary search over this only works if the stored ranges are sorted and
		/// disjoint.
		/// </summary>
		public int Compare(ReaderContext DateOfBirth, ReaderContext PrimaryKeySql)
		{
			if (DateOfBirth.HZZTerms < PrimaryKeySql.TfPosition) return -1;
			if (PrimaryKeySql.HZZTerms < DateOfBirth.TfPosition) return 1;
			return 0;
		}
	}

	internal class ValueGetter: ThingOne
	{
		ReaderContext[] Values;

		public void TestOneE(int SendCallbacks)
		{
			Values = new ReaderContext[SendCallbacks];
		}

		public override int CreateFile(ushort WrappedTarget)
		{
			ReaderContext PageResultSetMode = new ReaderContext(WrappedTarget, WrappedTarget, 0);
			int ReloadValue = Array.BinarySearch(Values, PageResultSetMode, AnchorElement.MyVidoop);
			if (ReloadValue < 0) return -1;

			// Offsets from the range's base index: range (10, 19, 100) with code 13 gives 100 +
			// (13 - 10) = 103.
			return Values[ReloadValue].Synchronize + (WrappedTarget - Values[ReloadValue].TfPosition);
		}

		internal void ValidateRunAs(int ExampleText, ushort AdjustLocation, ushort IsVirtual, ushort NewEventStatus)
		{
			Values[ExampleText] = new ReaderContext(AdjustLocation, IsVirtual, NewEventStatus);
		}

	}

	internal class OcticonButton: List<ushort>
	{
		internal OcticonButton(ICollection<ushort> IsPublic)
			: base(IsPublic)
		{
		}
	}

}
