/*
 * Finds a value in the first column of a cell range or array and returns a cell from a chosen
 * column of the matching row. Overridden entry points pick either a linear scan (TestDivide for
 * cells, Equality4 for arrays) or a binary search (PutBlockImpl with GivenBundle for cells,
 * AddJobListener with GetImage for arrays). Each search hands the row it found to a delegate,
 * which reads the result column through RecognizeAsync or FindBy. The linear cell scan also reads
 * and fills ExcelFile.Identifier, a per-file cache, when it is set. The ChannelID mode decides how
 * exact and near matches are accepted, and every path returns a caller-given default, ErrNA from
 * the overrides, when nothing is found.
 */
using System;


namespace FlexCel.Core
{
	internal class Accent : ClassWithTitle
	{
		/// <summary>
		/// Marks "no error" for the out value of NotFound.ReplaceNumber. Any other value sends the
		/// binary searches down their error branch.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		#region Constructors
		internal Accent(int Int64N, OAuthProvider OhlohUser, TrampolineSym Hamiltonian): base(Int64N, OhlohUser, Hamiltonian)
        {	
		}
		#endregion

        /// <summary>
        /// Reads the result cell on the found row, PersistNull, at 1-based column offset IncludeMdc
        /// from the range's first column OldReference. For example, with columns 2..4, offset 3
        /// reads column 4, and offset 4 gives 5 &gt; 4, so it returns ErrRef.
        /// </summary>
        static private object RecognizeAsync(ExcelFile ActiveElements, int RoutePrefixUrl, int OldReference, int ServiceTypes, int IncludeMdc, TEvalState InKeyword, CodeTimer GitRepoRoot,
            int PersistNull)
        {
            // The checked blocks throw OverflowException instead of wrapping when row or column
            // sums overflow int.
            checked
            {
                if (OldReference + IncludeMdc - 1 > ServiceTypes) return TFlxFormulaErrorValue.ErrRef;
                return ActiveElements.Adjust(RoutePrefixUrl, PersistNull, OldReference + IncludeMdc - 1, -1, InKeyword, GitRepoRoot);
            }
        }

		/// <summary>
		/// This function is used to extract the value of an array.
		/// </summary>
		public static object FindBy(object[,] EndRegex, int Predecessors, int GotoToken)
		{
			checked
			{
				// Predecessors is a 1-based column index. For a 3-column array, index 4 (3 >= 3)
				// and index 0 (-1 < 0) both give ErrRef. GotoToken is the 0-based row.
				if (Predecessors - 1 >= EndRegex.GetLength(1) || Predecessors - 1 < 0) return TFlxFormulaErrorValue.ErrRef;
				return EndRegex[GotoToken, Predecessors - 1];
			}
		}

        /// <summary>
        /// Runs a forward, exact-mode linear scan over the sheet range and reads the requested
        /// column from whichever row matches.
        /// </summary>
        protected override object GetBounds(ExcelFile Layers, int Journal, int FormsService, int Fullscreen, int Locals, int InvertedList, object NumPages, int ClientType, TEvalState IsFriend, CodeTimer IsCancel)
        {
            return TestDivide(Layers, Journal, FormsService, Fullscreen, Locals, InvertedList, NumPages,
                IsFriend, IsCancel,
                false, ChannelID.IsInitialized, TFlxFormulaErrorValue.ErrNA, delegate(int WatermarkText)
                {
                    return RecognizeAsync(Layers, Journal, Fullscreen, InvertedList, ClientType, IsFriend, IsCancel, WatermarkText);
                });
        }

