/*
 * Handles a function token whose leading arguments are OPWrapper2 name tokens. Evaluate computes
 * no value itself: it moves the token list one position past its current height and returns a
 * Win32Error holding the list, that position and the evaluation state's VersionField. Diamond
 * reads the name tokens, checks their count and passes each to VersionField.DeleteObject,
 * returning 255 when every check passes. ResolveGetter relies on that result and then evaluates
 * the next token with CurrentSearch set. CompileScript gathers the names and copies the tokens
 * between two list positions, rewriting CombinerFunc references.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class AddSeats: TFunctionToken
    {
        internal AddSeats(int InvalidDSig, TParsedTokenKind DataContext, TFunctionAndCache Parents)
            :base (InvalidDSig, DataContext, Parents)
        {
        }

        internal override object Evaluate(TParsedTokenList SelectionLayer, TFormulaCellContext Assistant, TRangeAggregator HasIntent, TEvalState Expect, TEvaluationId IfNoneMatch)
        {
            // The list is moved one past its current height before Retrieve is checked; a false
            // Retrieve gives #N/A instead of the wrapped result.
            int oldStackHeight = SelectionLayer.AssignTest() + 1;
            SelectionLayer.FillProperties(oldStackHeight);
            if (!SelectionLayer.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

            return new Win32Error(SelectionLayer, oldStackHeight, Expect.VersionField);
        }

		internal TFlxFormulaErrorValue Diamond(TParsedTokenList SecondaryColor, TFormulaCellContext BoolProperty, TRangeAggregator LongValue, TEvalState IntRange, TEvaluationId SkipDbVerify)
		{
			// Saved so the finally block puts the list back at this height on every return path,
			// the early error returns included.
			int stackHeight = SecondaryColor.AssignTest();

            try
            {
                if (IntRange.VersionField.Valuefff == 0) return TFlxFormulaErrorValue.ErrCalc;
                // args has EventNumber - 1 slots, so a VersionField reporting more entries than
                // that is rejected with #VALUE before any token is read.
                if (IntRange.VersionField.IfUrlEquals() > EventNumber - 1) return TFlxFormulaErrorValue.ErrValue;

                SecondaryColor.LinkClicked();

                OPWrapper2[] args = new OPWrapper2[EventNumber - 1];
                int dim1 = 0;
                // Slots are filled from the highest index down, so the first token read goes to
                // EventNumber - 2; with EventNumber 4 the order is slots 2, 1, 0.
                for (int i = EventNumber - 2; i >= 0; i--)
                {

                    OPWrapper2 teIndex = SecondaryColor.EvaluateTest() as OPWrapper2;

                    // Any token that is not an OPWrapper2 stops the binding with #N/A; the finally
                    // block still restores the list.
                    if (teIndex == null) return TFlxFormulaErrorValue.ErrNA;

                    args[i] = teIndex;
                    // dim1 counts tokens with HoistedThis set; they can make up a shortfall in the
                    // check after the loop.
                    if (teIndex.HoistedThis) dim1++;
                }


                // The VersionField count plus the HoistedThis count must reach the slot count:
                // with 3 slots, a count of 2 passes with one HoistedThis token and fails with
                // none.
                if (IntRange.VersionField.IfUrlEquals() + dim1 < EventNumber - 1) return TFlxFormulaErrorValue.ErrValue;

                for (int i = 0; i < args.Length; i++)
                {
                    // Entries are passed in index order from 0 upward, each with its name and
                    // HoistedThis flag.
                    IntRange.VersionField.DeleteObject(i, args[i].ClientName, args[i].HoistedThis);
                }
            }
            finally
            {
                SecondaryColor.FillProperties(stackHeight);
            }

            // 255 is the success marker that ResolveGetter compares against; any other value is an
            // error to hand back.
            return (TFlxFormulaErrorValue)255;
		}

        internal object ResolveGetter(TParsedTokenList DataType, TFormulaCellContext IsWin32, TRangeAggregator ArrowVisible, TEvalState IsImport, TEvaluationId Whatever)
        {
			TFlxFormulaErrorValue error = this.Diamond(DataType, IsWin32, ArrowVisible, IsImport, Whatever);
        	if (error != (TFlxFormulaErrorValue)255) return error;
			
			// CurrentSearch is set on the context that Comment() returns, and that context, not
			// IsWin32, is used for the evaluation.
			TFormulaCellContext tokenState = IsWin32.Comment();
			tokenState.CurrentSearch = true;
			return DataType.EvaluateNext(tokenState, IsImport, Whatever);
        }

        public TParsedToken[] CompileScript(TParsedTokenList AddressFamily, TypePattern DoubleNull)
        {
            // Names are compared ignoring case, so names that differ only in case count once.
            HashSet<string> myArgs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int stackHeight1 = AddressFamily.AssignTest();
            AddressFamily.LinkClicked();

            for (int i = EventNumber - 2; i >= 0; i--)
            {

                OPWrapper2 teIndex = AddressFamily.EvaluateTest() as OPWrapper2;

                if (teIndex == null) return CustomLanguage.AppendLabel<TParsedToken>();
                myArgs.Add(teIndex.ClientName);
            }

			// stackHeight2 is the position after the names were read; the list is then returned to
			// stackHeight1, and every token from stackHeight2 to stackHeight1 inclusive is copied,
			// e.g. heights 7 and 10 give 4 tokens.
			int stackHeight2 = AddressFamily.AssignTest();
            AddressFamily.FillProperties(stackHeight1);

            TParsedToken[] replacedFunctions = new TParsedToken[stackHeight1 - stackHeight2 + 1];

            for (int stack = stackHeight2; stack <= stackHeight1; stack++)
            {
                TParsedToken v = AddressFamily.ValidateIndex(stack);
                CombinerFunc createVar = v as CombinerFunc;
                if (createVar != null)
                {
                    // CombinerFunc references go through IsCorlib with the collected names and
                    // DoubleNull; all other tokens are copied with TestNoLock.
                    replacedFunctions[stack - stackHeight2] = createVar.IsCorlib(myArgs, DoubleNull);
                }
                else
                {
                    replacedFunctions[stack - stackHeight2] = v.TestNoLock();
                }
            }
            return replacedFunctions;
        }
    }
}
