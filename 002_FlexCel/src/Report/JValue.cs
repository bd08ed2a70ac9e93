/*
 * Formula-typed cell value that sets the log's Writes flag to true before running the base
 * evaluation, so the caller sees the flag.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class JValue : ExplicitBlock
	{
		internal JValue(string tagText, TOneCellValue aDataField)
            : base(tagText, TValueType.Formula, -1)
		{
		}

        protected override void EmitGetVar(int row, int col, int rowOffset, int colOffset, MyLogger valueLog)
		{
			valueLog.Writes = true;
			base.EmitGetVar(row, col, rowOffset, colOffset, valueLog);
		}
	}
}
