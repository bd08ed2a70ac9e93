/*
 * Function that compares one expression with a list of candidate values and returns the result
 * paired with the first match, or an optional default. TestCeil gives the token positions of the
 * arguments, with the expression at the last index. ReadChar evaluates the expression and sends a
 * scalar to TestTwoMinKeys, or an array to TurnInAll, which matches element by element. BindInvoke
 * and ReadResolution differ only in the aggregator and in whether a matched result is evaluated
 * with TestMonthShift.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class MyEndpoint : TFunctionToken
    {
        internal MyEndpoint(int VirtualMember, TParsedTokenKind Issued, TFunctionAndCache BlobStorage) : base(VirtualMember, Issued, BlobStorage) { }


        internal override object BindInvoke(TParsedTokenList UtcInstance, TFormulaCellContext Remote, TRangeAggregator TheItems, TEvalState BodyExpression, TEvaluationId BackTitle)
        {
            return ReadChar(UtcInstance, Remote, TheItems, BodyExpression, BackTitle, false);
        }


        private object ReadChar(TParsedTokenList CompensateId, TFormulaCellContext VarCallsites, TRangeAggregator Aliases, TEvalState LoginName, TEvaluationId LockObject, Boolean SymDocuments)
        {
            Boolean IsVolatile;
            Int32[] My = TestCeil(CompensateId, out IsVolatile);
            // When TestCeil sets its flag, #N/A is returned before any argument is evaluated.
            if (IsVolatile) return TFlxFormulaErrorValue.ErrNA;

            Int32 TotalHeight = My.Length - 1;

            // Positions the list at the expression so that EvaluateNext reads it.
            CompensateId.FillProperties(My[TotalHeight]);


            Object LayoutKind = CompensateId.EvaluateNext(VarCallsites, LoginName, LockObject);
            if (LayoutKind is TFlxFormulaErrorValue) return LayoutKind;

            if (LayoutKind == null) LayoutKind = false; //If (Nothing, Nothing) = True
            Object[,] Parent;
            if (GetEncoder(LayoutKind, out Parent)) return TurnInAll(CompensateId, VarCallsites, Aliases, LoginName, LockObject, My, TotalHeight, ref LayoutKind, ref Parent, SymDocuments);

            return TestTwoMinKeys(CompensateId, VarCallsites, Aliases, LoginName, LockObject, My, TotalHeight, ref LayoutKind, SymDocuments);
        }


        private static Object TestTwoMinKeys(TParsedTokenList StateValue, TFormulaCellContext MethodTable, TRangeAggregator AcceptTypes, TEvalState QueryString, TEvaluationId Normal, Int32[] TotalHeight, Int32 NextCommandId, ref object CopyId, Boolean StaticProperty)
        {
            // Candidates sit at indices NextCommandId - 1, NextCommandId - 3 and so on, each with
            // its result one index below. Example: four positions put the expression at 3, a
            // candidate at 2, its result at 1 and a default at 0. With three positions the loop
            // ends after index 1 and returns #N/A.
            for (Int32 i = NextCommandId - 1; i >= 0; i -= 2)
            {
                StateValue.FillProperties(TotalHeight[i]);
                Object IsScalar = StateValue.EvaluateNext(MethodTable, QueryString, Normal);

                // Index 0 is reached only when a default exists, and its value is returned as is.
                if (i == 0) return IsScalar;

                if (IsScalar is TFlxFormulaErrorValue) return IsScalar;
                // A comparison that does not produce a bool, such as an error, becomes the
                // function's result.
                Object t = FieldProjector.ReplyConflict(HasChanges(CopyId, IsScalar));

                if (!(t is bool)) return t;

                if ((Boolean)t)
                {
                    StateValue.FillProperties(TotalHeight[i - 1]);
                    Object Hmm = StaticProperty ? StateValue.TestMonthShift(MethodTable, QueryString, Normal) : StateValue.EvaluateNextWith(MethodTable, AcceptTypes, QueryString, Normal);
                    // After the matched result is read, the list is moved back to the position
                    // stored at index 0.
                    StateValue.FillProperties(TotalHeight[0]);
                    return Hmm;
                }
            }
            return TFlxFormulaErrorValue.ErrNA;
        }


        /// <summary>
        /// AddListener's integer result becomes a bool that is true only for 0; any non-integer
        /// outcome passes through unchanged.
        /// </summary>
        private static object HasChanges(object HasOverloads, object Cancel)
        {
            Object Equal = AddListener(HasOverloads, Cancel);
            if (Equal is Int32)
            {
                return ((Int32)Equal) == 0;
            }
            return Equal;
        }


        private static object TurnInAll(TParsedTokenList Acknowledged, TFormulaCellContext FavIcon, TRangeAggregator DbTransaction, TEvalState LongValue, TEvaluationId IdProperty, Int32[] InnerStream, Int32 IsConditional, ref object Gender, ref object[,] Endpoints, Boolean VersionMajor)
        {
            // Every cell starts as #N/A. CommaMatched marks cells already decided and Count holds
            // how many remain, so the method can return as soon as all are decided.
            Object[,] LockNumKeys = new object[Endpoints.GetLength(0), Endpoints.GetLength(1)];
            Boolean[,] CommaMatched = new bool[Endpoints.GetLength(0), Endpoints.GetLength(1)];
            int Count = Endpoints.GetLength(0) * Endpoints.GetLength(1);

            for (int i = 0; i < LockNumKeys.GetLength(0); i++)
                for (int j = 0; j < LockNumKeys.GetLength(1); j++) LockNumKeys[i, j] = TFlxFormulaErrorValue.ErrNA;

            for (Int32 i = IsConditional - 1; i >= 0; i -= 2)
            {
                Acknowledged.FillProperties(InnerStream[i]);
                Object[,] DataCode;
                // Gender is the caller's variable, so each candidate value overwrites it. For i ==
                // 0 the expression array is compared with itself, so each undecided cell whose
                // comparison yields true takes the default.
                if (i > 0)
                {
                    Gender = Acknowledged.EvaluateNext(FavIcon, LongValue, IdProperty);
                    if (Gender is TFlxFormulaErrorValue) return Gender;

                    Acknowledged.FillProperties(InnerStream[i - 1]);
                    DataCode = ToParseable(Gender);
                }
                else DataCode = Endpoints;

                Object Guys = null;
                Boolean YesSir = false;

                for (int i1 = 0; i1 < LockNumKeys.GetLength(0); i1++)
                {
                    for (int i2 = 0; i2 < LockNumKeys.GetLength(1); i2++)
                    {
                        if (!CommaMatched[i1, i2])
                        {
                            Object t = FieldProjector.ReplyConflict(HasChanges(ReadModules(Endpoints, i1, i2), ReadModules(DataCode, i1, i2)));
                            if (t is bool)
                            {
                                if ((Boolean)t)
                                {
                                    //Si llego este lugar al menos una condicion dio true.
                                    if (!YesSir)
                                    {
                                        YesSir = true;
                                        if (VersionMajor) Guys = Acknowledged.TestMonthShift(FavIcon, LongValue, IdProperty);
                                        else Guys = Acknowledged.EvaluateNextWith(FavIcon, DbTransaction, LongValue, IdProperty);
                                    }

                                    if (Guys is Object[,]) LockNumKeys[i1, i2] = ReadModules((Object[,])Guys, i1, i2);
                                    else LockNumKeys[i1, i2] = Guys;

                                    CommaMatched[i1, i2] = true;
                                    Count--;
                                    if (Count <= 0) return TParsedToken(LockNumKeys);
                                }

                            }
                            else
                            {
                                // A comparison that is not a bool marks the cell as decided but
                                // leaves #N/A in it.
                                CommaMatched[i1, i2] = true;
                                Count--;
                                if (Count <= 0) return TParsedToken(LockNumKeys);
                            }
                        }
                    }
                }
            }
            return TParsedToken(LockNumKeys);
        }


        private static object[,] ToParseable(object KeyName)
        {
            // Starts from the value as a 2D array, or null when it is not one, and lets the ref
            // overload fill it in.
            object[,] PassMinP = KeyName as object[,];
            ToParseable(ref PassMinP, KeyName);
            return PassMinP;
        }


        internal override object ReadResolution(TParsedTokenList Repeatcount, TFormulaCellContext InitCount, TEvalState Virtual, TEvaluationId Predecessor)
        {
            // Takes the same path as BindInvoke, but with ParserState.ShouldDo and true, so a
            // matched result is read through TestMonthShift.
            return ReadChar(Repeatcount, InitCount, ParserState.ShouldDo, Virtual, Predecessor, true);
        }
    }
}
