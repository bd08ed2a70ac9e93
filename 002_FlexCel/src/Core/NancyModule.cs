/*
 * Holds a formula as an array of parsed tokens with a cursor, and evaluates it from the end
 * backwards. The starting methods put the cursor one past the last token. Each evaluation step
 * moves it back one token and calls that token's Evaluate or ReadResolution, passing the list
 * itself. Positions can be saved and restored to skip or revisit arguments. Tokens can also be
 * removed, replaced, copied or compared, and a removal renumbers the positions stored inside the
 * tokens that remain.
 */
using System;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class NancyModule : IEnumerable
    {
        #region Private Members
        /// <summary>
        /// A null array is allowed and is treated as empty by Count, BinaryData and the start and
        /// end checks.
        /// </summary>
        private TParsedToken[] tokens;

        internal int Filenames;
        private int position; //Current position (token being executed).
        #endregion

        internal NancyModule(TParsedToken[] expr)
        {
            tokens = expr;
        }

        internal void ToCSharp()
        {
            // Placing the cursor one past the last token makes the first backward step land on the
            // last token. A null array gives 0, where every step returns #N/A or false.
            position = tokens == null? 0: tokens.Length;
        }

        internal void HeaderCulture()
        {
            position = -1;
        }

        internal int CreateRule()
        {
            return position;
        }

        internal void FillProperties(int index)
        {
            position = index;
        }

        internal bool ReadMeta() //Is at start? can check -1 but left like this since it is more readeable.
        {
            return tokens == null || position <=0;
        }

        internal bool AddData() //Is at end?
        {
            // True on the last token or beyond it.
            return tokens == null || position >= tokens.Length - 1;
        }

       
        ///<summary>
        /// Moves the index to the previous position in the array and returns it.
        ///</summary>
        ///<returns></returns>
        internal TParsedToken OnMoveCaret()
        {
            // Position 0 would index -1 here, which is why the evaluation methods below check
            // position <= 0 before calling this.
            position--;
            return tokens[position];
        }

        ///<summary>
        /// Moves the index to the next position and returns the token in the new position.
        ///</summary>
        ///<returns></returns>
        internal TParsedToken ShowBalloon()
        {
            position++;
            return tokens[position];
        }

        internal int Count//Length of the array
		{
			get
			{
                return tokens == null? 0: tokens.Length;
			}
		}

        internal bool BinaryData //Is Empty
        {
            get
            {
                return tokens == null || tokens.Length == 0;
            }
        }

        internal void DisposeScript() //removes the current element. Position remains unchanged.
        {
            // An internal error is raised unless the cursor is on an existing token.
            if(position < 0 || position >= Count) FlxMessages.ThrowException(FlxErr.ErrInternal);

            // The copy runs in two halves. Tokens after the removed one shift down one slot,
            // tokens before it keep their slot, and every kept token has its stored positions
            // renumbered. Removing index 2 of 5 moves tokens 3 and 4 into slots 2 and 3.
            TParsedToken[] Temp = new TParsedToken[tokens.Length - 1];
            for (int i = tokens.Length - 1; i > position; i--)
            {
                Temp[i-1] = tokens[i];
                HashAttribute(tokens[i], position); //there might be tRefN tokens to trefN+1 which need to be fixed.
            }

            for (int i = position - 1; i >= 0; i--)
            {
                Temp[i] = tokens[i];
                HashAttribute(Temp[i], position); //there might be tRefN tokens to trefN+1 which need to be fixed.
            }

            tokens = Temp;
        }

        /// <summary>
        /// Lowers by one each stored position above the removed index, for the three token types
        /// handled here. After index 2 is removed, a SomeClass whose SwitchType is 4 becomes 3,
        /// while one holding 2 or less is unchanged.
        /// </summary>
        public static void HashAttribute(TParsedToken original, int removedToken)
        {
            SomeClass t = original as SomeClass;
            if (t != null)
            {
                if (t.SwitchType > removedToken) t.SwitchType--;
                return;
            }

            SparkleInvite rv= original as SparkleInvite;
            if (rv != null)
            {
                for (int i=0; i < rv.LastMouseXY.Length; i++)
                {
                   if (rv.LastMouseXY[i] > removedToken) rv.LastMouseXY[i]--;
                }
                return;
            }

            SqlMessageLog tsh = original as SqlMessageLog;
            if (tsh != null && tsh.Counts > removedToken) tsh.Counts--;
        }

        internal void ParseProperty() //Go back one position.
        {
            position--;
        }

        internal void RequestPurge(int newPosition)
        {
           position = newPosition;
        }

        internal object GenCodeUnboxed(TFormulaCellContext context, TEvalState Culture, TEvaluationId options)
        {
            ToCSharp();
            return EvaluateNext(context, Culture, options);
        }

        internal object GetIsComplete(TFormulaCellContext context, TRangeAggregator rowResults, TEvalState Culture, TEvaluationId options)
        {
            ToCSharp();
            return EvaluateNextWith(context, rowResults, Culture, options);
        }

        internal object MDCTest1(TFormulaCellContext context, TEvalState Culture, TEvaluationId options)
        {
            ToCSharp();
            return TestMonthShift(context, Culture, options);
        }

        internal object EvaluateNext(TFormulaCellContext context, TEvalState Culture, TEvaluationId options)
        {   
            // Contexts with ReuseSlot set or a positive WwwForm use the YOrigin aggregator; all
            // others use NextPos.
            if (context.ReuseSlot || context.WwwForm > 0)
                return EvaluateNextWith(context, UserModel.YOrigin, Culture, options);
            return EvaluateNextWith(context, ContinueType.NextPos, Culture, options);
        }

        internal object EvaluateNextWith(TFormulaCellContext context, TRangeAggregator thisRow, TEvalState Culture, TEvaluationId options)
        {
            if (thisRow == null)
                return EvaluateNext(context, Culture, options);

            // The order of the catch clauses matters. OverflowException derives from
            // ArithmeticException and ArgumentOutOfRangeException derives from ArgumentException,
            // so each specific clause must come before its base for its own mapping to apply.
            try
            {
                // Position 0 or below means there is no token left to read.
                if (position <= 0) return TFlxFormulaErrorValue.ErrNA;
                return OnMoveCaret().Evaluate(this, context, thisRow, Culture, options);
            }
            catch (FlexCelException) {return TFlxFormulaErrorValue.ErrNA;}
            catch(FormatException) {return TFlxFormulaErrorValue.ErrValue;}
            catch(OverflowException) {return TFlxFormulaErrorValue.ErrNum;}
            catch(ArithmeticException) {return TFlxFormulaErrorValue.ErrValue;}   //numbers that are too large to be represented by an IEEE number.  
            catch(ArgumentOutOfRangeException) {return TFlxFormulaErrorValue.ErrNum;}  //Like a negative sqrt.
            catch(ArgumentException) {return TFlxFormulaErrorValue.ErrNum;}   //We left these exceptions just to be safe. Especially datetime exceptions.
        }

        internal object TestMonthShift(TFormulaCellContext context, TEvalState Culture, TEvaluationId options)
        {
            if (position <= 0) return TFlxFormulaErrorValue.ErrNA;
            return OnMoveCaret().ReadResolution(this, context, Culture, options); //do not catch exceptions here. The callers need to know if an exception was thrown from the formula or not.
        }

        internal bool Retrieve()
        {
            if (position <= 0) return false;
            // Steps back one token and returns that token's TestEndOfFile answer; the result is
            // false when no token is left.
            return OnMoveCaret().TestEndOfFile(this);
        }

        internal TParsedTokenList StoreTrigger()
        {
            if (tokens == null) return new TParsedTokenList(tokens);
            TParsedToken[] result = new TParsedToken[tokens.Length];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = tokens[i].DoDecompile();
            }

            return new TParsedTokenList(result);
        }

        internal bool OnClickDock(TParsedTokenList o)
        {
            if (o == null) return false;
            if (o.Count != Count) return false;

            for (int i = Count - 1; i >= 0; i--)
            {
                // Tokens match when they are the same object or when HtmlEncode reports them
                // equal. The count check above keeps both lists the same length.
                if (tokens[i] != o.FailFace[i] && !tokens[i].HtmlEncode(o.FailFace[i]))
                    return false;
            }

            return true;
        }

         internal void GetILOffset(int workBookReference, int refSheet, NamedEnum name)
        {
            // The current token must be a FooRegistry, or the cast throws InvalidCastException. It
            // is replaced by what AddCookie returns, while ToScalar below changes the token in
            // place.
            tokens[position] = ((FooRegistry)tokens[position]).AddCookie(workBookReference, refSheet, name);
        }

        internal void ToScalar(int firstRow, int numRows, NamedEnum name)
        {
            ((FooRegistry)tokens[position]).DoDisable(firstRow, numRows, name);
        }

        internal TParsedToken StartAccepting(int row)
        {
            return tokens[row];
        }

        #region IEnumerable Members
        IEnumerator IEnumerable.GetEnumerator()
        {
            return tokens.GetEnumerator();
        }
        #endregion

        public void GetCallstack()
        {
            // Overwrites the current token with a new FieldMapper of kind JobtypeField.
            tokens[position] = new FieldMapper(TParsedTokenKind.JobtypeField, 0, 0, false, false);
        }

        internal bool StaticMembers()
        {
            if (tokens.Length != 1) return false;
            // True only for a formula made of a single CanvasRenderer token.
            return tokens[0] is CanvasRenderer;
        }

        internal void GetFileSet()
        {
            // Raises ErrFormulaInvalid when Retrieve finds nothing to step over.
            if (!Retrieve()) FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, "");
        }
    }
}
