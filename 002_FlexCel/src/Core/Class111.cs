/*
 * Evaluates a subtotal-style function from a parsed token list. NamespaceInfo.Evaluate reads the
 * leading function number and notes whether it was offset by 100, then hands the code to TestFSync
 * in NewsSkill. TestFSync maps each code from 1 to 19 to one aggregation routine, and every
 * routine gets the same token list, cell context, derived evaluation state and evaluation id.
 * After a routine returns, SetLineInfo pops CurrentTotal entries from the list, and a failed pop
 * turns the result into #N/A. Start4 folds one value into a running result, according to which of
 * four aggregator objects it is given.
 */
using System;

namespace FlexCel.Core
{
    /// <summary>
	/// Base message class for SUBTOTAL() and AGGREGATE()
	/// </summary>
	internal class NewsSkill : PropertyKey
	{
        /// <summary>
        /// Creates a new NewsSkill.
        /// </summary>
        /// <param name="par">AtParam used to evaluate the instruction.</param>
        /// <param name="par2">Text for the dependency tree.</param>
        /// <param name="caller">Object that called the function. You can call back to this object.</param>
        /// <param name="par3">Number of sub arguments inside an array.</param>
        /// <param name="par4">True => I have the size of the range for arrays.</param>
        /// <param name="par5">True => I know I have an array as first argument, so no need to test it.</param>
		internal NewsSkill(int par, TParsedTokenKind par2, TFunctionAndCache caller, int par3, bool par4, bool par5): base(par, par2, caller, par3, par4, par5)
		{
		}

