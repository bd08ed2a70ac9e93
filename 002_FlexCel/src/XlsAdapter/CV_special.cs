/*
 * Keeps the ordered column list of one table and fills it from the sheet cells the table covers.
 * ApiTaskAsync walks each sheet column from InProgress to ClearOne and takes each name either from
 * the header row or from a table definition. It passes the name to CreateColumn, which rejects
 * empty or repeated names and either appends a new column or updates the one already at that
 * position. When the table has a totals row, each cell in that row is read too: plain values
 * become a label, and formulas go through ReadTotalsFormula. NextColumnId hands out an id that
 * clashes with no current id and no ColumnN name.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class CV_special
{
    /// <summary>
    /// Column order here follows sheet order, so index 0 is the column at InProgress.
    /// </summary>
    readonly List<AtomicInteger> StartTimeUtc = new List<AtomicInteger>();

    public void Add(AtomicInteger column)
    {
        StartTimeUtc.Add(column);
    }

    internal void Insert(int index, AtomicInteger column)
    {
        StartTimeUtc.Insert(index, column);
    }

    internal void RemoveRange(int index, int count)
    {
        StartTimeUtc.RemoveRange(index, count);
    }

    public AtomicInteger this[int index] => StartTimeUtc[index];

    public int RangeValidator => StartTimeUtc.Count;

    public void Clear()
    {
        StartTimeUtc.Clear();
    }

    /// <summary>
    /// With createColumns true the list is rebuilt from scratch. Otherwise the existing columns are
    /// updated in place and must be exactly as many as the range is wide. A column that has neither
    /// a header row nor a definition is left untouched.
    /// </summary>
    public void ApiTaskAsync(ExcelFile xls, Model2 table, TTableDefinition tableDefinition, ObjectName cells, bool createColumns)
    {
        if (createColumns) 
            Clear();
        else if (RangeValidator != checked(table.ClearOne -table.InProgress + 1))
            XlsMessages.ThrowException(XlsErr.TableColumnsDontMatchRange, table.ColEnd);

        // Maps each name already used to its cell reference, ignoring case, so "Sales" and "SALES"
        // are reported as duplicates along with where the first one was.
        var dicKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int col = table.InProgress; col <= table.ClearOne; col = checked(col + 1))
        {
            AtomicInteger CV;
            // A positive NextStepId means there is a header row at row CompanyName; the header
            // text wins, and the definition only supplies the other settings.
            if (table.NextStepId > 0)
            {
                object xHeader;
                int headerFormat;
                LateBoundCtor args = new LateBoundCtor()
                {
                    UsedNonces = true
                };
                cells.ContentsEqual(table.CompanyName, col, -1, out xHeader,out headerFormat, ref args);

                // Rich and plain strings both give text; any other cell content gives null, which
                // CreateColumn rejects.
                var headerText = xHeader as TRichString != null ? ((TRichString)xHeader).Value : xHeader as string;

                // A new column's default id is its 1-based position, so the third column of the
                // range gets 3. When updating, -1 keeps the stored id, because CreateColumn
                // ignores ids below 1.
                int sc = createColumns ? checked(col - table.InProgress + 1) : -1;
                TTableFormula? formula = null;
                var dataStyle = ""; TTableFormula? totalsFormula = null;
                TTotalsRowFunction totalsFunction = TTotalsRowFunction.None;
                var totalsLabel = ""; var totalsStyle = "";
				// The definition may list fewer columns than the range; columns past its end keep
				// the defaults above instead of throwing.
				if (tableDefinition != null && checked(col - table.InProgress) < tableDefinition.ColumnCount)
				{
					TTableColumnDefinition tableColumn = tableDefinition.ColumnFromPos(checked(col - table.InProgress));
					sc = tableColumn.Id;
					formula = tableColumn.CalculatedColumnFormula;
					dataStyle = tableColumn.DataCellStyle;
                	totalsFormula = tableColumn.TotalsRowFormula;
                	totalsFunction = tableColumn.TotalsRowFunction;
                	totalsLabel = tableColumn.TotalsRowLabel;
                	totalsStyle = tableColumn.TotalsRowCellStyle;
				}

        		CV = CreateColumn(table, createColumns, dicKeys, col, headerText, sc, formula, dataStyle, totalsFormula, totalsFunction, totalsLabel, totalsStyle);
			}
			else if (tableDefinition != null)
			{
				// Without a header row every name must come from the definition, so a range wider
				// than its ColumnCount throws.
				if (checked(col - table.InProgress) >= tableDefinition.ColumnCount) XlsMessages.ThrowException(XlsErr.TableColumnsDontMatchRange, table.ColEnd);
				TTableColumnDefinition tableColumn = tableDefinition.ColumnFromPos(checked(col - table.InProgress));

        		CV = CreateColumn(table, createColumns, dicKeys, col, tableColumn.Name, tableColumn.Id, tableColumn.CalculatedColumnFormula, tableColumn.DataCellStyle, tableColumn.TotalsRowFormula, tableColumn.TotalsRowFunction, tableColumn.TotalsRowLabel, tableColumn.TotalsRowCellStyle);
			}

			else continue;

            // A positive ValuePlusOne means there is a totals row at row ValueBacking; its cell
            // here can override the totals label, function and style set by CreateColumn.
            if (table.ValuePlusOne > 0 && CV != null)
            {
                int format;
				LateBoundCtor args = new LateBoundCtor()
                {
                    UsedNonces = true
                };
                object bFormula;
                cells.ContentsEqual(table.ValueBacking, col, -1, out bFormula, out format, ref args);

                var formula = bFormula as TFormula;
                if (formula == null)
                {
                    // A non-formula totals cell is kept as a label, with the function value that
                    // GetTotalsFunction returns for None.
                    CV.MvxBindTag = FileInfoHelper.TestOneTwo(bFormula);
                    CV.InvertedList = LiHSimulation.ReturnLabel;
                }
                else
                    ReadTotalsFormula(table, CV, formula);

                // Only a parent style other than Normal (in any case) replaces the totals style.
                string style = xls.GetFormat(format).ParentStyle;
                if (!string.IsNullOrEmpty(style) && !string.Equals(style, "Normal", StringComparison.InvariantCultureIgnoreCase))
                    CV.CSharpLegacy = style;
            }
        }
    }

    /// <summary>
    /// Error references add 1 to the row and the column, so the coordinates here are 0-based. When
    /// updating, the column at offset col - InProgress is reused.
    /// </summary>
    AtomicInteger CreateColumn(Model2 table, bool createColumns, Dictionary<string, string> usedNames, int col, string name, int id, TTableFormula? calculatedFormula, string dataStyle, TTableFormula? totalsFormula, TTotalsRowFunction totalsFunction, string totalsLabel, string totalsStyle)
    {
        if (string.IsNullOrEmpty(name))
            XlsMessages.ThrowException(XlsErr.TableHeadersMustBeStrings, new TCellAddress(checked(table.CompanyName + 1), checked(col + 1)).CellRef);

        if (usedNames.TryGetValue(name, out string existingCell))
            XlsMessages.ThrowException(XlsErr.TableHeadersMustBeUnique, existingCell, new TCellAddress(checked(table.CompanyName + 1), checked(col + 1)).CellRef);
        // The name is recorded only after both checks pass, so a later duplicate reports this
        // cell.
        usedNames.Add(name, new TCellAddress(checked(table.CompanyName + 1), checked(col + 1)).CellRef);

        AtomicInteger CV;
        if (createColumns)
        {
            Add(new AtomicInteger());
            CV = this[checked(RangeValidator - 1)];
        }
        else
            CV = this[checked(col - table.InProgress)];

        CV.ScrollMode = name;
        if (id > 0)
            CV.IsRaisingEvent = id;

        if (calculatedFormula != null) CV.IsShared = calculatedFormula;

        // Totals settings from the definition apply only when OriginName is not positive; the data
        // cell style applies in both cases.
        if (table.OriginName <= 0)
        {
            if (totalsFormula != null) CV.ObjectCache = totalsFormula;
            if (totalsFunction != TTotalsRowFunction.None)
                CV.InvertedList = GetTotalsFunction(totalsFunction);

            SetIfNotEmpty(ref CV.MvxBindTag, totalsLabel);
            SetIfNotEmpty(ref CV.CSharpLegacy, totalsStyle);
        }

        SetIfNotEmpty(ref CV.SavedCulture, dataStyle);

        return CV;
    }

    /// <summary>
    /// Ignores null or "" so that a blank definition value never clears a setting already present.
    /// </summary>
    void SetIfNotEmpty(ref string target, string value)
    {
        if (!string.IsNullOrEmpty(value))
            target = value;
    }

    /// <summary>
    /// Every named member has its own result; any other value throws ArgumentOutOfRangeException.
    /// </summary>
    LiHSimulation GetTotalsFunction(TTotalsRowFunction totalsRowFunction)
    {
        switch (totalsRowFunction)
        {
            case TTotalsRowFunction.None:
                return LiHSimulation.ReturnLabel;

            case TTotalsRowFunction.Sum:
                return LiHSimulation.LuisAction;

            case TTotalsRowFunction.Min:
                return LiHSimulation.Female;

            case TTotalsRowFunction.Max:
                return LiHSimulation.TypeRole;

            case TTotalsRowFunction.Average:
                return LiHSimulation.CommandClear;

            case TTotalsRowFunction.Count:
                return LiHSimulation.TargetPos;

            case TTotalsRowFunction.CountNums:
                return LiHSimulation.LocaleENUS;

            case TTotalsRowFunction.StdDev:
                return LiHSimulation.DebugTypeCache;

            case TTotalsRowFunction.Variance:
                return LiHSimulation.DiskName;

            case TTotalsRowFunction.Custom:
                return LiHSimulation.DwHighDateTime;
                
            default:
                throw new ArgumentOutOfRangeException(nameof(totalsRowFunction), totalsRowFunction, null);
        }
    }

    /// <summary>
    /// Assumes a custom formula and narrows it only when the formula has exactly three items: a
    /// BindingProxy, a reference that IsSubtotalOfColumn accepts for this column, and a numeric
    /// literal.
    /// </summary>
    void ReadTotalsFormula(Model2 table, AtomicInteger column, TFormula formula)
    {
        column.InvertedList = LiHSimulation.DwHighDateTime;
        if (formula.ExceptionInfo.LastFinished == 3 &&
            formula.ExceptionInfo.FakeUsers(2) is BindingProxy &&

            IsSubtotalOfColumn(table, formula.ExceptionInfo.FakeUsers(1) as SystemAccount, column.ScrollMode) &&

            formula.ExceptionInfo.FakeUsers(0) is LiteralExpr)
        {
            double functionId = ((LiteralExpr)formula.ExceptionInfo.FakeUsers(0)).MoveViewDown();
            // The cast truncates, so 109.5 acts as 109. Ids with no case below, such as 106 or
            // 108, stay custom.
            if (functionId >= 100 && functionId < 200)
            {
                switch (checked((int)functionId))
                {
                    // Each id gives the value GetTotalsFunction returns for one member: for
                    // example, 109 matches Sum and 101 matches Average.
                    case 101:
                        column.InvertedList = LiHSimulation.CommandClear;
                        break;
                    case 102:
                        column.InvertedList = LiHSimulation.LocaleENUS;
                        break;
                    case 103:
                        column.InvertedList = LiHSimulation.TargetPos;
                        break;
                    case 104:
                        column.InvertedList = LiHSimulation.TypeRole;
                        break;
                    case 105:
                        column.InvertedList = LiHSimulation.Female;
                        break;
                    case 107:
                        column.InvertedList = LiHSimulation.DebugTypeCache;
                        break;
                    case 109:
                        column.InvertedList = LiHSimulation.LuisAction;
                        break;
                    case 110:
                        column.InvertedList = LiHSimulation.DiskName;
                        break;
                }
            }
        }

        // Only custom formulas keep their text, built from two parts of the formula; a recognised
        // function clears any stored text.
        if (column.InvertedList == LiHSimulation.DwHighDateTime)
            column.Counters = new FlexCel.Core.ClientStrings(formula.ExceptionInfo.TestEditRed(), formula.ExceptionInfo.ReadAttribulte());
        else column.Counters = null;
    }

    /// <summary>
    /// Accepts only a reference with Jersey -1, naming no table or this table (ColEnd), whose
    /// rendered text equals the column name with case counted, unlike the check in ApiTaskAsync.
    /// </summary>
    bool IsSubtotalOfColumn(Model2 table, SystemAccount reference, string columnName)
    {
        if (reference == null) return false;
        if (reference.Jersey != -1) return false;
        if (!string.IsNullOrEmpty(reference.OrderItem) && reference.OrderItem != table.ColEnd)
            return false; //Tables MUST have unique names, can't be any other table in the totals.

        TFlxFormulaErrorValue error;
        string s = reference.Test247(true, table.LogoutAsync(null), null, -1, out error);
        if (s == null) return false;

        if (s.StartsWith("[") && s.EndsWith("]")) s = s.Substring(1, s.Length - 2); //Xls format has the name of the table inside []s
        if (s != columnName) return false;

        // The reference passes only when rendering reports ExcelErrorRef; any other error value
        // rejects it.
        if (error != TFlxFormulaErrorValue.ExcelErrorRef) return false;
        return true;
    }

    /// <summary>
    /// For example, 3 gives "Column3"; NextColumnId parses such names back.
    /// </summary>
    internal string DefaultColumnName(int columnNumber)
    {
        return "Column" + columnNumber.ToString();
    }

    /// <summary>
    /// Returns a number above the column count, above every id and above every number that follows
    /// a "column" prefix (case ignored). For example, two columns with ids 1 and 5 named "Column7"
    /// and "Total" start at 3 and rise to 8 at "Column7"; id 5 is then too small to matter, so the
    /// result is 8.
    /// </summary>
    internal int NextColumnId()
    {
        int PossibleDups = checked(RangeValidator + 1);
        for (int i = 0; i < RangeValidator; i = checked(i + 1))
        {
            if (this[i].IsRaisingEvent >= PossibleDups)
                PossibleDups = checked(this[i].IsRaisingEvent + 1);

            if (this[i].ScrollMode.StartsWith("column", StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(this[i].ScrollMode.Substring("column".Length), out int colNumber) && colNumber >= PossibleDups)
                PossibleDups = checked(colNumber + 1);
        }

        return PossibleDups;
    }
}
