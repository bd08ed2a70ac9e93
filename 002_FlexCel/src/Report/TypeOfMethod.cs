using System;
using System.Collections.Generic;
using FlexCel.Core;
#if (WPF)
using System.Windows.Media;
#else
#if (METRO)
using ColorC = Windows.UI.Color;
#else
using ColorC = System.Drawing.Color;
#endif
#endif

namespace FlexCel.Report
{
	internal class TypeOfMethod : TTagValue
	{
		readonly int ConfigsEnv = 0;
		readonly int UpdateManager = 0;
		readonly TCellAddress[] TypeMemberRole = null;
		readonly string BlueLevels = string.Empty;
		readonly bool NoRequest = false;
		readonly bool StatePlayback = false;
		readonly TOneCellValue[] EventMap = null;

		internal TypeOfMethod(ExcelFile workbook, TLevelExpressions srcSheet, TBand marker, FlexCelReport report, 
			TOneCellValue vc, string helpTag, List<TRichString> pars)
			: base(helpTag, TValueType.Ref, -1)
		{
			if (pars.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, helpTag);
			if (pars.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, helpTag);

			if (AppendHeaders(pars))
			{

				EventMap = MatchTags(workbook, srcSheet, marker, report, pars);
				return;
			}

			if (pars.Count == 1 || pars.Count == 3)
			{
				BlueLevels = pars[0].AuthCodePrompt();
				TypeMemberRole = new TCellAddress[workbook.SheetCount + 1];
				bool namedRangeFound = false;
				for (int i = 1; i <= workbook.NamedRangeCount; i++)
				{
					TXlsNamedRange nr = workbook.GetNamedRange(i);
					if (string.Equals(BlueLevels, nr.Name, StringComparison.OrdinalIgnoreCase))
					{
						TypeMemberRole[nr.NameSheetIndex] = new TCellAddress(workbook.GetSheetName(nr.SheetIndex), nr.Top, nr.Left);
						namedRangeFound = true;
					}
				}

				if (!namedRangeFound)
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, BlueLevels);
				}

				if (pars.Count == 3)
				{
					string s1 = pars[1].AuthCodePrompt();
					NoRequest = InitProperties(s1);

					string s2 = pars[2].AuthCodePrompt();
					StatePlayback = InitProperties(s2);
				}
			}

			if (pars.Count == 2)
			{
				double i1;
				if (!BaseType.TryParseNumber(pars[0].AuthCodePrompt().Trim(), System.Globalization.CultureInfo.InvariantCulture, out i1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, pars[0].AuthCodePrompt());
				ConfigsEnv = (int)Math.Floor(i1);

				double i2;
				if (!BaseType.TryParseNumber(pars[1].AuthCodePrompt().Trim(), System.Globalization.CultureInfo.InvariantCulture, out i2)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, pars[1].AuthCodePrompt());
				UpdateManager = (int)Math.Floor(i2);
			}
		}

		private TOneCellValue[] MatchTags(ExcelFile workbook, TLevelExpressions ts, TBand marker, FlexCelReport report, List<TRichString> p)
		{
			TOneCellValue[] res = new TOneCellValue[p.Count];
			for (int i = 0; i < p.Count; i++)
			{
				int colOffset = -1;
				object AVoidList = TTagParser.AsSingleLine(workbook, p[i], ref colOffset);
				res[i] = TTagParser.SetFieldValue(AVoidList, workbook, ts, colOffset, marker, report);
			}
			return res;
		}

		private static bool AppendHeaders(List<TRichString> p)
		{
			for (int i = 0; i < p.Count; i++)
			{
				if (p[i].Value.Contains(ReportTag.StrOpen))
					return true;
			}
			return false;
		}

		protected override void ChildRulesTest(int sr, int sc, int r, int c, TReportValue v)
		{
			DoEvaluate(sr, sc, r, c, v);
		}

