/*
 * Holds the lookup tables that one spreadsheet-to-HTML rendering keeps while it runs, and SigType
 * receives or creates one of each so they travel together. ClassWithEnum turns cell formats into
 * numbered CSS rule bodies built by NewsDialog, and formats whose CSS text comes out identical
 * share a number. NamespaceEntry records which cells and named ranges are targets of in-workbook
 * hyperlinks, and which hyperlink starts at each cell of a range. GsaslException stores
 * rectangular ranges per column and answers which range covers a given cell. FnMode and
 * StorageMessage index items and named ranges by position, and the remaining classes are plain
 * records and lists; each table is filled by its own method before it is queried.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	//This class encapsulates a variant record
	internal class SigType
	{
		internal FnMode Managed;
		internal AMapEntry DockablePane;
		internal TeamsSample DbgStart;
		internal NamespaceEntry Evaluated;
		internal CopyInput StatePlayback;

		[FlexCel.Core.Borrower]
		internal ClassWithEnum InputStream;
		internal IHtmlFontEvent StateHasItems;
		internal SimpleVariable Breaking;
		internal TCssInformation ClauseRole;
		[FlexCel.Core.Borrower]
		internal TSheetSelector BlockCaretRaw;
		internal TUIColor OrderTotal;
		internal GsaslException ConfirmCreate;
		internal StorageMessage SETTING;

		/// <summary>
		/// Tables passed in (sheet selector, font event, colour) are kept as given and the rest
		/// start empty. With a null TenantType, a TCssInformation without a writer is created, and
		/// InputStream is always read from whichever TCssInformation ends up in ClauseRole, so the
		/// two stay paired.
		/// </summary>
		public SigType(TCssInformation TenantType, TSheetSelector ConversationId, IHtmlFontEvent FormValues, TUIColor HasBody)
		{
		    BlockCaretRaw = ConversationId;
            Managed = new FnMode();
            DockablePane = new AMapEntry();
            DbgStart = new TeamsSample();
            Evaluated = new NamespaceEntry();
            StatePlayback = new CopyInput();
            StateHasItems = FormValues;
			ClauseRole = TenantType ?? new TCssInformation((TextWriter)null, null);

			InputStream = ClauseRole.ColumnJobGroup;
            OrderTotal = HasBody;
            Breaking = new SimpleVariable();
		}
    }
	//This class encapsulates a variant record
	internal class ScrollUtils
	{
		internal readonly int AllFlags;
		internal readonly int Watcher;
		internal readonly int Specials;
		internal readonly int StartedDialog;
		internal readonly string Exceptions;
		internal readonly bool Mirror;
		internal readonly bool Singletons;
		internal readonly int StateDisabled;
		internal readonly TUISize HasPaddingLeft;
		internal readonly TUIRectangle FamANDAssem;
		internal readonly TPointF CommitCountCmd;
		internal readonly string InputHint;
		internal readonly string DwHighDateTime;
		internal readonly string InitFixture;
		internal readonly int Author;
		internal readonly THtmlImageFormat Ident;
		internal readonly string Future;

		internal ScrollUtils(int Folders, int IsEmptyTag, int BundleState, int Information, string Pathname, bool Chrome, bool SpriteList, int UserStackFrame, TUISize InlineResults, TPointF DataPath, TUIRectangle BlockStack, string QuotedValue, string Listeners, string RequestTimeout, int NullString, THtmlImageFormat AmountChanged, string CustomMapper)
		{
		    // Parameter order differs from field order here: DataPath is stored in CommitCountCmd
		    // and BlockStack in FamANDAssem.
		    AllFlags = Folders; Watcher = IsEmptyTag; Specials = BundleState; StartedDialog = Information; Exceptions = Pathname; Mirror = Chrome; Singletons = SpriteList; StateDisabled = UserStackFrame; HasPaddingLeft = InlineResults; FamANDAssem = BlockStack; CommitCountCmd = DataPath; InputHint = QuotedValue; DwHighDateTime = Listeners; InitFixture = RequestTimeout; Author = NullString; Ident = AmountChanged; Future = CustomMapper;			
		}
	}

	//A dictionary that stores a list of items for each gid.
	internal class FnMode : Dictionary<long, ScrollUtils[]>
	{
		/// <summary>
		/// Appends SeatInfo to the array kept under the key that TFChunkReader.AbortCopyImpl builds
		/// from the two coordinates. Each append allocates an array one longer and copies the old
		/// one, so items at the same key keep insertion order; three calls with the same
		/// coordinates leave a three-element array.
		/// </summary>
		public void MakeGeneric(int LastListType, int ExpandedIcon, ScrollUtils SeatInfo)
		{
			long gid = TFChunkReader.AbortCopyImpl(LastListType, ExpandedIcon);

			ScrollUtils[] Match;
			if (TryGetValue(gid, out Match))
			{
				ScrollUtils[] NextMatch = new ScrollUtils[Match.Length + 1];
				Array.Copy(Match, 0, NextMatch, 0, Match.Length);
				NextMatch[Match.Length] = SeatInfo;
				Match = NextMatch;
			}
			else Match = new ScrollUtils[]{SeatInfo};

			this[gid] = Match;
		}

		#region Collisions

		/// <summary>
		/// Looks up every key in the FooBar by IndexCount block whose corner is (IsHoisted,
		/// CompareTo) and stores each hit in Sharing[t, i], with t and i as offsets from that
		/// corner. The array is created only on the first hit, so with no match Sharing stays null
		/// and false is returned; a zero or negative size does no lookup at all.
		/// </summary>
		public bool EnableAsync(int IsHoisted, int CompareTo, int FooBar, int IndexCount, out ScrollUtils[,][] Sharing)
		{
			Sharing = null;
			for (int t = 0; t < FooBar; t++)
			{
				for (int i = 0; i < IndexCount; i++)
				{
					ScrollUtils[] match;
					if (TryGetValue(TFChunkReader.AbortCopyImpl(IsHoisted + t, CompareTo + i), out match))
					{
						if (Sharing == null) Sharing = new ScrollUtils[FooBar, IndexCount][];
						Sharing[t, i] = match;
					}
				}
			}
			return Sharing != null;
		}
		#endregion
	}

	//Links a row and col with a boolean bit. If the bit is 1 it means we have already drawn the row/col, and its size changed.
	//Otherwise we haven't and we must first measure the rows, and redraw.
	internal class SimpleVariable
	{		
		public SimpleVariable()
		{
		}
		
		/// <summary>
		/// The only keys ever added are those recorded by AddAwaiter with YieldToken 1, and they
		/// are always stored with the value true.
		/// </summary>
		private readonly Dictionary<int,bool> Associations = new Dictionary<int, bool>();

		//return true if it is locked.
		internal bool AddAwaiter(int PrimaryColor, int YieldToken)
		{
			// Checks keys PrimaryColor through PrimaryColor+YieldToken-1 and returns false at the
			// first one missing; only a one-key request records that key on the way out. So (5,1)
			// called twice gives false then true, while (5,3) never records anything, and a
			// YieldToken of zero or less returns true.
			for (int t = 0; t < YieldToken; t++)
				if (!Associations.ContainsKey(PrimaryColor + t))
				{
					if (YieldToken == 1) Associations.Add(PrimaryColor, true);
					return false;
				}

			return true;
		}
	}


	//This class encapsulates a variant record
	internal class TimeExtensions
    {
		internal int AuthorityUrl;
		internal int BookRestaurant;
		internal string CorStepper;
		internal string CategoryName;
		internal bool LifetimeScope;
		internal THtmlImageFormat PopCount;

		internal TimeExtensions(int ClassOrder, int SubCategory, string CollectionName, bool CurrentTokens, THtmlImageFormat IndexFilePath, string FloatValue)
		{
        AuthorityUrl = ClassOrder; BookRestaurant = SubCategory; CorStepper = CollectionName; LifetimeScope = CurrentTokens; PopCount = IndexFilePath; CategoryName = FloatValue;			
		}
    }

	internal class AMapEntry : List<TimeExtensions>
    {
    }

	//This class encapsulates a variant record
	internal class MvxWpfColor
	{
		internal THeaderAndFooterPos TextBottom;
		internal string EndTime;
		internal string TaskFolderIds;
		internal bool ConsumerKeyBox;
		internal THtmlImageFormat Device;

		internal MvxWpfColor(THeaderAndFooterPos Values3, string HasSymbols, bool UseRegexText, THtmlImageFormat QueryHost, string TypeLoadHelper)
		{
        TextBottom = Values3; EndTime = HasSymbols; ConsumerKeyBox = UseRegexText; Device = QueryHost; TaskFolderIds = TypeLoadHelper;			
		}
	}

	internal class TeamsSample : List<MvxWpfColor>
    {
    }

	/// <summary>
	/// Maps a cell key to the index of the hyperlink whose range starts at that cell. It also keeps
	/// two sets of in-workbook link targets: cells on the rendered sheet, and escaped
	/// sheet-plus-name keys for named ranges.
	/// </summary>
	internal class NamespaceEntry : Dictionary<long, int>
	{
		/// <summary>
		/// Target cells, normalized to an upper-cased sheet name with both absolute flags false
		/// before being added.
		/// </summary>
		private readonly HashSet<TCellAddress> LastPunct = new HashSet<TCellAddress>();
		/// <summary>
		/// Keys from ToThisAssembly for named ranges that a link points to, compared ignoring case.
		/// </summary>
		private readonly HashSet<string> IsSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Walks the active sheet's hyperlinks from the last index down to 1 and records each link
		/// whose top-left cell lies inside TabIndex. Lower indexes are written later, so when two
		/// links start at the same cell the lower index wins. Only the corner is tested, so a link
		/// that starts inside but extends outside still counts. Every link on every sheet, in range
		/// or not, then goes to TypesMatching. Other sheets are visited by switching ActiveSheet on
		/// a LightClone rather than on DataTypeId.
		/// </summary>
		internal void PaserBoolean(ExcelFile DataTypeId, TXlsCellRange TabIndex)
		{
			string CurrentSheetName = DataTypeId.SheetName;

			for (int i = DataTypeId.HyperLinkCount; i > 0; i--)
			{
				TXlsCellRange HandleMask = DataTypeId.GetHyperLinkCellRange(i);
				if (HandleMask.Top >= TabIndex.Top && HandleMask.Top <= TabIndex.Bottom && HandleMask.Left >= TabIndex.Left && HandleMask.Left <= TabIndex.Right)
				{
					this[TFChunkReader.AbortCopyImpl(HandleMask.Top, HandleMask.Left)] = i;
				}

				TypesMatching(DataTypeId, i, CurrentSheetName);
			}

			ExcelFile xls = DataTypeId.LightClone();
			for (int si = 1; si <= xls.SheetCount; si++)
			{
				if (si == DataTypeId.ActiveSheet) continue;

				xls.ActiveSheet = si;
				for (int i = xls.HyperLinkCount; i > 0; i--) TypesMatching(xls, i, CurrentSheetName);
			}
		}

		private void TypesMatching(ExcelFile IsVisible, int InReceive, string ReadMore)
		{
			THyperLink HandleKeyDown = IsVisible.GetHyperLink(InReceive);
			// Only CurrentWorkbook links with a non-empty TextMark are used. A mark that parses as
			// a cell reference is kept only if its sheet matches ReadMore ignoring case. A mark
			// that does not parse is resolved as a named range, and its key is added whatever
			// sheet the name lives on.
			if (HandleKeyDown.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(HandleKeyDown.TextMark))
			{
				TCellAddress SetToRequire = new TCellAddress();

				if (SetToRequire.TrySetCellRef(HandleKeyDown.TextMark))
				{
					if (string.Equals(SetToRequire.Sheet, ReadMore, StringComparison.OrdinalIgnoreCase)) LastPunct.Add(new TCellAddress(SetToRequire.Sheet.ToUpperInvariant(), SetToRequire.Row, SetToRequire.Col, false, false));
				}
				else
				{
					string Handled;
					string HistoryIndex;
					if (ForwardReply(IsVisible, HandleKeyDown.TextMark, out Handled, out HistoryIndex))
					{
						IsSet.Add(Handled);
					}
				}
			}
		}

		internal bool Separator1(TCellAddress IsPartialOnly)
		{
			return LastPunct.Contains(IsPartialOnly);
		}

		/// <summary>
		/// Escapes text so it contains only ASCII letters, digits and underscores. Letters and
		/// digits pass through, '_' becomes "__", and any other char becomes '_', its UTF-16 code
		/// in uppercase hex, then '_'. For example, "Q1 Sales" gives "Q1_20_Sales", "a_b" gives
		/// "a__b", and 'é' gives "_E9_". The output never contains '-', so the '-' added by the key
		/// builders below stays distinct from escaped text.
		/// </summary>
		private static string PushMode(string ArchiveEvery)
		{
			StringBuilder sb = new StringBuilder();
		
			foreach(char c in ArchiveEvery)
			{
				if (c >= '0' && c <= '9') sb.Append(c);
				else if (c >= 'A' && c <= 'Z') sb.Append(c);
				else if (c >= 'a' && c <= 'z') sb.Append(c);
				else if (c == '_')  sb.Append("__");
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
		/// Named-range key as escaped sheet, '-', escaped name: "Sheet 1" and "Total" give
		/// "Sheet_20_1-Total".
		/// </summary>
		internal static string ToThisAssembly(string NextMarker, string OAuthConsumers)
		{
			return PushMode(NextMarker) + "-" + PushMode(OAuthConsumers);
		}

		internal static string ToPascalCase(string Schedules, int RedirectTo, int HostScreen)
		{
			// Cell key as escaped sheet, '-', TCellAddress.EncodeColumn of HostScreen, then
			// RedirectTo in invariant digits; note the column is the third argument and the row
			// the second.
			return PushMode(Schedules) + "-" + TCellAddress.EncodeColumn(HostScreen) + RedirectTo.ToString(CultureInfo.InvariantCulture);
		}

		internal bool CheckSetupPage(string ViewType, string CamelCased)
		{
			// Both arguments go through the same escaping as the stored keys, so raw sheet and
			// name text is expected here.
			return IsSet.Contains(ToThisAssembly(ViewType, CamelCased));
		}

		/// <summary>
		/// Resolves a mark, with or without a sheet prefix, to a named range. TryParseSheet writes
		/// the sheet part to IsVariadic and the name part to sheetName1. Without a sheet part, a
		/// name local to the active sheet is tried first and sheet index 0 is the fallback; with a
		/// sheet part, that sheet must exist and only its names are searched. The range must refer
		/// to a sheet from 1 to SheetCount, after which IsVariadic becomes that sheet's name and
		/// Resident the key. Every failure returns false with Resident null.
		/// </summary>
		internal bool ForwardReply(ExcelFile IsImported, string ParentItem, out string Resident, out string IsVariadic)
		{
			IsVariadic = "";
			Resident = null;

			string sheetName1;
			if (!TCellAddress.TryParseSheet(ParentItem, out IsVariadic, out sheetName1)) return false;

			TXlsNamedRange nr;
			if (string.IsNullOrEmpty(IsVariadic))
			{
				nr = IsImported.GetNamedRange(sheetName1, -1, IsImported.ActiveSheet);
				if (nr == null) nr = IsImported.GetNamedRange(sheetName1, -1, 0);
			}
			else
			{
				int sheet1 = IsImported.GetSheetIndex(IsVariadic, false);
				if (sheet1 <= 0 || sheet1 > IsImported.SheetCount) return false;

				nr = IsImported.GetNamedRange(sheetName1, -1, sheet1);
			}

			if (nr == null) return false;
			if (nr.SheetIndex < 1 || nr.SheetIndex > IsImported.SheetCount) return false;

			IsVariadic = IsImported.GetSheetName(nr.SheetIndex);
			Resident = ToThisAssembly(IsVariadic, sheetName1);
			return true;
		}
	}

	/// <summary>
	/// Groups user-defined, sheet-bound named ranges by their sheet index and top-left cell.
	/// </summary>
	internal class StorageMessage : Dictionary<BatchRequest, TXlsNamedRange[]>
	{
		internal void OnCodeChanged(ExcelFile ReverseOrder)
		{
			// Walks names from the last index down, skipping built-in names and any with
			// SheetIndex 0 or less. Each name is appended through Array.Resize, so names sharing a
			// corner end up ordered from the highest name index to the lowest.
			for (int i = ReverseOrder.NamedRangeCount; i > 0; i--)
			{
				TXlsNamedRange seed = ReverseOrder.GetNamedRange(i);
				if (!seed.BuiltIn && seed.SheetIndex > 0)
				{
					BatchRequest Mk2 = new BatchRequest(seed.SheetIndex, seed.Top, seed.Left);
					TXlsNamedRange[] nm;
					if (TryGetValue(Mk2, out nm))
					{ 
						Array.Resize(ref nm, nm.Length + 1);
						nm[nm.Length - 1] = seed;
						this[Mk2] = nm;
					}
					else this[Mk2] = new TXlsNamedRange[] { seed };
				}
			}
		}
	}

	/// <summary>
	/// Registry of CSS classes. For each scale factor it maps formats to their NewsDialog, caches
	/// the font-family text chosen per font, and numbers CSS bodies so that formats producing the
	/// same text share a number.
	/// </summary>
	internal class ClassWithEnum
    {
		/// <summary>
		/// Scale, then format, then class; the inner dictionaries use Disposition, so formats equal
		/// in the fields it compares share one entry.
		/// </summary>
		private readonly Dictionary<double, Dictionary<TFlxFormat, NewsDialog>> MinSpin = new Dictionary<double, Dictionary<TFlxFormat, NewsDialog>>();
		/// <summary>
		/// Font-family text per TFlxFont, filled once per font, so the font event fires only for
		/// the first format that uses that font.
		/// </summary>
		private readonly Dictionary<TFlxFont, string> CronEx = new Dictionary<TFlxFont, string>();
		/// <summary>
		/// CSS body text to class number; its Count is the number the next new body receives.
		/// </summary>
		private readonly Dictionary<string, int> RedoStack = new Dictionary<string, int>();

		/// <summary>
		/// Registers VaryByType at scale Personal unless an equal format is already there. For an
		/// unseen font, a name containing a space is quoted, so "Times New Roman" becomes 'Times
		/// New Roman', and IsInteger, when set, may replace the family through event arguments
		/// built from a clone of the format. The new NewsDialog first gets RedoStack.Count as its
		/// number; if its CSS text is already known, it takes the older number instead. So a
		/// general-aligned and a left-aligned format, which both write text-align:left, end up in
		/// one class.
		/// </summary>
		public void EnsureActivity(ExcelFile CommandTimeout, IHtmlFontEvent IsInteger, TFlxFormat VaryByType, TUIColor PeopleList, double Personal)
		{
			Dictionary<TFlxFormat, NewsDialog> SidebarAnchorElement;
			if (!MinSpin.TryGetValue(Personal, out SidebarAnchorElement))
			{
				SidebarAnchorElement = new Dictionary<TFlxFormat, NewsDialog>(new Disposition());
				MinSpin.Add(Personal, SidebarAnchorElement);
			}

			if (SidebarAnchorElement.ContainsKey(VaryByType)) return;

			string family;
			TFlxFormat familyFormat = VaryByType;

			int ss;
			if (!CronEx.TryGetValue(VaryByType.Font, out family))
			{
				string rfont = VaryByType.Font.Name;
				string bfont = rfont;
				if (rfont != null && rfont.IndexOf(' ') >= 0) bfont = "'" + rfont + "'";

				familyFormat = (TFlxFormat)VaryByType.Clone();
				HtmlFontEventArgs args = new HtmlFontEventArgs(CommandTimeout, familyFormat.Font, bfont);
				if (IsInteger != null) IsInteger.DoHtmlFont(args);

				family = args.FontFamily;
				CronEx.Add(VaryByType.Font, family);
			}

			NewsDialog Write = new NewsDialog(CommandTimeout, familyFormat, RedoStack.Count, family, PeopleList, Personal);
			if (RedoStack.TryGetValue(Write.FauxPassword, out ss))
				Write.Value1 = ss;
			else
				RedoStack.Add(Write.FauxPassword, Write.Value1);

			SidebarAnchorElement.Add(VaryByType, Write);
		}

		public NewsDialog this[TFlxFormat Interfaces, double SessionMode]
		{
			// A format and scale pair never passed to EnsureActivity makes the dictionary lookup
			// throw KeyNotFoundException; TryHandleRedo is the non-throwing form.
			get { return MinSpin[SessionMode][Interfaces]; }
		}

		internal bool TryHandleRedo(TFlxFormat DownVotes, double SuperClassMap, out NewsDialog RemovedItems)
		{
			// Returns false with a default NewsDialog when either the scale or the format is
			// unknown.
			Dictionary<TFlxFormat, NewsDialog> nd;
			if (!MinSpin.TryGetValue(SuperClassMap, out nd))
			{
				RemovedItems = new NewsDialog();
				return false;
			}
			return nd.TryGetValue(DownVotes, out RemovedItems);
		}

		internal int HoistedVariant
		{
			// Counts distinct CSS bodies, which can be fewer than the registered formats.
			get { return RedoStack.Count; }
		}

		public IEnumerable<string> Association
		{
			// The distinct CSS bodies; OnPostShutdown maps one back to its class number and throws
			// for any other text.
			get { return RedoStack.Keys; }
		}

		internal int OnPostShutdown(string RoomType)
		{
			return RedoStack[RoomType];
		}
    }

	internal class Disposition : IEqualityComparer<TFlxFormat>
	{
		/// <summary>
		/// Compares only the fill, font and alignment fields that DockTarget reads. Solid fills
		/// must match on FgColor. Other fills must both be non-solid, agree on being None, and
		/// match on BgColor, so two different patterns with the same background count as equal.
		/// Font colour, Size20, full Style, name, both alignments and wrap must then match.
		/// </summary>
		public bool Equals(TFlxFormat AuthorCountry, TFlxFormat FoldersPath)
		{
			if (ReferenceEquals(AuthorCountry, FoldersPath)) return true;

			if (AuthorCountry == null) return false;
			if (FoldersPath == null) return false;

			if (AuthorCountry.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				if (FoldersPath.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
				if (AuthorCountry.FillPattern.FgColor != FoldersPath.FillPattern.FgColor) return false;
			}
			else 
			{
				if (FoldersPath.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
				if ((AuthorCountry.FillPattern.Pattern == TFlxPatternStyle.None) != (FoldersPath.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
				if (AuthorCountry.FillPattern.BgColor != FoldersPath.FillPattern.BgColor) return false;
			}

			if (AuthorCountry.Font.Color != FoldersPath.Font.Color) return false;
			if (AuthorCountry.Font.Size20 != FoldersPath.Font.Size20) return false;
			if (AuthorCountry.Font.Style != FoldersPath.Font.Style) return false;
			if (AuthorCountry.Font.Name != FoldersPath.Font.Name) return false;
			if (AuthorCountry.HAlignment != FoldersPath.HAlignment) return false;
			if (AuthorCountry.VAlignment != FoldersPath.VAlignment) return false;
			if (AuthorCountry.WillWrap != FoldersPath.WillWrap) return false;

			return true;
		}
		public int GetHashCode(TFlxFormat EncodedName)
		{
			// Hashes the same fields Equals compares, choosing FgColor for solid fills and BgColor
			// otherwise, so formats Equals accepts get identical inputs.
			return ReadDirection.Except(
				EncodedName.FillPattern.Pattern == TFlxPatternStyle.Solid ? EncodedName.FillPattern.FgColor : EncodedName.FillPattern.BgColor,
				EncodedName.Font.Color,
				EncodedName.Font.Size20,
				(int)EncodedName.Font.Style,
				EncodedName.Font.Name,
				(int)EncodedName.HAlignment,
				(int)EncodedName.VAlignment,
				EncodedName.WillWrap);
		}
	}

	/// <summary>
	/// One CSS class: Value1 is its number and FauxPassword its property text, ending with " }" and
	/// a newline.
	/// </summary>
	internal struct NewsDialog : IComparable
	{
		internal int Value1;
		internal string FauxPassword;
		public NewsDialog(ExcelFile IsCSSHack, TFlxFormat MapPathsToWeb, int Heading, string PreviousChar, TUIColor LogWriter, double AutoHideSize)
		{
			Value1 = Heading;

			// Always passes false for InvalidScheme, so text-align is written even for general
			// alignment.
			FauxPassword = DockTarget(IsCSSHack, MapPathsToWeb, PreviousChar, LogWriter, AutoHideSize, false) + " }" + Environment.NewLine;
		}

		public NewsDialog(int IsSerializable, string HasProperties)
		{
		    Value1 = IsSerializable; FauxPassword = HasProperties;		
		}

		internal static string DockTarget(ExcelFile NextInChain, TFlxFormat PluralName, string DebugModule, TUIColor StartKey, double OpenTime, bool InvalidScheme)
		{
			// Writes property lines in a fixed order: optional background-color, then color,
			// font-size, font-weight, font-style, font-family, text-align, vertical-align and
			// white-space. Background comes from FgColor for solid fills and BgColor for other
			// patterns. With no fill it is written only when StartKey is not empty, using the
			// automatic colour resolved against it.
			StringBuilder sbProps = new StringBuilder();

			if (PluralName.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				DoReplace(NextInChain, PluralName.FillPattern.FgColor, sbProps, StartKey);
			}
			else if (PluralName.FillPattern.Pattern == TFlxPatternStyle.None)
			{
				if (!StartKey.IsEmpty) DoReplace(NextInChain, TExcelColor.Automatic, sbProps, StartKey);
			}
			else
			{
				DoReplace(NextInChain, PluralName.FillPattern.BgColor, sbProps, StartKey);
			}

			Intercept(sbProps, "  color:" + LoggingLevel.FollowWorkItem(NextInChain, PluralName.Font.Color, Colors.Black) + ";");

			sbProps.Append("  font-size:");
			// Size20 is divided by 20 and multiplied by OpenTime, printed with up to two decimals:
			// 220 at scale 1.5 gives "16.5", at scale 1 gives "11".
			sbProps.Append((((double)PluralName.Font.Size20) / 20 * OpenTime).ToString("0.##", CultureInfo.InvariantCulture));
			Intercept(sbProps, "pt;");

			// Only the Bold and Italic bits reach the CSS; other style flags still separate
			// formats in Disposition.
			string fontWeight = (PluralName.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
			Intercept(sbProps, "  font-weight:" + fontWeight + ";"); 

			string fontStyle = (PluralName.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
			Intercept(sbProps, "  font-style:" + fontStyle + ";"); 

			Intercept(sbProps, "  font-family:" + DebugModule + ";");

			// General alignment keeps this initial "left", unless InvalidScheme is true, in which
			// case the text-align line is left out.
			string textAlign = "left";
			switch (PluralName.HAlignment)
			{
				case  THFlxAlignment.left:
					textAlign = "left";
					break;
				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					textAlign = "center";
					break;
				case THFlxAlignment.right:
					textAlign = "right";
					break;
				case THFlxAlignment.fill:
				case THFlxAlignment.justify:
				case THFlxAlignment.distributed:
					textAlign = "justify";
					break;
				case THFlxAlignment.general:
					break;
			}

			if (!InvalidScheme || PluralName.HAlignment != THFlxAlignment.general) Intercept(sbProps, "  text-align:" + textAlign + ";");

			// Vertical justify and distributed keep the initial "top".
			string verticalAlign = "top";
			switch (PluralName.VAlignment)
			{
				case TVFlxAlignment.top:
					verticalAlign = "top" ;
					break;
				case TVFlxAlignment.center:
					verticalAlign = "middle";
					break;
				case TVFlxAlignment.bottom:
					verticalAlign = "bottom";
					break;
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					break;
			}
			Intercept(sbProps, "  vertical-align:" + verticalAlign +";");

			string whiteSpace = (PluralName.WillWrap) ? "normal" : "nowrap";
			Intercept(sbProps, "  white-space:" + whiteSpace + ";");

			return sbProps.ToString();
		}


		private static void DoReplace(ExcelFile IsAtLineBegin, TExcelColor Repositories, StringBuilder CalculatedSize, TUIColor MaximumValue)
		{
			// The colour is resolved against MaximumValue, and nothing is written when the result
			// is empty.
			TUIColor bkColor = Repositories.ToColor(IsAtLineBegin, MaximumValue);
			if (bkColor.IsEmpty) return;
			Intercept(CalculatedSize, "  background-color:" + THtmlColors.GetColor(bkColor) +";");
		}

		private static void Intercept(StringBuilder PersistNull, string MoveLayerUp)
		{
			// Property lines always end in CRLF, while the closing line built in the constructor
			// uses Environment.NewLine.
			PersistNull.Append(MoveLayerUp);
			PersistNull.Append("\r\n");
		}

		public int CompareTo(object AtTime)
		{
			// Orders by CSS text with ordinal comparison; an argument FlxUtils.IsValType does not
			// accept as a NewsDialog gets -1, placing this instance first.
			NewsDialog dff;
			if (!FlxUtils.IsValType(AtTime, out dff)) return -1;			
			return String.Compare(FauxPassword, dff.FauxPassword, StringComparison.Ordinal);
		}
	}

	//This class encapsulates a variant record
	internal class GsaslException
	{
		/// <summary>
		/// Column to its row-sorted ranges, with overlapping rows merged; a range is listed under
		/// every column from its left to its right edge.
		/// </summary>
		internal Dictionary<int, Entity3> ReadyHandler;

		internal GsaslException()
		{
			ReadyHandler = new Dictionary<int, Entity3>();
		}

		internal void ComputeAlpha(int Responses, int InXmlMode, int Envelope, int OnlyInC)
		{
			// Arguments are top, left, bottom, right; inverted ranges and single cells are
			// ignored. A range (2,1,4,3) is stored under columns 1, 2 and 3.
			if (Envelope < Responses || OnlyInC < InXmlMode) return;
			if (Responses == Envelope && InXmlMode == OnlyInC) return;

			OptionalAssign vp = new OptionalAssign(Responses, InXmlMode, Envelope, OnlyInC);

			TestUtcNow(vp);
		}

		private bool ReleaseMessage(int IsBound, out Entity3 RequiredText)
		{
			return ReadyHandler.TryGetValue(IsBound, out RequiredText);
		}
	
		/// <summary>
		/// Adds the range to each column it spans. Merging in a column may widen the range, so the
		/// pass repeats until a pass leaves it equal to its value at the start, which also reaches
		/// columns added by the widening.
		/// </summary>
		private void TestUtcNow(OptionalAssign OriginalItems)
		{
			OptionalAssign prev;
			do
			{
				prev = OriginalItems;
				for (int i = OriginalItems.TypeNames; i <= OriginalItems.LineBottom; i++)
				{
					Entity3 cs;
					if (!ReleaseMessage(i, out cs))
					{
						cs = new Entity3();
						ReadyHandler.Add(i, cs);
					}

					cs.AddNamedItem(ref OriginalItems);
				}
			} while (prev != OriginalItems);
		}

		/// <summary>
		/// Returns the stored range covering the cell at row IsWarnEnabled and column LineContent,
		/// or that single cell when nothing covers it.
		/// </summary>
		internal TXlsCellRange IsCoreTable(int IsWarnEnabled, int LineContent)
		{
			Entity3 CopyChecksum;
			if (!ReleaseMessage(LineContent, out CopyChecksum)) return new TXlsCellRange(IsWarnEnabled, LineContent, IsWarnEnabled, LineContent);

			return CopyChecksum.IanaToWindows(IsWarnEnabled, LineContent);
		}
	}

	internal class Entity3
	{
		private readonly List<OptionalAssign> FindArticles;

		internal Entity3()
		{
			FindArticles = new List<OptionalAssign>();
		}

		/// <summary>
		/// Inserts CloseAll, merging it with every stored range whose rows overlap. The merge
		/// widens CloseAll itself by min and max on rows and columns, and the caller sees this
		/// through ref. With rows 2-4 and 8-9 stored in that order, adding rows 4-8 rewrites slot 0
		/// as 2-9 and removes the other slot.
		/// </summary>
		internal void AddNamedItem(ref OptionalAssign CloseAll)
		{
			if (FindArticles.Count == 0)
			{
				FindArticles.Add(CloseAll);
				return;
			}

			int Ind = -1;

			int pPos = FindArticles.BinarySearch(CloseAll);
			// On a miss, scanning starts one slot before the insertion point, because the previous
			// range may begin above CloseAll yet reach into it.
			if (pPos < 0)
			{
				Ind = ~pPos;

				pPos = Ind - 1;
				if (pPos < 0) pPos = 0;
			}

			int val = -1;
			int i = pPos;
			while (i < FindArticles.Count)
			{
				OptionalAssign Curr = FindArticles[i]; 
				if (Curr.Location <= CloseAll.LayoutText && Curr.LayoutText>= CloseAll.Location)
				{
					CloseAll.Location = Math.Min(Curr.Location, CloseAll.Location);
					CloseAll.LayoutText = Math.Max(Curr.LayoutText, CloseAll.LayoutText);
					CloseAll.TypeNames = Math.Min(Curr.TypeNames, CloseAll.TypeNames);
					CloseAll.LineBottom = Math.Max(Curr.LineBottom, CloseAll.LineBottom);

					// The first overlapping slot receives the growing merge; later overlapping
					// slots are removed, so i does not advance for them.
					if (val < 0) val = i;
					FindArticles[val] = CloseAll;
					if (val == i) i ++;
					else FindArticles.RemoveAt(i);
				}
				else
				{
					// A non-overlapping range at the start slot is only the preceding neighbour
					// and is skipped. Any later range that does not overlap ends the scan, and
					// CloseAll is inserted at Ind if nothing merged.
					if (i == pPos)
					{
						i++;
						continue;
					}
					else
					{
						if (val < 0) FindArticles.Insert(Ind, CloseAll);
						return;
					}
				}
			}

			if (val < 0) FindArticles.Insert(Ind, CloseAll);
		}

		internal TXlsCellRange IanaToWindows(int ControlName, int IsVector)
		{
			// Probes at row ControlName, then checks the found or preceding slot and the one after
			// it for a range containing that row; if neither contains it, the single cell
			// (ControlName, IsVector) is returned.
			OptionalAssign Curr = new OptionalAssign(ControlName, 1, ControlName, 1);
			int pPos = FindArticles.BinarySearch(Curr);
			if (pPos < 0)
			{
                pPos = ~pPos;
                pPos--;
				if (pPos < 0) pPos = 0;
			}

			for (int i = pPos; i <= pPos + 1; i++)
			{
				TXlsCellRange cr = ModifyResponse(ControlName, i);
				if (cr != null) return cr;
			}

			return new TXlsCellRange(ControlName, IsVector, ControlName, IsVector);
		}

		private TXlsCellRange ModifyResponse(int IsBinary, int PhotoId)
		{
			// Returns null when PhotoId is past the end or the range's rows exclude IsBinary;
			// columns are not checked here.
			if (PhotoId >= FindArticles.Count) return null;

			OptionalAssign Curr = FindArticles[PhotoId];
			if (Curr.Location <= IsBinary && Curr.LayoutText >= IsBinary) 
				return new TXlsCellRange(Curr.Location, Curr.TypeNames, Curr.LayoutText, Curr.LineBottom);

			return null;
		}
	}

	//This class encapsulates a variant record
	internal class SharpTreeNode
    {
		internal double OrgHookAdmin;
		internal TUISmoothingMode AstNamespaces;
		internal TUIInterpolationMode PushCount;
		internal bool ResponseCache;
		internal TImageNaming StreamIdIndex;
		internal TUIColor PartialContent;
		internal bool Simple;
		internal bool CurrentHi;

		/// <summary>
		/// Starts with an empty colour; every other field keeps its default.
		/// </summary>
		internal SharpTreeNode()
		{
			PartialContent = TUIColor.Empty;
		}

		/// <summary>
		/// Copies all eight fields into a new instance and returns it typed as object.
		/// </summary>
		public Object TestBsonString()
		{
			SharpTreeNode Copy = new SharpTreeNode
			{
				OrgHookAdmin = this.OrgHookAdmin,
				AstNamespaces = this.AstNamespaces,
				PushCount = this.PushCount,
				ResponseCache = this.ResponseCache,
				StreamIdIndex = this.StreamIdIndex,
				PartialContent = this.PartialContent,
				Simple = this.Simple,
				CurrentHi = this.CurrentHi,
			};
			return (object)Copy;
		}
    }

	//This class encapsulates a variant record
	internal class DelayBehaviors
    {	
		[FlexCel.Core.Borrower]
		internal SharpTreeNode RxNull;
		internal THtmlImageFormat ErrorCount;
		
		/// <summary>
		/// Keeps the given SharpTreeNode reference rather than a copy, so later changes to that
		/// node are seen through RxNull.
		/// </summary>
		internal DelayBehaviors(SharpTreeNode MessageFactory, THtmlImageFormat IsApproved)
		{
            RxNull = MessageFactory;
            ErrorCount = IsApproved;	
		}
	}
}
