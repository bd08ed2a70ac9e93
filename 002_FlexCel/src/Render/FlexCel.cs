/*
 * Helper types that hold per-export state while a workbook is rendered to HTML or tagged PDF.
 * SeatTypeName bundles most of them. Several are dictionaries keyed by cell or sheet position:
 * cell keys to page lists, hyperlink targets, named ranges grouped by anchor cell, and rectangles
 * merged per column. OPWrapper2 caches one FindByCommand per format and scale, gives equal
 * ConditionRole strings one shared number, and lets an IHtmlFontEvent handler rewrite font family
 * names once per font. ComplexItem builds the PDF structure tree one page at a time and closes it
 * in TagsTeardown.
 */
using System;
using System.Collections;
using FlexCel.Core;
using FlexCel.Render;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Text;

namespace FlexCel.Render
{
/// <summary>
/// Bundles the lookup tables used during one export so they can be passed around as one object.
/// </summary>
internal class SeatTypeName
	{
        internal HookProc UTF8NoBom;
        internal SubDest2 Coarseness;
        internal JobRunShell OperatorsUnary;
        internal RangeSlider FastSerializer;
        internal ScenarioBase Maximum;
        [Borrower]
        internal OPWrapper2 SomeField;
        internal TCssInformation TextLine;
        [Borrower]
        internal TSheetSelector Extractor;
        internal IHtmlFontEvent AddKeywordRole;
        internal TUIColor FixedValue;
        internal MvxTraceLevel SnippetWrite;
        internal GradientTool SasKeySetting;
        internal EventTreeNode Writing;

		/// <summary>
		/// HookProc, SubDest2, JobRunShell, RangeSlider, ScenarioBase and MvxTraceLevel start empty
		/// here, while SasKeySetting and Writing are not set, so they stay null until assigned.
		/// </summary>
		public SeatTypeName(TCssInformation ADouble, TSheetSelector DaysFormat, IHtmlFontEvent LOGOUT, TUIColor HasAwait)
		{
            Extractor = DaysFormat;
            UTF8NoBom = new HookProc();
            Coarseness = new SubDest2();
            OperatorsUnary = new JobRunShell();
            FastSerializer = new RangeSlider();
            Maximum = new ScenarioBase();
            AddKeywordRole = LOGOUT;
            // A null argument is replaced by a TCssInformation built with a null writer and a null
            // string, so TextLine is never null after construction.
            if (ADouble == null) TextLine = new TCssInformation((TextWriter)null, (string)null);
            else TextLine = ADouble;
            // SomeField is the object held by TextLine, not a new one, so format entries added
            // through either reference are seen by both.
            SomeField = TextLine.ColumnCalendar;
			FixedValue = HasAwait;
            SnippetWrite = new MvxTraceLevel();
		}
	}

/// <summary>
/// Maps a combined two-integer key to every TracePage recorded for it, in the order they were
/// added.
/// </summary>
internal class HookProc: Dictionary<long, TracePage[]>
		{
			/// <summary>
			/// Each call grows the stored array by one and copies the old entries, so a key seen n
			/// times costs O(n) per addition.
			/// </summary>
			public void MapWithRemap1(int XrdElements, int FirstSegment, TracePage CountChanged)
			{
                long Key1 = HmacComparer.IsEqualTo(XrdElements, FirstSegment);
                TracePage[] Pages;
                if (TryGetValue(Key1, out Pages))
                {
                    TracePage[] NewPages = new TracePage[Pages.Length + 1];
                    Array.Copy(Pages, 0, NewPages, 0, Pages.Length);
                    NewPages[Pages.Length] = CountChanged;
                    Pages = NewPages;
                }
                else
                {
                    Pages = new TracePage[1];
                    Pages[0] = CountChanged;
                }

				this[Key1] = Pages;
			}

			/// <summary>
			/// Scans a block of ProcessedItems by NumberTwo keys starting at (SubProperty2,
			/// ExpiresColumn) and places each hit at its offset within the block.
			/// </summary>
			public bool SetVerbose(int SubProperty2, int ExpiresColumn, int ProcessedItems, int NumberTwo, out TracePage[,][] Value5 )
			{
				Value5 = null;
				for (int i = 0; i < ProcessedItems; i++)
				{
					for (int j = 0; j < NumberTwo; j++)
					{
						TracePage[] Pages;
                        if (TryGetValue(HmacComparer.IsEqualTo(SubProperty2 + i, ExpiresColumn + j), out Pages))
						{
							// The result array is allocated only on the first hit, so a block with
							// no entries gives null and false without allocating anything.
							if (Value5 == null) Value5 = new TracePage[ProcessedItems, NumberTwo][];
							Value5[i,j] = Pages;
						}
					}
				}

				return Value5 != null;
			}
		}


/// <summary>
/// Remembers single keys already seen so that a one-key query returns true from its second call on.
/// </summary>
internal class MvxTraceLevel
	{
		readonly Dictionary<int, bool> SliceSize = new Dictionary<int,bool>();