        /// <summary>
        /// Does a linear search for AsDateTime down column HasWidget of rows
        /// TypeExpression..HttpService. Uppercase scans bottom-up. A matching row is passed to
        /// StartTimeUtc. In the TextContent and TrackingList modes, the best near match found by
        /// NewCombGuid is used when there is no exact hit. Otherwise AmountChanged is returned.
        /// </summary>
        public static object TestDivide(ExcelFile TrackingCommit, int ItemLayouts, int TypeExpression, int HasWidget, int HttpService, int ReferenceList, object AsDateTime, TEvalState NumberOfFiles,
            CodeTimer Create, bool Uppercase, ChannelID EncodedMacKey, object AmountChanged, Func<int, object> StartTimeUtc)
        {
            // Normalises the lookup value with the file's 1904 date setting, so it compares in the
            // same form as each cell, which is passed through BeforeSelf the same way.
            object RetVal = NotFound.BeforeSelf(AsDateTime, TrackingCommit.OptionsDates1904);

            int MaxRow = 0;
            int MaxCol = 0;
            // Adjusts the range corners by ref, so every later use of the row and column bounds
            // sees the adjusted values.
            NotFound.TheActionName(ref MaxRow, ref MaxCol, ref TypeExpression, ref HasWidget, ref HttpService, ref ReferenceList);
            bool NeedsValue = EncodedMacKey == ChannelID.TextContent || EncodedMacKey == ChannelID.TrackingList;

            int Index;
            if (TrackingCommit.Identifier != null)
            {
                // A cache hit ends the search at once, with no sheet reads.
                if (TrackingCommit.Identifier.SwapPoints(ItemLayouts, TypeExpression, HasWidget, HttpService, ReferenceList, RetVal, Uppercase, out Index)) return StartTimeUtc(Index);
            }

            if (NeedsValue && TrackingCommit.Identifier != null)
            {
                TrackingCommit.Identifier.CheckedRead(ItemLayouts, TypeExpression, HasWidget, HttpService, ReferenceList, Uppercase);
            }

            checked
            {
                // Stops at one row past the used rows instead of walking a huge range. For range
                // 10..20 on a sheet with 5 rows, min(20, 6) gives 6, which is then raised to 10,
                // so row 10 is read once.
                int LastRow = System.Math.Min(HttpService, TrackingCommit.GetRowCount(ItemLayouts) + 1);
                if (LastRow < TypeExpression) LastRow = TypeExpression;

                int iniRow = TypeExpression;
                int MaxDifficulty = TypeExpression;

                object MatchVal = null;
                int MatchPos = -1;

                // When the cache already holds rows up to MaxDifficulty, the scan resumes after
                // them instead of rereading from the first row.
                if (TrackingCommit.Identifier != null && InvokeCancel(EncodedMacKey, RetVal))
                {
                    MaxDifficulty = TrackingCommit.Identifier.AppDomainTypes(ItemLayouts, TypeExpression, HasWidget, HttpService, ReferenceList, Uppercase, TypeExpression - 1);
                    iniRow = MaxDifficulty + 1;

                    // Seeds the best near match from the cache, so the rows skipped above still
                    // count toward the approximate result.
                    if (EncodedMacKey == ChannelID.TextContent) MatchVal = TrackingCommit.Identifier.UnpackTask(ItemLayouts, TypeExpression, HasWidget, HttpService, ReferenceList, Uppercase, RetVal, true, out MatchPos);
                    else if (EncodedMacKey == ChannelID.TrackingList) MatchVal = TrackingCommit.Identifier.UnpackTask(ItemLayouts, TypeExpression, HasWidget, HttpService, ReferenceList, Uppercase, RetVal, false, out MatchPos);
                }

                for (int Row = iniRow; Row <= LastRow; Row++)
                {
                    // Mirrors the row for a bottom-up scan. With rows 1..5, Row 1 reads row 5 and
                    // Row 5 reads row 1.
                    int RealRow = Uppercase? TypeExpression + LastRow - Row : Row;

                    object curVal = NotFound.BeforeSelf(TrackingCommit.Adjust(ItemLayouts, RealRow, HasWidget, -1, NumberOfFiles, Create), TrackingCommit.OptionsDates1904);
                    // Only rows past the cached part are added, so the cache is not fed the same
                    // row twice.
                    if (TrackingCommit.Identifier != null && Row > MaxDifficulty)
                    {
                        TrackingCommit.Identifier.Typical(ItemLayouts, TypeExpression, HasWidget, HttpService, ReferenceList, Uppercase, RealRow, curVal, Row, NeedsValue);
                    }

                    // The third argument is true only in IsInitialized mode and tells
                    // TestBsonArray to require an exact match.
                    if (TestBsonArray(curVal, RetVal, EncodedMacKey == ChannelID.IsInitialized)) return StartTimeUtc(RealRow);

                    // Keeps the best non-exact candidate and its row in MatchVal and MatchPos,
                    // which the cache seed above may already have set.
                    MatchVal = NewCombGuid(EncodedMacKey, MatchVal, curVal, RetVal, ref MatchPos, RealRow);
                }
                // CurrentList mode also records candidates, but only TextContent and TrackingList
                // turn a near match into a result.
                if (MatchPos != -1)
                {
                    if (EncodedMacKey == ChannelID.TextContent || EncodedMacKey == ChannelID.TrackingList) return StartTimeUtc(MatchPos);
                }
            }
            return AmountChanged;
        }

