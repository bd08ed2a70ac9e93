/*
 * Base for functions that reorder the rows or columns of a range by key values. Evaluate first has
 * the subclass parse its parameters through InvokeObject, then evaluates the range. ReadSections
 * then builds one BasicBehavior per row, or per column when the by-column flag is set, and the
 * array is passed to CharacterClass.CtorNullMember. Finally the source is copied into the result
 * in the order given by each entry's TakeWhile. FromBgr and MoveItem help subclasses parse
 * scalar-or-vector integer arguments and sort directions.
 */
using System;
using System.Linq;

namespace FlexCel.Core
{
    internal abstract class DbMetadata: TFunctionToken
    {
        protected abstract object ReadSections(TFormulaCellContext ImageFormats, TEvalState BodyHandler, TEvaluationId IsImplicit, TCellRef MessageList, bool HasParams, BasicBehavior[] Denominator, TCellRef IsGetter, int[] FileBasename, TSortOrder[] CancelCommand, object[,] AccessorSecond, ArrayContainer[] EmployerIds);
        protected abstract object InvokeObject(TParsedTokenList ResponseLength, TFormulaCellContext OutputFile, TEvalState IsAbsolute, TEvaluationId EncodeMessage, out bool Modules, out TSortOrder[] ViewState, out int[] IsAccepted, out ArrayContainer[] ThisName);

        internal DbMetadata(int CustomerName, TParsedTokenKind AuthorityUrl, TFunctionAndCache LocalInfo)
            : base(CustomerName, AuthorityUrl, LocalInfo)
        {
        }

