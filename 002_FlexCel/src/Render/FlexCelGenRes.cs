/*
 * Holds the state and lookup tables that an HTML and CSS export of a worksheet uses while it
 * renders. MvxBinding bundles them for one export: it builds fresh lists and a hyperlink map,
 * takes caller-supplied CSS information, a font event and a color, and reuses the CSS
 * information's format cache. TraceLogger records which cells start hyperlinks and which cells or
 * defined names are link targets, so those targets can be found again by key. CleanupExpired turns
 * cell formats into shared class indices, comparing only the attributes that AuthController
 * checks. IsNotPartial and SocketArgsPool keep multi-cell rectangles merged per index, so the full
 * rectangle covering any cell can be looked up.
 */
using System.Resources;
using System.Globalization;
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Per-export context. Its collections are created by the constructor, except Cattrs and
    /// StateVariables, which the constructor leaves null.
    /// </summary>
    class MvxBinding
    {
        internal HexFixture InlineSwitch;
        internal TokenReader ConfirmUpdate;
		internal TraceLogger Discard;
		internal ImageWriter AllLayouts;
        [Borrower]
        internal CleanupExpired GetCount;
		internal TCssInformation Lighten;
        [Borrower]
		internal TSheetSelector RemovedRe;
        internal IHtmlFontEvent CopyId;
        internal TUIColor NegativeTab;
		internal SourceBar ValidPassword;
        internal BoxedCast ToggleButton;
		internal IsNotPartial Cattrs;
        internal LeafDimVar StateVariables;

        public MvxBinding(TCssInformation OriginalName, TSheetSelector HasCookies, IHtmlFontEvent ValuePlusOne, TUIColor SymMethod)
        {
            RemovedRe = HasCookies;
            InlineSwitch = new HexFixture();
    		ToggleButton = new BoxedCast();
    		ConfirmUpdate = new TokenReader();
    		Discard = new TraceLogger();
    		AllLayouts = new ImageWriter();

            CopyId = ValuePlusOne;
            // A null CSS argument is replaced by a default TCssInformation, so the RelockedData
            // read below never runs on null.
            if (OriginalName == null) Lighten = new TCssInformation(null, null);
            else Lighten = OriginalName;
            // GetCount is the very object held by Lighten, so formats registered through either
            // reference land in one shared cache.
            GetCount = Lighten.RelockedData;
            NegativeTab = SymMethod;
        	ValidPassword = new SourceBar();
        }
    }


    /// <summary>
    /// Immutable bundle of settings; every field is set once by the constructor.
    /// </summary>
    class SparkleGitBin
    {
        internal readonly int SplitSeparator;
        internal readonly int Exterior;
        internal readonly int HASHSET;
        internal readonly int FireOnceNow;
        internal readonly string Placed;
        internal readonly bool LogicalMask;
        internal readonly bool AutoHideSize;
        internal readonly int Group;
        internal readonly TUISize ZoomFactor;
        internal readonly TUIRectangle FromUser;
        internal readonly TPointF PrivateMeta;
        internal readonly string ContextName;
        internal readonly string AnalyzedField;
        internal readonly string MockModule3;
        internal readonly int SealedBits;
        internal readonly THtmlImageFormat TypeMapCache;
        internal readonly string GacEntries;


        /// <summary>
        /// Each parameter goes to the field in the same position, except EntireSurface and Energy,
        /// which are passed in the opposite order to the fields they fill.
        /// </summary>
        internal SparkleGitBin(int AreaUrl, int IsDisposed, int Accessibility, int AuthorSummary, string NewNode, bool ProjectContent, bool CorModule2, int FormIndex,
            TUISize PressAnyKey, TPointF EntireSurface, TUIRectangle Energy, string RequestCount, string Information, string LocalVarToken, int Existing, THtmlImageFormat IsEndOfStream, string KeyNonceStore)
        {
            SplitSeparator = AreaUrl;
            Exterior = IsDisposed;
            HASHSET = Accessibility;
            FireOnceNow = AuthorSummary;
            Placed = NewNode;
            LogicalMask = ProjectContent;
            AutoHideSize = CorModule2;
            Group = FormIndex;
            ZoomFactor = PressAnyKey;
            FromUser = Energy;
            PrivateMeta = EntireSurface;
            ContextName = RequestCount;
            AnalyzedField = Information;
            MockModule3 = LocalVarToken;
            SealedBits = Existing;
            TypeMapCache = IsEndOfStream;
            GacEntries = KeyNonceStore;
        }
    }

    /// <summary>
    /// Mutable record; the constructor stores its last parameter in Transaction, which is declared
    /// before FullProperty.
    /// </summary>
    class CacheHit
    {
        internal int StoppingTime;
        internal int Soap11;
        internal string SenderName;
        internal string Transaction;
        internal bool FullProperty;
        internal THtmlImageFormat Commit;

        internal CacheHit(int TestCollection, int BottomFrames, string EmailContent, bool TomorrowLower, THtmlImageFormat BuiltinType, string QnAServices)
        {
            StoppingTime = TestCollection;
            Soap11 = BottomFrames;
            SenderName = EmailContent;
            FullProperty = TomorrowLower;
            Commit = BuiltinType;
            Transaction = QnAServices;
        }
    }
    class BoxedCast : System.Collections.Generic.List<CacheHit>
    {
    }

    class HttpHelper
    {
        internal THeaderAndFooterPos CustomMods;
        internal string Written;
        internal string EQUALS;
        internal bool Scales;
        internal THtmlImageFormat AttemptTwice;


        internal HttpHelper(THeaderAndFooterPos Prefixes, string CommitStampEnd, bool EndpointOrder, THtmlImageFormat UrlPrefix, string IsAutoClass)
        {
            CustomMods = Prefixes;
            Written = CommitStampEnd;
            Scales = EndpointOrder;
            AttemptTwice = UrlPrefix;
            EQUALS = IsAutoClass;
        }
    }

    class TokenReader : System.Collections.Generic.List<HttpHelper>
    {
    }



    /// <summary>
    /// Maps a long key built by PngSerializer.ClosePopup(row, col) to the index of the hyperlink
    /// whose top-left cell is there.
    /// </summary>
    class TraceLogger : System.Collections.Generic.Dictionary<long, int>
    {
		/// <summary>
		/// Link targets on the rendered sheet, stored with an upper-case sheet name and both
		/// absolute flags false, so KeyDown2 only matches addresses built the same way.
		/// </summary>
		readonly System.Collections.Generic.HashSet<TCellAddress> LayoutMask = new System.Collections.Generic.HashSet<TCellAddress>();
        /// <summary>
        /// Keys from CreateTextMap for defined names that hyperlinks point at, compared without
        /// regard to case.
        /// </summary>
        readonly System.Collections.Generic.HashSet<string> MinSpin = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Scans the active sheet's hyperlinks, then every other sheet's, and fills both this map
		/// and the two target sets.
		/// </summary>
		internal void ReadUsingInfo(ExcelFile IsOther, TXlsCellRange MarkerBrush)
		{
            string sheetName = IsOther.SheetName;
            // Runs from the highest index down, so when two hyperlinks share a top-left cell the
            // lower index is written last and wins.
            for (int i = IsOther.HyperLinkCount; i > 0; i--)
            {
                TXlsCellRange hr = IsOther.GetHyperLinkCellRange(i);
                // Only the top-left corner is tested against MarkerBrush; a hyperlink that starts
                // outside the range but reaches into it is not mapped.
                if (hr.Top >= MarkerBrush.Top && hr.Top <= MarkerBrush.Bottom && hr.Left >= MarkerBrush.Left && hr.Left <= MarkerBrush.Right)
                {
                    this[PngSerializer.ClosePopup(hr.Top, hr.Left)] = i;
                }

                // Every hyperlink on the active sheet is checked for a target, whether or not it
                // lies inside MarkerBrush.
                AddRequired(IsOther, i, sheetName);
            }

            // Other sheets are walked by switching ActiveSheet on the clone rather than on
            // IsOther.
            ExcelFile other = IsOther.LightClone();
            for (int OtherSheetIndex = 1; OtherSheetIndex <= other.SheetCount; OtherSheetIndex++)
            {
                // The active sheet was already covered by the first loop.
                if (OtherSheetIndex == IsOther.ActiveSheet) continue;
                other.ActiveSheet = OtherSheetIndex;
                for (int i = other.HyperLinkCount; i > 0; i--)
                {
                    // sheetName is still the rendered sheet, so only links on other sheets that
                    // point back into it are kept as cell targets.
                    AddRequired(other, i, sheetName);
                }
            }
        }

        /// <summary>
        /// Records where one internal hyperlink points, provided it targets SomeDate or a
        /// resolvable defined name.
        /// </summary>
        void AddRequired(ExcelFile LocalTime, int Indices, string SomeDate)
        {
            THyperLink h = LocalTime.GetHyperLink(Indices);
            if (h.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(h.TextMark))
            {
                TCellAddress Address = new TCellAddress();
                // Text that does not parse as a cell reference is tried as a defined name instead.
                if (Address.TrySetCellRef(h.TextMark))
                {
                    // A reference with no sheet part has a null Sheet, and string.Equals then
                    // fails for any non-null SomeDate, so it is dropped.
                    if (string.Equals(Address.Sheet, SomeDate, StringComparison.OrdinalIgnoreCase))
                    {
                        LayoutMask.Add(new TCellAddress(Address.Sheet.ToUpperInvariant(), Address.Row, Address.Col, false, false));
                    }
                }
                else
                {
                    string key;
                    string nname;
                    if (TryMoveToAnyOf(LocalTime, h.TextMark, out key, out nname))
                    {
                        MinSpin.Add(key);
                    }
                }
            }
        }

        /// <summary>
        /// Callers must pass the sheet in upper case with both absolute flags false, matching how
        /// entries are added.
        /// </summary>
        internal bool KeyDown2(TCellAddress CCFormat)
        {
            return LayoutMask.Contains(CCFormat);
        }

        /// <summary>
        /// Escapes text into letters, digits and underscores: "_" becomes "__" and any other char
        /// becomes "_", its UTF-16 code in upper-case hex, then "_". For example "My Sheet" gives
        /// "My_20_Sheet" and "a_b" gives "a__b"; empty input gives "".
        /// </summary>
        static string CreateHotel(string HasOverloads)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < HasOverloads.Length; i++)
            {
                char c = HasOverloads[i];
                if (c >= '0' && c <= '9')
                {
                    sb.Append(c);
                }
                else if (c >= 'A' && c <= 'Z')
                {
                    sb.Append(c);
                }
                else if (c >= 'a' && c <= 'z')
                {
                    sb.Append(c);
                }
                else if (c == '_')
                {
                    // Doubling literal underscores keeps them apart from the single underscores
                    // that open and close an escape.
                    sb.Append("__");
                }
                else
                {
                    sb.Append("_"); 
                    // Each UTF-16 unit is escaped alone, so a surrogate pair becomes two escapes.
                    sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X}", (ushort)c); 
                    sb.Append("_");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The dash cannot occur inside either escaped part, because CreateHotel turns '-' into
        /// "_2D_". So ("Sheet 1", "Total") gives "Sheet_20_1-Total" and no other pair can produce
        /// it.
        /// </summary>
        internal static string CreateTextMap(string IsStruct, string FidOrder)
        {
            return CreateHotel(IsStruct) + "-" 
                + CreateHotel(FidOrder);
        }

        /// <summary>
        /// Builds a key from the escaped sheet, a dash, the letters TCellAddress.EncodeColumn gives
        /// for PrimaryAddress, and then the row InnerException in invariant digits.
        /// </summary>
        internal static string GetMemberProps(string StatusUrl, int InnerException, int PrimaryAddress)
        {
            return CreateHotel(StatusUrl) + "-"
                + TCellAddress.EncodeColumn(PrimaryAddress) + InnerException.ToString(CultureInfo.InvariantCulture);

        }

        /// <summary>
        /// True when a hyperlink pointed at defined name Unacknowledged on sheet IsExtension, using
        /// the same key TryMoveToAnyOf produced.
        /// </summary>
        internal bool UnsetPrelight(string IsExtension, string Unacknowledged)
        {
            return MinSpin.Contains(CreateTextMap(IsExtension, Unacknowledged));
        }



        /// <summary>
        /// Resolves link text such as "Name" or "Sheet!Name" to a defined name. On success it
        /// returns the escaped key and the name's real sheet; on any failure it returns false with
        /// CanShutdown null.
        /// </summary>
        internal bool TryMoveToAnyOf(ExcelFile PreviousUrl, string IsReturnValue, out string CanShutdown, out string ReadRole)
        {
            ReadRole = "";
            CanShutdown = null;
            string localName;
            if (!TCellAddress.TryParseSheet(IsReturnValue, out ReadRole, out localName)) return false;

            TXlsNamedRange nr;
            if (string.IsNullOrEmpty(ReadRole))
            {
                // Without a sheet prefix, a name local to the active sheet is preferred, then the
                // workbook-level name (scope 0).
                nr = PreviousUrl.GetNamedRange(localName, -1, PreviousUrl.ActiveSheet);
                if (nr == null) nr = PreviousUrl.GetNamedRange(localName, -1, 0);
            }
            else
            {
                int sheetIndex = PreviousUrl.GetSheetIndex(ReadRole, false);
                // An unknown sheet prefix gives a negative or out-of-range index and fails here.
                if (sheetIndex < 1 || sheetIndex > PreviousUrl.SheetCount) return false;
                nr = PreviousUrl.GetNamedRange(localName, -1, sheetIndex);
            }

            if (nr == null) return false;
            // Names that do not point at an existing sheet cannot be keyed and are rejected.
            if (nr.SheetIndex < 1 || nr.SheetIndex > PreviousUrl.SheetCount) return false;
            // The key uses the sheet the name points at, spelled as the workbook stores it, not as
            // the link text wrote it.
            ReadRole = PreviousUrl.GetSheetName(nr.SheetIndex);
            CanShutdown = CreateTextMap(ReadRole, localName);
            return true;
        }
    }

    /// <summary>
    /// Groups defined names by the sheet and top-left cell they start at, so a cell can list every
    /// name anchored there.
    /// </summary>
    class LeafDimVar : System.Collections.Generic.Dictionary<MemberMapping, TXlsNamedRange[]>
    {
        internal void WndProc(ExcelFile IsBoundary)
        {
            // Running downward leaves each array in descending name index order.
            for (int i = IsBoundary.NamedRangeCount; i > 0; i--)
            {
                TXlsNamedRange NamedRange = IsBoundary.GetNamedRange(i);
                // Built-in names and names without a real target sheet are not grouped.
                if (!NamedRange.BuiltIn && NamedRange.SheetIndex > 0)
                {
                    MemberMapping tc = new MemberMapping(NamedRange.SheetIndex, NamedRange.Top, NamedRange.Left);
                    TXlsNamedRange[] r;
                    if (TryGetValue(tc, out r))
                    {
                        // Resize allocates a new array, so it has to be stored back into the
                        // dictionary.
                        System.Array.Resize(ref r, r.Length + 1);
                        r[r.Length - 1] = NamedRange;
                        this[tc] = r;
                    }
                    else this[tc] = new TXlsNamedRange[] { NamedRange };
                }
            }
        }
    }

    /// <summary>
    /// Format cache: for each double key, it maps formats to EnumContainer entries and shares
    /// indices between entries whose Gen0ItemsCount strings match.
    /// </summary>
    class CleanupExpired
    {
        /// <summary>
        /// The outer key is the double passed to CreateAssetUrl; the inner dictionaries compare
        /// formats with AuthController.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<double, System.Collections.Generic.Dictionary<TFlxFormat, EnumContainer>> NoneTask = new System.Collections.Generic.Dictionary<double, System.Collections.Generic.Dictionary<TFlxFormat, EnumContainer>>();
        /// <summary>
        /// Font family text worked out for each font, so the HTML font event fires only once per
        /// font.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<TFlxFont, string> Overridable = new System.Collections.Generic.Dictionary<TFlxFont, string>();
        /// <summary>
        /// Maps each distinct Gen0ItemsCount string to the index first given to it.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<string, int> EventId0 = new System.Collections.Generic.Dictionary<string, int>();

        /// <summary>
        /// Registers one format under one double key; a later call with an equal format under the
        /// same key does nothing.
        /// </summary>
        public void CreateAssetUrl(ExcelFile SpanColor, IHtmlFontEvent MsgTypeId, TFlxFormat TrueBool, TUIColor ModelValidator, double ExcludePaths)
        {
            System.Collections.Generic.Dictionary<TFlxFormat, EnumContainer> formats;
            if (!NoneTask.TryGetValue(ExcludePaths, out formats))
            {
                formats = new System.Collections.Generic.Dictionary<TFlxFormat, EnumContainer>(new AuthController());
                NoneTask.Add(ExcludePaths, formats);
            }

            if (formats.ContainsKey(TrueBool)) return;

            string originalFont;
            TFlxFormat tempFormat = TrueBool;
            // On a cache hit tempFormat stays TrueBool itself; only a new font makes a clone and
            // raises the event.
            if (!Overridable.TryGetValue(TrueBool.Font, out originalFont))
            {
                string fontName = TrueBool.Font.Name;
                string finalFontName = fontName;

                // A family containing a space is quoted before the event sees it, e.g. Times New
                // Roman becomes 'Times New Roman'.
                if (fontName != null && fontName.IndexOf(' ') >= 0) finalFontName = "'" + fontName + "'";
                tempFormat = (TFlxFormat)TrueBool.Clone();
                HtmlFontEventArgs fe = new HtmlFontEventArgs(SpanColor, tempFormat.Font, finalFontName);
                // Without a handler the family stays the name as quoted above.
                if (MsgTypeId != null) MsgTypeId.DoHtmlFont(fe);
                originalFont = fe.FontFamily;
                Overridable.Add(TrueBool.Font, originalFont);
            }

            // EventId0.Count is the next free index, so new distinct strings get 0, 1, 2 and so on
            // in arrival order.
            EnumContainer newFc = new EnumContainer(SpanColor, tempFormat, EventId0.Count, originalFont, ModelValidator, ExcludePaths);
            int idx;
            // An entry whose string was seen before takes the earlier index, so identical output
            // shares one index.
            if (EventId0.TryGetValue(newFc.Gen0ItemsCount, out idx))
            {
                newFc.Domain = idx;
            }
            else EventId0.Add(newFc.Gen0ItemsCount, newFc.Domain);

            formats.Add(TrueBool, newFc);
        }

        /// <summary>
        /// Throws KeyNotFoundException if the double or the format is missing; LoadArgs is the
        /// non-throwing form.
        /// </summary>
        public EnumContainer this[TFlxFormat MoveLayerDown, double CollectionName]
        {
            get { return NoneTask[CollectionName][MoveLayerDown]; }
        }

        internal bool LoadArgs(TFlxFormat MaxVersion, double UseRegex, out EnumContainer SecureTcpPort)
        {
            System.Collections.Generic.Dictionary<TFlxFormat, EnumContainer> formats;
            if (!NoneTask.TryGetValue(UseRegex, out formats))
            {
                SecureTcpPort = default(EnumContainer);
                return false;
            }

            return formats.TryGetValue(MaxVersion, out SecureTcpPort);
        }

        /// <summary>
        /// Number of distinct strings, which is also one past the highest index handed out.
        /// </summary>
        internal int OperatorType
        {
            get { return EventId0.Count; }
        }

        public System.Collections.Generic.IEnumerable<string> BoolNull
        {
            get { return EventId0.Keys; }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the string was never registered.
        /// </summary>
        internal int AddBreakOrigin(string IsNLogPresent)
        {
            return EventId0[IsNLogPresent];
        }
    }

    /// <summary>
    /// Treats two formats as equal when they would look the same in the fields it checks; all other
    /// format attributes are ignored.
    /// </summary>
    class AuthController: System.Collections.Generic.IEqualityComparer<TFlxFormat>
    {
        public bool Equals(TFlxFormat IsUnpausing, TFlxFormat MainBus)
        {
            // A solid fill is compared by foreground color, since that is the color it shows.
            if (IsUnpausing.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                if (MainBus.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
                if (IsUnpausing.FillPattern.FgColor != MainBus.FillPattern.FgColor) return false;
            }
            else
            {
                if (MainBus.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
                // A non-solid fill must match on being None or patterned, then on background
                // color.
                if ((IsUnpausing.FillPattern.Pattern == TFlxPatternStyle.None) != (MainBus.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
                if (IsUnpausing.FillPattern.BgColor != MainBus.FillPattern.BgColor) return false;
            }

            if (IsUnpausing.Font.Color != MainBus.Font.Color) return false;
            if (IsUnpausing.Font.Size20 != MainBus.Font.Size20) return false;
            if (IsUnpausing.Font.Style != MainBus.Font.Style) return false;
            if (IsUnpausing.Font.Name != MainBus.Font.Name) return false;

            if (IsUnpausing.HAlignment != MainBus.HAlignment) return false;
            if (IsUnpausing.VAlignment != MainBus.VAlignment) return false;
            if (IsUnpausing.WillWrap != MainBus.WillWrap) return false;

            return true;
        }

        /// <summary>
        /// Hashes exactly the colors and fields Equals compares, using FgColor or BgColor by the
        /// same solid test, so equal formats always hash alike.
        /// </summary>
        public int GetHashCode(TFlxFormat Member1)
        {
            return AnalysisMode.AddJob(new object[] { 
                    Member1.FillPattern.Pattern == TFlxPatternStyle.Solid ? Member1.FillPattern.FgColor: Member1.FillPattern.BgColor,
                    Member1.Font.Color, Member1.Font.Size20, Member1.Font.Style, Member1.Font.Name,
                    Member1.HAlignment, Member1.VAlignment, Member1.WillWrap
                });
        }
    }

    /// <summary>
    /// Tracks rectangles so that any cell can be mapped to the merged rectangle that covers it.
    /// </summary>
    class IsNotPartial
    {
        /// <summary>
        /// Keyed by each index from PriorityClass to FinishedTokenQ that a stored rectangle spans.
        /// </summary>
        internal System.Collections.Generic.Dictionary<int, SocketArgsPool> DebitedAmount = new System.Collections.Generic.Dictionary<int, SocketArgsPool>();

        internal void IsIndexer(int TimeFormatDay, int RegexValidator, int FooValueBar, int TokenUri)
        {
            // Inverted rectangles and single cells are ignored; only real multi-cell areas are
            // stored.
            if (FooValueBar < TimeFormatDay || TokenUri < RegexValidator) return;

            if (TimeFormatDay == FooValueBar && RegexValidator == TokenUri) return;
            MenuAuto loc = new MenuAuto(TimeFormatDay, RegexValidator, FooValueBar, TokenUri);

            ReduceBigInt(loc);
        }

        bool GetOutMidColor(int HasNext, out SocketArgsPool QuoteName)
        {
            return DebitedAmount.TryGetValue(HasNext, out QuoteName);
        }

        /// <summary>
        /// Adds the rectangle to the pool of every index it spans. A merge can widen it, so the
        /// pass repeats over the new span until a full pass changes nothing, and every pool then
        /// holds the final union.
        /// </summary>
        void ReduceBigInt(MenuAuto NewLineType)
        {
            MenuAuto oldLoc;
            do
            {
                oldLoc = NewLineType;
                for (int i = NewLineType.PriorityClass; i <= NewLineType.FinishedTokenQ; i++)
                {
                    SocketArgsPool lineBelow;
                    if (!GetOutMidColor(i, out lineBelow))
                    {
                        lineBelow = new SocketArgsPool();
                        DebitedAmount.Add(i, lineBelow);
                    }

                    // ref lets the pool widen NewLineType in place with whatever it merged.
                    lineBelow.ApplyOpacity(ref NewLineType);

                }
            }
            while (oldLoc != NewLineType);

        }
        
        
        /// <summary>
        /// Returns the stored rectangle containing the cell, or a one-cell range at (MinimumLength,
        /// BearerToken) when none covers it.
        /// </summary>
        internal TXlsCellRange Test2793(int MinimumLength, int BearerToken)
        {
            SocketArgsPool LineOffset;
            if (!GetOutMidColor(BearerToken, out LineOffset)) return new TXlsCellRange(MinimumLength, BearerToken, MinimumLength, BearerToken);

            return LineOffset.ExtensionTest1(MinimumLength, BearerToken);
        }
    }

    /// <summary>
    /// A sorted list of spans for one index, kept free of overlaps by merging on insert.
    /// </summary>
    class SocketArgsPool
    {
        readonly System.Collections.Generic.List<MenuAuto> EndElement = new System.Collections.Generic.List<MenuAuto>();

        /// <summary>
        /// Adds HostScreen and merges every overlapping span into it. If the order follows MinKey,
        /// inserting 2-7 into [1-3, 6-8, 10-12] merges 1-3 to give 1-7, then 6-8 to give 1-8, stops
        /// at 10-12 and leaves [1-8, 10-12].
        /// </summary>
        internal void ApplyOpacity(ref MenuAuto HostScreen)
        {
            if (EndElement.Count == 0)
            {
                EndElement.Add(HostScreen);
                return;
            }

            int pos = -1;
            // When there is no exact match, pos is the insertion point and the scan starts one
            // before it, because the previous span may reach into the new one.
            int i = EndElement.BinarySearch(HostScreen);
            if (i < 0)
            {
                pos = ~i;
                i = pos - 1;
                if (i < 0) i = 0;
            }

            int insertPos = -1;
            int startIndex = i;
            for (; i < EndElement.Count; )
            {
                MenuAuto m = EndElement[i];
                // Bounds are inclusive, so 1-3 and 3-5 merge while 1-3 and 4-5 stay apart.
                if (m.MinKey <= HostScreen.ByStream && m.ByStream >= HostScreen.MinKey) //Intersects
                {
                    HostScreen.MinKey = Math.Min(m.MinKey, HostScreen.MinKey);
                    HostScreen.ByStream = Math.Max(m.ByStream, HostScreen.ByStream);
                    HostScreen.PriorityClass = Math.Min(m.PriorityClass, HostScreen.PriorityClass);
                    HostScreen.FinishedTokenQ = Math.Max(m.FinishedTokenQ, HostScreen.FinishedTokenQ);

                    //Merge NewLoc and loc[i]
                    //We will perform the merge here because we want to check if the merged rectangle intersects path.
                    //if it does intersect path, we will merge the next rectangle too. If not, we are done.
                    if (insertPos < 0) insertPos = i;
                    // The first overlapping slot receives the growing union; later overlapping
                    // spans are removed so the list keeps no overlaps.
                    EndElement[insertPos] = HostScreen;
                    if (insertPos == i) i++;
                    else EndElement.RemoveAt(i);
                }
                else
                {
                    // The span before the insertion point may fail to overlap and still be
                    // followed by ones that do, so the scan only stops at a later miss.
                    if (i == startIndex) i++;
                    else
                    {
                        if (insertPos < 0) EndElement.Insert(pos, HostScreen);
                        return;
                    }
                }
            }
            if (insertPos < 0)
            {
                EndElement.Insert(pos, HostScreen);
                return;
            }
        }
        
        /// <summary>
        /// Finds the span containing row Shared by probing the sorted list, then checks the span at
        /// the found position and the one after it.
        /// </summary>
        internal TXlsCellRange ExtensionTest1(int Shared, int ThreadPoolSize)
        {
        	MenuAuto loc = new MenuAuto(Shared, 1, Shared, 1);
            int pos = EndElement.BinarySearch(loc);
            if (pos < 0)
            {
                pos = ~pos - 1;
                if (pos < 0) pos = 0;
            }

            // Two candidates are needed: the one before the insertion point may end before Shared
            // while the next one starts at it.
            for (int i = pos; i <= pos + 1; i++)
            {
                TXlsCellRange r = ApiVersion(Shared, i);
                if (r != null) return r;
            }
            return new TXlsCellRange(Shared, ThreadPoolSize, Shared, ThreadPoolSize);
        }

        /// <summary>
        /// Returns the stored rectangle at index AutoFlush if its MinKey to ByStream span covers
        /// ModeKind, else null, including when the index is past the end.
        /// </summary>
        TXlsCellRange ApiVersion(int ModeKind, int AutoFlush)
        {
            if (AutoFlush >= EndElement.Count) return null;
            MenuAuto loc = EndElement[AutoFlush];
            if (loc.MinKey <= ModeKind
                && loc.ByStream >= ModeKind)
            {
                return new TXlsCellRange(loc.MinKey, loc.PriorityClass,
                loc.ByStream, loc.FinishedTokenQ);
            }

            return null;
        }
    }

    /// <summary>
    /// Image output settings; NoAuth starts as TUIColor.Empty and the other fields start at their
    /// defaults.
    /// </summary>
    class CloseFn
    {
        internal double PowerSaver;
        internal TUISmoothingMode Handles;
        internal TUIInterpolationMode FindParking;
        internal bool Assign;
        internal TImageNaming Validation;
        internal TUIColor NoAuth;
        internal bool TaskGeneric;
        internal bool HiddenForm;

        internal CloseFn()
        {
            NoAuth = TUIColor.Empty;
        }

        /// <summary>
        /// Returns a new CloseFn with all eight fields copied, typed as object.
        /// </summary>
        public object IsUriAllowable()
        {
            return new CloseFn
            {
                PowerSaver = this.PowerSaver,
                Handles = this.Handles,
                FindParking = this.FindParking,
                Assign = this.Assign,
                Validation = this.Validation,
                NoAuth = this.NoAuth,
                TaskGeneric = this.TaskGeneric,
                HiddenForm = this.HiddenForm
            };
        }
    }

	/// <summary>
	/// Pairs image settings with the image format to write them in.
	/// </summary>
	class LeafMethod
	{
		[Borrower]
        internal CloseFn FConstant;
		internal THtmlImageFormat LocalType;

		internal LeafMethod(CloseFn WriteState, THtmlImageFormat SASToken)
		{
			FConstant = WriteState;
			LocalType = SASToken;
		}
	};


	/// <summary>
	/// Holds an image and disposes it only when constructed with ADateTime true.
	/// </summary>
	class HostSettings : IDisposable
	{
        internal TUIImage AlphaLower;
        readonly bool ResultNode;


		internal HostSettings(TUIImage NotIncluded, bool ADateTime)
		{
            AlphaLower =NotIncluded;
			ResultNode = ADateTime;
		}
		#region IDisposable Members

		//Use Dispose() to free all managed and unmanaged resources.
		public void Dispose()
		{
			//Clean up managed resources.
			if (ResultNode && AlphaLower != null) AlphaLower.Dispose();
			// Clearing the field makes a second Dispose skip the image.
			AlphaLower = null;

			System.GC.SuppressFinalize(this);
		}
		#endregion
	}



    /// <summary>
    /// Adapts a stream-writing delegate to SsaBlock by forwarding ConstructUsing to it.
    /// </summary>
    class GraphClient : SsaBlock
    {
        readonly Action<System.IO.Stream> PerfJob;
        internal GraphClient(Action<System.IO.Stream> OrderReference)
        {
            PerfJob = OrderReference;
        }

        protected override void ConstructUsing(System.IO.Stream InputBindings)
        {
            PerfJob(InputBindings);
        }

    }
}
