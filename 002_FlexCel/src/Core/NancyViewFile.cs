/*
 * Wraps an array of parsed formula tokens with a cursor, LiteralContent, which evaluation walks
 * from the end toward the start: each step pre-decrements the cursor and reads that token.
 * ProcessPackage, ReadByName and ParseNextToken reset the cursor to the array length before
 * evaluating. The popped token's Evaluate receives this same list, so it can move the shared
 * cursor further. ChangeDatabase turns .NET exceptions raised during evaluation into formula error
 * values. NoLayoutsTest deletes the token at the cursor and re-points indexes held by the
 * remaining tokens.
 */
using System;
using System.Collections;
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.Core
{
    ///<summary>
    /// Implements a List over an array.
    ///</summary>
    internal class NancyViewFile: IEnumerable
    {
        /// <summary>
        /// Null is treated like an empty list by Count, CallLocation, IntLength and the two bound
        /// checks.
        /// </summary>
        private TParsedToken[] FiltersGoHere;

        internal NancyViewFile(TParsedToken[] FilterBit)
        {
            FiltersGoHere = FilterBit;
        }

        internal int ContentType;

        /// <summary>
        /// Cursor into FiltersGoHere. After IntLength it is one past the last token, because
        /// GenTypedArgs decrements before reading. StartBlock's -1 sits before the first token,
        /// because RenderZoomIn increments before reading.
        /// </summary>
        private int LiteralContent;

        internal void IntLength()
        {
            LiteralContent = FiltersGoHere == null ? 0 : FiltersGoHere.Length;
        }

        internal void StartBlock()
        {
            LiteralContent = -1;
        }

        internal int Calculate()
        {
            return LiteralContent;
        }

        internal void NotSupported(int Element)
        {
            LiteralContent = Element;
        }

        /// <summary>
        /// True when nothing remains to read backward: the cursor is at or before index 0, or there
        /// is no array.
        /// </summary>
        internal bool TryGetVal()
        {
            return FiltersGoHere == null || LiteralContent <= 0;
        }

        /// <summary>
        /// True when a forward read would run past the end, e.g. with four tokens and the cursor at
        /// 3.
        /// </summary>
        internal bool RenderString()
        {
            return FiltersGoHere == null || LiteralContent >= FiltersGoHere.Length - 1;
        }

        /// <summary>
        /// No bound check here; callers test LiteralContent &lt;= 0 first, so with the cursor at 1
        /// this returns the token at index 0.
        /// </summary>
        internal TParsedToken GenTypedArgs()
        {
            LiteralContent--;
            return FiltersGoHere[LiteralContent];
        }

        internal TParsedToken RenderZoomIn()
        {
            LiteralContent++;
            return FiltersGoHere[LiteralContent];
        }

        internal int Count { get { return FiltersGoHere == null ? 0 : FiltersGoHere.Length; } }
        internal bool CallLocation { get { return FiltersGoHere == null || FiltersGoHere.Length == 0; } }

        /// <summary>
        /// Needs the cursor on an existing token, otherwise raises an internal error before
        /// anything changes.
        /// </summary>
        internal void NoLayoutsTest()
        {
            if (LiteralContent < 0 || LiteralContent >= Count)
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            // e.g. with five tokens and the cursor at 2, tokens 4 and 3 move to slots 3 and 2,
            // tokens 1 and 0 stay, and the token at 2 is dropped.
            var resp = new TParsedToken[FiltersGoHere.Length - 1];
            for (int i = FiltersGoHere.Length - 1; i > LiteralContent; i--)
            {
                resp[i - 1] = FiltersGoHere[i];
                // Tokens after the removed one move down a slot, and any index they hold past the
                // removed position drops by one.
                Start4(FiltersGoHere[i], LiteralContent);
            }
            for (int i = LiteralContent - 1; i >= 0; i--)
            {
                resp[i] = FiltersGoHere[i];
                Start4(resp[i], LiteralContent);
            }
            FiltersGoHere = resp;
        }

        #region Adjusting
        /// <summary>
        /// Only these three token kinds hold positions into the list; a stored index equal to
        /// ShiftedIndex is left as is and only larger ones drop by one.
        /// </summary>
        public static void Start4(TParsedToken Storey, int ShiftedIndex)
        {
            var name = Storey as OperatorType;
            if (name != null)
            {
                if (name.InitialStart > ShiftedIndex) name.InitialStart--;
                return;
            }
            var mapper = Storey as EnumMapper;
            if (mapper != null)
            {
                for (int j = 0; j < mapper.HashProv.Length; j++)
                    if (mapper.HashProv[j] > ShiftedIndex) mapper.HashProv[j]--;
                return;
            }
            var conv = Storey as DateTimeConv;
            if (conv != null)
                if (conv.Encoded > ShiftedIndex) conv.Encoded--;
        }

        #endregion

        internal void GetObject()
        {
            LiteralContent--;
        }

        internal void GetMethodImpl(int Column)
        {
            LiteralContent = Column;
        }

        internal object ProcessPackage(CloneStampTool TokenPosition, TEvalState FilledRecipients, TEvaluationId RecipientCount)
        {
            IntLength();
            return EvaluateNext(TokenPosition, FilledRecipients, RecipientCount);
        }

        internal object ReadByName(CloneStampTool ClearMethodImpl, TRangeAggregator Execution, TEvalState RecipientAddress, TEvaluationId FullName)
        {
            IntLength();
            return ChangeDatabase(ClearMethodImpl, Execution, RecipientAddress, FullName);
        }

        internal object ParseNextToken(CloneStampTool SetOverflowElts, TEvalState SetSize, TEvaluationId CapacityIncrement)
        {
            IntLength();
            return CreateMe(SetOverflowElts, SetSize, CapacityIncrement);
        }

        internal object EvaluateNext(CloneStampTool Variables, TEvalState VariableData, TEvaluationId Values)
        {
            // Chooses which aggregator ChangeDatabase gets from two flags on the context.
            if (Variables.CurrentSearch || Variables.Aspect11 > 0) return ChangeDatabase(Variables, CShellLink.TheFactory, VariableData, Values);
            return ChangeDatabase(Variables, Yammer.FullPathName, VariableData, Values);
        }

        internal object ChangeDatabase(CloneStampTool CloneStampTool, TRangeAggregator FileStatus, TEvalState Sheets, TEvaluationId RowOrder)
        {
            // A null aggregator defers to EvaluateNext, which substitutes one of two aggregators
            // chosen by the context's flags.
            if (FileStatus == null) return EvaluateNext(CloneStampTool, Sheets, RowOrder);

            try
            {
                // An exhausted list yields #N/A instead of reading out of range.
                if (LiteralContent <= 0) return TFlxFormulaErrorValue.ErrNA;
                var lastToken = GenTypedArgs();

                return lastToken.Evaluate(this, CloneStampTool, FileStatus, Sheets, RowOrder);
            }
            catch (FlexCelException)
            {
                return TFlxFormulaErrorValue.ErrNA; //Misc Exceptions of our code
            }
            catch (FormatException)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            catch (OverflowException)
            {
                return TFlxFormulaErrorValue.ErrNum;
            }
            catch (ArithmeticException)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            catch (ArgumentOutOfRangeException)
            {
                return TFlxFormulaErrorValue.ErrNum;
            }
            catch (ArgumentException)
            {
                return TFlxFormulaErrorValue.ErrNum;
            }
        }

        internal object CreateMe(CloneStampTool CloneStampTool, TEvalState Sheets, TEvaluationId RowOrder)
        {
            if (LiteralContent <= 0) return TFlxFormulaErrorValue.ErrNA;
            var LastToken = GenTypedArgs();

            return LastToken.DeleteStreams(this, CloneStampTool, Sheets, RowOrder);
        }

        internal bool WriteRecord()
        {
            if (LiteralContent <= 0) return false;
            var LastToken = GenTypedArgs();

            return LastToken.Increment(this);
        }

        internal TParsedTokenList RegisterRef()
        {
            // A null array produces a list over null rather than an empty array.
            if (FiltersGoHere == null) return new TParsedTokenList(FiltersGoHere);

            // Each slot is filled by TestNoLock on the original token, so the new list holds
            // whatever each token returns for that call.
            var resp = new TParsedToken[FiltersGoHere.Length];
            for (int i = 0; i < resp.Length; i++)
                resp[i] = FiltersGoHere[i].TestNoLock();

            return new TParsedTokenList(resp);
        }


        /// <summary>
        /// Lists match when the counts agree and each slot holds the same instance, or a token that
        /// GetCursorPos accepts as equal. A null list never matches.
        /// </summary>
        internal bool GetUrls(TParsedTokenList OtherCollection)
        {
            if (OtherCollection == null) return false;
            if (OtherCollection.Count != Count) return false;
            for (int i = Count - 1; i >= 0; i--)
            {
                if (!ReferenceEquals(FiltersGoHere[i], OtherCollection.FailFace[i]))
                    if (!FiltersGoHere[i].GetCursorPos(OtherCollection.FailFace[i]))
                        return false;
            }
            return true;
        }

        internal void PseudoClass(int Count, int StartAt, AtomController Version)
        {
            // Replaces the token at the cursor with the result of GetBrush; the cast throws if
            // that token is not a CastExpression.
            FiltersGoHere[LiteralContent] = ((CastExpression)FiltersGoHere[LiteralContent]).GetBrush(Count, StartAt, Version);
        }

        /// <summary>
        /// Unlike PseudoClass, this adjusts the token at the cursor in place rather than replacing
        /// it.
        /// </summary>
        internal void MyTestCleanup(int Elements, int StartAt, AtomController Version)
        {
            ((CastExpression)FiltersGoHere[LiteralContent]).AddJobListener(Elements, StartAt, Version);
        }

        internal TParsedToken StopFetcher(int index)
        {
            return FiltersGoHere[index];
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return FiltersGoHere.GetEnumerator();
        }

        #endregion

        public void FileUrl()
        {
            // Overwrites the token at the cursor with a new token whose two integer values are 0
            // and whose flags are false.
            FiltersGoHere[LiteralContent] = new DbResult(TParsedTokenKind.TryBlockRole, 0, 0, false, false);
        }

        /// <summary>
        /// True only for a one-token list whose single token is a LeafIndex.
        /// </summary>
        internal bool AtomDollar3()
        {
            if (FiltersGoHere.Length != 1) return false;
            return FiltersGoHere[0] is LeafIndex;
        }

        internal void AddJoin()
        {
            // Raises a formula-invalid error whenever WriteRecord returns false, including when
            // the cursor is already at 0.
            if (!WriteRecord()) FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, "TFmInstruction");
        }

        internal void FindRulesets(string command, string OutpusAdfs)
        {
            // Both strings are handed to every token in array order.
            foreach (var nextToken in FiltersGoHere)
                nextToken.IsEndStmtAhead(command, OutpusAdfs);
        }
    }
}