		/// <summary>
		/// Returns true only if every key from ShowRoot to ShowRoot+UseInlinePath-1 is present, and
		/// true at once when UseInlinePath is zero or less.
		/// </summary>
		internal bool TestPolygon2D(int ShowRoot, int UseInlinePath)
		{
			for (int i = 0; i < UseInlinePath; i++)
			{
				if (!SliceSize.ContainsKey(ShowRoot + i))
				{
					// Only single-key queries record themselves, so after (7,1) a later (7,1)
					// returns true, while (7,2) never adds 7 or 8.
					if (UseInlinePath == 1) SliceSize.Add(ShowRoot, true);
					return false;
				}
			}

			return true;
		}
	}

/// <summary>
/// Plain holder that copies its six constructor arguments into fields.
/// </summary>
internal class CV_int
    {
        internal int ToAs2Pattern;
        internal int WorkerThreads;
        internal string Epochs;
        internal string Expand;
        internal bool OrderByClause;
        internal THtmlImageFormat InitialState;

        internal CV_int(int InsertionTime, int FileSummaries, string ServiceUris, bool Passives, THtmlImageFormat Int32N, string CatchBlocks)
        {
            ToAs2Pattern = InsertionTime;
            WorkerThreads = FileSummaries;
            Epochs = ServiceUris;
            OrderByClause = Passives;
            InitialState = Int32N;
            Expand = CatchBlocks;
        }
    }

/// <summary>
/// Maps the combined top-left key of each hyperlink inside a range to that link's index, and
/// collects the in-workbook link targets that point into the active sheet.
/// </summary>
internal class RangeSlider: Dictionary<long, int>
	{		
		/// <summary>
		/// Cell targets, stored with an upper-cased sheet name so lookups do not depend on how the
		/// link spelled it.
		/// </summary>
		readonly HashSet<TCellAddress> LayoutText = new HashSet<TCellAddress>();
		/// <summary>
		/// Escaped sheet and name keys of named-range targets, compared without regard to case.
		/// </summary>
		readonly HashSet<string> BindingModes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Must be called with the sheet to export active, because only its name is used to filter
		/// targets from every sheet.
		/// </summary>
		internal void ReadAppendLock(ExcelFile OffsetLayer, TXlsCellRange PathResolver )
		{
			string SheetName = OffsetLayer.SheetName;
			// Walking from the last link down lets a lower index overwrite a higher one, so when
			// two links share a top-left cell the first one is kept.
			for (int i = OffsetLayer.HyperLinkCount; i > 0; i--)
			{
				TXlsCellRange CellRange = OffsetLayer.GetHyperLinkCellRange(i);
				if (CellRange.Top >= PathResolver.Top && CellRange.Top <= PathResolver.Bottom && CellRange.Left >= PathResolver.Left && CellRange.Left <= PathResolver.Right)
				{
					this[HmacComparer.IsEqualTo(CellRange.Top, CellRange.Left)] = i;
				}

				ToScalarList(OffsetLayer, i, SheetName);
			}

			// Other sheets are scanned on a light clone so that switching ActiveSheet leaves the
			// caller's file on its sheet.
			ExcelFile xls = OffsetLayer.LightClone();
			for (int SheetIndex = 1; SheetIndex <= xls.SheetCount; SheetIndex++)
			{
				if (SheetIndex == OffsetLayer.ActiveSheet) continue;
				xls.ActiveSheet = SheetIndex;
				for (int l = xls.HyperLinkCount; l > 0; l--)
				{
					ToScalarList(xls, l, SheetName);
				}
			}
		}

