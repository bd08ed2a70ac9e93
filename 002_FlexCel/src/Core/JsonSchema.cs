/*
 * Ranks a number among the numeric cells of one or more ranges and returns 1 plus the count of
 * cells that lie on the far side of it, or an averaged position for ties when OpAssociations is
 * set. Evaluate pulls three things from the token list by EvaluateNext: the optional third
 * argument, which is a direction flag, then the range list, then the number. It checks each one
 * and hands every two-cornered range to MarshalParamTo, which updates both counters by reference.
 * The value (TFlxFormulaErrorValue)255 serves throughout as the no-error result.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class JsonSchema: TFunctionToken
    {
        /// <summary>
        /// When true, tied values share the mean of the positions they cover instead of taking the
        /// first one.
        /// </summary>
        private readonly bool OpAssociations;
        internal JsonSchema(int OnceOnly, TParsedTokenKind TargetIdentity, TFunctionAndCache ToolToolBar, bool DeleteAllTasks) : base(OnceOnly, TargetIdentity, ToolToolBar)
        {
            OpAssociations = DeleteAllTasks;
        }


        internal override object Evaluate(TParsedTokenList UpdateMD5, TFormulaCellContext BodyOnly, TRangeAggregator Normal, TEvalState ElementTrie, TEvaluationId BoolNull)
        {
            // Direction flag: 0 counts larger values as ahead of the number, any other value
            // counts smaller ones. It stays 0 when only two arguments are given.
            int Token = 0;
            if (FArgCount > 2)
            {
                object FirstNumber = UpdateMD5.EvaluateNext(BodyOnly, ElementTrie, BoolNull);
                if (FirstNumber is TFlxFormulaErrorValue) return FirstNumber;
                TFlxFormulaErrorValue Msg;
                if (!TParsedToken.SpecTestSub(FirstNumber, out Token, out Msg)) return Msg;
            }

            LuisEntities R;
            object[,] S;
            TFlxFormulaErrorValue Res1 = TParsedToken.WarnFormat(UpdateMD5, BodyOnly, ElementTrie, BoolNull, out R, out S, TFlxFormulaErrorValue.ErrNA, false, true, true);
            if (Res1 != (TFlxFormulaErrorValue)255) return Res1;

            // A null range list means the argument was not a reference, which yields ErrRef.
            if (R == null) return TFlxFormulaErrorValue.ErrRef;
            
            object Result = UpdateMD5.EvaluateNext(BodyOnly, ElementTrie, BoolNull);
            if (Result is TFlxFormulaErrorValue) return Result;

            double Value1;
            if (!TParsedToken.TryHandleChar(Result, out Value1, BodyOnly.Dates1904)) return TFlxFormulaErrorValue.ErrValue;


            long Acum = 0;
            // Count starts at 1 because the rank is one more than the number of values placed
            // ahead.
            long Count = 1;
            for (int c = 0; c < R.TextView; c++)
            {
                TCellRef[] Stream = R[c];
                // Only entries with exactly two corner references are ranked and any other entry
                // is skipped. Both corners must share the same Defaulto.
                if (Stream.Length == 2)
                {
                    if (Stream[0].Defaulto != Stream[1].Defaulto)	return TFlxFormulaErrorValue.ErrRef;

                    TFlxFormulaErrorValue Res = MarshalParamTo(Stream[0].Defaulto, Stream[0].FireMethod, Stream[1].FireMethod, Stream[0].GetterRole, Stream[0].Scrollable, Stream[1].GetterRole, Stream[1].Scrollable, Value1, Token, ElementTrie, BoolNull, ref Acum, ref Count);
                    if (Res != (TFlxFormulaErrorValue)255) return Res;
                }				
            }

            // Acum counts exact matches, and without one the result is ErrNA. Example: cells 5, 3,
            // 3 with number 3 and flag 0 give Acum 2 and Count 2, so the result is 2, or 2 + (2 -
            // 1) / 2 = 2.5 when averaging.
            if (Acum > 0)
            {
                if (OpAssociations)
                {
                    return Count + (Acum - 1.0) / 2.0;
                }
                return Count;
            }

            return TFlxFormulaErrorValue.ErrNA;
        }

        internal static TFlxFormulaErrorValue MarshalParamTo(ExcelFile Shopping, int MachineName, int Instructions, int MyAddress, int BaseTimeUtc, int Performers, int NotNullOne, double TotalSize, int HistorySize, TEvalState LeftMargins, TEvaluationId LChevron, ref long ShowPrevious, ref long TopFrames)
        {
			// The bounds are passed by reference, so this call can rewrite them before they drive
			// the loops below.
			TParsedToken.SendRunnerPage(ref MachineName, ref Instructions, ref MyAddress, ref BaseTimeUtc, ref Performers, ref NotNullOne);
           
            for (int i = MachineName; i <= Instructions; i++)
            {
                int RowCount = Shopping.GetRowCount(i);
                for (int j = MyAddress; j <= Performers; j++)
                {
                    // Rows beyond what GetRowCount reports for index i hold nothing, so the row
                    // loop ends early.
                    if (j > RowCount) break;

                    // Walks the stored cells of row j downward from the index ColToIndex gives for
                    // NotNullOne. Columns above NotNullOne or equal to 0 are skipped, and the
                    // first column left of BaseTimeUtc ends the walk.
                    int ColNext = Shopping.ColToIndex(i, j, NotNullOne);
                    while (ColNext > 0)
                    {
                        int Col = Shopping.ColFromIndex(i, j, ColNext);

                        if (Col > NotNullOne || Col == 0) { ColNext--; continue; }
                        if (Col < BaseTimeUtc) break;

                        object R = TParsedToken.ReadFile(Shopping.Adjust(i, j, Col, ColNext, LeftMargins, LChevron), Shopping.OptionsDates1904);

                        // An error value in any scanned cell aborts the whole ranking with that
                        // error. Non-numeric cells are ignored.
                        if (R is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)R;

                        if (R is Double)
                        {
                            Double d = (Double)R;
                            if (d == TotalSize) ShowPrevious++;
                            else
                            {
                                if (d < TotalSize && HistorySize != 0) TopFrames++;
                                if (d > TotalSize && HistorySize == 0) TopFrames++;
                            }
                        }

                        ColNext--;
                    }
                }
            }

            return (TFlxFormulaErrorValue)255;
        }     
    }
}