        /// <summary>
        /// Dispatches on checkSchema. The arguments left for the aggregation number FArgCount -
        /// CurrentTotal, so CurrentTotal counts the leading arguments that are not data, such as
        /// the function number.
        /// </summary>
        protected object TestFSync(TParsedTokenList expressionEvaluatorStack, TFormulaCellContext IStackSaver, TEvalState private_min, ref TEvaluationId richTextEditor, int checkSchema, TEvalState dimension_proxies)
		{
			object obj = null;
			switch(checkSchema)
			{
				case 1:
					obj = WriteEnd(expressionEvaluatorStack, IStackSaver, Evaluator.ReadingMode, dimension_proxies, richTextEditor, false);
                    // Every branch ends with the same check: the aggregation result is kept only
                    // if CurrentTotal entries can then be popped from the list; otherwise #N/A
                    // replaces it, even when obj holds a valid number.
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 2:
					obj = WriteEnd(expressionEvaluatorStack, IStackSaver, ArrayPtr.Elemtype, dimension_proxies, richTextEditor, true);
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 3:
					obj = WriteEnd(expressionEvaluatorStack, IStackSaver, GetSubstring.SubstituteGuid, dimension_proxies, richTextEditor, true);
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 4:
					// Codes 4, 5, 6 and 9 go through the inherited evaluation with the aggregators
					// that Start4 treats as maximum, minimum, product and sum respectively.
					obj = base.Evaluate(expressionEvaluatorStack, IStackSaver, LeafDefArg.MinErrDist, dimension_proxies, richTextEditor);
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 5:
					obj = base.Evaluate(expressionEvaluatorStack, IStackSaver, ZoomTool.DecimalCtorInt, dimension_proxies, richTextEditor);
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 6:
					obj = base.Evaluate(expressionEvaluatorStack, IStackSaver, ClassLayout.MockLog, dimension_proxies, richTextEditor); 
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 7:
					// Codes 7 and 8, and likewise 10 and 11, call the same routine and differ only
					// in the 1 or 0 passed as a flag.
					obj = SsaFormBuilder.GetNestedTypes(FArgCount - CurrentTotal, false, 1, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 8:
					obj = SsaFormBuilder.GetNestedTypes(FArgCount - CurrentTotal, false, 0, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 9:
					obj = base.Evaluate(expressionEvaluatorStack, IStackSaver, CompatMixins.ErrorText, dimension_proxies, richTextEditor); 
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 10:
					obj = TVarianceFunction.GetFakePeoples(FArgCount, CurrentTotal, false, false, 1, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 11:
					obj = TVarianceFunction.GetFakePeoples(FArgCount, CurrentTotal, false, false, 0, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
				case 12:
					obj = ObjChain2.ConvertToList(expressionEvaluatorStack, IStackSaver, FArgCount - CurrentTotal, dimension_proxies, richTextEditor); 
                    if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
                    return obj;
                case 13:
					obj = Compiler.StartUndoGroup(FArgCount - CurrentTotal, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
					if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
					return obj;
				case 14:
					// Codes 14 to 19 accept exactly two remaining arguments. For example,
					// FArgCount 3 with CurrentTotal 1 passes, while FArgCount 4 returns #VALUE!
					// before anything is evaluated or popped.
					if(FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					obj = ProductsModule.TestReturn(true, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
					if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
					return obj;
				case 15:
					if(FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					obj = ProductsModule.TestReturn(false, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
					if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
					return obj;
				case 16:
					if(FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					obj = SendMailJob.OnDeleted(false, false, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
					if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
					return obj;
				case 17:
					if(FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					obj = SendMailJob.OnDeleted(true, false, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
					if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
					return obj;
				case 18:
					if(FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					obj = SendMailJob.OnDeleted(false, true, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
					if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
					return obj;
				case 19:
					if(FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
					obj = SendMailJob.OnDeleted(true, true, expressionEvaluatorStack, IStackSaver, dimension_proxies, richTextEditor); 
					if (!SetLineInfo(expressionEvaluatorStack)) return TFlxFormulaErrorValue.ErrNA;
					return obj;

				// Reached for codes of zero or below, or above 19. The context is told the
				// functionality is not implemented before #VALUE! is returned.
				default:
                    IStackSaver.ListIterations(TUnsupportedFormulaErrorType.FunctionalityNotImplemented, FFunction.RegexType);
					return TFlxFormulaErrorValue.ErrValue;

			}
		}

        /// <summary>
        /// Pops CurrentTotal entries one at a time and stops at the first failed Retrieve. With
        /// CurrentTotal 0 it succeeds without touching the list.
        /// </summary>
        private bool SetLineInfo(TParsedTokenList expressionEvaluatorStack)
        {
            for (int i = 0; i < CurrentTotal; i++)
            {
                if (!expressionEvaluatorStack.Retrieve()) return false;
            }
            return true;
        }


        /// <summary>
        /// FoundAssignment1 marks the first value seen. For maximum, minimum and product it
        /// overwrites main outright, while the sum always adds to whatever main holds. Any other
        /// aggregator leaves main unchanged.
        /// </summary>
        internal override void Start4(double val, ref double main, bool FoundAssignment1, TRangeAggregator rep2)
        {
            if (rep2 == LeafDefArg.MinErrDist)
            {
                if (FoundAssignment1 || val > main) main = val;
            }
            else if (rep2 == ZoomTool.DecimalCtorInt)
            {
                if (FoundAssignment1 || val < main) main = val;
            }
            else if (rep2 == CompatMixins.ErrorText)
            {
                main = main + val;
            }
            else if (rep2 == ClassLayout.MockLog)
            {
                // Product trace: the values 2 then 3 give main 2 from the first-value branch, then
                // 2 * 3 = 6.
                if (FoundAssignment1) main = val; else main = main * val;
            }

        }
    }

    /// <summary>
    /// Implements SUBTOTAL();
    /// </summary>
    internal sealed class NamespaceInfo : NewsSkill
    {

        /// <summary>
        /// Creates a new NamespaceInfo.
        /// </summary>
        /// <param name="par">AtParam used to evaluate the instruction.</param>
        /// <param name="par2">Text for the dependency tree.</param>
        /// <param name="caller">Object that called the function. You can call back to this object.</param>
        internal NamespaceInfo(int par, TParsedTokenKind par2, TFunctionAndCache caller)
            : base(par, par2, caller, 1, false, false)
		{
		}

		/// <summary>
		///		Evaluates the function and returns its result.
		/// </summary>
		internal override object Evaluate(TParsedTokenList pn, TFormulaCellContext am, TRangeAggregator si, TEvalState ls, TEvaluationId watcher)
		{
            // The position recorded here is handed to FillProperties once the function number,
            // which lies past the data arguments, has been read.
            int at_param = pn.AssignTest();

            // Skips the FArgCount - CurrentTotal data arguments so that the next evaluation
            // reaches the function number. A failed skip gives #N/A.
            for (int i = CurrentTotal; i < FArgCount; i++)
            {
                if (!pn.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            }

			object obj = pn.EvaluateNext(am, ls, watcher);
			if(obj is TFlxFormulaErrorValue) return obj;

            int value;
            TFlxFormulaErrorValue result;
            // The function number must convert to an int. On failure, the error produced by the
            // conversion is returned as is.
            if (!TParsedToken.ApplyInputType(obj, out value, out result)) return result;

            pn.FillProperties(at_param);

			// The aggregation runs with a state derived from ls, with TotalCount set and Markers
			// cleared unless the code is above 100.
			TEvalState newAE = ls.Redraw();
            newAE.TotalCount = true;
            newAE.Markers = false;

            // Codes above 100 are shifted down, so 109 becomes 9 with Markers set, while a plain 9
            // keeps Markers clear.
            if (value > 100)
            {
                value -= 100;
                newAE.Markers = true;
			}

			// Only codes up to 11 pass after the shift, so 112 becomes 12 and is rejected here.
			// Zero and negative values still pass this check and fall into the default branch of
			// TestFSync.
			if(value > 11) return TFlxFormulaErrorValue.ErrValue;

            return TestFSync(pn, am, ls, ref watcher, value, newAE);

		}
	}
}