		/// <summary>
		/// Only links of type CurrentWorkbook with a non-empty text mark are recorded, as a cell
		/// address if it parses and as a named range otherwise.
		/// </summary>
		private void ToScalarList(ExcelFile RequestID, int IsAttribute, string Methodk)
		{
			THyperLink HLink = RequestID.GetHyperLink(IsAttribute);
			if (HLink.LinkType != THyperLinkType.CurrentWorkbook || string.IsNullOrEmpty(HLink.TextMark)) return;

			TCellAddress Caddress = new TCellAddress();
			if (Caddress.TrySetCellRef(HLink.TextMark))
			{
				if (!string.Equals(Caddress.Sheet, Methodk, StringComparison.OrdinalIgnoreCase)) return; //if the link is in a different sheet, it can only be found from there.

				//It is important to store only the sheet name for future operations such as UpdateHyperLinks, so it does not depend on the original link case.
				LayoutText.Add(new TCellAddress(Caddress.Sheet.ToUpperInvariant(), Caddress.Row, Caddress.Col, false, false));
			}
			else
			{
				// A target that is neither a cell reference nor a resolvable name is dropped.
				string NameXls; string Name;
				if (StripQuotes(RequestID, HLink.TextMark, out NameXls, out Name))
				{
					BindingModes.Add(NameXls);
				}
			}
		}

		internal bool MergeChild(TCellAddress ImageSource)
		{
			return LayoutText.Contains(ImageSource);
		}


		/// <summary>
		/// Keeps ASCII letters and digits, doubles each underscore and turns any other character
		/// into its hexadecimal code between underscores, so "My Sheet" becomes "My_20_Sheet" and
		/// "a_b" becomes "a__b".
		/// </summary>
		static string DoOneTimeSetUp(string ReaderStrategy)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < ReaderStrategy.Length; i++)
			{
				char c = ReaderStrategy[i];
				if (c >= '0' && c <= '9') sb.Append(c);
				else if (c >= 'A' && c <= 'Z') sb.Append(c);
				else if (c >= 'a' && c <= 'z') sb.Append(c);
				else if (c == '_') sb.Append("__");
				else
				{
					sb.Append("_");
					sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)c);
					sb.Append("_");
				}
			}

			return sb.ToString();
		}

        /// <summary>
        /// Joins the two escaped parts with a hyphen, the same form StripQuotes stores and
        /// UpdateTypes looks up.
        /// </summary>
        internal static string GetLastLine2(string AllTasks, string QueryTimeout)
        {
            return DoOneTimeSetUp(AllTasks) + "-" + DoOneTimeSetUp(QueryTimeout);
        }

		/// <summary>
		/// Builds the escaped sheet name, a hyphen, the encoded column and the row number, with the
		/// row written in invariant culture.
		/// </summary>
		internal static string CreateProject(string Jobname, int Deletejob, int IsForwardRef)
		{
			return DoOneTimeSetUp(Jobname) + "-" + TCellAddress.EncodeColumn(IsForwardRef) + Deletejob.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// True when a hyperlink seen by ReadAppendLock targets this sheet and name pair.
		/// </summary>
		internal bool UpdateTypes(string DefaultTimeout, string BestFriend)
		{
			return BindingModes.Contains(GetLastLine2(DefaultTimeout, BestFriend));
		}

		/// <summary>
		/// Resolves a "Sheet!Name" or bare "Name" text to the named range's real sheet name and
		/// builds its escaped key, returning false when parsing or lookup fails.
		/// </summary>
		internal bool StripQuotes(ExcelFile Relevant, string ToFormat, out string ObjectId, out string StringProperty)
		{
			StringProperty = "";
			ObjectId = null;
			string Parts;
			if (!TCellAddress.TryParseSheet(ToFormat, out StringProperty, out Parts)) return false;

			TXlsNamedRange nr;
			if (string.IsNullOrEmpty(StringProperty))
			{
				// A bare name is looked up first among the names local to the active sheet, then
				// among the global ones (index 0).
				nr = Relevant.GetNamedRange(Parts, -1, Relevant.ActiveSheet);
				if (nr == null) nr = Relevant.GetNamedRange(Parts, -1, 0);  
			}
			else
			{
                // An explicit sheet that is not found or is out of range makes the lookup fail
                // instead of falling back to a global name.
                int wsIndex = Relevant.GetSheetIndex(StringProperty, false);
				if (wsIndex < 1 || wsIndex > Relevant.SheetCount) return false;
				nr = Relevant.GetNamedRange(Parts, -1, wsIndex);
			}

			if (nr == null) return false;
			// The sheet name is re-read from the workbook so the key uses its stored spelling, not
			// the spelling in the link.
			if (nr.SheetIndex < 1 || nr.SheetIndex > Relevant.SheetCount) return false;
            StringProperty = Relevant.GetSheetName(nr.SheetIndex);

			ObjectId = GetLastLine2(StringProperty, Parts);
			return true;
		}
	}

