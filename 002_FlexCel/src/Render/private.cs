/*
 * Supports rendering a workbook sheet as HTML and CSS. A state object bundles the caches that live
 * through one export. MvxSourceStep turns cell formats into CSS text with shared numeric class
 * indices, using GoogleGraph to decide when two formats count as the same. IntIComparer records
 * hyperlink positions and the in-workbook link targets so anchors can be emitted. RouteConfig and
 * FormatFlags store merged spans and answer which span covers a cell. HttpUtility and BaseSource
 * write an image to a file and swallow only one specific IO failure.
 */
namespace FlexCel.Render
{
	using System; 
	using System.Collections.Generic; 
	using System.Text; 
	using System.Globalization;
	using System.Drawing;

	using FlexCel.Core;


	/// <summary>
	/// Holds the shared state for one export; each cache is created empty here and filled by later
	/// calls.
	/// </summary>
	internal sealed class Win32Error
	{
		internal PostUserData CntThreads;
		internal LongPair BaseUri;
		internal LevelsEffect Secondary;
		internal IntIComparer EqualValues;
		internal MvxSetup IsIdentity;
		[Borrower]
		internal MvxSourceStep ClusterSizeCmd;
		internal TCssInformation Description;
		[Borrower]
		internal TSheetSelector QueriedType;
		internal IHtmlFontEvent Locations;
		internal TUIColor VimTextBuffer;
		internal FloatConstant ChunkHeader;
		internal RouteConfig Mappings;
		internal THtmlExportState ModuleLoader;

		/// <summary>
		/// A null CorType is replaced by an empty TCssInformation, so Description is never null.
		/// ClusterSizeCmd is read from Description afterwards, so it must be assigned after the
		/// null check.
		/// </summary>
		public Win32Error(TCssInformation CorType, TSheetSelector RouteParam, IHtmlFontEvent Drawable, TUIColor ErrorStream)
		{
			this.QueriedType = RouteParam;

			this.CntThreads = new PostUserData();
			this.BaseUri =new LongPair();
			this.Secondary = new LevelsEffect();
			this.EqualValues = new IntIComparer();
			this.IsIdentity = new MvxSetup();
			this.Locations = Drawable;
			if (CorType == null)
			{
				this.Description = new TCssInformation(null, null);
			}
			else
			{
				this.Description = CorType;
			}
			this.ClusterSizeCmd = Description.DiskName;
			this.VimTextBuffer = ErrorStream;
			this.ChunkHeader = new FloatConstant();
		}

	}

	/// <summary>
	/// Immutable record whose fields are all set once by the constructor below.
	/// </summary>
	internal sealed class CircularBuffer
	{
		internal readonly int SetResult;
		internal readonly int Inputs;
		internal readonly int YyDefRed;
		internal readonly int Mkrefany;
		internal readonly string InstanceName;
		internal readonly bool HiddenProperty;
		internal readonly bool RBrace;
		internal readonly int NotMapped1;
		internal readonly TUISize CatchUpError;
		internal readonly TUIRectangle Importable;
		internal readonly TPointF ExpectedXml;
		internal readonly string MasTable;
		internal readonly string StopReading;
		internal readonly string UNSUCCESSFUL;
		internal readonly int Unspecified;
		internal readonly THtmlImageFormat CheckStates;
		internal readonly string ColumnWidths;

		internal CircularBuffer(int ControllerType, int ElseBlock, int Evaluator, int IsConnected, string SelectedThread, bool AdjustTime, bool IsPublicAPI, int LoginLabel, TUISize ExpectedUser, TPointF CssClass, TUIRectangle ServiceTypes,
			string AllEvents1, string IgnoreCase, string IsProtected, int IsDoubleColon, THtmlImageFormat HasYield, string IndentXml)
		{
			this.SetResult = ControllerType;
			this.Inputs = ElseBlock;
			this.YyDefRed = Evaluator;
			this.Mkrefany = IsConnected;
			this.InstanceName = SelectedThread;
			this.HiddenProperty = AdjustTime;
			this.RBrace = IsPublicAPI;
			this.NotMapped1 = LoginLabel;
			this.CatchUpError = ExpectedUser;
			this.Importable = ServiceTypes;
			this.ExpectedXml = CssClass;
			this.MasTable = AllEvents1;
			this.StopReading = IgnoreCase;
			this.UNSUCCESSFUL = IsProtected;
			this.Unspecified = IsDoubleColon;
			this.CheckStates = HasYield;
			this.ColumnWidths = IndentXml;
		}
	}

