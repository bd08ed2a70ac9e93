/*
 * Defines report tag nodes that derive from WeirdEndPoint, and each overrides CoreCharList1 to
 * write its result into the SimpleBehavior it is handed. Child values are evaluated by calling
 * TestBAsA on them with a fresh SimpleBehavior, so a child's result never overwrites the caller's
 * object; the node then reads the child's IsChecked. NullableInfo runs a regex match or replace
 * over evaluated text, and MisfireHandler produces a cell address from a named range or from row
 * and column offsets. StopCore, CV_Line and TimerScheduler set a Scanline mode, a defined flag or
 * a format check result. Child values owned by a node are released in its Dispose override, and
 * FactoryHelper disposes its two arrays of children the same way.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class NullableInfo : WeirdEndPoint
    {
        /// <summary>
        /// Built once in the constructor from the pattern and options, then reused on every
        /// evaluation.
        /// </summary>
        private readonly Regex Expression;
        private readonly TOneCellValue Source;
        /// <summary>
        /// When null, evaluation returns the matched text instead of doing a replacement.
        /// </summary>
        private readonly TOneCellValue Replacement;

        internal NullableInfo(string Tag, TOneCellValue Parent, string Pattern, RegexOptions Options, TOneCellValue SourceValue, TOneCellValue ReplacementValue)
            :
            base(Tag, TValueType.Regex, - 1)
        {
            this.Expression = new Regex(Pattern, Options);

            Source = SourceValue;
            Replacement = ReplacementValue;
        }

        /// <summary>
        /// Expects 3 or 4 parameters: an ignore-case flag, the pattern, the source value, and an
        /// optional replacement value.
        /// </summary>
        internal static NullableInfo IntCompound(ExcelFile Xls, LeafAlias Leaf, int ValueIndex, MyResources DataResource, FlexCelReport Rep, TOneCellValue Parent, TRichString Tag, TRichString TagParams)
        {

            List<TRichString> l = new List<TRichString>();
            MachineKeyUtil.WriteJsonDates(Tag, TagParams, l);

            // Fewer than 3 parameters throws missing-args, and more than 4 throws too-many-args,
            // so the indexes l[0] to l[2] below always exist.
            if (l.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Tag.ToString());
            if (l.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag.ToString());

            // The pattern is the only parameter parsed with the caller's ValueIndex, and
            // FindVariable turns the parsed value into the pattern text.
            string pattern = FileTable.FindVariable(MachineKeyUtil.ParseType(Xls, l[1], ref ValueIndex));
            RegexOptions options = RegexOptions.None;
            // The same local valueIndex is passed by ref to both later ParseType calls, so the
            // replacement parse starts from whatever the source parse left in it.
            int valueIndex = -1;
            TOneCellValue source = MachineKeyUtil.ReadCallback(MachineKeyUtil.ParseType(Xls, l[2], ref valueIndex), Xls, Leaf, valueIndex, DataResource, Rep);
            TOneCellValue replacement = null;

            if (l.Count > 3)
            {
                replacement = MachineKeyUtil.ReadCallback(MachineKeyUtil.ParseType(Xls, l[3], ref valueIndex), Xls, Leaf, valueIndex, DataResource, Rep);
            }

            // The flag is trimmed, so " 1 " gives IgnoreCase and "0" keeps None; any other text
            // such as "2" or "yes" throws ErrInvalidValue with the allowed range 0 to 1.
            string s = l[0].ToString(CultureInfo.CurrentCulture).Trim();
            if (s == "1") options |= RegexOptions.IgnoreCase;
            else if (s != "0") FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), s, 0, 1);

            return new NullableInfo(Tag.ToString(), Parent, pattern, options, source, replacement);
        }


        /// <summary>
        /// Releases the source and replacement children. The base call sits in finally, so base
        /// cleanup still runs if a child's Dispose throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (Source != null) Source.Dispose();
                    if (Replacement != null) Replacement.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }

        }


        /// <summary>
        /// The source is evaluated into its own SimpleBehavior, which carries over only
        /// Consecutive. For example, with pattern \d+ and source "a12b34", no replacement gives
        /// "12" (the first match), and replacement "#" gives "a#b#".
        /// </summary>
        protected override void CoreCharList1(int Row, int Col, int MaxRows, int MaxCols, SimpleBehavior test)
        {
            string result;

            SimpleBehavior test1 = new SimpleBehavior(test.Consecutive);
            Source.TestBAsA(Row, Col, MaxRows, MaxCols, test1);

            if (Replacement != null)
            {
                SimpleBehavior test2 = new SimpleBehavior(test.Consecutive);
                Replacement.TestBAsA(Row, Col, MaxRows, MaxCols, test2);
                // Regex.Replace replaces every match, and it treats $ sequences in the replacement
                // text as substitutions such as $1 for the first group.
                result = Expression.Replace(FileTable.FindVariable(test1.IsChecked), FileTable.FindVariable(test2.IsChecked));
            }
            else
            {
                // Match.ToString returns the first match's value, or an empty string when nothing
                // matches, so a failed match yields "" and does not throw.
                result = Expression.Match(FileTable.FindVariable(test1.IsChecked)).ToString();
            }

            test.IsChecked = result;
            test.Priority = SeqNoComparer;
        }
    }

    internal class MisfireHandler : WeirdEndPoint
    {
        /// <summary>
        /// Offsets from the two-parameter form, and zero in every other form.
        /// </summary>
        private readonly int Row;
        private readonly int Col;

        /// <summary>
        /// Holds one slot per sheet index, indexed by the named range's NameSheetIndex. Slot 0 is
        /// the fallback when the active sheet has no entry, and the array stays null in the
        /// two-parameter and nested-tag forms.
        /// </summary>
        private readonly TCellAddress[] Addresses;
        private readonly string Name;
        private readonly bool RowAbsolute;
        private readonly bool ColAbsolute;

        /// <summary>
        /// Non-null only when some parameter contains a nested tag. In that case every value is
        /// evaluated at each call instead of being fixed at construction.
        /// </summary>
        private readonly TOneCellValue[] Cells;


        internal MisfireHandler(ExcelFile Xls, LeafAlias Leaf, MyResources DataResource, FlexCelReport Rep, TOneCellValue Parent, string Tag, List<TRichString> Params)
            : base(Tag, TValueType.Ref, - 1)
        {

            // Accepts 1 to 3 parameters: one or three for a named range, and two for row and
            // column offsets.
            if (Params.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Tag);
            if (Params.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Tag);

            Row = 0;
            Col = 0;
            Addresses = null;
            Name = string.Empty;

            // The early return leaves Row, Col, Addresses and Name at the defaults set just above,
            // and both absolute flags false. Evaluation then goes through EvaluateCells only.
            if (CellIsCharArray(Params))
            {
                Cells = ReadCells(Xls, Leaf, DataResource, Rep, Params);
                return;
            }

            if (Params.Count == 1 || Params.Count == 3)
            {
                Name = FileTable.FindVariable(Params[0]);
                this.Addresses = new TCellAddress[Xls.SheetCount + 1];
                bool found = false;

                // Collects every named range whose name matches case-insensitively, one per
                // NameSheetIndex. A later match with the same index overwrites an earlier one.
                for (int i = 1; i <= Xls.NamedRangeCount; i++)
                {
                    TXlsNamedRange nr = Xls.GetNamedRange(i);
                    if (string.Equals(Name, nr.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        // Only the top-left cell of the range is kept, stored as relative on both
                        // axes, with the sheet name taken from the range's SheetIndex.
                        this.Addresses[nr.NameSheetIndex] = new TCellAddress(Xls.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
                        found = true;
                    }
                }
                if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, Name);

                // The second and third parameters must be the formula true or false tokens,
                // because ParseBool throws on any other text.
                if (Params.Count == 3)
                {
                    string ra = FileTable.FindVariable(Params[1]);
                    if (ParseBool(ra)) RowAbsolute = true;

                    string ca = FileTable.FindVariable(Params[2]);
                    if (ParseBool(ca)) ColAbsolute = true;
                }
            }


            // Offsets are parsed with the invariant culture and floored, so "2.7" becomes 2 and
            // "-1.5" becomes -2. Text that does not parse throws ErrInvalidRefTag2.
            if (Params.Count == 2)
            {
                double rows = 0;
                if (!ULongLiteral.SetDropDups(FileTable.FindVariable(Params[0]).Trim(), CultureInfo.InvariantCulture, out rows)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FileTable.FindVariable(Params[0]));
                this.Row = (int)Math.Floor(rows);

                double cols = 0;
                if (!ULongLiteral.SetDropDups(FileTable.FindVariable(Params[1]).Trim(), CultureInfo.InvariantCulture, out cols)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FileTable.FindVariable(Params[1]));
                this.Col = (int)Math.Floor(cols);
            }

        }

        /// <summary>
        /// Each parameter is parsed with its own valueIndex starting at -1, so the parameters do
        /// not affect each other's parse.
        /// </summary>
        private TOneCellValue[] ReadCells(ExcelFile Xls, LeafAlias Leaf, MyResources DataResource, FlexCelReport Rep, List<TRichString> Params)
        {
            TOneCellValue[] Cells = new TOneCellValue[Params.Count];
            for (int i = 0; i < Params.Count; i++)
            {
                int valueIndex = -1;
                Cells[i] = MachineKeyUtil.ReadCallback(MachineKeyUtil.ParseType(Xls, Params[i], ref valueIndex), Xls, Leaf, valueIndex, DataResource, Rep);
            }
            return Cells;
        }

        /// <summary>
        /// Returns true at the first parameter that contains the tag opener, and false for an empty
        /// list.
        /// </summary>
        private static bool CellIsCharArray(List<TRichString> Input)
        {
            for (int i = 0; i < Input.Count; i++) if (Input[i].Value.Contains(ReportTag.StrOpen)) return true;
            return false;
        }

        protected override void CoreCharList1(int Row, int Col, int MaxRows, int MaxCols, SimpleBehavior test)
        {
            // Priority is set first so that it is set on every path, including the early return
            // through EvaluateCells.
            test.Priority = SeqNoComparer;

            if (this.Cells != null)
            {
                EvaluateCells(Row, Col, MaxRows, MaxCols, test);
                return;
            }
            TCellAddress ret;

            // Offset form: for example Row 3, MaxRows 0 and an offset of 2 give row 3+0+2+1 = 6,
            // and Col 0, MaxCols 0 and an offset of 1 give column 2.
            if (Addresses == null) ret = new TCellAddress(Row + MaxRows + this.Row + 1, Col + MaxCols + this.Col + 1);
            else
            {
                // Looks up the entry for the active sheet of DefaultX, falls back to slot 0, and
                // throws ErrInvalidRefTag when both slots are empty.
                TCellAddress cell = Addresses[test.DefaultX.ActiveSheet];

                if (cell == null) cell = Addresses[0];
                if (cell == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, Name);

                // The sheet name is added only when the range is on a different sheet from the
                // current one, compared case-insensitively.
                string otherSheet = String.Empty;
                if (!string.Equals(cell.Sheet, test.DefaultX.SheetName, StringComparison.OrdinalIgnoreCase)) otherSheet = cell.Sheet;

                // An absolute axis keeps the range's own coordinate, and a relative axis is
                // shifted by MaxRows or MaxCols. For example, a range at row 5 with MaxRows 3
                // gives row 8 when relative and row 5 when absolute.
                int r = this.RowAbsolute ? 0 : MaxRows;
                int c = this.ColAbsolute ? 0 : MaxCols;

                ret = new TCellAddress(otherSheet, r + cell.Row, c + cell.Col, this.RowAbsolute, this.ColAbsolute);
            }
            // Stores the CellRef string here, whereas the nested-tag paths store the TCellAddress
            // object itself.
            test.IsChecked = ret.CellRef;
        }



        /// <summary>
        /// One or three evaluated values means the named-range form. Any other count, which is two
        /// given the constructor limits, means offsets.
        /// </summary>
        private void EvaluateCells(int Row, int Col, int MaxRows, int MaxCols, SimpleBehavior test)
        {
            if (Cells != null)
            {
                if (Cells.Length == 1 || Cells.Length == 3)
                {
                    EvaluateNamedRange(Cells, Row, Col, MaxRows, MaxCols, test);
                    return;
                }

                EvaluateOffset(Row, Col, MaxRows, MaxCols, test);

            }
        }

        /// <summary>
        /// Uses the same arithmetic as the fixed two-parameter path, but the offsets are evaluated
        /// on every call.
        /// </summary>
        private void EvaluateOffset(int Row, int Col, int MaxRows, int MaxCols, SimpleBehavior test)
        {
            int rows = EvaluateInt(Cells[0], Row, Col, MaxRows, MaxCols, test);
            int cols = EvaluateInt(Cells[1], Row, Col, MaxRows, MaxCols, test);
            test.IsChecked = new TCellAddress(Row + MaxRows + rows + 1, Col + MaxCols + cols + 1);
        }

        /// <summary>
        /// A double result is used directly; anything else is converted to text, trimmed and parsed
        /// with the invariant culture. The value is then floored, and text that does not parse
        /// throws ErrInvalidRefTag2.
        /// </summary>
        private static int EvaluateInt(TOneCellValue Value, int Row, int Col, int MaxRows, int MaxCols, SimpleBehavior test)
        {
            SimpleBehavior test2 = new SimpleBehavior(test.Consecutive);
            Value.TestBAsA(Row, Col, MaxRows, MaxCols, test2);

            double val;
            if (test2.IsChecked is double) val = (double)test2.IsChecked;
            else if (!ULongLiteral.SetDropDups(FileTable.FindVariable(test2.IsChecked).Trim(), CultureInfo.InvariantCulture, out val)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FileTable.FindVariable(FileTable.FindVariable(test2.IsChecked).Trim()));
            int rows = (int)Math.Floor(val);
            return rows;
        }

        /// <summary>
        /// The range name is evaluated on each call. The lookup tries the active sheet's scope
        /// first and then index 0, throwing ErrCantFindNamedRange if neither finds it.
        /// </summary>
        private static void EvaluateNamedRange(TOneCellValue[] Cells, int Row, int Col, int MaxRows, int MaxCols, SimpleBehavior test)
        {
            SimpleBehavior test2 = new SimpleBehavior(test.Consecutive);
            Cells[0].TestBAsA(Row, Col, MaxRows, MaxCols, test2);

            TXlsNamedRange xlsNamedRange = test.DefaultX.GetNamedRange(FileTable.FindVariable(test2.IsChecked), - 1, test.DefaultX.ActiveSheet);

            if (xlsNamedRange == null) xlsNamedRange = test.DefaultX.GetNamedRange(FileTable.FindVariable(test2.IsChecked), - 1, 0);
            if (xlsNamedRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, FileTable.FindVariable(test2.IsChecked));

            bool ra = false;
            bool ca = false;

            // Absolute flags are read only in the three-value form; with a single value both axes
            // stay relative.
            if (Cells.Length == 3)
            {
                ra = EvaluateBool(Cells[1], Row, Col, MaxRows, MaxCols, test);
                ca = EvaluateBool(Cells[2], Row, Col, MaxRows, MaxCols, test);
            }

            // As in the constructor path, only the range's top-left cell is used, and the same
            // sheet-prefix and offset rules follow.
            TCellAddress cell = new TCellAddress(test.DefaultX.GetSheetName(xlsNamedRange.SheetIndex), xlsNamedRange.Top, xlsNamedRange.Left, false, false);

            string otherSheet = String.Empty;
            if (!string.Equals(cell.Sheet, test.DefaultX.SheetName, StringComparison.OrdinalIgnoreCase)) otherSheet = cell.Sheet;

            int r = ra ? 0 : MaxRows;
            int c = ca ? 0 : MaxCols;

            test.IsChecked = new TCellAddress(otherSheet, r + cell.Row, c + cell.Col, ra, ca);
        }

        private static bool EvaluateBool(TOneCellValue Value, int Row, int Col, int MaxRows, int MaxCols, SimpleBehavior test)
        {
            SimpleBehavior test2 = new SimpleBehavior(test.Consecutive);
            Value.TestBAsA(Row, Col, MaxRows, MaxCols, test2);
            return ParseBool(FileTable.FindVariable(test2.IsChecked));
        }

        /// <summary>
        /// The value is trimmed and compared case-insensitively with the formula true and false
        /// tokens. The true token returns true, the false token returns false, and anything else
        /// throws ErrInvalidRefTag3, which lists both tokens.
        /// </summary>
        private static bool ParseBool(string Value)
        {
            if (string.Equals(Value.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) return true;
            else if (!string.Equals(Value.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, Value, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
            return false;
        }

        /// <summary>
        /// Disposes each non-null evaluated value, then runs base cleanup in finally.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (Cells != null)
                        for (int i = 0; i < Cells.Length; i++)
                        {
                            if (Cells[i] != null) Cells[i].Dispose();
                        }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }


    }

    /// <summary>
    /// Evaluation stores the chosen Scanline in Verified and then lets the base class fill in the
    /// rest of the result.
    /// </summary>
    internal class StopCore : WeirdEndPoint
    {
        private readonly Scanline Behavior;

        internal StopCore(string Tag, TOneCellValue Parent, bool IsLocal)
            : base(Tag, TValueType.Html, -1)
        {
            // A local tag selects CurrentField, and any other tag selects PaymentDao.
            if (IsLocal) Behavior = Scanline.CurrentField;
            else Behavior = Scanline.PaymentDao;
        }

        protected override void CoreCharList1(int Row, int Col, int MaxRows, int MaxCols, SimpleBehavior test)
        {
            test.Verified = Behavior;
            base.CoreCharList1(Row, Col, MaxRows, MaxCols, test);
        }

    }

    internal class CV_Line : WeirdEndPoint
    {
        /// <summary>
        /// Computed once in the constructor, so every evaluation returns the same answer whatever
        /// the row or column.
        /// </summary>
        private readonly bool Defined;

        internal CV_Line(TOneCellValue Parent, TRichString Tag, TRichString TagParams, LeafAlias Leaf, FlexCelReport Rep, MyResources DataResource)
            : base(Tag.ToString(), TValueType.Defined, -1)
        {
            List<TRichString> xParams = new List<TRichString>();
            string ErrCell = Tag.ToString();
            MachineKeyUtil.WriteJsonDates(Tag, TagParams, xParams);

            // Takes a name and an optional scope.
            if (xParams.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ErrCell);
            if (xParams.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ErrCell);

            // The scope defaults to global. A second parameter must match StrDefinedGlobal or
            // StrDefinedLocal case-insensitively, or ErrInvalidDefinedGlobal is thrown.
            bool Global = true;
            if (xParams.Count >= 2)
            {
                string scope = FileTable.FindVariable(xParams[1]);
                if (string.Equals(scope, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) Global = true;
                else if (string.Equals(scope, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) Global = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, scope, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
            }

            Defined = IsDefined(FileTable.FindVariable(xParams[0]), Global, Leaf, Rep, DataResource);
        }



        protected override void CoreCharList1(int Row, int Col, int MaxRows, int MaxCols, SimpleBehavior test)
        {
            test.Priority = SeqNoComparer;

            test.IsChecked = this.Defined;
        }


        /// <summary>
        /// A name without DbSeparator is a plain variable, and Global does not matter for it. The
        /// text before ParamDelim is looked up in Leaf.ExtraHigh, then in the report's
        /// BlockIdPrefix, LoBounds and SchedType, and a null report skips those last three.
        /// </summary>
        private static bool IsDefined(string t, bool Global, LeafAlias Leaf, FlexCelReport _rep, MyResources _dataResource)
        {
            if (t.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)  //Just a variable
            {
                string name = t;
                int iStr = name.IndexOf(ReportTag.ParamDelim);
                string resName = (iStr < 0) ? name : name.Substring(0, iStr);
                SparkleInvite baseProperties = null;
                if (_rep != null) baseProperties = _rep.LoBounds;
                TBuiltInFunctionDef table = null;
                if (_rep != null) table = _rep.BlockIdPrefix;
                DatabaseRunner variables = null;
                if (_rep != null) variables = _rep.SchedType;

                if (Leaf.ExtraHigh != null && Leaf.ExtraHigh.ContainsKey(resName)) return true;
                else if (table != null && table.ContainsKey(resName)) return true;
                else if (baseProperties != null && baseProperties.ContainsKey(resName)) return true;
                else if (variables != null && variables.ContainsKey(resName)) return true;
                else return false;
            }
            else return IsDefinedInDataSet(t, Global, _dataResource, _rep);
        }

        /// <summary>
        /// Splits at the last separator, so the dataset part may itself contain separators. The
        /// column part is cut at ParamDelim before it is looked up.
        /// </summary>
        private static bool IsDefinedInDataSet(string FullName, bool Global, MyResources DataResource, FlexCelReport Rep)
        {
            MyResources tmp = DataResource;
            int i = FullName.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (i < 0) return false; //Just a variable: Can't check the rest of the attributes.

            string dataSetName = FullName.Substring(0, i);
            string columnName = FullName.Substring(i + 1);
            int iStr = columnName.IndexOf(ReportTag.ParamDelim);
            string resName = (iStr < 0) ? columnName : columnName.Substring(0, iStr);
            int col = -1;

            if (Global) //global variable
            {
                // Global scope resolves the dataset through the report and looks up the column
                // with AddedItems.GetColumn. A missing dataset or a null report returns false.
                ParameterData gu = FindGlobalDataSet(dataSetName, Rep);
                if (gu == null) return false;
                col = gu.AddedItems.GetColumn(resName);
            }
            else
            {
                // Local scope walks the MyResources chain through TriggerFlags until a
                // NamespaceToken matches the dataset name case-insensitively.
                while (tmp != null)
                {
                    if (!string.Equals(tmp.NamespaceToken, dataSetName, StringComparison.OrdinalIgnoreCase)) tmp = tmp.TriggerFlags;
                    else break;
                }

                if (tmp == null || tmp.VisitorPlugins == null) return false;
                col = tmp.VisitorPlugins.GetNullType(resName);
            }

            // The full-dataset, captions, row-count and row-position names count as defined
            // whatever the column lookup returned, but only once the dataset was found, because
            // the earlier checks already return false otherwise.
            if (string.Equals(resName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) || resName.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(resName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || resName.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(resName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(resName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;

            return col >= 0;
        }

        private static ParameterData FindGlobalDataSet(string DataSetName, FlexCelReport Rep)
        {
            if (Rep == null) return null;
            return Rep.NewCoClass(DataSetName);
        }
    }


    internal class TimerScheduler : WeirdEndPoint
    {
        /// <summary>
        /// The child value whose evaluated text is checked against Formats.
        /// </summary>
        private readonly TOneCellValue Value;
        private LoggerImpl Formats;

        private TimerScheduler(string Tag, TOneCellValue Parent, TOneCellValue FormatValue, LoggerImpl FormatList)
            : base(Tag, TValueType.DefinedFormat, -1)
        {
            this.Value = FormatValue;
            Formats = FormatList;
        }

        /// <summary>
        /// This is the only way to build an instance, since the constructor is private. Parent is
        /// passed through but not stored.
        /// </summary>
        internal static TimerScheduler BindTo(string Tag, TOneCellValue Parent, TOneCellValue FormatValue, LoggerImpl FormatList)
        {
            return new TimerScheduler(Tag, Parent, FormatValue, FormatList);
        }

        protected override void CoreCharList1(int Row, int Col, int MaxRows, int MaxCols, SimpleBehavior Test)
        {
            // Unlike the other nodes, the child is evaluated with a default SimpleBehavior and
            // does not carry over Consecutive.
            SimpleBehavior test2 = new SimpleBehavior();

            Value.TestBAsA(Row, Col, MaxRows, MaxCols, test2);
            // The evaluated value is turned into text and passed to FakeContacts, whose boolean
            // becomes the cell result.
            bool result = Formats.FakeContacts(FileTable.FindVariable(test2.IsChecked));

            Test.Priority = SeqNoComparer;
            Test.IsChecked = result;
        }
    }

    /// <summary>
    /// Owns two arrays of child values and disposes them.
    /// </summary>
    internal class FactoryHelper : IDisposable
    {
        internal TOneCellValue[] QueryParam;
        internal int CommitSettings;
        internal TOneCellValue[] Prefixes;


        #region IDisposable Members


        /// <summary>
        /// Skips null arrays and null entries, so arrays that are partly filled are handled.
        /// </summary>
        public void Dispose()
        {
            if (QueryParam != null)
            {
                foreach (TOneCellValue value in QueryParam)
                {
                    if (value != null) value.Dispose();
                }
            }
            if (Prefixes != null)
            {
                foreach (TOneCellValue value in Prefixes)
                {
                    if (value != null) value.Dispose();
                }
            }

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
