/*
 * Holds the caches and settings used while turning a worksheet into CSS-styled output. StartHost
 * bundles one set of these per export. AssetBase turns each cell format into CSS declaration text
 * for a given pixel scale. It uses VBTokenNode to decide which formats count as the same, and it
 * gives identical CSS bodies one shared index. InputNode records which hyperlinks start inside a
 * cell range and which cells and named ranges on the current sheet are targets of internal links.
 * RunTests must register a format and scale before the AssetBase indexer can return it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	using signed_const = System.Int32;

	internal class StartHost
	{
		internal PdbFile GrfStateBits;
		internal ColorEnum CacheManager;
		internal ObjExpr InternalError;
		internal InputNode FileContents;
		internal MainModel SchedInst;
		internal AssetBase NewProxy;

		internal TCssInformation TypeInference;							//Shouldn't ever be null
		internal TSheetSelector PInvokes;
		internal IHtmlFontEvent Applies;
		internal TUIColor Rankdir;
		internal WindowCommands CexTryCount;
		internal DotChildC Oldest2;
		internal RangeSlider EmptyBuffer;

		#region Constructor

		/// <summary>
		/// Only aStatus is replaced when null; the other arguments are stored as given, and
		/// GrfStateBits, CacheManager, InternalError, FileContents, SchedInst and CexTryCount get
		/// fresh empty instances for every host.
		/// </summary>
		public StartHost(TCssInformation aStatus, TSheetSelector aState, IHtmlFontEvent hookFormSubmit, TUIColor defaultBackColor)
		{
			PInvokes = aState;
			GrfStateBits = new PdbFile();
			CacheManager = new ColorEnum();
			InternalError = new ObjExpr();
			FileContents = new InputNode();
			SchedInst = new MainModel();

			Applies = hookFormSubmit;

			if (aStatus == null) 
			{
				TypeInference = new TCssInformation(null, null);
			}
			else 
			{
				TypeInference = aStatus;
			}

			// Read only after the null substitution above, so DateOnly is never taken from a null
			// reference.
			NewProxy = TypeInference.DateOnly;
			Rankdir = defaultBackColor;
			CexTryCount = new WindowCommands();
		}

		#endregion
	}

	/// <summary>
	/// Read-only bundle of constructor arguments. Each field takes one parameter, but the order
	/// differs from the parameter list: MaxIterCnt takes bounds and LineManager takes scaleXY,
	/// although scaleXY comes first in the list.
	/// </summary>
	internal class SomeResult
	{
		internal readonly signed_const Comment;
		internal readonly signed_const OpBytes;
		internal readonly signed_const StackTraces;
		internal readonly signed_const DecimalFloat;
		internal readonly string ColumnSplitter;
		internal readonly bool XMsVersion;
		internal readonly bool FakeDnsIpsJson;
		internal readonly signed_const ResponseID;
		internal readonly TUISize ChecksumSize;
		internal readonly TUIRectangle MaxIterCnt;
		internal readonly TPointF LineManager;
		internal readonly string InCall;
		internal readonly string Visible;
		internal readonly string Refanytype;
		internal readonly signed_const LeftRole;
		internal readonly THtmlImageFormat NewlineStrings;
		internal readonly string FakeDnsJson;

		internal SomeResult(signed_const aRow, signed_const aCol, signed_const aBottom, signed_const aRight, string aImageMapName, bool getSizeOnly, bool allowOleSaving, signed_const bufferSize, 
			TUISize aSize, TPointF scaleXY, TUIRectangle bounds, string aBookmarkName, string aProductVersion, string url, signed_const shapeIndex, THtmlImageFormat aErrorFormat, string aMimeType)
		{
			Comment = aRow;
			OpBytes = aCol;
			StackTraces = aBottom;
			DecimalFloat = aRight;
			ColumnSplitter = aImageMapName;
			XMsVersion = getSizeOnly;
			FakeDnsIpsJson = allowOleSaving;
			ResponseID = bufferSize;
			ChecksumSize = aSize;
			MaxIterCnt = bounds;
			LineManager = scaleXY;
			InCall = aBookmarkName;
			Visible = aProductVersion;
			Refanytype = url;
			LeftRole = shapeIndex;
			NewlineStrings = aErrorFormat;
			FakeDnsJson = aMimeType;
		}
	}

	internal class WindowCommands
	{
		#region Private Members
		private Dictionary<int, bool> TypeIconCache = new Dictionary<int, bool>();
		#endregion

		#region Constructor
		public WindowCommands()
		{
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns true only if every id from aId to aId+decodedAddrs-1 is already recorded, and
		/// false at the first missing one. An id is recorded only for single-id calls, so
		/// CreatePipeline(5,1) returns false the first time and true after that. A three-id call
		/// starting at 5, with 5 and 6 present but 7 missing, returns false and records nothing. A
		/// count of zero or less skips the loop and returns true.
		/// </summary>
		internal bool CreatePipeline(int aId, int decodedAddrs)
		{
			for (int i = 0; i < decodedAddrs; i++)
			{
				if (!TypeIconCache.ContainsKey(aId + i))
				{
					if (decodedAddrs == 1)
					{
						TypeIconCache.Add(aId, true);
					}
					return false;
				}
			}
			return true;
		}
		#endregion
	}

	internal class ColorEnum : List<FakeFile>
	{
		#region Constructor

		public ColorEnum()
		{
		}

		#endregion
	}

	/// <summary>
	/// Maps a key built from a hyperlink's top-left cell to that hyperlink's index. The two private
	/// sets hold the internal link targets that point into the current sheet.
	/// </summary>
	internal class InputNode : Dictionary<long, int>
	{
		#region Private Memebers
		private HashSet<TCellAddress> OriginalStart = new HashSet<TCellAddress>();
		private HashSet<string> Adaptor = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		#endregion

		#region Public Methods
		/// <summary>
		/// Walks the links from last to first and assigns through the indexer. When two links share
		/// a top-left cell, the lower index is written last and wins. For example, links 2 and 5
		/// both at B3 leave the key for B3 mapped to 2.
		/// </summary>
		internal void SetRefValue(ExcelFile xls, TXlsCellRange aCr)
		{
			string sheet = xls.SheetName;

			for (int i = xls.HyperLinkCount; i > 0; i--)
			{
				TXlsCellRange cr = xls.GetHyperLinkCellRange(i);
				if (cr.Top >= aCr.Top && cr.Top <= aCr.Bottom && cr.Left >= aCr.Left && cr.Left <= aCr.Right)
				{
					this[Future.EnableMenuItem(cr.Top, cr.Left)] = i;
				}
				// Every link on the active sheet is checked as a possible target, even when its
				// cell lies outside aCr.
				SetNormalColor(xls, i, sheet);
			}

			// A light clone lets the loop switch active sheets without changing the active sheet
			// of xls. Links on other sheets are still matched against the original sheet name, so
			// links from elsewhere that point into this sheet are recorded.
			ExcelFile xlsc = xls.LightClone();
			for (int i = 1; i <= xlsc.SheetCount; i++)
			{
				// The active sheet was already scanned in the loop above.
				if (i == xls.ActiveSheet) continue;
				xlsc.ActiveSheet = i;
				for (int j = xlsc.HyperLinkCount; j > 0; j--)
				{
					SetNormalColor(xlsc, j, sheet);
				}
			}
		}

		private void SetNormalColor(ExcelFile xls, int i, string currentSheet)
		{
			THyperLink hl = xls.GetHyperLink(i);
			// Only links inside the same workbook that have a text mark are considered; every
			// other link type is ignored.
			if (hl.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(hl.TextMark))
			{
				TCellAddress ca = new TCellAddress();
				if (ca.TrySetCellRef(hl.TextMark))
				{
					if (string.Equals(ca.Sheet, currentSheet, StringComparison.OrdinalIgnoreCase))
					{
						// The target is stored with an upper-cased sheet name and both absolute
						// flags false. ValueFor only matches an address built the same way.
						OriginalStart.Add(new TCellAddress(ca.Sheet.ToUpperInvariant(), ca.Row, ca.Col, false, false));
					}
				}
				else
				{
					string sheetName, name;
					// When the mark is not a cell reference it is tried as a named range. The
					// first out value is the encoded sheet-and-name key, and that key is what
					// Adaptor stores. Unlike cell targets, these are kept whatever sheet the range
					// is on.
					if (AppendArgument(xls, hl.TextMark, out sheetName, out name))
					{
						Adaptor.Add(sheetName);
					}
				}
			}
		}

		internal bool ValueFor(TCellAddress cell)
		{
			return OriginalStart.Contains(cell);
		}

		/// <summary>
		/// Encodes a string so the result holds only letters, digits and underscores. A literal
		/// underscore becomes "__" and any other character becomes "_" plus its hex code plus "_".
		/// So "My Sheet" gives "My_20_Sheet" and "a_b" gives "a__b". The doubling keeps a literal
		/// "_20_" (encoded "__20__") from clashing with an escaped space.
		/// </summary>
		private static string AddLineItem(string x)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < x.Length; i++)
			{
				char c = x[i];
				if (c >= '0' && c <= '9') sb.Append(c);
				else if (c >= 'A' && c <= 'Z') sb.Append(c);
				else if (c >= 'a' && c <= 'z') sb.Append(c);
				else if (c == '_') sb.Append("__");
				else
				{
					sb.Append("_");
					sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X}", (int)c);
					sb.Append("_");
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// A hyphen is always escaped by AddLineItem, so the "-" separator cannot appear inside
		/// either part. For example ("Sheet1","Total") gives "Sheet1-Total".
		/// </summary>
		internal static string TryDefaultFor(string name, string scope)
		{
			return AddLineItem(name) + "-" + AddLineItem(scope);
		}

		/// <summary>
		/// The encoded name is followed by the encoded column and then the sheet number, not a row.
		/// </summary>
		internal static string ProviderTest(string aName, int sheet, int col)
		{
			return AddLineItem(aName) + "-" + TCellAddress.EncodeColumn(col) + sheet.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// AppendArgument builds keys as TryDefaultFor(sheet, rangeName). This test therefore
		/// matches only when aName is the sheet name and scope is the range name.
		/// </summary>
		internal bool TestProjection(string aName, string scope)
		{
			return Adaptor.Contains(TryDefaultFor(aName, scope));
		}

		/// <summary>
		/// Returns false when the text cannot be split into sheet and name, when an explicit sheet
		/// is not found, when no such range exists, or when the range's sheet index falls outside
		/// 1..SheetCount. On success the sheet output is the sheet that owns the range, not the
		/// text that was parsed.
		/// </summary>
		internal bool AppendArgument(ExcelFile xls, string nameFormula, out string fileName, out string sheetName)
		{
			sheetName = "";
			fileName = null;
			string name;
			if (!TCellAddress.TryParseSheet(nameFormula, out sheetName, out name)) return false;			
			TXlsNamedRange nr;

			if (string.IsNullOrEmpty(sheetName)) 
			{
				// With no sheet prefix, a name local to the active sheet takes priority over a
				// workbook-level name (scope 0).
				nr = xls.GetNamedRange(name, -1, xls.ActiveSheet);
				if (nr == null) nr = xls.GetNamedRange(name, -1, 0);				
			}
			else
			{
				int sheetIndex = xls.GetSheetIndex(sheetName, false);
				if (sheetIndex < 1 || sheetIndex > xls.SheetCount) return false;
				nr = xls.GetNamedRange(name, -1, sheetIndex);
			}
			if (nr == null) return false;
			if (nr.SheetIndex < 1 || nr.SheetIndex > xls.SheetCount) return false;

			sheetName = xls.GetSheetName(nr.SheetIndex);
			fileName = TryDefaultFor(sheetName, name);
			return true;
		}
		#endregion
	}

	internal class AssetBase
	{
		#region Private Members
		/// <summary>
		/// One dictionary per pixel scale. It uses the VBTokenNode comparer, so formats that differ
		/// only in attributes the CSS ignores share one entry.
		/// </summary>
		private Dictionary<double, Dictionary<TFlxFormat, JsonTextReader>> ColumnWidths = new Dictionary<double, Dictionary<TFlxFormat, JsonTextReader>>();
		/// <summary>
		/// Caches the font family chosen for each font, so the font event runs once per distinct
		/// font.
		/// </summary>
		private Dictionary<TFlxFont, string> Decrement = new Dictionary<TFlxFont, string>();
		/// <summary>
		/// Maps each distinct CSS body to its index. Indices are assigned from Count at creation,
		/// so they run 0, 1, 2 and so on with no gaps.
		/// </summary>
		private Dictionary<string, int> MouseHovering = new Dictionary<string, int>();
		#endregion

		#region Constructor
		internal AssetBase()
		{
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns at once if an equal format is already registered for this scale. Otherwise it
		/// builds the CSS, resolving the font family first if it is not cached. If the resulting
		/// text matches an earlier body, the earlier index is reused. For example, if two formats
		/// produce the same CSS, the first gets 0 and the second also gets 0, with Count staying 1.
		/// </summary>
		public void RunTests(ExcelFile newXls, IHtmlFontEvent fontEvent, TFlxFormat runFormat, TUIColor defaultValue, double pixelsPerTwip)
		{
			Dictionary<TFlxFormat, JsonTextReader> ff;
			if (!ColumnWidths.TryGetValue(pixelsPerTwip, out ff))
			{
				ff = new Dictionary<TFlxFormat, JsonTextReader>(new VBTokenNode());
				ColumnWidths.Add(pixelsPerTwip, ff);
			}

			if (ff.ContainsKey(runFormat)) return;

			string thisFontFamily;
			TFlxFormat workingFormat = runFormat;
			if (!Decrement.TryGetValue(runFormat.Font, out thisFontFamily))
			{
				string fontFamily = runFormat.Font.Name;
				// Family names containing a space are quoted, so "Times New Roman" becomes "'Times
				// New Roman'".
				if (fontFamily != null && fontFamily.IndexOf(' ') >= 0) fontFamily = '\'' + fontFamily + '\'';			

				// The event gets a clone, so a handler that changes the font cannot alter the
				// caller's format. On a cache hit, workingFormat stays the caller's unmodified
				// format.
				workingFormat = (TFlxFormat)runFormat.Clone();
				HtmlFontEventArgs e = new HtmlFontEventArgs(newXls, workingFormat.Font, fontFamily);
				if (fontEvent != null) fontEvent.DoHtmlFont(e);
				thisFontFamily = e.FontFamily;
				Decrement.Add(runFormat.Font, thisFontFamily);
			}

			// MouseHovering.Count is passed in as the index that will be used if this CSS body is
			// new.
			JsonTextReader self = new JsonTextReader(newXls, workingFormat, MouseHovering.Count, thisFontFamily, defaultValue, pixelsPerTwip);
			int aX;
			if (MouseHovering.TryGetValue(self.IsInCallback, out aX))
			{
				self.ASCENDING = aX;
			}
			else
			{
				MouseHovering.Add(self.IsInCallback, self.ASCENDING);
			}

			// The entry is keyed by the caller's format, not by the clone.
			ff.Add(runFormat, self);
		}

		/// <summary>
		/// Throws KeyNotFoundException unless RunTests has already registered an equal format for
		/// this exact scale.
		/// </summary>
		public JsonTextReader this[TFlxFormat workingFormat, double pixelsPerTwip]
		{
			get
			{
				return ColumnWidths[pixelsPerTwip][workingFormat];
			}
		}

		/// <summary>
		/// Non-throwing form of the indexer. It returns false when the scale or the format has not
		/// been registered.
		/// </summary>
		internal bool OnSending(TFlxFormat fmt, double pixelsPerTwip, out JsonTextReader aStyle) 
		{
			Dictionary<TFlxFormat, JsonTextReader> ff;
			if (!ColumnWidths.TryGetValue(pixelsPerTwip, out ff))
			{
				aStyle = default(JsonTextReader);
				return false;
			}

			return ff.TryGetValue(fmt, out aStyle);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Number of distinct CSS bodies, which is one more than the highest index handed out.
		/// </summary>
		internal int HasBody
		{
			get
			{
				return MouseHovering.Count;
			}
		}

		public IEnumerable<string> WindowTitle
		{
			get
			{
				return MouseHovering.Keys;
			}
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Throws if the body was never registered by RunTests.
		/// </summary>
		internal int Equality2(string styleSheetName)
		{
			return MouseHovering[styleSheetName];
		}
		#endregion
	}

	/// <summary>
	/// Treats two formats as equal when they would produce the same CSS. For solid fills only the
	/// foreground colour counts. For other fills only the background colour and whether the pattern
	/// is None count, so two different shaded patterns with the same background are equal.
	/// </summary>
	internal class VBTokenNode : IEqualityComparer<TFlxFormat>
	{
		public bool Equals(TFlxFormat one, TFlxFormat other)
		{
			if (one.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				if (other.FillPattern.Pattern != TFlxPatternStyle.Solid)
					return false;

				if (one.FillPattern.FgColor != other.FillPattern.FgColor)
					return false;
			}
			else
			{
				if (other.FillPattern.Pattern == TFlxPatternStyle.Solid)
					return false;

				if ((one.FillPattern.Pattern == TFlxPatternStyle.None) != (other.FillPattern.Pattern == TFlxPatternStyle.None))
					return false;

				if (one.FillPattern.BgColor != other.FillPattern.BgColor)
					return false;
			}
			if (one.Font.Color != other.Font.Color) return false;
			if (one.Font.Size20 != other.Font.Size20) return false;
			if (one.Font.Style != other.Font.Style) return false;
			if (one.Font.Name != other.Font.Name) return false;
			if (one.HAlignment != other.HAlignment) return false;
			if (one.VAlignment != other.VAlignment) return false;
			if (one.WillWrap != other.WillWrap) return false;
			return true;
		}

		/// <summary>
		/// Hashes the same colour choice and font and alignment fields that Equals compares, so
		/// equal formats always get equal hashes.
		/// </summary>
		public int GetHashCode(TFlxFormat format)
		{
			return BadDest.BuildSections(new object[]{format.FillPattern.Pattern == TFlxPatternStyle.Solid ? format.FillPattern.FgColor : format.FillPattern.BgColor,
			format.Font.Color, format.Font.Size20, (int)format.Font.Style, format.Font.Name, (int)format.HAlignment, (int)format.VAlignment, format.WillWrap});
		}
	}

	/// <summary>
	/// Holds a style index and the CSS body text. The first constructor closes the body with " }"
	/// and a newline.
	/// </summary>
	internal struct JsonTextReader: IComparable
	{
		internal int ASCENDING;
		internal string IsInCallback;

		public JsonTextReader(ExcelFile xls, TFlxFormat format, int aIndex, string fontFamily, TUIColor defaultValue, double pixelsPerTwip)
		{
			ASCENDING = aIndex;
			IsInCallback = TestEqOperator(xls, format, fontFamily, defaultValue, pixelsPerTwip, false)  + " }" + Environment.NewLine;
		}
		
		public JsonTextReader(int aIndex, string aStyle)
		{
			ASCENDING = aIndex;
			IsInCallback = aStyle;
		}

		/// <summary>
		/// Each declaration ends with "\r\n", whatever Environment.NewLine is. With
		/// ignoreLeftAlignment set, text-align is left out only for general alignment.
		/// </summary>
		internal static string TestEqOperator(ExcelFile xls, TFlxFormat format, string fontFamily, TUIColor defaultValue, double pixelsPerTwip, bool ignoreLeftAlignment)
		{
			StringBuilder sb = new StringBuilder();
			// Solid fills use the foreground colour. None uses the automatic colour, and only when
			// a default colour is given. Every other pattern uses the background colour.
			if (format.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				ReadModule(xls, format.FillPattern.FgColor, sb, defaultValue);				
			}
			else if (format.FillPattern.Pattern == TFlxPatternStyle.None)
			{
				if (!defaultValue.IsEmpty)
				{
					ReadModule(xls, TExcelColor.Automatic, sb, defaultValue);				
				}
			}
			else
			{
				ReadModule(xls, format.FillPattern.BgColor, sb, defaultValue);				
			}

			TestDivide(sb, "  color:" + ExprClass.VerifyBsonType(xls, format.Font.Color, Colors.Black) + ";");
			sb.Append("  font-size:");
			// Size20 is in twentieths of a point. For example, 220 at scale 1 gives "11", and at
			// scale 1.5 gives "16.5".
			sb.Append(((double)format.Font.Size20 / 20 * pixelsPerTwip).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture));
			TestDivide(sb, "pt;");

			const string normal = "normal";
			const string bold = "bold";
			const string italic = "italic";
			
			string weight = (format.Font.Style & TFlxFontStyles.Bold) != 0 ? bold : normal;
			TestDivide(sb, "  font-weight:" + weight + ";");
			string style = (format.Font.Style & TFlxFontStyles.Italic) != 0 ? italic : normal;
			TestDivide(sb, "  font-style:" + style + ";");

			TestDivide(sb, "  font-family:" + fontFamily + ";");

			const string left = "left";
			const string right = "right";
			const string center = "center";
			const string justify = "justify";

			string horizAlignment;
			switch (format.HAlignment)
			{
				case THFlxAlignment.left:
					horizAlignment = left;
					break;
				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					horizAlignment = center;
					break;
				case THFlxAlignment.right:
					horizAlignment = right;
					break;
				case THFlxAlignment.fill:
				case THFlxAlignment.justify:
				case THFlxAlignment.distributed:
					horizAlignment = justify;
					break;
				default:
					horizAlignment = left;
					break;
			}
			if (!ignoreLeftAlignment || format.HAlignment != THFlxAlignment.general)
				TestDivide(sb, "  text-align:" + horizAlignment + ";");

			const string top = "top";
			const string middle = "middle";
			const string bottom = "bottom";

			string vertAlignment;
			switch (format.VAlignment)
			{
				case TVFlxAlignment.top:
					vertAlignment = top;
					break;
				case TVFlxAlignment.center:
					vertAlignment = middle;
					break;
				case TVFlxAlignment.bottom:
					vertAlignment = bottom;
					break;
					// Distributed vertical alignment, like any unlisted value, is written as top.
					case TVFlxAlignment.distributed:
				default:
					vertAlignment = top;
					break;
			}
			TestDivide(sb, "  vertical-align:" + vertAlignment + ";");

			const string nowrap = "nowrap";

			string whiteSpace = format.WillWrap? normal: nowrap;
			TestDivide(sb, "  white-space:" + whiteSpace + ";");

			return sb.ToString();
		}

		static void ReadModule(ExcelFile xls, TExcelColor color, StringBuilder sb, TUIColor defaultValue)
		{
			// If the colour resolves to empty, no background-color line is written.
			TUIColor readModule = color.ToColor(xls, defaultValue);
			if (readModule.IsEmpty) return;
			TestDivide(sb, "  background-color:" + THtmlColors.GetColor(readModule) + ";");
		}

		private static void TestDivide(StringBuilder aStyle, string aAttribute)
		{
			aStyle.Append(aAttribute);
			aStyle.Append("\r\n");
		}

		/// <summary>
		/// Sorts by CSS text in ordinal order, not by index. Any object that is not this struct
		/// compares as -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (!(obj is JsonTextReader)) return -1;
			return string.Compare(IsInCallback, ((JsonTextReader)obj).IsInCallback, StringComparison.Ordinal);
		}
	}

	internal struct RunnerForm: IComparable
	{
		/// <summary>
		/// Set by the constructor as ScheduleField = row, Linsiz = column, IsExpression = bottom
		/// and TabPage2 = right.
		/// </summary>
		internal int ScheduleField, IsExpression, Linsiz, TabPage2;

		public RunnerForm(int aRow, int aCol, int aBottom, int aRight)
		{
			ScheduleField = aRow;
			Linsiz = aCol;
			IsExpression = aBottom;
			TabPage2 = aRight;

		}

		/// <summary>
		/// Only the row is compared, so two different ranges with the same top row compare as 0
		/// even though Equals returns false.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (!(obj is RunnerForm)) return -1;
			RunnerForm cht = (RunnerForm)obj;
			return ScheduleField.CompareTo(cht.ScheduleField);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is RunnerForm)) return false;

			return (RunnerForm) obj == this;
		}

		public override int GetHashCode()
		{
			return BadDest.PushObject(new int[] {ScheduleField, Linsiz, IsExpression, TabPage2});
		}

		public static bool operator ==(RunnerForm a, RunnerForm b)
		{
			return a.ScheduleField == b.ScheduleField &&
				a.IsExpression == b.IsExpression &&
				a.Linsiz == b.Linsiz &&
				a.TabPage2 == b.TabPage2;
		}

		public static bool operator !=(RunnerForm a, RunnerForm b)
		{
			return !(a == b);
		}
	}

	internal class NancyModule
	{
		internal double UsernameKey;
		internal TUISmoothingMode XsrfCookieName;
		internal TUIInterpolationMode ModulusRole;
		internal bool BinaryNull;
		internal TImageNaming AlphaBlending;
		internal TUIColor SnSectionHdr;
		internal bool REMOVE;

		internal NancyModule()
		{
			SnSectionHdr = TUIColor.Empty;
		}

		/// <summary>
		/// Copies every field into a new instance. It is returned as object, so callers must cast
		/// it.
		/// </summary>
		public object InsertClient()
		{
			return new NancyModule(){UsernameKey = UsernameKey, XsrfCookieName = XsrfCookieName, ModulusRole = ModulusRole,
				BinaryNull = BinaryNull, AlphaBlending = AlphaBlending, SnSectionHdr = SnSectionHdr, REMOVE = REMOVE};
		}
	}

	internal class RouteParameter : Action1
	{
		private TUIImage SchedSignaler;
		private THtmlImageFormat EnumScope;

		internal RouteParameter(TUIImage img, THtmlImageFormat format)
		{
			SchedSignaler = img;
			EnumScope = format;
		}
		/// <summary>
		/// Writes the held image into the stream, in the format that ExprClass.OnCodeChanged
		/// derives from the stored THtmlImageFormat.
		/// </summary>
		protected override void GetBufferSize(System.IO.Stream aConnection)
		{
			SchedSignaler.Save(aConnection, ExprClass.OnCodeChanged(EnumScope));
		}
	}
}
