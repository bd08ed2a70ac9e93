/*
 * Chooses the result paired with the first condition that holds, reading condition and result
 * arguments by position from the token list. OrderAndJoint gets the positions from PullWrapped and
 * evaluates the first condition. It hands a scalar to ReadKey and an array to MakeCaption, and
 * both evaluate only the chosen result. Evaluate reads results through EvaluateNextWith with the
 * given aggregator. The position saved after PullWrapped is restored in a finally block on every
 * return.
 */
namespace FlexCel.Core
{
    internal sealed class SomeEndpoints : TFunctionToken
    {
        internal SomeEndpoints(int Northing, TParsedTokenKind ValuePlusTwo, TFunctionAndCache StartOffset) : base(Northing, ValuePlusTwo, StartOffset) {}
        internal override object Evaluate(TParsedTokenList FullNameCache, TFormulaCellContext LastCheckpoint, TRangeAggregator OutputValues, TEvalState HttpEndPoint, TEvaluationId BeforeRequest)
        {
            return OrderAndJoint(FullNameCache, LastCheckpoint, OutputValues, HttpEndPoint, BeforeRequest, false);
        }

        private object OrderAndJoint(TParsedTokenList DeliveryDate,
            TFormulaCellContext IdProperty, TRangeAggregator SecureTcpPort, TEvalState Issuer, TEvaluationId BirthDay, bool TimeStamp)
        {
            bool NoElse;
            var l = PullWrapped(DeliveryDate, out NoElse);
            int MyColors = DeliveryDate.AssignTest();
            try
            {
                // When PullWrapped sets the flag no argument is evaluated and the result is #N/A.
                if (NoElse) return TFlxFormulaErrorValue.ErrNA;

                int i = l.Length - 1;

                DeliveryDate.FillProperties(l[i]);
                object cond = DeliveryDate.EvaluateNext(IdProperty, Issuer, BirthDay);
                if (cond is TFlxFormulaErrorValue) return cond;
                // An empty condition counts as false.
                cond = cond ?? false;

                object[,] cond1;
                if (TParsedToken.IsBaseProperty(cond, out cond1)) return MakeCaption(DeliveryDate, IdProperty, SecureTcpPort, Issuer, BirthDay, l, i, ref cond, ref cond1, TimeStamp);

                return ReadKey(DeliveryDate, IdProperty, SecureTcpPort, Issuer, BirthDay, l, i, ref cond, TimeStamp);
            }
            finally
            {
                DeliveryDate.FillProperties(MyColors);
            }
        }

        private static object ReadKey(TParsedTokenList HasSetter,
            TFormulaCellContext Outputs, TRangeAggregator Instagram, TEvalState UpdateUrl, TEvaluationId IsUnix, int[] BrokerID, int NumberMoved, ref object RunProjections, bool SearchTexts)
        {
            // With four positions, index 3 holds the first condition and 2 its result, while index
            // 1 holds the second condition and 0 its result. The loop stops once i reaches 0, so
            // when no condition holds the result is #N/A.
            for (int i = NumberMoved; i > 0; i -= 2)
            {
                HasSetter.FillProperties(BrokerID[i]);
                // The first condition was already evaluated by the caller and arrives through the
                // ref argument.
                if (i != NumberMoved)
                {
                    RunProjections = HasSetter.EvaluateNext(Outputs, UpdateUrl, IsUnix);
                    if (RunProjections is TFlxFormulaErrorValue)
                        return RunProjections;

                    RunProjections = RunProjections ?? false;
                }

                // A condition that ShowLineMargin does not turn into a boolean is returned as the
                // result, ending the search.
                object v = CV_prop.ShowLineMargin(RunProjections);
                if (!(v is bool))
                    return v;

                if ((bool)v)
                {
                    // Only the first matching result is evaluated; later conditions are never
                    // read.
                    HasSetter.FillProperties(BrokerID[i - 1]);
                    object result = SearchTexts ? HasSetter.TestMonthShift(Outputs, UpdateUrl, IsUnix) : HasSetter.EvaluateNextWith(Outputs, Instagram, UpdateUrl, IsUnix);
                    HasSetter.FillProperties(BrokerID[0]);
                    return result;

                }
            }

            return TFlxFormulaErrorValue.ErrNA;
        }


