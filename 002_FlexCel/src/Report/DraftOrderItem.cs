/*
 * Parses a two-part size parameter into a PointData and applies it to the cell state in TraceTest.
 * AsSingleton accepts the first part either as an integer or as an expression, and it takes the
 * second part as a number. When the first part was an integer, TraceTest uses the stored PointData
 * as is. Otherwise it evaluates the expression into a fresh CaseStatement and rebuilds the
 * PointData with that result in the first slot.
 */
namespace FlexCel.Report
{
	using System;
	using System.Globalization;
	using FlexCel.Core;


	class DraftOrderItem: MarshalInfo
	{
		internal PointData Foreground;
		private readonly TOneCellValue fId;
		

		private DraftOrderItem(string Initialized, TOneCellValue Module, double tempRow, double tempCol, bool clientConnection, TOneCellValue headerClass):
			base(Initialized, TValueType.ImgSize, -1)
		{
			Foreground = new PointData(tempRow,tempCol,clientConnection);
			fId = headerClass;
		}
		
		
		internal static DraftOrderItem AsSingleton(ExcelFile PreguntasAdicionales, FileActions Ksyq, ConstantCast ComplianceSetup, FlexCelReport Utf, TOneCellValue PlanDateStringFormat, TRichString B, TRichString A)
		{
			bool emptySize = false;
			TOneCellValue sizeTokens = null;
			double rw = 0;
			double cw = 0;

			// A null or blank A leaves rw and cw at 0 and passes true as the PointData's third
			// argument.
			if (A == null || A.ToString().Trim().Length == 0) emptySize = true;
			else
			{
				TRichString[] fmlaSize = new TRichString[2];
				Js1Exception.MergeInto(B, A, fmlaSize);

				int tempRow;
				// When MoveCaret yields an integer, for example 120, it becomes rw and no tokens
				// are kept; otherwise the text becomes sizeTokens and rw stays 0 until TraceTest
				// evaluates it.
				if (UrlNewTarget.MoveCaret(fmlaSize[0].ToString(), out tempRow)) rw = tempRow;
				else
				{
					int c = -1;
					sizeTokens = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(PreguntasAdicionales, fmlaSize[0], ref c), PreguntasAdicionales,Ksyq,c, ComplianceSetup, Utf);
				}

				// The second part must be a number in the invariant culture; a non-numeric width
				// throws here.
				cw = Convert.ToDouble(fmlaSize[1].ToString(), CultureInfo.InvariantCulture);
			}

			return new DraftOrderItem(B.ToString(), PlanDateStringFormat, rw, cw, emptySize, sizeTokens);
		}

		protected override void TraceTest(int HasScriptMethod, int HeaderClass, int FileContents, int HasSqlQuery, CaseStatement WantsExistsField)
		{
			if (fId != null)
			{
				// A separate CaseStatement keeps the expression's result apart from the caller's
				// state. Its ToolbarTop goes through Convert.ToInt32, so null becomes 0 and
				// non-numeric text throws.
				CaseStatement cs = new CaseStatement();
				fId.LoadModules(HasScriptMethod, HeaderClass, FileContents, HasSqlQuery, cs);
				WantsExistsField.LocalType = new PointData(Convert.ToInt32(cs.ToolbarTop, CultureInfo.CurrentCulture), Foreground.AskForEndTime, Foreground.SchedulerName);
			}
			else WantsExistsField.LocalType = Foreground;

			base.TraceTest(HasScriptMethod, HeaderClass, FileContents, HasSqlQuery, WantsExistsField);
		}
	}
}