		/// <summary>
		/// Decides whether the cache resume path may be used. Exact mode qualifies only when
		/// ShouldBeNull rejects the value. The three approximate modes always qualify, and every
		/// other mode never does.
		/// </summary>
		private static bool InvokeCancel (ChannelID Capabilities, object RequiredList)
		{
			switch (Capabilities)
			{
				case ChannelID.IsInitialized:
					return !ShouldBeNull(RequiredList);

				case ChannelID.TextContent:
				case ChannelID.CurrentList:
				case ChannelID.TrackingList:
					return true;

				default: return false;
			}
		}

		/// <summary>
		/// Any non-string value reaches GetRunLength as null.
		/// </summary>
		private static bool ShouldBeNull(object IsMultiline)
		{
			return NotFound.GetRunLength(IsMultiline as string);
		}

		/// <summary>
		/// Runs an exact forward linear scan over an array's first column and reads the result
		/// column with FindBy.
		/// </summary>
		protected override object EmitCode(object[,] Poweroutput, object CompareTo, int BytesSent, bool ChangeSets)
		{
			return Equality4(Poweroutput, CompareTo, ChangeSets, false,	ChannelID.IsInitialized, TFlxFormulaErrorValue.ErrNA, delegate(int WatermarkText){return FindBy(Poweroutput, BytesSent, WatermarkText);});

		}

		/// <summary>
		/// Works like TestDivide but on an in-memory array, without cache or range clamping. Rows
		/// are 0-based and read from column 0, and Success reverses the order.
		/// </summary>
		public static object Equality4 (object[,] Immediate, object NumParams, bool IntProperty2, bool Success, ChannelID CacheFilename, object ImportPaths, Func<int, object> HttpPort)
		{
			object RetVal = NotFound.BeforeSelf(NumParams, IntProperty2);

			checked
			{
				int Rows = Immediate.GetLength(0);

				object MatchVal = null;
				int MatchPos = -1;

				for (int iRow = 0; iRow < Rows; iRow++)
				{
					// With 4 rows in reverse, iRow 0..3 visits rows 3, 2, 1, 0.
					int Row = Success? Rows - 1 - iRow: iRow;
					object val = NotFound.BeforeSelf(Immediate[Row, 0], IntProperty2);
					
					if (TestBsonArray (val, RetVal, CacheFilename == ChannelID.IsInitialized)) return HttpPort(Row);
					
					MatchVal = NewCombGuid (CacheFilename, MatchVal, val, RetVal, ref MatchPos, Row);
				}

				if (MatchPos != -1)
				{
					if (CacheFilename == ChannelID.TextContent || CacheFilename == ChannelID.TrackingList) return HttpPort(MatchPos);
				}
			}

			return ImportPaths;
		}

		/// <summary>
		/// Runs a binary search in TrackingList mode over ascending data, with HRefType set so
		/// equal runs resolve to their last row.
		/// </summary>
		protected override object DoMaxima(ExcelFile RestCMD, int AccessToken, int TheItems, int KnownKeys, int EventTypes, int ReadSymbols, object IsDefType, int FieldType, TEvalState Arguments, CodeTimer TableEndpoint)
		{
            return PutBlockImpl(RestCMD, AccessToken, TheItems, KnownKeys, EventTypes, ReadSymbols, IsDefType, Arguments, TableEndpoint, false, true, ChannelID.TrackingList, TFlxFormulaErrorValue.ErrNA, delegate(int ExecuteId)
            {
                return RecognizeAsync(RestCMD, AccessToken, KnownKeys, ReadSymbols, FieldType, Arguments, TableEndpoint, ExecuteId);
            });
		}