	/// <summary>
	/// Maps a packed (first, second) key from SomeFormatter.IsReadOnly to every CircularBuffer
	/// added at that position, in insertion order.
	/// </summary>
	internal sealed class PostUserData:Dictionary<long, CircularBuffer[]>
	{
		/// <summary>
		/// Appending copies into a new array one slot longer. For example, two stored entries
		/// become a three-entry array with Column last. The new array is then stored back under the
		/// same key.
		/// </summary>
		public void GetCollection(int ServerVariable, int InMemory, CircularBuffer Column)
		{
			long key = SomeFormatter.IsReadOnly(ServerVariable, InMemory);
			if (TryGetValue(key, out CircularBuffer[] columns))
			{
				CircularBuffer[] temp = new CircularBuffer[columns.Length + 1];
				System.Array.Copy(columns, 0, temp, 0, columns.Length);
				temp[columns.Length] = Column;
				columns = temp;
			}
			else
			{
				columns = new CircularBuffer[1];
				columns[0] = Column;
			}
			this[key] = columns;
		}

		/// <summary>
		/// Scans an AsyncState by AllFolders block whose corner is (LetKeyword, HasVariables). For
		/// example, corner (5,3) with size 2x2 probes (5,3), (5,4), (6,3) and (6,4). The jagged
		/// result is allocated only on the first hit, and cells with no entries stay null. When
		/// nothing matches, the output stays null and the method returns false.
		/// </summary>
		public bool FindConference(int LetKeyword, int HasVariables, int AsyncState, int AllFolders, out CircularBuffer[,][] ReplicaSetName)
		{
			ReplicaSetName = null;
			for (int r = 0; r < AsyncState; r++)
			{
				for (int c = 0; c < AllFolders; c++)
				{
					if (TryGetValue(SomeFormatter.IsReadOnly(LetKeyword + r, HasVariables + c), out CircularBuffer[] a))
					{
						if (ReplicaSetName == null) ReplicaSetName = new CircularBuffer[AsyncState, AllFolders][];
						ReplicaSetName[r, c] = a;
					}
				}
			}
			return ReplicaSetName != null;
		}

	}

	/// <summary>
	/// Remembers integer keys to answer "already seen?" queries.
	/// </summary>
	internal sealed class FloatConstant
	{
		private readonly Dictionary<int, bool> ByAddress = new Dictionary<int, bool>();

		public FloatConstant()
		{
		}

		/// <summary>
		/// Returns true only when every key from LabelIndent to LabelIndent+ActualSize-1 is
		/// present, and an ActualSize of 0 returns true without checking. A key is recorded only
		/// when ActualSize is 1, so a single-key call is a test-and-set: the first call returns
		/// false and marks the key, and a repeat call returns true.
		/// </summary>
		internal bool ToStringTest(int LabelIndent, int ActualSize)
		{
			for (int i = 0; i < ActualSize; i++)
			{
				if (!ByAddress.ContainsKey(LabelIndent + i))
				{
					if (ActualSize == 1) ByAddress.Add(LabelIndent, true);
					return false;
				}
			}
			return true;
		}
	}


	/// <summary>
	/// Plain data record set by its constructor.
	/// </summary>
	internal sealed class NulloBehavior
	{
		internal int DelegateTypes;
		internal int NoEvent;
		internal string JobDataMap;
		internal string Effect;
		internal bool ToAs2Pattern;
		internal THtmlImageFormat Digested;

		internal NulloBehavior(int HasSecurity, int IsBinary, string MasterTable, bool Sections, THtmlImageFormat OsVersion, string MethodHandle)
		{
			this.DelegateTypes = HasSecurity;
			this.NoEvent = IsBinary;
			this.JobDataMap = MasterTable;
			this.ToAs2Pattern = Sections;
			this.Digested = OsVersion;
			this.Effect = MethodHandle;
		}
	}

	/// <summary>
	/// Ordered list of NulloBehavior records with no extra behavior.
	/// </summary>
	internal sealed class LongPair : List<NulloBehavior>
	{
	}

	/// <summary>
	/// Plain data record set by its constructor.
	/// </summary>
	internal sealed class YubikeyResult
	{
		internal THeaderAndFooterPos NoTitle;
		internal string FlagStatic;
		internal string SYNCHRONIZE;
		internal bool CharBuffer;
		internal THtmlImageFormat ArgumentCount;

		internal YubikeyResult(THeaderAndFooterPos KeysPerIndex, string SpecificName, bool ContentToShow, THtmlImageFormat CssResponse, string Relations)
		{
			this.NoTitle = KeysPerIndex;
			this.FlagStatic = SpecificName;
			this.CharBuffer = ContentToShow;
			this.ArgumentCount = CssResponse;
			this.SYNCHRONIZE = Relations;
		}
	}

