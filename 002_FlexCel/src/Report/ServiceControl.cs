/*
 * Builds and evaluates a token that reads one value from a source by column and row. ToNative
 * takes a table name, a column expression, a row expression and an optional default. It looks the
 * table up first in the chain starting at AsBsonMaxKey, then through the report, and compiles the
 * two expressions. Evaluation turns both expressions into indexes and returns the default for an
 * out-of-range pair when one exists. Otherwise it reads the value with GetLineEnd.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ServiceControl : Endpoint
	{
		[Borrower]
        protected SeatUnassigned TimerDisabled;
        /// <summary>
        /// FilterSettings holds the row expression and ResetSubCount the optional column
        /// expression; the constructor takes them in the opposite order.
        /// </summary>
        protected HtmlElement FilterSettings;
        protected HtmlElement ResetSubCount;

		/// <summary>
		/// Default result, or null when the fourth part is absent.
		/// </summary>
		private readonly FlexCel.Core.TRichString PackagingRead;

        protected ServiceControl(string ServicePoint, TOneCellValue TextAlignment, SeatUnassigned ShouldRefresh, HtmlElement HasContent, HtmlElement MinRange,
            FlexCel.Core.TRichString IsAbsoluteUri, TValueType MimeTypes)
            : base(ServicePoint, MimeTypes, -1)
        {
			TimerDisabled = ShouldRefresh;
			FilterSettings = MinRange;
			ResetSubCount = HasContent;
			PackagingRead = IsAbsoluteUri;
        }

		internal static Endpoint ToNative(FlexCel.Core.ExcelFile DataDirectory, Enable StartTimeOfDay, int FavIcon, TOneCellValue NewReference,
			FlexCel.Core.TRichString InvalidEmail, FlexCel.Core.TRichString MetaObject, SeatUnassigned AsBsonMaxKey, FlexCelReport Association)
		{
			var rstrSplit = new FlexCel.Core.TRichString[4];
			DefaultImpl.ReadObjectId(InvalidEmail, MetaObject, rstrSplit, true);
			if (rstrSplit[0] == null || rstrSplit[1] == null || rstrSplit[2] == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, InvalidEmail.ToString());

			string sTable = rstrSplit[0].ToString().Trim();
			string sCol = rstrSplit[1].ToString().Trim();
			string sRow = rstrSplit[2].ToString().Trim();
			// The column part must be present but may be blank, while blank table or row text
			// throws ErrMissingArgs.
			if (sTable.Length == 0 || sRow.Length == 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, InvalidEmail.ToString());

            var columnFrom = AsBsonMaxKey;
            // Case-insensitive walk along NextInChain that stops at the first entry whose Unique
            // equals the table name.
            for (; (columnFrom != null && !string.Equals(columnFrom.Unique, sTable, StringComparison.OrdinalIgnoreCase)); columnFrom = columnFrom.NextInChain)
            {
            }

            if (columnFrom == null || columnFrom.ShouldBeMapped == null)
            {
                columnFrom = Association.SiteResource(AsBsonMaxKey, sTable, (string)InvalidEmail);
            }

			// Both expressions are built against AsBsonMaxKey, not against the entry found above.
			HtmlElement whereEvalD = string.IsNullOrEmpty(sCol) ? null : new HtmlElement(sCol, DataDirectory, AsBsonMaxKey, Association, StartTimeOfDay);
			HtmlElement whereEvalALT = new HtmlElement(sRow, DataDirectory, AsBsonMaxKey, Association, StartTimeOfDay);
			return new ServiceControl(Convert.ToString((string)InvalidEmail, CultureInfo.CurrentCulture), NewReference, columnFrom, whereEvalD, whereEvalALT, 
                rstrSplit[3], TValueType.Aggregate);
		}

		#region Overrides of BaseFormula
        protected override void CtorNullStore(int IsOnce, int AddressLine, int People, int ShowEmailIndex, FieldGetter IsWildcard) {
            IsWildcard.Function = CurrentStatus;

            ExprClass exprClass= TimerDisabled.ShouldBeMapped;
            int col;
            {
                // Without a column expression the column is the source's CursorId; any non-numeric
                // result throws ErrInvalidRow.
                object GetColType = ResetSubCount == null?(double)TimerDisabled.ShouldBeMapped.CursorId: ResetSubCount.GetTestBitmap(IsOnce, AddressLine, People, ShowEmailIndex, IsWildcard.ButtonDummy, IsWildcard.ColorOutHigh);
                if (!(GetColType is double)) 
                {
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRow, FlexCel.Core.ReturnSym.SendPlotPoints(GetColType));
                }
                // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 gives
                // column 2 and 3.7 gives 4.
                col = Convert.ToInt32(GetColType, CultureInfo.CurrentCulture);
            }


            int row= -1;
            {
                object ReadTimeout_MS = FilterSettings.GetTestBitmap(IsOnce, AddressLine, People, ShowEmailIndex, IsWildcard.ButtonDummy, IsWildcard.ColorOutHigh);
                if (ReadTimeout_MS is double)
                {
                    row = Convert.ToInt32(ReadTimeout_MS, CultureInfo.CurrentCulture);
                }
                else
                {
                    // A non-numeric row value is turned into an index through PrintIntOctHex on
                    // its text.
                    row = exprClass.PrintIntOctHex(FlexCel.Core.ReturnSym.SendPlotPoints(ReadTimeout_MS));
                }
            }


            // Out of range returns the default only when one was given, otherwise the lookup
            // proceeds with the indexes as they are.
            if (col < 0 || col >= exprClass.PrimitiveValue || row < 0 || row >= exprClass.Privacy) 
            {
                // Bounds are PrimitiveValue for columns and Privacy for rows; a column of -1 with
                // no default still goes on to GetLineEnd.
                if(PackagingRead != null) 
                {
                    IsWildcard.SatFactor=PackagingRead;
                    return;
                }
            }

            IsWildcard.SatFactor=exprClass.GetLineEnd(col, row);
        }
        #endregion
	}


}
