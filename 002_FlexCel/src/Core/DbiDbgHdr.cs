/*
 * Runs lookup searches for spreadsheet formulas, either over worksheet cells or over an in-memory
 * object[,] array, and hands each found row index to a callback that builds the returned value.
 * The linear searches (GoToFile1, FormatList) walk rows forward or backward and return at the
 * first match. Otherwise they keep a best approximate candidate, and GoToFile1 also reads from and
 * writes to the workbook's Identifier object while scanning. The binary searches (TestFullOptions,
 * SendPlotPoints) halve the range and split into two recursive searches when a probe can't be
 * compared. On an equal hit they widen to the first or last row of the equal run. The protected
 * overrides fix the mode, direction, default result and callback.
 */
using System;
using System.Linq;
using FlexCel.Core;
#region Uses
#endregion



namespace FlexCel.Core
{
	/// <summary>
	/// Each protected override delegates to a public static search with fixed flags, so the search
	/// logic itself lives in the statics.
	/// </summary>
	internal class  DbiDbgHdr: GrantType
	{
        /// <summary>
        /// Compared with the error output of TParsedToken.SetMin; any other value sends a binary
        /// search down the split-and-recurse path instead of using the comparison.
        /// </summary>
        private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

        #region Constructors

		/// <summary>
		/// Passes all three arguments straight to GrantType and keeps no state of its own.
		/// </summary>
		internal DbiDbgHdr( int DefaultLocator, TParsedTokenKind EncryptedKey, TFunctionAndCache OperatorName ): base( DefaultLocator, EncryptedKey, OperatorName )
		{
		
		}
		#endregion
	
		#region Methods
		/// <summary>
		/// Builds the result of a worksheet search: in the found row (MaxLocal), the cell at column
		/// IsFooBarred + AsDouble - 1, so AsDouble counts from 1. E.g. IsFooBarred=3 and AsDouble=2
		/// read column 4, but if XrdsUrl, the range's last column, is 3, the result is ErrRef.
		/// </summary>
		[return: Alias("TFormulaValue")]
		private static object ForMode( ExcelFile IsDesktopWin32, 
			int Frontbrakes, int IsFooBarred, int XrdsUrl, int AsDouble, 
			TEvalState Bookmarks,TEvaluationId KeystoreName, int MaxLocal)
		{           
			if (checked(IsFooBarred + AsDouble - 1) > XrdsUrl) return TFlxFormulaErrorValue.ErrRef;

			object Draw;
			Draw = IsDesktopWin32.Adjust(Frontbrakes, MaxLocal, checked(IsFooBarred + AsDouble - 1), -1, Bookmarks, KeystoreName);
			return Draw;
		}

        /// <summary>
        /// Array counterpart of ForMode, where Nested is a 1-based column and QueryResult the found
        /// row. Nested=0, or Nested past the column count, gives ErrRef rather than an index
        /// exception.
        /// </summary>
        public static object AddNullType(object[,] IsVariadic, int Nested, int QueryResult)
        {
            if (checked(Nested - 1 >= IsVariadic.GetLength(1) || Nested - 1 < 0)) return TFlxFormulaErrorValue.ErrRef;
            return IsVariadic[QueryResult, checked(Nested - 1)];
        }

		/// <summary>
		/// Worksheet linear search in exact mode (LastWritten), top to bottom, with ErrNA on a
		/// miss. The lambda captures the range and result column, so GoToFile1 only has to report
		/// the row.
		/// </summary>
		protected override object TestTwoMinKeys(ExcelFile UrlData, int BodyString, int IsSerializable, int Value2fff, int AutoReload, int BirthdayDT, object TargetPath, int Writable, TEvalState Street2,TEvaluationId Fullscreen)
		{
            return GoToFile1(UrlData, BodyString, IsSerializable, Value2fff, AutoReload, BirthdayDT, TargetPath, Street2, Fullscreen, false, HtmlResponse.LastWritten, TFlxFormulaErrorValue.ErrNA, (int Binary) => ForMode(UrlData, BodyString, Value2fff, BirthdayDT, Writable, Street2, Fullscreen, Binary));
		}

