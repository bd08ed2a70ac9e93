/*
 * Builds the lookup tables and CSS text used while rendering a spreadsheet range as HTML.
 * HttpCookie bundles the per-export state: cell-keyed item lists, image records, the hyperlink and
 * internal-link indexes in OpType, and the named-range anchors in SwitchElement. StreamAccess
 * turns each cell format, per scale factor, into a CSS rule body through PersonalInfo. It uses
 * UnCheckedExpr so that formats differing only in properties the CSS ignores, such as borders,
 * share one entry, and identical CSS texts share one class index. Its other sets remember which
 * icons, strings and columns were already emitted, so each is written once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using FlexCel.Core;
namespace FlexCel.Render
{
	#region Internal Classes
	#pragma warning disable 1591
	#nullable disable

	/// <summary>
	/// Groups the state for one export; the constructor substitutes an empty TCssInformation when
	/// none is given.
	/// </summary>
	internal class HttpCookie
	{
		internal DomRegion MD5Size = new DomRegion();
		internal BoolParser IdNumber = new BoolParser();
		internal ImageWriter LogEvent = new ImageWriter();
		internal OpType AppSecret = new OpType();
		internal BoundKind LessThanRole = new BoundKind();
		[Borrower]
		internal StreamAccess CommandVersion;
		internal TCssInformation Nternal;
		[Borrower]
		internal TSheetSelector RetryButton;

		internal IHtmlFontEvent NoInterface;
		internal TUIColor BottomPt;
		internal ObjectDef Foreground = new ObjectDef();
		internal DiscardedSym UriTemplate;
		internal SwitchElement SubjFillType = new SwitchElement();

		public HttpCookie(TCssInformation ClassType, TSheetSelector ScrollViewer, IHtmlFontEvent PropertyMaps, TUIColor ColumnType)
		{
			RetryButton = ScrollViewer;
			NoInterface = PropertyMaps;
			if (ClassType == null) Nternal = new TCssInformation(null, null);
			else  Nternal = ClassType;
			// Must run after Nternal is assigned, since the cache is read from whichever
			// TCssInformation ended up there; the reference is shared with that instance, not
			// created here.
			CommandVersion = Nternal.DynamicKeyword;
			BottomPt = ColumnType;
		}
	}

	/// <summary>
	/// Maps a cell key, the long that QnADialog.AppendRow builds from a pair of ints, to every item
	/// registered at that cell.
	/// </summary>
	internal class DomRegion: Dictionary<long, UIRequest[]>
	{
		/// <summary>
		/// Appends the item by copying the cell's array into one a slot longer, so a cell with two
		/// earlier items ends with three, in insertion order; the first item for a cell gets a
		/// one-element array.
		/// </summary>
		public void WriteObjectID(int LanguageParser, int Evaluating, UIRequest InpcProperty)
		{
			long t = QnADialog.AppendRow(LanguageParser, Evaluating);
			if (TryGetValue(t, out UIRequest[] cur) )
			{
				UIRequest[] newarr = new UIRequest[cur.Length + 1];
				Array.Copy(cur, 0, newarr, 0, cur.Length);
				newarr[cur.Length] = InpcProperty;
				cur = newarr;
			}
			else
			{
				cur = new UIRequest[1];				
				cur[0] = InpcProperty;
			}

			// Needed in both branches: the grown array is a new object, so the dictionary entry
			// must be replaced.
			this[t] = cur;
		}

		/// <summary>
		/// Scans the block of ObjectCount by TokenGenerator positions starting at (IsTypeBuilder,
		/// CurrentResult); a hit at offset (i, j) lands in WideSpaceWidth[i, j]. The result array
		/// is created only at the first hit, so with no hits or a zero-sized block the out value
		/// stays null and the method returns false.
		/// </summary>
		public bool GetTwoArgs(int IsTypeBuilder, int CurrentResult, int ObjectCount, int TokenGenerator, out UIRequest[,][] WideSpaceWidth)
		{
			WideSpaceWidth = null;
			for (int i = 0; i < ObjectCount; i ++)
				for (int j = 0; j < TokenGenerator; j++)
				{
					if (TryGetValue(QnADialog.AppendRow(IsTypeBuilder + i, CurrentResult + j), out UIRequest[] Captcha))
					{
						WideSpaceWidth ??= new UIRequest[ObjectCount, TokenGenerator][];
						WideSpaceWidth[i, j] = Captcha;
					}
				}

			return WideSpaceWidth != null;
		}
	}

	internal class ObjectDef
	{
		private readonly Dictionary<int, bool> Tooltip = new Dictionary<int, bool>();

		/// <summary>
		/// Returns true only when every position from HasBeenSet to HasBeenSet + IsGuid - 1 is
		/// already recorded, and a count of zero returns true. On a miss it records HasBeenSet only
		/// when IsGuid is 1, so a single-position query works as a first-time test: the first call
		/// for 7 returns false and stores 7, later calls return true. Longer spans are never
		/// recorded.
		/// </summary>
		internal bool ForAllMembers(int HasBeenSet, int IsGuid)
		{
			for(int i = 0; i < IsGuid; i++)
			{
				if (!Tooltip.ContainsKey(HasBeenSet + i))
				{
					if (IsGuid == 1) Tooltip.Add(HasBeenSet, true);
					return false;
				}
			}
			return true;
		}
	}

	internal class ClientBase
	{
		internal int Filenames;
		internal int LowLink;
		internal string IsHighlighting;
		internal string Persisted;
		internal bool BlobData;
		internal THtmlImageFormat CancelButton;

		/// <summary>
		/// The third argument goes to IsHighlighting and the last one to Persisted.
		/// </summary>
		internal ClientBase(int CurrentSchema, int HasFiles, string RangeStop, bool ColonToken, THtmlImageFormat Durable, string ViewModelType)
		{
			Filenames = CurrentSchema;
			LowLink = HasFiles;
			IsHighlighting = RangeStop;
			BlobData = ColonToken;
			CancelButton = Durable;
			Persisted = ViewModelType;
		}
	}

	internal class BoolParser: List<ClientBase>
	{

	}

	internal class WackyPerson
	{
		internal THeaderAndFooterPos TotalSend;
		internal string FlagOverride;
		internal string Unlocked;
		internal bool AssemblyFlags;
		internal THtmlImageFormat CModReqD;

		/// <summary>
		/// The second argument goes to FlagOverride and the last one to Unlocked.
		/// </summary>
		internal WackyPerson(THeaderAndFooterPos MarshalInfo, string ShouldReset, bool Minimum, THtmlImageFormat CachedChunks, string FoldersPath)
		{
			TotalSend = MarshalInfo;
			FlagOverride = ShouldReset;
			AssemblyFlags = Minimum;
			CModReqD = CachedChunks;
			Unlocked = FoldersPath;
		}
	}

	internal class ImageWriter: List<WackyPerson>
	{
	}

	/// <summary>
	/// Maps a cell key from QnADialog.AppendRow to the index of the hyperlink anchored there, and
	/// collects the targets of in-workbook links that point into the active sheet, either as cell
	/// addresses or as encoded named-range keys.
	/// </summary>
	internal class OpType : Dictionary<long, int>
	{
		private readonly HashSet<TCellAddress> IsArg = new HashSet<TCellAddress>();
		private readonly HashSet<string> Exceptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Hyperlinks are walked from the highest index down, so when several start at the same
		/// cell the stored value ends as the lowest index. Only links whose top-left cell lies
		/// inside StringB are mapped, but every link on the active sheet has its target checked.
		/// </summary>
		internal void WriteDocument(ExcelFile InvalidScheme, TXlsCellRange StringB)
		{
			string CurrentSheetName = InvalidScheme.SheetName;
			for (int i = InvalidScheme.HyperLinkCount; i > 0; --i)
			{
				var hRange = InvalidScheme.GetHyperLinkCellRange(i);
				if (hRange.Top >= StringB.Top && hRange.Top <= StringB.Bottom &&
					hRange.Left >= StringB.Left && hRange.Left <= StringB.Right)
					this[QnADialog.AppendRow(hRange.Top, hRange.Left)] = i;

				AddPolicy(InvalidScheme, i, CurrentSheetName);
			}

			// Other sheets are visited by changing ActiveSheet on the clone, not on InvalidScheme,
			// and their links are still matched against the active sheet's name.
			ExcelFile xls2 = InvalidScheme.LightClone();
			for (int SAXT = 1; SAXT <= xls2.SheetCount; SAXT++)
			{
				if (SAXT == InvalidScheme.ActiveSheet) continue;
				xls2.ActiveSheet = SAXT;
				for (int i = xls2.HyperLinkCount; i > 0; --i)
				{
					AddPolicy(xls2, i, CurrentSheetName);
				}
			}
		}

		/// <summary>
		/// Only CurrentWorkbook links with a non-empty text mark count. A mark that parses as a
		/// cell reference is kept only when its sheet equals Information ignoring case, and it is
		/// stored with an upper-invariant sheet name and both absolute flags false. A mark that is
		/// not a cell reference is tried as a named range, and its encoded key goes to Exceptions.
		/// </summary>
		private void AddPolicy(ExcelFile FullyTrusted, int AsBsonSymbol, string Information)
		{
			THyperLink h = FullyTrusted.GetHyperLink(AsBsonSymbol);
			if (h.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(h.TextMark))
			{
				TCellAddress CellAddress = new TCellAddress();
				if (CellAddress.TrySetCellRef(h.TextMark))
				{
					if (string.Equals(CellAddress.Sheet, Information, StringComparison.OrdinalIgnoreCase))
						IsArg.Add(new TCellAddress(CellAddress.Sheet.ToUpperInvariant(), CellAddress.Row, CellAddress.Col, false, false));
				}
				else if (LongMinValue(FullyTrusted, h.TextMark, out string TheFixedKey, out _)) Exceptions.Add(TheFixedKey);
			}
		}

		/// <summary>
		/// True when AddPolicy recorded the address; entries hold an upper-invariant sheet name and
		/// both absolute flags false, so lookups should be built the same way.
		/// </summary>
		internal bool TryDequeue(TCellAddress FixedValue)
		{
			return IsArg.Contains(FixedValue);
		}


		/// <summary>
		/// Escapes a name so that only ASCII letters and digits pass through unchanged: an
		/// underscore becomes two, and any other character becomes its UTF-16 code in uppercase hex
		/// wrapped in underscores. For example "My Sheet-1" gives "My_20_Sheet_2D_1". Because '-'
		/// is always escaped, the '-' that TestDouble and ExpectedLength put between parts can't
		/// come from the parts themselves.
		/// </summary>
		private static string LineBreak(string StreetName)
		{
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < StreetName.Length; i++)
			{
				char c = StreetName[i];
	  
				if (c >= '0' && c <= '9') sb.Append(c);
				else if (c >= 'A' && c <= 'Z') sb.Append(c);
				else if (c >= 'a' && c <= 'z') sb.Append(c);
				else if (c == '_') sb.Append("__");
				else
				{
					sb.Append('_');
					sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)c);
					sb.Append('_');
				}           
			}

			return sb.ToString();
		}

		/// <summary>
		/// Key for a named range: escaped sheet, '-', escaped name; LongMinValue and StopSSH both
		/// build keys this way, so entries in Exceptions match.
		/// </summary>
		internal static string TestDouble(string TextEditor, string Asserts) 
		{
			return LineBreak(TextEditor) + "-" + LineBreak(Asserts);
		}

		/// <summary>
		/// Key for a cell: escaped sheet, '-', the column letters from
		/// TCellAddress.EncodeColumn(Employee), then IsUnique as the row in invariant digits; the
		/// column and row parts are not escaped.
		/// </summary>
		internal static string ExpectedLength(string IsDefined, int IsUnique, int Employee)
		{
			return 
				LineBreak(IsDefined) + "-" + TCellAddress.EncodeColumn(Employee) + IsUnique.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// True when an in-workbook link, as recorded by AddPolicy, targets the named range
		/// CurrentHealth on sheet IsConnected.
		/// </summary>
		internal bool StopSSH(string IsConnected, string CurrentHealth)
		{
			return Exceptions.Contains(TestDouble(IsConnected,  CurrentHealth));
		}


		/// <summary>
		/// Resolves a link mark, with or without a sheet, to a named range. A bare name is looked
		/// up as local to the active sheet first and then with sheet scope 0; a qualified one must
		/// name an existing sheet. The range found must also point to a sheet between 1 and
		/// SheetCount. On success Repeatcount becomes that sheet's name and ClientMode its
		/// TestDouble key; on any failure ClientMode stays null.
		/// </summary>
		internal bool LongMinValue(ExcelFile DefaultClosed, string TheGuid2, out string ClientMode, out string Repeatcount)
		{
			Repeatcount = "";
			ClientMode = null;

			if (!TCellAddress.TryParseSheet(TheGuid2, out Repeatcount, out string PageOptions)) return false;

			TXlsNamedRange nr;
			if (string.IsNullOrEmpty(Repeatcount))
			{
				nr = DefaultClosed.GetNamedRange(PageOptions, -1, DefaultClosed.ActiveSheet);
				nr ??= DefaultClosed.GetNamedRange(PageOptions, -1, 0);
			}
			else
			{
				int SheetIsFrozen = DefaultClosed.GetSheetIndex(Repeatcount, false);
				if (SheetIsFrozen < 1 || SheetIsFrozen > DefaultClosed.SheetCount) return false;
				nr = DefaultClosed.GetNamedRange(PageOptions, -1, SheetIsFrozen);
			}

			if (nr == null) return false;

			if (nr.SheetIndex < 1 || nr.SheetIndex > DefaultClosed.SheetCount) return false;

			Repeatcount = DefaultClosed.GetSheetName(nr.SheetIndex);
			ClientMode = TestDouble(Repeatcount, PageOptions);

			return true;
		}

	}

	
	/// <summary>
	/// Groups sheet-scoped named ranges by the sheet and top-left cell they start at, keyed by
	/// MethodProps.
	/// </summary>
	internal class SwitchElement: Dictionary<MethodProps, TXlsNamedRange[]>
	{
		/// <summary>
		/// Walks names from the last index down, skipping built-in names and those with SheetIndex
		/// 0 or below, so each array lists the names sharing an anchor in descending index order.
		/// </summary>
		internal void AddOperator(ExcelFile MaxDocuments)
		{
			for (int Mapsize = MaxDocuments.NamedRangeCount; Mapsize > 0; Mapsize--)
			{
				TXlsNamedRange nr = MaxDocuments.GetNamedRange(Mapsize);
				if (nr.BuiltIn || nr.SheetIndex <= 0) continue;

				MethodProps key = new MethodProps(nr.SheetIndex, nr.Top, nr.Left);
				if (TryGetValue(key, out TXlsNamedRange[] items))
				{
					// Array.Resize replaces the local reference with a new array, so the
					// dictionary entry must be written back afterwards.
					Array.Resize(ref items, items.Length + 1);
					items[items.Length - 1] = nr;

					this[key] = items;
				}
				else this[key] = new TXlsNamedRange[] { nr };
			}
		}
	}

	/// <summary>
	/// Caches CSS built for cell formats and tracks what has been emitted. RouteValues holds one
	/// table per scale factor, keyed by format with UnCheckedExpr; TokenParameter maps each
	/// distinct CSS text to its class index.
	/// </summary>
	internal class StreamAccess
	{

		private readonly Dictionary<double, Dictionary<TFlxFormat, PersonalInfo>> RouteValues;
		private readonly Dictionary<TFlxFont, string> AskArguments;
		private readonly Dictionary<string, int> TokenParameter;
		private readonly Dictionary<TConditionalFormatCustomIconDef, bool> SystemClass;
		private readonly Dictionary<string, string> ListName;
		private readonly HashSet<string> DayOfYear;
		/// <summary>
		/// One bit per column, bit i - 1 for column i, set once ResolveUsing has reported that
		/// column.
		/// </summary>
		private readonly BitArray Unsubscribed = new BitArray(0);

		internal StreamAccess()
		{
			RouteValues = new Dictionary<double, Dictionary<TFlxFormat, PersonalInfo>>();
			AskArguments = new Dictionary<TFlxFont, string>();
			TokenParameter = new Dictionary<string, int>();
			SystemClass = new Dictionary<TConditionalFormatCustomIconDef, bool>();
			ListName = new Dictionary<string, string>();
			DayOfYear = new HashSet<string>();
		}

		/// <summary>
		/// Registers the format for scale TypeCharacter unless an equal format is already there.
		/// The font event is raised only the first time a font is seen, and its FontFamily is
		/// cached in AskArguments; names containing a space are single-quoted first, so "Times New
		/// Roman" is offered as 'Times New Roman'. In that case the event and PersonalInfo both use
		/// a clone of the format.
		/// </summary>
		public void CopyAELToSEL(ExcelFile Parents, IHtmlFontEvent TheGuid1, TFlxFormat Somethings, TUIColor ItemsAdded, double TypeCharacter)
		{
			if (!RouteValues.TryGetValue(TypeCharacter, out Dictionary<TFlxFormat, PersonalInfo> Values))
			{
				Values = new Dictionary<TFlxFormat, PersonalInfo>(new UnCheckedExpr());
				RouteValues.Add(TypeCharacter, Values);
			}

			if (Values.ContainsKey(Somethings)) return;

			TFlxFormat StartIndex = Somethings;
			PersonalInfo pi;

			if (!AskArguments.TryGetValue(Somethings.Font, out string ff))
			{
				string Ngen = Somethings.Font.Name;
				string Nname = Ngen;
				if (Ngen != null && Ngen.IndexOf(' ') >= 0) Nname = "'" + Ngen + "'";

				StartIndex = (TFlxFormat)Somethings.Clone();

				HtmlFontEventArgs FontArgs = new HtmlFontEventArgs(Parents, StartIndex.Font, Nname);
				TheGuid1?.DoHtmlFont(FontArgs);
				ff = FontArgs.FontFamily;
				AskArguments.Add(Somethings.Font, ff);
			}

			// The entry is offered the next free index, but if another format already produced
			// identical CSS text it takes that text's index. With classes 0 and 1 taken, a new
			// text gets 2, while a text equal to class 0's reuses 0 and leaves the count at 2.
			pi = new PersonalInfo(Parents, StartIndex, TokenParameter.Count, ff, ItemsAdded, TypeCharacter);

			if (TokenParameter.TryGetValue(pi.ExecPath, out int SchemaStarted)) pi.LineKey = SchemaStarted;
			else TokenParameter.Add(pi.ExecPath, pi.LineKey);

			Values.Add(Somethings, pi);
		}

		/// <summary>
		/// Throws KeyNotFoundException if CopyAELToSEL was not called for this format and scale;
		/// XorOperator is the non-throwing form.
		/// </summary>
		public PersonalInfo this[TFlxFormat LabelText, double BlogDate]
		{
			get
			{
				//No need to test, as styles are copied, they should be here.
				return RouteValues[BlogDate][LabelText];
			}
		}

		internal bool XorOperator(TFlxFormat RealObject, double PressAnyKey, out PersonalInfo SeatInfo)
		{
			if (!RouteValues.TryGetValue(PressAnyKey, out Dictionary<TFlxFormat, PersonalInfo> Values))
			{
				SeatInfo = default(PersonalInfo);
				return false;
			}

			return Values.TryGetValue(RealObject, out SeatInfo);
		}


		/// <summary>
		/// Count of distinct CSS texts, which is also the next index CopyAELToSEL hands out.
		/// </summary>
		internal int IsConditional
		{
			get
			{
				return TokenParameter.Count;
			}
		}


		/// <summary>
		/// Returns true the first time a given icon is seen and false afterwards; TestBsonInt64 and
		/// ParseDateIso do the same for their string sets.
		/// </summary>
		public bool IsModule(TConditionalFormatCustomIconDef Tenant)
		{
			if (SystemClass.ContainsKey(Tenant)) return false;

			SystemClass[Tenant] = true;
			return true;
		}

		public bool TestBsonInt64(string TheTextBox)
		{
			if (ListName.ContainsKey(TheTextBox)) return false;

			ListName[TheTextBox] = TheTextBox;
			return true;
		}

		public bool ParseDateIso(string Queues)
		{
			if (DayOfYear.Contains(Queues)) return false;

			DayOfYear.Add(Queues);
			return true;
		}

		/// <summary>
		/// Reports through FromFormat each column from DisplayTime to EpochPosition, inclusive and
		/// 1-based, whose width is above zero, but only once across all calls, since reported
		/// columns stay marked. The bit array grows to EpochPosition with new bits false and never
		/// shrinks. DisplayTime must be at least 1, as column i uses bit i - 1.
		/// </summary>
		public void ResolveUsing(ExcelFile SampleSize,int DisplayTime, int EpochPosition, Action<int> FromFormat)
		{
			if (Unsubscribed.Length < EpochPosition) Unsubscribed.Length = EpochPosition;

			for (int i = DisplayTime; i <= EpochPosition; i++)
			{
				if (SampleSize.GetColWidth(i, true) > 0 && !Unsubscribed[i - 1])
				{
					Unsubscribed.Set(i - 1, true);
					FromFormat?.Invoke(i);
				}
			}
		}

		/// <summary>
		/// CSS texts in dictionary order, not sorted, unlike OptionalList and RequiredArity, which
		/// return sorted copies.
		/// </summary>
		public IEnumerable<string> PrivateWrite
		{
			get
			{
				return TokenParameter.Keys;
			}
		}

		public IEnumerable<TConditionalFormatCustomIconDef> EraseSelection
		{
			get
			{
				return SystemClass.Keys;
			}
		}

		public IEnumerable<string> OptionalList
		{
			get
			{
				string[] res = ListName.Keys.ToArray();
				Array.Sort(res);
				return res;
			}
		}

		public IEnumerable<string> RequiredArity
		{
			get
			{
				string[] res = DayOfYear.ToArray();
				Array.Sort(res);
				return res;
			}
		}

		/// <summary>
		/// The live bit array, not a copy, so changes made through it affect ResolveUsing.
		/// </summary>
		public BitArray Geolocation
		{
			get { return Unsubscribed; }
		}

		/// <summary>
		/// Throws KeyNotFoundException for a text that was never registered.
		/// </summary>
		internal int ErrorsEnvelope(string ConfigLock)
		{ return TokenParameter[ConfigLock]; }
	}

	/// <summary>
	/// Treats two formats as equal when they match on what the generated CSS uses: fill, font
	/// color, size, style and name, both alignments, and wrapping; borders and all other properties
	/// are ignored.
	/// </summary>
	internal class UnCheckedExpr : IEqualityComparer<TFlxFormat>
	{
		#region IEqualityComparer<TFlxFormat> Members

		public bool Equals(TFlxFormat AutoFlush, TFlxFormat EncodedMacKey)
		{
			if (ReferenceEquals(AutoFlush, EncodedMacKey)) return true;
			if (AutoFlush == null) return false;
			if (EncodedMacKey == null) return false;

			// The fill comparison depends on the pattern: gradients compare the gradient, solid
			// fills the foreground color, and any other pattern the background color plus whether
			// both are None.
			if (AutoFlush.FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				if (EncodedMacKey.FillPattern.Pattern != TFlxPatternStyle.Gradient) return false;
				if (!Equals(AutoFlush.FillPattern.Gradient, EncodedMacKey.FillPattern.Gradient)) return false;
			}
			else if (AutoFlush.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				if (EncodedMacKey.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
				if (AutoFlush.FillPattern.FgColor != EncodedMacKey.FillPattern.FgColor) return false;
			}
			else
			{
				if (EncodedMacKey.FillPattern.Pattern == TFlxPatternStyle.Solid || EncodedMacKey.FillPattern.Pattern == TFlxPatternStyle.Gradient) return false;
				if ((AutoFlush.FillPattern.Pattern == TFlxPatternStyle.None) != (EncodedMacKey.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
				if (AutoFlush.FillPattern.BgColor != EncodedMacKey.FillPattern.BgColor) return false;
			}
			//Borders don't go in CSS.

			if (AutoFlush.Font.Color != EncodedMacKey.Font.Color) return false;
			if (AutoFlush.Font.Size20 != EncodedMacKey.Font.Size20) return false;
			if (AutoFlush.Font.Style != EncodedMacKey.Font.Style) return false;
			if (AutoFlush.Font.Name != EncodedMacKey.Font.Name) return false;

			if (AutoFlush.HAlignment != EncodedMacKey.HAlignment) return false;
			if (AutoFlush.VAlignment != EncodedMacKey.VAlignment) return false;

			if (AutoFlush.WillWrap != EncodedMacKey.WillWrap) return false;

			return true;
		}

		/// <summary>
		/// Hashes the same fields Equals compares, with the fill reduced by AddCssAsset the same
		/// way, so formats Equals treats as equal hash alike.
		/// </summary>
		public int GetHashCode(TFlxFormat MaxPageSize)
		{
			return Genders.UpdateValue(new object[]
			{
				AddCssAsset(MaxPageSize),
				MaxPageSize.Font.Color,
				MaxPageSize.Font.Size20,
				(int)MaxPageSize.Font.Style,
				MaxPageSize.Font.Name,
				(int)MaxPageSize.HAlignment,
				(int)MaxPageSize.VAlignment,
				MaxPageSize.WillWrap
			});
		}

		private static int AddCssAsset(TFlxFormat FormatMessage)
		{
			if (FormatMessage.FillPattern.Pattern == TFlxPatternStyle.Gradient) return FormatMessage.FillPattern.Gradient.GetHashCode();
			if (FormatMessage.FillPattern.Pattern == TFlxPatternStyle.Solid) return FormatMessage.FillPattern.FgColor.GetHashCode();
			return FormatMessage.FillPattern.BgColor.GetHashCode();
		}
		#endregion
	}
		

	/// <summary>
	/// A CSS rule body with its class index, ordered by ordinal comparison of the text.
	/// </summary>
	internal struct PersonalInfo: IComparable
	{
		internal int LineKey;
		internal string ExecPath;
	
		#region CSS=>HTML
		/// <summary>
		/// Builds the rule body from the format and closes it with " }" and Environment.NewLine;
		/// the selector and opening brace are not part of ExecPath.
		/// </summary>
		public PersonalInfo(ExcelFile Buffers, TFlxFormat TestValue, int CallZone, string BuilderStack,  TUIColor MyCookie, double MainRuleSet)
		{
			LineKey = CallZone;
			ExecPath = TestTDelegate(Buffers, TestValue, BuilderStack, MyCookie, MainRuleSet, false)
				+ " }" + Environment.NewLine;
		}
		#endregion
		#region HTML=>CSS
		public PersonalInfo(int HasClrType, string ReadingMode)
		{
			LineKey = HasClrType;
			ExecPath = ReadingMode;
		}
		#endregion

		
		/// <summary>
		/// Writes one CSS declaration per line. The background follows the fill: a gradient as
		/// background, a solid fill from the foreground color, other patterns from the background
		/// color, and None only when FaultedReason is non-empty, using the automatic color resolved
		/// against it. When VersionFile is true and alignment is general, text-align is left out.
		/// </summary>
		internal static string TestTDelegate(ExcelFile Street2, TFlxFormat NoWildcardUri, string IsFooBarred, TUIColor FaultedReason, double SelectAny, bool VersionFile)
		{
			StringBuilder sb = new StringBuilder();

			if (NoWildcardUri.FillPattern.Pattern == TFlxPatternStyle.Gradient) MovePointLeft(Street2, NoWildcardUri.FillPattern.Gradient, sb, FaultedReason);
			else if (NoWildcardUri.FillPattern.Pattern == TFlxPatternStyle.Solid) IsCorrupt(Street2, NoWildcardUri.FillPattern.FgColor, sb, FaultedReason);
			else if (NoWildcardUri.FillPattern.Pattern == TFlxPatternStyle.None) { if (!FaultedReason.IsEmpty) IsCorrupt(Street2, TExcelColor.Automatic, sb, FaultedReason); }
			else IsCorrupt(Street2, NoWildcardUri.FillPattern.BgColor, sb, FaultedReason);

			TestCountZero(sb, "  color:" + CachedMethods.UpperCaseTest(Street2, NoWildcardUri.Font.Color, Colors.Black) + ";");
			sb.Append("  font-size:");
			// Size20 is in twentieths of a point, scaled by SelectAny: 220 at 1.5 gives 11 * 1.5 =
			// "16.5", and 200 at 1 gives "10".
			sb.Append((NoWildcardUri.Font.Size20 / 20.0 * SelectAny).ToString("0.##", CultureInfo.InvariantCulture));
			TestCountZero(sb, "pt;");

			String ss = (NoWildcardUri.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
			TestCountZero(sb, "  font-weight:" + ss + ";");

			String si = (NoWildcardUri.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
			TestCountZero(sb, "  font-style:" + si + ";");

			TestCountZero(sb, "  font-family:" + IsFooBarred + ";");

			String ha = TestBsonNull(NoWildcardUri, true);
			if (!VersionFile || NoWildcardUri.HAlignment != THFlxAlignment.general)
				TestCountZero(sb, "  text-align:" + ha + ";");

			// Justify, distributed and any unlisted vertical alignment fall back to top.
			String va = "top";
			switch (NoWildcardUri.VAlignment)
			{
				case TVFlxAlignment.top:
					va = "top";
					break;
				case TVFlxAlignment.center:
					va = "middle";
					break;
				case TVFlxAlignment.bottom:
					va = "bottom";
					break;

				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
				default:
					break;
			}
			TestCountZero(sb, "  vertical-align:" + va + ";");

			String w = NoWildcardUri.WillWrap ? "normal" : "nowrap";
			TestCountZero(sb, "  white-space:" + w + ";");
			return sb.ToString();
		}

		/// <summary>
		/// General and unlisted values give left; fill, justify and distributed give justify only
		/// when QuotedName is true, otherwise left.
		/// </summary>
		public static string TestBsonNull(TFlxFormat LockHandler, bool QuotedName)
		{
			string ha = "left";
			switch (LockHandler.HAlignment)
			{
				case THFlxAlignment.left:
					ha = "left";
					break;
				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					ha = "center";
					break;
				case THFlxAlignment.right:
					ha = "right";
					break;
				case THFlxAlignment.fill:
				case THFlxAlignment.justify:
				case THFlxAlignment.distributed:
					if (QuotedName) ha = "justify";
					break;
				case THFlxAlignment.general:
				default:
					break;
			}
			return ha;
		}

		/// <summary>
		/// Resolves the color against the workbook and SourceTypes; nothing is written when the
		/// result is empty.
		/// </summary>
		private static void IsCorrupt(ExcelFile WholeSalePrice, TExcelColor IsNonVariant, StringBuilder PreviousPage, TUIColor SourceTypes)
		{				
			TUIColor c = IsNonVariant.ToColor(WholeSalePrice, SourceTypes);
			if (c.IsEmpty) return;
			TestCountZero(PreviousPage, "  background-color:" + THtmlColors.GetColor(c) + ";");
		}

		/// <summary>
		/// Adds ", color position%" for each stop, so a stop at 0.25 adds its color followed by "
		/// 25%"; a null array gives "".
		/// </summary>
		private static string WriteRawData(ExcelFile JsonResponses, TGradientStop[] LineTrackers, TUIColor AsGuid)
		{
			string stop = "";

			if (LineTrackers == null) return stop;

			foreach (TGradientStop s in LineTrackers)
			{
				TUIColor Color = s.Color.ToColor(JsonResponses, AsGuid);
				stop += ", " + THtmlColors.GetColor(Color) + " " + (s.Position * 100).ToString(CultureInfo.InvariantCulture) + "%";
			}

			return stop;
		}

		/// <summary>
		/// Linear gradients map to linear-gradient with the angle shifted by 90, so a rotation of 0
		/// becomes 90deg; rectangular ones map to a radial ellipse centered at Left and Top as
		/// percentages. Null or other gradient types give "".
		/// </summary>
		public static string GetClassLayout(ExcelFile MasterKey, TExcelGradient RemovalLength, TUIColor IsEverAssigned)
		{
			if (RemovalLength == null) return "";
			if (RemovalLength.GradientType == TGradientType.Linear)
			{
				TExcelLinearGradient g = (TExcelLinearGradient)RemovalLength;
				return "linear-gradient(" + (90 + g.RotationAngle).ToString(CultureInfo.InvariantCulture) + "deg" + WriteRawData(MasterKey, g.Stops, IsEverAssigned) + ")";
			}
			else if (RemovalLength.GradientType == TGradientType.Rectangular)
			{
				TExcelRectangularGradient g = (TExcelRectangularGradient)RemovalLength;
				return "radial-gradient(ellipse at " + (g.Left * 100).ToString(CultureInfo.InvariantCulture) + "% " 
					+ (g.Top * 100).ToString(CultureInfo.InvariantCulture) + "%" 
					+ WriteRawData(MasterKey, g.Stops, IsEverAssigned) + ")";
			}
			else return "";
		}

		private static void MovePointLeft(ExcelFile IsFiltering, TExcelGradient LogPath, StringBuilder VisualTop, TUIColor ScopeCompleted)
		{
			string val = GetClassLayout(IsFiltering, LogPath, ScopeCompleted);
			if (string.IsNullOrEmpty(val)) return;

			TestCountZero(VisualTop, "  background: " + val +  ";");
		}

		/// <summary>
		/// Uses "\r\n" on every platform, unlike the Environment.NewLine added after " }".
		/// </summary>
		private static void TestCountZero(StringBuilder IsPartialOnly, string Downloadurl)
		{
			IsPartialOnly.Append(Downloadurl);
			IsPartialOnly.Append("\r\n");
		}

		#region IComparable Members
		/// <summary>
		/// An argument that FlxUtils.IsValType does not yield as a PersonalInfo makes this return
		/// -1, placing this instance before it.
		/// </summary>
		public int CompareTo(object BirthDay)
		{
			if (!FlxUtils.IsValType(BirthDay, out PersonalInfo adv2)) return -1;

			return string.Compare(ExecPath, adv2.ExecPath, StringComparison.Ordinal);
		}
		#endregion
	}
	#pragma warning restore 1591
	#nullable restore
	#endregion
}