	/// <summary>
	/// The dictionary maps a packed top-left cell key to a hyperlink index. SecondPage holds cell
	/// targets of internal links, and Handler2Mock holds escaped sheet-name keys of named-range
	/// targets.
	/// </summary>
	internal sealed class IntIComparer : Dictionary<long, int>
	{
		private HashSet<TCellAddress> SecondPage = new HashSet<TCellAddress>();
		private HashSet<string> Handler2Mock = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Hyperlinks are walked from last to first. When two links share a top-left cell inside
		/// the range, the lower index is written last and wins. Targets are then collected from
		/// every other sheet through a clone whose ActiveSheet is switched, not through
		/// ShowTitleBar. Only targets on the active sheet's name are kept, because SheetName is
		/// captured before the loop.
		/// </summary>
		internal void FindCombiner(ExcelFile ShowTitleBar, TXlsCellRange IsDocumentType)
		{
			string SheetName = ShowTitleBar.SheetName;
			for (int i = ShowTitleBar.HyperLinkCount; i > 0; i--)
			{
				TXlsCellRange r = ShowTitleBar.GetHyperLinkCellRange(i);
				if (r.Top >= IsDocumentType.Top && r.Top <= IsDocumentType.Bottom && r.Left >= IsDocumentType.Left && r.Left <= IsDocumentType.Right)
				{
					this[SomeFormatter.IsReadOnly(r.Top, r.Left)] = i;
				}

				SchedulerError(ShowTitleBar, i, SheetName);
			}

			ExcelFile f = ShowTitleBar.LightClone();

			for (int i = 1; i <= f.SheetCount; i++)
			{
				if (i != ShowTitleBar.ActiveSheet)
				{
					f.ActiveSheet = i;

					for (int j = f.HyperLinkCount; j > 0; j--)
					{
						SchedulerError(f, j, SheetName);
					}
				}
			}
		}

		/// <summary>
		/// Only current-workbook links with a non-empty TextMark are considered. A mark that parses
		/// as a cell reference is stored with an uppercased sheet and both relative flags false, so
		/// lookups through GetStreamCount must be built the same way. Any other mark is tried as a
		/// named range.
		/// </summary>
		private void SchedulerError(ExcelFile IsoDateUtc, int SourceProjects, string Buffers)
		{
			THyperLink h = IsoDateUtc.GetHyperLink(SourceProjects);
			if (h.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(h.TextMark))
			{
				TCellAddress c = new TCellAddress();
				if (c.TrySetCellRef(h.TextMark))
				{
					if (string.Equals(c.Sheet, Buffers, StringComparison.OrdinalIgnoreCase))
					{
						SecondPage.Add(new TCellAddress(c.Sheet.ToUpperInvariant(), c.Row, c.Col, false, false));
					}
				}
				else
				{
					if (Partition(IsoDateUtc, h.TextMark, out string k, out string SheetKey))
					{
						Handler2Mock.Add(k);
					}
				}
			}
		}

		internal bool GetStreamCount(TCellAddress FindCoffeeShop)
		{
			return SecondPage.Contains(FindCoffeeShop);
		}
		/// <summary>
		/// Escapes a string so that only ASCII letters, digits and underscores remain. Letters and
		/// digits are kept, '_' becomes "__", and any other char becomes '_' plus its hex code plus
		/// '_'. For example, "Sheet 1" becomes "Sheet_20_1". Doubling the underscore keeps escapes
		/// distinguishable from literal underscores.
		/// </summary>
		private static string FromUnixTime(string Lowercase)
		{
			StringBuilder b = new StringBuilder();

			for (int i = 0; i < Lowercase.Length; i++)
			{
				char ch = Lowercase[i];
				if (ch >= '0' && ch <= '9')
				{
					b.Append(ch);
				}
				else if (ch >= 'A' && ch <= 'Z')
				{
					b.Append(ch);
				}
				else if (ch >= 'a' && ch <= 'z')
				{
					b.Append(ch);
				}
				else if (ch == '_')
				{
					b.Append("__");
				}
				else
				{
					b.Append("_");
					b.AppendFormat(CultureInfo.InvariantCulture,
						"{0:X}", (ushort)ch);
					b.Append("_");
				}
			}

			return b.ToString();
		}

		/// <summary>
		/// Joins two escaped parts with "-". Escaped text never contains '-', so the split point
		/// stays unambiguous.
		/// </summary>
		internal static string TestFindType(string ValueAsInt, string Asserted)
		{
			return FromUnixTime(ValueAsInt) + "-" + FromUnixTime(Asserted);
		}