		/// <summary>
		/// Scans column FSyncTrue from TheTextBox down, or upward when BTreeMatches is set, and
		/// passes the first matching row to WriteLineImpl. In the two approximate modes it keeps
		/// the best candidate and returns it after the scan; otherwise it returns MultipleEntry.
		/// </summary>
		public static object GoToFile1 (ExcelFile Matching, int FlushTimeout, int TheTextBox, int FSyncTrue, int LoadedSchemas, int CodeMappings, object IsDefaultValue, TEvalState DataTypeId, TEvaluationId PostComments, bool BTreeMatches, HtmlResponse ValidationData, object MultipleEntry, Func<int, object> WriteLineImpl)
        {
            object DailyToken = TParsedToken.ReadFile(IsDefaultValue, Matching.OptionsDates1904);
            int Shift1 = 0;
            int Shift2 = 0;
            // Bounds go by reference so they can be adjusted first; everything below reads the
            // adjusted TheTextBox, FSyncTrue, LoadedSchemas and CodeMappings.
            TParsedToken.SendRunnerPage(ref Shift1, ref Shift2, ref TheTextBox, ref FSyncTrue, ref LoadedSchemas, ref CodeMappings);

            // True for the two approximate modes, the only ones that return a best candidate.
            bool isQuietTraceQuote = ValidationData == HtmlResponse.PermToken || ValidationData == HtmlResponse.PInvokeImpl;
            // A row already recorded by Identifier returns at once without scanning. On a miss in
            // approximate mode, SquarePositive is called before the scan.
            if (Matching.Identifier != null)
            {
                int Offset;
                if (Matching.Identifier.AsNumber(FlushTimeout, TheTextBox, FSyncTrue, LoadedSchemas, CodeMappings, DailyToken, BTreeMatches, out Offset)) return WriteLineImpl(Offset);
                if (isQuietTraceQuote) Matching.Identifier.SquarePositive(FlushTimeout, TheTextBox, FSyncTrue, LoadedSchemas, CodeMappings, BTreeMatches);
            }
            int HReversePolish = Math.Min(LoadedSchemas, checked(Matching.GetRowCount(FlushTimeout) + 1));
            if (HReversePolish < TheTextBox) HReversePolish = TheTextBox;

            // First and SearchStart let the scan resume past rows Identifier has already handled
            // instead of starting again at TheTextBox.
            int SearchStart = TheTextBox;
            int First = TheTextBox;
            object SortedSnapshot = null;
            int SortedOffset = -1;

            if (Matching.Identifier != null && IsPartialIsQuietMode(ValidationData, DailyToken))
            {
                // ParseBool gets TheTextBox - 1 as its last argument, and its result is treated as
                // already scanned, so the loop restarts at First + 1. CreateSnapshot seeds the
                // candidate and its row, with true for PermToken and false for PInvokeImpl.
                First = Matching.Identifier.ParseBool(FlushTimeout, TheTextBox, FSyncTrue, LoadedSchemas, CodeMappings, BTreeMatches, checked(TheTextBox - 1));
                SearchStart = checked(First + 1);
                if (ValidationData == HtmlResponse.PermToken)
                {
                    SortedSnapshot = Matching.Identifier.CreateSnapshot(FlushTimeout, TheTextBox, FSyncTrue, LoadedSchemas, CodeMappings, BTreeMatches, DailyToken, true, out SortedOffset);
                }
                else if (ValidationData == HtmlResponse.PInvokeImpl)
                {
                    SortedSnapshot = Matching.Identifier.CreateSnapshot(FlushTimeout, TheTextBox, FSyncTrue, LoadedSchemas, CodeMappings, BTreeMatches, DailyToken, false, out SortedOffset);
                }
            }

