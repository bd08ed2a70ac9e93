/*
 * Holds a formula as an array of parsed tokens and a cursor that walks it, usually from the end
 * toward the start. The evaluation entry points reset the cursor to the token count, then pop the
 * last token and call into it with this list, so tokens can pop their own operands through the
 * same cursor. The result is then turned into a value or a formula error. Other methods copy or
 * compare the list, rewrite the token under the cursor, or drop one token and shift the stored
 * positions of the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// List of Formula Ast parsed items.
	/// </summary>
	internal class ChangePassword: IEnumerable
	{
        /// <summary>
        /// Token storage, walked by the cursor and shared with copies made by StaticMembers.
        /// </summary>
        [ValueBorrower]
        private NotFound[] Items;

        internal int NsSymbol;

        /// <summary>
        /// Cursor into Items; FindProperty sets it to the count, pops decrement it, and zero or
        /// less means nothing is left to read.
        /// </summary>
        private int Length;



        internal ChangePassword(NotFound[] items)
        {
            Items = items;
        }

        /// <summary>
        /// Puts the cursor just past the last token, so the next pop returns the final one; an
        /// empty or null list gives 0.
        /// </summary>
        internal void FindProperty()
        {
            Length = Items == null ? 0 : Items.Length;
        }

        internal void PassThruArray()
        {
            Length = -1;
        }

        internal int GetCredentials()
        {
            return Length;
        }

        internal void WriteLabelList(int pos)
        {
            Length = pos;
        }

        /// <summary>
        /// True when no token remains before the cursor, so a pop would have nothing to read.
        /// </summary>
        internal bool SimpleRuleTest()
        {
            return (Items == null || Length <= 0);
        }

        internal bool GetCurFile()
        {
            // True when the cursor sits on or past the last token, so a forward step has nothing
            // after it.
            return (Items == null || Length >= Items.Length - 1);
        }

        /// <summary>
        /// Pre-decrements and returns the token now under the cursor; with the cursor at 3 it
        /// returns Items[2] and leaves the cursor at 2.
        /// </summary>
        [return:Borrower]
        internal NotFound ResetImports()
        {
            --Length;
            return Items[Length];
        }

        /// <summary>
        /// Pops like ResetImports but also steps over ManyRegSym2 tokens, leaving the cursor on the
        /// first other token found below.
        /// </summary>
        [return:Borrower]
        internal NotFound ZoomIn()
        {
            --Length;

            while (Length >= 0 && Items[Length] is ManyRegSym2)
                --Length;

            return Items[Length];
        }

        /// <summary>
        /// Looks back from the cursor past ManyRegSym2 tokens without moving it, and returns null
        /// when only those, or nothing, lie below.
        /// </summary>
        [return:Borrower]
        internal NotFound CreateServer()
        {
            int i = Length - 1;
            while (i >= 0 && Items[i] is ManyRegSym2)
                --i;

            if (i < 0) return null;
            return Items[i];
        }

        /// <summary>
        /// Steps the cursor forward one place and returns that token.
        /// </summary>
        [return:Borrower]
        internal NotFound GetWebRoot()
        {
            ++Length;
            return Items[Length];
        }

        internal int PostComments
        {
            get{ return Items == null ? 0: Items.Length;}
        }

        internal bool Lowercase
        {
            get{ return (Items == null || Items.Length == 0);}
        }

        /// <summary>
        /// Restores the original order of the list (invert it again and delete arrays). 
        /// After calling this, the current list is no longer usable.
        /// </summary>
        internal void IntLength()
        {
            // The cursor must name an existing token, because that token is the one dropped.
            if (Length < 0 || Length >= PostComments) FlxMessages.ThrowException(FlxErr.ErrInternal);

            // The new array is one shorter; with 5 tokens and the cursor at 2, Items[4] and
            // Items[3] move to slots 3 and 2, Items[1] and Items[0] keep their slots, and Items[2]
            // is gone.
            NotFound[] items = new NotFound[Items.Length - 1];

            for (int i = (Items.Length - 1); i > Length; --i)
            {
                items[i - 1] = Items[i];
                // Each kept token gets its stored positions adjusted for the removed slot.
                ReadForType(Items[i], Length);
            }
            for (int i = Length - 1; i >= 0; --i)
            {
                items[i] = Items[i];
                ReadForType(items[i], Length);
            }
            Items = items;
        }

        /// <summary>
        /// Decrements any position a token holds that lies above pos, so with pos 2 a stored 4
        /// becomes 3 while 2 or below stays; tokens of other types are left unchanged.
        /// </summary>
        public static void ReadForType(NotFound tk, int pos)
        {
            GroupByBuilder subFormula = tk as GroupByBuilder;
            if (subFormula != null)
            {
                if (subFormula.LoggerName > pos) --subFormula.LoggerName;
                return;
            }

            JToken arrayToken = tk as JToken;
            if (arrayToken != null)
            {
                for (int i = 0; i < arrayToken.ToType.Length; i++)
                    if (arrayToken.ToType[i] > pos) --arrayToken.ToType[i];
                return;
            }

            FileUtils refToken = tk as FileUtils;
            if (refToken != null)
            {
                if (refToken.Mappers > pos) --refToken.Mappers;
                return;
            }
        }

        internal void Process32Next()
        {
            --Length;
        }

        internal void ActiveBuffer3(int pos)
        {
            Length = pos;
        }

        /// <summary>
        /// Calculates the value when we don't care if we are using a scalar or an array formula.
        /// </summary>
		internal object IsInline(DoubleOps CompareToValue, TEvalState DialogName, CodeTimer Deletetrigger)
        {
			FindProperty();
            return	Reshow(CompareToValue, DialogName, Deletetrigger);
        }

        /// <summary>
        /// Calculates the value assuming it is an scalar formula.
        /// </summary>
		internal object PopBlock(DoubleOps IsGuid, MisfireHandler StrokeText, TEvalState SqlDbType, CodeTimer CreatingStream)
        {
            FindProperty();
			return PeekByte(IsGuid, StrokeText, SqlDbType, CreatingStream);
        }

        /// <summary>
        /// Calculates the value assuming it is an array formula.
        /// </summary>
		internal object NotPseudoClass(DoubleOps Preferred, TEvalState IsFrozen, CodeTimer ExitKindToken)
        {
            FindProperty();
			return AddUndefine(Preferred, IsFrozen, ExitKindToken);
        }

        internal object Reshow(DoubleOps ReferencedType, TEvalState TimeoutDefault, CodeTimer ErrorCode)
        {
            // Division or a positive Gender selects one handler, any other state the other, and
            // that handler is passed back into PeekByte.
            if (ReferencedType.Division || ReferencedType.Gender > 0)
            {
                return PeekByte(ReferencedType, SeatTypeName.Operator, TimeoutDefault, ErrorCode);

            }
            else
            {
                return PeekByte(ReferencedType, PossibleMatch.FIsParam, TimeoutDefault, ErrorCode);
            }
        }

        internal object PeekByte(DoubleOps TrueBool, MisfireHandler ImageFileName, TEvalState OnceProperties, CodeTimer UserStackFrame)
        {
            // A null handler is replaced through Reshow.
            if (ImageFileName == null) return Reshow(TrueBool, OnceProperties, UserStackFrame);

            try
            {
                // With no token left before the cursor the result is #N/A.
                if (Length <= 0)
                    return TFlxFormulaErrorValue.ErrNA;
                double rk;
                object result = ResetImports().TryGetType(this, TrueBool, ImageFileName,
                    OnceProperties, UserStackFrame);
                // NaN or infinite numbers are reported as #NUM! rather than passed on.
                if (FlxUtils.IsValType<double>(result, out rk))
                {
                    if (double.IsNaN(rk) || double.IsInfinity(rk)) return TFlxFormulaErrorValue.ErrNum;
                }
                return result;
            }
            #region Catches
            catch (FlexCelException)
            {
                return TFlxFormulaErrorValue.ErrNA;
            }
            catch (System.FormatException)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            catch(System.OverflowException)
            {
                // OverflowException derives from ArithmeticException, so it is caught first and
                // gives #NUM!; other arithmetic failures give #VALUE!.
                return TFlxFormulaErrorValue.ErrNum;
            }
            catch(System.ArithmeticException)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            catch(System.ArgumentOutOfRangeException)
            {
                return TFlxFormulaErrorValue.ErrNum;
            }
            catch(System.ArgumentException)
            {
                return TFlxFormulaErrorValue.ErrNum;
            }
            #endregion
        }

        internal object AddUndefine(DoubleOps VarCallsites, TEvalState HasRows, CodeTimer StorageSize)
        {
            // Array evaluation pops the last token too, but unlike PeekByte it does not turn
            // exceptions or NaN results into error values.
            if (Length <= 0)
                return TFlxFormulaErrorValue.ErrNA;

            return ResetImports().GetSetting3(this, 
                VarCallsites, HasRows, StorageSize);
        }

		/// <summary>
		/// Asks the last token whether it passes CommonHandle; an empty list gives false, and the
		/// cursor must already be set by the caller.
		/// </summary>
		internal bool TestMapGuid()
		{
            if (Length <= 0)
                return false;

			return ResetImports().CommonHandle(this);
		}

		internal ChangePassword StaticMembers()
		{
			// The new list shares this token array; its cursor starts at 0.
			return new ChangePassword(Items);
		}

        /// <summary>
        /// Gives a copy whose tokens each come from DefineParam, so changes to those tokens do not
        /// reach this list.
        /// </summary>
        internal ChangePassword DeleteTeam()
        {
            if (Items == null)
                return new ChangePassword(Items);

            NotFound[] tks = new NotFound[Items.Length];
            for (int i = 0; i < tks.Length; ++i)
            {
                tks[i] = Items[i].DefineParam();
            }
            return new ChangePassword(tks);
        }


        /// <summary>
        /// Equal when the counts match and each pair is the same object or MyExCommand accepts it;
        /// two empty lists are equal.
        /// </summary>
        internal bool RemoveLine(ChangePassword other)
        {
            if (other == null) return false;
            if (other.PostComments != PostComments)
                return false;

            for (int i = PostComments - 1; i >= 0; --i)
            {
                if (Items[i] != other.Items[i] && !Items[i].MyExCommand(other.Items[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// The token under the cursor must be a PropertyRule, otherwise the cast throws; it is
        /// replaced by what RequestDone returns.
        /// </summary>
        internal void HandleResize(int chr, int FontSize, ExitDelegate sr)
        {
            Items[Length] = ((PropertyRule)Items[Length]).RequestDone(chr, FontSize, sr);
        }

        /// <summary>
        /// Same cast as HandleResize, but the token is only updated through AddMessageImpl, not
        /// replaced.
        /// </summary>
        internal void IListSmokeTest(int ecode, int n, ExitDelegate sr)
        {
            ((PropertyRule)Items[Length]).AddMessageImpl(ecode, n, sr);
        }

        internal NotFound Equality2(int i)
        {
            return Items[i];
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        #endregion

        #region Internal Functions required for validation

        /// <summary>
        /// Overwrites the token under the cursor with a new RootAuto built from fixed arguments.
        /// </summary>
        public void CanDrop()
        {
            Items[Length] = new RootAuto(OAuthProvider.JobtypeField, 0, 0, false, false);
        }

        /// <summary>
        /// True only for a single-token formula whose token is a JsonLists.
        /// </summary>
        internal bool OpenWrite()
        {
            if (Items.Length != 1) return false;

            return (Items[0] is JsonLists);
        }

		/// <summary>
		/// Throws a formula-invalid error when TestMapGuid rejects the formula.
		/// </summary>
		internal void GetExactType()
		{
			if (!TestMapGuid())
				FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, "");
		}

        /// <summary>
        /// Passes both strings to each token in turn.
        /// </summary>
        internal void SetData(string UserUrl, string ActualPolicies)
        {
            for (int i = 0; i < Items.Length; i++)
            {
                Items[i].ContainsSingle(UserUrl, ActualPolicies);
            }
        }
        #endregion
    }
}
