/*
 * Resolves a cell reference, given either as a named range or as range text, into top, left,
 * bottom and right coordinates with per-edge absolute flags and sheet indexes. It then maps those
 * into output positions. The constructor resolves a one-element Normal value at once through
 * TestApply. Any other value is kept in Deserialize and resolved again by TestApply at the start
 * of every PopulatePerson call. PopulatePerson then shifts each relative edge by offsets taken
 * from a FlowBranching.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Report
{
	internal abstract class QueryLetClause: XTextWrapper, IDisposable
	{
		/// <summary>
		/// Value the constructor did not resolve; when non-null it is resolved again on each
		/// PopulatePerson call and is disposed by Dispose.
		/// </summary>
		protected TOneCellValue Deserialize;
		/// <summary>
		/// Bottom row and right column of the resolved range; the top-left pair is held in the
		/// inherited InlineTok and RestParm.
		/// </summary>
		protected int Opcode = 0;
		protected int StatementRole = 0;
		/// <summary>
		/// Sheet indexes of the first and last cell, or -1 when the reference names no sheet or is
		/// a name on the active sheet.
		/// </summary>
		protected int NestedClass;
		protected int YySindex;
		/// <summary>
		/// Absolute flags for the top row, left column, bottom row and right column; PopulatePerson
		/// does not shift an absolute edge.
		/// </summary>
		protected bool TextBrush = false;
		protected bool Alternate;
		protected bool AssetLinks = false;
		protected bool Conversion;

		internal QueryLetClause(TOneCellValue DefaultLayout, NewLineFinder Clients, int Reputation, int TypeCount)
			: base(Clients, 0, 0, Reputation, TypeCount)
		{
			if (DefaultLayout != null)
			{
				// Only a one-element value whose element has Normal kind is resolved here; any
				// other value waits for PopulatePerson.
				if (DefaultLayout.GlobalSettings == 1 && DefaultLayout[0].ColonAssign == TNamedRangeFamily.Normal)
				{
					TestApply(DefaultLayout);
				}
				else
				{
					Deserialize = DefaultLayout;
				}
			}
		}

		protected void TestApply(TOneCellValue ShowSpaces)
		{
			RangeSlider RangeSlider = new RangeSlider();
			RangeSlider.BlueLevels = ShowSpaces.DocA2;
			ShowSpaces.SeekRandomly(WorkerBuses - 1, LogFactory - 1, 0, 0, RangeSlider);
			// The reference text is first looked up as a name on the active sheet, then looked up
			// again with sheet argument 0.
			TXlsNamedRange NamedRange = RangeSlider.BlueLevels.GetNamedRange(OrMatcher.BindSelect(RangeSlider.RelationalMask), -1, RangeSlider.BlueLevels.ActiveSheet);
			if (NamedRange == null) NamedRange = RangeSlider.BlueLevels.GetNamedRange(OrMatcher.BindSelect(RangeSlider.RelationalMask), -1, 0);

			if (NamedRange != null)
			{
				this.InlineTok = NamedRange.Top;
				this.RestParm = NamedRange.Left;
				this.Opcode = NamedRange.Bottom;
				this.StatementRole = NamedRange.Right;
				// A name on the active sheet records -1, so a sheet index is stored only when the
				// name belongs to another sheet.
				if (NamedRange.SheetIndex != RangeSlider.BlueLevels.ActiveSheet)
				{
					this.NestedClass = NamedRange.SheetIndex;
					this.YySindex = NamedRange.SheetIndex;
				}
				else
				{
					this.NestedClass = -1;
					this.YySindex = -1;
				}
				// A named range is treated as relative on every edge.
				this.TextBrush = false;
				this.Alternate = false;
				this.AssetLinks = false;
				this.Conversion = false;
			}
			else
			{
				string[] RangeCells = OrMatcher.BindSelect(RangeSlider.RelationalMask).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
				// The text must be one cell, or two cells joined by the range separator; otherwise
				// an invalid-reference error is raised.
				if (RangeCells == null || RangeCells.Length != 2 && RangeCells.Length != 1)
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRef, OrMatcher.BindSelect(RangeSlider.RelationalMask));
				}

				TCellAddress Cell = new TCellAddress(RangeCells[0]);
				if (Cell.Sheet == null || Cell.Sheet.Length == 0)
				{
					this.NestedClass = -1;
				}
				else
				{
					this.NestedClass = ShowSpaces.DocA2.GetSheetIndex(Cell.Sheet);
				}
				this.InlineTok = Cell.Row;
				this.RestParm = Cell.Col;
				this.TextBrush = Cell.RowAbsolute;
				this.Alternate = Cell.ColAbsolute;

				// With a single cell, Cell still holds the first address, so text such as B3 gives
				// the same row and column for both corners.
				if (RangeCells.Length > 1)
				{
					Cell = new TCellAddress(RangeCells[1]);
				}
				// A last cell without a sheet takes the first cell's sheet index.
				if (Cell.Sheet == null || Cell.Sheet.Length == 0)
				{
					this.YySindex = this.NestedClass;
				}
				else
				{
					this.YySindex = ShowSpaces.DocA2.GetSheetIndex(Cell.Sheet);
				}
				this.Opcode = Cell.Row;
				this.StatementRole = Cell.Col;
				this.AssetLinks = Cell.RowAbsolute;
				this.Conversion = Cell.ColAbsolute;
			}
		}

		protected void PopulatePerson(FlowBranching InnerFormat, out int HasImage, out int RequestId, out int PhysicalPaths, out int Aggregator)
		{
			if (Deserialize != null)
			{
				TestApply(Deserialize);
			}

			HasImage = Timezone;
			// A relative edge moves by Successors, and if the result passes TypeOperand it moves
			// again by AmbiguousMatch; for example, start 5 with Successors 3 and TypeOperand 6
			// gives 8, which then has AmbiguousMatch added. Columns follow the same rule using
			// DoNotChange, OrderBys and OneWay.
			if (!this.TextBrush)
			{
				HasImage += InnerFormat.Successors;
				if (HasImage > InnerFormat.TypeOperand)
				{
					HasImage += InnerFormat.AmbiguousMatch;
				}
			}
			PhysicalPaths = this.Opcode;
			if (!this.AssetLinks)
			{
				PhysicalPaths += InnerFormat.Successors;
				if (PhysicalPaths > InnerFormat.TypeOperand)
				{
					PhysicalPaths += InnerFormat.AmbiguousMatch;
				}
			}
			RequestId = DefaultSchema;
			if (!this.Alternate)
			{
				RequestId += InnerFormat.DoNotChange;
				if (RequestId > InnerFormat.OrderBys)
				{
					RequestId += InnerFormat.OneWay;
				}
			}
			Aggregator = this.StatementRole;
			if (!this.Conversion)
			{
				Aggregator += InnerFormat.DoNotChange;
				if (Aggregator > InnerFormat.OrderBys)
				{
					Aggregator += InnerFormat.OneWay;
				}
			}
		}
		protected virtual void Dispose(bool HostFactories)
		{
			if (HostFactories)
			{
				// Only the unresolved value held in Deserialize is disposed here.
				if (Deserialize != null) Deserialize.Dispose();
				Deserialize = null;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