            // Last always counts upward; for backward scans the row read is mirrored. E.g. with
            // TheTextBox=1, end 5 and BTreeMatches set, Last=1 reads row 5 and Last=5 reads row 1.
            for (int Last = SearchStart; Last <= HReversePolish; Last = checked(Last + 1))
            {
                int CollectionIndex = BTreeMatches ? checked(TheTextBox + HReversePolish - Last) : Last;
                object PrevElement = Matching.Adjust(FlushTimeout, CollectionIndex, FSyncTrue, -1, DataTypeId, PostComments);
                object EndPos = TParsedToken.ReadFile(PrevElement, Matching.OptionsDates1904);

                // Each value read at a position past First is passed to Identifier with its row
                // and scan position before the match test.
                if (Matching.Identifier != null && Last > First)
                {
                    Matching.Identifier.ConstantName(FlushTimeout, TheTextBox, FSyncTrue, LoadedSchemas, CodeMappings, BTreeMatches, CollectionIndex, EndPos, Last, isQuietTraceQuote);
                }
                // The third argument tells TestCAsA whether the mode is exact. A hit returns
                // immediately, so a backward scan yields the bottom-most match.
                if (TestCAsA(EndPos, DailyToken, ValidationData == HtmlResponse.LastWritten)) return WriteLineImpl(CollectionIndex);
                // Misses still update the approximate candidate; EnsureVisible returns the new
                // candidate and writes its row into SortedOffset.
                SortedSnapshot = EnsureVisible(ValidationData, SortedSnapshot, EndPos, DailyToken, ref SortedOffset, CollectionIndex);
            }
            // Even when SortedOffset is set, exact mode falls through to MultipleEntry.
            if (SortedOffset != -1)
            {
                if (ValidationData == HtmlResponse.PermToken || ValidationData == HtmlResponse.PInvokeImpl) return WriteLineImpl(SortedOffset);
            }

            return MultipleEntry;
        }

        /// <summary>
        /// Decides whether GoToFile1 resumes from Identifier's progress: yes for mode values -1 to
        /// 1, and in exact mode (LastWritten) only when IsNullable rejects the key.
        /// </summary>
        private static bool IsPartialIsQuietMode(HtmlResponse A7537, object HB1AC)
        {
            // Adding 1 and casting to uint folds -1 <= value <= 1 into one test. -1 becomes 0 and
            // passes, 1 becomes 2 and passes, and -2 becomes -1, which wraps to 4294967295 and
            // fails.
            if ((uint)(A7537 - (-1)) <= 2u)
            {
                return true;
            }
            if (A7537 == HtmlResponse.LastWritten)
            {
                return !IsNullable(HB1AC);
            }
            return false;
        }

        /// <summary>
        /// Non-string keys reach AppendType as null, because `as string` yields null for them.
        /// </summary>
        private static bool IsNullable(object ADC34)
        {
            return TParsedToken.AppendType(ADC34 as string);
        }

		/// <summary>
		/// Array linear search in exact mode, top to bottom, with ErrNA on a miss; AddNullType then
		/// reads column BirthdayDate of the found row.
		/// </summary>
		protected override object CreateManager(object[,] IsFire, object Selector, int BirthdayDate, bool IsDictionary)
		{
            return FormatList(IsFire, Selector, IsDictionary, false, HtmlResponse.LastWritten, TFlxFormulaErrorValue.ErrNA, (int Binary) => AddNullType(IsFire, BirthdayDate, Binary));
		}

		/// <summary>
		/// Same scan as GoToFile1, but over column 0 of an array, with no Identifier and no end
		/// cap. Every row from 0 to GetLength(0)-1 is visited, in reverse when RouteUrl is true.
		/// </summary>
		public static object FormatList(object[,] IsNested, object SubNarf, bool Lightness, bool RouteUrl, HtmlResponse Charset, object RogueProperty, Func<int, object> NumberOfYields)
        {
            object DailyToken = TParsedToken.ReadFile(SubNarf, Lightness);
			int TotalRows = IsNested.GetLength(0);

            object SetQuoteStyle = null;
            int SetQuoteValue = -1;