        private static object MakeCaption(TParsedTokenList VerticalRuler,
            TFormulaCellContext BackTitle, TRangeAggregator CrossStreet, TEvalState ContentPreview, TEvaluationId InsertBanner,
            int[] NewStartDate, int OutputMode, ref object Exterior, ref object[,] Servers, bool PageRanges)
        {

            // The result takes the shape of the first condition's array and starts as #N/A
            // everywhere, so cells where no condition holds stay #N/A.
            var result = new object[Servers.GetLength(0), Servers.GetLength(1)];

            var set = new bool[Servers.GetLength(0), Servers.GetLength(1)];
            int missing = Servers.GetLength(0) * Servers.GetLength(1);

            for (int r = 0; r < result.GetLength(0); r++)
            {
                for (int c = 0; c < result.GetLength(1); c++)
                    result[r, c] = TFlxFormulaErrorValue.ErrNA;
            }

            // Later conditions are read cell by cell with EnumDiff over this shape, after
            // JoinScopes gives them array form.
            object[,] cond = Servers;
            for (int i = OutputMode; i > 0; i -= 2)
            {
                VerticalRuler.FillProperties(NewStartDate[i]);
                if (i != OutputMode)
                {
                    Exterior = VerticalRuler.EvaluateNext(BackTitle, ContentPreview, InsertBanner);
                    if (Exterior is TFlxFormulaErrorValue)
                        return Exterior;

                    Exterior = Exterior ?? false;
                    cond = JoinScopes(Exterior);
                }

                // The position moves to the pair's result before the cells are checked, so the
                // lazy evaluation below reads that result.
                VerticalRuler.FillProperties(NewStartDate[i - 1]);
                object v = null;
                bool done = false;

                for (int r = 0; r < result.GetLength(0); r++)
                {
                    for (int c = 0; c < result.GetLength(1); c++)
                    {
                        // A cell settled by an earlier pair keeps its value, so the first true
                        // condition wins for each cell.
                        if (set[r, c])
                            continue;

                        object v1 = CV_prop.ShowLineMargin(TParsedToken.EnumDiff(cond, r, c));
                        if (v1 is bool)
                        {

                            if ((bool)v1)
                            {
                                // The result is evaluated at most once per pair, at the first true
                                // cell, and shared by every true cell of that pair; an array
                                // result gives each cell its own entry.
                                if (!done)
                                {
                                    done = true;
                                    if (PageRanges)
                                        v = VerticalRuler.TestMonthShift(BackTitle, ContentPreview, InsertBanner);
                                    else
                                        v = VerticalRuler.EvaluateNextWith(BackTitle, CrossStreet, ContentPreview, InsertBanner);
                                }


                                if (v is object[,])
                                    result[r, c] = TParsedToken.EnumDiff((object[,])v, r, c);
                                else
                                    result[r, c] = v;

                                set[r, c] = true;
                                missing--;

                                // The walk stops as soon as every cell is settled, leaving later
                                // pairs unread.
                                if (missing <= 0)
                                    return TParsedToken.SetFullName(result);
                            }
                        }
                        else
                        {
                            // A cell whose condition is not a boolean is settled with what the
                            // condition gave (an error), as the scalar form returns it, and later
                            // pairs do not change it.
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

        private static object[,] JoinScopes(object ServiceUris)
        {
            object[,] Exterior = ServiceUris as object[,];
            TParsedToken.SetName(ref Exterior, ServiceUris);
            return Exterior;
        }

        /// <summary>
        /// Same evaluation with the flag set, so the chosen value comes from TestMonthShift instead
        /// of EvaluateNextWith.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList Mimetypes, TFormulaCellContext NameTable, TEvalState EmptyGuid, TEvaluationId IsPassive)
        {
            return OrderAndJoint(Mimetypes, NameTable, ContinueType.NextPos, EmptyGuid, IsPassive, true);
        }
    }
}
