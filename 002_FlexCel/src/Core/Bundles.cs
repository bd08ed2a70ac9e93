/*
 * Sorts a worksheet range by rows or by columns, and supplies a wildcard matcher and a few small
 * helper types. AddResource recalculates the workbook and captures the key values of each row or
 * column into a RoleIds entry. It passes the list to Supplier.WithGeolocator, and the order the
 * list has afterwards decides where each line ends up. Lines are then moved cycle by cycle through
 * a temporary blank row or column inserted just past the range, so each line in a cycle is moved
 * once. VenueSearch is the default key comparer: values first, then errors, then blanks. PolyType
 * matches '*' and '?' patterns with '~' escapes, either anchored to the whole text or as a forward
 * search.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{
    #region PathGenerator
    /// <summary>
    /// Methods for sorting ranges.
    /// </summary>
    internal static class Bundles
    {
        #region Internal Methods

        /// <summary>
        /// Sorts the range in place. With byRows true, rows are reordered and keyRows holds
        /// absolute column numbers; with false, columns are reordered and keyRows holds row
        /// numbers. sortOrder gives the direction of each key, customSorter replaces the default
        /// comparer when not null, and moveFormats is passed to every move.
        /// </summary>
        internal static void AddResource(ExcelFile workbook, TXlsCellRange range, bool byRows, int[] keyRows, TSortOrder[] sortOrder, IComparer customSorter, bool moveFormats)
        {
            workbook.Recalc(false); //Must calc formulas before sorting, so value does not change after sorting.

            // Holds one entry per row (or column), in range order, so entry k starts out
            // describing line Top + k (or Left + k).
            ReactiveList rowvalues = new ReactiveList();
            if (byRows)
                RegisterLocal(rowvalues, workbook, range, keyRows, sortOrder, customSorter);
            else
                ReplaceRule(rowvalues, workbook, range, keyRows, sortOrder, customSorter);

            // After this call, OperatorPlus reads the Refanytype of entry k as the original line
            // that must land at position Top + k, so the list order here is the final order.
            Supplier.WithGeolocator<RoleIds>(rowvalues);

            OperatorPlus(rowvalues, workbook, range, byRows, moveFormats);
        }

        /// <summary>
        /// Builds the keys when sorting rows. With keyRows null, the key is the row's values in the
        /// leftmost columns of the range, capped at eight: a range over columns 2 to 20 uses
        /// columns 2 to 9. Otherwise the columns are read in the order given, so the first listed
        /// column is the primary key.
        /// </summary>
        private static void RegisterLocal(ReactiveList rowvalues, ExcelFile workbook, TXlsCellRange range, int[] keyRows, TSortOrder[] sortOrder, IComparer customSorter)
        {
            for (int row = range.Top; row <= range.Bottom; row++)
            {
                Object[] o;

                if (keyRows == null)
                {
                    int colCount2 = range.ColCount;
                    if (colCount2 > 8) colCount2 = 8;
                    o = new Object[colCount2];
                    for (int i = 0; i < o.Length; i++)
                        o[i] = workbook.GetCellValue(row, range.Left + i);
                }
                else
                {
                    o = new Object[keyRows.Length];
                    for (int i = 0; i < keyRows.Length; i++)
                        o[i] = workbook.GetCellValue(row, keyRows[i]);
                }

                rowvalues.Add(new RoleIds(row, o, sortOrder, customSorter, workbook.OptionsDates1904));
            }
        }

        /// <summary>
        /// Column counterpart of RegisterLocal. Keys are read down each column, from the first rows
        /// of the range (at most eight) or from the absolute row numbers in keyRows.
        /// </summary>
        private static void ReplaceRule(ReactiveList columnvalues, ExcelFile workbook, TXlsCellRange range, int[] keyRows, TSortOrder[] sortOrder, IComparer customSorter)
        {
            for (int col = range.Left; col <= range.Right; col++)
            {
                Object[] o;

                if (keyRows == null)
                {
                    int rowCount2 = range.RowCount;
                    if (rowCount2 > 8) rowCount2 = 8;
                    o = new Object[rowCount2];
                    for (int i = 0; i < o.Length; i++)
                        o[i] = workbook.GetCellValue(range.Top + i, col);
                }
                else
                {
                    o = new Object[keyRows.Length];
                    for (int i = 0; i < keyRows.Length; i++)
                        o[i] = workbook.GetCellValue(keyRows[i], col);
                }

                columnvalues.Add(new RoleIds(col, o, sortOrder, customSorter, workbook.OptionsDates1904));
            }
        }

        /// <summary>
        /// Applies the permutation held in values. For column sorts the range is transposed, so
        /// Top..Bottom name columns and the same index arithmetic serves both directions.
        /// </summary>
        private static void OperatorPlus(ReactiveList values, ExcelFile workbook, TXlsCellRange areaToMove, bool byRows, bool moveFormats)
        {
            if (!byRows)
                areaToMove = areaToMove.Transpose();

            int i = areaToMove.Top;
            // Skips the leading positions that already hold their own line.
            i = Delete5(values, areaToMove, i);
            if (i > areaToMove.Bottom) return; //If the range was sorted, we don't need to copy it.

            // Uses the line just past the range as parking space. It is inserted blank with
            // TRangeCopyMode.None and shifts cells below or to the right, so nothing outside the
            // range is overwritten while a line sits there.
            int extraRow = areaToMove.Bottom + 1;
            if (byRows)
                workbook.InsertAndCopyRange(new TXlsCellRange(extraRow, areaToMove.Left, extraRow, areaToMove.Right), extraRow, areaToMove.Left, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
            else
                workbook.InsertAndCopyRange(new TXlsCellRange(areaToMove.Left, extraRow, areaToMove.Right, extraRow), areaToMove.Left, extraRow, 1, TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.None);

            // Each pass moves one whole cycle starting at the first misplaced position and marks
            // the filled positions, so Delete5 jumps past them. A pass that makes no progress
            // raises an internal error instead of looping forever. The loop stops at Bottom: once
            // every earlier position is placed, the last one of a permutation is placed too.
            do
            {
                CloneSlice(values, workbook, areaToMove, byRows, i, extraRow, moveFormats);

                int lastI = i;
                i = Delete5(values, areaToMove, i);
                if (lastI == i) FlxMessages.ThrowException(FlxErr.ErrInternal);
            } while (i < areaToMove.Bottom);

            //clean extra row/col
            if (byRows) workbook.DeleteRange(new TXlsCellRange(extraRow, areaToMove.Left, extraRow, areaToMove.Right), TFlxInsertMode.ShiftRangeDown);
            else workbook.DeleteRange(new TXlsCellRange(areaToMove.Left, extraRow, areaToMove.Right, extraRow), TFlxInsertMode.ShiftRangeRight);
        }

        /// <summary>
        /// Returns the first position at or after i whose entry does not name that same position,
        /// or Bottom + 1 when all are in place. Example: with Top 1, entries 1, 2, 4, 3 and i = 1,
        /// the result is 3.
        /// </summary>
        private static int Delete5(ReactiveList values, TXlsCellRange area, int i)
        {
            for (; i <= area.Bottom; i++)
            {
                if (values[i - area.Top].Refanytype != i) break;
            }
            return i;
        }

        private static void CloneSlice(ReactiveList values, ExcelFile workbook, TXlsCellRange areaToMove, bool byRows, int start, int extraRow, bool moveFormats)
        {
            int index = start - areaToMove.Top;
            int lastDest = -1;
            int i = extraRow;
            int lastI = start;
            while (true)
            {
                // Equal source and destination means the list is not a permutation of the range's
                // lines.
                if (i == lastI) FlxMessages.ThrowException(FlxErr.ErrInternal);
                AppendToLog(workbook, areaToMove, byRows, lastI, i, moveFormats);
                // lastDest is the entry for position i, which just received its final line;
                // setting it to i lets Delete5 skip it.
                if (lastDest >= 0) 
                    values[lastDest].Refanytype = i;
                // The line just moved out has left its slot empty, so that slot is the next
                // destination.
                int next = lastI;

                // index reaches Count only after the chain has been redirected to extraRow
                // (extraRow − Top equals Count) and that parked line has been moved into the last
                // empty slot.
                if (index == values.Count) break;
                lastI = values[index].Refanytype;
                // The line that was at start is no longer there; it was parked in extraRow by the
                // first move.
                if (lastI == start)
                    lastI = extraRow;

                lastDest = index;
                index = lastI - areaToMove.Top;
                i = next;
            }
        }

        /// <summary>
        /// Moves one whole row (or column) across the range width into destRow. NoneDown shifts no
        /// cells, which is possible because the destination was emptied earlier in the cycle or is
        /// the parking line.
        /// </summary>
        private static void AppendToLog(ExcelFile workbook, TXlsCellRange areaToMove, bool byRows, int srcRow, int destRow, bool moveFormats)
        {
            if (byRows)
                workbook.MoveRange(new TXlsCellRange(srcRow, areaToMove.Left, srcRow, areaToMove.Right), destRow, areaToMove.Left, TFlxInsertMode.NoneDown, moveFormats);
            else
                workbook.MoveRange(new TXlsCellRange(areaToMove.Left, srcRow, areaToMove.Right, srcRow), areaToMove.Left, destRow, TFlxInsertMode.NoneDown, moveFormats);
        }
        #endregion Internal Methods
    }
    #endregion PathGenerator

    #region RoleIds

    /// <summary>
    /// One sort entry: a line number plus its key values, compared key by key.
    /// </summary>
    internal class RoleIds: IComparable<RoleIds>
    {
        #region Internal Fields

        /// <summary>
        /// Starts as the original row or column number. CloneSlice overwrites it with the entry's
        /// own position once that position holds its final line.
        /// </summary>
        internal int Refanytype;
        /// <summary>
        /// Key values, in key order.
        /// </summary>
        internal Object[] LastLineStart;

        /// <summary>
        /// When shorter than the key array, the keys past its end sort ascending.
        /// </summary>
        private readonly TSortOrder[] FlushTimer; //can be null
        internal IComparer TheUrlResolver; //can't be null.
        #endregion Internal Fields

        #region Internal Constructors

        internal RoleIds(int row, Object[] key, TSortOrder[] sortOrder, IComparer sortComparer, bool dates1904)
        {
            Refanytype = row;
            LastLineStart = key;
            FlushTimer = sortOrder;
            // Without a custom comparer, uses the shared VenueSearch instance built with the
            // workbook's 1904 date flag.
            if (sortComparer == null)
                TheUrlResolver = dates1904 ? VenueSearch.BaseTp : VenueSearch.TagCache;
            else
                TheUrlResolver = sortComparer;
        }
        #endregion Internal Constructors



        #region IComparable<ItemData> Members

        /// <summary>
        /// A null other sorts first, and a longer key array sorts after a shorter one. Descending
        /// order flips only when both values are non-null, so blanks stay last either way:
        /// comparing 5 with null gives -1, unflipped, so 5 still comes first. The first nonzero key
        /// decides, and 0 means all keys tie.
        /// </summary>
        public int CompareTo(RoleIds other)
        {
            if (other == null) return 1;

            if (LastLineStart.Length > other.LastLineStart.Length) return 1;
            if (LastLineStart.Length < other.LastLineStart.Length) return -1;

            for (int i = 0; i < LastLineStart.Length; i++)
            {
                int comp = TheUrlResolver.Compare(LastLineStart[i], other.LastLineStart[i]);
                if (LastLineStart[i] != null && other.LastLineStart[i] != null && FlushTimer != null && i < FlushTimer.Length && FlushTimer[i] == TSortOrder.Descending) comp = 0 - comp;
                if (comp != 0) return comp;
            }
            return 0;
        }
        #endregion
    }
    #endregion RoleIds

    #region VenueSearch

    /// <summary>
    /// Default comparer for sort keys. It puts ordinary values first, then formula errors ordered
    /// by code, then nulls.
    /// </summary>
    class VenueSearch: IComparer
    {
        /// <summary>
        /// Date-system flag passed to ConvertToAllowedObject for both operands.
        /// </summary>
        private readonly bool MethodData;
        #region Statics
        /// <summary>
        /// Shared instance for the 1900 date system.
        /// </summary>
        internal static readonly VenueSearch TagCache= new VenueSearch(false);

        /// <summary>
        /// Shared instance for the 1904 date system.
        /// </summary>
        internal static readonly VenueSearch BaseTp = new VenueSearch(true);
        #endregion Statics

        #region Contructors
        internal VenueSearch(bool dates1904)
        {
            MethodData = dates1904;
        }
        #endregion Contructors

        #region IComparer Members

        public int Compare(object x, object y)
        {
            // Both operands are normalized before any type checks, so the null and error tests
            // below see the converted values.
            x = TExcelTypes.ConvertToAllowedObject(x, MethodData);
            y = TExcelTypes.ConvertToAllowedObject(y, MethodData);

            if (x == null)
            {
                if ( y == null) return 0;
                return 1; //null are last.
            }
            if (y == null) return -1; //null are last.
            if (x is TFlxFormulaErrorValue)
            {
                if (y is TFlxFormulaErrorValue) return ((int)x).CompareTo((int)y);
                return 1; //errors are last
            }
            if (y is TFlxFormulaErrorValue) return -1; //errors are last.

            TFlxFormulaErrorValue error;
            // Pairs that are neither null nor errors go to NotFound.ReplaceNumber. When it reports
            // any error other than ErrUnknownValue, the pair counts as equal.
            int ret = NotFound.ReplaceNumber(x, y, out error);
            return error == TFlxFormulaErrorValue.ErrUnknownValue? ret: 0;
        }

        #endregion
    }
    #endregion VenueSearch

    #region MailService
    /// <summary>
    /// Plain pair of strings, both set by the constructor.
    /// </summary>
    internal struct MailService
    {
        internal string DarkMagenta;
        internal string LeftOperand;

        internal MailService(string issueRange, string ext)
        {
            DarkMagenta = issueRange;
            LeftOperand = ext;
        }
    }
    #endregion MailService

    #region TcpSendService
    /// <summary>
    /// List of ints exposing the default and capacity constructors.
    /// </summary>
    internal class TcpSendService: System.Collections.Generic.List<int>
    {
        internal TcpSendService()
        {
        }

        internal TcpSendService(int capacity) : base(capacity)
        {
        }
    }
    #endregion TcpSendService

    #region PolyType

    /// <summary>
    /// Wildcard matching where '*' is any run, '?' is one character and '~' escapes. Throughout,
    /// the pattern is the first string and the text the second.
    /// </summary>
    internal static class PolyType
    {
        /// <summary>
        /// Finds pattern s in p at or after startIndex, anchored at neither end, and returns the
        /// match start or -1. A '*' before the first literal part, or an empty pattern, reports 0
        /// instead. Example: "b?d" in "abcd" gives 1.
        /// </summary>
        public static int ShouldBe(string s, string p, int startIndex, StringComparison comparisonType)
        {
            int tmpHasParameters = -1;
            if (DeepClone(s, p, startIndex, false, false, comparisonType, ref tmpHasParameters, true)) return tmpHasParameters;
            return -1;
        }

        /// <summary>
        /// True only when pattern s covers all of p from its first to its last character.
        /// </summary>
        public static bool GetMemberType(string s, string p, StringComparison comparisonType, bool webWildcard)
        {
            int tmp = -1;
            return DeepClone(s, p, 0, true, true, comparisonType, ref tmp, webWildcard);
        }

        /// <summary>
        /// Splits the pattern at each unescaped '*' and matches the pieces in order through
        /// IntSpecGroups. Until a '*' is seen, a piece is tied to the text start; the last piece is
        /// tied to the end when ending is set; others are searched forward from left. Trace "a*c"
        /// on "abc": "a" matches at 0 and left becomes 1, then "c" must be a suffix starting at or
        /// after 2, which holds.
        /// </summary>
        private static bool DeepClone(string s, string original, int startIndex, bool beginning, bool ending, StringComparison comparisonType, ref int hasParameters, bool webWildcard)
        {
            string pattern = s;
            int ix = 0;
            int searchFrom = 0;
            int left = startIndex;
            bool start = beginning;
            bool isWild = false;
            while (true)
            {
                // The pattern is used up, because it is empty or ends in '*'. With ending set,
                // this succeeds only if the text is used up or a '*' left the tail free.
                if (ix >= pattern.Length)
                {
                    if (hasParameters < 0)
                    {
                        if (isWild || pattern.Length == 0)
                            hasParameters = 0;
                    }
                    return !ending || left >= original.Length || !start;
                }

                // In web mode the scan also stops at '~', so escapes are handled before a star is
                // taken as a wildcard.
                int idx = webWildcard ? pattern.IndexOfAny(WebWildCard, searchFrom) : pattern.IndexOf(WildCardStar, searchFrom);
                // A '~' before '*', or a trailing '~', is removed and the search resumes past the
                // now-literal character. Any other '~x' pair is stepped over and left in the
                // pattern for the '?' matchers.
                if (idx >= 0 && pattern[idx] == EscapeMark)
                {
                    searchFrom = idx + 1;
                    if (searchFrom < pattern.Length && pattern[searchFrom] == WildCardStar || idx == pattern.Length - 1)
                    {
                        pattern = pattern.Remove(idx, 1);
                    }
                    else
                    {
                        searchFrom++;
                    }
                    if (searchFrom < pattern.Length) continue;
                    idx = -1;
                }

                // In non-web mode, a '~' right before '*' is dropped and the star stays as a
                // literal.
                if (!webWildcard && idx > 0 && pattern[idx - 1] == EscapeMark)
                {
                    pattern = pattern.Remove(idx - 1, 1);
                    searchFrom = idx;
                    if (searchFrom < pattern.Length) continue;
                    idx = -1;
                }

                // No wildcard star remains, so the rest of the pattern is the last piece and is
                // tied to the text end when ending is set.
                if (idx < 0)
                {
                    if (ix >= pattern.Length)
                    {
                        if (hasParameters < 0)
                        {
                            if (isWild || pattern.Length == 0)
                                hasParameters = 0;
                        }
                        return !ending || left >= original.Length || !start;
                    }
                    string ss = pattern.Substring(ix);
                    return IntSpecGroups(original, ending, comparisonType, ref left, start, ss, ref hasParameters, isWild, webWildcard);
                }

                // Two adjacent stars or a leading star give an empty piece, which needs no
                // matching.
                if (idx - ix > 0)
                {
                    string tmp = pattern.Substring(ix, idx - ix);
                    if (!IntSpecGroups(original, false, comparisonType, ref left, start, tmp, ref hasParameters, isWild, webWildcard)) return false;
                }

                // Past a star, no later piece is tied to the text start, and a later GetLine
                // reports 0.
                ix = idx + 1;
                searchFrom = ix;
                start = false;
                isWild = true;
            }
        }

        /// <summary>
        /// Matches one star-free piece, tmp, starting from left and moves left past it. The three
        /// cases are: tied to the text start, tied to the text end, or searched forward.
        /// </summary>
        private static bool IntSpecGroups(string original, bool ending, StringComparison comparisonType, ref int left, bool beginning, string tmp, ref int hasParameters, bool isWild, bool webWildcard)
        {
            int oleft = left;
            if (beginning)
            {
                // Tied to the text start: with ending also set, the whole remaining text must
                // match the piece.
                left += tmp.Length;
                if (ending)
                {
                    bool ret = Xssfworkbook(original, oleft, tmp, comparisonType, webWildcard);
                    if (ret && hasParameters == -1) hasParameters = GetLine(left, isWild);
                    return ret;
                }

                // r starts at the piece length and drops by one per escape removed, so left lands
                // just after the text actually consumed.
                int r = tmp.Length;
                bool b = AuthorsNotes(original, oleft, tmp, comparisonType, ref r, webWildcard);
                left = oleft + r;
                if (b && hasParameters == -1) hasParameters = GetLine(left, isWild);
                return b;
            }

            if (ending) //We know we're not beginning
            {
                // The piece must be a suffix that does not start before oleft. Example: text
                // "abc", oleft 2, piece "c" passes because 3 − 1 ≥ 2.
                left = original.Length;
                int tmpl = tmp.Length;
                bool b = SetTimeRange(original, tmp, comparisonType, ref tmpl, webWildcard);
                b = b && original.Length - tmpl >= oleft;

                if (b && hasParameters == -1) hasParameters = GetLine(original.Length - tmp.Length, isWild);

                return b;
            }

            //We're in the middle.
            {
                // Finds the first occurrence at or after left; left then moves past it.
                int r = tmp.Length;
                int found = CompileModule(original, tmp, left, comparisonType, ref r, webWildcard);
                left = found + r;
                if (found >= 0 && hasParameters == -1) hasParameters = GetLine(found, isWild);
                return found >= 0;
            }
        }

        /// <summary>
        /// The piece must match at startIndex and end exactly at the end of the text. l is the
        /// piece length minus removed escapes.
        /// </summary>
        private static bool Xssfworkbook(string srcValue, int startIndex, string value, StringComparison comparisonType, bool webWildcard)
        {
            int l = value.Length;
            if (!AuthorsNotes(srcValue, startIndex, value, comparisonType, ref l, webWildcard)) return false;
            return srcValue.Length - startIndex == l;
        }

        /// <summary>
        /// Prefix match of inputString against p at startIndex, with '?' matching any one
        /// character. It compares each literal run between '?'s at the same offset.
        /// </summary>
        private static bool AuthorsNotes(string p, int startIndex, string inputString, StringComparison comparisonType, ref int actualMatchLength, bool webWildcard)
        {
            int tmp;
            int ix = 0;
            
            while(true)
            {
                if (ix >= inputString.Length) return true;
                tmp = ix; //tmp holds the beginning of a string without wildcards in input.

                while (true)
                {
                    ix = webWildcard ? inputString.IndexOfAny(DosWildCard, ix) : inputString.IndexOf(WildCardQuestion, ix);
                    // In web mode, a '~' is removed and the character after it is stepped over, so
                    // that character stays literal.
                    if (ix >= 0 && inputString[ix] == EscapeMark)
                    {
                        inputString = inputString.Remove(ix, 1);
                        actualMatchLength--;
                        ix += 1;
                        if (tmp >= inputString.Length)
                        {
                            ix = -1;
                        }
                        else continue;
                    }

                    // In non-web mode, a '~' directly before '?' is removed and the '?' is kept as
                    // a literal.
                    if (!webWildcard && ix > 0 && inputString[ix - 1] == EscapeMark)
                    {
                        inputString = inputString.Remove(ix - 1, 1);
                        actualMatchLength--;
                    }
                    else break;
                }

                // No '?' is left: the remaining run is compared, and the match fails when the text
                // has no character at that offset.
                if (ix < 0)
                {
                    if (startIndex + tmp >= p.Length || inputString.Length - tmp < 0) return false;
                    return string.Compare(p, startIndex + tmp, inputString, tmp, inputString.Length - tmp, comparisonType) == 0;
                }

                // The run before the '?' must match; then one text character is skipped for the
                // '?'. When the '?' ends the pattern, the match succeeds at once.
                if (string.Compare(p, startIndex + tmp, inputString, tmp, ix - tmp, comparisonType) != 0) return false;
                ix++;
                if (ix >= inputString.Length) return true;

                if (ix + startIndex >= p.Length) return false;
            }
        }

        /// <summary>
        /// Suffix match of p against the end of s. In web mode, CompileModule searches from where a
        /// full-length match would begin. If escapes made the effective length shorter, it searches
        /// again from s.Length − actualMatchLength. The match must sit exactly at the end: "a?" on
        /// "xyab" is found at 2, which equals 4 − 2.
        /// </summary>
        private static bool SetTimeRange(string s, string p, StringComparison comparisonType, ref int actualMatchLength, bool webWildcard)
        {
            if (webWildcard)
            {
                int tmp = CompileModule(s, p, Math.Max(0, s.Length - p.Length), comparisonType, ref actualMatchLength, true);
                if (p.Length != actualMatchLength && tmp >= 0)
                {
                    int l = p.Length;
                    tmp = CompileModule(s, p, Math.Max(0, s.Length - actualMatchLength), comparisonType, ref l, true);
                }
                return tmp >= 0 && tmp == s.Length - actualMatchLength;
            }

            // In non-web mode, walks p backwards from '?' to '?', comparing each literal run with
            // the aligned tail of s.
            for (int ix= p.Length - 1; ix >= 0;)
            {
                int start;
                start = ix;
                while (true)
                {
                    ix = p.LastIndexOf(WildCardQuestion, ix);
                    if (!webWildcard && ix > 0 && p[ix - 1] == EscapeMark)
                    {
                        p = p.Remove(ix - 1, 1);
                        actualMatchLength--;
                        start--;
                        ix -= 2;
                        if (ix < 0) break;
                    }
                    else break;
                }

                if (ix < 0)
                {
                    if (s.Length - p.Length < 0 || s.Length - p.Length + start > s.Length) return false;
                    return string.Compare(s, s.Length - p.Length, p, 0, start + 1, comparisonType) == 0;
                }
                if (s.Length - p.Length + ix + 1 < 0) return false;
                if (string.Compare(s, s.Length - p.Length + ix + 1, p, ix + 1, start - ix, comparisonType) != 0) return false;

                ix--;
                if (s.Length - p.Length + ix + 1 < 0) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first position at or after startIndex where value matches with '?' as a
        /// one-character wildcard, or -1. Without any '?', this is a plain IndexOf. Otherwise the
        /// value is split into literal runs with "" standing for each '?': "a?b" becomes "a", "",
        /// "b", and "?b" becomes "", "b".
        /// </summary>
        private static int CompileModule(string srcValue, string value, int startIndex, StringComparison comparisonType, ref int actualMatchLength, bool webWildcard)
        {
            List<string> splitVal = null;
            int ix = 0;
            while (true)
            {
                int start = ix;
                while (true)
                {
                    ix = webWildcard ? value.IndexOfAny(DosWildCard, ix) : value.IndexOf(WildCardQuestion, ix);
                    if (ix >= 0 && value[ix] == EscapeMark)
                    {
                        value = value.Remove(ix, 1);
                        actualMatchLength--;
                        ix += 1;
                        if (start < value.Length) continue;
                        ix = -1;
                    }

                    if (!webWildcard && ix > 0 && value[ix - 1] == EscapeMark)
                    {
                        value = value.Remove(ix - 1, 1);
                        actualMatchLength--;
                    }
                    else break;
                }

                if (ix < 0)
                {
                    if (splitVal == null)
                    {
                        if (startIndex >= srcValue.Length) return -1;
                        return srcValue.IndexOf(value, startIndex, comparisonType);
                    }
                    splitVal.Add(value.Substring(start));
                    break;
                }
                else
                {
                    if (splitVal == null)
                        splitVal = new List<string>();

                    string tmp = value.Substring(start, ix - start);
                    splitVal.Add(tmp);
                    // A non-empty run needs its own "" slot for the '?' that follows it. An empty
                    // run, from a leading or doubled '?', already is that slot.
                    if (tmp != "")
                        splitVal.Add("");

                    ix += 1;
                }
            }

            // Tries each occurrence of the first piece until SetTags accepts the rest. Example:
            // "a?b" in "xaybz" is found at 1.
            for (int splitStart = startIndex; true; )
            {
                if (splitStart >= srcValue.Length) return -1;

                int tmp = srcValue.IndexOf(splitVal[0], splitStart, comparisonType);
                if (tmp < 0) return -1;

                if (SetTags(srcValue, tmp, splitVal, comparisonType)) return tmp;
                
                splitStart = tmp + 1;
            }
        }

        /// <summary>
        /// Walks the pieces after the first, advancing by the previous piece length or by one for a
        /// '?' slot. The bounds check means a '?' followed by a final empty run needs a real
        /// character.
        /// </summary>
        private static bool SetTags(string srcValue, int start, List<string> pattern, StringComparison comparisonType)
        {
            int ix = start;
            for (int i = 1; i < pattern.Count; i++)
            {
                ix += Math.Max(pattern[i - 1].Length, 1);
                if (ix + pattern[i].Length > srcValue.Length) return false;
                if (string.Compare(srcValue, ix, pattern[i], 0, pattern[i].Length, comparisonType) != 0) return false;
            }
            return true;
        }

        #region Internal Fields

        private const char EscapeMark = '~';
        private const char WildCardStar = '*';
        private const char WildCardQuestion = '?';

        /// <summary>
        /// Characters scanned for when splitting on '*' in web mode. The escape is included so '~*'
        /// is seen in the same scan.
        /// </summary>
        private static readonly char[] WebWildCard = new char[]{'*', EscapeMark};
        /// <summary>
        /// Counterpart set for the '?' scans.
        /// </summary>
        private static readonly char[] DosWildCard = new char[]{'?', EscapeMark};

        /// <summary>
        /// Returns 0 once a '*' has been passed, otherwise i.
        /// </summary>
        private static int GetLine(int i, bool getZero)
        {
            return getZero ? 0 : i; 
        }

        #endregion Internal Fields
    }
    #endregion PolyType

    #region FoodTypeInfo
    internal class FoodTypeInfo
    {
        /// <summary>
        /// The only instance, since the constructor is private.
        /// </summary>
        internal static readonly FoodTypeInfo BlockCaret = new FoodTypeInfo();

        private FoodTypeInfo()
        {
        }

        public override string ToString()
        {
            return "";
        }
    }
    #endregion FoodTypeInfo
}
