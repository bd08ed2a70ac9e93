/*
 * Builds and keeps an ordered list of QValueList entries, one per column in the range
 * props.Reserved..props.GrowLimit, filled from header cells read through ChildPrivate.ReadFields,
 * from a TTableDefinition, or from both. ReloadLoaded either clears and rebuilds the list
 * (initString true) or updates the existing entries in place, which requires the entry count to
 * match the column span. SetCol checks that each header name is non-empty and unique, ignoring
 * case, and copies attributes onto the entry. SetFormula inspects a formula read from a second row
 * to choose a ThemeManager value. GetNextId returns a number above every existing id and every
 * numeric "columnN" name.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
#region TileEffect
    internal class TileEffect
    {
        /// <summary>
        /// Is_COUNTIF_Transform compares the error from Manual against this value, and only this
        /// value counts as success.
        /// </summary>
        private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

        /// <summary>
        /// Entries in column order: when updating in place, index i belongs to column
        /// props.Reserved + i.
        /// </summary>
        private readonly List<QValueList> SectionName = new List<QValueList>();

		#region Interface

		#region ICollection
		public void Add(QValueList value)
		{
			SectionName.Add(value);
		}

		internal void Insert(int index, QValueList value)
		{
			SectionName.Insert(index, value);
		}

		internal void RemoveRange(int index, int count)
		{
			SectionName.RemoveRange(index, count);
		}

		public QValueList this[int EventParsing]
		{
			get
			{
				return SectionName[EventParsing];
			}
		}

		public int Myself
		{
			get
			{
				return SectionName.Count;
			}
		}

		public void Clear()
		{
			SectionName.Clear();
		}
		#endregion
		#endregion

        #region Internal Methods
        /// <summary>
        /// Rebuilding appends one entry per column. Updating rewrites the entries already present
        /// and keeps any entry whose data cannot be read and has no table definition.
        /// </summary>
        public void ReloadLoaded(ExcelFile xls, LeafEnumerate props, TTableDefinition tableDef, ChildPrivate fieldDataExtractor, bool initString)
        {
            // When updating, the count must equal the column span: for example, Reserved 2 and
            // GrowLimit 5 need exactly 4 entries, or the TableColumnsDontMatchRange error is
            // raised.
            if (initString)
            {
                Clear();
            }
            else if (Myself != (props.GrowLimit - props.Reserved + 1))
            {
                XlsMessages.ThrowException(XlsErr.TableColumnsDontMatchRange, props.StateEdit);
            }

            // Maps each header name, ignoring case, to the cell reference where it first appeared,
            // so that a duplicate can be reported against both cells.
            Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int c = props.Reserved; c <= props.GrowLimit; c++)
            {
                QValueList col = null;

                if (props.KnownOpCodes > 0) //We can read the data.
                {
                    object o;
                    int fmt;
                    Histogram readOptions = default(Histogram);
                    readOptions.Criteria = true;
                    fieldDataExtractor.ReadFields(props.IsConverting, c, -1, out o, out fmt, ref readOptions);
                    string rawName = null;

                    // A rich string contributes its plain Value. Any other non-string value leaves
                    // rawName null, and SetCol rejects a null name.
                    if (o is TRichString) 
                    {
                        rawName = ((TRichString)o).Value;
                    }
                    else
                    {
                        rawName = o as string;
                    }

                    // When rebuilding, the default id is the 1-based position: Reserved 3 and c 5
                    // give id 3. When updating, -1 makes SetCol keep the entry's current id.
                    int id = initString? c - props.Reserved + 1 : -1;

                    TTableFormula? calculatedColumnFormula = null;
                    string dataCellStyle = String.Empty;
                    TTableFormula? totalsRowFormula = null;
                    TTotalsRowFunction totalsRowFunction = TTotalsRowFunction.None;
                    string totalsRowLabel = String.Empty;
                    string totalsRowStyle = String.Empty;
                    // The definition overrides the id and attributes only for positions inside its
                    // ColumnCount. Columns beyond it keep the defaults above, and the name still
                    // comes from the cell.
                    if (tableDef != null && c - props.Reserved < tableDef.ColumnCount)
                    {
                        TTableColumnDefinition tableColumn = tableDef.ColumnFromPos(c - props.Reserved);

                        id = tableColumn.Id;
                        calculatedColumnFormula = tableColumn.CalculatedColumnFormula;
                        dataCellStyle = tableColumn.DataCellStyle;
                        totalsRowFormula = tableColumn.TotalsRowFormula;
                        totalsRowFunction = tableColumn.TotalsRowFunction;
                        totalsRowLabel = tableColumn.TotalsRowLabel;
                        totalsRowStyle = tableColumn.TotalsRowCellStyle;
                    }

                    col = SetCol(props, initString, names, c, rawName, id, calculatedColumnFormula, dataCellStyle, totalsRowFormula, totalsRowFunction, totalsRowLabel, totalsRowStyle);
                }
                else if (tableDef != null)
                {
                    // Without readable cells, every column has to come from the definition, so a
                    // position past ColumnCount raises the range error.
                    if (c - props.Reserved >= tableDef.ColumnCount)
                    {
                        XlsMessages.ThrowException(XlsErr.TableColumnsDontMatchRange, props.StateEdit);
                    }
                    TTableColumnDefinition tableColumn = tableDef.ColumnFromPos(c - props.Reserved);
                    col = SetCol(props, initString, names, c, tableColumn.Name, tableColumn.Id, tableColumn.CalculatedColumnFormula, tableColumn.DataCellStyle, tableColumn.TotalsRowFormula, tableColumn.TotalsRowFunction, tableColumn.TotalsRowLabel, tableColumn.TotalsRowCellStyle);
                }

                // col is still null here when the data could not be read and no table definition
                // was given, so such a column skips this step.
                if (props.Optimization > 0 && col != null) //We can read the formulas if we are requested to, and they are the same for the whole column
                {
                    int fmt;
                    Histogram formulaOptions = default(Histogram);
                    formulaOptions.Criteria = true;
                    object o;
                    fieldDataExtractor.ReadFields(props.MethodSymbols, c, -1, out o, out fmt, ref formulaOptions);
                    TFormula fmla = o as TFormula;
                    // A plain value rather than a formula is converted by Logger.MakeResult into
                    // Subscribers, and AllowNull is set to Sha1Secret.
                    if (fmla == null)
                    {
                        col.Subscribers = FlexCel.Core.Logger.MakeResult(o);
                        col.AllowNull = ThemeManager.Sha1Secret;
                    }
                    else
                    {
                        SetFormula(props, col, fmla);
                    }
                    // fmt is the format of the cell read from the row props.MethodSymbols. A
                    // non-empty parent style other than "Normal" (compared ignoring case)
                    // overwrites any OctalInteger that SetCol set from totalsRowStyle.
                    string parentStyle = xls.GetFormat(fmt).ParentStyle;
                    if (!String.IsNullOrEmpty(parentStyle) && !String.Equals(parentStyle, "Normal", StringComparison.InvariantCultureIgnoreCase))
                        col.OctalInteger = parentStyle;
                }
            }
        }

        /// <summary>
        /// Cell references use a 1-based row props.IsConverting+1 and a 1-based column c+1. The
        /// names dictionary is shared across every call in one ReloadLoaded pass.
        /// </summary>
        private QValueList SetCol(LeafEnumerate props, bool initString, Dictionary<string, string> names, int c, string name, int id, TTableFormula? calculatedColumnFormula, string dataCellStyle, TTableFormula? totalsRowFormula, TTotalsRowFunction totalsRowFunction, string totalsRowLabel, string totalsRowStyle)
        {
            QValueList col;
            if (String.IsNullOrEmpty(name)) XlsMessages.ThrowException(XlsErr.TableHeadersMustBeStrings, new TCellAddress(props.IsConverting+1, c+1).CellRef);
            string otherRef;
            if (names.TryGetValue(name, out otherRef)) XlsMessages.ThrowException(XlsErr.TableHeadersMustBeUnique, otherRef, new TCellAddress(props.IsConverting+1, c+1).CellRef);
            names.Add(name, new TCellAddress(props.IsConverting+1, c+1).CellRef);

            // Rebuilding appends and then takes the last entry. Updating uses the column offset,
            // which ReloadLoaded has already checked against the count.
            if (initString)
            {
                Add(new QValueList());
                col = this[Myself-1];
            }
            else
            {
                col = this[c - props.Reserved];
            }
            col.NullLiteral = name;

            // Only positive ids are stored, so the -1 passed on updates leaves the entry's
            // existing Ldnull unchanged.
            if (id > 0)
            {
                col.Ldnull = id;
            }

            if (calculatedColumnFormula != null)
            {
                col.LoadedJobs = calculatedColumnFormula.Value;
            }

            // The four assignments below are applied only when props.ThisName is zero or negative.
            if (props.ThisName <= 0)
            {
                if (totalsRowFormula != null) 
                {
                    col.RouteTries = totalsRowFormula.Value;
                }

                if (totalsRowFunction != TTotalsRowFunction.None)
                {
                    col.AllowNull = CalFunctionToRecFunction(totalsRowFunction);
                }
                // SetIf keeps an empty label or style from clearing a value the entry already
                // holds.
                SetIf(ref col.Subscribers, totalsRowLabel);
                SetIf(ref col.OctalInteger, totalsRowStyle);
            }

            SetIf(ref col.NumberOfJobs,dataCellStyle);
            return col;
        }

        /// <summary>
        /// Assigns only when rawValue is non-empty, so null or "" leaves target as it was.
        /// </summary>
        private void SetIf(ref string target, string rawValue)
        {
            if (!String.IsNullOrEmpty(rawValue))
            {
                target = rawValue;
            }
        }

        /// <summary>
        /// Maps each TTotalsRowFunction member to a ThemeManager member. A value outside the listed
        /// members throws ArgumentOutOfRangeException.
        /// </summary>
        private ThemeManager CalFunctionToRecFunction(TTotalsRowFunction totalsRowFunction)
        {
            switch (totalsRowFunction)
            {
                case TTotalsRowFunction.None: return ThemeManager.Sha1Secret;
                case TTotalsRowFunction.Sum: return ThemeManager.DestroyEvent;
                case TTotalsRowFunction.Min: return ThemeManager.GoogleClient;
                case TTotalsRowFunction.Max: return ThemeManager.Configurators;
                case TTotalsRowFunction.Average: return ThemeManager.YuiLoaderHttp;
                case TTotalsRowFunction.Count: return ThemeManager.Datetime;
                case TTotalsRowFunction.CountNums: return ThemeManager.TheSource;
                case TTotalsRowFunction.StdDev: return ThemeManager.FnDo19; 
                case TTotalsRowFunction.Variance: return ThemeManager.OnSuccess;
                case TTotalsRowFunction.Custom: return ThemeManager.Setters;
                default:
                    throw new ArgumentOutOfRangeException("totalsRowFunction", totalsRowFunction, null);
            }
        }

        /// <summary>
        /// AllowNull starts as Setters. It changes only when the formula has exactly three members:
        /// a DotClass at index 2, a MethodExpr at index 1 that passes Is_COUNTIF_Transform for this
        /// column's name, and a HasUnits at index 0.
        /// </summary>
        private void SetFormula(LeafEnumerate props, QValueList col, TFormula fmla)
        {
            col.AllowNull = ThemeManager.Setters;
            if (fmla.ReverseOrder.CurrentExtents == 3 && fmla.ReverseOrder.GetMembers(2) is DotClass
                && Is_COUNTIF_Transform(props, fmla.ReverseOrder.GetMembers(1) as MethodExpr, col.NullLiteral) && fmla.ReverseOrder.GetMembers(0) is HasUnits)
            {
                double test = ((HasUnits)fmla.ReverseOrder.GetMembers(0)).TestSetTwice();
                // The cast truncates, so 109.5 selects case 109. Values 100, 106, 108 and 111 to
                // 199 match no case and leave AllowNull as Setters.
                if (test >= 100 && test < 200)
                {
                    switch((int)test)
                    {
                        case 101:
                            col.AllowNull = ThemeManager.YuiLoaderHttp;
                            break;

                        case 102:
                            col.AllowNull = ThemeManager.TheSource;
                            break;

                        case 103:
                            col.AllowNull = ThemeManager.Datetime;
                            break;

                        case 104:
                            col.AllowNull = ThemeManager.Configurators;
                            break;

                        case 105:
                            col.AllowNull = ThemeManager.GoogleClient;
                            break;

                        case 107:
                            col.AllowNull = ThemeManager.FnDo19;
                            break;

                        case 109:
                            col.AllowNull = ThemeManager.DestroyEvent;
                            break;

                        case 110:
                            col.AllowNull = ThemeManager.OnSuccess;
                            break;

                    }
                }
            }

            // The full formula is stored only when no specific function was recognized. Otherwise
            // MinCharacters is cleared.
            if (col.AllowNull == ThemeManager.Setters)
            {
                col.MinCharacters = new FlexCel.Core.ProactiveData(fmla.ReverseOrder.BehaviorToEnd(), fmla.ReverseOrder.MakePlural());
            }
            else
            {
                col.MinCharacters = null; //If we are not sure about the formula, do not pretend to understand it.
            }
        }
        /// <summary>
        /// Returns true only when every check below passes. The name comparison is case-sensitive,
        /// unlike the header uniqueness check in SetCol.
        /// </summary>
        private bool Is_COUNTIF_Transform(LeafEnumerate props, MethodExpr f, string filterColumName)
        {
            if (f == null) return false;
            if (f.PasswordFormat != -1) return false;
            if (!String.IsNullOrEmpty(f.DataSource) && f.DataSource != props.StateEdit) return false;
            TFlxFormulaErrorValue err;

            string filterRange = f.Manual(true, props.NestedPointers(null), null, -1, out err);
            if (filterRange == null) return false;

            // Strips one pair of surrounding brackets, so "[Sales]" is compared as "Sales".
            if (filterRange.StartsWith("[") && filterRange.EndsWith("]")) //External cell
            {
                filterRange = filterRange.Substring(1, filterRange.Length - 2);
            }

            if (filterRange != filterColumName) return false;

            if (err != NoError) return false;

            return true;
        }

        /// <summary>
        /// For example, 3 gives "Column3".
        /// </summary>
        internal string GetDefaultColName(int i)
        {
            return ("Column" + i);
        }

        /// <summary>
        /// Starts at count + 1 and raises the result past every Ldnull and every name of the form
        /// "column&lt;N&gt;" (ignoring case). With entries (id 1, "Column7") and (id 5, "Price"),
        /// ret starts at 3, becomes 8 from "Column7", and stays 8 because 5 &lt; 8.
        /// </summary>
        internal int GetNextId()
        {
            int ret = Myself + 1;
            for (int i = 0; i < Myself; i++)
            {
                if (this[i].Ldnull >= ret) ret = this[i].Ldnull + 1;

                int rawValue;
                // Names whose suffix is not an integer, such as "Columnist", fail TryParse and are
                // ignored.
                if (this[i].NullLiteral.StartsWith("column", StringComparison.OrdinalIgnoreCase) && int.TryParse(this[i].NullLiteral.Substring("column".Length), out rawValue) && rawValue >= ret)
                {
                    ret = rawValue + 1;
                }
            }
            return ret;
        }
        #endregion
    }
    #endregion
}
