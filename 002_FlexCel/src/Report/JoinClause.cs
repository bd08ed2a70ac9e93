/*
 * Merges a cell range in the output sheet. The range comes from a named range found at
 * construction, or from an expression evaluated on each ProcessStream call. That expression's text
 * is first tried as a name, then parsed as a cell or range reference. The bounds are shifted by
 * the row and column offsets before MergeCells is called.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	// Merges cells.
	internal class JoinClause : Model3
	{
#region Private members
		/// <summary>
		/// Range bounds. They are set once from a named range, or overwritten each time _Height is
		/// evaluated.
		/// </summary>
		private int _FirstRow;
		private int _FirstCol;
		private int _LastRow;
		private int _LastCol;

		private TOneCellValue _Height;

		internal JoinClause(ExcelFile ReverseOp, UnquoteReader WebRequestCreator, People WidthChanged, FlexCelReport Instance, string ExtentWidth, TOneCellValue ConditionalExpression, string Highlights): base(ExtentWidth, TValueType.MergeRange, -1)
		{
			// When the argument names an existing range, the bounds are fixed now and _Height
			// stays null, so nothing is evaluated later.
			if (GetNextNode(ReverseOp, Highlights)) return;

			int Result = -1;
			_Height = AddFilesTo7Zip.TestLengthTwo(AddFilesTo7Zip.SkipWhitespace(ReverseOp, new TRichString(Highlights), ref Result), ReverseOp, WebRequestCreator, Result, WidthChanged, Instance);
		}
#endregion

		private bool GetNextNode(ExcelFile Xls, string AllowDelegate)
		{
			// Looks for the name scoped to the active sheet first, then for one under sheet index
			// 0.
			TXlsNamedRange cr = Xls.GetNamedRange(AllowDelegate, -1, Xls.ActiveSheet);
			if (cr == null)
			{
				cr = Xls.GetNamedRange(AllowDelegate, -1, 0);
			}

			if (cr != null)
			{
				_FirstRow = cr.Top;
				_FirstCol = cr.Left;
				_LastRow = cr.Bottom;
				_LastCol = cr.Right;
				return true;
			}
			return false;
		}

		protected override void ProcessStream(int DefaultImpl, int IsOperatorSupported, int LogDateFormat, int Mobile, FieldRVATable Sizable)
		{
			if (_Height != null)
			{
				FieldRVATable MergedData = new FieldRVATable();
				// Evaluated into a scratch node with zero offsets, so the caller's node is
				// untouched.
				_Height.SetProperties(DefaultImpl, IsOperatorSupported, 0, 0, MergedData);

				string MergeCells = MetaWrapper.LogInternal(MergedData.Initobj);
				if (Sizable.HoverLogic != null && !GetNextNode(Sizable.HoverLogic, MergeCells))
				{
					// One part gives a one-cell range and two parts give opposite corners; any
					// other count throws ErrInvalidRef. For example, B2:D4 yields corners B2 and
					// D4.
					string[] MergeCellsRange = MergeCells.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
					if (MergeCellsRange == null || (MergeCellsRange.Length != 2 && MergeCellsRange.Length !=1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, MergeCells);
					TCellAddress cr = new TCellAddress(MergeCellsRange[0]);
					_FirstRow = cr.Row;
					_FirstCol = cr.Col;

					if (MergeCellsRange.Length > 1) cr = new TCellAddress(MergeCellsRange[1]);
					_LastRow = cr.Row;
					_LastCol = cr.Col;
				}
			}
			// For example, stored rows 2 to 4 with a row offset of 10 are merged as rows 12 to 14.
			if (Sizable.HoverLogic != null) Sizable.HoverLogic.MergeCells(_FirstRow + LogDateFormat, _FirstCol + Mobile, _LastRow + LogDateFormat, _LastCol + Mobile);

			base.ProcessStream(DefaultImpl, IsOperatorSupported, LogDateFormat, Mobile, Sizable);
		}
	}
}
