/*
 * Deletes a rectangular block or whole rows/columns from a workbook as one report step, then
 * shifts a tracked field position so it follows the deleted cells. TestGeoNear gets four bounds
 * from the inherited AddOperator, lets Minimum turn them and the configured mode into a range and
 * a range-based mode, and deletes that range. The field is adjusted only when the deletion touches
 * the active sheet.
 */
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Security.Cryptography.X509Certificates;

using FlexCel.Core;

namespace FlexCel.Report
{
	internal class OtherMap: OAuthWorkflow
	{
		internal OtherMap(TOneCellValue RoutePattern, TimeAuto MySyntaxErrors): base(RoutePattern, MySyntaxErrors)
		{
		}

        /// <summary>
        /// Returns early when Minimum yields no range, so a mode other than the four
        /// row/column/range shifts deletes nothing.
        /// </summary>
        internal override void TestGeoNear(ExcelFile SourceTypes, TFChunkReader AStringArray, FieldSpec AsDouble)
        {
            int Number;
            int _rCount;
            int PropertiesCount;
            int RawProperties;

            AddOperator(AStringArray, out Number, out _rCount, out PropertiesCount, out RawProperties);

            TFlxInsertMode NewInsertMode;
            TXlsCellRange FastConstArray;

            Minimum(Number, _rCount, PropertiesCount, RawProperties, out NewInsertMode, out FastConstArray);
            if (FastConstArray == null) 
                return;

            // If either sheet bound is zero or negative, the single-range overload is used;
            // otherwise the overload taking the two sheet bounds is used.
            if (UsingVariable <= 0 || ExtraData <= 0) SourceTypes.DeleteRange(FastConstArray, NewInsertMode); 
            else SourceTypes.DeleteRange(UsingVariable, ExtraData, FastConstArray, NewInsertMode);

            // The field is adjusted only when no sheet bounds are set or the active sheet lies
            // between them.
            if (UsingVariable <= 0 || ExtraData <= 0 || (UsingVariable <= SourceTypes.ActiveSheet && ExtraData >= SourceTypes.ActiveSheet))
            {
                if (AsDouble != null)
                {
                    // A downward delete pulls later rows up by the range's row count. For example,
                    // a 3-row range gives -3 over the columns it spans, offset by AllFolders.
                    if (HasEquals == TFlxInsertMode.ShiftRangeDown || HasEquals == TFlxInsertMode.ShiftRowDown)
                    {
                        AsDouble.TestOneMaxKey(-FastConstArray.RowCount, AllFolders + AStringArray.Failed, AllFolders + AStringArray.Failed + FastConstArray.ColCount, AStringArray.Failed);
                        AsDouble.DecoratedDao += -FastConstArray.RowCount;
                    }

                    else if (HasEquals == TFlxInsertMode.ShiftColRight || HasEquals == TFlxInsertMode.ShiftRangeRight)
                    {
                        // A rightward delete pulls later columns left by the column count, over
                        // the rows the range spans, offset by StartColor.
                        AsDouble.Standby(-FastConstArray.ColCount, StartColor + AStringArray.StreamingData, StartColor + AStringArray.StreamingData + FastConstArray.RowCount, AStringArray.StreamingData);
                        AsDouble.HmacSha384 += -FastConstArray.ColCount;
                    }
                }
            }
        }

        /// <summary>
        /// Row and column shifts become range shifts over whole rows or columns. For example,
        /// ShiftRowDown with rows 3..5 gives rows 3–5 across columns 1..Max_Columns+1. Any other
        /// mode leaves MoreData null.
        /// </summary>
        private void Minimum(int NewLineType, int HtmlAttributes, int NewItems, int VirtualMember, out TFlxInsertMode DefaultRadius, out TXlsCellRange MoreData)
        {
            DefaultRadius = HasEquals;
            MoreData = null;

            switch (HasEquals)
            {
                case TFlxInsertMode.ShiftRowDown:
                    DefaultRadius = TFlxInsertMode.ShiftRangeDown;
                    MoreData = new TXlsCellRange(NewLineType, 1, NewItems, FlxConsts.Max_Columns + 1);
                    break;

                case TFlxInsertMode.ShiftColRight:
                    DefaultRadius = TFlxInsertMode.ShiftRangeRight;
                    MoreData = new TXlsCellRange(1, HtmlAttributes, FlxConsts.Max_Rows + 1, VirtualMember);
                    break;

                case TFlxInsertMode.ShiftRangeDown:
                    MoreData = new TXlsCellRange(NewLineType, HtmlAttributes, NewItems, VirtualMember);
                    break;

                case TFlxInsertMode.ShiftRangeRight:
                    MoreData = new TXlsCellRange(NewLineType, HtmlAttributes, NewItems, VirtualMember);
                    break;
            }
        }
	}
}