		protected override void DoEvaluate(int sr, int sc, int r, int c, TReportValue v)
		{
			v.ValueType = ValueType;

			if (EventMap != null)
			{
				PushColor(sr, sc, r, c, v);
				return;
			}

			TCellAddress ca;
			if (TypeMemberRole == null)
			{
				ca = new TCellAddress(sr + r + ConfigsEnv + 1, sc + c + UpdateManager + 1);
			}
			else
			{
				TCellAddress TEvent = TypeMemberRole[v.Xls.ActiveSheet];
				if (TEvent == null) TEvent = TypeMemberRole[0];
				if (TEvent == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, BlueLevels);

                string refSheet = string.Empty;
				if (!String.Equals(TEvent.Sheet, v.Xls.SheetName, StringComparison.OrdinalIgnoreCase)) refSheet = TEvent.Sheet;

                int toolTip = (NoRequest ? 0 : r);
                int enhancedAccessible = (StatePlayback ? 0 : c);

                ca = new TCellAddress(refSheet, toolTip + TEvent.Row, enhancedAccessible + TEvent.Col, NoRequest, StatePlayback);
			}

			v.Value = ca;
		}

		private void PushColor(int sr, int sc, int r, int c, TReportValue v)
		{
			if (EventMap.Length == 1 || EventMap.Length == 3)
			{
				GetILOffset(EventMap, sr, sc, r, c, v);
				return;
			}

			MakeJoinText(sr, sc, r, c, v);

		}

		private void MakeJoinText(int sr, int sc, int r, int c, TReportValue va)
		{
			int ir = ResumeJob(EventMap[0], sr, sc, r, c, va);
			int ic = ResumeJob(EventMap[1], sr, sc, r, c, va);
			va.Value = new TCellAddress(sr + r + ir + 1, sc + c + ic + 1);
		}

		private static int ResumeJob(TOneCellValue tf, int sr, int sc, int r, int c, TReportValue v2)
		{
			TReportValue tmp = new TReportValue(v2.FormulaContext);
			tf.Evaluate(sr, sc, r, c, tmp);
			double i1;
			double d1;
			if (FlxUtils.IsValType<double>(tmp.Value, out d1))
			{
				i1 = d1;
			}
			else
			{
                if (!BaseType.TryParseNumber(FlexCel.Core.ReactiveList.ValueToText(tmp.Value).Trim(), System.Globalization.CultureInfo.InvariantCulture, out i1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.ReactiveList.ValueToText(tmp.Value).Trim());
            }
			return (int)Math.Floor(i1);

		}

		private static void GetILOffset(TOneCellValue[] ta, int sr, int sc, int r, int c, TReportValue v2)
		{
			TReportValue tmp = new TReportValue(v2.FormulaContext);
			ta[0].Evaluate(sr, sc, r, c, tmp);
			TXlsNamedRange nr = v2.Xls.GetNamedRange(FlexCel.Core.ReactiveList.ValueToText(tmp.Value), -1, v2.Xls.ActiveSheet);
			if (nr == null) nr = v2.Xls.GetNamedRange(FlexCel.Core.ReactiveList.ValueToText(tmp.Value), -1, 0);
			if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, FlexCel.Core.ReactiveList.ValueToText(tmp.Value));

			bool rowIsAbsolute = false;
			bool colIsAbsolute = false;
			if (ta.Length == 3)
			{
				rowIsAbsolute = GetMutexName(ta[1], sr, sc, r, c, v2);
				colIsAbsolute = GetMutexName(ta[2], sr, sc, r, c, v2);
			}

			TCellAddress TEvent = new TCellAddress(v2.Xls.GetSheetName(nr.SheetIndex), nr.Top, nr.Left);
            string refSheet = string.Empty;
			if (!String.Equals(TEvent.Sheet, v2.Xls.SheetName, StringComparison.OrdinalIgnoreCase)) refSheet = TEvent.Sheet;

            int toolTip = (rowIsAbsolute ? 0 : r);
            int enhancedAccessible = (colIsAbsolute ? 0 : c);

            v2.Value = new TCellAddress(refSheet, toolTip + TEvent.Row, enhancedAccessible + TEvent.Col, rowIsAbsolute, colIsAbsolute);
		}

		private static bool GetMutexName(TOneCellValue Q, int sr, int sc, int r, int c, TReportValue v2)
		{
			TReportValue tmp = new TReportValue(v2.FormulaContext);
			Q.Evaluate(sr, sc, r, c, tmp);
			return InitProperties(FlexCel.Core.ReactiveList.ValueToText(tmp.Value));

		}

		private static bool InitProperties(string s1)
		{
			if (String.Equals(s1.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			if (!String.Equals(s1.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s1, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
			}
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (EventMap != null)
					{
						for (int i = 0; i < EventMap.Length; i++)
						{
							if (EventMap[i] != null) EventMap[i].Dispose();
						}
					}
                }
            }
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
