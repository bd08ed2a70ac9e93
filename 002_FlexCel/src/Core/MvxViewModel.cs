/*
 * Implements formula functions that pair up the cells of several array or range arguments, combine
 * each pair through two overridable formulas, and sum the results. Evaluate calls SetOffset, which
 * calls Process32First; that reads each argument and hands arrays to IsAltGr and cell ranges to
 * FreeResult. The first argument allocates the value grid and seeds it through DependsOnIis, and
 * each later argument folds in through SetError. A flag grid shared across all arguments marks
 * positions where any argument was not a number, and those positions are left out of the sum.
 */
using System;

namespace FlexCel.Core;

internal abstract class MvxViewModel : TFunctionToken
{
    /// <summary>
    /// When true, a later argument only needs the same cell count as the first and is paired in
    /// row-major order; when false, its rows and columns must match exactly.
    /// </summary>
    private readonly bool LogsEnv;

    internal MvxViewModel(int readOnly, TParsedTokenKind scm, TFunctionAndCache authServer, bool logsEnv)
        : base(readOnly, scm, authServer)
    {
        LogsEnv = logsEnv;
    }

    /// <summary>
    /// Folds one array argument into m and returns an error value to stop evaluation, or null on
    /// success. A non-numeric entry sets its flag in c instead of changing m.
    /// </summary>
    private object IsAltGr(ref double[,] m, ref double[,] xValuesL, ref bool[,] c, object[,] v1Values, bool xIsValues, bool warningsOnStreams)
    {
        if (m == null)
        {
            m = new double[v1Values.GetLength(0), v1Values.GetLength(1)];
            // With xIsValues the seed goes into xValuesL, and m keeps its default zeros.
            if (xIsValues)
                xValuesL = new double[v1Values.GetLength(0), v1Values.GetLength(1)];
            c = new bool[v1Values.GetLength(0), v1Values.GetLength(1)];

            for (var i = 0; i < m.GetLength(0); i++)
            {
                for (var j = 0; j < m.GetLength(1); j++)
                {
                    var ov = TParsedToken.ReadFile(v1Values[i, j], warningsOnStreams);
                    if (ov is TFlxFormulaErrorValue) return ov;

                    if (ov is double)
                    {
                        if (xIsValues)
                            xValuesL[i, j] = DependsOnIis((double)ov);
                        else
                            m[i, j] = DependsOnIis((double)ov);
                    }
                    else
                    {
                        c[i, j] = true;
                    }
                }
            }
        }
        else
        {
            if (LogsEnv)
            {
                // A count mismatch gives #N/A here, while a shape mismatch in the strict branch
                // gives #VALUE!.
                if (m.GetLength(0) * m.GetLength(1) != v1Values.GetLength(0) * v1Values.GetLength(1))
                    return TFlxFormulaErrorValue.ErrNA;
            }
            else
            {
                if (m.GetLength(0) != v1Values.GetLength(0) ||
                    m.GetLength(1) != v1Values.GetLength(1))
                    return TFlxFormulaErrorValue.ErrValue;
            }

            // row and col walk v1Values row-major, apart from i and j, so a 2x3 grid paired with a
            // 3x2 array matches m[0,2] with v1Values[1,0].
            var row = 0;
            var col = 0;
            var m1 = v1Values.GetLength(1) - 1;
            for (var i = 0; i < m.GetLength(0); i++)
            {
                for (var j = 0; j < m.GetLength(1); j++)
                {
                    var ov = TParsedToken.ReadFile(v1Values[row, col], warningsOnStreams);
                    if (ov is TFlxFormulaErrorValue) return ov;

                    if (ov is double)
                    {
                        m[i, j] = SetError(m[i, j], (double)ov);
                    }
                    else
                    {
                        c[i, j] = true;
                        // The flag set above already keeps this cell out of the final sum.
                        m[i, j] = 0;
                    }

                    if (col < m1)
                    {
                        col++;
                    }
                    else
                    {
                        col = 0;
                        row++;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Does what IsAltGr does for a reference argument. Both corner cells must share Defaulto and
    /// FireMethod, or the result is #REF!, and each cell is read through r11.Defaulto.Adjust.
    /// </summary>
    private object FreeResult(ExcelFile xls, ref double[,] cpOV, ref double[,] xValuesL, ref bool[,] cp, ParserService vv, TEvalState zn, TEvaluationId xg, bool xIsValues)
    {
        // Anything but exactly one entry, or a first entry with other than one or two cell
        // references, gives #VALUE!.
        if (vv.PaddingLeft != 1) return TFlxFormulaErrorValue.ErrValue;
        if (vv[0].Length is < 1 or > 2) return TFlxFormulaErrorValue.ErrValue;

        var r11 = vv[0][0];
        var r22 = r11;
        // A single reference is used as both corners, which makes a 1x1 grid.
        if (vv[0].Length > 1) r22 = vv[0][1];

        if (r11 == null || r22 == null) return TFlxFormulaErrorValue.ErrNA;
        if ((object)r11.Defaulto != r22.Defaulto || r11.FireMethod != r22.FireMethod) return TFlxFormulaErrorValue.ErrRef;
        TParsedToken.TestVerbose(ref r11, ref r22);

        // GetterRole serves as the row and Scrollable as the column, and the corners may come in
        // either order: rows 5 and 3 with columns 2 and 1 give a 3x2 grid starting at row 3,
        // column 1.
        var mr1 = Math.Min(r11.GetterRole, r22.GetterRole);
        var mc1 = Math.Min(r11.Scrollable, r22.Scrollable);
        var mc2 = Math.Max(r11.Scrollable, r22.Scrollable);
            
        if (cpOV == null)
        {
            cpOV = new double[Math.Abs(r11.GetterRole - r22.GetterRole) + 1, Math.Abs(r11.Scrollable - r22.Scrollable) + 1];
            if (xIsValues)
                xValuesL = new double[Math.Abs(r11.GetterRole - r22.GetterRole) + 1, Math.Abs(r11.Scrollable - r22.Scrollable) + 1];

            cp = new bool[Math.Abs(r11.GetterRole - r22.GetterRole) + 1, Math.Abs(r11.Scrollable - r22.Scrollable) + 1];

            for (var row = 0; row < cpOV.GetLength(0); row++)
            {
                for (var col = 0; col < cpOV.GetLength(1); col++)
                {
                    var ov = TParsedToken.ReadFile(r11.Defaulto.Adjust(r11.FireMethod, row + mr1,
                            col + mc1, -1, zn, xg),
                        xls.OptionsDates1904);
                    if (ov is TFlxFormulaErrorValue) return ov;

                    if (ov is double)
                    {
                        if (xIsValues)
                            xValuesL[row, col] = DependsOnIis((double)ov);
                        else
                            cpOV[row, col] = DependsOnIis((double)ov);
                    }
                    else
                    {
                        cp[row, col] = true;
                    }
                }
            }
        }
        else
        {
            if (LogsEnv)
            {
                if (cpOV.GetLength(0) * cpOV.GetLength(1) != (Math.Abs(r11.GetterRole - r22.GetterRole) + 1) *
                    (Math.Abs(r11.Scrollable - r22.Scrollable) + 1))
                    return TFlxFormulaErrorValue.ErrNA;
            }
            else
            {
                if (cpOV.GetLength(0) != Math.Abs(r11.GetterRole - r22.GetterRole) + 1 ||
                    cpOV.GetLength(1) != Math.Abs(r11.Scrollable - r22.Scrollable) + 1)
                    return TFlxFormulaErrorValue.ErrValue;
            }

            // Walks the range row-major from its top-left corner, wrapping col back to mc1 after
            // mc2. With LogsEnv this lets a 1x6 range pair with a 2x3 grid.
            var row = mr1;
            var col = mc1;
            for (var i = 0; i < cpOV.GetLength(0); i++)
            {
                for (var j = 0; j < cpOV.GetLength(1); j++)
                {
                    var ov = TParsedToken.ReadFile(r11.Defaulto.Adjust(r11.FireMethod, row,
                            col, -1, zn, xg),
                        xls.OptionsDates1904);
                    if (ov is TFlxFormulaErrorValue) return ov;

                    if (ov is double)
                    {
                        cpOV[i, j] = SetError(cpOV[i, j], (double)ov);
                    }
                    else
                    {
                        cp[i, j] = true;
                        // The flag set above already keeps this cell out of the final sum.
                        cpOV[i, j] = 0;
                    }

                    if (col < mc2)
                    {
                        col++;
                    }
                    else
                    {
                        col = mc1;
                        row++;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Sums every grid entry whose flag is still clear. An error met while reading the arguments is
    /// returned unchanged.
    /// </summary>
    internal override object Evaluate(TParsedTokenList scj, TFormulaCellContext mg, TRangeAggregator gi, TEvalState oc, TEvaluationId ogm)
    {
        double[,] vLeftCopy = null;
        bool[,] cpError = null;

        // The counter on mg is raised for the whole evaluation and lowered in finally, so neither
        // an exception nor an early return leaves it raised.
        mg.WwwForm++;
        try
        {
            var xy = SetOffset(scj, mg, oc, ogm, ref cpError, ref vLeftCopy);
            if (xy != null) return xy;
            double sum = 0;
            for (var ii = 0; ii < vLeftCopy.GetLength(0); ii++)
            {
                for (var jj = 0; jj < vLeftCopy.GetLength(1); jj++)
                {
                    if (!cpError[ii, jj]) sum += vLeftCopy[ii, jj];
                }
            }
            return sum;
        }
        finally
        {
            mg.WwwForm--;
        }
    }

    /// <summary>
    /// Turns a value from the first argument into its starting grid entry.
    /// </summary>
    protected abstract double DependsOnIis(double v);

    /// <summary>
    /// Combines the running entry x with the matching value v from a later argument.
    /// </summary>
    protected abstract double SetError(double x, double v);

    /// <summary>
    /// Used when only the combined grid is needed; passing false makes the first argument seed
    /// vLeftCopy itself.
    /// </summary>
    protected object SetOffset(TParsedTokenList scj, TFormulaCellContext mg, TEvalState oc, TEvaluationId ogm, ref bool[,] cpError, ref double[,] vLeftCopy)
    {
        double[,] fromyy = null;
        return Process32First(scj, mg, oc, ogm, ref cpError, ref vLeftCopy, ref fromyy, false);
    }

    /// <summary>
    /// Reads FArgCount arguments in turn. A value that comes back as an array goes to IsAltGr, and
    /// otherwise the reference in src goes to FreeResult. Array values use mg.Dates1904, while
    /// range cells use the workbook's OptionsDates1904.
    /// </summary>
    protected object Process32First(TParsedTokenList scj, TFormulaCellContext mg, TEvalState oc, TEvaluationId ogm, ref bool[,] cpError, ref double[,] vLeftCopy, ref double[,] xValues, bool isCorrelarrayedevalue)
    {
        for (var jm = 0; jm < FArgCount; jm++)
        {
            ParserService src;
            object[,] attrs;
            var err = TParsedToken.WarnFormat(scj, mg, oc, ogm, out src, out attrs, TFlxFormulaErrorValue.ErrRef, true, true, true);
            // Any result other than the value cast from byte.MaxValue is an error from reading the
            // argument and is returned as is.
            if (err != (TFlxFormulaErrorValue)(byte.MaxValue)) return err;
            if (attrs != null)
            {
                var rs = IsAltGr(ref vLeftCopy, ref xValues, ref cpError, attrs, isCorrelarrayedevalue, mg.Dates1904);
                if (rs != null) return rs;
            }
            else
            {
                var rs = FreeResult(mg.Workbook, ref vLeftCopy, ref xValues, ref cpError, src, oc, ogm, isCorrelarrayedevalue);
                if (rs != null) return rs;
            }
        }
        // If no argument allocated the grid, as happens with zero arguments, the result is #N/A.
        if (vLeftCopy == null) return TFlxFormulaErrorValue.ErrNA;

        return null;
    }
}
