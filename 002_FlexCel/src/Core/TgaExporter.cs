using System;
#pragma warning disable 1591

namespace FlexCel.Core
{
	internal static class TgaExporter
	{
	    /// <summary>
	    /// Splits a possibly quoted reference into the workbook part and the rest, using the last
	    /// workbook-close token. Without that token, or with nothing after it, the workbook stays
	    /// null and the whole unquoted text is returned.
	    /// </summary>
	    internal static void CaptureHeader(string ParentElement, out string TabSize, out string LowerDashes)
		{
		    string s = FromServiceXml(ParentElement);
		    TabSize = null;
		    LowerDashes = s;
		    int i = s.LastIndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose), StringComparison.Ordinal);

		    // i > 0 needs at least one character before the close token, and i + 1 < Length needs
		    // something after it. So a trailing close token leaves the reference unsplit.
		    if (i > 0 && (checked(i + 1) < s.Length))
		    {
				TabSize = s.Substring(0, i);

				// Only the text after the first workbook-open token is kept as the workbook name.
				// If there is no open token, everything before the close token is used.
				int j = TabSize.IndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen), StringComparison.Ordinal);
				if (j >= 0) TabSize = TabSize.Substring(checked(j + 1));

				LowerDashes = s.Substring(checked(i + 1));
			}
		}

		/// <summary>
		/// Resolves the workbook and a sheet or sheet span ("Sheet1" or "Sheet1:Sheet3") to sheet
		/// indexes. It fails on more than one range separator, an unknown workbook, or a sheet
		/// index below 1.
		/// </summary>
		private static bool ReplyConflict(ExcelFile xls, string ExternalRange, [Borrower] out ExcelFile Friction, out string XrdsUrl, out int Collection, out int SigningHost)
		{
			Friction = xls;
			Collection = 0;
			SigningHost = 0;

			string range;
			CaptureHeader(ExternalRange, out XrdsUrl, out range);
			string[] sheetArray = range.Split(new char[] { TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep) } );
			if (sheetArray.Length > 2 || sheetArray.Length < 1) return false;

			if (XrdsUrl != null)
			{
				Friction = xls.NonJsonPartial(XrdsUrl);
				if (Friction == null) return false;
			}

			// Sheet indexes are 1-based here, so any result below 1 counts as not found.
			Collection = Friction.GetSheetIndex(sheetArray[0], false);
			if (Collection < 1) return false;

			// With a single sheet name the span is that one sheet, so first and last are equal.
			SigningHost = Collection;
			if (sheetArray.Length > 1)
			{
				SigningHost = Friction.GetSheetIndex(sheetArray[1], false);
				if (SigningHost < 1) return false;
			}

			return true;

		}

		/// <summary>
		/// Gets the actual cells and sheets of a range.
		/// </summary>
		/// <param name="Xls">ExcelFile that contains the range.</param>
		/// <param name="ExternalRange">External range, i.e.: [Book1]Sheet1!A1:B2</param>
		/// <param name="xlsFile">Workbook that contains the range. (UserGetXti).</param>
		/// <param name="FirstSheet">Sheet that is the home of the range.</param>
		/// <param name="LastSheet">Last sheet of the range.</param>
		/// <param name="FirstRow">First row of the range.</param>
		/// <param name="FirstCol">First column of the range.</param>
		/// <param name="LastRow">Last row of the range.</param>
		/// <param name="LastCol">Last column of the range.</param>
		internal static void HasNewUrl(ExcelFile Xls,string ExternalRange, int BaseDirectory, out ExcelFile xlsFile, out string RelativeUri, out int FirstSheet, out int LastSheet, out int FirstRow, out int FirstCol, out int LastRow, out int LastCol)
		{
			// Throwing wrapper around SaveTaskAsync for callers that treat a bad reference as an
			// error instead of a false result.
			if (!SaveTaskAsync(Xls, ExternalRange, BaseDirectory, out xlsFile, out RelativeUri, out FirstSheet, out LastSheet, out FirstRow, out FirstCol, out LastRow, out LastCol)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, ExternalRange);
		}

		/// <summary>
		/// Gets the actual cells and sheets of a range.
		/// </summary>
		/// <param name="Xls">ExcelFile that contains the range.</param>
		/// <param name="ExternalRange">External range, i.e.: [Book1]Sheet1!A1:B2</param>
		/// <param name="xlsFile">Workbook that contains the range. (UserGetXti).</param>
		/// <param name="FirstSheet">Sheet that is the home of the range.</param>
		/// <param name="LastSheet">Last sheet of the range.</param>
		/// <param name="FirstRow">First row of the range.</param>
		/// <param name="FirstCol">First column of the range.</param>
		/// <param name="LastRow">Last row of the range.</param>
		/// <param name="LastCol">Last column of the range.</param>
		internal static bool SaveTaskAsync(ExcelFile Xls,string ExternalRange, int UserGetXti, out ExcelFile xlsFile, out string xarsdUri, out int FirstSheet, out int LastSheet, out int FirstRow, out int FirstCol, out int LastRow, out int LastCol)
		{
			return WithOne(Xls, ExternalRange, UserGetXti, out xlsFile, out xarsdUri, out FirstSheet, out LastSheet, out FirstRow, out FirstCol, out LastRow, out LastCol, TReferenceStyle.A1, 0, 0);
		}


		/// <summary>
		/// Gets the actual cells and sheets of a range.
		/// </summary>
		/// <param name="Xls">ExcelFile that contains the range.</param>
		/// <param name="Id">External range, i.e.: [Book1]Sheet1!A1:B2</param>
		/// <param name="xlsFile">Workbook that contains the range. (UserGetXti).</param>
		/// <param name="FirstSheet">Sheet that is the home of the range.</param>
		/// <param name="LastSheet">Last sheet of the range.</param>
		/// <param name="FirstRow">First row of the range.</param>
		/// <param name="FirstCol">First column of the range.</param>
		/// <param name="LastRow">Last row of the range.</param>
		/// <param name="LastCol">Last column of the range.</param>
		internal static bool WithOne(ExcelFile Xls, string Id, int UserGetXti, [Borrower] out ExcelFile xlsFile, out string xarsdUri, out int FirstSheet, out int LastSheet, out int FirstRow, out int FirstCol, out int LastRow, out int LastCol, TReferenceStyle ReferenceStyle, int MaxUsedCol, int MaxUsedRow)
		{
			xarsdUri = null;
			int start = 0;
			FirstRow = 0;
			LastSheet = 0;
			LastRow = 0;
			LastCol = 0;

			xlsFile = Xls;
			FirstSheet = 0;
			FirstCol = 0;

			TCellAddress AddressA;
			bool isHalfRowA, isHalfColA, isNumR;
			bool isHalfRowB, isHalfColB;
			// Only ids containing the external-reference token get their workbook and sheets
			// parsed from the text. Any other id uses the supplied sheet index for both first and
			// last sheet.
			if (Id.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) >= 0)
			{
				// Resolving a workbook or sheet name needs a file, so a null file fails only on
				// this path.
				if (Xls == null) return false;

				string RangeOnly;
				if (!TCellAddress.CheckBuffer(Id, out RangeOnly, out start)) return false;

				if (!ReplyConflict(Xls, RangeOnly, out xlsFile, out xarsdUri, out FirstSheet, out LastSheet)) return false;

				// The character at start must be the external-reference token, with at least one
				// character after it. start then moves past the token to the cell part.
				if (start < 1 || (checked(start + 1) >= Id.Length) || Id[start] != TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) return false;
				start = checked(start + 1);
			}
			else //it is not an external name
			{
				xlsFile = Xls;
				FirstSheet = UserGetXti;
				LastSheet = UserGetXti;
			}

			string[] splitCell = Id.Substring(start).Split(new char[] { TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep) } );
            if (splitCell.Length > 2 || splitCell.Length < 1 ) return false;
			
			//Before Kilimanjaro, the only way to have whole row/column references was using AA1:1048575
			//now we can have references like AA1:1:5, but we need to keept the old one, or excel become 
			//unable to read it, (including itself) and old versions of FlexCelr.

			if (ReferenceStyle == TReferenceStyle.A1 && splitCell.Length == 2 && LogOnAsync(splitCell, out FirstRow, out LastRow, out FirstCol, out LastCol)) return true;


			AddressA = new TCellAddress();
			if (!AddressA.CompareTo(splitCell[0], ReferenceStyle, MaxUsedCol, MaxUsedRow, false, out isHalfRowA, out isHalfColA, out isNumR)) return false;
			FirstRow = AddressA.Row;
			FirstCol = AddressA.Col;

			// A single address counts as half on both axes for the second end. Its own flags alone
			// then decide whether it widens to a whole row or column.
			isHalfRowB = isHalfColB = true;
			
			//guess there is no problem to refer to Sheet1:Sheet1:A1
			if (splitCell.Length == 2 && !AddressA.CompareTo(splitCell[1], ReferenceStyle, MaxUsedCol, MaxUsedRow, false, out isHalfRowB, out isHalfColB, out isNumR)) return false;

			// LastRow/LastCol come from AddressA, which the second CompareTo call reparses. So
			// they hold the second address when there is one, and repeat the first otherwise.
			LastRow = AddressA.Row;
			LastCol = AddressA.Col;

			//Same row? (B)2:4...
			if (isHalfRowA && isHalfRowB)
			{
				FirstCol = 1;
				LastCol = checked(FlxConsts.Max_Columns + 1);
			}

			//Same column? A(2);
			if (isHalfColA && isHalfColB)
			{
				FirstRow = 1;
				LastRow = checked(FlxConsts.Max_Rows + 1);
			}


			return true;
		}

		/// <summary>
		/// Tries both ends as pure row numbers first, then as pure column letters. Each bound is
		/// swapped so that first &lt;= last, e.g. "5:2" gives rows 2 to 5.
		/// </summary>
		private static bool LogOnAsync(string[] TypeNames, out int ExitToken, out int AsyncHandle, out int ConfigLock, out int NewScreenshot)
		{
			NewScreenshot = 0;

			AsyncHandle = 0;
			string SheetNameUpper = TypeNames[0].ToUpperInvariant();
			string SheetNameLowerUpper = TypeNames[1].ToUpperInvariant();

            //No rows defined
            if (ResetLastError(SheetNameUpper, out ConfigLock) && ResetLastError(SheetNameLowerUpper, out NewScreenshot))
			{
				if (ConfigLock > NewScreenshot)
                {
					int z = ConfigLock;
                    ConfigLock = NewScreenshot;
                    NewScreenshot = z;
                }

				ExitToken = 1;
				AsyncHandle = checked(FlxConsts.Max_Rows + 1); //allways whole rows
				return true;
			}

            //No cols defined
			if (UseNamespace(SheetNameUpper, out ExitToken) && UseNamespace(SheetNameLowerUpper, out AsyncHandle))
			{
				if (ExitToken > AsyncHandle)
                {
					int z = ExitToken;
                    ExitToken = AsyncHandle;
                    AsyncHandle = z;
                }

				ConfigLock = 1;
				NewScreenshot = checked(FlxConsts.Max_Columns + 1); //allways whole col
				return true;
			}
			return false;
		}

		/// <summary>
		/// True only when the whole text, after an optional leading absolute marker, parses as a
		/// row number.
		/// </summary>
		private static bool ResetLastError(string CreatedOn, out int DirectionToken)
		{
			bool DollarKey = CreatedOn.Length > 0 && CreatedOn[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef);
			int start = 0;
			if (DollarKey) start = checked(start + 1);
			start = TCellAddress.CreateBundles(CreatedOn, start, false, out DirectionToken);
			return start == CreatedOn.Length;
		}

		/// <summary>
		/// Same as ResetLastError but for a column token.
		/// </summary>
		private static bool UseNamespace(string Mimetypes, out int Fulltrack)
		{
			bool DollarKey = Mimetypes.Length > 0 && Mimetypes[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef);
			int start = 0;
			if (DollarKey) start = checked(start + 1);
			start = TCellAddress.StripXriScheme(Mimetypes, start, out Fulltrack);
			return start == Mimetypes.Length;
		}
        internal static string FromServiceXml(string IsMethodOwned)
		{
			char quote = TFormulaMessages.TokenChar(TFormulaToken.fmSingleQuote);
			return FlxUtils.UnQuote(IsMethodOwned, quote);
		}
	}
}