        public static object PutBlockImpl(ExcelFile KindName, int Partitions, int Content, int ThreadPoolSize, int IsConfirmed, int HasConstraints, object Maximize, TEvalState CurrentType,
            CodeTimer PadCharacter, bool CurrentPC, bool HRefType, ChannelID IsUnreachable, object FieldCount, Func<int, object> RawJson)
		{

			// Exact mode is not served by the binary search and yields ErrValue.
			if (IsUnreachable == ChannelID.IsInitialized) return TFlxFormulaErrorValue.ErrValue;


            object LookupValue = NotFound.BeforeSelf(Maximize, KindName.OptionsDates1904);

            int wsRow = 0;
            int wsCol = 0;
            NotFound.TheActionName(ref wsRow, ref wsCol, ref Content, ref ThreadPoolSize, ref IsConfirmed, ref HasConstraints);

			bool Found;
            // Content and IsConfirmed go in twice. The first pair shrinks as GivenBundle recurses,
            // and the trailing pair stays the outer range for GetUsingScope and the final bound
            // check.
            return GivenBundle(KindName, Partitions, Content, ThreadPoolSize, IsConfirmed, HasConstraints, LookupValue, CurrentType, PadCharacter, CurrentPC,
                HRefType, IsUnreachable, FieldCount, out Found, RawJson, Content, IsConfirmed);
		}

		/// <summary>
		/// Runs a binary search over rows TargetFolder..IsProtected, using the offsets low and num
		/// from the first row. ArrayItemCount treats the data as descending. A cell that cannot be
		/// compared splits the search into two recursive halves, and Parameters tells the caller
		/// whether a result was found.
		/// </summary>
		private static object GivenBundle(ExcelFile IsInt32, int ReadEmailIndex, int TargetFolder, int InnerBehavior, int IsProtected, int PressAnyKey, object AutoFlush, TEvalState DeviceType, CodeTimer CursorIds,
            bool ArrayItemCount, bool PageBytes, ChannelID IsZero, object NamespaceName, out bool Parameters, Func <int, object> DownloadPath, int SeatType, int EndRegexType)
		{
			checked
			{
				int len = IsProtected - TargetFolder + 1;
				int low = 0;
				int num = len;
				while (low < num)
				{
					int Middle = (low + num) / 2;
					object curVal = IsInt32.Adjust(ReadEmailIndex, TargetFolder + Middle, InnerBehavior, -1, DeviceType, CursorIds);

					// A null cell leaves error at ErrNA rather than NoError, so empty cells also
					// take the split branch below.
					TFlxFormulaErrorValue error = TFlxFormulaErrorValue.ErrNA;
					int comp = curVal == null? 0 : NotFound.ReplaceNumber(NotFound.BeforeSelf(curVal, IsInt32.OptionsDates1904), AutoFlush, out error);
					if (error != NoError)
					{
						// The upper half is searched first. The lower half, which stops just
						// before Middle, is tried only if the upper half reports nothing found.
						object element = GivenBundle(IsInt32, ReadEmailIndex, TargetFolder + Middle + 1, InnerBehavior, IsProtected, PressAnyKey, AutoFlush, DeviceType, CursorIds, ArrayItemCount, PageBytes, IsZero, NamespaceName, out Parameters, DownloadPath, SeatType, EndRegexType);
						if (Parameters) return element;

						return GivenBundle(IsInt32, ReadEmailIndex, TargetFolder, InnerBehavior, TargetFolder + Middle - 1, PressAnyKey, AutoFlush, DeviceType, CursorIds, ArrayItemCount, PageBytes, IsZero, NamespaceName, out Parameters, DownloadPath, SeatType, EndRegexType);
					}

					int BoolAND = comp;
					// Negating the comparison lets the same left/right steps work on descending
					// data.
					if (ArrayItemCount)	BoolAND = 0 - BoolAND;

					if (BoolAND < 0)
					{
						low = Middle + 1;
					}
					else if (BoolAND == 0)
					{
						Parameters = true;
						// Moves from the hit to the last or first equal row before reading,
						// depending on the sort and direction flags.
						return DownloadPath(GetUsingScope(AutoFlush, IsInt32, ReadEmailIndex, SeatType, EndRegexType, InnerBehavior, TargetFolder + Middle, PageBytes || ArrayItemCount, DeviceType, CursorIds));
					}
					else
						num = Middle;
				}
				if (IsZero == ChannelID.CurrentList)
				{
					Parameters = false;
					return NamespaceName;
				}

				// After the loop, low is the insertion point. Ascending [1,3,5] with lookup 4 ends
				// at low 2, and the decrement selects 3, the largest value not above 4. Descending
				// [5,3,1] with TextContent selects 5, the smallest value not below 4.
				if (IsZero == ChannelID.TrackingList && !ArrayItemCount || IsZero == ChannelID.TextContent && ArrayItemCount) low--;

				// Checked against the outer end row, not IsProtected, which may have shrunk during
				// recursion.
				Parameters = low >= 0 && TargetFolder + low <= EndRegexType;
                if (Parameters)
                {
                    object curVal = IsInt32.Adjust(ReadEmailIndex, TargetFolder + low, InnerBehavior, -1, DeviceType, CursorIds);
                    if (NotFound.AsFound(curVal, AutoFlush)) return DownloadPath(TargetFolder + low);
                    // In TextContent mode without PageBytes, an empty cell at the chosen position
                    // is accepted as the result.
                    if (curVal == null && !PageBytes && IsZero == ChannelID.TextContent) return DownloadPath(TargetFolder + low);
                }
				return NamespaceName;
			}
		}

