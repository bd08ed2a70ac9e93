/*
 * Chooses a result by matching one tested value against a series of candidates, with an optional
 * fallback, reading arguments by position from the token list. GetCommandFor gets the positions
 * from PullWrapped and evaluates the tested value. It sends a scalar to UseNLog and an array to
 * EndAddMessage; both compare through OnTextInput and evaluate only the chosen result. Evaluate
 * reads results through EvaluateNextWith with the given aggregator, while ReadResolution passes
 * ContinueType.NextPos and a true flag so results come from TestMonthShift.
 */
namespace FlexCel.Core
{
    internal sealed class InputTypeIs : TFunctionToken
    {
        internal InputTypeIs(int Document, TParsedTokenKind IsDistinct, TFunctionAndCache Options) : base(Document, IsDistinct, Options) {}
        internal override object Evaluate(TParsedTokenList MethodDefSig, TFormulaCellContext MovementType, TRangeAggregator BookName, TEvalState AddAccessor, TEvaluationId GuidValue)
        {
            return GetCommandFor(MethodDefSig, MovementType, BookName, AddAccessor, GuidValue, false);
        }

        private object GetCommandFor(TParsedTokenList Bookmark,
            TFormulaCellContext BeginRegex, TRangeAggregator LockHandler, TEvalState Values1, TEvaluationId ElementMethod, bool LibraryVersion)
        {
            bool NoElse = false;
            var l = PullWrapped(Bookmark, out NoElse);
            int MyColors = Bookmark.AssignTest();
            try
            {
                // When PullWrapped sets the flag nothing is evaluated and the result is #N/A; the
                // finally block still restores the saved position.
                if (NoElse) return TFlxFormulaErrorValue.ErrNA;

                int i = l.Length - 1;

                Bookmark.FillProperties(l[i]);
                object cond = Bookmark.EvaluateNext(BeginRegex, Values1, ElementMethod);
                if (cond is TFlxFormulaErrorValue) return cond;
                // An empty tested value is compared as false.
                cond = cond ?? false;

                object[,] cond1;
                if (TParsedToken.IsBaseProperty(cond, out cond1)) return EndAddMessage(Bookmark, BeginRegex, LockHandler, Values1, ElementMethod, l, i, ref cond, ref cond1, LibraryVersion);

                return UseNLog(Bookmark, BeginRegex, LockHandler, Values1, ElementMethod, l, i, ref cond, LibraryVersion);
            }
            finally
            {
                Bookmark.FillProperties(MyColors);
            }
        }

