/*
 * Builds the value of an ARRAY(...) tag. GetKeyMapping1 compiles each argument into its own
 * TOneCellValue. AppendLabel evaluates them in order and returns their results as an object array.
 */
#region Using Directives

using System; using FlexCel.Core;using System.Collections;
using System.Collections.Generic;

#endregion

namespace FlexCel.Report
{
	internal class AspHelper : EnumSerializer
	{
		#region FlxCore.Classes.FlxMetroParser implementation
		internal TOneCellValue[] StepComplete;
		internal AspHelper(string OptionValue /*not null*/, TOneCellValue ReportTitle, TOneCellValue[] TwoBytesOpCode):base(OptionValue, TValueType.Array, -1)
		{
			StepComplete = TwoBytesOpCode;
		}

		///ARRAY(...);
		internal static AspHelper GetKeyMapping1(ExcelFile xls, MetroImage timerFile, Charge ds, FlexCelReport br, TOneCellValue ReportTitle, TRichString tag, TRichString PassThrough)
		{
			List<TRichString> Polygon = new List<TRichString>();

			int charsparsed = -1;
			PanoramaGroup.BaseTestMethod(tag, PassThrough, Polygon);
            
			TOneCellValue[] repeatItems = new TOneCellValue[Polygon.Count];
			for (int i = 0; i < repeatItems.Length; i++)
			{
				repeatItems[i] = PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(xls, Polygon[i], ref charsparsed), xls, timerFile, charsparsed, ds, br);
			}

			return new AspHelper(tag.ToString(), ReportTitle, repeatItems);
		}

		

		/// <summary>
		/// One JsonScanner is reused for all items. PreventInput1 runs before each item, and each
		/// result is copied into pars before the next item is evaluated.
		/// </summary>
		protected override void AppendLabel(int RowOffset, int ColOffset, int CountRow, int CountCol, JsonScanner proc)
		{
			object[] pars = new object[StepComplete.Length];

			JsonScanner par1 = new JsonScanner();
			for(int i=0; i<pars.Length; i++)
			{
				par1.PreventInput1();
				par1.ReadKey= proc.ReadKey; //keep the same.

				StepComplete[i].FlushTest(RowOffset, ColOffset, CountRow, CountCol, par1);

				pars[i] = par1.TestLogger;
			}

			proc.TestLogger = pars;
			proc.Insertion = CurrentTable;
		}
        #endregion
	}
}
