/*
 * Adds a horizontal page break below the rows of the current band, then runs the base handling.
 */
#region Using Directives

using System;using FlexCel.Core;

#endregion

namespace FlexCel.Report
{
	internal class CountedTagger: EnumSerializer
	{
		#region FlxCore.Classes.FlxMetroParser implementation

		internal CountedTagger(string OptionValue /*not null*/, TOneCellValue PanoramaRange /*not null*/):base(OptionValue, TValueType.HPageBreak, -1)
		{
		}

		protected override void AppendLabel(int RowOffset, int ColOffset, int CountRow, int CountCol, JsonScanner proc)
		{
			// The break goes at RowOffset + 1 + CountRow, so RowOffset 4 and CountRow 2 give row
			// 7. Nothing is inserted when there is no OutputModel.
			if (proc.OutputModel != null) proc.OutputModel.InsertHPageBreak(RowOffset + 1 + CountRow, true);
			base.AppendLabel(RowOffset, ColOffset, CountRow, CountCol, proc);
		}
		#endregion
	}
}
