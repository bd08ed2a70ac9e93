/*
 * Adds a vertical page break to the right of the columns of the current band, then runs the base
 * handling.
 */
#region Using Directives

using System; using FlexCel.Core;using System.Collections;

#endregion

namespace FlexCel.Report
{
	internal class ProcessHelper: EnumSerializer
	{
		#region FlxCore.Classes.FlxMetroParser implementation

		internal ProcessHelper(string OptionValue /*not null*/, TOneCellValue ReportTitle /*not null*/):base(OptionValue, TValueType.VPageBreak, -1)
		{
		}

		protected override void AppendLabel(int RowOffset, int ColOffset, int CountRow, int CountCol, JsonScanner proc)
		{
			// The break goes at ColOffset + 1 + CountCol, so ColOffset 2 and CountCol 1 give
			// column 4. Nothing is inserted when there is no OutputModel.
			if (proc.OutputModel != null) proc.OutputModel.InsertVPageBreak(ColOffset + 1 + CountCol, true);
			base.AppendLabel(RowOffset, ColOffset, CountRow, CountCol, proc);
		}
		#endregion

	}
}