        internal override object Evaluate(TParsedTokenList BlacklistHosts, TFormulaCellContext OldProxy, TRangeAggregator InDocument, TEvalState UnitPrice, TEvaluationId AcceptTypes)
        {
            #region Calc_params
            bool Selectfield;
            TSortOrder[] SortOrders;
            int[] ListsType;
            ArrayContainer[] OptionsModule;
            //We need to evaluate the parameters BEFORE evaluating the range.
            object ParamsResult = InvokeObject(BlacklistHosts, OldProxy, UnitPrice, AcceptTypes, out Selectfield, out SortOrders, out ListsType, out OptionsModule);
            // A non-null result is a parameter error, returned before the range is read.
            if (ParamsResult != null) return ParamsResult;
            #endregion

            object[,] inputRange;
            int MaxRow;
            int MaxCol;
            TCellRef FieldsListRegion;
            TCellRef FullFieldsListRegion;
            TFlxFormulaErrorValue RangeError = TParsedToken.GetStackValue(BlacklistHosts, OldProxy, UnitPrice, AcceptTypes, out FieldsListRegion, out FullFieldsListRegion, out inputRange, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (RangeError != (TFlxFormulaErrorValue)255)
            {
                return RangeError;
            }

            object SizeResult;
            if (!TParsedToken.IsInReplace2(FieldsListRegion, FullFieldsListRegion, inputRange, out MaxRow, out MaxCol, out SizeResult))
            {
                return SizeResult;
            }

            // Selectfield sizes the array by columns; otherwise it is sized by rows.
            BasicBehavior[] NewDataFields = new BasicBehavior[Selectfield ? MaxCol : MaxRow];
            ParamsResult = ReadSections(OldProxy, UnitPrice, AcceptTypes, FieldsListRegion, Selectfield, NewDataFields, FullFieldsListRegion, ListsType, SortOrders, inputRange, OptionsModule);
            if (ParamsResult != null) return ParamsResult;

            // Output position i takes source line NewDataFields[i].TakeWhile, so the order this
            // call leaves the array in becomes the order of the result.
            CharacterClass.CtorNullMember<BasicBehavior>(NewDataFields);

            object[,] result = new object[MaxRow, MaxCol];

            // Region results are read back through Defaulto.Adjust rather than from inputRange.
            // With neither a region nor an array, the result is returned unfilled.
            if (FieldsListRegion != null)
            {
                if (Selectfield)
                {
                    Pluralize(result, OldProxy, UnitPrice, AcceptTypes, NewDataFields, FieldsListRegion, FullFieldsListRegion);
                }
                else
                {
                    ListChangesets(result, OldProxy, UnitPrice, AcceptTypes, NewDataFields, FieldsListRegion, FullFieldsListRegion);
                }
            }
            else if (inputRange != null)
            {
                if (Selectfield)
                {
                    GetDataFields(result, NewDataFields, inputRange);
                }
                else
                {
                    ReplyError(result, NewDataFields, inputRange);
                }
            }

            return result;
        }


        /// <summary>
        /// Parses a scalar, or a one-row or one-column array, of integers. DomainWildcard receives
        /// the element count before any element is passed on. IsWarnEnabled receives each index and
        /// value and rejects a value by returning false, which gives ErrValue. A SpecTestSub
        /// conversion failure returns its own error, and success returns 255.
        /// </summary>
        protected TFlxFormulaErrorValue FromBgr(object PropertyList, Action<int> DomainWildcard, Func<int, int, bool> IsWarnEnabled)
        {
            // ServiceAdded means the argument is absent: the method succeeds without calling
            // either delegate, so the caller's defaults stay.
            if (PropertyList is ServiceAdded) return (TFlxFormulaErrorValue)255;

            object[,] b = PropertyList as object[,];

            TFlxFormulaErrorValue a;
            if (b != null)
            {
                // An array with more than one row must have a single column: a 3x1 array gives
                // three entries, while a 2x2 array gives ErrValue. A single row of any width,
                // including 1x1, takes the else branch.
                if (b.GetLength(0) > 1)
                {
                    if (b.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrValue;
                    DomainWildcard(b.GetLength(0));
                    for (int i = 0; i < b.GetLength(0); i++)
                    {
                        int Expire;
                        if (!TParsedToken.SpecTestSub(b[i, 0], out Expire, out a)) { return a; }
                        if (!IsWarnEnabled(i, Expire)) return TFlxFormulaErrorValue.ErrValue;
                    }
                }
                else
                {
                    DomainWildcard(b.GetLength(1));
                    for (int i = 0; i < b.GetLength(1); i++)
                    {
                        int Expire;
                        if (!TParsedToken.SpecTestSub(b[0, i], out Expire, out a)) { return a; }
                        if (!IsWarnEnabled(i, Expire)) return TFlxFormulaErrorValue.ErrValue;
                    }
                }
            }
            else
            {
                // A scalar does not call DomainWildcard, so the caller's default length-1 array
                // receives it at index 0.
                int Expire;
                if (!TParsedToken.SpecTestSub(PropertyList, out Expire, out a)) { return a; }
                if (!IsWarnEnabled(0, Expire)) return TFlxFormulaErrorValue.ErrValue;
            }
            return (TFlxFormulaErrorValue)255;
        }

        /// <summary>
        /// -1 means descending; every other value means ascending.
        /// </summary>
        protected TSortOrder MoveItem(int TokenResponse)
        {
            return TokenResponse == -1 ? TSortOrder.Descending : TSortOrder.Ascending;
        }


        /// <summary>
        /// Row mode from an array: output row i is source row DataSubtypeId[i].TakeWhile, copied
        /// whole.
        /// </summary>
        private void ReplyError(object[,] Optimization, BasicBehavior[] DataSubtypeId, object[,] TimeSeconds)
        {
            for (int i = 0; i < TimeSeconds.GetLength(0); i++)
            {
                for (int j = 0; j < TimeSeconds.GetLength(1); j++)
                {
                    Optimization[i, j] = TimeSeconds[DataSubtypeId[i].TakeWhile, j];
                }
            }
        }

        /// <summary>
        /// Column mode from an array: output column j is source column GlobalLock[j].TakeWhile.
        /// </summary>
        private void GetDataFields(object[,] Guilty, BasicBehavior[] GlobalLock, object[,] CodeEditor)
        {
            for (int i = 0; i < CodeEditor.GetLength(0); i++)
            {
                for (int j = 0; j < CodeEditor.GetLength(1); j++)
                {
                    Guilty[i, j] = CodeEditor[i, GlobalLock[j].TakeWhile];
                }
            }
        }

        /// <summary>
        /// Row mode from a region: the loop bounds come from the span between Breakpoint and
        /// IsAtLineBegin, and each row offset is ServiceCfg[i].TakeWhile.
        /// </summary>
        private void ListChangesets(object[,] Information, TFormulaCellContext RawJson, TEvalState Member, TEvaluationId AliasToken, BasicBehavior[] ServiceCfg, TCellRef Breakpoint, TCellRef IsAtLineBegin)
        {
            for (int i = 0; i < IsAtLineBegin.GetterRole - Breakpoint.GetterRole + 1; i++)
            {
                for (int j = 0; j < IsAtLineBegin.Scrollable - Breakpoint.Scrollable + 1; j++)
                {
                    Information[i, j] = Breakpoint.Defaulto.Adjust(Breakpoint.FireMethod, Breakpoint.GetterRole + ServiceCfg[i].TakeWhile, Breakpoint.Scrollable + j, -1, Member, AliasToken);
                }
            }
        }

        /// <summary>
        /// Column mode from a region: each column offset is RepeatInterval[j].TakeWhile, and rows
        /// are read in place.
        /// </summary>
        private void Pluralize(object[,] SignReturnTo, TFormulaCellContext DataType, TEvalState CacheDecorator, TEvaluationId EmptyContent, BasicBehavior[] RepeatInterval, TCellRef IsProcessed, TCellRef Tokens)
        {
            for (int i = 0; i < Tokens.GetterRole - IsProcessed.GetterRole + 1; i++)
            {
                for (int j = 0; j < Tokens.Scrollable - IsProcessed.Scrollable + 1; j++)
                {
                    SignReturnTo[i, j] = IsProcessed.Defaulto.Adjust(IsProcessed.FireMethod, IsProcessed.GetterRole + i, IsProcessed.Scrollable + RepeatInterval[j].TakeWhile, -1, CacheDecorator, EmptyContent);
                }
            }
        }
    }
}