/// <summary>
/// Groups named ranges by sheet, top and left, so several names anchored at the same cell share one
/// entry.
/// </summary>
internal class EventTreeNode : Dictionary<RawBsonArray, TXlsNamedRange[]>
	{
		/// <summary>
		/// Built-in names and names with no positive sheet index are skipped, and because the loop
		/// counts down, each array lists names from highest index to lowest.
		/// </summary>
		internal void ShowText(ExcelFile Projector)
		{
			for(int i = Projector.NamedRangeCount; i > 0; i--)
			{
				TXlsNamedRange nr = Projector.GetNamedRange(i);
				if (nr.BuiltIn || nr.SheetIndex <= 0) continue;
				
				RawBsonArray k = new RawBsonArray(nr.SheetIndex, nr.Top, nr.Left);
				TXlsNamedRange[] NRange;
                if (TryGetValue(k, out NRange))
				{
					Array.Resize(ref NRange, NRange.Length + 1);
					NRange[NRange.Length - 1] = nr;
					this[k] = NRange;
				}
				else
				{
					this[k] = new TXlsNamedRange[] {nr};
				}
			}
		}
    }

/// <summary>
/// Caches one FindByCommand per format and scale value, and numbers the distinct ConditionRole
/// strings those entries produce.
/// </summary>
internal class OPWrapper2
    {
        /// <summary>
        /// Outer key is the double passed as IsFixedSize, and inner formats are compared with
        /// MethodGetter rather than by default equality.
        /// </summary>
        readonly Dictionary<double, Dictionary<TFlxFormat, FindByCommand>> HtmlMeta;
        /// <summary>
        /// Font family text after quoting and after the font event handler, computed once per font.
        /// </summary>
        readonly Dictionary<TFlxFont, string> RequestTraces;
        /// <summary>
        /// ConditionRole string mapped to its shared number, and its count is the number of
        /// distinct ones.
        /// </summary>
        readonly Dictionary<string, int> Abstract;

        internal OPWrapper2()
        {
            HtmlMeta = new Dictionary<double, Dictionary<TFlxFormat, FindByCommand>>();
            RequestTraces = new Dictionary<TFlxFont, string>();
            Abstract = new Dictionary<string, int>();
        }

        /// <summary>
        /// Adding a format already cached for this scale is a no-op, so repeated calls are cheap
        /// and keep the first entry.
        /// </summary>
        public void EndPeekMessage(ExcelFile InputHint, IHtmlFontEvent ShowLines, TFlxFormat IsGroupJoin, TUIColor Negotiate, double IsFixedSize)
        {
            Dictionary<TFlxFormat, FindByCommand> IsSmallFormat;
            if (!HtmlMeta.TryGetValue(IsFixedSize, out IsSmallFormat))
            {
                IsSmallFormat = new Dictionary<TFlxFormat, FindByCommand>(new MethodGetter());
                HtmlMeta.Add(IsFixedSize, IsSmallFormat);
            }

            if (IsSmallFormat.ContainsKey(IsGroupJoin)) return;

            string FontFamily;
            TFlxFormat Format1 = IsGroupJoin;
            if (!RequestTraces.TryGetValue(IsGroupJoin.Font, out FontFamily))
            {
                string fName = IsGroupJoin.Font.Name;
                FontFamily = fName;
                // A family name containing a space is wrapped in single quotes, so "Times New
                // Roman" becomes "'Times New Roman'".
                if (fName != null && fName.IndexOf(' ') >= 0)
                    FontFamily = "'" + fName + "'";
                // The handler gets a clone, and the handler's FontFamily, even if changed, is what
                // gets cached for this font.
                Format1 = (TFlxFormat)IsGroupJoin.Clone();
                HtmlFontEventArgs h = new HtmlFontEventArgs(InputHint, Format1.Font, FontFamily);
                if (ShowLines != null) ShowLines.DoHtmlFont(h);
                FontFamily = h.FontFamily;
                RequestTraces.Add(IsGroupJoin.Font, FontFamily);
            }

            // The entry is built with Abstract.Count as its candidate number, which becomes a new
            // number only if its ConditionRole is new.
            FindByCommand ifmt = new FindByCommand(InputHint, Format1, Abstract.Count, FontFamily, Negotiate, IsFixedSize);
            int d;
            // Example: the first format gets role "x" and number 0; a second format with role "x"
            // is offered 1 but takes 0, and a third with role "y" gets 1.
            if (Abstract.TryGetValue(ifmt.ConditionRole, out d))
                ifmt.DriverDelegate = d;
            else
                Abstract.Add(ifmt.ConditionRole, ifmt.DriverDelegate);

            IsSmallFormat.Add(IsGroupJoin, ifmt);
        }

        /// <summary>
        /// Throws if the scale or format was never added, so callers use it only after
        /// EndPeekMessage for that pair.
        /// </summary>
        public FindByCommand this[TFlxFormat ProductName, double BaseMarkTask]
        {
            get
            {
                return HtmlMeta[BaseMarkTask][ProductName];
            }
        }

        /// <summary>
        /// Lookup that returns false instead of throwing when the scale or the format is missing.
        /// </summary>
        internal bool Transfer(TFlxFormat IsZeroInteger, double NumPages, out FindByCommand CapturedScopes)
        {
            Dictionary<TFlxFormat, FindByCommand> Ifmts;
            if (!HtmlMeta.TryGetValue(NumPages, out Ifmts))
            {
                CapturedScopes = default(FindByCommand);
                return false;
            }

            return Ifmts.TryGetValue(IsZeroInteger, out CapturedScopes);
        }


        /// <summary>
        /// Number of distinct ConditionRole strings, which is also the next number EndPeekMessage
        /// will hand out.
        /// </summary>
        internal int OnMissing
        {
            get
            {
                return Abstract.Count;
            }
        }

		public IEnumerable<string> Metadata  {get {return Abstract.Keys;}}
        /// <summary>
        /// Throws if the string was never registered.
        /// </summary>
        internal int SimpleTest2(string KeyToken)
        {
            return Abstract[KeyToken];
        }
    }

