/*
 * Holds the lookup state used while writing HTML. MagicProperty gathers per-cell node maps, lists
 * of writer and header/footer entries, a CSS style cache, a named-range index and a set of used
 * cell indices. GenProxy turns each cell format into CSS text once per zoom through
 * ArraySeq_short.FixWhitespace, and gives identical CSS texts one shared style index.
 * PathUtilities stores FakeWriterNode arrays per cell key and answers block queries, while DiskIo
 * groups sheet-local named ranges by their top-left cell.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Pairs a ResolveResult with a TextWriter, storing both as given.
    /// </summary>
    internal class HttpBootstrap
    {
        internal ResolveResult SeqRange1;
        internal TextWriter Working;

        internal HttpBootstrap(ResolveResult result, TextWriter writer)
        {
            SeqRange1 = result;
            Working = writer;
        }
    }
    internal class MagicProperty
    {
        internal PathUtilities JsPath;
        internal GotoCase UpperCase;
        internal ContentFormat CurveR;
        internal Publicize Documents;
        internal ChildModel ProjectionRole;
        internal GenProxy TagNoWrap;
        internal TCssInformation JobExCount;
        internal TSheetSelector StaticEvents;
        internal IHtmlFontEvent Iso8601;
        internal TUIColor HasIdIndex;
        internal ArrayHelper IsExplicitImpl;
        internal LdTokenPattern CommaArray;
        internal DiskIo ToDelete;

        /// <summary>
        /// Starts every owned collection empty; CommaArray and ToDelete are not set here and start
        /// as null.
        /// </summary>
        public MagicProperty(TCssInformation css, TSheetSelector selector, IHtmlFontEvent htmlFont, TUIColor color)
        {
            StaticEvents = selector;
            JsPath = new PathUtilities();
            UpperCase = new GotoCase();
            CurveR = new ContentFormat();
            Documents = new Publicize();
            ProjectionRole = new ChildModel();

            Iso8601 = htmlFont;
            // A null css is replaced by a fresh TCssInformation built from two nulls, so
            // JobExCount is never null after construction and the Subscribed read below cannot hit
            // a null reference.
            if (css == null)
            {
                JobExCount = new TCssInformation(null, null);
            }
            else
            {
                JobExCount = css;
            }

            TagNoWrap = JobExCount.Subscribed;

            HasIdIndex = color;
            IsExplicitImpl = new ArrayHelper();
        }
    }

    /// <summary>
    /// Read-only record for one item at a cell: three ids, a format number and text, two flags, a
    /// width, a size, a rectangle, an offset, three CSS strings, a border width, an image format
    /// and a border text; the constructor takes offset before bounds.
    /// </summary>
    internal class FakeWriterNode
    {
        internal readonly int BackButton;
        internal readonly int TexCoords;
        internal readonly int ModeImpl;

        internal readonly int Completion;
        internal readonly string AsyncAwait;
        internal readonly bool TheParent;
        internal readonly bool Albatross;
        internal readonly int VirtualSize;
        internal readonly TUISize UpdateLock;
        internal readonly TUIRectangle WindowsNT;
        internal readonly TPointF NodeContent;

        internal readonly string InterfaceImpl;
        internal readonly string Conference;
        internal readonly string ModelChildren;

        internal readonly int OutVar;
        internal readonly THtmlImageFormat PtMaxSize;
        internal readonly string FirstPrepareId;

        internal FakeWriterNode(int firstId, int secondId, int thirdId, int format, string formatText, bool firstFlag, bool secondFlag, int width, TUISize size,
            TPointF offset, TUIRectangle bounds, string firstCss, string secondCss, string thirdCss, int borderWidth, THtmlImageFormat imageFormat, string borderText)
        {
            BackButton = firstId;
            TexCoords = secondId;
            ModeImpl = thirdId;

            Completion = format;
            AsyncAwait = formatText;
            TheParent = firstFlag;
            Albatross = secondFlag;
            VirtualSize = width;
            UpdateLock = size;
            WindowsNT = bounds;
            NodeContent = offset;

            InterfaceImpl = firstCss;
            Conference = secondCss;
            ModelChildren = thirdCss;

            OutVar = borderWidth;
            PtMaxSize = imageFormat;
            FirstPrepareId = borderText;
        }
    }

    /// <summary>
    /// Maps a combined cell key, built by CSharpLanguage.IsDefined from row and column, to every
    /// FakeWriterNode added for that cell, in the order they were added.
    /// </summary>
    internal class PathUtilities:
            Dictionary<Int64, FakeWriterNode[]>
    {
        public PathUtilities()
        {
        }

        public void FromMemtable(int row, int col, FakeWriterNode node)
        {
            Int64 ridx = CSharpLanguage.IsDefined(row, col);
            FakeWriterNode[] nodes;

            // When the cell already has nodes, they are copied into an array one slot longer and
            // the new node goes last, so two nodes become three. Both branches store the array
            // back under the same key.
            if (base.TryGetValue(ridx, out nodes))
            {
                FakeWriterNode[] newNodes = new FakeWriterNode[nodes.Length + 1];
				Array.Copy(nodes, 0, newNodes, 0, nodes.Length);
				newNodes[nodes.Length] = node;
                nodes = newNodes;
            }
            else
            {
                nodes = new FakeWriterNode[] { node };
            }
            base[ridx] = nodes;
        }

        /// <summary>
        /// Checks every cell of the rowCount by colCount block whose top-left corner is row, col.
        /// The grid is allocated only when some cell is found, so a block with no nodes leaves
        /// result null and returns false. Cells without nodes stay null inside the grid, and a zero
        /// or negative count checks nothing.
        /// </summary>
        public bool Test2x2(int row, int col, int rowCount, int  colCount, out FakeWriterNode[, ][] result)
        {
            result = null;
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                {
                    FakeWriterNode[] cellNode;
                    if (base.TryGetValue(CSharpLanguage.IsDefined(row + i, col + j), out cellNode))
                    {
                        if (result == null)
                            result = new FakeWriterNode[rowCount, colCount][];
                        result[i, j] = cellNode;
                    }
                }
            }

            return !(result == null);
        }
    }

    internal class ArrayHelper
    {
        private Dictionary<int, bool> Used = new Dictionary<int, bool>();

        public ArrayHelper()
        {
        }

        /// <summary>
        /// Returns true only when every index from start to start + count - 1 is already in Used,
        /// and returns false at the first missing one. Only a single-index call records anything:
        /// ApplyFunction(7, 1) gives false and then true, while a call with count 2 never adds its
        /// indices. A count of zero or less returns true.
        /// </summary>
        internal bool ApplyFunction(int start, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (!Used.ContainsKey(start + i))
                {
                    if (count == 1) Used.Add(start, true);
                    return false;
                }
            }
            return true;
        }
    }

    internal class WriterNode
    {
        internal int SlotToken;
        internal int DumpRequest2;
        internal string NsSymbolPat;
        internal string CursorId;
        internal bool Adress;
        internal THtmlImageFormat ZoomIn;



        /// <summary>
        /// The last argument goes to CursorId and not to the field declared right after the text.
        /// </summary>
        internal WriterNode(int first, int second, string text, bool flag, THtmlImageFormat imageFormat, string extra)
        {
            SlotToken = first;
            DumpRequest2 = second;
            NsSymbolPat = text;
            Adress = flag;
            ZoomIn = imageFormat;
            CursorId = extra;
        }
    }

    internal class GotoCase : List<WriterNode>
    {
        public GotoCase()
        {
        }
    }

    internal class InstanceOfExpr
    {
        internal THeaderAndFooterPos PropertiesFile;
        internal string HttpOnlyToken;
        internal string InstallState;
        internal bool EventName;
        internal THtmlImageFormat Table1;

        /// <summary>
        /// The trailing extra argument is stored in InstallState.
        /// </summary>
        internal InstanceOfExpr(THeaderAndFooterPos position, string text, bool flag, THtmlImageFormat imageFormat, string extra)
        {
            PropertiesFile = position;
            HttpOnlyToken = text;
            EventName = flag;
            Table1 = imageFormat;
            InstallState = extra;
        }
    }

    internal class ContentFormat : List<InstanceOfExpr>
    {
        public ContentFormat()
        {
        }
    }

    /// <summary>
    /// Indexes a workbook's sheet-local named ranges by a ValueSet of sheet index, top row and left
    /// column.
    /// </summary>
    internal class DiskIo:
        Dictionary<ValueSet, TXlsNamedRange[]>
    {
        public DiskIo()
        {
        }

        internal void ShouldFlatten(ExcelFile workbook)
        {

            // Uses indices NamedRangeCount down to 1, so names that share a top-left cell end up
            // in descending index order: names 2 and 5 at one cell are stored as [5, 2]. Existing
            // entries are extended, not cleared, so repeated calls add the same names again.
            for (int i = workbook.NamedRangeCount; i > 0; i--)
            {

                TXlsNamedRange nr = workbook.GetNamedRange(i);
                // Built-in names and names whose SheetIndex is 0 or less are skipped.
                if (nr.BuiltIn || nr.SheetIndex <= 0) continue;

                ValueSet key = new ValueSet(nr.SheetIndex, nr.Top, nr.Left);

                TXlsNamedRange[] ranges;
                if (base.TryGetValue(key, out ranges))
                {
                    Array.Resize<TXlsNamedRange>(ref ranges, ranges.Length + 1);
                    ranges[ranges.Length - 1] = nr;
                    base[key] = ranges;
                }
                else
                {
                    base[key] = new TXlsNamedRange[] { nr };
                }
            }

        }
    }

    /// <summary>
    /// Caches CSS for cell formats in three maps: one format-to-style map per zoom level, the CSS
    /// font-family chosen for each font, and a style index for each distinct CSS text.
    /// </summary>
    internal class GenProxy
    {
        private
            Dictionary<double, Dictionary<TFlxFormat, ArraySeq_short>>
            FormatsByZoom;

        private
            Dictionary<TFlxFont, string>
            FontFamilies;

        private
            Dictionary<string, int>
            StyleIndexes;

        internal GenProxy()
        {
            FormatsByZoom = new
            Dictionary<double, Dictionary<TFlxFormat, ArraySeq_short>>
                ();
            FontFamilies = new
            Dictionary<TFlxFont, string>
                ();
            StyleIndexes = new
            Dictionary<string, int>
            ();
        }

        public void IListSyncRoot(ExcelFile workbook, IHtmlFontEvent htmlFont, TFlxFormat format, TUIColor background, double zoom)
        {
            Dictionary<TFlxFormat, ArraySeq_short> formats;
            if (!FormatsByZoom.TryGetValue(zoom, out formats))
            {
                formats = new Dictionary<TFlxFormat, ArraySeq_short>(new QueryArguments
                    ());
                FormatsByZoom.Add(zoom, formats);
            }
            // A format already registered at this zoom is left alone; equality inside each zoom
            // map comes from the QueryArguments comparer.
            if (formats.ContainsKey(format)) return;

            string subfname;
            TFlxFormat fmtToComeOut = format;
            // The font family is worked out once per font and reused for later formats and zooms
            // with that font. Only on this first lookup is the format cloned, so the event handler
            // receives the clone's font and not the caller's format.
            if (!FontFamilies.TryGetValue(format.Font, out subfname))
            {
                string fname = format.Font.Name;
                string quotedName = fname;
                // Font names containing a space are single-quoted for CSS, so Times New Roman
                // becomes 'Times New Roman'. Whatever the event args hold in FontFamily after the
                // optional htmlFont handler runs is the value that gets cached.
                if (fname != null && fname.IndexOf(' ') >= 0)
                {
                    quotedName = "'" + fname + "'";
                }

                fmtToComeOut = (TFlxFormat)format.Clone();

                HtmlFontEventArgs hfea = new HtmlFontEventArgs(workbook, fmtToComeOut.Font, quotedName);
                if (htmlFont != null) htmlFont.DoHtmlFont(hfea);
                subfname = hfea.FontFamily;
                FontFamilies.Add(format.Font, subfname);
            }
            // A new style is offered the next free index, StyleIndexes.Count. Identical CSS text
            // that is already known reuses its index and adds nothing, so the count grows only for
            // new text: styles A, B, A get 0, 1, 0, and the next new style gets 2.
            ArraySeq_short cval = new ArraySeq_short(workbook, fmtToComeOut, StyleIndexes.Count, subfname, background, zoom);
            int valini;
            if (StyleIndexes.TryGetValue(cval.WriteRes, out valini))
            {
                cval.RequireMaster = valini;
            }
            else
            {
                StyleIndexes.Add(cval.WriteRes, cval.RequireMaster);
            }


            formats.Add(format, cval);
        }

        /// <summary>
        /// Throws KeyNotFoundException when the zoom or the format was never registered through
        /// IListSyncRoot; ReadAllTags is the lookup that does not throw.
        /// </summary>
        public ArraySeq_short this[TFlxFormat format, double zoom]
        {
            get
            {
                return FormatsByZoom[zoom][format];
            }
        }

        internal bool ReadAllTags(TFlxFormat format, double zoom, out ArraySeq_short result)
        {
            Dictionary<TFlxFormat, ArraySeq_short> formats;
            if (!FormatsByZoom.TryGetValue(zoom, out formats))
            {
                // An unknown zoom gives false and a default ArraySeq_short, with null text and
                // index 0.
                result = new ArraySeq_short();
                return false;
            }

            return formats.TryGetValue(format, out result);
        }

        /// <summary>
        /// Number of distinct CSS texts, which is also the index the next new style will receive.
        /// </summary>
        internal int BasePath
        {
            get { return StyleIndexes.Count; }
        }

        /// <summary>
        /// The distinct CSS texts, in whatever order the dictionary enumerates them.
        /// </summary>
        public
            System.Collections.Generic.IEnumerable<String>
            InnerText { get { return StyleIndexes.Keys; } }

        internal int EmitAddressOf(string key)
        {
            return StyleIndexes[key];
        }
    }

    /// <summary>
    /// A style index paired with its CSS text; ordering looks only at the text.
    /// </summary>
    internal struct ArraySeq_short:IComparable
    {
        internal int RequireMaster;
        internal string WriteRes;

        public ArraySeq_short(ExcelFile workbook, TFlxFormat format, int index, string fontFamily, TUIColor background, double zoom)
        {
            RequireMaster = index;
            WriteRes = FixWhitespace(workbook, format, fontFamily, background, zoom);
        }
       
        /// <summary>
        /// Builds the body of a CSS rule with one CRLF-terminated declaration per line. It ends
        /// with a closing brace but has no opening one, so a selector and an opening brace must
        /// come before it. GenProxy merges equal texts into one style index.
        /// </summary>
        internal static string FixWhitespace(ExcelFile workbook, TFlxFormat format, string fontFamily, TUIColor background, double zoom)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

			//background color
			if(format.FillPattern.Pattern == TFlxPatternStyle.Solid) AddBackground(workbook, format.FillPattern.FgColor,sb,background);
			else if(format.FillPattern.Pattern == TFlxPatternStyle.None)
            {
                // With no fill, a background is written only when a non-empty background was
                // supplied, resolving Automatic against it. Solid fills use the foreground color,
                // and any other pattern uses the background color.
                if (!background.IsEmpty) AddBackground(workbook, TExcelColor.Automatic, sb,background);
            }
			else AddBackground(workbook, format.FillPattern.BgColor,sb,background);

            //text color
            AddLine(sb, "  color:" + ResolveResult.SetMemberValue(workbook, format.Font.Color, Colors.Black) + ";");

            //text size
            sb.Append("  font-size:");
            // Size20 is in twentieths of a point; it is scaled by zoom and written with at most
            // one decimal in invariant culture, so 220 at zoom 1.5 gives 11 × 1.5 = 16.5pt.
            sb.Append(((double)format.Font.Size20/ 20.0 * zoom).ToString("0.#", CultureInfo.InvariantCulture));

            AddLine(sb, "pt;");

            //bold/normal
            string bold = (format.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
            AddLine(sb, "  font-weight:" + bold + ";");


            //italic/normal
            string italic = (format.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
            AddLine(sb, "  font-style:" + italic + ";");

            //font name
            AddLine(sb, "  font-family:" + fontFamily + ";");

            //halignment
            string textalign = "left";
            // General alignment keeps the default left; fill, justify and distributed all become
            // justify, and both center kinds become center.
            switch (format.HAlignment)
            {
                case THFlxAlignment.general: break;
                case THFlxAlignment.left: textalign = "left"; break;
                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection: textalign = "center"; break;
                case THFlxAlignment.right: textalign = "right"; break;
                case THFlxAlignment.fill:
                case THFlxAlignment.justify:
                case THFlxAlignment.distributed: textalign = "justify"; break;
            }

            AddLine(sb, "  text-align:" + textalign + ";");


            //valignment
            string valign = "top";
            // Justify and distributed keep the default top, and center maps to middle.
            switch (format.VAlignment)
            {
                case TVFlxAlignment.top: valign = "top"; break;
                case TVFlxAlignment.center: valign = "middle"; break;
                case TVFlxAlignment.bottom: valign = "bottom"; break;
                case TVFlxAlignment.justify: break; //unsupported
                case TVFlxAlignment.distributed: break; //unsupported
            }
            AddLine(sb, "  vertical-align:" + valign + ";");


            //wordwrap
            string nowrap = (format.WillWrap) ? "normal" : "nowrap";
            AddLine(sb, "  white-space:" + nowrap + ";");

            AddLine(sb, " }");
            return sb.ToString();
        }


        /// <summary>
        /// Resolves the Excel color against the given background; an empty result writes no
        /// background-color line.
        /// </summary>
        private static void AddBackground(ExcelFile workbook, TExcelColor color, StringBuilder sb, TUIColor background)
        {
            TUIColor c = color.ToColor(workbook, background);
            if (c.IsEmpty) return;
            AddLine(sb, "  background-color:" + THtmlColors.GetColor(c) + ";");
        }


        private static void AddLine(StringBuilder sb, string line)
        {
            sb.Append(line);
            sb.Append("\r\n");
        }

        #region IComparable Members

        /// <summary>
        /// Any argument that is not an ArraySeq_short, null included, gives -1. The ordinal text
        /// comparison ignores RequireMaster, so two entries with equal CSS compare as 0 whatever
        /// their indices.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is ArraySeq_short)) return -1;

            ArraySeq_short q = (ArraySeq_short)obj;
            return String.Compare(WriteRes, q.WriteRes, StringComparison.Ordinal);
        }

        #endregion
    }

    /// <summary>
    /// Four-int value type. Ordering uses PublicKey alone, while equality and hashing use all four
    /// fields, so CompareTo can return 0 for values that are not equal.
    /// </summary>
    internal struct ScriptState:IComparable
    {
        internal int PublicKey;
        internal int Acquired;

        internal int OutKeywordRole;
        internal int Extension;

        /// <summary>
        /// The second argument goes to OutKeywordRole and the third to Acquired, which is not the
        /// order the fields are declared in.
        /// </summary>
        public ScriptState(int first, int second, int third, int fourth)
        {
            PublicKey = first;
            OutKeywordRole = second;
            Acquired = third;
            Extension = fourth;
        }
        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (!(obj is ScriptState))
                return -1;

            ScriptState i = (ScriptState)obj;

            return PublicKey.CompareTo(i.PublicKey);
        }

        #endregion
        

        public override bool Equals(object obj)
        {
            if (!(obj is ScriptState)) return false;
            ScriptState img = (ScriptState)obj;
            return (PublicKey == img.PublicKey && Acquired == img.Acquired) && (OutKeywordRole == img.OutKeywordRole && Extension == img.Extension);
    }

        public override int GetHashCode()
        {
            // Hashes the same four fields that Equals compares, so equal values get equal hashes.
            return EnumSpec.InfoTest(new int[] { PublicKey, OutKeywordRole, Acquired, Extension });
        }


        public static bool operator ==(ScriptState left, ScriptState right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ScriptState left, ScriptState right)
        {
            return !left.Equals(right);
        }
    }
}