            for (int Row = 0; Row < TotalRows; Row = checked(Row + 1))
			{
				// E.g. with TotalRows=4 reversed, Row 0 reads index 3 and Row 3 reads index 0.
				int CollectionIndex = RouteUrl == true ? checked(TotalRows - 1 - Row) : Row;
                object Len = TParsedToken.ReadFile(IsNested[CollectionIndex, 0], Lightness);
								
				if (TestCAsA(Len, DailyToken, Charset == HtmlResponse.LastWritten)) return NumberOfYields(CollectionIndex);
				SetQuoteStyle = EnsureVisible(Charset, SetQuoteStyle, Len, DailyToken, ref SetQuoteValue, CollectionIndex);
			}

            if (SetQuoteValue != -1)
            {
                if (Charset == HtmlResponse.PermToken || Charset == HtmlResponse.PInvokeImpl) return NumberOfYields(SetQuoteValue);
            }

			return RogueProperty;
		}

        /// <summary>
        /// Worksheet binary search in approximate mode PInvokeImpl on ascending data (DatabaseName
        /// false). Chunks is true, so an equal hit widens toward the last equal row.
        /// </summary>
        protected override object SetStrictMode(ExcelFile VersionMinor, int Scheme, int AuthorSummary, int DefaultSchema, int DigitsValue, int StatusCode, object Artist, int Indexed, TEvalState HandleColumn, TEvaluationId IsUserDefined)
        {
            return GetJoinClauses(VersionMinor, Scheme, AuthorSummary, DefaultSchema, DigitsValue, StatusCode, Artist, HandleColumn, IsUserDefined, false, true, HtmlResponse.PInvokeImpl, TFlxFormulaErrorValue.ErrNA, (int ThreadPoolType) => ForMode(VersionMinor, Scheme, DefaultSchema, StatusCode, Indexed, HandleColumn, IsUserDefined, ThreadPoolType));
        }

		public static object GetJoinClauses(ExcelFile ViewModelPath, int Bookmark, int AnotherId, int IsLcid, int GuidValue, int BaseIdentifier, object DailyToken, TEvalState WholeSalePrice, TEvaluationId AccessTokenUrl, bool DatabaseName, bool Chunks, HtmlResponse Primary, object ExpirationTime, Func<int, object> MockDatabase)
        {
            // This binary search serves only the approximate modes; exact mode gets ErrValue.
            if (Primary == HtmlResponse.LastWritten) return TFlxFormulaErrorValue.ErrValue;
            object SearchValue = TParsedToken.ReadFile(DailyToken, ViewModelPath.OptionsDates1904);
            int SearchStart = 0, First = 0;
            // AnotherId and GuidValue are passed twice: once as the range to search, and once as
            // fixed outer limits that survive recursive narrowing.
            TParsedToken.SendRunnerPage(ref SearchStart, ref First, ref AnotherId, ref IsLcid, ref GuidValue, ref BaseIdentifier);

            bool RangeTypeQuote;
            return TestFullOptions(ViewModelPath, Bookmark, AnotherId, IsLcid, GuidValue, BaseIdentifier, SearchValue, WholeSalePrice, AccessTokenUrl, DatabaseName, Chunks, Primary, ExpirationTime, out RangeTypeQuote, MockDatabase, AnotherId, GuidValue);
        }

		/// <summary>
		/// Binary search of column TimeDelta over rows AString..Prefix, with Low and High as
		/// offsets and High exclusive. FullText flips the comparison for descending data. Address
		/// tells a caller whether to stop rather than search another part.
		/// </summary>
		private static object TestFullOptions(ExcelFile BinaryData, int ContinueKind, int AString, int TimeDelta, int Prefix, int PostRequest, object VersionMajor, TEvalState RawBytes, TEvaluationId ResetPeriod, bool FullText, bool KeysAsRegexs, HtmlResponse DefaultSize, object Morning, out bool Address, Func<int, object> Callstack, int ParameterName, int HasProperties)
		{
            int Plus1 = checked(Prefix - AString + 1);
			int Low = 0;
			int High = Plus1;

