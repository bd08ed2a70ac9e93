/*
 * Implements formula functions that take references or arrays and return a single value, a
 * narrowed reference, or a new two-dimensional array. Each class reads its arguments from the
 * TParsedTokenList one at a time through EvaluateNext, SetFontFamily or GetStackValue, and the
 * order of those reads decides which argument each value belongs to. A reference argument arrives
 * as a TCellRef pair (cr1, cr2) and an array argument as object[,]. Cell values are read through
 * Defaulto.Adjust, and array slots that have no source value are filled with ErrNA or a
 * caller-given value. The abstract bases ServiceAdded, OperationBase and GridFileInfo run the
 * shared flow, and the sealed subclasses only allocate the output and place each item in it.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Core
{
    /// <summary>
    /// Resolves a one-cell or one-line reference to a single cell. If the range is a line, it picks
    /// the cell whose position matches the formula cell's own row (ctx.Emails) or column
    /// (ctx.TestRead).
    /// </summary>
    internal class SCM_ACCESS : TFunctionToken
    {
        internal SCM_ACCESS(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustMatch): 
            base(minArgs, maxArgs, parameterCountMustMatch)
        {
        }

        /// <summary>
        /// Returns the cell's value. A one-cell reference yields that cell. A range with a single
        /// Scrollable value yields the cell at row ctx.Emails + 1, and a range with a single
        /// GetterRole value yields the cell at ctx.TestRead + 1. An array yields its top-left
        /// element, and anything else gives ErrRef.
        /// </summary>
        internal override object PrimitiveType(TParsedTokenList opt, TFormulaCellContext ctx, TRangeAggregator formulaHost,
            TEvalState data, TEvaluationId oo)
        {
            TCellRef cr1;
            TCellRef cr2;
            object[,] ret;

            // Any error from reading the argument is returned as is, and evaluation stops there.
            TFlxFormulaErrorValue cre = TParsedToken.SetFontFamily(opt, ctx, data, oo, out cr1, out cr2, out ret, TFlxFormulaErrorValue.ErrValue, true);
            if (cre != TFlxFormulaErrorValue.ok) return cre;

            if (cr1 != null)
            {
                // Case 1 : reference:
                if (cr1.Defaulto != cr2.Defaulto || cr1.FireMethod != cr2.FireMethod )
                    return TFlxFormulaErrorValue.ErrRef; //different sheets or workbooks are not allwed.

                // Same Scrollable on both ends: the range is a line along GetterRole.
                if (cr1.Scrollable == cr2.Scrollable)
                {
                    // Both ends are the same cell, so no position lookup is needed.
                    if (cr1.GetterRole == cr2.GetterRole)
                    {
                        return cr1.Defaulto.Adjust(cr1.FireMethod, cr1.GetterRole, cr1.Scrollable, -1, data, oo);
                    }

                    // ctx.Emails is shifted by one before it is compared with GetterRole. For
                    // example, with GetterRole 3..7 and ctx.Emails = 4, newRow is 5 and falls
                    // inside the range. With ctx.Emails = 9, newRow is 10 and the result is
                    // ErrValue. The checked block throws OverflowException at int.MaxValue.
                    int newRow = checked(ctx.Emails + 1);
                    if (newRow < cr1.GetterRole || newRow > cr2.GetterRole) return TFlxFormulaErrorValue.ErrValue;
                    return cr1.Defaulto.Adjust(cr1.FireMethod, newRow, cr1.Scrollable, -1, data, oo);                
                }
                else
                {
                    // Scrollable differs, so the range is used only if it is a single line along
                    // Scrollable.
                    if (cr1.GetterRole == cr2.GetterRole)
                    {
                        // Same rule as the row case, but it uses ctx.TestRead + 1 and the
                        // Scrollable bounds.
                        int newCol = checked(ctx.TestRead + 1);
                        if (newCol < cr1.Scrollable || newCol > cr2.Scrollable) return TFlxFormulaErrorValue.ErrValue;
                        return cr1.Defaulto.Adjust(cr1.FireMethod, cr1.GetterRole, newCol, -1, data, oo);                
                    }
                    // Both dimensions span more than one cell, so there is no single cell to
                    // choose.
                    return TFlxFormulaErrorValue.ErrValue;                
                }
            }
            else if (ret != null && ret.GetLength(0) >0 && ret.GetLength(1)>0 )
            {
                //Case 2 : An array			
                return ret[0,0];
            }
            // Reached when the argument is neither a reference nor a non-empty array.
            return TFlxFormulaErrorValue.ErrRef;
        }

        /// <summary>
        /// Mirrors PrimitiveType but returns a TCellRef to the chosen cell instead of its value.
        /// Arrays are not accepted here and give ErrRef.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList opt, TFormulaCellContext ctx, TEvalState data, TEvaluationId oo)
        {
            TCellRef cr1;
            TCellRef cr2;
            object[,] ret;

            TFlxFormulaErrorValue cre = TParsedToken.SetFontFamily(opt, ctx, data, oo, out cr1, out cr2, out ret, TFlxFormulaErrorValue.ErrValue, true);
            if (cre != TFlxFormulaErrorValue.ok) return cre;

            if (cr1 != null)
            {
                if (cr1.Defaulto != cr2.Defaulto || cr1.FireMethod != cr2.FireMethod )
                    return TFlxFormulaErrorValue.ErrRef; //different sheets or workbooks are not allwed.

                if (cr1.Scrollable == cr2.Scrollable)
                {
                    if (cr1.GetterRole == cr2.GetterRole)
                    {
                        // data.MediaTypeKey is set in the single-cell branch and the
                        // Scrollable-line branch only. The GetterRole-line branch below returns
                        // its new TCellRef without setting it.
                        data.MediaTypeKey = true;
                        return cr1;
                    }

                    // Same bounds check as PrimitiveType. Out of range gives ErrValue.
                    int newRow = checked(ctx.Emails + 1);
                    if (newRow < cr1.GetterRole || newRow > cr2.GetterRole) return TFlxFormulaErrorValue.ErrValue;
                    return new TCellRef(cr1.Defaulto, cr1.FireMethod, newRow, cr1.Scrollable);
                }
                else
                {
                    if (cr1.GetterRole == cr2.GetterRole)
                    {
                        int newCol = checked(ctx.TestRead + 1);
                        if (newCol < cr1.Scrollable || newCol > cr2.Scrollable) return TFlxFormulaErrorValue.ErrValue;
                        data.MediaTypeKey = true;
                        return new TCellRef(cr1.Defaulto, cr1.FireMethod, cr1.GetterRole, newCol);
                    }
                    // A two-dimensional range has no single cell to return.
                    return TFlxFormulaErrorValue.ErrValue;
                }
            }
            // Non-reference arguments, including arrays, end here.
            return TFlxFormulaErrorValue.ErrRef;
        }
    }


    /// <summary>
    /// Stacks all arguments on top of one another into one array. The result's height is the sum of
    /// the argument heights and its width is the widest argument, and narrower rows are padded with
    /// ErrNA.
    /// </summary>
    internal class InstanceOption : TFunctionToken
    {
        internal InstanceOption(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustMatch): 
            base(minArgs, maxArgs, parameterCountMustMatch)
        {
        }

        /// <summary>
        /// Works in two passes. The first pass reads every argument and sums the sizes. The second
        /// pass allocates finalArg and copies into it, walking the collected arguments from the
        /// last index down to 0.
        /// </summary>
        internal override object PrimitiveType(TParsedTokenList sheet, TFormulaCellContext ctx, TRangeAggregator formulaHost,
            TEvalState data, TEvaluationId oc)
        {
            // The three arrays are indexed by read order. For each i, either crArg1[i]/crArg2[i]
            // (reference) or args[i] (array) is set.
            object[][,] args = new object[Selector][,];
            TCellRef[] crArg1 = new TCellRef[Selector];
            TCellRef[] crArg2 = new TCellRef[Selector];

            int resultWidth = 0;
            int resultHeight = 0;

            for (int i = 0; i < Selector; i++)
            {
                // Reads each argument with GetStackValue. A missing or invalid argument defaults
                // to ErrRef, and any error aborts the whole stack.
                TFlxFormulaErrorValue res = TParsedToken.GetStackValue(sheet, ctx, data, oc, out crArg1[i], out crArg2[i], out args[i], TFlxFormulaErrorValue.ErrRef, true, true, false);
                if (res != TFlxFormulaErrorValue.ok) return res;

                if (crArg1[i] != null)
                {
                    // Both ends must share Defaulto. FireMethod may differ, which makes the
                    // reference span several sheets.
                    if (crArg1[i].Defaulto != crArg2[i].Defaulto) return TFlxFormulaErrorValue.ErrRef;

                    // Width is the Scrollable span. Abs lets either end of the range be the
                    // smaller one.
                    int cx = System.Math.Abs(crArg1[i].Scrollable - crArg2[i].Scrollable) + 1;
                    if (cx > resultWidth) resultWidth = cx;

                    int cy = System.Math.Abs(crArg1[i].GetterRole - crArg2[i].GetterRole) + 1;
                    // A multi-sheet reference adds its GetterRole span once per sheet. For
                    // example, 4 cells over FireMethod 2..4 contributes 12 to the height.
                    if (crArg1[i].FireMethod != crArg2[i].FireMethod) cy = checked (cy * (System.Math.Abs(crArg1[i].FireMethod - crArg2[i].FireMethod) + 1));

                    resultHeight = checked(resultHeight + cy);
                }
                else if (args[i] != null)
                {
                    // A 1x1 array holding a BarCommand is rejected with ErrValue instead of being
                    // stacked.
                    if (args[i].GetLength(0) == 1 && args[i].GetLength(1) == 1 && args[i][0, 0] is BarCommand)
                        return TFlxFormulaErrorValue.ErrValue;

                    // Each array adds its first dimension to the height, and the widest second
                    // dimension becomes the result width.
                    resultHeight = checked(resultHeight + args[i].GetLength(0));

                    if (args[i].GetLength(1) > resultWidth) resultWidth = args[i].GetLength(1);
                }
                else return TFlxFormulaErrorValue.ErrValue;
            }

            // Reached if every piece had zero extent. An empty result is reported as ErrNA.
            if (resultWidth <= 0 || resultHeight <= 0) return TFlxFormulaErrorValue.ErrNA;

            // Example: a 2x3 array plus a 1x2 array gives a 3x3 result, and the last slot of the
            // 1x2 array's row is ErrNA.
            object[,] finalArg = new object[resultHeight, resultWidth];

            int finalArgPos = 0;
            // finalArgPos is the next free index in the first dimension. It advances by each
            // piece's height, so the pieces never overlap.
            for (int i = checked(Selector - 1); i >= 0; i--)
            {
                if (args[i] != null)
                {
                    for (int k = 0; k < args[i].GetLength(0); k++)
                    {
                        for (int j = 0; j < args[i].GetLength(1); j++)
                        {
                            finalArg[checked(finalArgPos + k), j] = args[i][k, j];
                        }
                        // Pads the rest of each row, from the piece's own width to resultWidth,
                        // with ErrNA.
                        for (int j = args[i].GetLength(1); j < resultWidth; j++)
                        {
                            finalArg[checked(finalArgPos + k), j] = TFlxFormulaErrorValue.ErrNA;
                        }
                    }

                    finalArgPos = checked(finalArgPos + args[i].GetLength(0));
                }
                else if (crArg1[i] != null)
                {
                    // Sheets are walked in ascending FireMethod order, whichever end holds the
                    // smaller value.
                    int currSheet1 = System.Math.Min(crArg1[i].FireMethod, crArg2[i].FireMethod);
                    int currSheet2 = System.Math.Max(crArg1[i].FireMethod, crArg2[i].FireMethod);

                    for (int currSheet = currSheet1; currSheet <= currSheet2; currSheet = checked(currSheet + 1))
                    {
                        int startRow = System.Math.Min(crArg1[i].Scrollable, crArg2[i].Scrollable);
                        int endRow = System.Math.Max(crArg1[i].Scrollable, crArg2[i].Scrollable);

                        int startCol = System.Math.Min(crArg1[i].GetterRole, crArg2[i].GetterRole);
                        int endCol = System.Math.Max(crArg1[i].GetterRole, crArg2[i].GetterRole);

                        // The first index follows the GetterRole offset and the second follows the
                        // Scrollable offset. This matches how cx and cy were sized in the first
                        // pass.
                        for (int col = startCol; col <= endCol; col = checked(col + 1))
                        {
                            for (int row = startRow; row <= endRow; row = checked(row + 1))
                            {
                                finalArg[checked(finalArgPos + col - startCol), checked(row - startRow)] = crArg1[i].Defaulto.Adjust(currSheet, col, row, -1, data, oc);
                            }
                            // Pads from the Scrollable span up to resultWidth with ErrNA.
                            for (int j = checked(endRow - startRow + 1); j < resultWidth; j++)
                            {
                                finalArg[checked(finalArgPos + checked(col - startCol)), j] = TFlxFormulaErrorValue.ErrNA;
                            }
                        }

                        // Each sheet's block is placed directly under the previous sheet's block.
                        finalArgPos = checked(finalArgPos + checked(endCol - startCol + 1));

                    }
                }
            }

            return finalArg;
        }
    }

    /// <summary>
    /// Allocates the output as a single row, so ServiceAdded's items are laid out side by side.
    /// ParseImpl and SetSchema must agree on this one-row shape.
    /// </summary>
    internal sealed class ArgReader : ServiceAdded
    {
        internal ArgReader(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustMatch):
            base(minArgs, maxArgs, parameterCountMustMatch)
        {
        }

        /// <summary>
        /// width becomes the second dimension, so the result is 1 x width.
        /// </summary>
        protected override object[,] ParseImpl(int width)
        {
            return new object[1, width];
        }

        /// <summary>
        /// Writes the value at column pos of row 0. pos must be below the width given to ParseImpl.
        /// </summary>
        protected override void SetSchema(object[,] args, int pos, object value)
        {
            args[0, pos] = value;
        }
    }
    /// <summary>
    /// Column counterpart of ArgReader: the same ServiceAdded hooks, but items are stacked as
    /// height x 1.
    /// </summary>
    internal sealed class Keystore : ServiceAdded
    {
        internal Keystore(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustBeEven):
            base(minArgs, maxArgs, parameterCountMustBeEven)
        {
        }

        /// <summary>
        /// height becomes the first dimension, so the result is height x 1.
        /// </summary>
        protected override object[,] ParseImpl(int height)
        {
            return new object[height, 1];
        }

        /// <summary>
        /// Writes the value at row pos of column 0.
        /// </summary>
        protected override void SetSchema(object[,] args, int pos, object value)
        {
            args[pos, 0] = value;
        }
    }

    /// <summary>
    /// Takes a block of rows and columns from the start or the end of a reference or array.
    /// GetLuisResult lets each subclass turn the user's counts into signed lengths: a positive
    /// length keeps leading cells and a negative one keeps trailing cells.
    /// </summary>
    internal abstract class IotHubMonitor : TFunctionToken
    {
        /// <summary>
        /// Receives a user count and the matching dimension size, and returns a signed length. A
        /// return of 0 is treated as ErrValue by the caller.
        /// </summary>
        protected abstract int GetLuisResult(int dx, int width);

        internal IotHubMonitor(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustBeAtLeast2) :
            base(minArgs, maxArgs, parameterCountMustBeAtLeast2)
        {
        }

        /// <summary>
        /// Reads the values in this order: the Scrollable count (only when Selector &gt; 2), the
        /// GetterRole count, then the source range. A BarCommand in place of a count leaves that
        /// count unused and the full dimension kept.
        /// </summary>
        internal override object PrimitiveType(TParsedTokenList sheet, TFormulaCellContext ctx, TRangeAggregator formulaHost,
            TEvalState data, TEvaluationId os)
        {
            bool arg0Async = false;
            int arg0Val = 0;

            bool arg1Async = false;
            int arg1Val = 0;

            // arg0Async is set only when the value was read and converted to an int by
            // SpecTestSub. A conversion failure returns SpecTestSub's error.
            if (Selector > 2)
            {
                object cur1 = sheet.EvaluateNext(ctx, data, os);
                if (cur1 is TFlxFormulaErrorValue) return cur1;
                if (!(cur1 is BarCommand))
                {
                    TFlxFormulaErrorValue res;
                    if (!TParsedToken.SpecTestSub(cur1, out arg0Val, out res)) return res;
                    arg0Async = true;
                }
            }


            // The GetterRole count is always read, but it may still be a BarCommand, meaning "keep
            // all".
            object arg1 = sheet.EvaluateNext(ctx, data, os);
            if (arg1 is TFlxFormulaErrorValue) return arg1;
            if (!(arg1 is BarCommand))
            {
                TFlxFormulaErrorValue res;
                if (!TParsedToken.SpecTestSub(arg1, out arg1Val, out res)) return res;
                arg1Async = true;
            }

            TCellRef cr1;
            TCellRef cr2;
            object[,] ret;

            // The source may be a reference or an array. IsInReplace2 then gives its height and
            // width, or an error object that is returned unchanged.
            TFlxFormulaErrorValue cre = TParsedToken.GetStackValue(sheet, ctx, data, os, out cr1, out cr2, out ret, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (cre != TFlxFormulaErrorValue.ok) return cre;

            int width;
            int height;
            object result;
            // A false return means the source has no usable shape, and result holds the value to
            // return.
            if (!TParsedToken.IsInReplace2(cr1, cr2, ret, out height, out width, out result)) return result;


            if (width <= 0 || height <= 0) return TFlxFormulaErrorValue.ErrValue;

            // Counts are converted only if the user supplied them, so an omitted count keeps the
            // whole dimension.
            if (arg0Async)
            {
                arg0Val = GetLuisResult(arg0Val, width);
                if (arg0Val == 0) return TFlxFormulaErrorValue.ErrValue;
            }

            if (arg1Async)
            {
                arg1Val = GetLuisResult(arg1Val, height);
                if (arg1Val == 0) return TFlxFormulaErrorValue.ErrValue;
            }

            // The size is the absolute length capped by the source size. For example, width 5 with
            // length -2 gives toWidth 2, and length 9 gives toWidth 5.
            int toWidth = arg0Async ? System.Math.Min(System.Math.Abs(arg0Val), width) : width;
            int toHeight = arg1Async ? System.Math.Min(System.Math.Abs(arg1Val), height) : height;
            //End common part.
            
            object[,] finalArg = new object[toHeight, toWidth];

            if (cr1 != null)
            {
                // A negative length anchors the block at the far end. For example, cr2.GetterRole
                // = 20 with toHeight 3 gives startRow 18, so rows 18..20 are taken.
                int startRow = arg1Val >= 0 ? cr1.GetterRole : checked(cr2.GetterRole - toHeight + 1);
                int startCol = arg0Val >= 0 ? cr1.Scrollable : checked(cr2.Scrollable - toWidth + 1);
                for (int k = 0; k < toHeight; k = checked(k + 1))
                {
                    for (int j = 0; j < toWidth; j = checked(j + 1))
                    {
                        object val = checked(cr1.Defaulto.Adjust(cr1.FireMethod, startRow + k, startCol + j, -1, data, os));
                        finalArg[k, j] = val;
                    }
                }
            }
            else
            {
                // The array path uses the same rule with zero-based indexes. For a 6-row array and
                // toHeight 2 taken from the end, startRow is 4.
                int startRow = arg1Val >= 0 ? 0 : checked(ret.GetLength(0) - toHeight);
                int startCol = arg0Val >= 0 ? 0 : checked(ret.GetLength(1) - toWidth);

                for (int row = 0; row < toHeight; row = checked(row + 1))
                {
                    for (int col = 0; col < toWidth; col = checked(col + 1))
                    {
                        object val = checked(ret[startRow + row, startCol + col]);
                        finalArg[row, col] = val;
                    }
                }
            }
            return finalArg;
        }
    }


    /// <summary>
    /// Uses the user's counts unchanged as signed lengths, so -2 keeps the last two and 3 keeps the
    /// first three. A count of 0 passes through as 0 and the caller reports it as ErrValue.
    /// </summary>
    internal sealed class StringHeap : IotHubMonitor
    {
        internal StringHeap(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustBeAtLeast2): 
            base(minArgs, maxArgs, parameterCountMustBeAtLeast2)
        {
        }

        /// <summary>
        /// Identity mapping. The caller still caps the result at width.
        /// </summary>
        protected override int GetLuisResult(int arg0Val, int width)
        {
            return arg0Val;
        }
    }

    /// <summary>
    /// Turns a count of items to skip into a signed length to keep. Skipping every item, or more,
    /// gives 0, which the caller reports as ErrValue.
    /// </summary>
    internal sealed class SectionSym : IotHubMonitor
    {
        internal SectionSym(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustBeAtLeast2):
            base(minArgs, maxArgs, parameterCountMustBeAtLeast2)
        {
        }

        /// <summary>
        /// Positive n skips n leading items and negative n skips |n| trailing items.
        /// </summary>
        protected override int GetLuisResult(int arg0Val, int width)
        {
            // For example, with width 5, n = 5 or n = -7 leaves nothing and returns 0.
            if (System.Math.Abs(arg0Val) >= width) return 0;
            // Width 5 with n = 2 gives -3, so the caller keeps the last 3 items.
            if (arg0Val > 0) return checked(arg0Val - width);
            // Width 5 with n = -2 gives 3, so the caller keeps the first 3 items.
            return checked(width + arg0Val);
        }

    }

    /// <summary>
    /// OperationBase hooks that copy one chosen line of a reference or array into row arg0Val/dy of
    /// the output. Positions are 1-based from the start, or negative to count from the end.
    /// </summary>
    internal sealed class TreeSet : OperationBase
    {
        internal TreeSet(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustBeAtLeast1) : 
            base(minArgs, maxArgs, parameterCountMustBeAtLeast1)
        {
        }

        /// <summary>
        /// Allocates rowOffset x colOffset. The first parameter is not used.
        /// </summary>
        protected override object[,] InvokeCancel(int optional, int colOffset, int rowOffset)
        {
            return new object[rowOffset, colOffset];
        }

        /// <summary>
        /// colOffset picks the line inside the GetterRole span. A value of zero, or one larger in
        /// size than the span, gives ErrValue before anything is written.
        /// </summary>
        protected override TFlxFormulaErrorValue OpenFile(int arg0Val, int colOffset, object[,] ret, TFormulaCellContext ctx, TEvaluationId os,
            TEvalState data, TCellRef cr1, TCellRef cr2)
        {
            //Check total offset
            if (colOffset == 0 || Math.Abs(colOffset) > 
                checked(cr2.GetterRole - cr1.GetterRole + 1))
                return TFlxFormulaErrorValue.ErrValue;

            // For example, with GetterRole 10..14, colOffset 2 gives yPos 11 and colOffset -1
            // gives 14.
            int yPos = colOffset > 0 ?
                    checked(cr1.GetterRole + colOffset - 1) :
                    checked(cr2.GetterRole + colOffset + 1); //Negative

            // Copies every Scrollable position of the chosen line into row arg0Val of ret. ret
            // must be at least as wide as the Scrollable span.
            for (int i = 0; i < checked(cr2.Scrollable - cr1.Scrollable + 1); i = checked(i + 1))
            {
                ret[arg0Val, i] = cr1.Defaulto.Adjust(cr1.FireMethod, yPos, checked(cr1.Scrollable + i), -1, data, os);
            }
            return TFlxFormulaErrorValue.ok;
        }

        /// <summary>
        /// Array version of OpenFile. rowOffset is checked against refArray's row count, and zero
        /// or too large gives ErrValue.
        /// </summary>
        protected override TFlxFormulaErrorValue RequestAsync(int dy, int rowOffset, object[,] ret, object[,] refArray)
        {
            //Check total offset
            if (rowOffset == 0 || Math.Abs(rowOffset) > refArray.GetLength(0)) return TFlxFormulaErrorValue.ErrValue;

            // 1-based from the top, or counted from the bottom when negative. With 4 rows,
            // rowOffset -1 gives row 3 and rowOffset 1 gives row 0.
            int row = rowOffset > 0 ?
                    checked(rowOffset - 1) :
                    checked(refArray.GetLength(0) + rowOffset); //Negative
            
            //Walk row.
            for (int i = 0; i < refArray.GetLength(1); i = checked(i + 1))
            {
                // The whole chosen row of refArray is copied into output row dy.
                ret[dy, i] = refArray[row, i];
            }
            return TFlxFormulaErrorValue.ok;
        }
    }
    /// <summary>
    /// Enlarges a reference or array to a requested size. The source goes in the top-left corner
    /// and every new cell gets a fill value, ErrNA unless a fourth value was supplied.
    /// </summary>
    internal sealed class ManyTypRef: TFunctionToken
    {
        internal ManyTypRef(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustBeAtLeast2): 
            base(minArgs, maxArgs, parameterCountMustBeAtLeast2)
        {
        }

        /// <summary>
        /// Reads the values in this order: the fill value (only when Selector &gt; 3), the
        /// Scrollable size (only when Selector &gt; 2), the GetterRole size, then the source. Each
        /// read consumes the next value from the list, so this order cannot change.
        /// </summary>
        internal override object PrimitiveType(TParsedTokenList sheet, TFormulaCellContext ctx, TRangeAggregator formulaHost,
            TEvalState data, TEvaluationId oc)
        {
            object colNAValue = TFlxFormulaErrorValue.ErrNA;
            // The fill value is taken as read, including error values. Those are later written
            // into the padding cells instead of being returned.
            if (Selector > 3) colNAValue = sheet.EvaluateNext(ctx, data, oc); 

            bool arg0Async = false;
            int arg0Val = 0;

            bool arg1Async = false;
            int arg1Val = 0;

            // Size arguments follow the same BarCommand rule as IotHubMonitor: a BarCommand leaves
            // the size at the source's extent.
            if (Selector > 2)
            {
                object cur1 = sheet.EvaluateNext(ctx, data, oc);
                if (cur1 is TFlxFormulaErrorValue) return cur1;
                if (!(cur1 is BarCommand))
                {
                    TFlxFormulaErrorValue res;
                    if (!TParsedToken.SpecTestSub(cur1, out arg0Val, out res)) return res;
                    arg0Async = true;
                }
            }


            object arg1 = sheet.EvaluateNext(ctx, data, oc);
            if (arg1 is TFlxFormulaErrorValue) return arg1;
            if (!(arg1 is BarCommand))
            {
                TFlxFormulaErrorValue res;
                if (!TParsedToken.SpecTestSub(arg1, out arg1Val, out res)) return res;
                arg1Async = true;
            }

            TCellRef cr1;
            TCellRef cr2;
            object[,] ret;

            TFlxFormulaErrorValue cre = TParsedToken.GetStackValue(sheet, ctx, data, oc, out cr1, out cr2, out ret, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (cre != TFlxFormulaErrorValue.ok) return cre;

            int height;
            int width;
            object result;

            // AcceptTypedRef gives the source height and width, or returns its error, with ErrRef
            // as the default.
            if (!TParsedToken.AcceptTypedRef(cr1, cr2, ret, out height, out width, out result, TFlxFormulaErrorValue.ErrRef)) return result;

            if (width <= 0 || height <= 0) return TFlxFormulaErrorValue.ErrValue;
            // An omitted size defaults to the source size, so that dimension is not padded.
            if (!arg0Async) arg0Val = width;
            if (!arg1Async) arg1Val = height;

            // Shrinking is not allowed. A requested size smaller than the source, including zero
            // or a negative size, gives ErrValue.
            if (width > arg0Val || height > arg1Val) return TFlxFormulaErrorValue.ErrValue;

            int toWidth = arg0Async ? arg0Val : width;
            int toHeight = arg1Async ? arg1Val : height;
            //End common part.

            object[,] finalArg = new object[toHeight, toWidth];

            // Example: a 2x2 source with GetterRole size 3 and the Scrollable size omitted gives a
            // 3x2 result whose last row is the fill value.
            if (cr1 != null)
            {
                int startRow = cr1.GetterRole;
                int startCol = cr1.Scrollable;
                for (int rr = 0; rr < toHeight; rr = checked(rr + 1))
                {
                    for (int cc = 0; cc < toWidth; cc = checked(cc + 1))
                    {
                        if (rr < height && cc < width)
                        {
                            object val = checked(cr1.Defaulto.Adjust(cr1.FireMethod, startRow + rr, startCol + cc, -1, data, oc));
                            finalArg[rr, cc] = val;
                        }
                        else
                        {
                            // Cells outside the source's height or width get the fill value.
                            finalArg[rr, cc] = colNAValue;
                        }
                    }
                }
            }
            else
            {
                // The array path copies by the same index rule, reading ret directly.
                for (int rr = 0; rr < toHeight; rr = checked(rr + 1))
                {
                    for (int cc = 0; cc < toWidth; cc = checked(cc + 1))
                    {
                        if (rr < height && cc < width)
                        {
                            object val = ret[rr, cc];
                            finalArg[rr, cc] = val;
                        }
                        else
                        {
                            finalArg[rr, cc] = colNAValue;
                        }
                    }
                }
            }

            return finalArg;
        }
    }

    /// <summary>
    /// GridFileInfo hooks that pass each column of the source separately and place each column's
    /// result into a single output row.
    /// </summary>
    internal sealed class LeafDimArray : GridFileInfo
    {
        internal LeafDimArray(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustBeAtLeast2):
            base(minArgs, maxArgs, parameterCountMustBeAtLeast2)
        {
        }

        /// <summary>
        /// The output is 1 x dy. The first parameter is not used.
        /// </summary>
        protected override object[,] TestCtor(int dx, int dy)
        {
            return new object[1, dy];
        }

         /// <summary>
         /// Extracts column dx as a height x 1 array, from the array when one is given or else from
         /// the reference.
         /// </summary>
         protected override object ArrayFor(TFormulaCellContext ctx, TEvalState data, TEvaluationId oc,
                    TCellRef cr1, TCellRef cr2, object[,] ret, int dx)
        {
            // Array path: copies the elements at [i, dx] for every i.
            if (ret != null)
            {
                //an array
                object[,] finalArg = new object[ret.GetLength(0), 1];
                for (int i = 0; i < ret.GetLength(0); i = checked (i + 1))
                {
                    finalArg[i, 0] = ret[i, dx];
                }
                return finalArg;
            }

            // Reference path: one slot per GetterRole from cr1 to cr2, with Scrollable fixed at
            // cr1.Scrollable + dx. This assumes cr1 holds the lower GetterRole.
            object[,] ret1 = new object[checked(cr2.GetterRole - cr1.GetterRole + 1), 1];
            for (int i = 0; i < ret1.GetLength(0); i = checked (i + 1))
            {
                object val = checked(cr1.Defaulto.Adjust(cr1.FireMethod, cr1.GetterRole + i, cr1.Scrollable + dx, -1, data, oc));
                ret1[i, 0] = val;
            }
            return ret1;
        }

        /// <summary>
        /// Puts column dy's result at [0, dy], side by side.
        /// </summary>
        protected override void VerifyFormat(object[,] arg, int dy, object val)
        {
            arg[0, dy] = val;
        }
    }

    /// <summary>
    /// Row counterpart of LeafDimArray: each row of the source is passed separately, and the
    /// results are stacked into one output column.
    /// </summary>
    internal sealed class DropPlace : GridFileInfo
    {
        internal DropPlace(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustBeAtLeast2):
            base(minArgs, maxArgs, parameterCountMustBeAtLeast2)
        {
        }

        /// <summary>
        /// The output is dy x 1.
        /// </summary>
        protected override object[,] TestCtor(int dy, int dx)
        {
            return new object[dy, 1];
        }

          /// <summary>
          /// Extracts row dy as a 1 x width array, from the array or else from the reference.
          /// </summary>
          protected override object ArrayFor(TFormulaCellContext ctx, TEvalState data, TEvaluationId oc,
                    TCellRef cr1, TCellRef cr2, object[,] ret, int dy)
        {
            if (ret != null)
            {
                //an array
                object[,] finalArg = new object[1, ret.GetLength(1)];
                for (int i = 0; i < ret.GetLength(1); i = checked (i + 1))
                {
                    finalArg[0, i] = ret[dy, i];
                }
                return finalArg;
            }

            // One slot per Scrollable from cr1 to cr2, with GetterRole fixed at cr1.GetterRole +
            // dy.
            object[,] ret1 = new object[1, checked(cr2.Scrollable - cr1.Scrollable + 1)];
            for (int i = 0; i < ret1.GetLength(1); i = checked (i + 1))
            {
                object val = checked(cr1.Defaulto.Adjust(cr1.FireMethod, cr1.GetterRole + dy, cr1.Scrollable + i, -1, data, oc));
                ret1[0, i] = val;
            }
            return ret1;
        }

        /// <summary>
        /// Puts row dy's result at [dy, 0].
        /// </summary>
        protected override void VerifyFormat(object[,] arg, int dy, object val)
        {
            arg[dy, 0] = val;
        }
    }

    /// <summary>
    /// Folds the source into one value. For each element in row-major order, it calls the
    /// CachedRequest with (running value, element) and keeps the result as the new running value.
    /// </summary>
    internal sealed class SurfaceDiff : TFunctionToken
    {
        internal SurfaceDiff(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustBeAtLeast2):
            base(minArgs, maxArgs, parameterCountMustBeAtLeast2)
        {
        }

        /// <summary>
        /// Reads the values in this order: the CachedRequest, the source range, then the initial
        /// running value. A first value that is not a CachedRequest gives ErrValue.
        /// </summary>
        internal override object PrimitiveType(TParsedTokenList sheet, TFormulaCellContext ctx, TRangeAggregator formulaHost,
            TEvalState data, TEvaluationId oc)
        {
            CachedRequest zv = sheet.EvaluateNext(ctx, data, oc) as CachedRequest;
            if (zv == null) return TFlxFormulaErrorValue.ErrValue;


            object[,] ret;
            TCellRef cr1;
            TCellRef cr2;

            TFlxFormulaErrorValue cre = TParsedToken.GetStackValue(sheet, ctx, data, oc, out cr1, out cr2, out ret, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (cre != TFlxFormulaErrorValue.ok) return cre;

            // The initial value is not checked for errors. An error value is passed as is to the
            // first call.
            object arg = sheet.EvaluateNext(ctx, data, oc);

            int height;
            int width;
            object result;
            // IsInReplace2 gives the source size. If it fails, its result is returned without
            // calling zv.
            if (!TParsedToken.IsInReplace2(cr1, cr2, ret, out height, out width, out result)) return result;

            for (int row = 0; row < height; row = checked(row + 1))
            {
                for (int col = 0; col < width; col = checked(col + 1))
                {
                    // A BarCommand initial value means "no seed": the first element becomes the
                    // running value and the call is skipped for that cell. For example, folding
                    // 1,2,3 starts from 1 and makes two calls.
                    if (arg is BarCommand && row == 0 && col == 0)
                    {
                        arg = IsUpperCase(data, oc, ret, cr1, cr2, row, col);
                    }
                    else
                    {
                        //We need the row and col to create the reference arguments, but we need to return a single value from Function class.
                        DtoSubObject[] dtoa = new DtoSubObject[2];
                        // Slot 0 holds the running value and slot 1 holds the current element,
                        // read through IsUpperCase by row and col.
                        dtoa[0] = new DtoSubObject(null, arg);
                        dtoa[1] = new DtoSubObject(null, IsUpperCase(data, oc, ret, cr1, cr2, row, col));

                        // NullSafeTrim is called before the call and GetSessionID in finally, so
                        // the closing call runs even when ToPercent throws.
                        data.VersionField.NullSafeTrim(dtoa);
                        try
                        {
                            // The call's result goes through BeforeInstall and replaces the
                            // running value for the next element.
                            arg = TParsedToken.BeforeInstall(zv.ToPercent(ctx, formulaHost, data, oc));
                        }
                        finally
                        {
                            data.VersionField.GetSessionID();
                        }
                    }
                }
            }

            // Returns only the last running value. An empty source returns the initial value
            // unchanged.
            return arg;
        }
    }

    /// <summary>
    /// Same fold as SurfaceDiff, but it keeps the running value after every element and returns
    /// them all in an array shaped like the source.
    /// </summary>
    internal sealed class PowerProfiles : TFunctionToken
    {
        internal PowerProfiles(int minArgs, TParsedTokenKind maxArgs, TFunctionAndCache parameterCountMustBeAtLeast2):
            base(minArgs, maxArgs, parameterCountMustBeAtLeast2)
        {
        }

        /// <summary>
        /// Reads the CachedRequest, the source and the initial value in the same order as
        /// SurfaceDiff, and gives ErrValue when the first value is not a CachedRequest.
        /// </summary>
        internal override object PrimitiveType(TParsedTokenList sheet, TFormulaCellContext ctx, TRangeAggregator formulaHost,
            TEvalState data, TEvaluationId oc)
        {
            CachedRequest zv = sheet.EvaluateNext(ctx, data, oc) as CachedRequest;
            if (zv == null) return TFlxFormulaErrorValue.ErrValue;

            object[,] ret;
            TCellRef cr1;
            TCellRef cr2;

            TFlxFormulaErrorValue cre = TParsedToken.GetStackValue(sheet, ctx, data, oc, out cr1, out cr2, out ret, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (cre != TFlxFormulaErrorValue.ok) return cre;

            object arg = sheet.EvaluateNext(ctx, data, oc);

            int height;
            int width;
            object result;
            if (!TParsedToken.IsInReplace2(cr1, cr2, ret, out height, out width, out result)) return result;

            // The output has the same height x width as the source, with one running value per
            // source cell.
            object[,] finalArg = new object[height, width];

            for (int row = 0; row < height; row = checked(row + 1))
            {
                for (int col = 0; col < width; col = checked(col + 1))
                {
                    // Without a seed, cell [0,0] gets the first element itself and no call is made
                    // for it.
                    if (arg is BarCommand && row == 0 && col == 0)
                    {
                        arg = IsUpperCase(data, oc, ret, cr1, cr2, row, col);
                    }
                    else
                    {
                        //We need the row and col to create the reference arguments, but we need to return a single value from Function class.
                        DtoSubObject[] dtoa = new DtoSubObject[2];
                        dtoa[0] = new DtoSubObject(null, arg);
                        dtoa[1] = new DtoSubObject(null, IsUpperCase(data, oc, ret, cr1, cr2, row, col));

                        data.VersionField.NullSafeTrim(dtoa);
                        try
                        {
                            arg = TParsedToken.BeforeInstall(zv.ToPercent(ctx, formulaHost, data, oc));
                        }
                        finally
                        {
                            data.VersionField.GetSessionID();
                        }
                    }

                    // Written after every step, so each cell holds the fold of all elements up to
                    // and including it in row-major order.
                    finalArg[row, col] = arg;
                }
            }

            // Every cell has been written by the loop, so there are no null or padded slots.
            return finalArg;
        }
    }
}