/// <summary>
/// For each column, keeps a sorted list of rectangles, merging any that overlap, so a cell can be
/// mapped to the largest rectangle around it.
/// </summary>
internal class GradientTool
	{
		internal Dictionary<int, ReplayNetwork> WordRight; 

		internal GradientTool()
		{
			WordRight = new Dictionary<int, ReplayNetwork>();
		}

		/// <summary>
		/// Rectangles with reversed corners and single cells are ignored, so only true multi-cell
		/// ranges are stored.
		/// </summary>
		internal void GetStreamAsync(int SymReader, int Images, int RootClass, int Component1)
		{
			if (RootClass < SymReader || Component1 < Images) return;
			if (SymReader == RootClass && Images == Component1) return;

			JsonSchemaType Pa = new JsonSchemaType(SymReader, Images, RootClass, Component1);
            TestLength8(Pa);
		}

		private bool GetKey(int WrittenEvents, out ReplayNetwork SecretColumn)
		{
			return WordRight.TryGetValue(WrittenEvents, out SecretColumn);
		}

		/// <summary>
		/// The loop bound is re-read each pass, so a rectangle widened by a merge reaches new
		/// columns, and the outer loop repeats until a full pass changes nothing.
		/// </summary>
		private void TestLength8(JsonSchemaType DBUserName)
		{
			JsonSchemaType pa2;
			do
			{
				pa2 = DBUserName;
				// Starts from the current left edge, which merging can move left, hence the
				// repeat.
				for (int i = DBUserName.Super; i <= DBUserName.IsUnhandled; i++)
				{
					ReplayNetwork pi;
					if (!GetKey(i, out pi))
					{
						pi = new ReplayNetwork();
						WordRight.Add(i, pi);
					}

					pi.CanBind(ref DBUserName);
				}
			}
			while(pa2 != DBUserName);
		}

		/// <summary>
		/// Returns the rectangle holding the cell, or a one-cell range when the column has no
		/// entries or no rectangle covers the row.
		/// </summary>
		internal TXlsCellRange ClearItems(int DotToken, int SendEmails)
		{
			ReplayNetwork pi;
            if (!GetKey(SendEmails, out pi)) return new TXlsCellRange(DotToken, SendEmails, DotToken, SendEmails);

            return pi.TypeForward3(DotToken, SendEmails);
		}
	}

