/*
 * Merges a block of cells in the output when a merge-range tag is evaluated. At construction the
 * reference is first looked up as a named range in the template; if that fails it is compiled into
 * an expression. Described evaluates that expression for each cell, tries the result as a named
 * range in the output file, and otherwise parses it as "A1" or "A1:B2". The stored corners are
 * shifted by RowOffset and ColOffset before MergeCells is called.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TMergeRangeValue : TFormatDictionaries
	{
		private int Top;
		private int Left;
		private int Bottom;
		private int Right;
        private TOneCellValue RangeExpression;

		internal TMergeRangeValue(ExcelFile Xls, JsonTokenType TokenType, LayoutParser FirstToken, FlexCelReport InScript, string Value, TOneCellValue Data, string Ref): base(Value, TValueType.MergeRange, -1)
		{
			if (ReadNamedRange(Xls, Ref)) return;
			int pos = -1;
			this.RangeExpression = ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(Xls, new TRichString (Ref), ref pos), Xls, TokenType, pos, FirstToken, InScript);
		}

		private bool ReadNamedRange(ExcelFile Xls, string Ref)
		{
			// The name is looked up on the active sheet first, then with sheet 0, which covers
			// workbook-level names.
			TXlsNamedRange nr = Xls.GetNamedRange (Ref, -1, Xls.ActiveSheet);
			if (nr == null)
			{
				nr = Xls.GetNamedRange(Ref, -1, 0);
			}

			if (nr != null)
			{
				 this.Top = nr.Top;
				 this.Left = nr.Left;
				 this.Bottom = nr.Bottom;
				 this.Right = nr.Right;
				 return true;
			}

			return false;
		}

		protected override void Described(int Row, int Col, int RowOffset, int ColOffset, SingletonCache Result)
		{
			if (this.RangeExpression != null)
			{
				SingletonCache sc = new SingletonCache();
				// The expression is evaluated with zero offsets because the offsets are added
				// once, at the MergeCells call.
				this.RangeExpression.UnclosedTest(Row, Col, 0, 0, sc);
				string s = sc.ShouldHandle.Randomize();

				if (Result.Decimal128 != null && !this.ReadNamedRange(Result.Decimal128, s))
				{
					// For a single address c is reused, so Bottom and Right equal Top and Left:
					// "B3" merges just B3.
					string[] range = s.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
					if (range == null || (range.Length != 1 && range.Length != 2))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRef, s);

					TCellAddress c = new TCellAddress(range[0]);
					this.Top = c.Row;
					this.Left = c.Col;
					if (range.Length > 1) c = new TCellAddress(range[1]);
					this.Bottom = c.Row;
					this.Right = c.Col;
				}
			}

			if (Result.Decimal128 != null) Result.Decimal128.MergeCells (this.Top + RowOffset, this.Left + ColOffset, this.Bottom + RowOffset, this.Right + ColOffset);
			base.Described(Row, Col, RowOffset, ColOffset, Result);
		}
	}
}
