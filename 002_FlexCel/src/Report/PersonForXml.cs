/*
 * Sets image fit options. TestNull parses up to four tag arguments into an HttpRoute: an in-row
 * mode, an in-column mode, and top and bottom margin expressions. DumpOptions hands that route to
 * the execution state before the base output runs. Blank mode arguments become TokenMissing, and
 * unrecognised words are reported as invalid image fit parameters.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	#region PersonForXml
	internal class PersonForXml: ResolveOptions 
	{
		#region Private
		internal HttpRoute imgFitData;

        private PersonForXml(string fieldName, TOneCellValue columnExpresion, NullConstant inRow, NullConstant inCol, TOneCellValue topExpresion, TOneCellValue bottomExpresion)
            : base(fieldName, TValueType.ImgFit, -1)
        {
            imgFitData = new HttpRoute(inRow, inCol, topExpresion, bottomExpresion);
        }

		internal static PersonForXml TestNull(ExcelFile xls, CInt32Id sessionId, Sprite activeParent, FlexCelReport report, TOneCellValue columnExpression, TRichString options, TRichString parentExpression)
		{
			NullConstant inRow = NullConstant.TokenMissing;
			NullConstant inCol = NullConstant.TokenMissing;

			TOneCellValue topMaster = null;
			TOneCellValue bottomMaster = null;

			TRichString[] args = new TRichString[4];
			// args receives row mode, column mode, top expression and bottom expression; absent
			// arguments stay null and keep the defaults above.
			TextboxHelper.GetForeignKey(options, parentExpression, args, true);
			if (args[0] != null)
			{
				inRow = GetImgFit(args[0].ToString());
			}
			if (args[1] != null)
			{
				inCol = GetImgFitInCol(args[1].ToString());
			}

			// Each margin starts at -1 and is passed by ref to GetMaster before its expression is
			// compiled.
			int topMargin = -1;
			int bottomMargin = -1;

			if (args[2] != null)
			{
				topMaster = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(xls, args[2], ref topMargin), xls, sessionId, topMargin, activeParent, report);
			}
			if (args[3] != null)
			{
				bottomMaster = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(xls, args[3], ref bottomMargin),  xls, sessionId, bottomMargin, activeParent, report);
			}
			return new PersonForXml(options.ToString(), columnExpression, inRow, inCol, topMaster, bottomMaster);
		}

		/// <summary>
		/// Maps a row mode word, compared case-insensitively: the in-row word gives VimRaw,
		/// don't-grow gives FailFace and don't-shrink gives LiteralDouble. Null or blank input
		/// gives TokenMissing.
		/// </summary>
		private static NullConstant GetImgFit(string imgFit)
		{
			if (imgFit == null || imgFit.Trim().Length == 0)
				return NullConstant.TokenMissing;

			if (string.Equals(imgFit, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase))
				return NullConstant.VimRaw;

			if (string.Equals(imgFit, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
				return NullConstant.FailFace;

			if (string.Equals(imgFit, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
				return NullConstant.LiteralDouble;

            // The error message also carries the in-row word.
            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, imgFit, ReportTag.StrInRow);
			return NullConstant.TokenMissing;

		}

		/// <summary>
		/// Same mapping as GetImgFit, except that VimRaw comes from the in-column word, which the
		/// error message also carries.
		/// </summary>
		private static NullConstant GetImgFitInCol(string imgFit)
		{
			if (imgFit == null || imgFit.Trim().Length == 0)
				return NullConstant.TokenMissing;

			if (string.Equals(imgFit, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase))
				return NullConstant.VimRaw;

			if (string.Equals(imgFit, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
				return NullConstant.FailFace;

			if (string.Equals(imgFit, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
				return NullConstant.LiteralDouble;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, imgFit, ReportTag.StrInCol);
			return NullConstant.TokenMissing;

		}
		#endregion

		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
            // Fit settings are placed in state before the base class runs.
            state.Assemblies = imgFitData;
			base.DumpOptions(x, y, top, right, state);
		}
	}
	#endregion

}