			while (Low < High)
			{
				int IteratorBegin = checked(Low + High) / 2;
                object RParen = BinaryData.Adjust(ContinueKind, checked(AString + IteratorBegin), TimeDelta, -1, RawBytes, ResetPeriod);
                TFlxFormulaErrorValue Noir = TFlxFormulaErrorValue.ErrNA;
                // A null cell skips SetMin and leaves Noir at ErrNA, so empty cells take the split
                // path below, just like cells that can't be compared.
                int CompReturn = RParen == null ? 0 : TParsedToken.SetMin(TParsedToken.ReadFile(RParen, BinaryData.OptionsDates1904), VersionMajor, out Noir);
                if (Noir != NoError)
                {
                    // The probed row can't steer the halving. The part after it is searched first,
                    // and the part before it only if that gives no final answer; the probed row is
                    // in neither.
                    object SideLoaded = TestFullOptions(BinaryData, ContinueKind, checked(AString + IteratorBegin + 1), TimeDelta, Prefix, PostRequest, VersionMajor, RawBytes, ResetPeriod, FullText, KeysAsRegexs, DefaultSize, Morning, out Address, Callstack, ParameterName, HasProperties);
                    if (Address) return SideLoaded;
                    return TestFullOptions(BinaryData, ContinueKind, AString, TimeDelta, checked(AString + IteratorBegin - 1), PostRequest, VersionMajor, RawBytes, ResetPeriod, FullText, KeysAsRegexs, DefaultSize, Morning, out Address, Callstack, ParameterName, HasProperties);
                }

				int CompVal = CompReturn;
				// Negating turns descending order into ascending, so the halving below stays
				// unchanged.
				if (FullText == true) CompVal = checked(0 - CompVal);
				if (CompVal < 0)
				{
					Low = checked(IteratorBegin + 1);
				}
				else
				{
					if (CompVal == 0)
					{
						Address = true;
						// An equal hit is widened forward (when FullText or KeysAsRegexs is set)
						// or backward, within ParameterName..HasProperties, and the callback gets
						// that row.
						return Callstack(FollowTailToStart(VersionMajor, BinaryData, ContinueKind, ParameterName, HasProperties, TimeDelta, checked(AString + IteratorBegin), KeysAsRegexs || FullText, RawBytes, ResetPeriod));
					}
					else
					{
						High = IteratorBegin;
					}
				}
			}


			// Exact mode ends with Address false, so a split-path caller goes on to search the
			// other part.
			if (DefaultSize == HtmlResponse.LastWritten)
			{
				Address = false;
				return Morning;
			}

            // Stepping back one gives the largest value not above the key. E.g. ascending 10, 20,
            // 30 with key 25: probing 20 moves Low to 2, probing 30 moves High to 2, and Low steps
            // back to 1, the row holding 20.
            if (DefaultSize == HtmlResponse.PInvokeImpl && FullText == false || DefaultSize == HtmlResponse.PermToken && FullText == true) Low = checked(Low - 1);

            // Low may be -1 after the step back. The upper check uses the outer limit
            // HasProperties, not this call's Prefix.
            Address = Low >= 0 && checked(AString + Low) <= HasProperties;

			if (Address == true)
			{
                object Shortcut = BinaryData.Adjust(ContinueKind, checked(AString + Low), TimeDelta, -1, RawBytes, ResetPeriod);
                // The candidate is used when GetCharAt accepts it against the key, or, in
                // PermToken mode without KeysAsRegexs, when the cell is empty. Otherwise Morning
                // is returned with Address still true.
                if (TParsedToken.GetCharAt(Shortcut, VersionMajor) || (Shortcut == null && !KeysAsRegexs && DefaultSize == HtmlResponse.PermToken))
				{
                    return Callstack(checked(AString + Low));
				}
			}

			return Morning;
		}

