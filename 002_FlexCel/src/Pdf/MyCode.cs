/*
 * Builds the pieces of a tagged PDF for a sheet, and the ToUnicode map for a font. While a page is
 * drawn, FakePolicy1 gathers the marked-content ids of table cells and of figures or charts.
 * OpenNamespace then reserves object ids through an IPdfPageTagger, writes TD and Figure or Chart
 * tags, and registers the resulting id ranges on a NewsDialog. A NewsDialog built with a positive
 * refLevel owns an Ensure, which turns the per-row ranges into TR and Table elements that PutPage
 * writes before the sheet element. SomeFormatter collects code-to-Unicode mappings and renders
 * them as bfchar and bfrange sections.
 */
using System;
using System.Text;
using System.Drawing.Text;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Writes the operators that open and close a marked-content sequence in a page content stream.
    /// Each ModeKindTest must be followed later by a GuessType on the same stream so that BDC and
    /// EMC stay balanced.
    /// </summary>
    internal static class AnyEnumerable
    {
		/// <summary>
		/// Writes "/tag" with a property dictionary holding MCID and extra properties, then BDC.
		/// The dictionary is written even when empty, so BDC has its operand. A negative mcid
		/// means no MCID entry.
		/// </summary>
		internal static void ModeKindTest(SecondChrome stream, string tag, int mcid, string properties)
		{
            HtmlOptions.ClearHandlers(stream, "/" + tag);
			NLogApiMerger.GetTokenSecret(stream);

            if (mcid >= 0)
            {
                HtmlOptions.ClearHandlers(stream, TPdfTokens.GetString(TPdfToken.MCIDName));
                // The space keeps the MCID name and its number as separate tokens.
                HtmlOptions.ClearHandlers(stream, " ");
                HtmlOptions.ClearHandlers(stream, mcid.ToString(CultureInfo.InvariantCulture));
            }

            // Extra properties are appended exactly as given, so the caller must pass entries that
            // are already formatted as dictionary content.
            if (!string.IsNullOrEmpty(properties))
            {
                HtmlOptions.ClearHandlers(stream, properties);
            }

            NLogApiMerger.AddFieldLayout(stream);
            HtmlOptions.AddUnwrapper(stream, TPdfTokens.GetString(TPdfToken.CommandBDC));
		}
 
		internal static void GuessType(SecondChrome stream)
		{
            HtmlOptions.AddUnwrapper(stream, TPdfTokens.GetString(TPdfToken.CommandEMC));
		}     
    }

    /// <summary>
    /// One tagged image-like element: its marked-content id, the alternate text written with its
    /// tag, and the handler kind that decides its structure type.
    /// </summary>
    internal class GenProxy
    {
        public readonly int Normals;
        public readonly string Impersonation;
        public readonly FlexCel.Core.AdHocHandler SpinInHigh;

        public GenProxy(int normals, string impersonation, FlexCel.Core.AdHocHandler handler)
        {
            this.Normals = normals;
            this.Impersonation = impersonation;
            this.SpinInHigh = handler;
        }

        public string ElementJIXObjects
            => AssertJArray(SpinInHigh);

        /// <summary>
        /// Only IListGeneric maps to Chart; every other handler value falls into Figure.
        /// </summary>
        public static string AssertJArray(FlexCel.Core.AdHocHandler createPath)
        {
            switch (createPath)
            {
                case FlexCel.Core.AdHocHandler.IListGeneric:
                    return "Chart";

                default:
                    return "Figure";
            }
        }
    }

    /// <summary>
    /// Accumulates a page's table cell ids and figure entries, then turns them into structure tags.
    /// OpenNamespace reads the final counts, so it must run after all CreateApp and AllText calls.
    /// </summary>
    internal class FakePolicy1
    {
        private readonly System.Collections.Generic.List<GenProxy> ListView = new System.Collections.Generic.List<GenProxy>();
        /// <summary>
        /// Cell count per table row, indexed by row minus WaitTime, so AsyncWriter[0] is the first
        /// row seen.
        /// </summary>
        private readonly System.Collections.Generic.List<int> AsyncWriter = new System.Collections.Generic.List<int>();
        /// <summary>
        /// Row number of the first recorded cell; -1 until CreateApp is first called.
        /// </summary>
        private int WaitTime = -1;
        /// <summary>
        /// Marked-content id of the first cell; later cells must follow it without gaps.
        /// </summary>
        private int ShowCmd = -1;
        /// <summary>
        /// Number of cells recorded so far, which is also the offset from ShowCmd that the next
        /// order must have.
        /// </summary>
        private int GlobalCounter;

        internal void AllText(int mcid, string altText, FlexCel.Core.AdHocHandler handler)
        {
            ListView.Add(new GenProxy(mcid, altText, handler));
        }

        /// <summary>
        /// Records one cell and throws an internal error unless ids arrive consecutively and the
        /// row never goes above the first one. Example: a first call with nodes 3 and order 10 sets
        /// ShowCmd 10 and WaitTime 3 and makes AsyncWriter [1]. A next call with nodes 5 and order
        /// 11 passes both checks and grows AsyncWriter to [1, 0, 1].
        /// </summary>
        internal void CreateApp(int nodes, int currentNode, int order)
        {
            if (GlobalCounter == 0)
            {
                ShowCmd = order;
                WaitTime = nodes;
            }
            else
            {
                if (checked(ShowCmd + GlobalCounter) != order)
                {
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
                }

                if (nodes < WaitTime)
                {
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
                }
            }
            GlobalCounter++;

            // Pads with zero counts so that rows without cells keep their slot and the index below
            // exists.
            for (int k = AsyncWriter.Count; k <= nodes - WaitTime; k++)
            {
                AsyncWriter.Add(0);
            }
            AsyncWriter[nodes - WaitTime]++;
        }


        /// <summary>
        /// Cell ids are reserved as one block of GlobalCounter ids and handed out in recording
        /// order, so id listMarker + k belongs to the cell with marked-content id ShowCmd + k.
        /// </summary>
        internal void OpenNamespace(NewsDialog cbpdf, IPdfPageTagger mcids)
        {
            int listMarker;

            if (cbpdf.HasTable)
            {
                listMarker = mcids.GetObjectIds(GlobalCounter);
                int k = 0;
                for (int i = 0; i < AsyncWriter.Count; i++)
                {
                    // Each row registers its first id and cell count on the table, using WaitTime
                    // + i as the 1-based row, which RestoreAsync turns into slot WaitTime + i - 1.
                    // GetString skips rows with zero cells.
                    checked { cbpdf.GetString(listMarker + k, WaitTime + i, AsyncWriter[i]); }
                    for (int j = 0; j < AsyncWriter[i]; j++)
                    {
                        // The parent is the row's TR id. ShowTasks returns the first row id, and
                        // row WaitTime + i sits at offset WaitTime - 1 + i, the same offset
                        // DrawHistogram gives it.
                        checked { mcids.AddContentTag(listMarker + k, cbpdf.ShowTasks() + WaitTime - 1 + i, ShowCmd + k, "TD", null); }
                        k++;
                    }
                }
            }

            // Figures and charts get their own id block and hang directly under the sheet element
            // SaveId.
            listMarker = mcids.GetObjectIds(ListView.Count);

            for (int i = 0; i < ListView.Count; i++)
            {
                mcids.AddContentTag(listMarker + i, cbpdf.SaveId, ListView[i].Normals, ListView[i].ElementJIXObjects, ListView[i].Impersonation);
            }

            // The block is registered even when ListView is empty; its zero count then adds no
            // kids in CreateFile.
            cbpdf.GetModeMessage(new QValue(listMarker, ListView.Count));
        }
    }

    /// <summary>
    /// Structure element of one sheet: SaveId is its id, the optional Ensure holds its tables, and
    /// CbSize lists the id ranges of other kids registered by FakePolicy1.
    /// </summary>
    internal class NewsDialog
    {
        public readonly int SaveId;
        private readonly Ensure NoNamespace;
        private readonly FlexCel.Core.TSheetType ViewLocation;
        public System.Collections.Generic.List<QValue> CbSize = new System.Collections.Generic.List<QValue>();

        internal NewsDialog(int structParent, int refLevel, int columns, int v1, int v2, bool sheetTypeTag, FlexCel.Core.TSheetType viewLocation)
        {
            SaveId = structParent;;
            ViewLocation = viewLocation;
            // A refLevel of zero or less means the sheet has no table, which leaves NoNamespace
            // null and HasTable false.
            if (refLevel > 0)
            {
                NoNamespace = new Ensure(refLevel, columns, v1, v2, sheetTypeTag);
            }
        }

        internal void GetModeMessage(QValue qvalue)
        {
            CbSize.Add(qvalue);
        }

        /// <summary>
        /// Table and row elements are written before the sheet element, whose kids come from
        /// CreateFile, so CbSize must be complete before this is called.
        /// </summary>
        internal void PutPage(int mcid, IPdfTagger cbpage)
        {
            if (NoNamespace != null)
            {
                NoNamespace.DrawHistogram(SaveId, cbpage);
            }
            cbpage.AddStructTag(SaveId, mcid, CreateFile(), RequestDone(), null);
        }

        private string RequestDone()
        {
            switch (ViewLocation)
            {
                case FlexCel.Core.TSheetType.Chart:
                    return "Chartsheet";
                case FlexCel.Core.TSheetType.Dialog:
                    return "Dialogsheet";
                case FlexCel.Core.TSheetType.Macro:
                    return "Macrosheet";

                case FlexCel.Core.TSheetType.Other:
                case FlexCel.Core.TSheetType.Worksheet:
                default:
                    return "Worksheet";
            }


        }
        /// <summary>
        /// Yields kids in order: first the table ids from GetAllUrl onward, then every id of every
        /// registered range. Example: GetAllUrl 40 with two tables and a range (60, 3) gives 40,
        /// 41, 60, 61, 62.
        /// </summary>
        private System.Collections.Generic.IEnumerable<int> CreateFile()
        {
            if (NoNamespace != null)
            {
                for (int i = 0; i < NoNamespace.AssemblyTask; i++)
                {
                    yield return NoNamespace.GetAllUrl + i;
                }
            }
            for (int i = 0; i < CbSize.Count; i++)
                for (int k = 0; k < CbSize[i].ImportNothing; k++)
                {
                    yield return CbSize[i].AliasKeyword + k;

                }
        }

        /// <summary>
        /// Valid only when HasTable is true, because NoNamespace is dereferenced without a check.
        /// </summary>
        internal int ShowTasks()
        {
            return NoNamespace.SnNewFPO;
        }

        internal void GetString(int node, int currentNode, int count)
        {
            if (count == 0 || NoNamespace == null)
                return;

            NoNamespace.RestoreAsync(node, currentNode, count);
        }

        public bool HasTable => NoNamespace != null;
    }

    /// <summary>
    /// Table part of a sheet's structure. GetAllUrl is the first Table id, AssemblyTask the number
    /// of tables, SnNewFPO the first TR id, Newtable one list of cell ranges per row, and NewIn20
    /// the most rows one table holds.
    /// </summary>
    internal class Ensure
    {
        public readonly int GetAllUrl;
        public readonly int AssemblyTask;
        public readonly int SnNewFPO;

        private readonly System.Collections.Generic.List<QValue>[] Newtable;
        public readonly int NewIn20;

        public Ensure(int mcids, int numRows, int maxRowId, int smallerBackgroundSpan, bool maxRowDiff)
        {
            GetAllUrl = mcids;;
            AssemblyTask = numRows;
            SnNewFPO = maxRowId;
            Newtable = new System.Collections.Generic.List<QValue>[smallerBackgroundSpan];
            NewIn20 = ShowNodes(maxRowDiff);
        }

        /// <summary>
        /// Each row becomes a TR under table i / NewIn20, and each table becomes a Table under the
        /// sheet. Example: with NewIn20 at 8000 and 20000 rows, row 8500 goes under table GetAllUrl
        /// + 1, and table 1 lists rows 8000 to 15999.
        /// </summary>
        internal void DrawHistogram(int cbpdf, IPdfTagger page)
        {
            int numCells = DrawRectangle();

            for (int i = 0; i < numCells; i++)
            {
                checked {
                    page.AddStructTag(SnNewFPO + i, GetAllUrl + (i / NewIn20), DrawShadow(i), "TR", null);
                }
            }

            for (int i = 0; i < AssemblyTask; i++)
            {
                page.AddStructTag(GetAllUrl + i, cbpdf, MakePost(numCells, i), "Table", null);
            }
        }

        private int DrawRectangle()
        {
            return Newtable.Length;
        }

        private System.Collections.Generic.IEnumerable<int> DrawShadow(int row)
        {
            var array = Newtable[row];

            if (array == null)
                yield break;

            foreach (var qv in array)
            {
                for (int i = 0; i < qv.ImportNothing; i++)
                {
                    yield return qv.AliasKeyword + i;

                }
            }
        }

        /// <summary>
        /// Clamps the last table to the number of rows, so with 20000 rows table 2 lists rows 16000
        /// to 19999.
        /// </summary>
        private System.Collections.Generic.IEnumerable<int> MakePost(int numCells, int i)
        {
            var xMaxRow = (i + 1) * NewIn20;
            if (xMaxRow > numCells) xMaxRow = numCells;
            for (int j = i * NewIn20; j < xMaxRow; j++)
            {
                yield return SnNewFPO + j;
            }
        }

        /// <summary>
        /// currentNode is 1-based. Lists are created only for rows that receive cells, so rows
        /// without cells stay null and DrawShadow yields nothing for them.
        /// </summary>
        internal void RestoreAsync(int node, int currentNode, int count)
        {
            if (Newtable[currentNode - 1] == null)
            {
                Newtable[currentNode - 1] = new System.Collections.Generic.List<QValue>();
            }
            Newtable[currentNode - 1].Add(new QValue(node, count));
        }

        /// <summary>
        /// With the flag set, rows are split into tables of at most 8000 rows; otherwise the single
        /// table takes all rows.
        /// </summary>
        internal static int ShowNodes(bool maxRowDiff)
        {
            if (maxRowDiff) return 8000;
            return int.MaxValue; //no limit.
        }
    }


    /// <summary>
    /// A sortable copy of the given keys; changing it does not change the source collection.
    /// </summary>
    internal class TraceTarget : System.Collections.Generic.List<int>
    {
        internal TraceTarget(System.Collections.Generic.ICollection<int> updated) : base(updated) { }
    }


    /// <summary>
    /// Unicode text for one code: FCompGenx is the first code point, and DarkMagenta holds any
    /// following code points when one code stands for several characters.
    /// </summary>
    internal struct Input3
    {
        public readonly int FCompGenx;
        public readonly int[] DarkMagenta;

        public Input3(int next) { FCompGenx = next; DarkMagenta = null; }
        public Input3(int next, int[] children) { FCompGenx = next; DarkMagenta = children; }

        public int Length
        {
            get
            {
                if (DarkMagenta == null) return 1;
                return checked(1 + (DarkMagenta.Length));
            }
        }

        /// <summary>
        /// Index 0 returns FCompGenx and index n returns DarkMagenta[n - 1]; any index above 0
        /// throws when DarkMagenta is null.
        /// </summary>
        internal int WrappingSearch(int index)
        {
            if (index == 0) return FCompGenx;
            return DarkMagenta[checked(index - 1)];
        }
    }

    /// <summary>
    /// Collects code-to-Unicode mappings and renders them as the bfchar and bfrange bodies of a
    /// ToUnicode CMap.
    /// </summary>
    internal class SomeFormatter
    {
        private readonly System.Collections.Generic.Dictionary<int, Input3> Parms;
        public SomeFormatter()
        {
            Parms = new System.Collections.Generic.Dictionary<int, Input3>();
        }

        /// <summary>
        /// Code 0 is reset to map to 0, whatever value is passed. For other codes the first mapping
        /// stored wins and later ones are ignored.
        /// </summary>
        public void ClearOrderBy(int code, Input3 value)
        {
            if (code == 0) //index/code 0.
            {
                Parms[0] = new Input3(0);
                return;
            }
            if (Parms.ContainsKey(code)) return;

            Parms[code] = value;
        }

        private static string AddTypeLib(int value)
        {
            return string.Format(CultureInfo.InvariantCulture, "<{0:X4}>", value);
        }

        /// <summary>
        /// Walks the codes in ascending order, writing runs of consecutive codes as bfrange lines
        /// and lone codes as bfchar lines. A run keeps the compact start, end, first-value form
        /// only while each step adds one to a single code point; otherwise it is written with an
        /// array of every value.
        /// </summary>
        public string CommandRan3()
        {
            //beginbfchar
            //0032 <0048>
            //003E <00A0>
            //endbfchar
            System.Text.StringBuilder sbfchar = new System.Text.StringBuilder();
            System.Text.StringBuilder sbfrange = new System.Text.StringBuilder();

            // The keys are sorted because Dictionary order is not defined and ranges need
            // ascending codes.
            TraceTarget indexes = new TraceTarget(Parms.Keys);
            indexes.Sort();
            if (indexes.Count <= 0) return string.Empty;

            int nbfrange = 0;
            int nbfchar = 0;

            int StSnvo = Convert.ToInt32(indexes[0], CultureInfo.InvariantCulture);
            int j_ImportAllWindows = StSnvo;
            Input3 p_ImportAllWindows = Parms[StSnvo];
            bool SolutionPath = true;


            // The loop runs one step past the end. That last pass uses j equal to the previous
            // code and an empty Input3, which can never extend the run, so the final run is
            // flushed.
            for (int i = 1; i <= indexes.Count; i++)
            {
                int j = i == indexes.Count ? j_ImportAllWindows : indexes[i];

                Input3 p = i == indexes.Count ? new Input3() : Parms[j];

                // val means the new code continues a compact run: both entries are single code
                // points, the value rises by one, and neither the value nor the code has a zero
                // low byte.
                bool val = p.DarkMagenta == null && p_ImportAllWindows.DarkMagenta == null && (p.FCompGenx == p_ImportAllWindows.FCompGenx + 1) && ((p.FCompGenx & 0xFF) > 0 && (j & 0xFF) > 0);

                // A run never crosses a code whose low byte is 0. It grows on any consecutive code
                // while val holds, or once it has left compact form, or while it is still under
                // three codes long. Example: 0x41, 0x42 and 0x43 mapped to 0x61, 0x62 and 0x63
                // give <0041><0043><0061>.
                if (j_ImportAllWindows + 1 == j && (j & 0xFF) != 0 &&
                    ((!SolutionPath || j - StSnvo < 3) || val))
                {
                    //it is part of a consecutive range
                    j_ImportAllWindows = j;
                    // Once a step breaks the pattern, the run stays in array form until it is
                    // flushed.
                    if (SolutionPath) SolutionPath = val;
                    p_ImportAllWindows = p;
                    continue;
                }

                if (StSnvo < j_ImportAllWindows)
                {//range
                    sbfrange.Append(AddTypeLib(StSnvo));
                    sbfrange.Append(AddTypeLib(j_ImportAllWindows));
                    if (SolutionPath)
                        sbfrange.Append(AddTypeLib(IListContains(Parms[StSnvo].FCompGenx)));
                    else
                    {
                        sbfrange.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
                        for (int k = StSnvo; k <= j_ImportAllWindows; k++)
                        {
                            sbfrange.Append(GetPathForNode(Parms[k]));
                        }
                        sbfrange.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
                    }

                    sbfrange.Append('\n');
                    nbfrange++;
                }
                else
                {
                    sbfchar.Append(AddTypeLib(StSnvo));
                    sbfchar.Append(GetPathForNode(Parms[StSnvo]));
                    sbfchar.Append('\n');
                    nbfchar++;
                }


                // The current code starts the next run, which begins in compact form.
                j_ImportAllWindows = j;
                StSnvo = j;
                SolutionPath = true;
                p_ImportAllWindows = p;
            }

            string result = string.Empty;

            // Each section is prefixed with its entry count, and a section with no entries is left
            // out.
            if (nbfchar > 0)
                result += nbfchar.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n" +
                    sbfchar.ToString() +
                    TPdfTokens.GetString(TPdfToken.endbfchar) + "\n";

            if (nbfrange > 0)
                result += nbfrange.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" +
                    sbfrange.ToString() +
                    TPdfTokens.GetString(TPdfToken.endbfrange) + "\n";

            return result;
        }

        /// <summary>
        /// Packs a code point as UTF-16, with a code point above the BMP returning the high
        /// surrogate in the upper 16 bits and the low surrogate below. Example: 0x1F600 becomes
        /// 0xD83D and 0xDE00, so X4 prints D83DDE00. The int is negative, but hex formatting shows
        /// its bits.
        /// </summary>
        private static int IListContains(int codePoint)
        {
            if (codePoint < 65536)
                return codePoint;
            codePoint -= 65536;
            return ((55296 + (codePoint / 1024)) << 16) + (56320 + (codePoint % 1024));
        }

        /// <summary>
        /// A single code point gives &lt;XXXX&gt;. Several code points are joined in one hex
        /// string, each as four or eight digits. More than 254 extra code points throw
        /// ErrInvalidUnicodeConversion.
        /// </summary>
        private static string GetPathForNode(Input3 map)
        {
            if (map.DarkMagenta == null)
                return AddTypeLib(IListContains(map.FCompGenx));

            if (map.DarkMagenta.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);
            StringBuilder sb = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<{0:X4}", IListContains(map.FCompGenx)));
            for (int i = 0; i < map.DarkMagenta.Length; i++)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X4}", IListContains(map.DarkMagenta[i])));
            }
            sb.Append('>');
            return sb.ToString();
        }

        /// <summary>
        /// Tells whether a mapping for the code is already stored.
        /// </summary>
        internal bool SendLocation(int code)
        {
            return Parms.ContainsKey(code);
        }
    }

    /// <summary>
    /// Pairs a name with a callback that produces a string from a SecondChrome and a PopType.
    /// </summary>
    internal struct QueryScript
    {
        public readonly string BasicName;
        public readonly System.Func<SecondChrome, PopType, string> GeneratedCode;
        public QueryScript(string name, System.Func<SecondChrome, PopType, string> cbprop) { BasicName = name; GeneratedCode = cbprop; }
    }

}
