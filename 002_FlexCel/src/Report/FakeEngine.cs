/*
 * Deletes a one-column strip of the output, rows Iteration to _EndRow offset by _StartRow at
 * column OutputProp plus _BaseColumn, using ShiftRangeRight, then records a -1 column change on
 * the CookieValue and decrements _OpCodeShortcutShiftAlt.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class FakeEngine: ProxyGenerator
	{
		internal int _EndRow;

		internal FakeEngine(int ACol, int ARow, int AEndRow)
			: base(NanoContainer.SortedEdges, ARow, ACol)
		{
			_EndRow = AEndRow;
		}

		internal override void Adjust2(ExcelFile AXlsFile, FieldReference AFieldReference, CookieValue ACv)
		{
			AXlsFile.DeleteRange(new TXlsCellRange(Iteration + AFieldReference._StartRow, OutputProp + AFieldReference._BaseColumn, _EndRow + AFieldReference._StartRow, OutputProp + AFieldReference._BaseColumn), TFlxInsertMode.ShiftRangeRight);
			ACv.AddPageToDataSourceCountChange(-1, Iteration + AFieldReference._StartRow, _EndRow + AFieldReference._StartRow, AFieldReference._StartRow);
			ACv._OpCodeShortcutShiftAlt--;
		}
	}
}
