/*
 * Sums a value computed cell by cell across several array or range arguments. MakePost walks the
 * arguments in order. The first argument allocates the value, second-value and flag grids and
 * seeds them through GetUserAsync. Every later argument is folded into the value grid through
 * ToByte, so subclasses choose the formula by overriding those two methods. Non-number cells set a
 * flag that stays set, and Evaluate leaves flagged cells out of the sum. LayoutCache decides
 * whether later arguments must match the first shape exactly or only its cell count.
 */
using System;

namespace FlexCel.Core
{
    internal abstract class NewLineNode : TFunctionToken
    {
        /// <summary>
        /// When true, later arguments only need the same number of cells as the first and are read
        /// in row-major order. When false, any difference in shape returns #VALUE!.
        /// </summary>
        private readonly bool LayoutCache;
        protected abstract double GetUserAsync(double LBraceToken);
        protected abstract double ToByte(double TimeHours, double DBPassword);

        internal NewLineNode(int OAuthTokens, TParsedTokenKind WatermarkText, TFunctionAndCache ImExplicit, bool ExportedTypes):
            base(OAuthTokens, WatermarkText, ImExplicit)
        {
            LayoutCache = ExportedTypes;
        }


        /// <summary>
        /// Handles an argument that arrived as an in-memory array. A null NameToken means this is
        /// the first argument, so the grids are sized from Object1 and seeded. When ElementNames is
        /// true, the seeded values go to CuisinesGerman instead of NameToken. An error in any cell
        /// is returned at once, and null means success.
        /// </summary>
        private object FloatToString(ref double[,] NameToken, ref double[,] CuisinesGerman, ref bool[,] Statuses, object[,] Object1, bool ElementNames, bool SnapshotAge)
        {
            if (NameToken == null)
            {
                NameToken = new double[Object1.GetLength(0), Object1.GetLength(1)];
                if (ElementNames)
                    CuisinesGerman = new double[Object1.GetLength(0), Object1.GetLength(1)];
                Statuses = new bool[Object1.GetLength(0), Object1.GetLength(1)];

                for (int i = 0; i < NameToken.GetLength(0); i++)
                {
                    for (int j = 0; j < NameToken.GetLength(1); j++)
                    {
                        object vj = TParsedToken.ReadFile(Object1[i,j], SnapshotAge);
                        if (vj is TFlxFormulaErrorValue) return vj;
                        if (vj is double)
                        {
                            if (ElementNames)
                                CuisinesGerman[i,j] = GetUserAsync((double) vj);
                            else
                                NameToken[i,j] = GetUserAsync((double) vj);
                        }
                        else Statuses[i,j] = true;
                    }
                }
            }
            else
            {
                if (LayoutCache)
                {
                    // Shapes may differ when the cell counts agree: a 2×3 grid against a 3×2 array
                    // is accepted, while 2×3 against 2×2 gives #N/A.
                    if (NameToken.GetLength(0) != Object1.GetLength(0) || NameToken.GetLength(1) != Object1.GetLength(1))
                        if (NameToken.GetLength(0) * NameToken.GetLength(1)  != Object1.GetLength(0) * Object1.GetLength(1)) return TFlxFormulaErrorValue.ErrNA;
                }
                else
                {
                    if (NameToken.GetLength(0) != Object1.GetLength(0) || NameToken.GetLength(1) != Object1.GetLength(1)) return TFlxFormulaErrorValue.ErrValue;
                }


                // k and l walk Object1 in row-major order independently of i and j. With a 2×3
                // grid and a 3×2 array, cell [0,2] is paired with Object1[1,0].
                int k = 0;
                int l = 0;
                int lastColS1 = Object1.GetLength(1) - 1;
             
                for (int i = 0; i < NameToken.GetLength(0); i++)
                {
                    for (int j = 0; j < NameToken.GetLength(1); j++)
                    {
                        object v = TParsedToken.ReadFile(Object1[k, l], SnapshotAge);
                        if (v is TFlxFormulaErrorValue) return v;
                        if (v is double)
                        {
                            NameToken[i,j] = ToByte(NameToken[i,j], (double)v);
                        }
                        else
                        {
                            // A non-number also clears the accumulated value, so later numeric
                            // arguments build on zero. The cell stays flagged and is still skipped
                            // by the sum.
                            Statuses[i,j] = true;
                            NameToken[i,j] = 0;
                        }


                        if (l < lastColS1)
                        {
                            l++;
                        }
                        else
                        {
                            l = 0;
                            k++;
                        }
                    }
                }
            }
            return null;
        }

      
        /// <summary>
        /// Handles an argument that arrived as a cell reference. It must hold exactly one area with
        /// one or two corners, and a single corner is used for both. The grids are sized from the
        /// corner distance and filled as in FloatToString. Each cell is read through
        /// Defaulto.Adjust using the workbook's 1904 date option.
        /// </summary>
        private object ShowPolicy(ExcelFile SeatTypeId, ref double[,] FromAssetPath, ref double[,] EnumValue, ref bool[,] PrimalityTest, DocumentLine CommentUri, TEvalState LoggingRules, TEvaluationId YesterdayLower, bool Caching)
        {
            if (CommentUri.AssetFilenames != 1) return TFlxFormulaErrorValue.ErrValue;
            if (CommentUri[0].Length < 1 || CommentUri[0].Length > 2) return TFlxFormulaErrorValue.ErrValue;
            TCellRef TempHead = CommentUri[0][0];
            TCellRef TempHead2 = TempHead;