        private static object UseNLog(TParsedTokenList IsFinal,
    TFormulaCellContext JobName, TRangeAggregator HeaderTemplate, TEvalState MaxLocal, TEvaluationId ExecutingQuery, int[] TokenPosition, int Scopes, ref object HasBounds, bool MinimumLength)
        {
            // Walks pairs from the top. With four positions, index 3 is the tested value, 2 a
            // candidate, 1 its result and 0 the fallback. With three there is no fallback: after
            // the single pair i becomes -1 and the loop ends with #N/A.
            for (int i = Scopes - 1; i >= 0; i -= 2)
            {
                IsFinal.FillProperties(TokenPosition[i]);

                // At index 0 the entry is not compared but evaluated as the result, the same way a
                // matched result is.
                object v = i > 0 ? IsFinal.EvaluateNext(JobName, MaxLocal, ExecutingQuery) : MinimumLength ? IsFinal.TestMonthShift(JobName, MaxLocal, ExecutingQuery) : IsFinal.EvaluateNextWith(JobName, HeaderTemplate, MaxLocal, ExecutingQuery);
                if (i == 0)
                    return v;

                if (v is TFlxFormulaErrorValue)
                    return v;

                // A match is OnTextInput giving true; an error from the comparison or the
                // conversion is not a boolean and becomes the result.
                object v1 = CV_prop.ShowLineMargin(OnTextInput(HasBounds, v));

                if (!(v1 is bool))
                    return v1;

                if ((bool)v1)
                {
                    // Only the matching pair's result is evaluated, so later candidates and
                    // results are never read.
                    IsFinal.FillProperties(TokenPosition[i - 1]);
                    object result = MinimumLength ? IsFinal.TestMonthShift(JobName, MaxLocal, ExecutingQuery) : IsFinal.EvaluateNextWith(JobName, HeaderTemplate, MaxLocal, ExecutingQuery);
                    IsFinal.FillProperties(TokenPosition[0]);
                    return result;

                }
            }

            return TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// Returns true when Splice gives 0 and no error, false for any other number, and Splice's
        /// error when it reports one.
        /// </summary>
        private static object OnTextInput(object LoadedSchemas, object LogWriter)
        {
            TFlxFormulaErrorValue err;
            int v = TParsedToken.Splice(LoadedSchemas, LogWriter, out err);
            if (err != TFlxFormulaErrorValue.ErrNone)
                return err;

            return v == 0;
        }

        private static object EndAddMessage(TParsedTokenList TenantName,
            TFormulaCellContext DataDirectory, TRangeAggregator PlaParent, TEvalState ResizePalette, TEvaluationId SchedulerName, int[] Claims, int Valufffff, ref object IsNotId, ref object[,] Tracking, bool SymbolFile)
        {
            // The result takes the shape of the tested array and starts as #N/A in every cell, so
            // cells no candidate matches end as #N/A.
            var result = new object[Tracking.GetLength(0), Tracking.GetLength(1)];

            var set = new bool[Tracking.GetLength(0), Tracking.GetLength(1)];
            int missing = Tracking.GetLength(0) * Tracking.GetLength(1);

            for (int r = 0; r < result.GetLength(0); r++)
            {
                for (int c = 0; c < result.GetLength(1); c++)
                    result[r, c] = TFlxFormulaErrorValue.ErrNA;
            }

            // For the fallback at index 0 there is no candidate, and the tested array is compared
            // with itself instead.
            for (int i = Valufffff - 1; i >= 0; i -= 2)
            {
                TenantName.FillProperties(Claims[i]);

                object[,] cond;

                // Each candidate is evaluated once as a whole, then the position moves to its
                // result, so the lazy evaluation below reads that result.
                if (i > 0)
                {
                    IsNotId = TenantName.EvaluateNext(DataDirectory, ResizePalette, SchedulerName);
                    if (IsNotId is TFlxFormulaErrorValue)
                        return IsNotId;

                    TenantName.FillProperties(Claims[i - 1]);
                    cond = IndexOfItem(IsNotId);
                }
                else
                    cond = Tracking;

                object v = null;
                bool done = false;

                for (int r = 0; r < result.GetLength(0); r++)
                {
                    for (int c = 0; c < result.GetLength(1); c++)
                    {
                        if (set[r, c])
                            continue;

                        object v1 = CV_prop.ShowLineMargin(OnTextInput(TParsedToken.EnumDiff(Tracking, r, c), TParsedToken.EnumDiff(cond, r, c)));
                        if (v1 is bool)
                        {

                            if ((bool)v1)
                            {
                                // The chosen result is evaluated only at the first matching cell
                                // and shared by every later matching cell of the same pair; an
                                // array result gives each cell its own entry.
                                if (!done)
                                {
                                    done = true;
                                    if (SymbolFile)
                                        v = TenantName.TestMonthShift(DataDirectory, ResizePalette, SchedulerName);
                                    else
                                        v = TenantName.EvaluateNextWith(DataDirectory, PlaParent, ResizePalette, SchedulerName);
                                }


                                if (v is object[,])
                                    result[r, c] = TParsedToken.EnumDiff((object[,])v, r, c);
                                else
                                    result[r, c] = v;

                                set[r, c] = true;
                                missing--;

                                if (missing <= 0)
                                    return TParsedToken.SetFullName(result);
                            }
                        }
                        else
                        {
                            result[r, c] = v1;
                            set[r, c] = true;
                            missing--;
                            if (missing <= 0)
                                return TParsedToken.SetFullName(result);
                        }
                    }
                }
            }

            return TParsedToken.SetFullName(result);
        }

        private static object[,] IndexOfItem(object Access)
        {
            object[,] Exterior = Access as object[,];
            TParsedToken.SetName(ref Exterior, Access);
            return Exterior;
        }

        internal override object ReadResolution(TParsedTokenList WindowTitle, TFormulaCellContext OffsetLayer, TEvalState ProxyType, TEvaluationId IsAbsolute)
        {
            return GetCommandFor(WindowTitle, OffsetLayer, ContinueType.NextPos, ProxyType, IsAbsolute, true);
        }
    }
}