/// <summary>
/// Rectangles for one column, kept sorted by top row and free of row overlaps.
/// </summary>
internal class ReplayNetwork
	{
		readonly List<JsonSchemaType> Blocked;

		internal ReplayNetwork()
		{
			Blocked = new List<JsonSchemaType>();
		}

		/// <summary>
		/// Merges the rectangle with every stored one whose rows overlap, stores the union in place
		/// of the first overlap and removes the rest, and passes the widened rectangle back through
		/// ref.
		/// </summary>
		internal void CanBind(ref JsonSchemaType MeetingInfo)
		{
            if (Blocked.Count == 0)
            {
                Blocked.Add(MeetingInfo);
                return;
            }

            int BestIndex = -1;

            // On an exact top-row match the entry found overlaps, so BestIndex, left at -1, is
            // never used for an insert.
            int BestMatch = Blocked.BinarySearch(MeetingInfo);
            if (BestMatch < 0)
            {
                // Scanning starts one before the insertion point, because the previous rectangle
                // may reach down into the new one.
                BestIndex = ~BestMatch;
                BestMatch = BestIndex - 1;
                if (BestMatch < 0) BestMatch = 0;
            }

            int BestEqualMatc = -1;

            // Example: with rows 1-3 and 8-9 stored, adding 4-8 skips 1-3, then merges with 8-9
            // into 4-9 at index 1.
            int i = BestMatch;
            while (i < Blocked.Count)
            {
                JsonSchemaType p1 = Blocked[i];
                // Rows overlap when each interval starts no later than the other ends, and the
                // columns are widened too.
                if (p1.Fixtures <= MeetingInfo.SymbolFile && p1.SymbolFile >= MeetingInfo.Fixtures)
                {
                    MeetingInfo.Fixtures = Math.Min(p1.Fixtures, MeetingInfo.Fixtures);
                    MeetingInfo.SymbolFile = Math.Max(p1.SymbolFile, MeetingInfo.SymbolFile);
                    MeetingInfo.Super = Math.Min(p1.Super, MeetingInfo.Super);
                    MeetingInfo.IsUnhandled = Math.Max(p1.IsUnhandled, MeetingInfo.IsUnhandled);
                    if (BestEqualMatc < 0)
                    {
                        BestEqualMatc = i;
                    }

                    // The first overlap keeps its slot, and because its top is the smallest seen
                    // the list stays sorted.
                    Blocked[BestEqualMatc] = MeetingInfo;
                    if (BestEqualMatc == i)
                    {
                        i++;
                    }
                    else
                    {
                        // Later overlaps are already part of the union, and i is not advanced
                        // since removal shifts the next item into place.
                        Blocked.RemoveAt(i);
                    }
                }
                else if (i == BestMatch)
                {
                    i++;
                }
                else
                {
                    // The first gap after the start position ends the scan, because later
                    // rectangles start even further down.
                    if (BestEqualMatc < 0)
                    {
                        Blocked.Insert(BestIndex, MeetingInfo);
                    }

                    return;
                }
            }

            // Reached when the scan ran off the end of the list, so a rectangle that merged with
            // nothing goes in at its insertion point.
            if (BestEqualMatc < 0)
            {
                Blocked.Insert(BestIndex, MeetingInfo);
            }	
		}


        /// <summary>
        /// The search compares only top rows, so the probe's other fields do not matter.
        /// </summary>
        internal TXlsCellRange TypeForward3(int GlobalId, int InvalidUri)
        {
            JsonSchemaType AuthorSummary = new JsonSchemaType(GlobalId, 1, GlobalId, 1);
            int index = Blocked.BinarySearch(AuthorSummary);
            if (index < 0)
            {
                // A miss steps back to the last rectangle starting above the row, which is the one
                // that could still cover it.
                index = ~index - 1;
                if (index < 0) index = 0;
            }

            // Checks that slot and the next, since an exact top match or the first slot may be the
            // covering one.
            for (int i = index; i <= index + 1; i++)
            {
                TXlsCellRange cr = FormsAuth(GlobalId, i);
                if (cr != null) return cr;
            }

            return new TXlsCellRange(GlobalId, InvalidUri, GlobalId, InvalidUri);
        }

        /// <summary>
        /// Returns null when the index is past the end or the rectangle's rows do not include the
        /// row.
        /// </summary>
        private TXlsCellRange FormsAuth(int AuthorSummary, int TheProperty)
        {
            if (TheProperty >= Blocked.Count) return null;
            JsonSchemaType p = Blocked[TheProperty];
            if (p.Fixtures <= AuthorSummary && p.SymbolFile >= AuthorSummary)
                return new TXlsCellRange(p.Fixtures, p.Super, p.SymbolFile, p.IsUnhandled);
            return null;
        }
    }

