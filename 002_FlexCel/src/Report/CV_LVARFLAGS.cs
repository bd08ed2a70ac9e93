/*
 * Formula-typed MarshalInfo with tag position -1 whose TraceTest sets the state's ReadOnlyField
 * before deferring to the base TraceTest.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region WriteCell

	internal class CV_LVARFLAGS: MarshalInfo
	{
		internal CV_LVARFLAGS(string tokenString, TOneCellValue value):
			base(tokenString, TValueType.Formula, -1)
		{
		}

		protected override void TraceTest(int row, int col, int rowOffset, int colOffset, CaseStatement state)
		{
			state.ReadOnlyField = true;
			base.TraceTest(row, col, rowOffset, colOffset, state);
		}

	}
	#endregion
}