		/// <summary>
		/// Builds a key from the escaped sheet name, "-", the encoded column, then the row number
		/// in invariant digits.
		/// </summary>
		internal static string ReadCache(string ReceivedEvents, int NavigateBack, int InStandbyMode)
		{
			return FromUnixTime(ReceivedEvents) + "-" + TCellAddress.EncodeColumn(InStandbyMode) + NavigateBack.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// True when a named-range target on sheet Serializer with name MinLength was collected by
		/// FindCombiner.
		/// </summary>
		internal bool SendOk(string Serializer, string MinLength)
		{
			return Handler2Mock.Contains(TestFindType(Serializer, MinLength));
		}

		/// <summary>
		/// Without a sheet prefix, the name is looked up first on the active sheet and then with
		/// sheet argument 0. With a prefix, the sheet must resolve within 1..SheetCount. The found
		/// range must also sit on a sheet in that span. IsDefault is then replaced by the real
		/// sheet name, so the key built here matches keys built from the range itself.
		/// </summary>
		internal bool Partition(ExcelFile LineHeight, string Statements, out string IsLocalHoliday, out string IsDefault)
		{
			IsDefault = ""; IsLocalHoliday = null;
			if (!TCellAddress.TryParseSheet(Statements, out IsDefault, out string RangeName))
			{
				return false;
			}

			TXlsNamedRange r;
			if (string.IsNullOrEmpty(IsDefault))
			{
				r = LineHeight.GetNamedRange(RangeName, -1, LineHeight.ActiveSheet);
				if (r == null) r = LineHeight.GetNamedRange(RangeName, -1, 0);
			}
			else
			{
				int sheetIndex = LineHeight.GetSheetIndex(IsDefault, false);
				if (sheetIndex < 1 || sheetIndex > LineHeight.SheetCount) return false;
				r = LineHeight.GetNamedRange(RangeName, -1, sheetIndex);
			}

			if (r == null)
				return false;

			if (r.SheetIndex < 1 || r.SheetIndex > LineHeight.SheetCount)
				return false;

			IsDefault = LineHeight.GetSheetName(r.SheetIndex);
			IsLocalHoliday = TestFindType(IsDefault, RangeName);

			return true;
		}
	}
	


	/// <summary>
	/// Caches CSS text per scale and format, and gives each distinct CSS text one integer class
	/// index.
	/// </summary>
	internal sealed class MvxSourceStep
	{
		private Dictionary<double, Dictionary<TFlxFormat, LinearDiamond>> TestRunTime;

		private Dictionary<TFlxFont, string> ZeroPad;


		/// <summary>
		/// We use the key py = cssclass + font to accumulate class names, so we don't have duplicated classes.
		/// </summary>
		private Dictionary<string, int> AssemblyTask;


		internal MvxSourceStep()
		{
			TestRunTime = new Dictionary<double, Dictionary<TFlxFormat, LinearDiamond>>();
			ZeroPad = new Dictionary<TFlxFont, string>();
			AssemblyTask = new Dictionary<string, int>();
		}

		/// <summary>
		/// The per-scale cache uses GoogleGraph, so formats that differ only in properties not
		/// written to CSS share one entry. Each TFlxFont's family is resolved once: it is quoted
		/// when it contains a space, and the event handler may replace it. Class indices come from
		/// AssemblyTask.Count, so they run 0, 1, 2 in registration order. Identical CSS text
		/// produced at another scale reuses the earlier index instead of taking a new one.
		/// </summary>
		public void ComputeAlign(ExcelFile UseCheckpoints, IHtmlFontEvent ZoomOut, TFlxFormat EndCharacters, TUIColor RealMethodName, double IsReturnValue)
		{
			if (!TestRunTime.TryGetValue(IsReturnValue, out Dictionary<TFlxFormat, LinearDiamond> cachedFormats))
			{
				cachedFormats = new Dictionary<TFlxFormat, LinearDiamond>(new GoogleGraph());
				TestRunTime.Add(IsReturnValue, cachedFormats);
			}
			if (cachedFormats.ContainsKey(EndCharacters)) return; //Performance: no need to check again.

			TFlxFormat tempFormat = EndCharacters;
			if (!ZeroPad.TryGetValue(EndCharacters.Font, out string originalFont))
			{
				string st = EndCharacters.Font.Name;
				string quotedFont = st;
				if (st != null && st.IndexOf(' ') >= 0)
				{
					quotedFont = "'" + st + "'";
				}

				tempFormat = (TFlxFormat)EndCharacters.Clone();
				HtmlFontEventArgs e = new HtmlFontEventArgs(UseCheckpoints, tempFormat.Font, quotedFont);
				ZoomOut?.DoHtmlFont(e);
				originalFont = e.FontFamily;
				ZeroPad.Add(EndCharacters.Font, originalFont);
			}

			LinearDiamond nfr = new LinearDiamond(UseCheckpoints, tempFormat, AssemblyTask.Count, originalFont, RealMethodName, IsReturnValue);
			if (AssemblyTask.TryGetValue(nfr.JobsByGroup, out int classes))
			{
				nfr.EnvPrefix = classes;
			}
			else
			{
				AssemblyTask.Add(nfr.JobsByGroup, nfr.EnvPrefix);
			}
			cachedFormats.Add(EndCharacters, nfr);
		}

		/// <summary>
		/// Throws if ComputeAlign was never called for this scale and format. DoKeyRelease is the
		/// non-throwing form.
		/// </summary>
		public LinearDiamond this[TFlxFormat TypeAttr, double ResetEmailSent]
		{
			get
			{
				return TestRunTime[ResetEmailSent][TypeAttr];
			}
		}