        /// <summary>
        /// Starting from an equal hit at MailService, walks forward to NestedSource or back to
        /// NumberToReturn. It returns the farthest row that still matches Placement and stops at
        /// the first cell that differs. For example, hits in rows 7, 8 and 9 with row 8 found
        /// forward give row 9.
        /// </summary>
        private static int GetUsingScope(object Placement, ExcelFile PublicProperty, int VisualLines, int NumberToReturn, int NestedSource, int MessageVersion, int MailService, bool ContentPreview,
            TEvalState Concierge, CodeTimer AllSchedulers)
        {
            checked
            {
                if (ContentPreview)
                {
                    int Temp = MailService;
                    while (MailService < NestedSource)
                    {
                        MailService++;
                        object curVal = PublicProperty.Adjust(VisualLines, MailService, MessageVersion, -1, Concierge, AllSchedulers);
                        // Empty and error cells are stepped over without ending the run.
                        if (curVal == null || curVal is TFlxFormulaErrorValue) continue;
                        if (!TestBsonArray(curVal, Placement, false)) return Temp;
                        Temp = MailService;
                    }
                    return Temp;
                }
                else
                {
                    int Temp = MailService;
                    while (MailService > NumberToReturn)
                    {
                        MailService--;
                        object curVal = PublicProperty.Adjust(VisualLines, MailService, MessageVersion, -1, Concierge, AllSchedulers);
                        if (curVal == null || curVal is TFlxFormulaErrorValue) continue;
                        if (!TestBsonArray(curVal, Placement, false)) return Temp;
                        Temp = MailService;
                    }
                    return Temp;
                }
            }
        }

        /// <summary>
        /// Runs an ascending binary search in TrackingList mode on an array, reading the result
        /// column with FindBy.
        /// </summary>
        protected override object ObtainLock(object[,] ChildProperty, object InnerValidator, int Headers, bool RotateCW)
        {
            return AddJobListener(ChildProperty, InnerValidator, RotateCW, false, true, ChannelID.TrackingList, TFlxFormulaErrorValue.ErrNA, delegate(int ExecuteId)
            {
                return FindBy(ChildProperty, Headers, ExecuteId);
            });
        }

        public static object AddJobListener(object[,] GoToFileReturn, object IsErrorEnabled, bool RightOperand, bool FillSelection, bool ThisName, ChannelID OptionalValue, object AllFolders, Func<int, object> LanguageVendor)
        {
            if (OptionalValue == ChannelID.IsInitialized) return TFlxFormulaErrorValue.ErrValue;

            object LookupValue = NotFound.BeforeSelf(IsErrorEnabled, RightOperand);
            bool Found;
            // Searches the half-open row range [0, row count).
            return GetImage (GoToFileReturn, 0, GoToFileReturn.GetLength(0), LookupValue, FillSelection, ThisName, OptionalValue, AllFolders, out Found, LanguageVendor);
        }