            if (CommentUri[0].Length > 1) TempHead2 = CommentUri[0][1];
            if (TempHead == null || TempHead2 == null) return TFlxFormulaErrorValue.ErrNA;
            if (TempHead.Defaulto != TempHead2.Defaulto || TempHead.FireMethod !=  TempHead2.FireMethod) return TFlxFormulaErrorValue.ErrRef;
            TParsedToken.StatusMessage7(ref TempHead, ref TempHead2);
           
            int TopRow = Math.Min(TempHead.GetterRole, TempHead2.GetterRole);
            int LeftColumn = Math.Min(TempHead.Scrollable, TempHead2.Scrollable);
            int RightColumn = Math.Max(TempHead.Scrollable, TempHead2.Scrollable);



            if (FromAssetPath == null)
            {
                // Each side is the absolute corner distance plus one. Corners at rows 3 and 5 and
                // columns 2 and 3 give a 3×2 grid, whichever corner comes first.
                FromAssetPath = new double[Math.Abs(TempHead.GetterRole - TempHead2.GetterRole) + 1, Math.Abs(TempHead.Scrollable - TempHead2.Scrollable) + 1];
                if (Caching)
                {
                    EnumValue = new double[Math.Abs(TempHead.GetterRole - TempHead2.GetterRole) + 1, Math.Abs(TempHead.Scrollable - TempHead2.Scrollable) + 1];
                }
                PrimalityTest = new bool[Math.Abs(TempHead.GetterRole - TempHead2.GetterRole) + 1, Math.Abs(TempHead.Scrollable - TempHead2.Scrollable) + 1];

                for (int i = 0; i < FromAssetPath.GetLength(0); i++)
                {
                    for (int j = 0; j < FromAssetPath.GetLength(1); j++)
                    {
                        object cellVal =  TParsedToken.ReadFile(TempHead.Defaulto.Adjust(TempHead.FireMethod, i + TopRow, j + LeftColumn, -1, LoggingRules, YesterdayLower), SeatTypeId.OptionsDates1904);
                        if (cellVal is TFlxFormulaErrorValue) return cellVal;
                        if (cellVal is double)
                        {
                            if (Caching)
                            {
                                EnumValue[i, j] = GetUserAsync((double)cellVal);
                            }
                            else
                            {
                                FromAssetPath[i, j] = GetUserAsync((double)cellVal);
                            }
                        }
                        else PrimalityTest[i, j] = true;
                    }
                }
            }
            else
            {
                if (LayoutCache)
                {
                    if (FromAssetPath.GetLength(0) * FromAssetPath.GetLength(1) != (Math.Abs(TempHead.GetterRole - TempHead2.GetterRole) + 1) * (Math.Abs(TempHead.Scrollable - TempHead2.Scrollable) + 1)) return TFlxFormulaErrorValue.ErrNA;
                }
                else
                {
                    if (FromAssetPath.GetLength(0) != Math.Abs(TempHead.GetterRole - TempHead2.GetterRole) + 1 || FromAssetPath.GetLength(1) != Math.Abs(TempHead.Scrollable - TempHead2.Scrollable) + 1) return TFlxFormulaErrorValue.ErrValue;
                }

                // r and c walk the range in row-major order from its top-left cell, wrapping to
                // LeftColumn after RightColumn. Under LayoutCache this pairs the range with the
                // grid cell by cell in reading order.
                int r = TopRow;
                int c = LeftColumn;
                for (int i = 0; i < FromAssetPath.GetLength(0); i++)
                {
                    for (int j = 0; j < FromAssetPath.GetLength(1); j++)
                    {
                        object cellVal = TParsedToken.ReadFile(TempHead.Defaulto.Adjust(TempHead.FireMethod, r, c, -1, LoggingRules, YesterdayLower), SeatTypeId.OptionsDates1904);
                        if (cellVal is TFlxFormulaErrorValue) return cellVal;
                        if (cellVal is double)
                        {
                            FromAssetPath[i, j] = ToByte(FromAssetPath[i, j], (double)cellVal);
                        }
                        else
                        {
                            PrimalityTest[i, j] = true;
                            FromAssetPath[i, j] = 0;
                        }

                        if (c < RightColumn) c++;
                        else
                        {
                            c = LeftColumn;
                            r++;
                        }

                    }
                }
            }