        /// <summary>
        /// Widens an equal hit to the edge of its run: forward up to MaxLines when Wait is true,
        /// otherwise backward down to EyeOffset. Empty and error cells are stepped over, and the
        /// first non-matching cell stops the scan. E.g. rows 4..8 holding 7, 7, empty, 7, 9 with a
        /// hit at 5 going forward: row 6 is skipped, row 7 matches, row 8 stops the scan, so the
        /// result is 7.
        /// </summary>
        private static int FollowTailToStart(object Instructions, ExcelFile Stop, int Mode, int EyeOffset, int MaxLines, int PreviewSize, int WideWidth, bool Wait, TEvalState EqualToArea, TEvaluationId IsBackward)
        {
            if (Wait == true)
            {
                int KeepFirst = WideWidth;
                while (WideWidth < MaxLines)
                {
                    WideWidth = checked(WideWidth + 1);
                    object ForegroundName = Stop.Adjust(Mode, WideWidth, PreviewSize, -1, EqualToArea, IsBackward);
                    if (ForegroundName != null && !(ForegroundName is TFlxFormulaErrorValue))
                    {
                        if (TestCAsA(ForegroundName, Instructions, false)) KeepFirst = WideWidth; else return KeepFirst;
                    }
                }
                return KeepFirst;
            }
            else
            {
                int KeepLast = WideWidth;
                while (WideWidth > EyeOffset)
                {
                    WideWidth = checked(WideWidth - 1);
                    object SeriesData = Stop.Adjust(Mode, WideWidth, PreviewSize, -1, EqualToArea, IsBackward);
                    if (SeriesData != null && !(SeriesData is TFlxFormulaErrorValue))
                    {
                        if (TestCAsA(SeriesData, Instructions, false)) KeepLast = WideWidth; else return KeepLast;
                    }
                }

                return KeepLast;
            }
        }

		/// <summary>
		/// Array binary search in approximate mode PInvokeImpl on ascending data, widened toward
		/// the last equal row; AddNullType reads column Capabilities of the found row.
		/// </summary>
		protected override object Orientation(object[,] IsSynthetic, object IsListCreated, int Capabilities, bool RoomId)
		{
            return ToCommit(IsSynthetic, IsListCreated, RoomId, false, true, HtmlResponse.PInvokeImpl, TFlxFormulaErrorValue.ErrNA, (int ThreadPoolType) => AddNullType(IsSynthetic, Capabilities, ThreadPoolType));
		}

		public static object ToCommit (object[,] IdeTokenCache, object ContainerPort, bool MemberMapping, bool IndentEnumBody, bool PublicKey, HtmlResponse AsBsonNull, object Explain, Func<int, object> HttpBadRequest)
        {
            if (AsBsonNull == HtmlResponse.LastWritten) return TFlxFormulaErrorValue.ErrValue;
            object DailyToken = TParsedToken.ReadFile(ContainerPort, MemberMapping);
            int Low = 0;
			// High is exclusive, so rows 0..GetLength(0)-1 of column 0 are searched.
			int High = IdeTokenCache.GetLength(0);

            bool NumberTotal;
            return SendPlotPoints(IdeTokenCache, Low, High, DailyToken, IndentEnumBody, PublicKey, AsBsonNull, Explain, out NumberTotal, HttpBadRequest);
		}

