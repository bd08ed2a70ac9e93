/*
 * Holds a formula's parsed tokens in one array with one cursor, FPosition, which evaluation moves
 * backward from the end. The evaluation entry points place the cursor past the last token, step
 * back one token and pass the list itself into that token's evaluation, so the token works on the
 * same cursor. Exceptions thrown while a token is evaluated become spreadsheet error values. Other
 * members copy or compare lists, replace the token at the cursor in place, and remove a token
 * while adjusting the indexes stored in the remaining tokens.
 */
using System;
using System.Collections;

namespace FlexCel.Core
{
    internal class TParsedTokenList: IEnumerable
	{
        /// <summary>
        /// Token array shared by every cursor operation; it may be null, which Count, IsEmpty and
        /// the bounds checks treat as an empty list.
        /// </summary>
        [ValueBorrower]
        private TParsedToken[] FTokens;

        internal int UsernameTarget;

        /// <summary>
        /// Cursor into FTokens. Reading backward decrements it before indexing, so the value Length
        /// means nothing has been read yet and 0 means nothing is left to read.
        /// </summary>
        private int FPosition;

        /// <summary>
        /// Keeps the given array itself rather than a copy, so a caller passing an existing array
        /// shares it with this list; the cursor starts at 0.
        /// </summary>
        internal TParsedTokenList(params TParsedToken[] IndentCaseBody)
		{
			FTokens = IndentCaseBody;
		}

        internal void AddEdgeToSEL()
        {
            // Places the cursor one past the last token, so the first DoDecode returns the last
            // token.
            FPosition = FTokens == null ? 0 : FTokens.Length;
        }

        internal void CalculateTotal()
        {
            FPosition = -1;
        }

        internal int AssignTest()
        {
            return this.FPosition;
        }

        internal void FillProperties(int Surname)
        {
            FPosition = Surname;
        }

        internal bool AddVariables()
        {
            // True when there is nothing left to read backward.
            return FTokens == null || FPosition <= 0;
        }

        internal bool TestVersion12()
        {
            // True when there is nothing left to read forward; with 3 tokens this holds once the
            // cursor is at 2.
            return FTokens == null || FPosition >= FTokens.Length - 1;
        }

        [return: Borrower]
        internal TParsedToken DoDecode()
        {
            // Steps back before reading, so with the cursor at Length this returns the last token.
            FPosition--;
            return FTokens[FPosition];
        }

        [return: Borrower]
        internal TParsedToken DispatchRead()
        {
            FPosition--;
            // Skips EnumMember tokens while moving the cursor, leaving the cursor on the token
            // that is returned.
            while (FPosition >= 0 && (FTokens[FPosition] is EnumMember))
            {
                FPosition--;
            }

            return FTokens[FPosition];
        }

        [return: Borrower]
        internal TParsedToken DelayAction()
        {
            // Looks at the previous non-EnumMember token without moving the cursor, and returns
            // null when there is none.
            int Execution = FPosition - 1;
            while (Execution >= 0 && (FTokens[Execution] is EnumMember))
            {
                Execution--;
            }
            if (Execution < 0) return null;
            return FTokens[Execution];
        }

        [return: Borrower]
        internal TParsedToken ExecuteHandler()
        {
            // Steps forward before reading, the mirror of DoDecode.
            FPosition++;
            return FTokens[FPosition];
        }

        internal int Count
        {
            get
            {
                if (FTokens == null) return 0;
                return FTokens.Length;
            }
        }

        internal bool IsEmpty
        {
            get
            {
                return FTokens == null || FTokens.Length == 0;
            }
        }

        internal void SkipWhitespace()
        {
            // Removes the token at the cursor. With 5 tokens and the cursor at 2, slots 3 and 4
            // move to 2 and 3, slots 0 and 1 stay, and the new array has 4 tokens.
            if (FPosition < 0 || FPosition >= Count) FlxMessages.ThrowException(FlxErr.ErrInternal);
            TParsedToken[] rpnh = new TParsedToken[FTokens.Length-1];
            for (int i = FTokens.Length-1; i > FPosition; i--)
            {
                rpnh[i - 1] = FTokens[i];
                // Tokens after the removed one move down a slot, so every stored index of 0 or
                // more in them is reduced by one.
                PopulateStore(FTokens[i], -1);
            }

            for (int i = FPosition - 1; i >= 0; i--)
            {
                rpnh[i] = FTokens[i];
                // Tokens before the removed one keep their slot; only their stored indexes that
                // point past the removed position are reduced.
                PopulateStore(rpnh[i], FPosition);
            }

            FTokens = rpnh;
        }


