/*
 * Produces a two-dimensional array of random numbers from up to five formula arguments. Arguments
 * come off the token list last-first, so the integer flag is read before the upper bound, the
 * lower bound, the column count and finally the row count. A Factory value keeps the default
 * (false, 1, 0, 1, 1). The flag and bounds may each be a scalar or an array; an array is read per
 * cell through EnumDiff at that cell's position.
 */
using System;
using FlexCel.Xls;

namespace FlexCel.Core
{
    internal class NodeType : TFunctionToken
    {
        /// <summary>
        /// Created once per token instance and reused by every evaluation of it, so successive
        /// calls continue one sequence.
        /// </summary>
        private readonly Random RequestPathKey = new Random();

        internal NodeType(int KindName, TParsedTokenKind DECREASING, TFunctionAndCache UserId)
            : base(KindName, DECREASING, UserId)
        {
        }

        internal override object Evaluate(TParsedTokenList UrlPathSegment, TFormulaCellContext IsFiltering, TRangeAggregator OldProxy, TEvalState AutoScroll, TEvaluationId DateTimeUtc)
        {
            bool Integers = false;
            object[,] GetterMethod = null;

            // The fifth argument is either an array kept in GetterMethod for per-cell flags or a
            // value that UpdateSeats turns into a bool; anything else is #VALUE!.
            if (FArgCount > 4)
            {
                object Id_2 = UrlPathSegment.EvaluateNext(IsFiltering, AutoScroll, DateTimeUtc);
                if (Id_2 is TFlxFormulaErrorValue) return Id_2;
                if (!(Id_2 is Factory))
                {
                    if (!TParsedToken.IsBaseProperty(Id_2, out GetterMethod) && !TParsedToken.UpdateSeats(Id_2, out Integers)) return TFlxFormulaErrorValue.ErrValue;
                }
            }

            double Top;
            object[,] TypeDeclaration = null;
            if (FArgCount > 3)
            {
                // Top stays 1 when the argument is a Factory value or an array; an array's
                // elements replace it cell by cell in the loop.
                Top = 1;
                object Id_ = UrlPathSegment.EvaluateNext(IsFiltering, AutoScroll, DateTimeUtc);
                if (Id_ is TFlxFormulaErrorValue) return Id_;
                if (!(Id_ is Factory))
                {
                    if (!TParsedToken.IsBaseProperty(Id_, out TypeDeclaration) && !TParsedToken.Whitespace(Id_, out Top, IsFiltering.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            else Top = 1;

            double Bottom;
            object[,] BottomArray = null;
            if (FArgCount > 2)
            {
                // The lower bound follows the same scheme, with default 0.
                Bottom = 0;
                object Id_2 = UrlPathSegment.EvaluateNext(IsFiltering, AutoScroll, DateTimeUtc);
                if (Id_2 is TFlxFormulaErrorValue) return Id_2;
                if (!(Id_2 is Factory))
                {
                    if (!TParsedToken.IsBaseProperty(Id_2, out BottomArray) && !TParsedToken.Whitespace(Id_2, out Bottom, IsFiltering.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            else Bottom = 0;

            // Only checks scalar bounds; with array bounds each cell is
            // rechecked in the loop.
            if (BottomArray == null && TypeDeclaration == null && Bottom > Top) return TFlxFormulaErrorValue.ErrValue;

            // With scalar bounds in whole-number mode, a bound such as 2.5 gives #VALUE! before
            // any array is built.
            if (Integers)
            {
                if (Math.Round(Bottom) != Bottom) return TFlxFormulaErrorValue.ErrValue;
                if (Math.Round(Top) != Top) return TFlxFormulaErrorValue.ErrValue;
            }


            int Cols;
            if (FArgCount > 1)
            {
                object C_2 = UrlPathSegment.EvaluateNext(IsFiltering, AutoScroll, DateTimeUtc);
                if (C_2 is TFlxFormulaErrorValue) return C_2;
                if (!(C_2 is Factory))
                {
                    TFlxFormulaErrorValue C_4;
                    if (!TParsedToken.SpecTestSub(C_2, out Cols, out C_4)) return C_4;
                    // A count below 1 (for example 0) is rejected. SpecTestSub supplies its own
                    // error when the value is not a usable integer.
                    if (Cols < 1) return TFlxFormulaErrorValue.ErrValue;
                }
                else Cols = 1;
            }
            else Cols = 1;

            int Rows;
            if (FArgCount > 0)
            {
                object R_2 = UrlPathSegment.EvaluateNext(IsFiltering, AutoScroll, DateTimeUtc);
                if (R_2 is TFlxFormulaErrorValue) return R_2;
                if (!(R_2 is Factory))
                {
                    TFlxFormulaErrorValue R_4;
                    if (!TParsedToken.SpecTestSub(R_2, out Rows, out R_4)) return R_4;
                    if (Rows < 1) return TFlxFormulaErrorValue.ErrValue;
                }
                else Rows = 1;
            }
            else Rows = 1;

            // Rows and Cols are both at least 1 here, so the result is never empty.
            object[,] TryClause = new object[Rows, Cols];
            for (int Rid = 0; Rid < Rows; Rid = checked(Rid + 1))
                for (int Cid = 0; Cid < Cols; Cid = checked(Cid + 1))
                {
                    // Per-cell inputs are reread in a fixed order: flag, lower, upper. Each one
                    // overwrites the shared variable, so an argument given as a scalar keeps its
                    // scalar or default value for every cell. A failed element conversion marks
                    // only that cell #N/A.
                    if (GetterMethod != null && !(TParsedToken.UpdateSeats(TParsedToken.EnumDiff(GetterMethod, Rid, Cid), out Integers))) TryClause[Rid, Cid] = TFlxFormulaErrorValue.ErrNA;
                    else if (BottomArray != null && !(TParsedToken.Whitespace(TParsedToken.EnumDiff(BottomArray, Rid, Cid), out Bottom, IsFiltering.Dates1904))) TryClause[Rid, Cid] = TFlxFormulaErrorValue.ErrNA;
                    else if (TypeDeclaration != null && !(TParsedToken.Whitespace(TParsedToken.EnumDiff(TypeDeclaration, Rid, Cid), out Top, IsFiltering.Dates1904))) TryClause[Rid, Cid] = TFlxFormulaErrorValue.ErrNA;
                    else if (Bottom > Top) TryClause[Rid, Cid] = TFlxFormulaErrorValue.ErrValue;
                    else
                    {
                        if (Integers)
                        {
                            if (Math.Round(Bottom) != Bottom || Math.Round(Top) != Top)
                            {
                                TryClause[Rid, Cid] = TFlxFormulaErrorValue.ErrValue;
                                continue;
                            }
                        }

                        double Value;

                        // Whole-number mode widens the span by 1 and floors. With Bottom 1 and Top
                        // 6, NextDouble in [0,1) maps to [1,7) and then to 1..6, each equally
                        // likely.
                        if (Integers)
                            Value = Math.Floor(Bottom + RequestPathKey.NextDouble() * (Top - Bottom + 1));
                        else
                            Value = Bottom + RequestPathKey.NextDouble() * (Top - Bottom);

                        TryClause[Rid, Cid] = Value;
                        // Clamps the stored value in case floating-point rounding puts it just
                        // outside the bounds.
                        if (Value < Bottom) TryClause[Rid, Cid] = Bottom;
                        if (Value > Top) TryClause[Rid, Cid] = Top;
                    }

                }

            return TryClause;

        }
    }
}
