/*
 * Merges a range of cells in the generated sheet. If the tag text names a range in the template,
 * found first on the active sheet and then as a global name, its bounds are fixed at construction.
 * Otherwise the text is compiled into RangeValue and evaluated on every run, and the result is
 * read as a named range of the target file or as a cell reference. The four bound fields hold the
 * last range read and are shifted by the offsets before MergeCells.
 */
using System;

namespace FlexCel.Report
{
	 internal class Runner: SystemTime
	{		
        private int Top;
        private int Left;
        private int Bottom;
        private int Right;

        private readonly TOneCellValue RangeValue;

        internal Runner(FlexCel.Core.ExcelFile Xls, NonceDataTable DataSources, BsonBinaryType Context, FlexCelReport Owner, string TagText, TOneCellValue Value, string RangeText) : 
            base(TagText, TValueType.MergeRange, -1)
        {
            if (TryReadNamedRange(Xls, RangeText)) return;

            int Pos = -1;
            RangeValue = ClassMapBase.SafelyDispose(RangeText, Xls, DataSources, Pos, Context, Owner);
        }

        private bool TryReadNamedRange(FlexCel.Core.ExcelFile Xls, string Name)
		{
            FlexCel.Core.TXlsNamedRange r = Xls.GetNamedRange(Name, -1, Xls.ActiveSheet);
			if (r == null) r = Xls.GetNamedRange(Name, -1, 0);
			if (r != null)
			{
				Top = r.Top;
				Left = r.Left;
				Bottom = r.Bottom;
				Right = r.Right;
				return true;
			}
			return false;			
		}

        protected override void Dictionary1(int Row, int Col, int RowOffset, int ColOffset, DataApi Values)
		{
			if (RangeValue != null)
			{
                DataApi Result = new DataApi();
				RangeValue.ReferenceClass(Row, Col, 0, 0, Result);
				string RangeText = FlexCel.Core.CustomLanguage.GetSecondaries(Result.Visitor);
                if (Values.AttachToByte != null && !TryReadNamedRange(Values.AttachToByte, RangeText))
                {
                    // Splitting on the range separator gives "B2:D4" two parts, rows 2..4 and
                    // columns B..D. "B2" gives one part, and that single address is then used for
                    // both corners.
                    string[] Parts = RangeText.Split(FlexCel.Core.TFormulaMessages.TokenChar(FlexCel.Core.TFormulaToken.fmRangeSep));
                    if (Parts == null || (Parts.Length != 2 && Parts.Length != 1)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRef, RangeText);

                    FlexCel.Core.TCellAddress c = new FlexCel.Core.TCellAddress(Parts[0]);
                    Top = c.Row;
                    Left = c.Col;
                    if (Parts.Length > 1) c = new FlexCel.Core.TCellAddress(Parts[1]);

                    Bottom = c.Row;
                    Right = c.Col;
                }
			}

			if (Values.AttachToByte != null)
			{
				Values.AttachToByte.MergeCells(Top + RowOffset, Left + ColOffset, Bottom + RowOffset, Right + ColOffset);
			}
			
			base.Dictionary1(Row, Col, RowOffset, ColOffset, Values);
		}
	}
}