		internal bool DoKeyRelease(TFlxFormat OnceProperties, double IsResolved, out LinearDiamond FillText)
		{
			if (!TestRunTime.TryGetValue(IsResolved, out Dictionary<TFlxFormat, LinearDiamond> clases))
			{
				FillText = default(LinearDiamond);
				return false;
			}

			return clases.TryGetValue(OnceProperties, out FillText);
		}

		/// <summary>
		/// Number of distinct CSS texts registered, which is also the next index that ComputeAlign
		/// would assign.
		/// </summary>
		internal int MeetingInfo { get { return AssemblyTask.Count; } }
		public IEnumerable<string> Weight { get { return AssemblyTask.Keys; } }

		/// <summary>
		/// Throws when JobName is not a registered CSS text.
		/// </summary>
		internal int ClearPageImpl(string JobName)
		{
			return AssemblyTask[JobName];
		}
	}

	/// <summary>
	/// Compares formats only on the fields that ExplicitUnsafe turns into CSS.
	/// </summary>
	internal sealed class GoogleGraph : IEqualityComparer<TFlxFormat>

	{
		/// <summary>
		/// A solid fill compares only FgColor. Other fills must agree on being None or not, and
		/// then compare BgColor. This mirrors which color ExplicitUnsafe paints.
		/// </summary>
		public bool Equals(TFlxFormat Artist, TFlxFormat KILOMETERS)
		{
			//First the numbers (they are fastest to compare).
			if (Artist.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				if (KILOMETERS.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
				if (Artist.FillPattern.FgColor != KILOMETERS.FillPattern.FgColor) return false;
			}
			else
			{
				if (KILOMETERS.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
				if ((Artist.FillPattern.Pattern == TFlxPatternStyle.None) != (KILOMETERS.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
				if (Artist.FillPattern.BgColor != KILOMETERS.FillPattern.BgColor) return false;
			}
			
			if (Artist.Font.Color != KILOMETERS.Font.Color) return false;
			if (Artist.Font.Size20 != KILOMETERS.Font.Size20) return false;
			if (Artist.Font.Style != KILOMETERS.Font.Style) return false;
			if (Artist.Font.Name != KILOMETERS.Font.Name) return false;			
			if (Artist.HAlignment != KILOMETERS.HAlignment) return false;
			if (Artist.VAlignment != KILOMETERS.VAlignment) return false;
			if (Artist.WillWrap != KILOMETERS.WillWrap) return false;
			return true;
		}

		/// <summary>
		/// Hashes the same color choice as Equals, so formats that compare equal get equal hash
		/// codes.
		/// </summary>
		public int GetHashCode(TFlxFormat UnknownSender)
		{
			return LeafLabel.GetBitArray(
				UnknownSender.FillPattern.Pattern == TFlxPatternStyle.Solid ? UnknownSender.FillPattern.FgColor : UnknownSender.FillPattern.BgColor,
				UnknownSender.Font.Color,
				UnknownSender.Font.Size20,
				(int)UnknownSender.Font.Style,
				UnknownSender.Font.Name,
				(int)UnknownSender.HAlignment,
				(int)UnknownSender.VAlignment,
				UnknownSender.WillWrap);
		}

	}

	/// <summary>
	/// EnvPrefix is the class index. JobsByGroup is the declaration text closed by " }" and a
	/// newline, with no selector or opening brace.
	/// </summary>
	internal struct LinearDiamond : IComparable
	{
		internal int EnvPrefix;
		internal string JobsByGroup;

		/// <summary>
		/// The text is built with FormatProvider false, so text-align is always written, even for
		/// general alignment.
		/// </summary>
		public LinearDiamond(ExcelFile FavIcon, TFlxFormat Following, int TextConvert, string LabelToken,
			TUIColor TravelMode, double TextArea)
		{
			this.EnvPrefix = TextConvert;
			JobsByGroup = ExplicitUnsafe(FavIcon, Following, LabelToken, TravelMode, TextArea, false) + " }" + Environment.NewLine;
		}

		public LinearDiamond(int SentimentScore, string IntoIdentifier)
		{
			this.EnvPrefix = SentimentScore;
			this.JobsByGroup = IntoIdentifier;
		}

		/// <summary>
		/// A solid fill paints FgColor, and any other pattern except None paints BgColor. None
		/// paints the automatic color only when Evaluating is not empty. Font size is Size20/20
		/// times DoubleValue, so 220 at scale 1.5 gives "16.5pt" and at scale 1 gives "11pt".
		/// General alignment falls back to "left" unless FormatProvider drops text-align. Vertical
		/// justify and distributed fall back to "top".
		/// </summary>
		internal static string ExplicitUnsafe(ExcelFile OriginalPath, TFlxFormat RemovedText,
			string HandleSize, TUIColor Evaluating, double DoubleValue, bool FormatProvider)
		{
			StringBuilder s = new StringBuilder();

			if (RemovedText.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				ToCapiKeyBlob(OriginalPath, RemovedText.FillPattern.FgColor, s, Evaluating);
			}
			else
				if (RemovedText.FillPattern.Pattern == TFlxPatternStyle.None)
				{
					if (!Evaluating.IsEmpty)
						ToCapiKeyBlob(OriginalPath, TExcelColor.Automatic, s, Evaluating);
				}

				else
					ToCapiKeyBlob(OriginalPath, RemovedText.FillPattern.BgColor, s, Evaluating);

			AddLine(s, "  color:" + FooResolver.GetTeam(OriginalPath, RemovedText.Font.Color, Colors.Black) + ";");
			s.Append("  font-size:");
			s.Append((RemovedText.Font.Size20 / 20d * DoubleValue).ToString("0.#", CultureInfo.InvariantCulture));
			AddLine(s, "pt;");
			string s1 = (RemovedText.Font.Style &
				TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
			AddLine(s, "  font-weight:" + s1 + ";");
			string s2 = (RemovedText.Font.Style &
				TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
			AddLine(s, "  font-style:" + s2 + ";");
			AddLine(s, "  font-family:" + HandleSize + ";");
			string s3 = "left";
			switch (RemovedText.HAlignment)
			{
				case THFlxAlignment.left:
					s3 = "left";
					break;
				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					s3 = "center";
					break;
				case THFlxAlignment.right:
					s3 = "right";
					break;
				case THFlxAlignment.fill:
				case THFlxAlignment.justify:
				case THFlxAlignment.distributed:
					s3 = "justify";
					break;
				case THFlxAlignment.general:
					break;
			}

			if (!FormatProvider || RemovedText.HAlignment != THFlxAlignment.general)
				AddLine(s, "  text-align:" + s3 + ";");

			string s4 = "top";
			switch (RemovedText.VAlignment)
			{
				case TVFlxAlignment.top:
					s4 = "top";
					break;
				case TVFlxAlignment.center:
					s4 = "middle"; //center is not supported in css spec for vertical-align
					break;
				case TVFlxAlignment.bottom:
					s4 = "bottom";
					break;
				case TVFlxAlignment.justify:
					break;
				case TVFlxAlignment.distributed:
					break;
			}

			AddLine(s, "  vertical-align:" + s4 + ";");
			string s5 = RemovedText.WillWrap ? "normal" : "nowrap";
			AddLine(s, "  white-space:" + s5 + ";");

			return s.ToString();
		}

		/// <summary>
		/// Resolves the Excel color against IsLarge and writes nothing when the result is empty.
		/// </summary>
		private static void ToCapiKeyBlob(ExcelFile TheBool2, TExcelColor NoDefaultValue, StringBuilder UpdateDelay, TUIColor IsLarge)
		{
			TUIColor col = NoDefaultValue.ToColor(TheBool2, IsLarge);
			if (col.IsEmpty) return;

			AddLine(UpdateDelay, "  background-color:" + THtmlColors.GetColor(col) + ";");
		}

		/// <summary>
		/// Always ends lines with "\r\n", while the struct's closing line uses Environment.NewLine.
		/// </summary>
		private static void AddLine(StringBuilder Classification, string AdapterType)
		{
			Classification.Append(AdapterType);
			Classification.Append("\r\n");
		}

		/// <summary>
		/// Orders by CSS text with an ordinal compare and ignores the index. Any non-LinearDiamond
		/// object sorts as -1.
		/// </summary>
		public int CompareTo(object RotationY)
		{
			if (!(RotationY is LinearDiamond))
				return -1;

			LinearDiamond f2 = (LinearDiamond)RotationY;
			return string.Compare(JobsByGroup, f2.JobsByGroup, StringComparison.Ordinal);
		}
	}

	#region Cell Probes
	/// <summary>
	/// Maps each integer key to a FormatFlags list of spans that cover that key.
	/// </summary>
	internal sealed class RouteConfig
	{
		internal Dictionary<int, FormatFlags> UserDocument;

		internal RouteConfig()
		{
			UserDocument = new Dictionary<int, FormatFlags>();
		}

		/// <summary>
		/// Inverted ranges and single cells are ignored, so only real spans are stored.
		/// </summary>
		internal void InsertAfter(int SegmentCount, int Extends, int ImageLinks, int SUCCEEDED)
		{
			if (ImageLinks < SegmentCount || SUCCEEDED < Extends) return;
			if (SegmentCount == ImageLinks && Extends == SUCCEEDED) return;

			SharedSteps cellSpan = new SharedSteps(SegmentCount, Extends, ImageLinks, SUCCEEDED);
			PartialReset(cellSpan);
		}

		private bool LinkClicked(int Filters, out FormatFlags NumberOfErrors)
		{
			return UserDocument.TryGetValue(Filters, out NumberOfErrors);
		}

		/// <summary>
		/// Merging can widen MyChild through ref, so the pass repeats until a full pass leaves it
		/// unchanged. For example, a new span over keys 5-6 that overlaps a stored span over keys
		/// 3-5 grows to 3-6, and the next pass also registers it under keys 3 and 4.
		/// </summary>
		private void PartialReset(SharedSteps MyChild)
		{
			//If we overlap more than one range, we need to repeat the unite method until there are no overlaps.
			SharedSteps oldCellSpan;
			do
			{
				oldCellSpan = MyChild;
				for (int i = MyChild.WindCnt2; i <= MyChild.AdditionalInfo; i++)
				{
					if (!LinkClicked(i, out FormatFlags list))
					{
						list = new FormatFlags();
						UserDocument.Add(i, list);
					}

					list.IsOnSurface(ref MyChild);
				}

			} while (oldCellSpan != MyChild);
		}

		/// <summary>
		/// If no span is stored for SizeOfToken or none covers OffsetLayer, the result is the
		/// one-cell range at (OffsetLayer, SizeOfToken).
		/// </summary>
		internal TXlsCellRange DecrementTest(int OffsetLayer, int SizeOfToken)
		{
			if (!this.LinkClicked(SizeOfToken, out FormatFlags list))
			{
				return new TXlsCellRange(OffsetLayer, SizeOfToken, OffsetLayer, SizeOfToken);
			}

			return list.OddModTwoPow(OffsetLayer, SizeOfToken);
		}

	}

	/// <summary>
	/// Keeps a sorted list of spans that never overlap on the Identifiers..DisposeMe interval.
	/// </summary>
	internal sealed class FormatFlags
	{
		private List<SharedSteps> HeightTree;

		internal FormatFlags()
		{
			HeightTree = new List<SharedSteps>();
		}

		/// <summary>
		/// Overlap means the Identifiers..DisposeMe intervals intersect. Every overlapping entry is
		/// folded into DisplayName, which is written to the first overlapping slot, and later
		/// overlapping slots are removed. The widened DisplayName flows back to PartialReset. If
		/// nothing overlaps, it is inserted at the sorted position.
		/// </summary>
		internal void IsOnSurface(ref SharedSteps DisplayName)
		{
			if (HeightTree.Count == 0)
			{
				HeightTree.Add(DisplayName);
				return;
			}

			int insertAt = -1;

			int startAt = HeightTree.BinarySearch(DisplayName);
			if (startAt < 0)
			{
				insertAt = ~startAt;
				startAt = insertAt - 1; //This element might overlap.
				if (startAt < 0) startAt = 0;
			}

			int FlagImplicit = -1; //We want to keep the original id, not the new idx.
			int i = startAt;
			while (i < HeightTree.Count)
			{
				SharedSteps cmpo = HeightTree[i];
				if (cmpo.Identifiers <= DisplayName.DisposeMe && cmpo.DisposeMe >= DisplayName.Identifiers)
				{
					DisplayName.Identifiers = Math.Min(cmpo.Identifiers, DisplayName.Identifiers);
					DisplayName.DisposeMe = Math.Max(cmpo.DisposeMe, DisplayName.DisposeMe);
					DisplayName.WindCnt2 = Math.Min(cmpo.WindCnt2, DisplayName.WindCnt2);
					DisplayName.AdditionalInfo = Math.Max(cmpo.AdditionalInfo, DisplayName.AdditionalInfo);

					if (FlagImplicit < 0) FlagImplicit = i;
					HeightTree[FlagImplicit] = DisplayName;
					if (FlagImplicit == i) //We don't need to remove the element.
					{
						i++; //skip one, so we can continue the loop.
					}
					else
					{
						HeightTree.RemoveAt(i);
					}
				}
				else if (i == startAt)
				{
					i++; // We don't want to stop at the first, since the non overlapping might be after this one.
				}
				else
				{
					if (FlagImplicit < 0) HeightTree.Insert(insertAt, DisplayName);
					return;
				}
			}
			if (FlagImplicit < 0) HeightTree.Insert(insertAt, DisplayName);
		}

		/// <summary>
		/// Because stored spans never overlap, only the entry before the search point and the one
		/// at it can contain IdCodeKey, so only two indices are probed.
		/// </summary>
		internal TXlsCellRange OddModTwoPow(int IdCodeKey, int TotalIndexSize)
		{
			SharedSteps byteImplicit = new SharedSteps(IdCodeKey, 1, IdCodeKey, 1);

			int startAt = HeightTree.BinarySearch(byteImplicit);
			if (startAt < 0)
			{
				startAt = ~startAt - 1; //This element might overlap.
				if (startAt < 0) startAt = 0;
			}

			for (int i = startAt; i <= startAt + 1; i++)
			{
				TXlsCellRange hlf = GenAssign(IdCodeKey, i);
				if (hlf != null) return hlf;
			}

			return new TXlsCellRange(IdCodeKey, TotalIndexSize, IdCodeKey, TotalIndexSize);
		}

		/// <summary>
		/// Returns null for an index past the end or a span not covering PrimaryKeySql, so the
		/// caller moves on.
		/// </summary>
		private TXlsCellRange GenAssign(int PrimaryKeySql, int IsConstrained)
		{
			if (IsConstrained >= HeightTree.Count) return null;

			SharedSteps cmpo = HeightTree[IsConstrained];
			if (cmpo.Identifiers <= PrimaryKeySql && cmpo.DisposeMe >= PrimaryKeySql)
			{
				return new TXlsCellRange(cmpo.Identifiers, cmpo.WindCnt2, cmpo.DisposeMe, cmpo.AdditionalInfo);
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Plain pair of values set by the constructor.
	/// </summary>
	internal sealed class EnumUtils
	{
		[Borrower]
		internal SyncStatus StartsLine;
		internal THtmlImageFormat Minfos;

		internal EnumUtils(SyncStatus AutoHideSize, THtmlImageFormat PrevTokenKind)
		{
			this.StartsLine = AutoHideSize;
			this.Minfos = PrevTokenKind;
		}
	}

	/// <summary>
	/// Wraps an image and disposes it only when MemberIdString was true at construction.
	/// </summary>
	internal sealed class Composer : IDisposable
	{
		private readonly bool MemberIdString;
		internal TUIImage MaxJsonLength;

		internal Composer(TUIImage ProgressDialog, bool RetryToolTip)
		{
			this.MaxJsonLength = ProgressDialog;
			this.MemberIdString = RetryToolTip;
		}

		/// <summary>
		/// Clearing MaxJsonLength makes a second Dispose call do nothing.
		/// </summary>
		public void Dispose()
		{
			if (MemberIdString && MaxJsonLength != null) MaxJsonLength.Dispose();
			MaxJsonLength = null;
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Writes content to a file, with the stream body supplied by NeedsId.
	/// </summary>
	internal abstract class HttpUtility
	{
		protected abstract void NeedsId(System.IO.Stream ExitKindToken);

		/// <summary>
		/// CreateNew is used unless PersistIfNull allows overwriting with Create, and the file is
		/// opened with no sharing. retry becomes true once the file is open, so failures while
		/// writing always rethrow. An IOException is swallowed only when both flags are true, the
		/// open itself failed, ExecuteMethod.InsertAll() holds and IntSize returns false. The
		/// failure is then only traced.
		/// </summary>
		internal void HomogenizeImpl(bool AsLocalTime, bool PersistIfNull, string Arbiters)
		{
			bool retry = false;
			try
			{
				System.IO.FileMode mode = System.IO.FileMode.CreateNew;
				if (PersistIfNull) mode = System.IO.FileMode.Create;

				using (System.IO.FileStream str = new System.IO.FileStream(Arbiters, mode, System.IO.FileAccess.Write, System.IO.FileShare.None))
				{
					retry = true;
					NeedsId(str);
				}
			}
			catch (System.IO.IOException e)  //Only IO Exceptions aren't catastrophic errors.
			{
				if (!AsLocalTime) throw;
				if (!PersistIfNull) throw;

				if (retry) throw;
				if (!ExecuteMethod.InsertAll()) throw;

				if (IntSize(e)) throw;

				if (FlexCelTrace.CommentUri)
					FlexCelTrace.UnFrameData(new THtmlSaveSharingViolationError(e.Message, Arbiters));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices. MethodImplOptions.NoInlining)]
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static bool IntSize(System.IO.IOException AllModifiers)
		{
			int hr = 0;
			try
			{
				//We need to use GetHRForException instead of the HR property, so we just get the better description.
				hr = System.Runtime.InteropServices.Marshal.GetHRForException(AllModifiers);
			}
			catch (System.Security.SecurityException) { }

			if (hr != unchecked((int)0x80070020)) return true;

			return false;
		}
	}

	/// <summary>
	/// Saves the held image into the stream, in the format mapped from CurrentHi by
	/// FooResolver.EvaluateAs.
	/// </summary>
	internal class BaseSource: HttpUtility
	{
		[Borrower]
		private readonly TUIImage CurveB;
		private readonly THtmlImageFormat CurrentHi;

		internal BaseSource(TUIImage ThrowError, THtmlImageFormat CanExecute)
		{
			this.CurveB = ThrowError;
			this.CurrentHi = CanExecute;
		}

		protected override void NeedsId(System.IO.Stream MessageCounter)
		{
			CurveB.Save(MessageCounter, FooResolver.EvaluateAs(this.CurrentHi));
		}
	}
	#endregion
}
