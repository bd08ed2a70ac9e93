/*
 * Supports rendering a workbook to HTML and tagged PDF. Hyperlinks and non-built-in defined names
 * are scanned to record which cells and names on the active sheet are link targets, and sheet and
 * name text is encoded into anchor ids. Cell formats are reduced to CSS text, and formats that
 * give the same CSS text share one class number. Overlapping row ranges are merged in a sorted
 * list so any row can be mapped back to its range. A separate tagger reserves PDF object ids page
 * by page and builds a "Workbook" structure tree with one child element per sheet.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Globalization;

namespace FlexCel.Render
{
    /// <summary>
    /// Maps Hyperlink Addresses to html tags. Internal used.
    /// </summary>
    internal class XmlBamlElement : Dictionary<long, int>
    {
        /// <summary>
        /// Entries hold the sheet name upper-cased and both absolute flags false, so a lookup key
        /// must be built the same way to match. Only links whose target sheet equals the active
        /// sheet are added.
        /// </summary>
        private readonly HashSet<TCellAddress> MaxBlobSize = new HashSet<TCellAddress>(); //Addresses that are targets of internal hyperlinks
        /// <summary>
        /// Holds ids built by ParseBuffer (encoded sheet, "-", encoded name), not plain range
        /// names, and compares them ignoring case.
        /// </summary>
        private readonly HashSet<string> Response = new HashSet<string>(StringComparer.OrdinalIgnoreCase); //Named ranges that are targets of internal hyperlinks

        public XmlBamlElement()
            : base()
        {
        }

        /// <summary>
        /// The active sheet's hyperlinks are read from last to first. If two links share a top-left
        /// cell inside EndRegex, the lower index is written last and wins. Every hyperlink on every
        /// sheet is then checked for an internal target, because a link on any sheet may point into
        /// the rendered area.
        /// </summary>
        internal void MinLength(ExcelFile SimpleProperty, TXlsCellRange EndRegex)
        {
            string ActiveSheet = SimpleProperty.SheetName;
			for (int i = SimpleProperty.HyperLinkCount; i > 0; i--)
			{
				TXlsCellRange cr = SimpleProperty.GetHyperLinkCellRange(i);
				if (cr.Top >= EndRegex.Top && cr.Top <= EndRegex.Bottom &&
					cr.Left >= EndRegex.Left && cr.Left <= EndRegex.Right)
				{
					// The key is built from the link's top row and left column. Only the top-left
					// cell of a link range is tested against EndRegex.
					this[SendMailJob.StringEmpty(cr.Top, cr.Left)] = i;
				}
                // Runs for links outside EndRegex too, since only the link's target matters here.
                CommonHandle(SimpleProperty, i, ActiveSheet);
			}

            // Sheets are switched on xLight rather than on SimpleProperty. ActiveSheet still holds
            // the name captured before this loop.
            ExcelFile xLight = SimpleProperty.LightClone();
            for(int i = 1; i <= xLight.SheetCount; i++)
            {
                // The active sheet's links were already handled by the first loop.
                if (i == SimpleProperty.ActiveSheet) continue;
                xLight.ActiveSheet = i;
                for (int j = xLight.HyperLinkCount; j > 0; j--)
                {
                    CommonHandle(xLight, j, ActiveSheet);
                }
            }
        }

        private void CommonHandle(ExcelFile SimpleProperty, int Link, string ActiveSheet)
        {
            THyperLink h = SimpleProperty.GetHyperLink(Link);
            // Only links inside this workbook that have a text mark can name a cell or a defined
            // name.
            if (h.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(h.TextMark))
            {
                TCellAddress add = new TCellAddress();
                if (add.TrySetCellRef(h.TextMark))
                {
                    // Cell targets on other sheets are ignored, because only the active sheet is
                    // being rendered.
                    if (string.Equals(add.Sheet, ActiveSheet, StringComparison.OrdinalIgnoreCase))
                    {
                        MaxBlobSize.Add(new TCellAddress(add.Sheet.ToUpperInvariant(), add.Row, add.Col, false, false));
                    }
                }
                else
                {
                    string sheetName;
                    string namedRange;
                    // A mark that is not a cell reference is resolved as a defined name. The first
                    // out value is the encoded id, so Response receives ids and not sheet names.
                    // Names are added whichever sheet owns them.
                    if (GetTextLine(SimpleProperty, h.TextMark, out sheetName, out namedRange))
                    {
                        Response.Add(sheetName);
                    }
                }
            }
        }

        /// <summary>
        /// Expects an address built like the stored entries: upper-cased sheet name and
        /// non-absolute row and column.
        /// </summary>
        internal bool GenerateETag(TCellAddress HeaderFontSize)
        {
            return MaxBlobSize.Contains(HeaderFontSize);
        }

        /// <summary>
        /// Keeps ASCII letters and digits, doubles '_', and writes any other character as '_' +
        /// upper-case hex of its UTF-16 code + '_'. Example: "My Sheet" gives "My_20_Sheet", "a_b"
        /// gives "a__b" and "é" (0xE9) gives "_E9_".
        /// </summary>
        private static string Backslashes(string Value4)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < Value4.Length; i++)
            {
                char ch = Value4[i];
                if (ch >= '0' && ch <= '9') b.Append(ch);
                else if (ch >= 'A' && ch <= 'Z') b.Append(ch);
                else if (ch >= 'a' && ch <= 'z') b.Append(ch);
                else if (ch == '_') { b.Append("__"); continue; }
                else
                {
                    b.Append("_");
                    // The hex is not padded: a space gives "20", a tab gives "9".
                    b.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)ch);
                    b.Append("_");
                }
            }
            return b.ToString();
        }

        /// <summary>
        /// '-' inside either part is encoded as "_2D_", so the joining '-' stays the only literal
        /// dash. Example: ("Sheet 1", "Total") gives "Sheet_20_1-Total".
        /// </summary>
        internal static string ParseBuffer(string Param2, string IsMultiline)
        {
            return Backslashes(Param2) + "-" + Backslashes(IsMultiline);
        }

        /// <summary>
        /// Gives the encoded sheet, '-', the column letters and the row. Example: ("Sheet1", 5, 3)
        /// gives "Sheet1-C5".
        /// </summary>
        internal static string GetRoutes(string IsSpecialCss, int EffectData, int QualifiedName)
        {
            return Backslashes(IsSpecialCss) + "-" + TCellAddress.EncodeColumn(QualifiedName) + EffectData.ToString(CultureInfo.InvariantCulture);
        }

        internal bool OnCompletion(string CodeEditor, string CanThrow)
        {
            return Response.Contains(ParseBuffer(CodeEditor, CanThrow));
        }

        /// <summary>
        /// Resolves a mark such as "Sheet1!Name" or "Name". On success, Capped is the owning
        /// sheet's name and IdleWaitTime the ParseBuffer id. On failure IdleWaitTime is null, while
        /// Capped may keep whatever TryParseSheet set.
        /// </summary>
        internal bool GetTextLine(ExcelFile TokenId, string Tooltip, out string IdleWaitTime, out string Capped)
        {
            Capped = string.Empty;
            IdleWaitTime = null;
            string name;

            if (!TCellAddress.TryParseSheet(Tooltip, out Capped, out name)) return false;
            TXlsNamedRange n;
            if (string.IsNullOrEmpty(Capped))
            {
                // A name local to the active sheet wins over a workbook-level name with the same
                // text.
                n = TokenId.GetNamedRange(name, -1, TokenId.ActiveSheet); //Look first on current sheet
                if (n == null) n = TokenId.GetNamedRange(name, -1, 0); //Then on workbook level.
            }
            else
            {
                int sheet = TokenId.GetSheetIndex(Capped, false);
                // An unknown or out-of-range sheet name fails the lookup.
                if (sheet < 1 || sheet > TokenId.SheetCount) return false;

                //Dont look on workbook because we already have a sheet.
                n = TokenId.GetNamedRange(name, -1, sheet); 
            }

            if (n == null) return false;
            if (n.SheetIndex < 1 || n.SheetIndex > TokenId.SheetCount) return false; //we dont want 0 or "<defined name>.xla"! or OUT_OF_RANGE
            // The sheet name is taken from the range's sheet index, not from the text of the mark.
            Capped = TokenId.GetSheetName(n.SheetIndex);
            IdleWaitTime = ParseBuffer(Capped, name);
            return true;
        }
    }

    /// <summary>
    /// Maps Addresses to Defined Name information. Internal Used.
    /// </summary>
    internal class LinearClamped : Dictionary<OffsetTable, TXlsNamedRange[]>
    {   
        public LinearClamped()
            :base()
        {
        }

		/// <summary>
		/// Groups non-built-in names that belong to a sheet by (sheet, top row, left column).
		/// Because the loop runs downward, each array lists names in falling index order. Example:
		/// names 2 and 5 both at Sheet1!A1 give [5, 2].
		/// </summary>
		internal void BatchAsync(ExcelFile IsBoundary)
		{
			//We need to parse it on reverse order, to preffer names defined earlier on the list.
			for (int i = IsBoundary.NamedRangeCount; i > 0; i--)
			{
				TXlsNamedRange nr = IsBoundary.GetNamedRange(i);
				// Workbook-level names (SheetIndex 0 or less) and built-in names are left out.
				if(!nr.BuiltIn && nr.SheetIndex > 0)
				{
					OffsetTable key = new OffsetTable(nr.SheetIndex, nr.Top, nr.Left);
					TXlsNamedRange[] mapTo;
					if (this.TryGetValue(key, out mapTo))
					{
						// Array.Resize allocates a new array, so the dictionary entry must be
						// reassigned or it would keep the old, shorter array.
						Array.Resize(ref mapTo, mapTo.Length + 1);
						mapTo[mapTo.Length - 1] = nr;
						this[key] = mapTo;
					}
					else
					{
                        this[key] = new TXlsNamedRange[] { nr };
					}
				}
			}
		}
    }


    /// <summary>
    /// Maps TFontStyle (font and bkg color, font size, style alignment) to css.
    /// </summary>
	internal class UrlEndpoints
	{
        /// <summary>
        /// Keyed first by the scale that multiplies font sizes, then by format. The inner comparer
        /// treats formats that differ only in properties not written to CSS as one entry.
        /// </summary>
        private readonly Dictionary<double, Dictionary<TFlxFormat, SubDictionary>> ShowBody;
        /// <summary>
        /// Caches the font-family text for each font, so the HtmlFont event fires once per distinct
        /// font.
        /// </summary>
        private readonly Dictionary<TFlxFont, string> Percent;
        /// <summary>
        /// Maps CSS text to its class number. Numbers run from 0 in order of first appearance.
        /// </summary>
        private readonly Dictionary<string, int> SectionName;

		internal UrlEndpoints()
			: base()
		{
			ShowBody = new Dictionary<double, Dictionary<TFlxFormat, SubDictionary>>();
			Percent = new Dictionary<TFlxFont, string>();
			SectionName = new Dictionary<string, int>();
		}

        /// <summary>
        /// Registers a format at a scale. Repeated calls for an equivalent format do nothing, so
        /// the event and the numbering run once per entry.
        /// </summary>
        public void ExpectInt32(ExcelFile Addresses, IHtmlFontEvent AutoSort, TFlxFormat MethodTable, TUIColor MessageCount, double SiteBase)
        {
            Dictionary<TFlxFormat, SubDictionary> TheFormats;
            if (!ShowBody.TryGetValue(SiteBase, out TheFormats))
            {
                TheFormats = new Dictionary<TFlxFormat, SubDictionary>(new BsonJavaScript());
                ShowBody.Add(SiteBase, TheFormats);
            }

            if (TheFormats.ContainsKey(MethodTable)) return;

			string FontFamily; 
			var fone = MethodTable;
			if (!Percent.TryGetValue(MethodTable.Font, out FontFamily))
			{
				var FlexCelFontName = MethodTable.Font.Name; 
				string fontName = FlexCelFontName;
				// Font names containing a space are quoted for CSS: "Times New Roman" becomes
				// "'Times New Roman'".
				if (FlexCelFontName != null && FlexCelFontName.IndexOf(' ') >= 0) fontName = "'" + FlexCelFontName + "'";

				// When the font is already cached, MethodTable itself is passed on. Otherwise the
				// clone handed to the event handler is used to build the CSS.
				fone = (TFlxFormat)MethodTable.Clone();

				HtmlFontEventArgs args = new HtmlFontEventArgs(Addresses, fone.Font, fontName);
                if (AutoSort != null) AutoSort.DoHtmlFont(args);
				// The family is read back from args after the handler runs, so a handler can
				// replace it. With no handler it keeps the value args was created with.
				FontFamily = args.FontFamily;
                Percent.Add(MethodTable.Font, FontFamily);
			}
			// SectionName.Count is the next unused class number, and it is used only if this CSS
			// text is new.
			SubDictionary c = new SubDictionary(Addresses, fone, SectionName.Count, FontFamily, MessageCount, SiteBase);
			int ojj;
			// Formats that the comparer tells apart can still give identical CSS. For example,
			// general and left horizontal alignment both write text-align:left. Such formats share
			// the earlier number.
			if (SectionName.TryGetValue(c.SignedKey, out ojj))
			{
				c.Ordered = ojj;
			}
			else
			{
				SectionName.Add(c.SignedKey, c.Ordered);
			}

            TheFormats.Add(MethodTable, c);
        }
		
        /// <summary>
        /// Returns the style for a certain format. Throws an exception if the style does not exist.
        /// </summary>
        public SubDictionary this[TFlxFormat ObjectType, double IsUsed] 
		{
			get
			{
				// Throws KeyNotFoundException if the scale or the format was never registered
				// through ExpectInt32.
				return ShowBody[IsUsed][ObjectType];
			}
        }

        /// <summary>
        /// Returns true if a given style exists.
        /// </summary>
        internal bool FindMin(TFlxFormat UserFlags, double FeatureArgs, out SubDictionary ExpiresUtc)
		{
			Dictionary<TFlxFormat, SubDictionary> st;
			if (!ShowBody.TryGetValue(FeatureArgs, out st))
			{
				// On a missing scale the out value is the default struct (Ordered 0, SignedKey
				// null).
				ExpiresUtc = new SubDictionary();
				return false;
			}
			return st.TryGetValue(UserFlags , out ExpiresUtc);
		}

		internal int CurrentPC
		{
			get
			{
				// Counts distinct CSS texts, not registered formats.
				return SectionName.Count;
			}
		}
		/// <summary>
		/// Returns a IEnumerable to enumerate all styles in this collection.
		/// </summary>
		public IEnumerable<string> MasterTable
		{
			get
			{
				// Dictionary does not promise an enumeration order, so use TestNotExists to get
				// each text's number.
				return SectionName.Keys;
			}
		}

		internal int TestNotExists(string ParamType)
		{
			// Throws KeyNotFoundException for text that was never registered.
			return SectionName[ParamType];
		}
	}

    /// <summary>
    /// Defines the way TFlxFormats are compared. Only the properties used for css are compared.
    /// </summary>
    internal class BsonJavaScript : IEqualityComparer<TFlxFormat>
    {
        public BsonJavaScript()
        {
        }

        /// <summary>
        /// Defines if two formats are equal.
        /// </summary>
        public bool Equals(TFlxFormat IndentChars, TFlxFormat InternalHttpIp)
        {
            // For solid fills only the foreground colour counts. For other fills the test is
            // whether both are None, plus the background colour. This is stricter than CopyFrom,
            // which ignores colour for None; such extra entries are merged later by CSS text.
            if (IndentChars.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                if (InternalHttpIp.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
                if (IndentChars.FillPattern.FgColor != InternalHttpIp.FillPattern.FgColor) return false;
            }
            else
            {
                if (InternalHttpIp.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
                if ((IndentChars.FillPattern.Pattern == TFlxPatternStyle.None) != (InternalHttpIp.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
                if (IndentChars.FillPattern.BgColor != InternalHttpIp.FillPattern.BgColor) return false;
            }
                

			if (IndentChars.Font.Color != InternalHttpIp.Font.Color) return false;
			if (IndentChars.Font.Size20 != InternalHttpIp.Font.Size20) return false;
			if (IndentChars.Font.Style != InternalHttpIp.Font.Style) return false;
			if (IndentChars.Font.Name != InternalHttpIp.Font.Name) return false;

            if (IndentChars.HAlignment != InternalHttpIp.HAlignment) return false;
            if (IndentChars.VAlignment != InternalHttpIp.VAlignment) return false;
            if (IndentChars.WillWrap != InternalHttpIp.WillWrap) return false;

			return true;
        }

        /// <summary>
        /// Returns a hash value for a TFlxFormat.
        /// </summary>
        public int GetHashCode(TFlxFormat ServiceType)
        {
			// Hashes the same fields Equals compares, choosing foreground or background colour by
			// the same solid-fill test, so equal formats hash alike.
			return PolygonData.AddEntries(
				(ServiceType.FillPattern.Pattern == TFlxPatternStyle.Solid) ? ServiceType.FillPattern.FgColor : ServiceType.FillPattern.BgColor,
				ServiceType.Font.Color,
				ServiceType.Font.Size20,
				(int)ServiceType.Font.Style,
				ServiceType.Font.Name,
				(int)ServiceType.HAlignment,
				(int)ServiceType.VAlignment,
                ServiceType.WillWrap);
        }
    }

    /// <summary>
    /// Stores information to creat a css style. Internal Use.
    /// </summary>
    internal struct SubDictionary : IComparable
    {
        /// <summary>
        /// Class number, possibly shared with other formats that give the same CSS text.
        /// </summary>
        internal int Ordered;
        /// <summary>
        /// The CSS body text, which is also the key in UrlEndpoints.SectionName.
        /// </summary>
        internal string SignedKey;

        /// <summary>
        /// Creates a new <see cref="SubDictionary"/>.
        /// </summary>
        public SubDictionary(ExcelFile Namespaces, TFlxFormat EventDate, int Interceptor, string JobGroup, TUIColor UrlReferrer, double TheCookie)
        {
            Ordered = Interceptor;
            SignedKey = CopyFrom(Namespaces, EventDate, JobGroup, UrlReferrer, TheCookie);
        }

        /// <summary>
        /// Writes one declaration per line, each ending in CRLF, and finishes with " }". No
        /// selector or opening brace is written here.
        /// </summary>
        internal static string CopyFrom(ExcelFile EqualsKeyword, TFlxFormat UseXmlEncoding, string TargetName, TUIColor ThisName, double NuSpec)
        {
            StringBuilder PrintFee = new StringBuilder();

            // A None fill writes a background only when ThisName is not empty, resolving Automatic
            // against it. Non-solid patterns are approximated by their background colour.
            if (UseXmlEncoding.FillPattern.Pattern == TFlxPatternStyle.Solid) CheckCounts(EqualsKeyword, UseXmlEncoding.FillPattern.FgColor, PrintFee, ThisName);
            else if (UseXmlEncoding.FillPattern.Pattern == TFlxPatternStyle.None)  {
				if (!ThisName.IsEmpty) CheckCounts(EqualsKeyword, TExcelColor.Automatic, PrintFee, ThisName);
			}
            else CheckCounts(EqualsKeyword, UseXmlEncoding.FillPattern.BgColor, PrintFee, ThisName);
            

            StatusMessage6(PrintFee, "  color:" + ComHelper.OnGetCompleted(EqualsKeyword, UseXmlEncoding.Font.Color, Colors.Black) + ";");
			PrintFee.Append("  font-size:");
			// Size20 is in twentieths of a point. Example: 220 at scale 1.5 gives 11 × 1.5 =
			// "16.5", then "pt".
			PrintFee.Append((UseXmlEncoding.Font.Size20 / 20.0 * NuSpec).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture));
			StatusMessage6(PrintFee, "pt;");

			string fontWeight = ((UseXmlEncoding.Font.Style & TFlxFontStyles.Bold) != 0)? "bold": "normal";
			StatusMessage6(PrintFee, "  font-weight:" + fontWeight + ";");

			string fontStyle = ((UseXmlEncoding.Font.Style & TFlxFontStyles.Italic) != 0) ? "italic" : "normal";
			StatusMessage6(PrintFee, "  font-style:" + fontStyle + ";");

			StatusMessage6(PrintFee, "  font-family:" + TargetName + ";");

            // General alignment falls back to left. Fill, justify, centre-across-selection and
            // distributed all become justify.
            string ta = "left";
			switch (UseXmlEncoding.HAlignment)
			{
                case THFlxAlignment.general: break;
				case THFlxAlignment.left: ta = "left"; break;
				case THFlxAlignment.center: ta = "center"; break;
				case THFlxAlignment.right: ta = "right"; break;
				case THFlxAlignment.fill:
				case THFlxAlignment.justify:
				case THFlxAlignment.center_across_selection:
				case THFlxAlignment.distributed: ta = "justify"; break;
			}
            StatusMessage6(PrintFee, "  text-align:" + ta + ";");

			// Justify and distributed vertical alignment keep the top default.
			string ja = "top";
			switch (UseXmlEncoding.VAlignment)
			{
				case TVFlxAlignment.top: ja = "top"; break;
				case TVFlxAlignment.center: ja = "middle"; break;
				case TVFlxAlignment.bottom: ja = "bottom"; break;
				case TVFlxAlignment.justify: break;
				case TVFlxAlignment.distributed: break;
            }

			StatusMessage6(PrintFee, "  vertical-align:" + ja + ";");
			string wr = UseXmlEncoding.WillWrap ? "normal" : "nowrap";
			StatusMessage6(PrintFee, "  white-space:" + wr + ";");
            StatusMessage6(PrintFee, " }");

            return PrintFee.ToString();
        }

        private static void CheckCounts(ExcelFile DefaultCharset, TExcelColor MemberContext, StringBuilder LogFactory, TUIColor DefaultLabel)
        {
			TUIColor fillColor = MemberContext.ToColor(DefaultCharset, DefaultLabel);
			// An empty resolved colour writes no background-color line.
			if (fillColor.IsEmpty) return;
            

			StatusMessage6(LogFactory, "  background-color:" + THtmlColors.GetColor(fillColor) + ";");
        }

        private static void StatusMessage6(StringBuilder IsFreeOfCharge, string ThreadStack)
        {
            IsFreeOfCharge.Append(ThreadStack);
            IsFreeOfCharge.Append("\r\n");
        }

        public int CompareTo(object LoadedSchemas)
        {
			// Any object that is not a SubDictionary, null included, gives -1. Otherwise the CSS
			// texts are compared ordinally.
			if (!(LoadedSchemas is SubDictionary)) return -1;
			SubDictionary ser = (SubDictionary)LoadedSchemas;
			return string.Compare(this.SignedKey, ser.SignedKey, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Keeps a sorted list of ranges, joining the ones that overlap.
    /// </summary>
    internal class EllipseTool
    {
        /// <summary>
        /// Kept in the order of CV_EXPROCFLAGS's default comparison, which BinarySearch relies on.
        /// Entries whose rows overlap are merged on insert.
        /// </summary>
        private readonly List<CV_EXPROCFLAGS> CalgMD5;

		internal EllipseTool()
			: base()
			
		{
            CalgMD5 = new List<CV_EXPROCFLAGS>();
		}

        /// <summary>
        /// IsLoaded is passed by ref and comes back as the merged range. Rows overlap inclusively:
        /// 1-3 and 3-5 merge, but 1-3 and 4-5 do not.
        /// </summary>
        internal void PopToken(ref CV_EXPROCFLAGS IsLoaded)
        {
            if (CalgMD5.Count == 0) { CalgMD5.Add(IsLoaded); return; }

            int insertPos = -1;
            int nearest = CalgMD5.BinarySearch(IsLoaded);
            if (nearest < 0)
            {
                // ~nearest is the insertion index. The entry just before it is checked too, since
                // it may reach into the new range.
                insertPos = ~nearest;
                nearest = insertPos - 1;
                if (nearest < 0) nearest = 0;
            }

            int added = -1;
            int i = nearest;
            while (i < CalgMD5.Count)
            {
                CV_EXPROCFLAGS cr = CalgMD5[i];
                // Example: with [1-3, 6-8], nearest 0 and a new range 2-7: i=0 merges to 1-7; i=1
                // merges 6-8 into 1-8 at slot 0 and removes slot 1, leaving [1-8].
                if (cr.DbPathJson <= IsLoaded.Upsert && cr.Upsert >= IsLoaded.DbPathJson)
                {
                    IsLoaded.DbPathJson = Math.Min(cr.DbPathJson, IsLoaded.DbPathJson);
                    IsLoaded.Upsert = Math.Max(cr.Upsert, IsLoaded.Upsert);
                    IsLoaded.AstNamespaces = Math.Min(cr.AstNamespaces, IsLoaded.AstNamespaces);
                    IsLoaded.AutoSelect = Math.Max(cr.AutoSelect, IsLoaded.AutoSelect);
                    if (added < 0) added = i;
                    CalgMD5[added] = IsLoaded;
                    // The first merged slot keeps the growing range. Later merged entries are
                    // removed, and i stays put because the next entry shifts into it.
                    if (added == i) i++; else CalgMD5.RemoveAt(i);
                }
                else
                {
                    // A miss at nearest is allowed, since that entry only precedes the insertion
                    // point. Any later miss ends the scan.
                    if (i == nearest) { i++; continue; }
                    // The new range is inserted only when nothing was merged into an existing
                    // slot.
                    if (added < 0) CalgMD5.Insert(insertPos, IsLoaded);
                    return;
                }
            }
            if (added < 0) CalgMD5.Insert(insertPos, IsLoaded);
        }

        /// <summary>
        /// Returns the stored range that contains the given row, or a one-cell range at (row,
        /// ModulePath). The column is used only in that fallback.
        /// </summary>
        internal TXlsCellRange AppDotNLogTest(int OldPassword, int ModulePath)
        {
            CV_EXPROCFLAGS p = new CV_EXPROCFLAGS(OldPassword, 1, OldPassword, 1);

            int nearest = CalgMD5.BinarySearch(p);
            if (nearest < 0)
            {
                // Steps back to the entry before the insertion index, clamped to 0.
                nearest = ~nearest - 1;
                if (nearest < 0) nearest = 0;
            }

            for (int i = nearest; i <= nearest + 1; i++) //Only two regions can match the cell. Previous and next.
            {
                TXlsCellRange ar = ContainsPath(OldPassword, i);
                if (ar != null) return ar;
            }
            return new TXlsCellRange(OldPassword, ModulePath, OldPassword, ModulePath);
        }

        /// <summary>
        /// Returns the range at position AnotherInt if it contains row Caption, or null otherwise.
        /// </summary>
        private TXlsCellRange ContainsPath(int Caption, int AnotherInt)
        {
            // An index past the end means there is no candidate.
            if (AnotherInt >= CalgMD5.Count) return null;
            CV_EXPROCFLAGS cr = CalgMD5[AnotherInt];
            if (cr.DbPathJson <= Caption && cr.Upsert >= Caption)
            {
                return new TXlsCellRange(cr.DbPathJson, cr.AstNamespaces, cr.Upsert, cr.AutoSelect);
            }
            return null;
        }
    }

    /// <summary>
    /// Class that store table styles information. Used internally during render.
    /// </summary>
    internal class RgbaFixture
    {
        internal LogEventInfo TabControl1;
        internal THtmlImageFormat BundlePath;

        internal RgbaFixture(LogEventInfo BaseTypes, THtmlImageFormat Producers)
        {
            TabControl1 = BaseTypes;
            BundlePath = Producers;
        }
    }

    /// <summary>
    /// An leaf element on the Tag tree.
    /// </summary>
    internal class LeafEnum : List<RepositoryStub>
    {
        public LeafEnum()
            :base()
        {
        }
    }

    internal class ConnegEndpoint: IPdfTagActions
    {
        /// <summary>
        /// Ids of finished sheet elements. They become the children of the Workbook tag at
        /// teardown.
        /// </summary>
        private readonly List<int> MessageLength;
        /// <summary>
        /// Pending data from EnumProperties and OnCompleted, flushed into the current element by
        /// the next TagsInPage.
        /// </summary>
        private Input2 PageSize;
        /// <summary>
        /// The current sheet's element. It is created on the first page after the previous one
        /// closed.
        /// </summary>
        private LazyBsonArray ViaWiFiNetwork;
        /// <summary>
        /// Id of the Workbook root. It stays -1 until a page is tagged, and TagsTeardown does
        /// nothing while it is negative.
        /// </summary>
        private int NewBsonString = -1;
        /// <summary>
        /// Count set through GetIndexerTest. It decides how many ids are reserved when an element
        /// is created.
        /// </summary>
        private int BInheritHandle;
        private readonly bool Cres1; //True for tables
        /// <summary>
        /// Set by TestCreation. The next TagsInPage closes the current element.
        /// </summary>
        private bool WrapAlways;
        /// <summary>
        /// Sheet type set through GetIndexerTest. Chart sheets reserve no ParentId ids.
        /// </summary>
        private TSheetType Finished;

        public ConnegEndpoint(bool BottomFrames)
        {
            Cres1 = BottomFrames;
            MessageLength = new List<int>();
        }

        #region IPdfTagActions Members

        /// <summary>
        /// GetIndexerTest must come before a sheet's first page, because BInheritHandle and
        /// Finished are read only when the element is created here.
        /// </summary>
        public void TagsInPage(int MethodName, IPdfPageTagger CurrentStepIn)
        {
            if (NewBsonString <= 0)
            {
                NewBsonString = CurrentStepIn.GetObjectIds(1);
            }

            if (ViaWiFiNetwork == null)
            {
                int MessageId = CurrentStepIn.GetObjectIds(1);
                // Ceiling division. If BInheritHandle is 250 and the divisor is 100: 249 / 100 + 1
                // = 3. A count of 0 gives -1 / 100 + 1 = 1.
                int DuplicateRule = (BInheritHandle - 1) / DerivedEvent.HandleContains(Cres1) + 1;
                if (DuplicateRule < 1) DuplicateRule = 1;
                int ParentId = Finished == TSheetType.Chart ? -1 : CurrentStepIn.GetObjectIds(DuplicateRule);
                int RegisterHttpHandler1 = CurrentStepIn.GetObjectIds(BInheritHandle);
                
                ViaWiFiNetwork = new LazyBsonArray(MessageId, ParentId, DuplicateRule, RegisterHttpHandler1, BInheritHandle, Cres1, Finished);
            }

            // Pending data is flushed after the element exists, and before it can be closed on
            // this same page.
            if (PageSize != null)
            {
                PageSize.TestVerbose(ViaWiFiNetwork, CurrentStepIn);
                PageSize = null;
            }

            if (WrapAlways)
            {
                // Closing records the element's id and clears it, so the next sheet's first page
                // starts a new element.
                ViaWiFiNetwork.CreatePoco(NewBsonString, CurrentStepIn);
                MessageLength.Add(ViaWiFiNetwork.LinkRegex);
                ViaWiFiNetwork = null;
                WrapAlways = false;
            }
        }

        public void TagsTeardown(IPdfTeardownTagger IsFolded)
        {
            if (NewBsonString < 0) return;

            if (ViaWiFiNetwork != null)
            {
                // A sheet still open, because TestCreation was not called for it, is closed here
                // so it is not lost.
                ViaWiFiNetwork.CreatePoco(NewBsonString, IsFolded);
                MessageLength.Add(ViaWiFiNetwork.LinkRegex);
            }

            IsFolded.AddStructTag(NewBsonString, -1, MessageLength, "Workbook", null);
        }

        public void DefineRoles(IPdfRoleTag IsFailed)
        {
            // Maps the custom tag names to standard PDF structure types.
            IsFailed.AddRole("Chart", "Figure");
            IsFailed.AddRole("Chartsheet", "Sect");
            IsFailed.AddRole("Diagram", "Figure");
            IsFailed.AddRole("Dialogsheet", "Sect");
            IsFailed.AddRole("Macrosheet", "Sect");
            IsFailed.AddRole("TextBox", "Art");
            IsFailed.AddRole("Workbook", "Document");
            IsFailed.AddRole("Worksheet", "Sect");
        }

        #endregion

        internal void TestCreation()
        {
            WrapAlways = true;
        }

        internal void GetIndexerTest(TSheetType EntireSurface, int SearchPattern)
        {
            BInheritHandle = SearchPattern;
            Finished = EntireSurface;
        }

        internal void EnumProperties(int BeginLine, string CopiedFiles, MockDataRecord PrefixText)
        {
            AllSentence();
            PageSize.SpawnMethod(BeginLine, CopiedFiles, PrefixText);
        }

        private void AllSentence()
        {
            // Creates the pending data object lazily. TagsInPage sets it back to null after
            // flushing.
            if (PageSize == null) PageSize = new Input2();
        }

        internal void OnCompleted(int SegmentCount, int TimeoutDefault, int Responses)
        {
            AllSentence();
            PageSize.Test1x2x0(SegmentCount, TimeoutDefault, Responses);
        }
    }

    internal class EdmType: IComparer<TXlsCellRange>
    {
        private readonly bool TxtServer;

        public EdmType(bool ResponseType)
        {
            TxtServer = ResponseType;
        }
        #region IComparer<TXlsCellRange> Members

        /// <summary>
        /// When TxtServer is true, ranges order by column, then row. Otherwise they order by row,
        /// then column. Example: (row 1, col 5) and (row 3, col 2) order first-to-second by row,
        /// but reversed by column.
        /// </summary>
        public int Compare(TXlsCellRange CopyState, TXlsCellRange Advanced)
        {
            int cmp;
            if (TxtServer)
            {
                cmp = CopyState.Left.CompareTo(Advanced.Left);
                if (cmp != 0) return cmp;
            }

            cmp = CopyState.Top.CompareTo(Advanced.Top);
            if (cmp != 0) return cmp;
            return CopyState.Left.CompareTo(Advanced.Left);
        }

        #endregion
    }
}
