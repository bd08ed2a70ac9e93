/*
 * Marks a report value so that, when executed, it puts one of two JArray values into the result's
 * VboxInputSpin, picked by IsOn at construction, before the base class runs.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
	internal class CV_PUBSYMFLAGS: SkipException
	{
		private readonly JArray HtmlMode;

		internal CV_PUBSYMFLAGS(string TagText, TOneCellValue DefaultValue, bool IsOn):
			base(TagText, TValueType.Html)
		{		
			if (IsOn)  this.HtmlMode = JArray.AppFunc;
			else this.HtmlMode = JArray.RangeHeader;
		}


		protected override void ExecuteResult(int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			Result.VboxInputSpin = HtmlMode;
			base.ExecuteResult(RowBase, ColBase, RowOffset, ColOffset, Result);
		}

	}
}