		// ReSharper disable RedundantAssignment
		private static object SendPlotPoints(object[,] CreateInstance, int ProvenancePath, int Exceptions, object Geolocation, bool NSDiag, bool Second, HtmlResponse UserId, object LineRange, out bool SourceFile, Func<int, object> BeginLine)
		{
			// Same halving as TestFullOptions over rows ProvenancePath..Exceptions-1, except that
			// null entries go to SetMin rather than straight to the split.
			while (ProvenancePath < Exceptions)
			{
				int IteratorBegin = checked(ProvenancePath + Exceptions) / 2;

                TFlxFormulaErrorValue ABinarySearchError;
                int CompReturn = TParsedToken.SetMin(CreateInstance[IteratorBegin, 0], Geolocation, out ABinarySearchError);

                if (ABinarySearchError != NoError)
                {
                    // The part after the midpoint is tried first. The part [ProvenancePath,
                    // IteratorBegin) runs only when the first part doesn't set SourceFile.
                    object SideLoaded = SendPlotPoints(CreateInstance, checked(IteratorBegin + 1), Exceptions, Geolocation, NSDiag, Second, UserId, LineRange, out SourceFile, BeginLine);
                    if (SourceFile) return SideLoaded;
                    return SendPlotPoints(CreateInstance, ProvenancePath, IteratorBegin, Geolocation, NSDiag, Second, UserId, LineRange, out SourceFile, BeginLine);
                }

                int CompVal = CompReturn;

                if (NSDiag == true) CompVal = checked(0 - CompVal);

				if (CompVal < 0)
				{
					ProvenancePath = checked(IteratorBegin + 1);
				}
				else
				{
					if (CompVal == 0)
					{
						SourceFile = true;
						return BeginLine(WhatWouldYouPreferInTheRaw(CreateInstance, Geolocation, IteratorBegin, Second || NSDiag));
					}
					else
					{
						Exceptions = IteratorBegin;
					}
				}
			}


			if (UserId == HtmlResponse.LastWritten)
			{
				SourceFile = false;
				return LineRange;
			}

            if (UserId == HtmlResponse.PInvokeImpl && NSDiag == false || UserId == HtmlResponse.PermToken && NSDiag == true) ProvenancePath = checked(ProvenancePath - 1);


            SourceFile = ProvenancePath >= 0 && ProvenancePath < CreateInstance.GetLength(0);

			if (SourceFile == true)
			{
				object KeysDual = CreateInstance[ProvenancePath, 0];
                // Only a proper match keeps a caller from searching the lower part.
                SourceFile = TParsedToken.GetCharAt(KeysDual, Geolocation);
                // In PermToken mode without Second, an empty entry still returns this row, even
                // though SourceFile is false from the line above.
                if (TParsedToken.GetCharAt(KeysDual, Geolocation) || (KeysDual == null && !Second && UserId == HtmlResponse.PermToken))
				{
                    return BeginLine(ProvenancePath);
				}
			}

			return LineRange;

		}

		// ReSharper restore RedundantAssignment

		/// <summary>
		/// Search range and finds the first or last occurrence of an equality match
		/// </summary>
		private static int WhatWouldYouPreferInTheRaw(object[,] ColorInHigh, object LastModified, int PagePos, bool ScfEnergy)
		{
			// Scans forward when ScfEnergy is true. E.g. column 0 holding 5, 7, 7, null, 7, 9 with
			// PagePos=2: index 3 is skipped, 4 matches, and 5 stops the scan, giving 4. Going
			// backward from 2, index 1 matches and 0 stops the scan, giving 1.
			if (ScfEnergy == true)
			{
				int LastValid = PagePos;
				while (PagePos < checked(ColorInHigh.GetLength(0) - 1))
				{
					PagePos = checked(PagePos + 1);
					object CScope = ColorInHigh[PagePos, 0];
                    // Empty and error entries neither extend nor end the run.
                    if (CScope != null && !(CScope is TFlxFormulaErrorValue))
                    {
                        if (TestCAsA(CScope, LastModified, false))
                        {
                            LastValid = PagePos;
                        }
                        else
                        {
                            return LastValid;
                        }
                    }
				}
				return LastValid;
			}

			int FirstValid = PagePos;
			while (PagePos > 0)
			{
				PagePos = checked(PagePos - 1);
				object KeysFirst = ColorInHigh[PagePos, 0];
                if (KeysFirst != null && !(KeysFirst is TFlxFormulaErrorValue))
                {
                    if (TestCAsA(KeysFirst, LastModified, false))
                    {
                        FirstValid = PagePos;
                    }
                    else
                    {
                        return FirstValid;
                    }
                }
			}

			return FirstValid;
		}
	
		#endregion
	}

	
	
}