        /// <summary>
        /// Reduces by one each index held by a SearchCommands, Entity1 or BSONTypes token that is
        /// greater than Quotes; other token types are left as they are. Only the first matching
        /// type is handled.
        /// </summary>
        public static void PopulateStore(TParsedToken Decimal2, int Quotes)
        {
            SearchCommands p1 = Decimal2 as SearchCommands;
            if (p1 != null)
            {
                if (p1.MessageBuffer > Quotes) p1.MessageBuffer--;
                return;
            }

            Entity1 g = Decimal2 as Entity1;
            if (g != null)
            {
                for (int i = 0; i < g.ComparisonMask.Length; i++)
                {
                    if (g.ComparisonMask[i] > Quotes) g.ComparisonMask[i]--;
                }

                return;
            }

            BSONTypes b = Decimal2 as BSONTypes;
            if (b != null)
            {
                if (b.CatchBlockRole > Quotes) b.CatchBlockRole--;
                return;
            }
        }

        internal void ComposeEmail()
        {
            FPosition--;
        }

        internal void GetErrorNumber(int LockStatement)
        {
            FPosition = LockStatement;
        }

        /// <summary>
        /// Each of these entry points resets the cursor to the end before evaluating the whole
        /// list.
        /// </summary>
        internal object GetJsonPadding(TFormulaCellContext RawDocument, TEvalState AddNewLayer, TEvaluationId IsExpando)
        {
            AddEdgeToSEL();
            return EvaluateNext(RawDocument, AddNewLayer, IsExpando);
        }

        internal object ReplaceChar1(TFormulaCellContext SecondOne, TRangeAggregator IsDeclared, TEvalState AuthType, TEvaluationId FavIcon)
        {
            AddEdgeToSEL();
            return EvaluateNextWith(SecondOne, IsDeclared, AuthType, FavIcon);
        }

        internal object DoNotLog(TFormulaCellContext Combinator, TEvalState TimeReporter, TEvaluationId RemoveMethod)
        {
            AddEdgeToSEL();
            return TestMonthShift(Combinator, TimeReporter, RemoveMethod);
        }

        internal object EvaluateNext(TFormulaCellContext IsAssembly, TEvalState RequestHeaders, TEvaluationId HttpNotFound)
		{
            // Picks the aggregator from the context: PositionMode.TheDescription when
            // CurrentSearch is set or WwwForm is positive, otherwise ContinueType.NextPos.
            if (IsAssembly.CurrentSearch || IsAssembly.WwwForm > 0) return EvaluateNextWith(IsAssembly, PositionMode.TheDescription, RequestHeaders, HttpNotFound);
            return EvaluateNextWith(IsAssembly, ContinueType.NextPos, RequestHeaders, HttpNotFound);
		}

        internal object EvaluateNextWith(TFormulaCellContext UseCheckpoints, TRangeAggregator CurrentTool, TEvalState DataSubtype, TEvaluationId ObjectName)
		{
            // With no aggregator given, falls back to EvaluateNext, which chooses one.
            if (CurrentTool == null) return EvaluateNext(UseCheckpoints, DataSubtype, ObjectName);

		    try
			{
                // No token left to read gives #N/A instead of an index error.
                if (FPosition <= 0) return TFlxFormulaErrorValue.ErrNA;
                double d;
                object st1 = DoDecode().Evaluate(this, UseCheckpoints, CurrentTool, DataSubtype, ObjectName);
                if (FlxUtils.IsValType(st1, out d))
                {
                    // A numeric result that is NaN or infinite is reported as #NUM!.
                    if (double.IsNaN(d) || double.IsInfinity(d)) return TFlxFormulaErrorValue.ErrNum;
                }
                return st1;
			}
			catch (FlexCelException)
			{
                return TFlxFormulaErrorValue.ErrNA;
			}
			catch (System.FormatException)
			{
                return TFlxFormulaErrorValue.ErrValue;
			}
			catch (System.OverflowException)
			{
                return TFlxFormulaErrorValue.ErrNum;
			}
			catch (System.ArithmeticException)
			{
                return TFlxFormulaErrorValue.ErrValue;
			}
			catch (System.ArgumentOutOfRangeException)
			{
                return TFlxFormulaErrorValue.ErrNum;
			}
			catch (System.ArgumentException)
			{
                return TFlxFormulaErrorValue.ErrNum;
			}
		}

