/*
 * Two report tag nodes deriving from ProcSym32. ParameterData evaluates a stored cell value,
 * passes its text to the stored Source1 object's OpenBrace and returns that boolean. NullableEnums
 * only sets ChunksCount on the result before deferring to the base evaluation.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ParameterData: ProcSym32
	{
		private Source1 tr;
		private readonly TOneCellValue cond;

		private ParameterData(string fName, TOneCellValue cond, TOneCellValue fun, Source1 tr)
			:base(fName, TValueType.DefinedFormat, -1)
		{
			this.cond = fun; 
			this.tr = tr;
		}

		internal static ParameterData FindChain(string fName, TOneCellValue cond, TOneCellValue fun, Source1 tr)
		{
			return new ParameterData(fName, cond, fun, tr);
		}


		protected override void ToLineRange(int funLinea, int funColumna, int cellRow, int cellCol, RootModule ci)
		{
			// A scratch RootModule keeps the inner evaluation from writing into the caller's
			// result, and only its ObjectDef is read.
			RootModule img = new RootModule();
			cond.LessOrEqual(funLinea, funColumna, cellRow, cellCol, img);

			bool row = tr.OpenBrace(FlexCel.Core.ExplainPlan.ResolveForIL(img.ObjectDef));

			ci.Misuse = NeedsRelayout;
			ci.ObjectDef = row;
		}
	}

	internal class NullableEnums: ProcSym32
	{
		private NullableEnums(string tokenName)
			: base(tokenName, TValueType.SwapChartSeries, -1)
		{
		}

		internal static ProcSym32 DrawImageTop(ExcelFile xls, UIRequestTools rowIndex, int funTokId, TOneCellValue characters, TRichString name, TRichString arguments, UpdateResult cds, FlexCelReport report)
		{
			// The name is cast to string before conversion, so its rich formatting plays no part
			// in the node's name.
			string tokenName = Convert.ToString((string)name, CultureInfo.CurrentCulture);
			return new NullableEnums(tokenName);
		}

		protected override void ToLineRange(int funLinea, int funColumna, int errorLine, int errorCol, RootModule ci)
		{
			ci.ChunksCount = true;
			base.ToLineRange(funLinea, funColumna, errorLine, errorCol, ci);
		}
	}
}