/// <summary>
/// Rectangle value with rows Fixtures to SymbolFile and columns Super to IsUnhandled, though the
/// constructor takes them as top, left, bottom, right.
/// </summary>
internal struct JsonSchemaType : IComparable
    {
        internal int Fixtures;
        internal int SymbolFile;
        internal int Super;
        internal int IsUnhandled;

        public JsonSchemaType(int Devices, int RunningVersion, int IsCount, int AdminDistrict)
        {
            Fixtures = Devices;
            Super = RunningVersion;
            SymbolFile = IsCount;
            IsUnhandled = AdminDistrict;
        }
        /// <summary>
        /// Orders by top row only, which is all the binary searches in ReplayNetwork rely on, while
        /// == compares all four fields.
        /// </summary>
        public int CompareTo(object LivePreview)
        {
            if (!(LivePreview is JsonSchemaType)) return -1;

            JsonSchemaType b = (JsonSchemaType)LivePreview;
            return Fixtures.CompareTo(b.Fixtures);
        }

        public override bool Equals(object Variadic)
        {
            if (!(Variadic is JsonSchemaType)) return false;
            return (JsonSchemaType)Variadic == this;
        }

        /// <summary>
        /// Hashes all four fields, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return GsaslSession.AsTask(new int[] { Fixtures, Super, SymbolFile, IsUnhandled });
        }

        public static bool operator ==(JsonSchemaType AutoSort, JsonSchemaType VarCallsites)
        {
            return AutoSort.Fixtures == VarCallsites.Fixtures &&
                AutoSort.SymbolFile == VarCallsites.SymbolFile &&
                AutoSort.Super == VarCallsites.Super &&
                AutoSort.IsUnhandled == VarCallsites.IsUnhandled;
        }

        public static bool operator !=(JsonSchemaType AutoSort, JsonSchemaType VarCallsites)
        {
            return !(AutoSort == VarCallsites);
        }
    }

	/// <summary>
	/// Rendering options for one image, and WrapNode returns a new object with all seven fields
	/// copied.
	/// </summary>
	internal class JReMatcher
	{
		internal double StreamNotFound;
		internal TUISmoothingMode TokenExpired;
		internal TUIInterpolationMode ExternalUrl;
		internal bool Doubleclick;
		internal TImageNaming Nternal;
		internal TUIColor PlaceInOutput;
        internal bool Native;

        internal JReMatcher()
		{
			PlaceInOutput = FlexCel.Core.TUIColor.Empty;
		}

		public object WrapNode()
		{
			return new JReMatcher
			{
				StreamNotFound = StreamNotFound, TokenExpired = TokenExpired, ExternalUrl = ExternalUrl, Doubleclick = Doubleclick, Nternal = Nternal,
				PlaceInOutput = PlaceInOutput, Native = Native
			};
		}
	}

/// <summary>
/// Pairs a borrowed option object with an image format.
/// </summary>
internal class TailWriter
    {
        [Borrower]
        internal JReMatcher ColumnExtract;
        internal THtmlImageFormat ImportSym;

        internal TailWriter(JReMatcher ResultPath, THtmlImageFormat SomeOtherValue)
        {
            ColumnExtract = ResultPath;
            ImportSym = SomeOtherValue;
        }
    }

/// <summary>
/// Wraps an image and disposes it only when constructed with the ownership flag set, while always
/// dropping the reference.
/// </summary>
internal class HttpService: IDisposable
    {
        internal TUIImage TokenizeOnly;
        readonly bool CurrentTabPage;

        internal HttpService(TUIImage InputType, bool Modify)
        {
            TokenizeOnly = InputType;
            CurrentTabPage = Modify;
        }
        /// <summary>
        /// Safe to call twice, since the reference is cleared after the first call.
        /// </summary>
        public void Dispose()
        {
            if (CurrentTabPage && TokenizeOnly != null)  TokenizeOnly.Dispose();
            TokenizeOnly = null;
            GC.SuppressFinalize(this);
        }
    }

/// <summary>
/// Forwards Tokenize to the stream action given at construction.
/// </summary>
internal class FlexReadBuffer: NotMatcher
    {
        readonly Action<Stream> Intent;

		internal FlexReadBuffer(Action<Stream> DirectionToken)
        {			
            Intent = DirectionToken;
        }

        protected override void Tokenize(Stream Partitions)
        {
            Intent(Partitions);
        }
    }