        internal object TestMonthShift(TFormulaCellContext PageBytes, TEvalState BundleInit, TEvaluationId RBracketToken)
        {
            // Same backward step as EvaluateNextWith, but calls ReadResolution on the token and
            // catches no exceptions.
            if (FPosition <= 0) return TFlxFormulaErrorValue.ErrNA;
            return DoDecode().ReadResolution(this, PageBytes, BundleInit, RBracketToken);
        }

        internal bool Retrieve()
        {
            // False when no token is left; otherwise the result of BIDivide on the previous token,
            // which also receives the list.
            if (FPosition <= 0) return false;
            return DoDecode().BIDivide(this);
        }
        
        internal TParsedTokenList IntroCard()
        {
            // Shares the same array but has its own cursor, starting at 0.
            return new TParsedTokenList(FTokens);
        }

        internal TParsedTokenList Reshow()
        {
            if (FTokens == null) return new TParsedTokenList(FTokens);
            TParsedToken[] Endianess = new TParsedToken[FTokens.Length];
            for (int i = 0; i < Endianess.Length; i++)
            {
                // Each token is replaced by the result of its own TestNoLock, giving a new array
                // with its own cursor.
                Endianess[i] = FTokens[i].TestNoLock();
            }

            return new TParsedTokenList(Endianess);
        }

        internal bool GetConsumerKey(TParsedTokenList WriterSettings)
        {
            if (WriterSettings == null) return false;

            // Lists are equal when they have the same length and each pair of tokens is either the
            // same object or matches through GetCursorPos; a null list never matches.
            if (WriterSettings.Count != Count) return false;
            for (int i = Count - 1; i >= 0; i--)
            {
                if (!Object.ReferenceEquals(FTokens[i], WriterSettings.FTokens[i]))
                {
                    if (!FTokens[i].GetCursorPos(WriterSettings.FTokens[i])) return false;
                }
            }

            return true;
        }

        internal void GetTimeout(int Venues, int WithTheSubject, AtomController AllDayLower)
        {
            // The token at the cursor must be a CastExpression; it is replaced by whatever
            // ModelDirective returns.
            FTokens[FPosition] = ((CastExpression)FTokens[FPosition]).ModelDirective(Venues, WithTheSubject, AllDayLower);

        }

        internal void GetJobNames(int ParentProperty, int EndRegexType, AtomController Friends)
        {
            ((CastExpression)FTokens[FPosition]).CreateTypeface(ParentProperty, EndRegexType, Friends);
        }

        internal TParsedToken FillFromStatic(int GitRepoRoot)
        {
            return FTokens[GitRepoRoot];
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumerates the raw token array, ignoring the cursor.
            return FTokens.GetEnumerator();
        }

        public void ReadUndefined()
        {

            // Overwrites the token at the cursor with an invalid cell reference token.
            FTokens[FPosition] = new PropertyGetter(TParsedTokenKind.InvalidCellReference, 0, 0, false, false);
        }

        internal bool TestFindByName()
        {
            // True only for a list holding exactly one token, and that token a WeatherInfo.
            if (FTokens.Length != 1) return false;
            return (FTokens[0] is WeatherInfo);
        }

        internal void TestOneInt64()
        {
            // Raises a formula-invalid error when Retrieve returns false, including when no token
            // is left.
            if (!Retrieve())
            {
                FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, "");
            }
        }

        internal void RemoveTail(string Typeface, string DataUri)
        {
            // Passes both strings to every token, regardless of the cursor.
            foreach (TParsedToken f in FTokens)
            {
                f.GetCaretLine( Typeface, DataUri);
            }
        }

    }
}