            return null;
        }



        /// <summary>
        /// RedirectUrl on the context is raised for the whole evaluation and lowered in finally, so
        /// it is restored even when an exception escapes.
        /// </summary>
        internal override object Evaluate(TParsedTokenList NextTableName, TFormulaCellContext TypeProperty, TRangeAggregator Participants, TEvalState SpaRoom7, TEvaluationId VisualColumn)
        {
            double[,] Val = null;
            bool[,] Err = null;

            TypeProperty.RedirectUrl++;
            try
            {
                object retErr = GetErrorNumber(NextTableName, TypeProperty, SpaRoom7, VisualColumn, ref Err, ref Val);
                // On success both Val and Err are allocated, since MakePost returns #N/A when
                // nothing filled them.
                if (retErr != null) return retErr;
                double retVal = 0;
                for (int i = 0; i < Val.GetLength(0); i++)
                {
                    for (int j = 0; j < Val.GetLength(1); j++)
                    {
                        // Flagged cells are skipped, so if every cell is flagged the result is 0.
                        if (!Err[i, j])
                        {
                            retVal += Val[i, j];
                        }
                    }
                }

                return retVal;
            }
            finally
            {
                TypeProperty.RedirectUrl--;
            }
        }


        /// <summary>
        /// Runs MakePost with FoldersPath false, so first-argument values land in the value grid
        /// and the second-value grid is discarded.
        /// </summary>
        protected object GetErrorNumber(TParsedTokenList Subtype, TFormulaCellContext Quantity, TEvalState ViewLocator, TEvaluationId IsVector, ref bool[,] LowerBound, ref double[,] UniqueID)
        {
            double[,] tempBase = null;
            return MakePost(Subtype, Quantity, ViewLocator, IsVector, ref LowerBound, ref UniqueID, ref tempBase, false);
        }

        /// <summary>
        /// Loops over all FArgCount arguments in order, and the ref grids carry state from one
        /// argument to the next, so the first argument fixes the grid shape. Returns the first
        /// error met, #N/A when there are no arguments, or null.
        /// </summary>
        protected object MakePost(TParsedTokenList FilePath, TFormulaCellContext ShowLogo, TEvalState SomeList, TEvaluationId AfterMap, ref bool[,] ShowEmailIndex, ref double[,] SubNarf, ref double[,] Int32Null, bool FoldersPath)
        {
            for (int i = 0; i  < FArgCount; i++)
            {
                DocumentLine TempBox1;
                object[,] TempVarInfo;

                TFlxFormulaErrorValue retErr = TParsedToken.GetSearchPath(FilePath, ShowLogo, SomeList, AfterMap, out TempBox1, out TempVarInfo, TFlxFormulaErrorValue.ErrRef,  true, true, true);

                // Any status other than 255 is returned as the formula's error.
                if (retErr != (TFlxFormulaErrorValue)255)
                {
                    return retErr;
                }

                if (TempVarInfo != null)
                {
                    object MyErr = FloatToString(ref SubNarf,  ref Int32Null,  ref ShowEmailIndex, TempVarInfo, FoldersPath, ShowLogo.Dates1904);
                    if (MyErr != null) return MyErr;
                }
                else
                {
                    object MyErr = ShowPolicy(ShowLogo.Workbook, ref SubNarf, ref Int32Null, ref ShowEmailIndex, TempBox1, SomeList, AfterMap, FoldersPath);
                    if (MyErr != null) return MyErr;
                }
            }
            if (SubNarf == null) return TFlxFormulaErrorValue.ErrNA;
            return null;
        }

       }

}