        /// <summary>
        /// Array counterpart of GivenBundle, using the half-open bounds [ListStore, SettingName).
        /// AdminDistrict2 reports success to recursive callers.
        /// </summary>
        private static object GetImage(object[,] Strict, int ListStore, int SettingName, object PreviousUrl, bool HasOverrides, bool CompileUnits, ChannelID LeaseDuration, object AppDomains, out bool AdminDistrict2, Func<int, object> NavPage3)
        {
            checked
            {
                while (ListStore < SettingName)
                {
                    int Middle = (ListStore + SettingName) / 2;

                    TFlxFormulaErrorValue error;
                    // Array elements are compared as stored, without the BeforeSelf normalisation
                    // used for sheet cells.
                    int comp = NotFound.ReplaceNumber(Strict[Middle, 0], PreviousUrl, out error);

                    if (error != NoError)
                    {
                        object element = GetImage(Strict, Middle + 1, SettingName, PreviousUrl, HasOverrides, CompileUnits, LeaseDuration, AppDomains, out AdminDistrict2, NavPage3);
                        if (AdminDistrict2) return element;

                        // With half-open bounds, passing Middle as the end already excludes
                        // Middle.
                        return GetImage(Strict, ListStore, Middle, PreviousUrl, HasOverrides, CompileUnits, LeaseDuration, AppDomains, out AdminDistrict2, NavPage3);
                    }

                    int BoolAND = comp;
                    if (HasOverrides) BoolAND = 0 - BoolAND;

                    if (BoolAND < 0) ListStore = Middle + 1;
                    else if (BoolAND == 0)
                    {
                        AdminDistrict2 = true;
                        return NavPage3(GetNextChunk(Strict, PreviousUrl, Middle, CompileUnits || HasOverrides));
                    }
                    else
                        SettingName = Middle;
                }
                if (LeaseDuration == ChannelID.CurrentList)
                {
                    AdminDistrict2 = false;
                    return AppDomains;
                }

                // Moves to the element before the insertion point. This picks the largest value
                // not above the lookup when ascending, or the smallest not below it when
                // descending.
                if (LeaseDuration == ChannelID.TrackingList && !HasOverrides || LeaseDuration == ChannelID.TextContent && HasOverrides) ListStore--;

                AdminDistrict2 = ListStore >= 0 && ListStore < Strict.GetLength(0);
                if (AdminDistrict2)
                {
                    object curVal = Strict[ListStore, 0];
                    // Only a proper match keeps a caller from searching the part below Middle.
                    AdminDistrict2 = NotFound.AsFound(curVal, PreviousUrl);
                    if (NotFound.AsFound(curVal, PreviousUrl)) return NavPage3(ListStore);
                    if (curVal == null && !CompileUnits && LeaseDuration == ChannelID.TextContent) return NavPage3(ListStore);
                }
                return AppDomains;
            }
        }

        /// <summary>
        /// Array counterpart of GetUsingScope, bounded by the whole array (0 to length - 1) rather
        /// than a sub-range. From ClientId, it returns the farthest index in a run of equal values,
        /// skipping nulls and errors.
        /// </summary>
        private static int GetNextChunk(object[,] TestCollection, object DateTime1, int ClientId, bool CssResponse)
        {
            checked
            {
                if (CssResponse)
                {
                    int Temp = ClientId;
                    while (ClientId < TestCollection.GetLength(0) - 1)
                    {
                        ClientId++;
                        object val = TestCollection[ClientId, 0];
                        if (val == null || val is TFlxFormulaErrorValue) continue;
                        if (!TestBsonArray(val, DateTime1, false)) return Temp;
                        Temp = ClientId;
                    }
                    return Temp;
                }
                else
                {
                    int Temp = ClientId;
                    while (ClientId > 0)
                    {
                        ClientId--;
                        object val = TestCollection[ClientId, 0];
                        if (val == null || val is TFlxFormulaErrorValue) continue;
                        if (!TestBsonArray(val, DateTime1, false)) return Temp;
                        Temp = ClientId;
                    }
                    return Temp;
                }
            }
        }
    }
}
