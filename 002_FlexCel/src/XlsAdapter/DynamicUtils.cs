/*
 * Keeps an ordered list of table columns and fills it from a table's cell range. LoadFromRange
 * walks the range from left to right and takes each column's name from the header cell or from a
 * table definition. CreateField checks each name and either creates the column or updates the
 * existing one at the same position. If the table has a totals row, LoadFromRange then reads that
 * row's cell, and ReadTotalsRowFormula matches recognised formulas to a totals function.
 * GetNextColumnId gives an id that does not collide with existing ids or with numbered default
 * names.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#nullable disable

namespace FlexCel.XlsAdapter;

internal class DynamicUtils
{
    /// <summary>
    /// Sentinel compared against the error that IsOwnColumnReference gets back; a reference only
    /// counts as this column's own when the reported error equals this value.
    /// </summary>
    private const TFlxFormulaErrorValue NoFormulaError = (TFlxFormulaErrorValue)255;

    /// <summary>
    /// Columns in range order: index 0 is the column at table.FirstCol, so position and index must
    /// stay aligned when reusing fields.
    /// </summary>
    private readonly List<TTableColumn> fields = new List<TTableColumn>();

    public void Add(TTableColumn field) 
    {
        fields.Add(field);
    }

    internal void Insert(int index, TTableColumn field)
    {
        fields.Insert(index, field);
    }

    internal void RemoveRange(int index, int count)
    {
        fields.RemoveRange(index, count);
    }

    public TTableColumn this[int index] => fields[index];
    public int Count => fields.Count;

    public void Clear()
    {
        fields.Clear();
    }
        
    /// <summary>
    /// With createFields the list is rebuilt from scratch; otherwise the existing columns are
    /// updated in place, matched by position.
    /// </summary>
    public void LoadFromRange(ExcelFile xls, TTable table, TTableDefinition tableDef, TCellList cells, bool createFields)
    {
        if (createFields)
        {
            Clear();
        }
        else
        {
            // Reusing fields needs exactly one column per range column, e.g. FirstCol 2 and
            // LastCol 5 need Count 4.
            if (Count != table.LastCol - table.FirstCol + 1)
            {
                XlsMessages.ThrowException(XlsErr.TableColumnsDontMatchRange, table.TableName);
            }
        }

        // Maps each header name already seen to its cell reference, ignoring case, so "Sales" and
        // "SALES" in one table are rejected as duplicates.
        Dictionary<string, string> headerStrings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int c = table.FirstCol; c <= table.LastCol; c++)
        {
            TTableColumn newField = null;
            // When u268e09711a4c4180901fcb47de8bf904 is positive, the name is read from the cell
            // at FirstRow in this column; rich text and plain strings are accepted, and any other
            // value leaves h null so CreateField throws.
            if (table.u268e09711a4c4180901fcb47de8bf904 > 0)
            {
                FlexCel.Core.FermionTerm headerTerm = default(FlexCel.Core.FermionTerm);
                headerTerm.InvalidHandle = true;
                cells.SpinCpu(table.FirstRow, c, -1, out object header, out int cf, ref headerTerm);
                string h = null;
                if (header is TRichString h1)
                {
                    h = h1.Value;
                }
                else if (header is string h2)
                {
                    h = h2;
                }

                // New fields get a one-based position id, e.g. FirstCol 3 and c 5 give 3; reused
                // fields get -1, which CreateField ignores so the existing id is kept.
                int colID = createFields ? c - table.FirstCol + 1 : -1;
                TTableFormula? calculatedColumnFormula = null;
                string dataCellStyle = "";

                TTableFormula? totalRowFormula = null;
                TTotalsRowFunction totalRowFunction = TTotalsRowFunction.None;
                string totalRowLabel = "";
                string totalRowCellStyle = "";
                // Definition values replace the defaults only for positions the definition covers;
                // the name still comes from the cell.
                if (tableDef != null && c - table.FirstCol < tableDef.ColumnCount)
                {
                    TTableColumnDefinition columnDef =
                        tableDef.ColumnFromPos(c - table.FirstCol);
                    colID = columnDef.Id;
                    calculatedColumnFormula = columnDef.CalculatedColumnFormula;
                    dataCellStyle = columnDef.DataCellStyle;
                    totalRowFormula = columnDef.TotalsRowFormula;
                    totalRowFunction = columnDef.TotalsRowFunction;
                    totalRowLabel = columnDef.TotalsRowLabel;
                    totalRowCellStyle = columnDef.TotalsRowCellStyle;
                }

                newField = CreateField(table, createFields, headerStrings, c, h, colID, calculatedColumnFormula, dataCellStyle, totalRowFormula, totalRowFunction, totalRowLabel, totalRowCellStyle);
            }
            else
            {
                // Without a tableDef, no field is made for this column, and the totals step below
                // is skipped because newField stays null.
                if (tableDef != null)
                {
                    // A definition with fewer columns than the range cannot supply a name, so this
                    // throws.
                    if (c - table.FirstCol >= tableDef.ColumnCount)
                    {
                        XlsMessages.ThrowException(XlsErr.TableColumnsDontMatchRange, table.TableName);
                    }
                    TTableColumnDefinition columnDef =
                        tableDef.ColumnFromPos(c - table.FirstCol);
                    newField = CreateField(table, createFields, headerStrings, c, columnDef.Name, columnDef.Id, columnDef.CalculatedColumnFormula, columnDef.DataCellStyle, columnDef.TotalsRowFormula, columnDef.TotalsRowFunction, columnDef.TotalsRowLabel, columnDef.TotalsRowCellStyle);
                }
            }
            // The totals cell is read from LastRow; a plain value becomes the label and sets the
            // function to the same value that None converts to.
            if (table.i87656e7f41ea45f697e73736add7313c > 0 && newField != null)
            {
                FlexCel.Core.FermionTerm totalsTerm = default(FlexCel.Core.FermionTerm);
                totalsTerm.InvalidHandle = true;
                cells.SpinCpu(table.LastRow, c, -1, out object value, out int xf, ref totalsTerm);
                if (value is not TFormula formula)
                {
                    newField.a51690088bab342c3b281381499a91926 = FlexCel.Core.ReactiveList.ValueToText(value);
                    newField.u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.laf3c3ac443684b919e04acdda1d5e43f;
                }
                else
                {
                    ReadTotalsRowFormula(table, newField, formula);
                }

                // The cell format's parent style is stored unless it is empty or "Normal"
                // (compared case-insensitively).
                string parentStyle = xls.GetFormat(xf).ParentStyle;
                if (!string.IsNullOrEmpty(parentStyle) && !string.Equals(parentStyle, "Normal", StringComparison.InvariantCultureIgnoreCase))
                {
                    newField.n93c11c3bc09240eca86026d6e83b00d8 = parentStyle;
                }
            }
        }
    }

    private TTableColumn CreateField(TTable table, bool createFields, Dictionary<string, string> headers, int col, string name, int id, TTableFormula? calculatedColumnFormula, string dataCellStyle, TTableFormula? totalsRowFormula, TTotalsRowFunction totalsRowFunction, string totalsRowLabel, string totalsRowCellStyle)
    {
        // An empty or null name is reported with the address (FirstRow + 1, col + 1).
        if (string.IsNullOrEmpty(name))
        {
            XlsMessages.ThrowException(XlsErr.TableHeadersMustBeStrings, new TCellAddress(table.FirstRow + 1, col + 1).CellRef);
        }

        string headerurl;
        // The error names both the earlier cell with this header and the current one.
        if (headers.TryGetValue(name, out headerurl))
        {
            XlsMessages.ThrowException(XlsErr.TableHeadersMustBeUnique, headerurl, new TCellAddress(table.FirstRow + 1, col + 1).CellRef);
        }

        headers.Add(name, new TCellAddress(table.FirstRow + 1, col + 1).CellRef);
        TTableColumn newField;
        if (createFields)
        {
            Add(new TTableColumn());
            newField = this[Count - 1];
        }
        else
        {
            // Reuse by position relies on the count check in LoadFromRange.
            newField = this[col - table.FirstCol];
        }

        newField.jfbb17450c0cf40ce900cd4dffae29f37 = name;
        // Only positive ids are applied, so the -1 passed for reused fields keeps their current
        // id.
        if (id > 0)
        {
            newField.xb98c233da6c64492ab42dd5ba2da565f = id;
        }

        if (calculatedColumnFormula != null)
        {
            newField.h6f1df1dbb05a44a29efb4d710bd29ff2 = calculatedColumnFormula;
        }

        // Totals values from the definition are applied only when
        // q346b7980025b46378beb70251754ef22 is zero or less.
        if (table.q346b7980025b46378beb70251754ef22 <= 0)
        {
            if (totalsRowFormula != null)
            {
                newField.z48c11c5ac6ab45acb9c2acdd092d4185 = totalsRowFormula;
            }

            if (totalsRowFunction != TTotalsRowFunction.None)
            {
                newField.u19286a75788b4335885c8b9bf04eba54 = ConvertTotalsRowFunction(totalsRowFunction);
            }

            SetIfNotEmpty(ref newField.a51690088bab342c3b281381499a91926, totalsRowLabel);
            SetIfNotEmpty(ref newField.n93c11c3bc09240eca86026d6e83b00d8, totalsRowCellStyle);
        }

        SetIfNotEmpty(ref newField.r08ce931fd411416fa7ec1fbc5c6eb646, dataCellStyle);
        return newField;
    }

    /// <summary>
    /// Null or empty values leave the target unchanged, so the "" defaults in LoadFromRange never
    /// overwrite existing values.
    /// </summary>
    private void SetIfNotEmpty(ref string target, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            target = value;
        }
    }

    /// <summary>
    /// One-to-one mapping; an enum value outside the listed cases throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private TTableTotalsFunction ConvertTotalsRowFunction(TTotalsRowFunction totalsRowFunction)
    {
        switch (totalsRowFunction)
        {
            case TTotalsRowFunction.None:
                return TTableTotalsFunction.laf3c3ac443684b919e04acdda1d5e43f;
            case TTotalsRowFunction.Sum:
                return TTableTotalsFunction.p20f8ad4b602342319d25e71fa52e1763;
            case TTotalsRowFunction.Min:
                return TTableTotalsFunction.ie8b0dda470914bbb967fe55309af533a;
            case TTotalsRowFunction.Max:
                return TTableTotalsFunction.q54fa050a34f64a8e889578790a3a48e1;
            case TTotalsRowFunction.Average:
                return TTableTotalsFunction.yeb289ea75a334bbe9bda42aaef2cf471;
            case TTotalsRowFunction.Count:
                return TTableTotalsFunction.e9f20bcd89eee44d78716a7adaca4207e;
            case TTotalsRowFunction.CountNums:
                return TTableTotalsFunction.oeb64263571714e85b105378243a401fa;
            case TTotalsRowFunction.StdDev:
                return TTableTotalsFunction.ida2400bf18f742ea95af52268bfb381b;
            case TTotalsRowFunction.Variance:
                return TTableTotalsFunction.da46dada85f5542e78274ea9090120976;
            case TTotalsRowFunction.Custom:
                return TTableTotalsFunction.s6db29fcd416b4f5b9bdb6de75754cb43;
            default:
                throw new ArgumentOutOfRangeException(nameof(totalsRowFunction), totalsRowFunction, null);
        }
    }

    private void ReadTotalsRowFormula(TTable table, TTableColumn field, TFormula formula)
    {
        // Starts as the value that Custom converts to, which stays unless the formula matches the
        // exact shape checked below.
        field.u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.s6db29fcd416b4f5b9bdb6de75754cb43;

        // Only a three-token formula is recognised: token 0 must be a SetContentType, token 1 a
        // reference to this same column, and token 2 a NamespaceInfo.
        if (formula.ParsedData.Count == 3 &&
            formula.ParsedData.FillFromStatic(2) is NamespaceInfo
            && IsOwnColumnReference(table, formula.ParsedData.FillFromStatic(1) as FlexCel.Core.AsyncAction, field.jfbb17450c0cf40ce900cd4dffae29f37)
            && formula.ParsedData.FillFromStatic(0) is FlexCel.Core.SetContentType)
        {
            double move = ((FlexCel.Core.SetContentType)formula.ParsedData.FillFromStatic(0)).FindOnPath();
            // Numbers from 100 up to but not including 200 are cast to int, so 101.5 becomes 101
            // and gives Average; 106, 108 and unlisted values keep the custom value.
            if (move >= 100 && move < 200)
            {
                switch (checked((int)move))
                {
                    case 101: field.u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.yeb289ea75a334bbe9bda42aaef2cf471; break; //Average(101)
                    case 102: field.u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.oeb64263571714e85b105378243a401fa; break; //CountNums(102)
                    case 103: field.u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.e9f20bcd89eee44d78716a7adaca4207e; break; //Count(103)
                    case 104: field.u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.q54fa050a34f64a8e889578790a3a48e1; break; //Max(104)
                    case 105: field.u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.ie8b0dda470914bbb967fe55309af533a; break; //Min(105)
                    case 107: field.u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.ida2400bf18f742ea95af52268bfb381b; break; //StdDev(107)
                    case 109: field.u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.p20f8ad4b602342319d25e71fa52e1763; break; //Sum(109)
                    case 110: field.u19286a75788b4335885c8b9bf04eba54 = TTableTotalsFunction.da46dada85f5542e78274ea9090120976; break; //Variance(110)
                }
            }
        }

        // A formula that stays custom is stored as a NanoContainer built from its parsed data; a
        // recognised function clears that member, so no stale formula remains.
        if (field.u19286a75788b4335885c8b9bf04eba54 == TTableTotalsFunction.s6db29fcd416b4f5b9bdb6de75754cb43)
        {
            field.v26d021ed5969497ab17ef6de1f225b43 = new NanoContainer(formula.ParsedData.Reshow(), formula.ParsedData.TestFindByName());
        }
        else
        {
            field.v26d021ed5969497ab17ef6de1f225b43 = null;
        }
    }

    private bool IsOwnColumnReference(TTable table, FlexCel.Core.AsyncAction reference, string columnName)
    {
        // The caller uses "as", so a token of another type arrives here as null and is rejected.
        if (reference == null) return false;

        if (reference.LineEnding != -1) return false;

        // An empty table name on the reference is accepted; a different table name is not.
        if (!string.IsNullOrEmpty(reference.ToolItem) && reference.ToolItem != table.TableName)
            return false;

        string column = reference.TestSetByName(true, table.MyCommand(null), null, -1, out TFlxFormulaErrorValue error);
        if (column == null) return false;
        // Surrounding brackets are stripped, so "[Sales]" compares as "Sales"; this comparison is
        // exact and case-sensitive, unlike the header check.
        if (column.StartsWith("[") && column.EndsWith("]"))
        {
            column = column.Substring(1, column.Length - 2);
        }
        if (column != columnName) return false;
        if (error != NoFormulaError) return false;

        return true;
    }

    internal string GetDefaultColumnName(int index)
    {
        // For example, index 3 gives "Column3".
        return "Column" + index.ToString();
    }

    internal int GetNextColumnId()
    {
        // Starts one past the count, then rises past the largest id and past any number in a name
        // that starts with "column" (any case).
        int colid = Count + 1;
        for (int i = 0; i < Count; i++)
        {
            if (this[i].xb98c233da6c64492ab42dd5ba2da565f >= colid)
            {
                colid = this[i].xb98c233da6c64492ab42dd5ba2da565f + 1;
            }

            // For example, with ids 1, 2, 5 and names "Column1", "Total", "column9", the start is
            // 4, id 5 raises it to 6, and "column9" raises it to 10; a bare "Column" fails
            // TryParse and is skipped.
            if (this[i].jfbb17450c0cf40ce900cd4dffae29f37.StartsWith("column", StringComparison.OrdinalIgnoreCase) && int.TryParse(this[i].jfbb17450c0cf40ce900cd4dffae29f37.Substring("column".Length), out int imp) && imp >= colid)
            {
                colid = imp + 1;
            }
        }
        return colid;
    }

    #region Members used under their hash names
    // Each calls the member named in its body (the table code reads the column list under these names).
    internal int d8b18d0872d944f88a7e2b7a60f5a2250 => Count;
    internal void x17e6c8916a804821926f3147477d630c(TTableColumn field) { Add(field); }
    internal void caf6b41ca15b74d168b711301c2a12367(int index, TTableColumn field) { Insert(index, field); }
    internal void m01e168fec8d244e8a2674ac347714565(int index, int count) { RemoveRange(index, count); }
    internal void t77ae682f06c54d2bb96fb4eb56bc9ac1(ExcelFile xls, TTable table, TTableDefinition tableDef, TCellList cells, bool createFields) { LoadFromRange(xls, table, tableDef, cells, createFields); }
    internal string nf5dc94d590334a0294b8de934cb3d984(int index) { return GetDefaultColumnName(index); }
    internal int dfe6e7bc3d94242ab887a32b4b3284a14() { return GetNextColumnId(); }
    #endregion
}
