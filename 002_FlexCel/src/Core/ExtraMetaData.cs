/*
 * Ranks a number among the numeric cells of one or more references. Evaluate reads the optional
 * order flag, then the references, then the number. It then calls ReadPIMapping once per
 * two-corner area. Through two ref counters, ReadPIMapping accumulates how many cells equal the
 * number and how many rank ahead of it. Evaluate turns those counters into a 1-based position.
 */
namespace FlexCel.Core
{
    internal sealed class ExtraMetaData: TFunctionToken
    {
        /// <summary>
        /// When true, a tie reports the average of the positions it spans instead of the first one.
        /// </summary>
        private readonly bool TheAction;
        internal ExtraMetaData(int KeyString, TParsedTokenKind IsRejected, TFunctionAndCache LogsDirectory, bool ChildObject)
            : base(KeyString, IsRejected, LogsDirectory)
        {
            TheAction = ChildObject;
        }


        internal override object Evaluate(TParsedTokenList ViewResolver, TFormulaCellContext AccountName, TRangeAggregator Geometries, TEvalState InnerStream, TEvaluationId DefaultWidth)
        {
            int i1 = 0;
            // The optional order flag is read first. Its default of 0 counts larger values as
            // ahead, and any other integer counts smaller values as ahead.
            if (FArgCount > 2)
            {
                object r = ViewResolver.EvaluateNext(AccountName, InnerStream, DefaultWidth);
                if (r is TFlxFormulaErrorValue) return r;
                TFlxFormulaErrorValue err1;
                if (!TParsedToken.SpecTestSub(r, out i1, out err1)) return err1;
            }

            Create h3;
            object[,] z3;

            // 255 is the no-error sentinel used throughout. Only references are accepted, so a
            // null area list yields ErrRef.
            TFlxFormulaErrorValue err = TParsedToken.ComputeHeader(ViewResolver, AccountName, InnerStream, DefaultWidth, out h3, out z3, TFlxFormulaErrorValue.ErrNA, false, true, true);
            if (err != (TFlxFormulaErrorValue)255) return err;
            if (h3 == null) return TFlxFormulaErrorValue.ErrRef;

            object t1 = ViewResolver.EvaluateNext(AccountName, InnerStream, DefaultWidth);
            if (t1 is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)t1;

            double v2;
            if (!TParsedToken.TryHandleChar(t1, out v2, AccountName.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

            long n3 = 0;
            long j3 = 1;
            // n3 counts equal cells. j3 starts at 1 and gains one for each cell ranked ahead, so
            // it ends as the first position the number occupies. Areas whose corner count is not
            // two are skipped.
            for (int c3 = 0; c3 < h3.Callstack; c3 = checked(c3 + 1))
            {
                TCellRef[] r4 = h3[c3];

                if (r4.Length == 2)
                {
                    // Both corners must share the same Defaulto object, otherwise the reference is
                    // an error.
                    if ((object)r4[0].Defaulto != (object)r4[1].Defaulto) return TFlxFormulaErrorValue.ErrRef;

                    TFlxFormulaErrorValue err2 = ReadPIMapping(
                        r4[0].Defaulto, r4[0].FireMethod, r4[1].FireMethod,
                        r4[0].GetterRole, r4[0].Scrollable, r4[1].GetterRole, r4[1].Scrollable,
                        v2, i1, InnerStream, DefaultWidth, ref n3, ref j3);

                    if (err2 != (TFlxFormulaErrorValue)255) return err2;
                }
            }

            if (n3 > 0)
            {
                if (TheAction)
                {
                    // Average position of a tie: with two cells ahead and three equal, j3 = 3 and
                    // n3 = 3, giving 3 + 2/2 = 4, the mean of 3, 4 and 5.
                    return j3 + checked(n3 - 1) / 2.0;
                }
                return j3;
            }
            // The number matched no numeric cell.
            return TFlxFormulaErrorValue.ErrNA;
        }

        internal static TFlxFormulaErrorValue ReadPIMapping(ExcelFile TopIntentScore, int IsOriginalFile, int ReferenceList,
            int AccessorFirst, int PrefixString, int ExtraMembers, int ByteProperty, double CanPage, int PeopleCustom, TEvalState UnderlyingName, TEvaluationId TagSet, ref long Substitution, ref long PreProperty)
        {

            // The bounds pass by reference through GetPeopleAsync before the loops use them as
            // inclusive sheet, row and column ranges.
            TParsedToken.GetPeopleAsync(ref IsOriginalFile, ref ReferenceList, ref AccessorFirst, ref PrefixString, ref ExtraMembers, ref ByteProperty);

            for (int j = IsOriginalFile; j <= ReferenceList; j = checked(j + 1))
            {
                int t2 = TopIntentScore.GetRowCount(j);
                for (int i = AccessorFirst; i <= ExtraMembers; i = checked(i + 1))
                {
                    // Rows past the sheet's row count hold no cells, so the row loop stops there.
                    if (i > t2) break;
                    // Walks the row's stored cells from right to left, starting at the index
                    // ColToIndex gives for the last column. Cells beyond that column, or in column
                    // 0, are passed over.
                    for (int v3 = TopIntentScore.ColToIndex(j, i, ByteProperty); v3 > 0; v3 = checked(v3 - 1))
                    {
                        int s7 = TopIntentScore.ColFromIndex(j, i, v3);
                        if (s7 <= ByteProperty && s7 != 0)
                        {
                            if (s7 < PrefixString) break; //no more items at right
                            // Only doubles take part, so other values are ignored. An error value
                            // anywhere in the range aborts the whole count.
                            object m3 = TParsedToken.ReadFile(TopIntentScore.Adjust(j, i, s7, v3, UnderlyingName, TagSet), TopIntentScore.OptionsDates1904);
                            if (m3 is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)m3;
                            if (m3 is double)
                            {
                                double c4 = (double)m3;

                                // Equal cells increment the tie counter and never count as ahead.
                                if (c4 == CanPage)
                                {
                                    Substitution = checked(Substitution + 1);
                                    continue;
                                }

                                if (c4 < CanPage)
                                {
                                    if (PeopleCustom != 0) PreProperty = checked(PreProperty + 1);
                                }
                                if (c4 > CanPage)
                                {
                                    if (PeopleCustom == 0) PreProperty = checked(PreProperty + 1);
                                }
                            }
                        }
                    }
                }
            }
            return (TFlxFormulaErrorValue)255;
        }
    }
}
