/*
 * A report value created only through GetPoints2, which keeps just the tag text; executing it sets
 * the result's Prior flag and then defers to the base class.
 */
using System;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
	internal class CssResponse: SkipException
	{

		private CssResponse(string TagText):
			base(TagText, TValueType.SwapChartSeries)
		{
		}

		internal static SkipException GetPoints2(ExcelFile Xls, FuncUtil Funcs, int StartPos, TOneCellValue DefaultValue, TRichString TagText, TRichString TagParams, PowerSetting Config, FlexCelReport Owner)
		{
			// Every other argument is ignored.
			return new CssResponse(Convert.ToString((string)TagText, CultureInfo.CurrentCulture));
		}



		protected override void ExecuteResult(int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			Result.Prior = true;

			base.ExecuteResult (RowBase, ColBase, RowOffset, ColOffset, Result);
		}
	}
}
