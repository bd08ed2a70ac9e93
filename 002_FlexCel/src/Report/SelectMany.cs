/*
 * Builds and evaluates a token that brings another report in. EmitEmbedded requires the first
 * three of five parts and evaluates each of them at once as an expression. It asks the report's
 * OnGetInclude handler for the data and falls back to PoiInfo.GenerateItems when none is given. It
 * then checks the static/dynamic and copy rows/columns options. Evaluation runs the base step and,
 * when HZTerms is set, passes a TheVarExpr for the included data to HZTerms.DoSecondPhase.
 */
using System;
using System.Globalization;

namespace FlexCel.Report
{
	internal class SelectMany: Endpoint
	{
		internal PoiInfo InDoubleQuote;
		private readonly bool ExternalIpEnv;
		private readonly bool FunctionName;

		internal SelectMany(string RequestTraces, TOneCellValue SomeString, PoiInfo ConnectTimeout, bool IsImport, bool NumberUpdated)
			: base(RequestTraces, TValueType.Include, -1)
		{
			InDoubleQuote = ConnectTimeout;
			ExternalIpEnv = IsImport;
			FunctionName = NumberUpdated;
		}

		internal static SelectMany EmitEmbedded(FlexCel.Core.ExcelFile OptionalValue, Enable NonceStrength, SeatUnassigned RotateZoom, FlexCelReport ModifierToken,
			TOneCellValue CausesDirty, FlexCel.Core.TRichString KeyString, FlexCel.Core.TRichString NewListName)
		{
			var rstrSplit = new FlexCel.Core.TRichString[5];
			DefaultImpl.ReadObjectId(KeyString, NewListName, rstrSplit, true);
			
			for (int i = 0; i < 3; i++)
			{
				// A missing part among the first three throws ErrNullParameter naming its index,
				// as in <#include>[1].
				if (rstrSplit[i] == null)
				{
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
				}

				// Each required part is compiled and, when that gives a token, evaluated with all
				// indexes 0; its result, converted with the current culture, replaces the part's
				// text.
				var fm = DefaultImpl.NameConflict(rstrSplit[i].ToString(), OptionalValue, NonceStrength, -1, RotateZoom, ModifierToken);
				if (fm != null)
				{
					var ParamModel = new FieldGetter();
					fm.VisitNewLine(0, 0, 0, 0, ParamModel);
					if (ParamModel != null)
					{
						rstrSplit[i] = new FlexCel.Core.TRichString(Convert.ToString(ParamModel.SatFactor, CultureInfo.CurrentCulture));
					}
				}
			}

			GetIncludeEventArgs e = new GetIncludeEventArgs(OptionalValue, rstrSplit[0].ToString(), null); 
			ModifierToken.OnGetInclude(e);
			// Data supplied by the handler is used as is and the file name is cleared; otherwise
			// the data is produced from the event and the workbook.
			if (e.IncludeData == null)
			{
				e.IncludeData = PoiInfo.GenerateItems(e, OptionalValue);
			}
			else
			{
				e.FileName = string.Empty;
			}

			var sStatic = rstrSplit[3] == null ? string.Empty : rstrSplit[3].ToString(CultureInfo.InvariantCulture);
			bool isStatic = string.Equals(sStatic, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			// An empty fourth part counts as dynamic; any text other than the two ReportTag names
			// throws ErrInvalidIncludeStatic.
			bool isDynamic = sStatic.Length == 0 || string.Equals(sStatic, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!isStatic && !isDynamic)
			{
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidIncludeStatic, sStatic, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);
			}

			var sCopy = rstrSplit[4] == null ? string.Empty : rstrSplit[4].ToString(CultureInfo.InvariantCulture);
			bool copyRows = string.Equals(sCopy, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool copyCols = string.Equals(sCopy, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool copyRowsAndCols = string.Equals(sCopy, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);

			// An empty fifth part turns both copy flags off; unknown text throws
			// ErrInvalidIncludeRowCol.
			if (sCopy.Length > 0 && !copyRows && !copyCols && !copyRowsAndCols)
			{
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidIncludeRowCol, sCopy, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
			}
			
			// ForwardEmails+1 is passed to PoiInfo. The rows flag is set by the rows or
			// rows-and-columns option, and the columns flag by the columns or rows-and-columns
			// option.
			return new SelectMany(KeyString.ToString(), CausesDirty, new PoiInfo(e.IncludeData, rstrSplit[1].ToString(), DefaultImpl.BracesInQuotes(rstrSplit[2].ToString(), KeyString.ToString()), RotateZoom, NewListName.ToString(), ModifierToken.ForwardEmails+1, ModifierToken.CountOfOneItem(), e.FileName, isStatic, ModifierToken), copyRows | copyRowsAndCols, copyCols | copyRowsAndCols);
		}

		#region Overrides of Token
		protected override void Dispose(bool IsObjectId)
		{
			try
			{
				if (IsObjectId)
				{
					if (InDoubleQuote != null)
					{
						InDoubleQuote.Dispose();
					}

					// Cleared after disposing, so a second Dispose call does not dispose it again.
					InDoubleQuote = null;
				}
			}
			finally
			{
				base.Dispose(IsObjectId);
			}
		}
		#endregion

		#region Overrides of BaseFormula
        protected override void CtorNullStore(int Humidity, int QueryCompleted, int Evening, int Template, FieldGetter HasBeenStopped) {
            base.CtorNullStore(Humidity, QueryCompleted, Evening, Template, HasBeenStopped);

            // The second-phase item gets both of the first two indexes increased by one.
            if (HasBeenStopped.HZTerms != null) HasBeenStopped.HZTerms.DoSecondPhase(new TheVarExpr(InDoubleQuote, Humidity+1, QueryCompleted+1, ExternalIpEnv, FunctionName));
        }
		#endregion
	}

}