/// <summary>
/// Builds the PDF structure tree: one workbook element whose children are the sheet elements, each
/// created on demand when a page is tagged.
/// </summary>
internal class ComplexItem: FlexCel.Pdf.IPdfTagActions
        {
            /// <summary>
            /// Ids of finished sheet elements, later passed as the workbook element's children.
            /// </summary>
            readonly List<int> Projector = new List<int>();
            /// <summary>
            /// Workbook element id, -1 until the first page is tagged.
            /// </summary>
            int VirtualMethod = -1;
            FlexCel.Pdf.GetEventArgs DoUntil;
            FlexCel.Pdf.OrderSeats BeginButton;
            int ILOnly;
            bool GitBranchName;
            readonly bool EncryptionKey;
            TSheetType ShowPrevious;


            /// <summary>
            /// The flag is handed to the table-size helper and to each sheet structure.
            /// </summary>
            public ComplexItem(bool NewStartDate)
            {
                EncryptionKey = NewStartDate;
            }

            /// <summary>
            /// TestTwoMaxKeys must have set the row count and sheet type before the first page of a
            /// sheet, because they size the id blocks reserved here.
            /// </summary>
            public void TagsInPage(int Requires, FlexCel.Pdf.IPdfPageTagger UrlReferrer)
            {
                // The workbook id is reserved on the first tagged page, so an export with no pages
                // never gets one.
                if (VirtualMethod <= 0) VirtualMethod = UrlReferrer.GetObjectIds(1);

                if (BeginButton == null)
                {
                    int PageStructBaseId = UrlReferrer.GetObjectIds(1);
                    // Rounds up to whole tables: with 250 rows and a divisor of 100, (249)/100+1
                    // gives 3, and zero rows clamp to 1.
                    int TableCount = (ILOnly - 1) / FlexCel.Pdf.FakeProjection.IsEnumerable(EncryptionKey) + 1;
                    if (TableCount < 1) TableCount = 1;
                    // Chart sheets reserve no table ids and get -1 as the table base.
                    int TableStructBaseId = ShowPrevious == TSheetType.Chart? -1 : UrlReferrer.GetObjectIds(TableCount);
                    int RowStructBaseId = UrlReferrer.GetObjectIds(ILOnly);
                    BeginButton = new FlexCel.Pdf.OrderSeats(PageStructBaseId, TableStructBaseId, TableCount, RowStructBaseId, ILOnly, EncryptionKey, ShowPrevious);
                }
                // Pending items recorded by IsNewLine and Rename are attached to the current sheet
                // structure on the next page, then dropped.
                if (DoUntil != null)
                {
					DoUntil.SendDelete(BeginButton, UrlReferrer);
                    DoUntil = null;
                }

                // When AddSemantic was called, the sheet element is closed after this page, and a
                // new one is started on the next page.
                if (GitBranchName)
                {
                    BeginButton.CheckAll(VirtualMethod, UrlReferrer);
                    Projector.Add(BeginButton.Locality);
                    BeginButton = null;
                    GitBranchName = false;
                }
            }

            /// <summary>
            /// Closes a sheet still open and writes the workbook element with all sheet ids as
            /// children, or does nothing if no page was tagged.
            /// </summary>
            public void TagsTeardown(FlexCel.Pdf.IPdfTeardownTagger ProjectionId)
            {
                if (VirtualMethod < 0) return;
                if (BeginButton != null)
                {
                    BeginButton.CheckAll(VirtualMethod, ProjectionId);
                    Projector.Add(BeginButton.Locality);
                }

                ProjectionId.AddStructTag(VirtualMethod, -1, Projector, "Workbook", null);
            }

            /// <summary>
            /// Maps the custom tag names used here to standard PDF structure types, such as Chart
            /// to Figure and Workbook to Document.
            /// </summary>
            public void DefineRoles(FlexCel.Pdf.IPdfRoleTag ToolName)
            {
                ToolName.AddRole("Chart", "Figure");
                ToolName.AddRole("Chartsheet", "Sect");

				ToolName.AddRole("Diagram", "Figure");

                ToolName.AddRole("Dialogsheet", "Sect");
                ToolName.AddRole("Macrosheet", "Sect");
                ToolName.AddRole("TextBox", "Art");
                ToolName.AddRole("Workbook", "Document");
                ToolName.AddRole("Worksheet", "Sect");
            }

            /// <summary>
            /// Marks the current sheet element to be closed at the end of the next TagsInPage call.
            /// </summary>
            internal void AddSemantic()
			{
                GitBranchName = true;
			}

			/// <summary>
			/// Sets the sheet type and row count used when the next sheet structure is created.
			/// </summary>
			internal void TestTwoMaxKeys(TSheetType AllMemberMaps, int NextTableName)
			{
                ILOnly = NextTableName;
                ShowPrevious = AllMemberMaps;
			}

			/// <summary>
			/// Queues an item on the pending set, creating it when needed, until the next page
			/// flushes it.
			/// </summary>
			internal void IsNewLine(int IsByRef, string SetIsSpecified, ConstSym GetName)
			{
                CreateDelegate();
				DoUntil.TestBAsA(IsByRef, SetIsSpecified, GetName);
			}

			private void CreateDelegate()
			{
                if (DoUntil == null)
                    DoUntil = new FlexCel.Pdf.GetEventArgs();
			}

			/// <summary>
			/// Queues a second kind of item on the same pending set as IsNewLine.
			/// </summary>
			internal void Rename(int RoomId, int MinimumValue, int ChildRules)
			{
				CreateDelegate();
				DoUntil.StylesheetData(RoomId, MinimumValue, ChildRules );
			}
        }
}
