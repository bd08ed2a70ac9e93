#region Using Directives


using FlexCel.Core;
using FlexCel.XlsAdapter;



#endregion

namespace FlexCel.Report
{
	/// <summary>
	/// Restarts the running index of a range with the given options.
	/// </summary>
	internal class ErrorLogger : TTagValue
	{
		/// <summary>
		/// Options passed to the running index's Add each time this tag is handled.
		/// </summary>
		internal TDeleteRange LabelInput;

		internal ErrorLogger(string range, TOneCellValue rangeValue, TDeleteRange restartEveryLines): base(range, TValueType.DeleteRange, -1)
		{
			LabelInput = restartEveryLines;
		}


		protected override void DoEvaluate(int row, int col, int rowOffset, int colOffset, TReportValue pgm)
		{
			// The index restarts only when a running index exists for this range; otherwise this
			// step is skipped and the base handler still runs.
			if (pgm.DeferredActions != null) pgm.DeferredActions.Add(LabelInput);
			base.DoEvaluate(row, col, rowOffset, colOffset, pgm);
		}

	}
}
