/*
 * Defines formula token classes used while a parsed token list is evaluated. Two GetEventPrompt
 * subclasses compute a bitwise AND and a shift on long operands. Attributable turns a stored index
 * into a user function call, a named range looked up through an ExcelFile, or an error, and
 * several other tokens only hold indices that they compare in GetCursorPos. StackFieldExpr and
 * MvxWpfView save list positions with AssignTest, call TestOneInt64 per argument and go back with
 * FillProperties.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Core
{
	#region Writers

   /// <summary>
   /// Adds nothing to CloudTable; the constructor forwards its three arguments unchanged.
   /// </summary>
   internal sealed class MyController : CloudTable
    {


        internal MyController(TParsedTokenKind inInfo, TFunctionAndCache outInfo, int value) : base(inInfo, outInfo, value)
        {

        }
    }
    #region ConstNumber
    /// <summary>
    /// Passes 0 and 0xffffffffffff as both value pairs to GetEventPrompt, with both flags false.
    /// </summary>
    internal class LeafOEM2:GetEventPrompt
    {

        internal LeafOEM2(TParsedTokenKind opCodeIsGreaterThan, TFunctionAndCache opCodeIsLessThan):base(opCodeIsGreaterThan, opCodeIsLessThan, 0, 0xffffffffffff, 0, 0xffffffffffff, false, false)
        {
        }

        /// <summary>
        /// Bitwise AND of the operands; for example, 12 &amp; 10 gives 8.
        /// </summary>
        protected override object ColorizeLine(long lhs, long rhs)
        {
            return lhs & rhs;
        }
    }
    #endregion

    #region Shl
    /// <summary>
    /// Passes -53 and 53 as the first value pair and 0 and 0xffffffffffff as the second, with the
    /// first flag true.
    /// </summary>
    internal class HolderClass : GetEventPrompt
    {
        internal HolderClass(TParsedTokenKind opCodeIsGreaterThan, TFunctionAndCache opCodeIsLessThan)
            : base(opCodeIsGreaterThan, opCodeIsLessThan, -53, 53, 0, 0xffffffffffff, true, false)
        {
        }

        /// <summary>
        /// lhs is the shift amount and rhs the value: lhs 2 with rhs 3 gives 12, and lhs -2 with
        /// rhs 12 gives 3. A right shift of a long keeps the sign of rhs.
        /// </summary>
        protected override object ColorizeLine(long lhs, long rhs)
        {
            // A negative amount shifts right by its magnitude, a positive one shifts left.
            if (lhs < 0)
                return rhs >> (int)(-lhs);

            return rhs << (int)lhs;
        }
    }
    #endregion

    /// <summary>
    /// Token that refers to an entry through the index in Bookmarks; the function id goes to the
    /// base constructor.
    /// </summary>
    internal class Attributable : QSimAssert
    {
        internal int Bookmarks;

        internal Attributable(TParsedTokenKind inNumArgs, int inAttachId, int inFunctionId)
            : base(inNumArgs, inFunctionId)
        {
            Bookmarks = inAttachId;
        }

        /// <summary>
        /// Only the isDefiningName flag from OpenAsync is used; the returned list and the other
        /// outputs are dropped.
        /// </summary>
        internal override bool WarningDisable(TFormulaCellContext ctx)
        {
            string sheetName;
            string name;
            int nameIndex;
            bool isDefiningName;
            bool isNeedRecalc;

            ctx.Workbook.OpenAsync(Bookmarks, Codec, out sheetName, out name, out nameIndex, out isDefiningName, out isNeedRecalc);
            return isDefiningName;
        }


        /// <summary>
        /// Resolves Bookmarks through OpenAsync and puts the outcome in retVal. It returns true
        /// only when OpenAsync reports neither the recalculation flag nor a name and gives back a
        /// non-empty token list; every other path returns false, with the value or error in retVal.
        /// </summary>
        protected override bool RunQueries(TParsedTokenList processor, TFormulaCellContext stack, TRangeAggregator argumentCount, out object retVal, 
            out TParsedTokenList name, TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
        {

            string namedRangeSheetName;
            string namedRangeName;
            int namedRangeNameIndex;
            bool namedRangeIsDefiningName;
            bool namedRangeIsNeedRecalc;
            name = stack.Workbook.OpenAsync(Bookmarks, Codec, out namedRangeSheetName, out namedRangeName, out namedRangeNameIndex,
                out namedRangeIsDefiningName, out namedRangeIsNeedRecalc);

            // The recalculation flag takes precedence over everything else and yields #N/A.
            if (namedRangeIsNeedRecalc)
            {
                retVal = TFlxFormulaErrorValue.ErrNA;
                return false;
            }

            if (namedRangeName != null)
            {
                // A defining name that FindNamedRange also finds, either with 0 or with the
                // current sheet, gives #REF!. A name that is not a defined function gives whatever
                // WriteModuleTo returns; otherwise RemoveBuffer1 computes the value.
                if (namedRangeIsDefiningName)
                {
                    //User name.

                    if (stack.Workbook.FindNamedRange(namedRangeName, 0) >= 0 || stack.Workbook.FindNamedRange(namedRangeName, stack.Sheet) >= 0)
                    {
                        // The report is still made, but its return value is discarded in favour of
                        // #REF!.
                        WriteModuleTo(stack, TUnsupportedFormulaErrorType.MissingFunction, namedRangeName);
                        retVal = TFlxFormulaErrorValue.ErrRef;
                        return false;
                    }

                    if (!stack.Workbook.IsDefinedFunction(namedRangeName))
                    {
                        retVal = WriteModuleTo(stack, TUnsupportedFormulaErrorType.MissingFunction, namedRangeName);
                        return false;
                    }

                    retVal = RemoveBuffer1(namedRangeName, stack, flxModelHelper, flxConvertOptions);

                    return false;
                }

                // When the lookup by sheet name returns null, the code falls through to the
                // ExternalReference report below.
                ExcelFile existingFile = stack.Workbook.ByteAndUShort(namedRangeSheetName);
                if (existingFile != null)
                {
                    int nameIndex = existingFile.FindNamedRange(namedRangeName, namedRangeNameIndex);
                    // A name missing from the file clears the sheet name, so the next check
                    // returns #REF!.
                    if (nameIndex < 0)
                    {
                        namedRangeSheetName = null;
                        namedRangeNameIndex = -1;
                    }

                    if (namedRangeSheetName == null)
                    {

                        retVal = TFlxFormulaErrorValue.ErrRef;
                        return false;
                    }

                    // The file is looked up again by the same name and set through StackAnalysis
                    // on the context returned by XorOperator, not on stack.
                    TFormulaCellContext clonedCtx = stack.XorOperator();
                    ExcelFile sourceFile = stack.Workbook.ByteAndUShort(namedRangeSheetName);
                    if (sourceFile == null)
                    {
                        retVal = TFlxFormulaErrorValue.ErrRef;
                        return false;
                    }

                    clonedCtx.StackAnalysis(sourceFile);

                    // Even a computed value is returned with false; callers read it from retVal.
                    retVal = clonedCtx.Workbook.LogMessages(nameIndex, namedRangeNameIndex, argumentCount, flxModelHelper, flxConvertOptions);
                    return false;

                }

                //not found
                retVal = WriteModuleTo(stack, TUnsupportedFormulaErrorType.ExternalReference, namedRangeSheetName);
                return false;
            }

            //Nonexistent block. It could be a nonexistent sheet, table, or name.
            if (name == null || name.IsEmpty)
            {
                retVal = TFlxFormulaErrorValue.ErrName;
                return false;
            }

            // This is the only true return: the caller gets the token list through name, and
            // retVal is simply true.
            retVal = true;
            return true;
        }

        /// <summary>
        /// Equal only when the base comparison passes, the other token is an Attributable, and both
        /// hold the same Bookmarks.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken aortPreferenceHolder)
        {
            if (!base.GetCursorPos (aortPreferenceHolder)) return false;

            Attributable asEd = aortPreferenceHolder as Attributable;
            if (asEd == null) return false;

            if (asEd.Bookmarks != Bookmarks) return false;
            return true;
        }

        internal override int Jersey { get { return Bookmarks; } set { Bookmarks = value; } }
    }
    #endregion

    #region 3D References

    /// <summary>
    /// Holds a sheet index and a reference index, reports kind SudoRequired, compares both indices
    /// in GetCursorPos, and always evaluates to #N/A without reading further tokens.
    /// </summary>
    internal class MarkerBookmark : TParsedToken
    {

        internal int LastPaletteDir;
        internal int MiniToolStrip;
        internal MarkerBookmark(int inSheetIndex, int inRefIndex) : base(0) 
		{
            LastPaletteDir = inSheetIndex;
            MiniToolStrip = inRefIndex;
        }

        internal override TParsedTokenKind TokenKind { get { return TParsedTokenKind.SudoRequired; } }

        internal override bool GetCursorPos(TParsedToken cp)
        {
            if (!base.GetCursorPos(cp)) return false;

            MarkerBookmark asEd = cp as MarkerBookmark;
            if (asEd == null) return false;

            if (asEd.LastPaletteDir != LastPaletteDir || asEd.MiniToolStrip != MiniToolStrip) return false;
            return true;
        }

        internal override object Evaluate(TParsedTokenList flxFormulaCompilationManager, TFormulaCellContext position, TRangeAggregator argumentCount, 
            TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }
    }
    #endregion
    #region Function Namespaces
    /// <summary>
    /// The private constructor makes Binders the only instance, and TestNoLock returns that same
    /// object rather than a new one.
    /// </summary>
    internal class VimHost : EsDriveInfo
    {
        private VimHost() : base(0) { }
        internal override TParsedTokenKind TokenKind { get { return TParsedTokenKind.IndexerAccess; } }
        internal override TParsedToken TestNoLock() { return this; }
        internal static readonly VimHost Binders = new VimHost();
    }

    /// <summary>
    /// Reports kind OrgWrite and counts as equal only when the base comparison passes and both
    /// stored indices match.
    /// </summary>
    internal class JArray : EsDriveInfo
    {
        internal int FJobStore;
        internal int Invalid;
        internal JArray(int inSheetIndex, int inRefIndex): base(0)
        {
            FJobStore = inSheetIndex;
            Invalid = inRefIndex;
        }
        
        internal override TParsedTokenKind TokenKind { get { return TParsedTokenKind.OrgWrite; } }

        internal override bool GetCursorPos(TParsedToken cp)
        {
            if (!base.GetCursorPos(cp)) return false;

            JArray asEd = cp as JArray;
            if (asEd == null) return false;

            if (asEd.FJobStore != FJobStore || asEd.Invalid != Invalid) return false;
            return true;
        }
    }
    #endregion

    /// <summary>
    /// Adds an error value to the base token; tokens are equal only when the base comparison passes
    /// and the error values match.
    /// </summary>
    internal class IndexOption:MyColumnMapper
    {
        internal TFlxFormulaErrorValue BracketRegex;

        internal IndexOption(TParsedTokenKind opCodeIsGreaterThan, TFlxFormulaErrorValue matchExactly, int value): base(opCodeIsGreaterThan, value)
        {
            BracketRegex = matchExactly;
        }
        
        internal override bool GetCursorPos(TParsedToken cp)
        {
            if (!base.GetCursorPos(cp)) return false;

            IndexOption asEd = cp as IndexOption;
            if (asEd == null) return false;

            if (asEd.BracketRegex != BracketRegex) return false;
            return true;
        }

    }

    #region Filter
    /// <summary>
    /// Wraps a predicate object: Evaluate hands it to ScheduleJob, ReadResolution hands it to
    /// StopStopwatch, and both kinds it reports are CamelCase.
    /// </summary>
    internal sealed class HistogramRgb:WithStatement
    {
        [Alias("TFormulaValue")]
        readonly object aPredicate;

        internal HistogramRgb(string InFunctionName, object inDomain):base(InFunctionName)
        {
            aPredicate = inDomain;
        }

        internal override object Evaluate(TParsedTokenList flxFormulaCompilationManager, TFormulaCellContext position, TRangeAggregator argumentCount, 
            TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
        {
            return ScheduleJob(position, argumentCount, flxModelHelper, flxConvertOptions, aPredicate);
        }

        internal override object ReadResolution(TParsedTokenList flxFormulaCompilationManager, TFormulaCellContext position, TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
        {
            return StopStopwatch(position, aPredicate);
        }

        internal override bool GetCursorPos(TParsedToken cp)
        {
            if (!base.GetCursorPos(cp)) return false;

            HistogramRgb asEd = cp as HistogramRgb;
            if (asEd == null) return false;

            // == on object compares references, so two tokens holding equal but separately boxed
            // values are not equal.
            return asEd.aPredicate == aPredicate;
        }

        internal override TParsedTokenKind ShowToDoList { get { return TParsedTokenKind.CamelCase; } }
        internal override TParsedTokenKind Creator { get { return TParsedTokenKind.CamelCase; } }
        /// <summary>
        /// The new token shares the same predicate object and passes StartLocation as the function
        /// name.
        /// </summary>
        internal override TParsedToken TestNoLock() { return new HistogramRgb(StartLocation, aPredicate); }
    }
    #endregion

    #region Array
    /// <summary>
    /// Evaluate wraps the token list in a ScriptBundle instead of evaluating it now. Filter2 checks
    /// the argument tokens against VersionField before OnStepComplete evaluates the next token.
    /// </summary>
    internal class StackFieldExpr : TFunctionToken
    {

        internal StackFieldExpr(int minNumArgs, TParsedTokenKind maxNumArgs, TFunctionAndCache id)
            : base(minNumArgs, maxNumArgs, id)
        {

        }

        internal override object Evaluate(TParsedTokenList flxFormulaCompilationManager, TFormulaCellContext position, TRangeAggregator argumentCount, 
            TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
        {
            // The bundle starts one past the current position; if ProcessAllFor fails after moving
            // there, the result is #N/A.
            int indexStack = flxFormulaCompilationManager.AssignTest() + 1;
            flxFormulaCompilationManager.FillProperties(indexStack);
            if (!flxFormulaCompilationManager.ProcessAllFor()) return TFlxFormulaErrorValue.ErrNA;

            return new ScriptBundle(flxFormulaCompilationManager, indexStack, flxModelHelper.VersionField);
        }

        /// <summary>
        /// Returns an error, or the out-of-range value 255 to signal that all checks passed.
        /// </summary>
        internal TFlxFormulaErrorValue Filter2(TParsedTokenList flxFormulaCompilationManager, TFormulaCellContext ctx, TRangeAggregator argumentCount,
            TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
        {
            int indexIni = flxFormulaCompilationManager.AssignTest();
            try
            {
                if (flxModelHelper.VersionField.CreatedForm == 0) return TFlxFormulaErrorValue.ErrCalc; //not inside an array.
                // Having more values in VersionField than the ArgCount - 1 tokens read below gives
                // #VALUE!.
                if (flxModelHelper.VersionField.VaryByPolicies() > ArgCount - 1) return TFlxFormulaErrorValue.ErrValue;

                flxFormulaCompilationManager.TestOneInt64();

                GuidGenerator[] noneToks = new GuidGenerator[ArgCount - 1];
                int noneCount = 0;

                // Reads ArgCount - 1 tokens with RunAndWait and fills noneToks from the end down
                // to index 0. Any token that is not a GuidGenerator gives #N/A.
                for (int i = ArgCount - 2; i >= 0; i--)
                {
                    GuidGenerator t = flxFormulaCompilationManager.RunAndWait() as GuidGenerator;
                    if (t == null) return TFlxFormulaErrorValue.ErrNA; //For errors

                    noneToks[i] = t;
                    if (t.IsAutoLayout) noneCount++;
                }

                // Flagged tokens count toward the total. For example, ArgCount 4 means 3 tokens,
                // so VaryByPolicies 1 plus one IsAutoLayout token makes 2, which is below 3 and
                // gives #VALUE!.
                if (flxModelHelper.VersionField.VaryByPolicies() + noneCount < ArgCount - 1) return TFlxFormulaErrorValue.ErrValue;

                for (int i = 0; i < noneToks.Length; i++)
                {
                    flxModelHelper.VersionField.TestEditAlpha2(i, noneToks[i].StockCount, noneToks[i].IsAutoLayout);
                }

            }
            finally
            {
                // Runs on every exit, including the early error returns, so the list always goes
                // back to the position saved at the start.
                flxFormulaCompilationManager.FillProperties(indexIni);
            }

            return (TFlxFormulaErrorValue)255;
        }

        internal object OnStepComplete(TParsedTokenList flxFormulaCompilationManager, TFormulaCellContext ctx, TRangeAggregator argumentCount, TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
        {
            TFlxFormulaErrorValue ret = Filter2(flxFormulaCompilationManager, ctx, argumentCount, flxModelHelper, flxConvertOptions);
            // Any value other than 255 is an error and is returned without evaluating further.
            if ((int)ret != 255) return ret;

            // CurrentSearch is set on the context from XorOperator, not on ctx, before the next
            // token is evaluated.
            TFormulaCellContext clone = ctx.XorOperator();
            clone.CurrentSearch = true;
            object resp = flxFormulaCompilationManager.EvaluateNext(clone, flxModelHelper, flxConvertOptions);

            return resp;
        }

        /// <summary>
        /// Collects the StockCount names of the ArgCount - 1 GuidGenerator tokens, then copies the
        /// tokens from where reading stopped up to the saved start. DateTimeUtils tokens go through
        /// ResumeJob with those names, and the rest through TestNoLock.
        /// </summary>
        public TParsedToken[] TheFirstRoute(TParsedTokenList processor, InstanceOption ofType)
        {
            // The set is case-insensitive, so Sum and SUM count as one name.
            System.Collections.Generic.HashSet<string> names = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int indexOfTokensToEvaluate = processor.AssignTest();
            processor.TestOneInt64();


            for (int i = ArgCount - 2; i >= 0; i--)
            {
                GuidGenerator t = processor.RunAndWait() as GuidGenerator;
                // A token that is not a GuidGenerator ends the method with the
                // ArraySeq.AddDeclarator result, and nothing is copied.
                if (t == null) return ArraySeq.AddDeclarator<TParsedToken>();

                names.Add(t.StockCount);
            }

            int indexIfTokenReturnedCall = processor.AssignTest();
            processor.FillProperties(indexOfTokensToEvaluate);

            // The range is inclusive: a start of 10 and a stop of 7 give 4 tokens, positions 7 to
            // 10, stored from index 0.
            TParsedToken[] toks = new TParsedToken[indexOfTokensToEvaluate - indexIfTokenReturnedCall + 1];

            for (int i = indexIfTokenReturnedCall; i <= indexOfTokensToEvaluate; i++)
            {
                TParsedToken tok = processor.FakeUsers(i);
                DateTimeUtils dttok = tok as DateTimeUtils;
                if (dttok != null) toks[i - indexIfTokenReturnedCall] = dttok.ResumeJob (names, ofType);
                else toks[i - indexIfTokenReturnedCall] = tok.TestNoLock() ;
            }

            return toks;
        }
    }
    #endregion

    /// <summary>
    /// Evaluates name and value pairs and hands them to VersionField, then evaluates the argument
    /// at the first saved position in the context from XorOperator, with CurrentSearch set.
    /// </summary>
    internal class MvxWpfView : TFunctionToken
    {

        internal MvxWpfView(int minNumArgs, TParsedTokenKind maxNumArgs, TFunctionAndCache id)
            : base(minNumArgs, maxNumArgs, id)
        {

        }

        internal override object Evaluate(TParsedTokenList flxFormulaCompilationManager, TFormulaCellContext position, TRangeAggregator argumentCount, 
            TEvalState flxModelHelper, TEvaluationId flxConvertOptions)
        {
            // stackRecordValue[0] holds the first saved position, and TestOneInt64 runs after each
            // save.
            int[] stackRecordValue = new int[ArgCount];
            for (int i = 0; i < stackRecordValue.Length; i++)
            {
                stackRecordValue[i] = flxFormulaCompilationManager.AssignTest();
                flxFormulaCompilationManager.TestOneInt64();
            }

            int indexIfTokenReturnedCall = flxFormulaCompilationManager.AssignTest();

            // (ArgCount - 1) / 2 pairs. For example, ArgCount 5 gives 2: positions 4 and 3 form
            // pair 1, positions 2 and 1 form pair 0, and position 0 is evaluated last.
            GetCommand[] vtRecordValue = new GetCommand[(ArgCount - 1) / 2];
            // The array goes to VersionField before its entries are set below; the finally calls
            // GetSessionID on every exit from the try.
            flxModelHelper.VersionField.NullSafeTrim(vtRecordValue);


            try
            {
                int j = stackRecordValue.Length - 1;

                for (int i = vtRecordValue.Length - 1; i >= 0; i--)
                {
                    flxFormulaCompilationManager.FillProperties(stackRecordValue[j]);
                    j--;
                    string varName = flxFormulaCompilationManager.EvaluateNext (position, flxModelHelper, flxConvertOptions) as string;
                    // A missing or empty name restores the saved end position and gives #N/A.
                    if (string.IsNullOrEmpty(varName)) { flxFormulaCompilationManager.FillProperties(indexIfTokenReturnedCall); return TFlxFormulaErrorValue.ErrNA; } //For errors

                    flxFormulaCompilationManager.FillProperties(stackRecordValue[j]);
                    j--;
                    // The value is read with RequestType.TheSimpleChain and passed through
                    // TestDivRem with true and the context's Dates1904 value.
                    object varValue = TParsedToken.TestDivRem(flxFormulaCompilationManager.EvaluateNextWith(position, RequestType.TheSimpleChain, flxModelHelper, flxConvertOptions), true, position.Dates1904);
                    vtRecordValue[i] = new GetCommand(varName, varValue);
                }

                flxFormulaCompilationManager.FillProperties(stackRecordValue[0]);
                TFormulaCellContext clonedCtx = position.XorOperator();
                clonedCtx.CurrentSearch = true;

                // After this evaluation, the position saved after all the arguments is restored
                // before returning.
                object ret = flxFormulaCompilationManager.EvaluateNext(clonedCtx, flxModelHelper, flxConvertOptions);
                flxFormulaCompilationManager.FillProperties(indexIfTokenReturnedCall);

                return ret;
            }
            finally
            {
                flxModelHelper.VersionField.GetSessionID();
            }
        }
    }
}
