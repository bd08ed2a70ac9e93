/*
 * Sets row height when the report writes this tag's cell. GoToNextNode picks one of four cases:
 * show the row, hide it, mark it for autofit, or set a fixed height from TestMaxUtc. The row used
 * in each branch is x + 1 + top, and the base output always runs at the end.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Pdf;

namespace FlexCel.Report
{
	#region TraceLog
	internal class TraceLog: MockEndPoint 
	{
		#region Private
        internal TraceLog(string fieldName, TOneCellValue columnExpresion, TRichString[] barcodeExpression, ExcelFile xls, CInt32Id sessionId, Sprite activeParent, FlexCelReport report)
            : base(fieldName, columnExpresion, TValueType.RowHeight, barcodeExpression, xls, sessionId, activeParent, report)
        {
        }
		#endregion

		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
        {
            if (state.EndTimeOfDay != null)
            {
                switch (GoToNextNode(x, y, top, right))
                {
                    case LeafModifier.BlockCaretRaw:
                        state.EndTimeOfDay.SetRowHidden(x + 1 + top, false);
                        break;
                    case LeafModifier.Closes:
                        state.EndTimeOfDay.SetRowHidden(x + 1 + top, true);
                        break;
                    case LeafModifier.ProfilingOff:
                        
						//Step 1 - Find the merged range of the cell.
						if (Anonymous == null) 
						{
							// Merged bounds are cached in Anonymous, so they are looked up only
							// the first time.
							Anonymous = state.EndTimeOfDay.CellMergedBounds(x + 1, y + 1);
						}
						// A merged cell spanning more than one row is autofit as a multi-row
						// block.
						bool multiRow = Anonymous.RowCount > 1;

						//Step 2 - Do Autofit
						double width, height;
						ContainsPoint(x,y, top, right, out width, out height);
						// Width and height are multiplied by 20 and rounded, so a width of 10.5 is
						// passed as 210.
						state.EndTimeOfDay.MarkRowForAutofit(x + 1 + top, true, EnumProcesses(x, y, top, right), DropTable(x, y, top, right), (int)Math.Round(width * 20), (int)Math.Round(height * 20), multiRow);

						// FireMethod is set only while it still holds its default value, so an
						// earlier choice is kept.
						if (state.D2sLookupY != null && state.D2sLookupY.FireMethod == default(LeafEnumerate))
						{
							state.D2sLookupY.FireMethod = LeafEnumerate.Configurator;
						}
						break;

                    default:
                        // The fixed height is also scaled by 20, so 15 becomes 300.
                        state.EndTimeOfDay.SetRowHeight(x + 1 + top, (int)Math.Round(TestMaxUtc(x, y, top, right) * 20));
                        break;
                }
            }
			base.DumpOptions(x, y, top, right, state);
		}
	}
	#endregion

}
