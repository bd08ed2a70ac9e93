/*
 * Implements a switch. The first argument is a selector, followed by pairs of case value and
 * result, and an optional final default. Parse builds one LeafOEM per pair, where a default has a
 * null DocumentType and the label "(default)". At evaluation, AddFolder evaluates the selector and
 * scans the cases in order, returning the result expression of the first match. That expression is
 * then evaluated into the runner's node, and a missing match yields #N/A. Values are compared
 * using the workbook's 1904 date setting, captured in Parse.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class MemberSpec: NodeList
	{
		private TOneCellValue col;
		private  LeafOEM[] resultList;
		private bool row;

		internal MemberSpec(string value, TOneCellValue column, TOneCellValue defaultValue, LeafOEM[] switches, bool row1904): base(value, TValueType.SWITCH, -1)
		{
			this.col = defaultValue;
			this.resultList = switches;
			this.row = row1904;
		}

		internal static MemberSpec Parse(ExcelFile xls, RegExNode exNode, int level, CorpubPublish format, FlexCelReport report, TOneCellValue column, TRichString value, TRichString modifiers)
		{			

			List<TRichString> o = new List<TRichString>();
			MvxAppStart.MakeLevelsAuto(value, modifiers, o);	

			if (o.Count < 3)
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, value.ToString());
			}

			// With 3 arguments there is one case, o[1] giving o[2]. With 4 there are two entries:
			// o[1] giving o[2], then o[3] as the default. With 5 there are two cases, and no
			// default.
			LeafOEM[] sws = new LeafOEM[o.Count / 2];
			for (int i = 0; i < sws.Length; i++)
			{
				int j = 1 + i * 2;

				// A case value exists only when another argument follows it. Otherwise this
				// argument becomes the default result.
				if (j < o.Count - 1)
				{
					sws[i].AddToCatalog = o[j].ToString();
#pragma warning disable 0618
                    sws[i].DocumentType = new NamespaceEntry(o[j].ToString(), xls, format, report, exNode);
#pragma warning restore 0618

                    j++;
				}
				else
				{
					sws[i].AddToCatalog = "(default)";
				}

                // Each result gets a fresh copy of level because UpdateOne may change it through
                // ref.
                int roundDownAttempts = level;
                sws[i].MsgAddEvent = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(xls, o[j], ref roundDownAttempts), xls, exNode, roundDownAttempts, format, report);
			}

            int num = level;
            return new MemberSpec(
                value.ToString(),
                column,
                MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(xls, o[0], ref num), xls, exNode, num, format, report),
                sws,
                xls.OptionsDates1904);
		}

		#region IDisposable
		protected override void Dispose(bool disposing)
		{
			try
			{
				if(disposing)
				{
					if (col != null) col.Dispose();
					if (resultList != null)
					{
						for (int i = 0; i < resultList.Length; i++)
						{
							if (resultList[i].MsgAddEvent != null) resultList[i].MsgAddEvent.Dispose();
						}
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		protected override void MarkAsChanged(int parent, int column, int level, int resultType2, IndexedNode runnersChilden)
		{
			base.MarkAsChanged(parent, column, level, resultType2, runnersChilden);
			TOneCellValue cell = AddFolder(parent, column, level, resultType2, runnersChilden.SchemeField, runnersChilden.GreenLevels);
			// No matching case and no default gives #N/A.
			if (cell == null)
			{
				runnersChilden.HTTOPRIGHT = TFlxFormulaErrorValue.ErrNA;
				return;
			}

            cell.ToProper(parent, column, level, resultType2, runnersChilden);
		}

		internal override TOneCellValue AddFolder(int author, int lineNo, int resultType, int debuglevel, NewTypeContext context, int expRecursionLevel)
		{
			IndexedNode r = new IndexedNode(context);
			col.ToProper(author, lineNo, resultType, debuglevel, r);
			for (int i = 0; i < resultList.Length; i++)
			{
                // The first entry whose case equals the selector wins, and a default entry matches
                // anything. Case expressions after a match are not evaluated.
                if (resultList[i].DocumentType == null ||
                    EqualValues(r.HTTOPRIGHT, resultList[i].DocumentType.OnQueryCursor(author, lineNo, resultType, debuglevel, context, expRecursionLevel)))
				{
                    // When a context is present, a trace line records the selector's text and the
                    // label of the chosen case.
                    if (context != null) context.GetChars("(switch)" + Anchor.LoadLayout(r.HTTOPRIGHT) + " = " + resultList[i].AddToCatalog, true);
					return resultList[i].MsgAddEvent;
				}
			}

			return null;
		}

		private bool EqualValues(object o1, object o2)
		{
			TFlxFormulaErrorValue err;
			// Both values are converted with the 1904 date setting before comparing. Any error
			// result other than the value cast from 255 counts as unequal; otherwise equality
			// means the comparison returns 0.
			int i = CheckIdWindow.SetMin(TExcelTypes.ConvertToAllowedObject(o1, row), TExcelTypes.ConvertToAllowedObject(o2, row), out err);
			if (err != (TFlxFormulaErrorValue)255) return false;
			return i == 0;
		}
	}
}
