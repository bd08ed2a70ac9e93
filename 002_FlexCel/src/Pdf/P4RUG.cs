/*
 * Builds the tagging structure for a sheet exported to PDF, then produces a text character-to-code
 * map and extended graphics state objects. NullAstNode gathers cell content tags by row and free
 * content tags. It hands them to FirstClass, which may own a FakeRoute that groups rows into
 * tables. Ancestors must run before WriteRVA, because it fills the row lists and kid ranges that
 * WriteRVA emits. EventB turns its code mappings into bfchar and bfrange text. SortByWrapper
 * writes a named graphics state object, with an optional mask form.
 */
namespace FlexCel.Pdf
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Text;

    using FlexCel.Core;

    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    #endregion //Using Directives

	//Internal use only. May change without notice.
    internal class NullAstNode
	{
        /// <summary>
        /// Content tags that are not part of any table row; Ancestors gives them consecutive object
        /// ids after the cell tags.
        /// </summary>
        private readonly List<ShortConstant> OneTime = new List<ShortConstant>();
        /// <summary>
        /// Cell count per row, indexed by row minus IssueDate; rows with no cells keep a zero so
        /// indexes stay aligned.
        /// </summary>
        private readonly List<int> OuterJoined = new List<int>();
        /// <summary>
        /// Row of the first cell recorded; -1 until CreateForIL runs once.
        /// </summary>
        private int IssueDate = -1;
        /// <summary>
        /// Content id of the first cell; later cells must follow it with no gaps.
        /// </summary>
        private int WhereClause = -1;
        /// <summary>
        /// Number of cells recorded so far. It is also the offset of the next expected content id
        /// from WhereClause.
        /// </summary>
        private int EmailRow = 0;

	    internal void ParseAsset(int RemovePrefix, string Distance, ActionManager Headliner)
        {
            OneTime.Add(new ShortConstant(RemovePrefix, Distance, Headliner));
        }

        /// <summary>
        /// Records one cell at row InnerStream with content id AnyElement. Ids must arrive
        /// consecutively and no row may be below the first one. For example, calls (3,_,10),
        /// (3,_,11), (5,_,12) leave IssueDate 3, WhereClause 10 and OuterJoined [2,0,1].
        /// </summary>
        internal void CreateForIL(int InnerStream, int AddressFamily, int AnyElement)
        {
            // The first call fixes the base row and base content id that later calls are checked
            // against.
            if (EmailRow == 0)
            {
                WhereClause = AnyElement;
                IssueDate = InnerStream;
            }
            else
            {
                checked
                {
                    if (WhereClause + EmailRow != AnyElement) FlxMessages.ThrowException(FlxErr.ErrInternal);
                    if (InnerStream < IssueDate) FlxMessages.ThrowException(FlxErr.ErrInternal);
                }
            }
            EmailRow++;
            
            checked
            {
                // Grows the per-row list with zeros up to this row, so a jump from row 3 to row 5
                // adds an empty slot for row 4.
                for (int i = OuterJoined.Count; i <= InnerStream - IssueDate; i++) OuterJoined.Add(0);
                OuterJoined[InnerStream - IssueDate]++;
            }
        }

        /// <summary>
        /// Assigns object ids and writes content tags: first the cells, each under its row element,
        /// then the free tags, all under the sheet element. Afterwards the sheet records the range
        /// of free-tag ids as its own kids.
        /// </summary>
        internal void Ancestors(FirstClass RawDocument, IPdfPageTagger IsBuffering)
        {
            if (RawDocument.IsBase)
            {
                // Reserves one id per recorded cell. Cells take them in row order, which matches
                // content-id order because ids were checked to be consecutive.
                int vRatioId = IsBuffering.GetObjectIds(EmailRow);

                int k = 0;
                for (int j = 0; j < OuterJoined.Count; j++)
                {
                    // Tells the table which ids belong to row IssueDate+j. Empty rows are ignored
                    // by IsUriAllowable.
                    checked { RawDocument.IsUriAllowable(vRatioId + k, IssueDate + j, OuterJoined[j]); }
                    
                    for (int i = 0; i < OuterJoined[j]; i++)
                    {
                        checked
                        {
                            // The parent is the row element: first row id plus row minus one. With
                            // the example above and first row id 100, cells in row 3 go under 102
                            // and the row 5 cell goes under 104.
                            IsBuffering.AddContentTag(vRatioId + k, RawDocument.OpenTruncate() + IssueDate - 1 + j, WhereClause + k, "TD", null); k++;
                        }
                    }
                }
            }

            // The free tags take their own consecutive block of ids, even when there are none
            // (count zero).
            int id = IsBuffering.GetObjectIds(OneTime.Count);
            
            for (int i = 0; i < OneTime.Count; i++) 
            {
                checked
                {
                    IsBuffering.AddContentTag(id + i, RawDocument.RpElement, OneTime[i].InvalidInput, OneTime[i].Markdown, OneTime[i].FullProperty);
                }
            }
            
            RawDocument.ParseIf(new CV_PUBSYMFLAGS(id, OneTime.Count));
        }
    }

    //Internal use only. May change without notice.
    internal class FirstClass
    {                
        /// <summary>
        /// Struct element id of the sheet itself; used as the parent of free tags and as the id
        /// written by WriteRVA.
        /// </summary>
        public readonly int RpElement;
        private readonly FakeRoute ReplicaNumber;
        private readonly TSheetType MemorySet;
        
      
        /// <summary>
        /// Ranges of kid ids (start and count) added by ParseIf; emitted after the table ids in the
        /// sheet's kid list.
        /// </summary>
        public List<CV_PUBSYMFLAGS> AnyOperand = new List<CV_PUBSYMFLAGS>();
        /// <summary>
        /// A table part exists only when PaddingFactor is positive. Otherwise IsBase is false and
        /// cell tags are not written by NullAstNode.Ancestors.
        /// </summary>
        internal FirstClass(int Flushes, int PaddingFactor, int Shopping, int BeginLine, int SourceValue, bool LastExpr, TSheetType AllFoldings)
        {
			RpElement = Flushes;
            MemorySet = AllFoldings;
			if (PaddingFactor > 0) ReplicaNumber = new FakeRoute(PaddingFactor, Shopping, BeginLine, SourceValue, LastExpr);
        }
		
		internal void ParseIf(CV_PUBSYMFLAGS TraceOutput)
		{
		    AnyOperand.Add(TraceOutput);
		}

        /// <summary>
        /// Writes the table and row elements first when present, then the sheet element under
        /// EpochPosition with its kids and a name chosen from the sheet type.
        /// </summary>
        internal void WriteRVA(int EpochPosition, IPdfTagger IsInReplace)
        {
            if (ReplicaNumber != null) ReplicaNumber.EnumValue(RpElement, IsInReplace);
            
            IsInReplace.AddStructTag(RpElement, EpochPosition, AmIHealthyFork(), FSharpDocument(), null);
        }

        private string FSharpDocument()
        {
            switch (MemorySet)
            {
                case TSheetType.Chart: return "Chartsheet";
                case TSheetType.Dialog: return "Dialogsheet";
                case TSheetType.Macro: return "Macrosheet";
                default: return "Worksheet";
            }
        }

        /// <summary>
        /// Yields the sheet's kids lazily: every table id from AcceptName upward, then each id in
        /// each ParseIf range, in insertion order.
        /// </summary>
        private IEnumerable<int> AmIHealthyFork()
        {
            if (ReplicaNumber != null)
            {
                for (int j = 0; j < ReplicaNumber.OwningRuntime; j++)
                {
                    checked { yield return ReplicaNumber.AcceptName + j; }
                }
            }

            for (int j = 0; j < AnyOperand.Count; j++)
			{
                for (int i = 0; i < AnyOperand[j].MemoizedStats; i++)
                {
                    checked
                    {
                        yield return AnyOperand[j].XamlCodeBehind + i;
                    }
                }
			}
        }
        
        /// <summary>
        /// First row element id. Callers must check IsBase first, since ReplicaNumber is null
        /// without a table.
        /// </summary>
        internal int OpenTruncate()
        {
            checked { return ReplicaNumber.Creating; }
        }


        /// <summary>
        /// Forwards a row's cell-id range to the table. It does nothing for an empty row or when
        /// the sheet has no table.
        /// </summary>
        internal void IsUriAllowable(int SpaManiPedi, int TargetElement, int StatusLine)
        {            
            if (StatusLine == 0 || ReplicaNumber == null) return;

            ReplicaNumber.GetFieldIndex(SpaManiPedi, TargetElement, StatusLine);
        }

        public bool IsBase { get {return ReplicaNumber != null;}}
    }

    //Internal use only. May change without notice.
    internal class FakeRoute
    {
        /// <summary>
        /// First table element id; the tables use OwningRuntime consecutive ids from here.
        /// </summary>
        public readonly int AcceptName;
        public readonly int OwningRuntime;
        /// <summary>
        /// Maximum rows per table, from AddFormField.
        /// </summary>
        public readonly int Indentation;
		/// <summary>
		/// First row element id; row r (1-based) gets id Creating + r - 1.
		/// </summary>
		public readonly int Creating;

        /// <summary>
        /// One lazily created list of cell-id ranges per row, indexed by row minus one; its length
        /// fixes the row count.
        /// </summary>
        private readonly List<CV_PUBSYMFLAGS>[] TypeMode;
        public FakeRoute(int IsSized, int Department, int TenantName, int Annotations, bool RunTrotterStep)
        {
            checked
            {
                AcceptName = IsSized;
				OwningRuntime = Department;
				Creating = TenantName;
                TypeMode = new List<CV_PUBSYMFLAGS>[Annotations];
                Indentation = AddFormField(RunTrotterStep);
            }
        }

        /// <summary>
        /// Writes each row with TR under the table that holds it, then each table with Table under
        /// the sheet id StatusBarText. With Indentation 8000, row index 8500 goes under table
        /// AcceptName+1.
        /// </summary>
        internal void EnumValue(int StatusBarText, IPdfTagger RegisterMap)
        {
            int cellCount = WriteBytes();
            
            for (int i = 0; i < cellCount; i++)
            {
                checked { RegisterMap.AddStructTag(Creating + i, AcceptName + i / Indentation, CreateCache(i), "TR", null); }
            }

            for (int i = 0; i < OwningRuntime; i++)
            {
                // Each table lists only the row ids in its slice from GetSetting3.
                RegisterMap.AddStructTag(checked(AcceptName + i), StatusBarText, GetSetting3(cellCount, i), "Table", null);
            }
        }

        private int WriteBytes()
        {
            return TypeMode.Length;
        }


        /// <summary>
        /// Yields the cell ids of one row from its ranges; a row that never got cells yields
        /// nothing.
        /// </summary>
        private IEnumerable<int> CreateCache(int IsTrue)
        {
            List<CV_PUBSYMFLAGS> a = TypeMode[IsTrue];
            if (a == null)
                yield break;

            foreach (CV_PUBSYMFLAGS r in a)
            {
                for (int i = 0; i < r.MemoizedStats; i++)
                {
                    checked { yield return r.XamlCodeBehind + i; }
                }
            }
        }

        /// <summary>
        /// Returns the row ids for table IsDocumentType: rows from IsDocumentType*Indentation up to
        /// the next multiple, capped at the row count. With 20000 rows and 8000 per table, table 2
        /// gets rows 16000 to 19999.
        /// </summary>
        private IEnumerable<int> GetSetting3(int MailAddress, int IsDocumentType)
        {
            int colsPerIndent = checked((IsDocumentType + 1) * Indentation);
            if (colsPerIndent > MailAddress) colsPerIndent = MailAddress;

            for (int i = checked(IsDocumentType*Indentation); i < colsPerIndent; i++)
            {
                checked { yield return Creating + i; }
            }
        }

        /// <summary>
        /// Adds a cell-id range to row Scheduler. Rows are 1-based, so a row of 0 or above the row
        /// count throws.
        /// </summary>
        internal void GetFieldIndex(int ViewportHeight, int Scheduler, int LogOnMode)
        {
			if (TypeMode[checked(Scheduler - 1)] == null) TypeMode[checked(Scheduler - 1)] = new List<CV_PUBSYMFLAGS>();
            TypeMode[checked(Scheduler - 1)].Add(new CV_PUBSYMFLAGS(ViewportHeight, LogOnMode));
        }

        /// <summary>
        /// Rows per table: 8000 when the flag is set; otherwise int.MaxValue, which in practice
        /// puts every row in one table.
        /// </summary>
        internal static int AddFormField(bool KeyValue)
        {
            if (KeyValue) return 8000;
            return int.MaxValue;            
        }
    }
    
    //Internal use only. May change without notice.
    //Use instead of List<int> for better performance.
	internal class ThisIsNoJoke: List<int>
	{
		/// <summary>
		/// Copies the given collection into a new list, so sorting it does not touch the source.
		/// </summary>
		internal ThisIsNoJoke(ICollection<int> Reduce): base(Reduce)
		{
		}
	}

    //Internal use only. May change without notice.
    internal struct ImportFixture
    {
        /// <summary>
        /// First code point of the mapping.
        /// </summary>
        public readonly int SessionState;
        /// <summary>
        /// Further code points after SessionState, or null when the mapping is a single code point.
        /// </summary>
        public readonly int[] InsertOrMerge;

        public ImportFixture(int HasWarnings)
        {
            SessionState = HasWarnings;
            InsertOrMerge = null;
        }

        public ImportFixture(int SecretColumn, int[] DataSubtypeId)
        {
            SessionState = SecretColumn;
            InsertOrMerge = DataSubtypeId;
        }

        /// <summary>
        /// Total number of code points: 1 plus the extra ones.
        /// </summary>
        public int BottomFrames
        {
            get
            {
                if (InsertOrMerge == null) return 1;
                checked
                {
                    return 1 + InsertOrMerge.Length;
                }
            }
        }

        /// <summary>
        /// Index 0 returns SessionState; index n returns the n-th extra code point.
        /// </summary>
        internal int ScrollIntoView(int ExamplePrefix)
        {
            if (ExamplePrefix == 0) return SessionState;
            checked { return InsertOrMerge[ExamplePrefix - 1]; }
        }
    }

	//Keey index must be sorted in case there is repetition.
	//Internal use only. May change without notice.
	internal class EventB
	{
        /// <summary>
        /// Maps a character code to the code points it stands for.
        /// </summary>
        readonly Dictionary<int, ImportFixture> FIsAlias; 
		public EventB()
		{
			FIsAlias = new Dictionary<int, ImportFixture>();
		}

		/// <summary>
		/// Code 0 is always reset to map to 0. For any other code, the first mapping stored wins
		/// and later ones are ignored.
		/// </summary>
		public void BuildDialog(int ContentType, ImportFixture Bipart)
		{
			if (ContentType == 0) 
			{
				FIsAlias[0] = new ImportFixture(0); 
			}
			else
			{
				if (FIsAlias.ContainsKey(ContentType)) return;
			    FIsAlias[ContentType] = Bipart;
			}
		}
		
		[SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToUpper")]
		private static string TestFalseFalse(int IsArbiterOnly)
		{
			// Formats a value as uppercase hex of at least four digits in angle brackets, for
			// example 65 becomes "<0041>".
			return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", IsArbiterOnly);
		}

		/// <summary>
		/// Builds the map body from the sorted codes. Runs of consecutive codes become bfrange
		/// lines; lone codes become bfchar lines. An empty map gives an empty string.
		/// </summary>
		public string IntConst()
		{
			StringBuilder AsSingle = new StringBuilder();
			StringBuilder UnwrappingInfo = new StringBuilder();

			ThisIsNoJoke Merger = new ThisIsNoJoke(FIsAlias.Keys);
			Merger.Sort();

			if (Merger.Count > 0)
			{
				int beginrangesCount = 0;
                int beginbfcharCount = 0;

				checked
				{
					int vStart = Convert.ToInt32(Merger[0], CultureInfo.InvariantCulture);
					int vEnd = vStart;
					ImportFixture vBf = FIsAlias[vStart];
					bool IsHtml1 = true;


					// The loop goes one step past the last key, using a sentinel that never
					// extends the run, so the final run is always written.
					for (int i = 1; i <= Merger.Count; i++)
					{
					    int vCurrent = (i == Merger.Count) ? vEnd : Merger[i];
						ImportFixture vCurrentBf = i == Merger.Count ? new ImportFixture(0) : FIsAlias[vCurrent];

                        // True when the next code maps to exactly one code point above the
                        // previous one and neither low byte checked here is zero. Such a range can
                        // be written with only its first destination.
                        bool isSpecialUnicode = vCurrentBf.InsertOrMerge == null && vBf.InsertOrMerge == null
                            && vCurrentBf.SessionState == vBf.SessionState + 1 &&
                            ((vBf.SessionState & 0xFF) != 0) && ((vCurrent & 0xFF) != 0);

                        // Extends the run while codes are consecutive and do not start a new
                        // 256-code block. A still-incrementing run may also grow by
                        // non-incrementing codes while it spans fewer than three codes; after
                        // that, such a code closes it. For example, 41→A, 42→B, 43→C, 44→D, 45→x
                        // closes 41–44 as "<0041><0044><0041>".
                        if ((vEnd + 1 == vCurrent) && ((vCurrent & 0xFF) != 0) && (((!IsHtml1 || (vCurrent - vStart < 3)) | isSpecialUnicode)))
                        {
                            vEnd = vCurrent;
                            // Once a run stops incrementing, it stays in array form until it is
                            // closed.
                            if (IsHtml1) IsHtml1 = isSpecialUnicode;
                            vBf = vCurrentBf;
                            continue;
                        }

						if (vStart < vEnd)
						{
							UnwrappingInfo.Append(TestFalseFalse(vStart));
							UnwrappingInfo.Append(TestFalseFalse(vEnd));

						    // An incrementing range writes only the destination of its first code;
						    // otherwise every destination is listed in an array.
						    if (IsHtml1)
						        UnwrappingInfo.Append(TestFalseFalse(Route1(FIsAlias[vStart].SessionState)));
						    else
						    {
						        UnwrappingInfo.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
						        for (int j = vStart; j <= vEnd; j++)
						        {
						            UnwrappingInfo.Append(BeginWrite(FIsAlias[j]));
						        }
						        UnwrappingInfo.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
						    }
							UnwrappingInfo.Append('\n');
							beginrangesCount++;
						}
						else
						{
							AsSingle.Append(TestFalseFalse(vStart));
							AsSingle.Append(BeginWrite(FIsAlias[vStart]));
							AsSingle.Append('\n');
							beginbfcharCount++;
						}

						vEnd = vCurrent;
						vStart = vCurrent;
					    IsHtml1 = true;
						vBf = vCurrentBf;
					}
				}
				// Each section starts with its entry count and the begin token and ends with the
				// end token; bfchar comes before bfrange.
				string Template = string.Empty;

				if (beginbfcharCount > 0) Template += beginbfcharCount.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n" +
					AsSingle.ToString() + TPdfTokens.GetString(TPdfToken.endbfchar) + "\n";

				if (beginrangesCount > 0) Template += beginrangesCount.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" +
					UnwrappingInfo.ToString() + TPdfTokens.GetString(TPdfToken.endbfrange) + "\n";

				return Template;
			}
			return string.Empty;
		}


        /// <summary>
        /// Code points below 0x10000 pass through. Larger ones become a UTF-16 surrogate pair
        /// packed into one int, high unit in the upper 16 bits.
        /// </summary>
        private static int Route1(int Secondaries)
        {            
           if (Secondaries < 0x10000) return Secondaries;

           checked
           {
                Secondaries -= 0x10000;
           }
           // For 0x1F600: 0xF600 gives high 0xD83D and low 0xDE00. The shift is unchecked and goes
           // negative, and hex formatting then prints "D83DDE00".
           return ((0xD800 + Secondaries / 0x400) << 16) +  (0xDC00 + Secondaries % 0x400);

        }

        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToUpper")]
	    private static string BeginWrite(ImportFixture CountChanging)
	    {
	        // A mapping to several code points is written as one hex string holding each converted
	        // value in turn.
	        if (CountChanging.InsertOrMerge == null) return TestFalseFalse(Route1(CountChanging.SessionState));

            if (CountChanging.InsertOrMerge.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);

	        StringBuilder Result = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", Route1(CountChanging.SessionState)));
	        for (int i = 0; i < CountChanging.InsertOrMerge.Length; i++)
	        {
                Result.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", Route1(CountChanging.InsertOrMerge[i])));
	        }
            Result.Append('>');

	        return Result.ToString();
	    }

		/// <summary>
		/// Reports whether a code already has a mapping.
		/// </summary>
		internal bool SetTimeToLive(int UniversalTime)
		{
			return FIsAlias.ContainsKey(UniversalTime);
		}
	}

	//Internal use only. May change without notice.
    internal struct RefSym
    {
        /// <summary>
        /// Content written as the mask form's stream; null means the state has no mask.
        /// </summary>
        public readonly string Timestamps;
        /// <summary>
        /// Optional callback whose text is written inside the form's resources dictionary.
        /// </summary>
        public readonly Func<ModuleWriter, ActivityDay, string> BusyTimeout;

        public RefSym(string QnAServices, Func<ModuleWriter, ActivityDay, string> ModifierToken)
        {
            Timestamps = QnAServices;
            BusyTimeout = ModifierToken;
       }
    }

	//Internal use only. May change without notice.
	internal class SortByWrapper:IComparable
	{
		/// <summary>
		/// Index used to build the state's resource name in CallZone.
		/// </summary>
		private readonly int EcinfoSize;
		/// <summary>
		/// Object id of the state, assigned on the first AcceptJson call; 0 until then.
		/// </summary>
		private int LastLogFile;
        [ShouldBeReadOnly]
        private RefSym LastCallNum;
	    private readonly string Group;
	    private int UrlSuffix;

		/// <summary>
		/// Value scaled by 1/255 and written as the value of the Overwrite key.
		/// </summary>
		private readonly int Route;
		private readonly TPdfToken Overwrite;

        public SortByWrapper(int ViewData, int IgnoreFailures, TPdfToken Payload, RefSym SubNarf, string WasSuccessful)
        {
            EcinfoSize = ViewData;
            Route = IgnoreFailures;
			Overwrite = Payload;
			LastCallNum = SubNarf;
			Group = WasSuccessful;
		}


	    public void ShouldCheckMap(ModuleWriter LocalBinding)
		{
            // Writes the state's name followed by the operator token for setting it, for use in
            // page content.
            ListComparer.UpdateRelease(LocalBinding, CallZone + " " + TPdfTokens.GetString(TPdfToken.Commandgs));
		}

        /// <summary>
        /// Writes the name and a reference to the state object, reserving its id the first time so
        /// later calls share it.
        /// </summary>
        public void AcceptJson(ModuleWriter RoutePrefixUrl, ActivityDay TraceLevel)
        {
            ListComparer.GetStartOfRun(RoutePrefixUrl, CallZone + " ");
            if (LastLogFile <= 0)
            {
				LastLogFile = TraceLevel.Redefine();
            }
            LogRecordType.GetRedirect(RoutePrefixUrl, LastLogFile);
        }

	    public string CallZone
	    {
            get
            {
                return TPdfTokens.GetString(TPdfToken.GStatePrefix) + EcinfoSize.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Writes the state object under the id AcceptJson reserved. When Timestamps is set, it
        /// adds a mask dictionary that refers to a new form id, then writes that form.
        /// </summary>
        public void MakeUsingScope(ModuleWriter MatchCaseText, ActivityDay LastName)
        {
            // Relies on LastLogFile having been assigned by an earlier AcceptJson call.
            LogRecordType.InSearch1(LastName, MatchCaseText, LastLogFile);
            DefaultSource.Invert(MatchCaseText);
            DefaultSource.TestOneMinute(MatchCaseText, TPdfToken.TypeName, TPdfToken.ExtGStateName);
            DefaultSource.InitResolver(MatchCaseText, Overwrite, OtherDest.DoAsserts(Route / 255.0));

            if (LastCallNum.Timestamps != null)
            {
                UrlSuffix = LastName.Redefine();
                ListComparer.UpdateRelease(MatchCaseText, TPdfTokens.GetString(TPdfToken.SMaskName));
                DefaultSource.Invert(MatchCaseText);
                DefaultSource.TestOneMinute(MatchCaseText, TPdfToken.TypeName, TPdfToken.MaskName);
                DefaultSource.TestOneMinute(MatchCaseText, TPdfToken.SName, TPdfToken.LuminosityName);
                ListComparer.GetStartOfRun(MatchCaseText, TPdfTokens.GetString(TPdfToken.GName) + " ");
                LogRecordType.GetRedirect(MatchCaseText, UrlSuffix);
                DefaultSource.ProcessSend(MatchCaseText);
            }

            // Closes the state dictionary; the nested mask dictionary was closed above.
            DefaultSource.ProcessSend(MatchCaseText);
            LogRecordType.TestInt64RefId(MatchCaseText);
            
            if (LastCallNum.Timestamps != null)
            {
                TestSerializeB(MatchCaseText, LastName);
            }
        }

        /// <summary>
        /// Writes the form object: its dictionary with length, type, subtype, Group as bounding
        /// box, group settings and optional resources, then Timestamps as stream data.
        /// </summary>
        public void TestSerializeB(ModuleWriter GoBackToStart, ActivityDay IsDead)
	    {
            LogRecordType.InSearch1(IsDead, GoBackToStart, UrlSuffix);
            DefaultSource.Invert(GoBackToStart);

            // The length is the string's character count.
            DefaultSource.CloneAndSet(GoBackToStart, TPdfToken.LengthName, LastCallNum.Timestamps.Length);
            DefaultSource.TestOneMinute(GoBackToStart, TPdfToken.TypeName, TPdfToken.XObjectName);
            DefaultSource.TestOneMinute(GoBackToStart, TPdfToken.SubtypeName, TPdfToken.FormName);
            DefaultSource.InitResolver(GoBackToStart, TPdfToken.BBoxName, Group);
            ListComparer.UpdateRelease(GoBackToStart, TPdfTokens.GetString(TPdfToken.GroupName));
            DefaultSource.Invert(GoBackToStart);
            DefaultSource.TestOneMinute(GoBackToStart, TPdfToken.CSName, TPdfToken.DeviceGrayName);
            DefaultSource.TestOneMinute(GoBackToStart, TPdfToken.SName, TPdfToken.TransparencyName);
            DefaultSource.ProcessSend(GoBackToStart);

            if (LastCallNum.BusyTimeout != null)
            {
                ListComparer.UpdateRelease(GoBackToStart, TPdfTokens.GetString(TPdfToken.ResourcesName));
                DefaultSource.Invert(GoBackToStart);

                // The callback gets the writer and the id source, so it can emit its own
                // references.
                ListComparer.GetStartOfRun(GoBackToStart, LastCallNum.BusyTimeout(GoBackToStart, IsDead));
                DefaultSource.ProcessSend(GoBackToStart);
            }

            DefaultSource.ProcessSend(GoBackToStart);
            CheckIdWindow.LastSearch2(GoBackToStart);
            ListComparer.GetStartOfRun(GoBackToStart, LastCallNum.Timestamps);
			CheckIdWindow.CreateView(GoBackToStart); 
            LogRecordType.TestInt64RefId(GoBackToStart);
	    }

	    /// <summary>
	    /// Orders by alpha, then the token, then the mask content and bounding box strings compared ordinally. Any
	    /// other object sorts after this one, and the group bytes and object ids do not take part
	    /// in the order.
	    /// </summary>
	    public int CompareTo(object BodyEnd)
		{
			SortByWrapper MapTrait = BodyEnd as SortByWrapper;
			
			if (MapTrait == null) return -1;

			int comp = Route.CompareTo(MapTrait.Route);
			if (comp != 0) return comp;

			comp = ((int)Overwrite).CompareTo((int)MapTrait.Overwrite);
			if (comp != 0) return comp;

			comp = string.Compare(LastCallNum.Timestamps, MapTrait.LastCallNum.Timestamps, StringComparison.Ordinal);
			if (comp != 0) return comp;
			comp = string.Compare(Group, MapTrait.Group, StringComparison.Ordinal);
			if (comp != 0) return comp;

			return 0;
		}
    }

	//Internal use only. May change without notice.
	internal struct FileAsset
	{
		public string[] ChildModels;
	    public int ParentBundle;

		public FileAsset(string[] LabelToken, int Devices)
		{
			ChildModels = LabelToken;
		    ParentBundle = Devices;
		}

        /// <summary>
        /// Maps flag bits to a style: 0x40000 adds Bold and 0x40 adds Italic, so 0x40040 gives Bold
        /// and Italic and 0 gives Regular.
        /// </summary>
        internal static TUIFontStyle TryRequireSsl(int OffsetLayer)
        {
            TUIFontStyle result = TUIFontStyle.Regular;
            if ((OffsetLayer & 0x40000) != 0) result |= TUIFontStyle.Bold;
            if ((OffsetLayer & 0x40) != 0) result |= TUIFontStyle.Italic;

            return result;
        }
	}

	//Internal use only. May change without notice.
	internal class TrustLevel : IComparable
	{
		internal int	VerBuild;
		internal int	PlatformTags;

		internal TrustLevel(int SwitchToken, int DocType)
		{
			VerBuild = SwitchToken;
			PlatformTags = DocType;
		}

		/// <summary>
		/// Orders only by VerBuild. Any other object, including null, makes this one sort first.
		/// </summary>
		public int CompareTo(object ByKeyword)
		{
			TrustLevel DoEcho = ByKeyword as TrustLevel;
			if (DoEcho == null) return -1;

			return VerBuild.CompareTo(DoEcho.VerBuild);
		}
	}

	//Internal use only. May change without notice.

    internal class PolicyResponse : IComparable
    {
        internal UInt32 Unwrappers;
        internal UInt32 LogEnabled;
        internal UInt32 MessageTypes;
        internal UInt32 Comments;
        internal UInt32 Inspector;

        internal PolicyResponse(UInt32 BufferState, UInt32 Passwd, UInt32 Counts, UInt32 DoFlowAnalysis, UInt32 RotationY)
        {
            Unwrappers = BufferState; LogEnabled = Passwd; MessageTypes = Counts; Comments = DoFlowAnalysis; Inspector = RotationY;
        }

        /// <summary>
        /// Orders only by LogEnabled; the other four fields do not affect the order. A
        /// non-PolicyResponse gives -1.
        /// </summary>
        public int CompareTo(object MasterColumn)
        {
            PolicyResponse sub = MasterColumn as PolicyResponse;
            if (sub == null) return -1;

            return (LogEnabled).CompareTo(sub.LogEnabled);
        }
    }

    //Internal use only. May change without notice.
    sealed class UserModel : List<PolicyResponse>
    {
        public UserModel()
        {
        }
    }
}
