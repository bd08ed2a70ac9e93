using FlexCel.Core;
using System;
using System.Drawing.Text;
using FlexCel.Render;
#if(!COREPDF)
using FlexCel.Pdf;
#endif
using System.Xml.Serialization;
using System.Collections.Generic;
#if (WPF)
using Float = System.Double;
#else
using Float = System.Single;
#endif

namespace FlexCel.Report
{
#pragma warning disable 1591
	internal class ActionSource: TTagValue
	{
		[Borrower]
		internal TFlexCelUserFunction FieldMapped;
		internal TOneCellValue[] CtorDef;

		internal ActionSource(string name, TOneCellValue rest, TFlexCelUserFunction func, TOneCellValue[] pars, int leafNeededInParent)
			: base(name, TValueType.Array, leafNeededInParent)
		{
			if (func == null)
			{
				FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
			}

			FieldMapped = func;
			CtorDef = pars;
		}

		internal static ActionSource MsgtryPkg(ExcelFile xls, TLevelExpressions list, TBand parent, FlexCelReport source, TFlexCelUserFunction func, TOneCellValue rest, TRichString name, TRichString next, int pneededInParent)
		{
			List<TRichString> Paramtable = new List<TRichString>();
			int oldAssignment = -1;
			TTagParser.RuleTypeFor(name, next, Paramtable);

			TOneCellValue[] pars = new TOneCellValue[Paramtable.Count];
			for (int i = 0; i < pars.Length; i++)
			{
				pars[i] = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, Paramtable[i], ref oldAssignment), xls, list, oldAssignment, parent, source);
			}

			return new ActionSource(name.ToString(), rest, func, pars, pneededInParent);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					foreach (TOneCellValue op in CtorDef)
					{
						op?.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}

		}

		protected override void DoEvaluate(int lockCalc, int lockCalc2, int lockCalc3, int doEvents, TReportValue lock1)
		{
			object[] mar = new object[CtorDef.Length];
			TReportValue os = new TReportValue();
			for (int i = 0; i < mar.Length; i++)
			{
				os.Clear();
				os.Xls = lock1.Xls;
				os.ExpandColCount = lock1.ExpandColCount;
				os.ExpandColOffset = lock1.ExpandColOffset;
				os.FormulaContext = lock1.FormulaContext;
				CtorDef[i].Evaluate(lockCalc, lockCalc2, lockCalc3, doEvents, os);
				mar[i] = os.Value;
				if (os.ExpandColCount > 0)
				{
					lock1.ExpandColCount = os.ExpandColCount;
					lock1.ExpandColOffset = os.ExpandColOffset;
				}

			}
			lock1.Value = FieldMapped.Evaluate(mar);
			lock1.ValueType = ValueType;
		}
	}
}
