/*
 * Evaluates three-argument functions over a table range. It reads a criteria range, a field
 * selector and a table range, maps the table's header texts to their columns, and turns each
 * criteria row below its header into a list of conditions. It then feeds the chosen field of every
 * table record that meets at least one criteria row to GetFieldSig. Subclasses differ only in
 * GetFieldSig and in how Evaluate turns the filled BaseAuto into a result.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// A non-null return from GetFieldSig stops the record scan and becomes the function's result;
    /// null means keep going.
    /// </summary>
    internal abstract class CStringId : TFunctionToken
    {
        abstract protected object GetFieldSig(object value, BaseAuto method);

        protected CStringId(TParsedTokenKind r, TFunctionAndCache emails)
            : base(3, r, emails)
        {
        }

        /// <summary>
        /// Returns null on success, with results accumulated in parameter, or an error object for
        /// the caller to return unchanged.
        /// </summary>
        internal object CalcNewSizes(TParsedTokenList size, BaseAuto parameter, TFormulaCellContext fragment, TEvalState gradient, TEvaluationId position)
        {
            // The first value read is used as the criteria range, the next as the field selector
            // and the last as the table range; an error in either range becomes a value error.
            object z1 = size.TestMonthShift(fragment, gradient, position);
            if (z1 is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;

            TCellRef cvtFrom;
            TCellRef cvtTo;
            TFlxFormulaErrorValue res = TParsedToken.ReadFromStream(z1, out cvtFrom, out cvtTo, TFlxFormulaErrorValue.ErrValue);
            // ReadFromStream signals success by returning -1 cast to TFlxFormulaErrorValue; any
            // other value is an error to pass on.
            if (res != unchecked((TFlxFormulaErrorValue)(-1))) return res;

            // Both corners must share Defaulto and FireMethod, and GetterRole must grow, so there
            // is a header plus at least one entry below it.
            if (cvtFrom.Defaulto != cvtTo.Defaulto || cvtFrom.FireMethod != cvtTo.FireMethod) return TFlxFormulaErrorValue.ErrValue;
            if (cvtFrom.GetterRole >= cvtTo.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            object chr = size.EvaluateNextWith(fragment, PositionMode.TheDescription, gradient, position);
            if (chr is TFlxFormulaErrorValue) return chr;

            object z2 = size.TestMonthShift(fragment, gradient, position);
            if (z2 is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;

            TCellRef cvtFrom2;
            TCellRef cvtTo2;
            res = TParsedToken.ReadFromStream(z2, out cvtFrom2, out cvtTo2, TFlxFormulaErrorValue.ErrValue);
            if (res != unchecked((TFlxFormulaErrorValue)(-1))) return res;

            if (cvtFrom2.Defaulto != cvtTo2.Defaulto || cvtFrom2.FireMethod != cvtTo2.FireMethod) return TFlxFormulaErrorValue.ErrValue;
            if (cvtFrom2.GetterRole >= cvtTo2.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            int cols = -1;
            // Text picks the table column whose header matches it, ignoring case; e.g. with
            // Scrollable 3..6 and a match at 5, cols is 3. A number is floored instead, so 2.7
            // picks the second column.
            string s = chr as string;
            if (s != null)
            {
                for (int i = cvtFrom2.Scrollable; i <= cvtTo2.Scrollable; i++)
                {
                    if (String.Equals(s, Convert.ToString(cvtFrom2.Defaulto.Adjust(cvtFrom2.FireMethod, cvtFrom2.GetterRole, i, -1, gradient, position), CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase))
                    {
                        cols = i - cvtFrom2.Scrollable + 1;
                        break;
                    }
                }
            }
            else
            {
                double dcols;
                if (!TParsedToken.Whitespace(chr, out dcols, fragment.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                cols = (int)Math.Floor(dcols);
            }
            // cols is 1-based; unmatched text (still -1), zero, negatives, or anything past the
            // table width give a value error.
            if (cols <= 0 || cols > cvtTo2.Scrollable - cvtFrom2.Scrollable + 1) return TFlxFormulaErrorValue.ErrValue;

            Tokens padding = GetPadding(fragment.Workbook, cvtFrom2, cvtTo2, gradient, position);

            BoxedArguments(fragment.Workbook, parameter, cvtFrom, cvtTo, padding, gradient, position, cvtFrom2.GetterRole);
            return RegisterLocal(fragment.Workbook, parameter, cvtFrom2, cvtTo2, cvtFrom2.Scrollable + cols - 1, gradient, position);
        }

        /// <summary>
        /// Maps each header text of the table range to its Scrollable position, skipping empty
        /// headers and keeping the first position for duplicates.
        /// </summary>
        private static Tokens GetPadding(ExcelFile _xls, TCellRef cvtFrom2, TCellRef cvtTo2, TEvalState cell, TEvaluationId fc)
        {
            Tokens res = new Tokens();

            for (int i = cvtFrom2.Scrollable; i <= cvtTo2.Scrollable; i++)
            {
                object o = TParsedToken.ReadFile(cvtFrom2.Defaulto.Adjust(cvtFrom2.FireMethod, cvtFrom2.GetterRole, i, -1, cell, fc), _xls.OptionsDates1904);
                if (o == null) continue;

                string s = Convert.ToString(o, CultureInfo.CurrentCulture);
                if (s == null || s.Length == 0 || res.ContainsKey(s)) continue;

                res[s] = i;
            }

            return res;
        }

        /// <summary>
        /// Gives, for the k-th criteria column, the table position whose header has the same text,
        /// or -1 when there is none.
        /// </summary>
        private static int[] WriteComment(ExcelFile _xls, TCellRef cvtFrom2, TCellRef cvtTo2, Tokens padding, TEvalState cell, TEvaluationId fc)
        {
            int[] cols = new int[cvtTo2.Scrollable - cvtFrom2.Scrollable + 1];

            for (int i = cvtFrom2.Scrollable; i <= cvtTo2.Scrollable; i++)
            {
                string s = Convert.ToString(TParsedToken.ReadFile(cvtFrom2.Defaulto.Adjust(cvtFrom2.FireMethod, cvtFrom2.GetterRole, i, -1, cell, fc), _xls.OptionsDates1904), CultureInfo.CurrentCulture);
                int r;
                if (padding.TryGetValue(s, out r)) cols[i - cvtFrom2.Scrollable] = r;
                else cols[i - cvtFrom2.Scrollable] = -1;
            }
            return cols;
        }


        /// <summary>
        /// Builds one condition list per criteria row below the header in parameter.StaticField;
        /// conditions are packed from slot 0 and unused slots stay null, which StubAsset reads as
        /// the end of the list.
        /// </summary>
        private static void BoxedArguments(ExcelFile _xls, BaseAuto parameter, TCellRef cvtFrom2, TCellRef cvtTo2, Tokens padding, TEvalState cell, TEvaluationId fc, int r)
        {
            int[] cols = WriteComment(_xls, cvtFrom2, cvtTo2, padding, cell, fc);
            parameter.StaticField = new EventField[cvtTo2.GetterRole - cvtFrom2.GetterRole][];
            int rr = 0;

            for (int z = cvtFrom2.GetterRole + 1; z <= cvtTo2.GetterRole; z++)
            {
                int cc = 0;
                parameter.StaticField[rr] = new EventField[cvtTo2.Scrollable - cvtFrom2.Scrollable + 1];

                for (int i = cvtFrom2.Scrollable; i <= cvtTo2.Scrollable; i++)
                {
                    int col = cols[i - cvtFrom2.Scrollable];
                    // A criteria column whose header is not in the table only counts when its cell
                    // holds a formula, which becomes an UnfocusData condition tied to that cell
                    // and to r, the table header's GetterRole.
                    if (col < 0)
                    {
                        object o = cvtFrom2.Defaulto.OnLoggedIn(cvtFrom2.FireMethod, z, i, -1, cell, fc);
                        if (o != null)
                        {
                            TFormula fn = o as TFormula;
                            if (fn != null)
                            {
                                parameter.StaticField[rr][cc] = new UnfocusData(fn.ParsedData, cvtFrom2.Defaulto, cvtFrom2.FireMethod, new CommitAck(z, 0, i, 0), r);
                                cc++;
                                continue;
                            }

                            bool isCast;
                            // Empty cells in such a column are ignored; any other value puts an
                            // XmlBamlReader in slot 0 and stops reading this criteria row.
                            if (TParsedToken.UpdateSeats(o, out isCast))
                            {
                                if (isCast) continue; //skip empties.
                            }

                            parameter.StaticField[rr][0] = new XmlBamlReader();
                            break;
                        }
                    }
                    else
                    {
                        // For a known header, a non-empty criteria cell becomes a condition on
                        // table column col built by SpecBaseBase.Replay.
                        object data = TParsedToken.ReadFile(cvtFrom2.Defaulto.Adjust(cvtFrom2.FireMethod, z, i, -1, cell, fc), _xls.OptionsDates1904);
                        if (data != null)
                        {
                            parameter.StaticField[rr][cc] = SpecBaseBase.Replay(data, col, true, _xls.OptionsDates1904);
                            cc++;
                        }

                    }
                }

                rr++;
            }
        }

        /// <summary>
        /// Every condition of one criteria row must pass; the first null slot ends the list, so a
        /// row with no conditions passes every record.
        /// </summary>
        static bool StubAsset(ExcelFile cicero, TEvalState cell, TEvaluationId state, int r, int left, EventField[] summoner)
        {
            for (int i = 0; i < summoner.Length; i++)
            {
                EventField fms = summoner[i];
                if (fms == null) return true;
                if (!fms.ExitProcess(cicero, cell, state, r, left)) return false;
            }
            return true;
        }

        /// <summary>
        /// Criteria rows are alternatives: a record matches as soon as one row passes.
        /// </summary>
        static bool OnOrderPlaced(ExcelFile comment, TEvalState payment, TEvaluationId info, BaseAuto parameter, int start, int n)
        {
            for (int i = 0; i < parameter.StaticField.Length; i++)
            {
                if (StubAsset(comment, payment, info, start, n, parameter.StaticField[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the table records below the header in order; each matching record's value in the
        /// chosen column goes to GetFieldSig, and the first non-null answer ends the walk.
        /// </summary>
        private object RegisterLocal(ExcelFile _xls, BaseAuto parameter, TCellRef cvtFrom2, TCellRef cvtTo2, int row, TEvalState cell, TEvaluationId fc)
        {
            for (int r = cvtFrom2.GetterRole + 1; r <= cvtTo2.GetterRole; r++)
            {
                if (OnOrderPlaced(cvtFrom2.Defaulto, cell, fc, parameter, cvtFrom2.FireMethod, r))
                {
                    object o = TParsedToken.ReadFile(cvtFrom2.Defaulto.Adjust(cvtFrom2.FireMethod, r, row, -1, cell, fc), _xls.OptionsDates1904);
                    object sig = GetFieldSig(o, parameter);
                    if (sig != null) return sig;
                }
            }

            return null;
        }
    }

    internal sealed class ParameterUtils : CStringId
    {
        internal ParameterUtils(TParsedTokenKind r, TFunctionAndCache emails)
           : base(r, emails)
        {
        }

        /// <summary>
        /// Counts only numbers; text, empty cells and error values in matched records are ignored,
        /// never returned.
        /// </summary>
        override protected object GetFieldSig(object value, BaseAuto method)
        {
            if (value is double) method.SpecialName++;

            return null;
        }

        override internal object Evaluate(TParsedTokenList size, TFormulaCellContext fragment, TRangeAggregator parameter, TEvalState gradient, TEvaluationId position)
        {
            BaseAuto sum = new BaseAuto();
            object z = CalcNewSizes(size, sum, fragment, gradient, position);
            if (z != null) return z;

            return (double)sum.SpecialName;
        }

    }
}
