/*
 * Runs report-generation passes on a worksheet and turns tag command strings into data tables for
 * the report. ResetLine sets the working file, a new dataset list and the active sheet, then has
 * Test2793 fill two keep-together range lists and, when the band asks for it, snapshots the
 * workbook bytes. DefineMethod takes such lists and finishes the sheet. The table builders mostly
 * follow one pattern: split the command on ReportTag.ParamDelim, find the source dataset with
 * Destroy, evaluate numeric arguments as tag expressions against OldOffset, range-check them and
 * wrap the source in a VirtualDataTable. AcquireLease instead runs SQL through a registered
 * adapter or command after FormValue has rewritten its parameter tags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Data;
using System.IO;
using System.ComponentModel;

namespace FlexCel.Report
{
    public partial class FlexCelReport : Component, IReportDataSets
    {
        /// <summary>
        /// Grows range so it also covers the token's rectangle, and a negative side counts as unset
        /// and is taken from the token. Example: Left=-1 and token Col1=3 gives Left=3, and a later
        /// token with Col1=2 lowers it to 2.
        /// </summary>
        private static void Polygon(TXlsCellRange range, TTokenCellRange tokenRange)
        {
            if (range.Left < 0 || tokenRange.Col1 < range.Left) range.Left = tokenRange.Col1;
            if (range.Right < 0 || tokenRange.Col2 > range.Right) range.Right = tokenRange.Col2;
            if (range.Top < 0 || tokenRange.Row1 < range.Top) range.Top = tokenRange.Row1;
            if (range.Bottom < 0 || tokenRange.Row2 > range.Bottom) range.Bottom = tokenRange.Row2;
        }

        /// <summary>
        /// Same growth rule as Polygon, but for one cell. Example: Top=5 and Bottom=5 with a cell
        /// on row 8 gives Bottom=8, while Top stays 5.
        /// </summary>
        private static void SleepAsync(TXlsCellRange range, TTokenCellAddress tokenRange)
        {
            if (range.Left < 0 || tokenRange.Address.Col < range.Left) range.Left = tokenRange.Address.Col;
            if (range.Right < 0 || tokenRange.Address.Col > range.Right) range.Right = tokenRange.Address.Col;
            if (range.Top < 0 || tokenRange.Address.Row < range.Top) range.Top = tokenRange.Address.Row;
            if (range.Bottom < 0 || tokenRange.Address.Row > range.Bottom) range.Bottom = tokenRange.Address.Row;
        }

        /// <summary>
        /// outerRefs and prismSpans are created here and filled by Test2793. unsetAll is only
        /// overwritten when extender.LoggedInName is set, so otherwise the caller's array is left
        /// as it was.
        /// </summary>
        internal void ResetLine(ExcelFile tempExcel, ref TBand extender, int transactionProps, ref byte[] unsetAll, out List<TKeepTogetherRange> outerRefs, out List<TKeepTogetherRange> prismSpans)
        {
            OldOffset = tempExcel;
            Label6 = new TReportDataSetList(true, this);
            PrintInteger(AllBands);
            OldOffset.ActiveSheet = transactionProps;
            outerRefs = new List<TKeepTogetherRange>();
            prismSpans = new List<TKeepTogetherRange>();
            // extender is passed by ref, so the band the caller holds afterwards may be a
            // different instance.
            Test2793(ref extender, true, outerRefs, prismSpans);

            if (extender.LoggedInName)
            {
                // Saving to memory gives the caller a byte copy of the workbook as it stands after
                // Test2793 has run.
                using (MemoryStream ms = new MemoryStream())
                {
                    OldOffset.Save(ms);
                    unsetAll = ms.ToArray();
                }
            }
        }

        /// <summary>
        /// OldOffset is reassigned because this may be given a different file than the one
        /// ResetLine used. If the report is canceled during CreateWikiPage, VisitElement is
        /// skipped. VisitElement is told only whether each range list is non-empty.
        /// </summary>
        internal void DefineMethod(ExcelFile tempExcel, TBand extender,
            List<TKeepTogetherRange> outerRefs, List<TKeepTogetherRange> prismSpans)
        {
            OldOffset = tempExcel;
            CharSpecBasics(outerRefs, prismSpans);
            TSheetEndSettings item = new TSheetEndSettings();
            CreateWikiPage(extender, item);
            if (Canceled) return;
            VisitElement(item, outerRefs.Count > 0, prismSpans.Count > 0);
        }

        /// <summary>
        /// Thin wrapper over CreateRoot with the FlexCel converter turned off.
        /// </summary>
        internal TOneCellValue ToNativeColor(object obj, int currentRow, TBand parentData, int level, int posInParent)
        {
            return CreateRoot(obj, currentRow, parentData, false, level, posInParent);
        }

        /// <summary>
        /// Evaluates with level 0 and position 0. The table builders below call it with row -1 and
        /// no band, so their arguments are evaluated outside any band row.
        /// </summary>
        internal TOneCellValue ReadAllForward(object obj, int doneCols, TBand parentData)
        {
            return CreateRoot(obj, doneCols, parentData, false, 0, 0);
        }

        internal TOneCellValue CreateRoot(object VariantValue, int collectable, TBand callSite, bool useFlxConverter, int level, int posInParent)
        {
            return TTagParser.MaybeConvert(VariantValue, OldOffset, new TLevelExpressions(0, null), collectable, callSite, this, useFlxConverter, level, posInParent);
        }

        /// <summary>
        /// Depth-first search that returns the call site of the first item typed DataSet. For any
        /// other item it recurses into that item's FieldTypeOf(). It returns null for a null value
        /// or when nothing matches.
        /// </summary>
        private static TBand ReadX86Image(TOneCellValue value)
        {
            if (value == null) return null;
            for (int i = 0; i < value.Count; i++)
            {
                if (value[i].ValueType == TValueType.DataSet) return value[i].GetCallSite();
                TBand a = ReadX86Image(value[i].FieldTypeOf());
                if (a != null) return a;
            }
            return null;
        }

        /// <summary>
        /// Only the local copy is trimmed. It throws if ';' or '--' appears anywhere, even inside
        /// quotes, or if the text doesn't start with "SELECT " in any letter case, trailing space
        /// included. Example: "select * from t" passes, but "SELECT\t*" and "SELECT a;" both throw.
        /// </summary>
        private static void Typical(string sql)
        {
            sql = sql.Trim();
            if (sql.IndexOf(";", StringComparison.Ordinal) >= 0) FlxMessages.ThrowException(FlxErr.ErrInvalidSqlString, sql);
            if (sql.IndexOf("--", StringComparison.Ordinal) >= 0) FlxMessages.ThrowException(FlxErr.ErrInvalidSqlString, sql);
            if (sql.Length < "SELECT ".Length || String.Compare(sql, 0, "SELECT ", 0, "SELECT ".Length, StringComparison.OrdinalIgnoreCase) != 0)
                FlxMessages.ThrowException(FlxErr.ErrInvalidSqlString, sql);
        }

        private string AllChars3([Keep] IDbCommand SelectCommand, string parName)
        {
            if (SqlParameterReplace != null && SqlParameterReplace.Trim().Length > 0) return string.Format(CultureInfo.InvariantCulture, SqlParameterReplace, parName);

            return "@" + parName;
        }

        /// <summary>
        /// Decides in FormValue whether a parameter already on the command is added again: true
        /// only in positional mode.
        /// </summary>
        private bool Forward2([Keep] IDbDataParameter Param)
        {
            if (SqlParametersType == TSqlParametersType.Positional) return true;
            return false;
        }

        /// <summary>
        /// Parameters are cleared first so that repeated runs on the same shared command don't pile
        /// up. Each name begins one character after the tag's position and ends at whitespace, a
        /// control character or one of "(),-+*". Example: with a one-character tag, tag+"Cust, 2"
        /// gives the name Cust, ending at the comma. In named mode a repeated name reuses the one
        /// parameter already added. In positional mode each repeat adds an unnamed clone, because
        /// every placeholder needs its own value.
        /// </summary>
        private void FormValue(IDbCommand cmd, string SQL)
        {
            cmd.Parameters.Clear();
            StringBuilder newSQL = new StringBuilder();
            string paramTag = ReportTag.ConfigTag(ConfigTagEnum.SQLParam);
            int lastPos = SQL.IndexOf(paramTag, StringComparison.Ordinal);
            int lastEnd = 0;
            while (lastPos > 0)
            {
                int end = lastPos;
                for (; end < SQL.Length; end++)
                {
                    if (SQL[end] <= ' ' || "(),-+*".IndexOf(SQL[end]) >= 0) break;
                }
                string parName = SQL.Substring(lastPos + 1, end - lastPos - 1);
                IDbDataParameter param = LazyColumns[parName];

                if (param.ParameterName != null && cmd.Parameters.Contains(param.ParameterName))
                {
                    if (Forward2(param))
                    {
                        IDbDataParameter newParam = (IDbDataParameter)((ICloneable)param).Clone();
                        newParam.ParameterName = null;
                        cmd.Parameters.Add(newParam);
                    }
                }
                else
                {
                    cmd.Parameters.Add(param);
                }

                // Text between tags is copied unchanged, and the tag plus its name are replaced by
                // the placeholder from AllChars3.
                newSQL.Append(SQL, lastEnd, lastPos - lastEnd);
                lastEnd = end;
                newSQL.Append(AllChars3(cmd, parName));

                // The search resumes after the name just read. IndexOf returns -1 when no tag is
                // left, which ends the loop.
                lastPos = SQL.IndexOf(paramTag, end, StringComparison.Ordinal);
            }

            // Copies whatever follows the last parameter.
            if (lastEnd < SQL.Length)
            {
                newSQL.Append(SQL, lastEnd, SQL.Length - lastEnd);
            }

            cmd.CommandText = newSQL.ToString();
        }

        /// <summary>
        /// Expects exactly a dataset name and a count expression. The count must parse to between 1
        /// and Int32.MaxValue, and the cast truncates fractions, so 2.7 becomes 2. The dataset's
        /// TablePath goes out through AggregateControl, and the new table receives the dataset's
        /// DataName rather than its table.
        /// </summary>
        private VirtualDataTable GetUndoStack(string tableName, string cmd, string Path, out string AggregateControl)
        {
            string[] pars = cmd.Split(ReportTag.ParamDelim);
            if (pars.Length != 2) FlxMessages.ThrowException(FlxErr.ErrInvalidSplit2Params, cmd);

            TReportDataSet bt = Destroy(pars[0], true, Path);
            TReportValue v = new TReportValue();
            v.Xls = OldOffset;
            ReadAllForward(pars[1], -1, null).Evaluate(0, 0, 0, 0, v);
            double parts;
            if (!BaseType.TryParseNumber(Convert.ToString(v.Value, CultureInfo.CurrentCulture), CultureInfo.InvariantCulture, out parts))
                FlxMessages.ThrowException(FlxErr.ErrInvalidSplitCount, pars[1]);
            if (parts < 1 || parts > Int32.MaxValue) FlxMessages.ThrowException(FlxErr.ErrInvalidSplitCount, pars[1]);
            int iparts = (int)parts;

            AggregateControl = bt.TablePath;
            return new TSplitRowsTable(tableName, null, bt.DataName, iparts);
        }

        /// <summary>
        /// Same two-part shape and count range (at least 1) as GetUndoStack, but the source
        /// dataset's Table is passed twice and its TablePath goes out through bookings.
        /// </summary>
        private VirtualDataTable CreateKeyInput(string tableName, string cmd, string Path, out string bookings)
        {
            string[] pars = cmd.Split(ReportTag.ParamDelim);
            if (pars.Length != 2) FlxMessages.ThrowException(FlxErr.ErrInvalidTop2Params, cmd);

            TReportDataSet bt = Destroy(pars[0], true, Path);
            TReportValue v = new TReportValue();
            v.Xls = OldOffset;
            ReadAllForward(pars[1], -1, null).Evaluate(0, 0, 0, 0, v);
            double parts;
            if (!BaseType.TryParseNumber(Convert.ToString(v.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, out parts))
                FlxMessages.ThrowException(FlxErr.ErrInvalidTopCount, pars[1]);
            if (parts < 1 || parts > Int32.MaxValue) FlxMessages.ThrowException(FlxErr.ErrInvalidTopCount, pars[1]);
            int iparts = (int)parts;

            bookings = bt.TablePath;
            return new AppBarButton(tableName, bt.Table, bt.Table, iparts);
        }

        /// <summary>
        /// Takes 2 to 4 parts: a dataset, a count that may be 0, an optional value expression and
        /// an optional multiple of at least 1 that defaults to 1. The same val is reused, so each
        /// Evaluate overwrites Value before it is read.
        /// </summary>
        private VirtualDataTable InitNew(string tableName, string cmd2, string tablePath, out string AggregateControl)
        {
            string[] pars = cmd2.Split(new char[] { ReportTag.ParamDelim }, StringSplitOptions.None);
            if (pars.Length < 2 || pars.Length > 4) FlxMessages.ThrowException(FlxErr.ErrInvalidMin23Params, cmd2);

            TReportDataSet bt = Destroy(pars[0], true, tablePath);
            TReportValue val = new TReportValue();
            val.Xls = OldOffset;
            ReadAllForward(pars[1], -1, null).Evaluate(0, 0, 0, 0, val);
            double parts;
            if (!BaseType.TryParseNumber(System.Convert.ToString(val.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, out parts))
                FlxMessages.ThrowException(FlxErr.ErrInvalidMinCount, pars[1]);
            if (parts < 0 || parts > Int32.MaxValue) FlxMessages.ThrowException(FlxErr.ErrInvalidMinCount, pars[1]);
            int iparts = (int)parts;

            object emptyvalue = null;
            if (pars.Length > 2)
            {
                ReadAllForward(pars[2], -1, null).Evaluate(0, 0, 0, 0, val);
                emptyvalue = val.Value;
            }

            int multipleOf = 1;
            if (pars.Length > 3)
            {
                ReadAllForward(pars[3], -1, null).Evaluate(0, 0, 0, 0, val);
                string sMultipleOf = Convert.ToString(val.Value, CultureInfo.InvariantCulture);

                double multipleOfD = 0;
                if (!BaseType.TryParseNumber(sMultipleOf, CultureInfo.InvariantCulture, out multipleOfD)) FlxMessages.ThrowException(FlxErr.ErrInvalidMultipleOf, pars[3]);
                if (multipleOfD < 1 || multipleOfD > Int32.MaxValue) FlxMessages.ThrowException(FlxErr.ErrInvalidMultipleOf, pars[3]);
                multipleOf = (int)multipleOfD;
            }

            AggregateControl = bt.TablePath;
            return new Concrete(tableName, bt.Table, bt.Table, iparts, multipleOf, emptyvalue);
        }

        /// <summary>
        /// Exactly one count expression, 0 or more, and no source dataset is looked up. The table
        /// is built from the name and count alone.
        /// </summary>
        private VirtualDataTable UnwrapPing(string tableName, string cmd)
        {
            string[] pars = cmd.Split(ReportTag.ParamDelim);
            if (pars.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidNRows1Param, cmd);

            TReportValue val = new TReportValue();
            val.Xls = OldOffset;
            ReadAllForward(pars[0], -1, null).Evaluate(0, 0, 0, 0, val);
            double parts;
            if (!BaseType.TryParseNumber(Convert.ToString(val.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, out parts))
                FlxMessages.ThrowException(FlxErr.ErrInvalidNRowsCount, pars[0]);
            if (parts < 0 || parts > Int32.MaxValue) FlxMessages.ThrowException(FlxErr.ErrInvalidNRowsCount, pars[0]);
            int iparts = (int)parts;

            return new AssignHash(tableName, null, iparts);
        }

        /// <summary>
        /// The single argument is evaluated and converted to a string, and GetTable resolves that
        /// string.
        /// </summary>
        private VirtualDataTable TestUnixEpoch(string tableName, string cmd2)
        {
            string[] pars = cmd2.Split(new char[] { ReportTag.ParamDelim }, StringSplitOptions.None);
            if (pars.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidColumns1Param, cmd2);

            TReportValue v = new TReportValue();
            v.Xls = OldOffset;
            ReadAllForward(pars[0], -1, null).Evaluate(0, 0, 0, 0, v);
            string parValue = Convert.ToString(v.Value, CultureInfo.InvariantCulture);

            return new GsaslContext(tableName, null, GetTable(parValue));
        }

        /// <summary>
        /// Needs at least two parts. Each one is evaluated as an expression that yields a dataset
        /// name, which is trimmed and resolved relative to bookings. The returned tables keep the
        /// order of the parts, and an unknown name throws ErrCantFindNamedRange.
        /// </summary>
        private VirtualDataTable[] ClearPages(string path, FlxErr messageIfInvalid, string bookings)
        {
            string[] pars = path.Split(ReportTag.ParamDelim);
            if (pars.Length < 2) FlxMessages.ThrowException(messageIfInvalid, path);

            VirtualDataTable[] inner = new VirtualDataTable[pars.Length];

            for (int i = 0; i < pars.Length; i++)
            {
                TReportValue v = new TReportValue();
                v.Xls = OldOffset;
                ReadAllForward(pars[i], -1, null).Evaluate(0, 0, 0, 0, v);
                string s = Convert.ToString(v.Value, CultureInfo.InvariantCulture).Trim();

                TReportDataSet x = Destroy(s, true, bookings);
                if (x == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, s);
                inner[i] = x.Table;
            }

            return inner;
        }

        /// <summary>
        /// Differs from JValueConvert only in the error code for too few tables and in the table
        /// type it builds.
        /// </summary>
        private VirtualDataTable MDCTest(string tableName, string cmd2, string bookings)
        {
            VirtualDataTable[] inner = ClearPages(cmd2, FlxErr.ErrInvalidJoinTableCount, bookings);
            return new MongoUtils(tableName, null, inner);
        }

        private VirtualDataTable JValueConvert(string tableName, string cmd2, string bookings)
        {
            VirtualDataTable[] inner = ClearPages(cmd2, FlxErr.ErrInvalidUnionTableCount, bookings);
            return new AudienceScope(tableName, null, inner);
        }

        /// <summary>
        /// The first part is evaluated to give a provider name, which is looked up in
        /// StreamNotFound. The second part is the SQL text. The command is the adapter's
        /// SelectCommand when an adapter is registered, otherwise the entry's own Command. Either
        /// way it needs a connection.
        /// </summary>
        private System.Data.DataTable AcquireLease(string tableName, string cmd2)
        {
            string[] pars = cmd2.Split(ReportTag.ParamDelim);
            if (pars.Length != 2) FlxMessages.ThrowException(FlxErr.ErrInvalidSql2Params, cmd2);

            string providerName = pars[0].Trim();
            TReportValue v = new TReportValue();
            ReadAllForward(providerName, -1, null).Evaluate(0, 0, 0, 0, v);
            providerName = Convert.ToString(v.Value, CultureInfo.CurrentCulture).Trim();

            TDataAdapterInfo dataRow = StreamNotFound[providerName];
            if (dataRow == null) FlxMessages.ThrowException(FlxErr.ErrInvalidSqlAdapterNotFound, providerName);

            IDbDataAdapter CachedPage = dataRow.Adapter;
            System.Data.IDbCommand cmd = CachedPage == null ? dataRow.Command : CachedPage.SelectCommand;
            if (cmd == null)
            {
                if (CachedPage != null) FlxMessages.ThrowException(FlxErr.ErrInvalidSqlAdapterNoSelect, providerName, cmd2);
                else FlxMessages.ThrowException(FlxErr.ErrSQLCommandNull, providerName, cmd2);
            }

            if (cmd.Connection == null) FlxMessages.ThrowException(FlxErr.ErrNotConnected);

            // providerName is reused here to hold the SQL text.
            providerName = pars[1].Trim();
            if (!DisableSQLValidation) Typical(providerName);

            // The parameters and text of the registered command itself are changed, so the next
            // query through this provider overwrites them.
            FormValue(cmd, providerName);

            System.Data.DataTable tb = new System.Data.DataTable();
            try
            {
                // Locale and case sensitivity come from the registered entry, so comparisons in
                // the loaded table follow its settings.
                tb.Locale = dataRow.Locale;
                tb.CaseSensitive = dataRow.ClassToken;

                if (CachedPage != null)
                {
                    ((System.Data.Common.DbDataAdapter)CachedPage).Fill(tb);
                }
                else
                {
                    // Without an adapter, the connection is opened only if it isn't open already,
                    // and the reader's rows are loaded directly.
                    if (cmd.Connection.State != System.Data.ConnectionState.Open) cmd.Connection.Open();
                    System.Data.IDataReader reader = cmd.ExecuteReader();
                    tb.Load(reader);
                }

                tb.TableName = tableName;
                return tb;
            }
            catch
            {
                // On failure the partly filled table is disposed and the error rethrown. On
                // success the caller owns the returned table.
                tb.Dispose();
                throw;
            }

        }
    }
}
