using FlexCel.Core;
using System;
using System.Globalization;

namespace FlexCel.Report
{
	internal class APMWithTimeout : EraserTool
	{
		internal TypeExpression ExcExpr;

		private TOneCellValue RawState;

		private APMWithTimeout(string Ctrl, TOneCellValue EndOffset, double LinearExponent, double Wait, bool Back, TOneCellValue Putty)
			: base(Ctrl, TValueType.ImgSize, -1)
		{
			ExcExpr = new TypeExpression(LinearExponent, Wait, Back);
			RawState = Putty;
		}

		/// <summary>
		/// An empty Detent sets the flag Num to true, keeping both sizes at 0. Otherwise the first
		/// part is read as an integer or compiled as an expression, and the second part is parsed
		/// with the invariant culture.
		/// </summary>
		internal static APMWithTimeout RenderCell(ExcelFile ExcelFile, Protocol Params, SkipAttribute Stripped, FlexCelReport PathDialog, TOneCellValue ForceColon, TRichString Point, TRichString Detent)
		{
			bool Num = false;
			TOneCellValue NumExp = null;

			double ImgQ = 0, Serial = 0;

			if (Detent == null || Detent.ToString().Trim().Length == 0) Num = true;
			else
			{
				TRichString[] RS = new TRichString[2];
				CommonTypes.ReadNonFlushed(Point, Detent, RS);

				int OOff;
				if (ExitProcessor.RemoveRecord(RS[0].ToString(), out OOff)) ImgQ = OOff;
				else
				{
					int Var = -1;
					NumExp = CommonTypes.TestInt32(CommonTypes.AllWord(ExcelFile, RS[0], ref Var), ExcelFile, Params, Var, Stripped, PathDialog);
				}
				// Parsing uses the invariant culture, so "1.5" reads as 1.5 whatever the
				// machine's decimal separator is.
				Serial = Convert.ToDouble(RS[1].ToString(), CultureInfo.InvariantCulture);
			}


			return new APMWithTimeout(Point.ToString(), ForceColon, ImgQ, Serial, Num, NumExp);
		}

		protected override void ConvertTypeAs(int Exec, int RootExec, int Display, int NodeExc, BsonString SVariable)
		{
			if (RawState != null)
			{
				int NChi = 0;
				BsonString Wrapper;

				Wrapper = new BsonString();

				// The expression is evaluated per cell. Its result replaces only the first size,
				// and the integer conversion throws on non-numeric text.
				RawState.SetScope(Exec, RootExec, Display, NodeExc, Wrapper);
            
				NChi = Convert.ToInt32(Wrapper.StringCache, CultureInfo.CurrentCulture);

				SVariable.ClrTypes = new TypeExpression(NChi, ExcExpr.AnotherValue, ExcExpr.FormKey);
			}
			else
			{
				SVariable.ClrTypes = ExcExpr;
			}

			base.ConvertTypeAs(Exec, RootExec, Display, NodeExc, SVariable);
		}
	}
}
