/*
 * Range actions that change the sheet after a band is filled. RangeAction stores a kind, a cell
 * and a template cell, and maps the kind to an insert mode. DeleteRangeAction turns its
 * offset-adjusted corners into a deletable range and removes it. When the active sheet is
 * affected, it also tells the LayoutParser how many rows or columns went away. FormatRangeAction
 * evaluates a format expression at its template cell and applies the chosen format to the
 * normalized rectangle.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region    RangeAction
	internal abstract class RangeAction: AudienceScope
	{
		/// <summary>
		/// Chooses the insert mode that InsertMode returns.
		/// </summary>
		internal CloudQueue Kind;
		protected int Row;
		protected int Col;
		protected int TemplateRow;
		protected int TemplateCol;

		internal abstract void Execute(ExcelFile Xls, FormatGroup Offset, LayoutParser Parser);

		internal RangeAction(CloudQueue AKind, int ARow, int ACol, int ATemplateRow, int ATemplateCol)
		{
			Kind = AKind;
			Row = ARow;
			Col = ACol;
			TemplateRow = ATemplateRow;
			TemplateCol = ATemplateCol;
		}

		/// <summary>
		/// Any kind not listed here falls to the default and yields ShiftRowDown.
		/// </summary>
		internal TFlxInsertMode InsertMode
		{
			get
			{
				switch (Kind)
				{
					case CloudQueue.DivAssign:
						return TFlxInsertMode.ShiftColRight;
					case CloudQueue.PropertiesFile:
						return TFlxInsertMode.ShiftRangeDown;
					case CloudQueue.Interpreter:
						return TFlxInsertMode.ShiftRangeRight;
					case CloudQueue.InlineVar:
						return TFlxInsertMode.NoneRight;
					case CloudQueue.SubDelimeters:
						return TFlxInsertMode.NoneDown;
					default:
						return TFlxInsertMode.ShiftRowDown;
				}
			}
		}

		/// <summary>
		/// Despite the names, MaxSideLength returns the Row field and Permanant returns the Col
		/// field.
		/// </summary>
		public int MaxSideLength
		{
			get
			{
				return Row;
			}
		}

		public int Permanant
		{
			get
			{
				return Col;
			}
		}
	}
	#endregion

	#region    DeleteRangeAction
	internal class DeleteRangeAction: ThrowExpr
	{
		internal DeleteRangeAction(TOneCellValue AValue, CloudQueue AKind, int ARow, int ACol) : base(AValue, AKind, ARow, ACol)
		{
		}

		/// <summary>
		/// Gets the absolute corners from Offset, deletes the range, and then updates the parser's
		/// running row or column counters.
		/// </summary>
		internal override void Execute(ExcelFile Xls, FormatGroup Offset, LayoutParser Parser)
		{
			int Row1, Col1, Row2, Col2;
			PutStatus(Offset, out Row1, out Col1, out Row2, out Col2);

			TFlxInsertMode Mode;
			TXlsCellRange Range;
			GetDeleteRange(Row1, Col1, Row2, Col2, out Mode, out Range);
			// A null range means the mode was not one of the four shifting modes, for example
			// NoneDown, so nothing is deleted.
			if (Range == null)
				return;

			// If either ReadDouble or IdLength is zero or negative, the simple overload is used.
			// Otherwise both values go to the longer overload.
			if (ReadDouble <= 0 || IdLength <= 0)
			{
				Xls.DeleteRange(Range, Mode);
			}
			else
			{
				Xls.DeleteRange(ReadDouble, IdLength, Range, Mode);
			}

			// && binds tighter than ||. The parser is updated when either value is not positive,
			// or when ActiveSheet lies between ReadDouble and IdLength inclusive.
			if (ReadDouble <= 0 || IdLength <= 0 || ReadDouble <= Xls.ActiveSheet && IdLength >= Xls.ActiveSheet)
			{
				if (Parser != null)
				{
					if (InsertMode == TFlxInsertMode.ShiftRangeDown || InsertMode == TFlxInsertMode.ShiftRowDown)
					{
						// Example: deleting 3 rows over 5 columns, with start column c = Permanant
						// + Offset.Top, calls ParseProperty(-3, c, c+4, Offset.Top) and lowers
						// FallbackBinder by 3. The return keeps the column branch from running.
						Parser.ParseProperty(-Range.RowCount, Permanant + Offset.Top, Permanant + Offset.Top + Range.ColCount - 1, Offset.Top);
						Parser.FallbackBinder += -Range.RowCount;
						return;
					}

					if (InsertMode == TFlxInsertMode.ShiftColRight || InsertMode == TFlxInsertMode.ShiftRangeRight)
					{
						// This is the column counterpart: it shifts by minus ColCount across
						// RowCount rows starting at MaxSideLength + Offset.First.
						Parser.GetErrmsg(-Range.ColCount, MaxSideLength + Offset.First, MaxSideLength + Offset.First + Range.RowCount - 1, Offset.First);
						Parser.FixedString += -Range.ColCount;
					}
				}
			}
		}

		/// <summary>
		/// Whole-row and whole-column kinds become range shifts that span every column, up to
		/// Max_Columns+1, or every row, up to Max_Rows+1. Range kinds keep the given corners. Any
		/// other mode leaves Range null.
		/// </summary>
		private void GetDeleteRange(int Row1, int Col1, int Row2, int Col2, out TFlxInsertMode Mode, out TXlsCellRange Range)
		{
			Mode = InsertMode;
			Range = null;
			switch (InsertMode)
			{
				case TFlxInsertMode.ShiftRowDown:
					Mode = TFlxInsertMode.ShiftRangeDown;
					Range = new TXlsCellRange(Row1, 1, Row2, FlxConsts.Max_Columns + 1);
					return;

				case TFlxInsertMode.ShiftColRight:
					Mode = TFlxInsertMode.ShiftRangeRight;
					Range = new TXlsCellRange(1, Col1, FlxConsts.Max_Rows + 1, Col2);
					return;

				case TFlxInsertMode.ShiftRangeDown:
				case TFlxInsertMode.ShiftRangeRight:
					Range = new TXlsCellRange(Row1, Col1, Row2, Col2);
					return;
			}
		}
	}
	#endregion

	#region    FormatRangeAction
	internal class FormatRangeAction: ThrowExpr
	{
		private TBandList FormatDef;
		private TOneCellValue FormatValue;
		private TOneCellValue[] FormatParams;

		internal FormatRangeAction(TBandList AFormatDef, TOneCellValue AValue, TOneCellValue AFormatValue, TOneCellValue[] AFormatParams, int ARow, int ACol)
			: base(AValue, CloudQueue.Attempt2, ARow, ACol)
		{
			FormatDef = AFormatDef;
			FormatValue = AFormatValue;
			FormatParams = AFormatParams;
		}

		internal override void Execute(ExcelFile Xls, FormatGroup Offset, LayoutParser Parser)
		{
			int Row1, Col1, Row2, Col2;
			PutStatus(Offset, out Row1, out Col1, out Row2, out Col2);
			// Normalizes the corners so that reversed bounds still form a valid range. For
			// example, rows 7 and 3 give 3 to 7.
			int MinRow = Math.Min(Row1, Row2);
			int MinCol = Math.Min(Col1, Col2);
			int MaxRow = Math.Max(Row1, Row2);
			int MaxCol = Math.Max(Col1, Col2);

			SingletonCache Values = new SingletonCache();
			Values.Decimal128 = Xls;
			// Evaluates the format value at the template cell, shifted down by one, with zero
			// offsets. The result is read back from Values.ShouldHandle, the slot that
			// ConstantValue also fills.
			FormatValue.UnclosedTest(TemplateRow - 1, TemplateCol - 1, 0, 0, Values);

			TXlsCellRange Range = new TXlsCellRange(MinRow, MinCol, MaxRow, MaxCol);
			object[] ParamValues = TBandList.Script(Xls, TemplateRow - 1, TemplateCol - 1, 0, 0, FormatParams);
			BehaviorNode Fmt = FormatDef.UrlPathEncode(Snippet.Randomize(Values.ShouldHandle), Xls, Range, ParamValues);

			// Both branches write only when WriteRaw is true. Without SampleDataPath, the format
			// comes from RegisterFrame. Otherwise Polygon is applied together with SampleDataPath
			// and Execute.
			if (Fmt.SampleDataPath == null)
			{
				if (Fmt.WriteRaw())
				{
					Xls.SetCellFormat(MinRow, MinCol, MaxRow, MaxCol, Fmt.RegisterFrame(Xls));
				}
			}
			else
			{
				if (Fmt.WriteRaw())
				{
					Xls.SetCellFormat(MinRow, MinCol, MaxRow, MaxCol, Fmt.Polygon(Xls), Fmt.SampleDataPath, Fmt.Execute);
				}
			}
		}

		/// <summary>
		/// A shallow copy. Copies share FormatValue and FormatParams, so Dispose on any copy
		/// disposes them for all copies.
		/// </summary>
		internal FormatRangeAction Clone()
		{
			return (FormatRangeAction)MemberwiseClone();
		}

		/// <summary>
		/// Keeps Row/Col and WrittenBytes/EndPoints set to the same values.
		/// </summary>
		internal void MoveTo(int ARow, int ACol)
		{
			Row = ARow;
			WrittenBytes = ARow;
			Col = ACol;
			EndPoints = ACol;
		}

		internal void ExecuteAt(ExcelFile Xls, int ARow, int ACol)
		{
			// Only First and Top carry the position; the other fields are zero. A null parser is
			// acceptable because this Execute never reads it.
			Execute(Xls, new FormatGroup(ARow, ACol, 0, 0, 0, 0), null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FormatValue != null)
				{
					FormatValue.Dispose();
				}
				FormatValue = null;

				if (FormatParams != null)
				{
					for (int i = 0; i < FormatParams.Length; i++)
					{
						if (FormatParams[i] != null)
						{
							FormatParams[i].Dispose();
						}
					}
					FormatParams = null;
				}
			}
			base.Dispose(disposing);
		}
	}
	#endregion
}
