using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Linq;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;



namespace FlexCel.XlsAdapter
{
    internal static class TFormulaToText
    {
        /// <summary>
        /// Entry point that takes the workbook globals from formulaSource's FormatStreamContent, or
        /// leaves them null when there is no source, and renders with trimStart and
        /// removeLineBreaks both false.
        /// </summary>
        internal static string CtorsCache(TParsedTokenList node, int startIndex, int maxLength, ISharedFormulaSource formulaSource, FlexCel.Core.FermionTerm sourceNode)
        {
            TWorkbookGlobals workbookGlobals = null;
            if (formulaSource != null)
                workbookGlobals = formulaSource.FormatStreamContent;

            return SimplePInvoke(node, startIndex, maxLength, formulaSource, workbookGlobals, false, false, sourceNode);
        }

        /// <summary>
        /// Renders with suppressFormula, suppressStrings and suppressArrays fixed to false.
        /// LogSwitch also calls it recursively for shared formula links and passes its own two
        /// flags through as trimStart and removeLineBreaks.
        /// </summary>
        internal static string SimplePInvoke(TParsedTokenList node, int startIndex, int maxLength, ISharedFormulaSource formulaSource, TWorkbookGlobals workbookGlobals, bool trimStart, bool removeLineBreaks, FlexCel.Core.FermionTerm sourceNode)
        {
            return DrawImageTop(node, startIndex, maxLength, formulaSource, workbookGlobals, trimStart, removeLineBreaks, false, false, false, sourceNode);
        }

        #region DrawImageTop


        /// <summary>
        /// Each call creates its own MemberCore stack, so a recursive call made from LogSwitch
        /// builds its text apart from the caller's stack and returns one finished string.
        /// </summary>
        internal static string DrawImageTop(TParsedTokenList node, int startIndex, int maxLength, ISharedFormulaSource formulaSource, TWorkbookGlobals workbookGlobals, bool trimStart, bool removeLineBreaks, bool suppressFormula, bool suppressStrings, bool suppressArrays, FlexCel.Core.FermionTerm sourceNode)
        {
            // ret holds the prefix put before the final text. VisitLambda can clear it through its
            // ref parameter for shared formula links and what-if table cells, because the text
            // those push already carries its own start-formula token.
            string ret = InsertItemsAt(TFormulaToken.fmStartFormula);
            FlexCel.Core.MemberCore sn = new FlexCel.Core.MemberCore();
            bool joinMemoryCacheBitness = false;

            if (formulaSource != null && !removeLineBreaks)
            {
                // Whether references are written as R1C1 is read from sourceNode only when
                // formulaSource is present and removeLineBreaks is false. Otherwise A1 style is
                // used.
                joinMemoryCacheBitness = sourceNode.BuildNumber;
            }
            // The position is saved here and put back in finally, so the walk leaves the list
            // where it was even when a token throws part way through.
            int startPos = node.AssignTest();
            try
            {
                node.CalculateTotal();
                // The loop runs while TestVersion12 is false and takes one token per pass with
                // ExecuteHandler.
                while (!node.TestVersion12())
                {
                    FlexCel.Core.TParsedToken token = node.ExecuteHandler();

                    FlexCel.Core.TParsedTokenKind tk = token.CacheManager;
                    // Arguments map onto VisitLambda by position, not by name: trimStart arrives
                    // as its suppressStrings, removeLineBreaks as suppressArrays, suppressFormula
                    // as useRFormula and suppressStrings as removeLineBreaks.
                    VisitLambda(token, joinMemoryCacheBitness, startIndex, maxLength, tk, node, formulaSource, workbookGlobals, sn, ref ret, trimStart, removeLineBreaks, suppressFormula, suppressStrings, sourceNode);
                }
            }
            finally
            {
                node.FillProperties(startPos);
            }

            // With removeLineBreaks or suppressArrays set, the start-formula prefix is dropped and
            // only the expression text is returned.
            if (removeLineBreaks || suppressArrays)
                ret = string.Empty;

            // An empty stack, for example when every token was a sheet or sub-expression marker
            // that pushes nothing, yields an empty string even if ret still holds the prefix.
            // Otherwise the prefix is joined to the entry taken off the stack.
            if (sn.InKeyword == 0)
                return string.Empty;
            else
                return ret + sn.WordBoundary2();
        }

        /// <summary>
        /// Returns the display text of a formula token from TFormulaMessages; most operator,
        /// bracket and separator text in the class comes from here.
        /// </summary>
        static string InsertItemsAt(TFormulaToken token)
        {
            return TFormulaMessages.TokenString(token);
        }

#endregion

#region Cases and tokens



        #region 4 lines Cases

        /// <summary>
        /// Applies one token to the stack, and can clear DrawImageTop's prefix through ret. Inside,
        /// suppressArrays, useRFormula and removeLineBreaks are also forwarded by position to
        /// helpers whose own parameters carry other names.
        /// </summary>
        private static void VisitLambda(FlexCel.Core.TParsedToken token, bool joinMemoryCacheBitness, int startIndex, int maxLength, FlexCel.Core.TParsedTokenKind tk, TParsedTokenList node, ISharedFormulaSource formulaSource, TWorkbookGlobals workbookGlobals, FlexCel.Core.MemberCore sn, ref string ret, bool suppressStrings, bool suppressArrays, bool useRFormula, bool removeLineBreaks, FlexCel.Core.FermionTerm sourceNode)
        {
            string s;
            string s2;
            switch (tk)
            {
                // The linked formula is rendered by a nested call and pushed as a single entry.
                // ret is cleared because that nested text brings its own start-formula prefix and
                // array brackets unless LogSwitch's suppressArrays is set.
                case FlexCel.Core.TParsedTokenKind.SharedFormulaLink:
                    LogSwitch(token, startIndex, maxLength, formulaSource, workbookGlobals, sn, suppressStrings, suppressArrays, sourceNode);
                    ret = string.Empty;
                    return;

                // A what-if table cell pushes the table-text call wrapped in its own start-formula
                // and array-bracket tokens, so the outer prefix is cleared.
                case FlexCel.Core.TParsedTokenKind.WhatIfTableCell:
                    WriteCodedRID(joinMemoryCacheBitness, token, formulaSource, sn);
                    ret = string.Empty;
                    return;

                // For binary operators the first WordBoundary2 result is the right operand and the
                // second the left. MaxBlockNumber carries spacing collected by attribute tokens
                // and goes just before the operator.
                case FlexCel.Core.TParsedTokenKind.Add:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmPlus) + s2);
                    return;

                // Order matters here: operands pushed as 1 and then 2 come out as s = 1 and s2 =
                // 2, so the pushed text is 1, the spacing, the minus token and then 2.
                case FlexCel.Core.TParsedTokenKind.Subtract:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmMinus) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.Multiply:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmMul) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.Divide:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmDiv) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.Power:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmPower) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.Concat:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmAnd) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.LessThan:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmLT) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.LessOrEqual:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmLE) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.Equal:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmEQ) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.GreaterOrEqual:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmGE) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.GreaterThan:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmGT) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.NotEqual:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmNE) + s2);
                    return;

                // The reference operators follow the same pattern as the arithmetic ones; only the
                // operator token differs.
                case FlexCel.Core.TParsedTokenKind.Intersect:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmIntersect) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.Union:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmUnion) + s2);
                    return;

                case FlexCel.Core.TParsedTokenKind.Range:
                    s2 = sn.WordBoundary2();
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmRangeSep) + s2);
                    return;

                // Unary operators take one operand; the spacing and the sign are both written
                // before it.
                case FlexCel.Core.TParsedTokenKind.UnaryPlus:
                    s = sn.WordBoundary2();
                    sn.GetUsername(sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmPlus) + s);
                    return;

                case FlexCel.Core.TParsedTokenKind.UnaryMinus:
                    s = sn.WordBoundary2();
                    sn.GetUsername(sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmMinus) + s);
                    return;

                // Percent is postfix, so the operand comes first, then the spacing and the percent
                // token.
                case FlexCel.Core.TParsedTokenKind.Percent:
                    s = sn.WordBoundary2();
                    sn.GetUsername(s + sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmPercent));
                    return;

                // TypeInference2 spacing goes before the opening bracket and AssemblyTitle spacing
                // before the closing one; the function case further down puts TypeInference2 after
                // the opening bracket instead.
                case FlexCel.Core.TParsedTokenKind.Parentheses:
                    s = sn.WordBoundary2();
                    sn.GetUsername(sn.TypeInference2 + InsertItemsAt(TFormulaToken.fmOpenParen) + s + sn.AssemblyTitle + InsertItemsAt(TFormulaToken.fmCloseParen));

                    return;

                // A missing argument pushes only the pending spacing, so the function case still
                // counts it and leaves an empty slot between separators.
                case FlexCel.Core.TParsedTokenKind.MissingArg:
                    sn.GetUsername(sn.MaxBlockNumber);
                    return;

                case FlexCel.Core.TParsedTokenKind.StringConst:
                    string u = ((TStringConstToken)token).AnalyzeCtor();
                    // Text over 255 characters goes through AddAsDetail as a call of quoted pieces
                    // when suppressArrays is set. Before that, if suppressStrings is also set,
                    // text longer than Max_FormulaStringConstant throws. This branch pushes no
                    // spacing prefix.
                    if (suppressArrays && u != null && u.Length > 255)
                    {
                        if (suppressStrings && u.Length > FlxConsts.Max_FormulaStringConstant)
                            FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, u, string.Empty, (int)FlxConsts.Max_FormulaStringConstant);

                        sn.GetUsername(AddAsDetail(u));
                    }
                    else
                    {
                        // Otherwise the text is wrapped in string tokens with its quotes doubled
                        // by GetViewSource, which throws for text over the plain limit when
                        // suppressStrings is set.
                        sn.GetUsername(sn.MaxBlockNumber + InsertItemsAt(TFormulaToken.fmStr) + GetViewSource(u, suppressStrings, false) + InsertItemsAt(TFormulaToken.fmStr));
                    }
                    return;

                case FlexCel.Core.TParsedTokenKind.Attribute:
                    GenerateProcId(token, sn);
                    return;

                case FlexCel.Core.TParsedTokenKind.ErrorConst:
                    sn.GetUsername(sn.MaxBlockNumber + OnNextFork(((FlexCel.Core.TErrorConstToken)token).TestConversion()));
                    return;

                case FlexCel.Core.TParsedTokenKind.BoolConst:
                    sn.GetUsername(sn.MaxBlockNumber + MapReduceMax(((TBoolConstToken)token).TryStart()));
                    return;

                case FlexCel.Core.TParsedTokenKind.IntConst:
                    // Integer constants are written through the same FloatToString as number
                    // constants.
                    sn.GetUsername(sn.MaxBlockNumber + TFormulaMessages.FloatToString(((FlexCel.Core.SetContentType)token).FindOnPath()));
                    return;

                case FlexCel.Core.TParsedTokenKind.NumberConst:
                    sn.GetUsername(sn.MaxBlockNumber + TFormulaMessages.FloatToString(((FlexCel.Core.TNumberConstToken)token).GetMaster()));
                    return;

                case FlexCel.Core.TParsedTokenKind.ArrayConst:
                    // The array constant is written through BeginDocument with the element strings
                    // checked against the array limit.
                    sn.GetUsername(sn.MaxBlockNumber + BeginDocument(((Native32)token).LoginRequired, suppressStrings));
                    return;

                case FlexCel.Core.TParsedTokenKind.Func:
                case FlexCel.Core.TParsedTokenKind.FuncVar:
                    {
                        StringBuilder gargs;
                        int fd;
                        bool nd;
                        gargs = new StringBuilder();
                        FlexCel.Core.TFunctionToken fe = (FlexCel.Core.TFunctionToken)token;
                        bool isNa = false;
                        bool error = false;
                        // Only when suppressArrays is false, a function for which MediaBubbling5
                        // is true may render itself from the stack through ParseResponse. When it
                        // reports an error, its text is pushed and the normal argument handling
                        // below is skipped; otherwise ret2 is discarded.
                        if (!suppressArrays)
                        {
                            if (fe.MediaBubbling5())
                            {
                                string ret2 = (fe as FlexCel.Core.ATransientMap).ParseResponse(sn, out error);
                                if (error)
                                    sn.GetUsername(sn.MaxBlockNumber + ret2);
                            }
                        }

                        if (error)
                            break;


                        // RemapBlockCopy gives the function text and sets fd, the argument count,
                        // and nd, whether a name entry sits on the stack below the arguments.
                        string funcText = sn.MaxBlockNumber + FlexReadBuffer.RemapBlockCopy(fe, out fd, suppressArrays, out nd);

                        // Arguments are read in place, not taken off: the last fd entries, oldest
                        // first. With 5 entries and fd = 3, the first is read at 5 - 3 = 2, then i
                        // = 2 gives 5 - 1 - 1 = 3 and i = 3 gives 5 - 1 - 0 = 4.
                        if (fd > 0)
                        {
                            string regex = sn.RegexRange(sn.InKeyword - fd);
                            gargs.Append(regex);
                            // MainSetup gets each argument's zero-based position; any hit turns
                            // the whole call into #N/A.
                            if (MainSetup(fe, 0, regex))
                                isNa = true;
                        }

                        // Each later argument is preceded by the function separator token. fd = 0
                        // leaves gargs empty, which writes an empty argument list.
                        for (int i = 2; i <= fd; i++)
                        {
                            int rgIndex = sn.InKeyword - 1 - (fd - i);
                            s = sn.RegexRange(rgIndex);
                            if (MainSetup(fe, i - 1, s))
                                isNa = true;

                            gargs.Append(InsertItemsAt(TFormulaToken.fmFunctionSep) + s);
                        }

                        // The fd argument entries are dropped only after all of them were read, so
                        // the indexes computed above stay valid while reading.
                        sn.AbortCopyImpl(fd);
                        // The function name is popped after the arguments, so it must sit on the
                        // stack below them.
                        // Text for the file (suppressArrays) keeps the name the file stores.
                        if (nd)
                            funcText += suppressArrays ? sn.WordBoundary2() : TestPower(workbookGlobals, sn.WordBoundary2());

                        // By this point the arguments and the name entry are already off the
                        // stack, so #N/A text replaces the whole call.
                        if (isNa)
                        {
                            sn.GetUsername(sn.MaxBlockNumber + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA));
                            break;
                        }

                        // The call is written as the function text, opening bracket,
                        // TypeInference2 spacing, the joined arguments, AssemblyTitle spacing and
                        // closing bracket.
                        sn.GetUsername(funcText + InsertItemsAt(TFormulaToken.fmOpenParen) + sn.TypeInference2 + gargs.ToString() + sn.AssemblyTitle + InsertItemsAt(TFormulaToken.fmCloseParen));
                        break;
                    }

                case FlexCel.Core.TParsedTokenKind.Name:
                    // A name token passes -1 as the column to HasClaims, where an external name
                    // passes its external reference index.
                    sn.GetUsername(sn.MaxBlockNumber + HasClaims(((FlexCel.Core.NullableValues)token).Ldflda, -1, workbookGlobals, suppressArrays));
                    return;

                case FlexCel.Core.TParsedTokenKind.CellReference:
                case FlexCel.Core.TParsedTokenKind.RelativeCellReference:
                    // startIndex and maxLength are passed on as the base row and base column that
                    // relative references resolve against, here and in every reference helper.
                    sn.GetUsername(sn.MaxBlockNumber + PerformChange(joinMemoryCacheBitness, (FlexCel.Core.PropertyGetter)token, startIndex, maxLength));
                    return;

                case FlexCel.Core.TParsedTokenKind.RangeReference:
                case FlexCel.Core.TParsedTokenKind.RelativeRangeReference:
                    sn.GetUsername(sn.MaxBlockNumber + WriteMemory(joinMemoryCacheBitness, (FlexCel.Core.JsonSerializer)token, startIndex, maxLength));
                    return;

                case FlexCel.Core.TParsedTokenKind.InvalidCellReference:
                    sn.GetUsername(sn.MaxBlockNumber + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                    return;

                case FlexCel.Core.TParsedTokenKind.InvalidRangeReference:
                    sn.GetUsername(sn.MaxBlockNumber + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                    return;

                case FlexCel.Core.TParsedTokenKind.ExternalName:
                    sn.GetUsername(sn.MaxBlockNumber + GenerateTime((FlexCel.Core.Authorize)token, workbookGlobals, suppressArrays, useRFormula));
                    return;

                case FlexCel.Core.TParsedTokenKind.CellReference3d:
                    // 3D references pass the R1C1 flag first and then whether the reference is
                    // invalid; VisitLambda's suppressArrays, useRFormula and removeLineBreaks land
                    // in the helper's suppressStrings, suppressArrays and useFuncId.
                    sn.GetUsername(sn.MaxBlockNumber + Log4JXmlTest(joinMemoryCacheBitness, (NoopPublisher)token, startIndex, maxLength, workbookGlobals, false, suppressArrays, useRFormula, removeLineBreaks));
                    return;

                case FlexCel.Core.TParsedTokenKind.RangeReference3d:
                    sn.GetUsername(sn.MaxBlockNumber + SetBreakpoints(joinMemoryCacheBitness, (FlexCel.Core.TheBuildMethod)token, startIndex, maxLength, workbookGlobals, false, suppressArrays, useRFormula, removeLineBreaks));
                    return;

                case FlexCel.Core.TParsedTokenKind.InvalidCellReference3d:
                    // Invalid 3D cell references pass -1 for both bases. With offset true the row
                    // and column are -1 as well, which ChildSelector writes as #REF! after the
                    // sheet prefix.
                    sn.GetUsername(sn.MaxBlockNumber + Log4JXmlTest(joinMemoryCacheBitness, (NoopPublisher)token, -1, -1, workbookGlobals, true, suppressArrays, useRFormula, removeLineBreaks));
                    return;

                case FlexCel.Core.TParsedTokenKind.InvalidRangeReference3d:
                    sn.GetUsername(sn.MaxBlockNumber + SetBreakpoints(joinMemoryCacheBitness, (FlexCel.Core.TheBuildMethod)token, startIndex, maxLength, workbookGlobals, true, suppressArrays, useRFormula, removeLineBreaks));
                    return;

                case FlexCel.Core.TParsedTokenKind.TableReference:
                    sn.GetUsername(sn.MaxBlockNumber + RefreshPad((FlexCel.Core.AsyncAction)token, workbookGlobals, suppressArrays, useRFormula));
                    return;

                case FlexCel.Core.TParsedTokenKind.MemoryReference:
                    sn.GetUsername(sn.MaxBlockNumber + ArraySByte((ConferenceInfo)token));
                    return;

                case FlexCel.Core.TParsedTokenKind.LambdaParamUse2:
                case FlexCel.Core.TParsedTokenKind.LambdaParamUse:
                    sn.GetUsername(sn.MaxBlockNumber + ((FlexCel.Core.NormHiLoKey)token).AddWithAlias(suppressArrays));
                    return;

                case FlexCel.Core.TParsedTokenKind.LambdaParamDef:
                    sn.GetUsername(sn.MaxBlockNumber + ((HealthDTO)token).SetHotkey(suppressArrays, true));
                    return;

                // Markers that write no text of their own and leave the stack unchanged.
                case FlexCel.Core.TParsedTokenKind.SheetStart:
                case FlexCel.Core.TParsedTokenKind.SheetEnd:
                case FlexCel.Core.TParsedTokenKind.SubExprArea:
                case FlexCel.Core.TParsedTokenKind.SubExprError:
                case FlexCel.Core.TParsedTokenKind.SubExprNoArea:
                case FlexCel.Core.TParsedTokenKind.SubExprReference:
                case FlexCel.Core.TParsedTokenKind.SubExprNameArea:
                case FlexCel.Core.TParsedTokenKind.SubExprNameNoArea:
                    break;

                // Any other token kind throws ErrBadToken.
                default:
                    XlsMessages.ThrowException(XlsErr.ErrBadToken, token);
                    break;
             }
        }
		#endregion

		/// <summary>
		/// Splits the string into quoted parts of at most 255 characters each, joined in a single function call.
		/// </summary>
		private static string AddAsDetail(string detail)
		{
            // Quotes are doubled before cutting, so the 255-character pieces are measured on the
            // escaped text. For an escaped length of 600, pieces start at 0, 255 and 510, and the
            // last one holds 90 characters.
            string dd = detail.Replace("\"", "\"\"");
            // The function name comes from the built-in table entry with id 642.
            string retval = FlexCel.Core.BuiltInFunctionTable.GetById(642).IsEventBus + "(";

			for (int i = 0; i < dd.Length; i += 255)
			{
				if (i > 0) retval += ",";
				retval = retval + "\"" + dd.Substring(i, Math.Min(255, dd.Length - i)) + "\"";
			}
			return retval + ")";
		}



		/// <summary>
		/// Some functions can have incomplete references if the last parameters are not required.
		/// This function will strip those last parameters so we get #N/A in this case.
		/// </summary>
		/// <returns>true if result should be #NA.</returns>
        static bool MainSetup(FlexCel.Core.TFunctionToken pse, int index, string arg)
        {
            // Without a function token or a built-in definition nothing is flagged.
            if (pse == null)
                return false;

            FlexCel.Core.TBuiltInFunctionDef info = pse.Substitute2();
            if (info == null)
                return false;

            // Only a null argument, or one whose trimmed text equals the #N/A error text, goes on
            // to the per-function check; any other argument returns false.
            if (arg != null && arg.Trim() != TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA))
                return false;

            // Positions are zero-based. The listed database functions and OFFSET flag only their
            // first argument.
            switch (info.RegexType)
            {
                case "DCOUNT":
                case "DSTDEV":
                case "OFFSET":
                case "DSUM":
                case "DMIN":
                case "DMAX":
                case "DVAR":
                case "DGET":
                case "DAVERAGE":
                case "DPRODUCT":
                case "DSTDEVP":
                case "DCOUNTA":
                case "DVARP":
                    if (index == 0)
                        return true;

                    return false;

                // AREAS flags a #N/A argument at any position, as do PHONETIC, COUNTBLANK,
                // ISFORMULA and FORMULATEXT below.
                case "AREAS":
                    return true;

                // RANK flags only its second argument, position 1; RANK.AVG and RANK.EQ below use
                // the same rule.
                case "RANK":
                    if (index == 1)
                        return true;

                    return false;

                // SUBTOTAL flags every position after the first.
                case "SUBTOTAL":
                    if (index >= 1)
                        return true;
                    return false;

                // SUMIF flags every position except 1, so 0 and 2 but not 1; AVERAGEIF below uses
                // the same rule.
                case "SUMIF":
					if (index != 1)
						return true;
                    return false;

                case "COUNTIF":
                    if (index == 0)
                        return true;
                    return false;

                case "PHONETIC":
                case "COUNTBLANK":
                    return true;

                case "COUNTIFS":
                    // COUNTIFS flags the even positions: 0, 2, 4 and so on.
                    if (index % 2 == 0)
                        return true;
                    return false;

                case "SUMIFS":
                    if (index == 0)
                        return true;

                    // Index 0 and the odd positions, meaning 0, 1, 3, 5 and so on,
                    // because index - 1 is then even.
                    if ((index - 1) % 2 == 0)
                        return true;

                    return false;

                case "AVERAGEIF":
                    if (index != 1)
                        return true;
                    return false;

                case "AVERAGEIFS":
                    // Positions 0 and 1 are flagged and 2 is not. From 3 on, 3, 5, 7 and so on are
                    // flagged: 4 gives (4 - 3) % 2 = 1 and is not, 5 gives 0 and is.
                    if (index <= 2)
                        return index != 2;

                    return (((index - 3) % 2) == 0);


                case "RANK.AVG":
                case "RANK.EQ":
                    if (index == 1)
                        return true;
                    return false;

                case "ISFORMULA":
                case "FORMULATEXT":
                    return true;

                // MINIFS and MAXIFS use the same rule as AVERAGEIFS.
                case "MINIFS":
                case "MAXIFS":
                    if (index <= 2)
                        return index != 2;

                    return (((index - 3) % 2) == 0);

                // For any other function a #N/A argument never turns the whole call into #N/A.
                default:
                    return false;
            }

        }



        /// <summary>
        /// Maps a function name taken off the stack through the workbook's InflateMember lookup.
        /// When an entry is found its Enabled.Name is used; otherwise, or without workbook globals,
        /// the name comes back unchanged.
        /// </summary>
        private static string TestPower(TWorkbookGlobals workbookGlobals, string name)
		{
			if (workbookGlobals == null)
				return name;

			FlexCel.Core.LazySeq nameInfo = workbookGlobals.Xls.InflateMember(name);
			if (nameInfo != null)
				return nameInfo.Enabled.Name;

			return name;
		}
		
		/// <summary>
		/// The first parameter receives the R1C1 flag from VisitLambda and is passed on as
		/// TestMoveTo's r1c1. The arguments of the table-text call come from the TDataTableRecord
		/// the source returns for the token's two values.
		/// </summary>
		static void WriteCodedRID(bool suppressArrays, FlexCel.Core.TParsedToken token, ISharedFormulaSource formulaSource, FlexCel.Core.MemberCore sn)
		{
            // Without formulaSource, a placeholder is pushed instead of the table text.
            if (formulaSource == null || token is BusyLock)
            {
                sn.GetUsername(" <Table> ");
                return;
            }

			sn.GetUsername(InsertItemsAt(TFormulaToken.fmOpenArray) + InsertItemsAt(TFormulaToken.fmStartFormula) + InsertItemsAt(TFormulaToken.fmTableText) + InsertItemsAt(TFormulaToken.fmOpenParen) +  TestMoveTo(suppressArrays, formulaSource.CreateHmac(((FlexCel.Core.MockDbFactory)token).OutVar, ((FlexCel.Core.MockDbFactory)token).PopAll)) + InsertItemsAt(TFormulaToken.fmCloseParen) + InsertItemsAt(TFormulaToken.fmCloseArray));
		}


		
		/// <summary>
		/// The linked formula's token list comes from the source's ClassCleanup with the link's two
		/// values, and a nested SimplePInvoke renders it on its own stack.
		/// </summary>
		static void LogSwitch(FlexCel.Core.TParsedToken token, int startIndex, int maxLength, ISharedFormulaSource formulaSource, TWorkbookGlobals workbookGlobals, FlexCel.Core.MemberCore sn, bool suppressStrings, bool suppressArrays, FlexCel.Core.FermionTerm sourceNode)
		{
			// Without formulaSource, the referenced formula cannot be looked up, so a placeholder
			// is pushed.
			if (formulaSource == null)
			{
				sn.GetUsername(" <Ref> ");
				return;
			}
		
			string ob = string.Empty;
			string cb = string.Empty;

			// Array brackets are added only when suppressArrays is false. The same flag reaches
			// the nested call as removeLineBreaks, so in that case the nested text also keeps its
			// start-formula prefix.
			if (suppressArrays == false)
			{
				ob = InsertItemsAt(TFormulaToken.fmOpenArray);
				cb = InsertItemsAt(TFormulaToken.fmCloseArray);
			}
	
			sn.GetUsername(ob + SimplePInvoke(formulaSource.ClassCleanup(((FlexCel.Core.WeatherInfo)token).DelegateRemove, ((FlexCel.Core.WeatherInfo)token).Closing), startIndex, maxLength, formulaSource, workbookGlobals, suppressStrings, suppressArrays, sourceNode) + cb);
		}

        #region Generators


        /// <summary>
        /// Doubles every double quote, so a"b becomes a""b. The length limit is checked on the text
        /// before doubling, using the array limit when suppressArrays is set, but the exception
        /// reports the doubled text, and the doubled text is what is returned.
        /// </summary>
        public static string GetViewSource(string source, bool suppressStrings, bool suppressArrays)
        {
            string s = source.Replace("\"","\"\"");
            if (suppressStrings)
            {
                int max = suppressArrays ? (int)FlxConsts.Max_FormulaStringConstantInArray : (int)FlxConsts.Max_FormulaStringConstant;
                if(source.Length > max)
                    FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, s, string.Empty, max);
            }
            return s; 
        }

		static string OnNextFork(TFlxFormulaErrorValue err)
		{
			return TFormulaMessages.ErrString(err);
		}

		static string MapReduceMax(bool b)
		{
			if (b)
				return InsertItemsAt(TFormulaToken.fmTrue);
			else
				return InsertItemsAt(TFormulaToken.fmFalse);
		}

        /// <summary>
        /// Converts one array element. The checks run as double, string, bool and error value, then
        /// null, which gives an empty element; anything else throws ErrBadToken. Strings use the
        /// array limit because GetViewSource gets suppressArrays true.
        /// </summary>
        static string BuildFilter(object val, bool suppressStrings)
        {
            double retDouble;
            string retString;
            TFlxFormulaErrorValue retError;
            if (FlxUtils.IsValType(val, out retDouble))
                return TFormulaMessages.FloatToString(retDouble);

            if (FlxUtils.IsType(val, out retString))
                return InsertItemsAt(TFormulaToken.fmStr) + GetViewSource(retString, suppressStrings, true) + InsertItemsAt(TFormulaToken.fmStr);


            bool retBool;
            if (FlxUtils.IsValType(val, out retBool))
				return MapReduceMax(retBool);

            if (FlxUtils.IsValType(val, out retError))
                return OnNextFork(retError);

            if (val == null)
                return string.Empty;

            XlsMessages.ThrowException(XlsErr.ErrBadToken, FlexCel.Core.ReactiveList.ValueToText(val));
            return string.Empty;
        }

        static string BeginDocument(object[,] arr, bool suppressStrings)
        {
            StringBuilder retval = new StringBuilder(InsertItemsAt(TFormulaToken.fmOpenArray));
            string colSep = InsertItemsAt(TFormulaToken.fmArrayColSep);
            string rowSep = InsertItemsAt(TFormulaToken.fmArrayRowSep);
            string sep = string.Empty;

            // sep is empty before the first element, the column separator after column 0 of each
            // row, and the row separator at the start of each new row. A 2 by 2 array a b / c d
            // gives open, a, col, b, row, c, col, d, close; an empty array gives only the
            // brackets.
            for (int r = 0; r < arr.GetLength(0); r++)
            {
                for (int v = 0; v < arr.GetLength(1); v++)
                {
                    retval.Append(sep + BuildFilter(arr[r, v], suppressStrings));
                    if (v == 0) sep = colSep;
                }
                sep = rowSep;
            }

            retval.Append(InsertItemsAt(TFormulaToken.fmCloseArray));
            return retval.ToString();
        }

        /// <summary>
        /// Builds one cell address from a one-based row and column accepted from 1 up to the
        /// maximum plus one. Anything outside that, such as the -1 that invalid 3D references pass,
        /// gives #REF!.
        /// </summary>
        static string ChildSelector(bool r1c1, int row, int col, int baseRow, int baseCol, bool rowAbsolute, bool colAbsolute)
        {
            if (row < 1 || col < 1 || row > FlxConsts.Max_Rows + 1 || col > FlxConsts.Max_Columns + 1)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            // R1C1 text is delegated to TCellAddress.CheckedResolve, which also gets the base row
            // and column.
            if (r1c1)
                return AppendAction(row, col, baseRow, baseCol, rowAbsolute, colAbsolute);

            // In A1 style the absolute marker goes before the column letters and, separately,
            // before the row number; the row is formatted with the current culture.
            string retval = "";

            if (colAbsolute)
                retval = InsertItemsAt(TFormulaToken.fmAbsoluteRef);

            retval = retval + TCellAddress.EncodeColumn(col);
            
            if (rowAbsolute)
                retval = retval + InsertItemsAt(TFormulaToken.fmAbsoluteRef);

			retval = retval + row.ToString(CultureInfo.CurrentCulture);
			return retval;
		}

        internal static string AppendAction(int row, int col, int baseRow, int baseCol, bool rowAbsolute, bool colAbsolute)
        {

            return TCellAddress.CheckedResolve(row, col, baseRow, baseCol, rowAbsolute, colAbsolute);
        }


        /// <summary>
        /// Turns the token's zero-based row and column, resolved against startIndex and maxLength,
        /// into one-based values. The first parameter is the R1C1 flag despite its name.
        /// </summary>
        static string PerformChange(bool suppressArrays, FlexCel.Core.PropertyGetter o, int startIndex, int maxLength)
        {
            return ChildSelector(suppressArrays, o.ImportMethod( startIndex) + 1, o.QuoteWraps(maxLength) + 1, startIndex, maxLength, o.CodeTypeMask, o.AllLower);
        }
		
		/// <summary>
		/// Writes a range of whole rows. In A1 style both ends are always written: rows 2 to 5 with
		/// only the first absolute give the marker, 2, the range separator and 5.
		/// </summary>
		static string SetMainQueue(bool r1c1, int firstRow, int lastRow, int baseRow, bool firstRowAbsolute, bool lastRowAbsolute)
		{
			if (r1c1)
				return TestFeeze(TFormulaToken.fmR1C1_R, firstRow, lastRow, baseRow, firstRowAbsolute, lastRowAbsolute);

			string ret = "";
			if (firstRowAbsolute)
				ret = InsertItemsAt(TFormulaToken.fmAbsoluteRef);
			
			ret = ret + firstRow.ToString(CultureInfo.CurrentCulture) + InsertItemsAt(TFormulaToken.fmRangeSep);

			if (lastRowAbsolute)
				ret = ret + InsertItemsAt(TFormulaToken.fmAbsoluteRef);

			return ret + lastRow.ToString(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Writes one R1C1 row or column span: the given token and the first value relative to
		/// baseValue. When both ends share value and absoluteness only that part is written, so
		/// rows 3 to 3 give a single part; otherwise a separator and a second part follow.
		/// </summary>
		static string TestFeeze(TFormulaToken centerToken, int firstValue, int lastValue, int baseValue, bool firstValueAbsolute, bool lastValueAbsolute)
		{
			string ret = InsertItemsAt(centerToken);

			ret = ret + ToPixbuf(firstValue, baseValue, firstValueAbsolute);

			if (lastValueAbsolute == firstValueAbsolute && firstValue == lastValue)
				return ret;

			ret = ret + InsertItemsAt(TFormulaToken.fmRangeSep);

			ret = ret + InsertItemsAt(centerToken);

			ret = ret + ToPixbuf(lastValue, baseValue, lastValueAbsolute);

			return ret;
		}

		static string ToPixbuf(int value, int baseValue, bool isAbsolute)
		{			
			return TCellAddress.ParseKeyword(value, baseValue, isAbsolute);
		}

		/// <summary>
		/// Same as SetMainQueue for whole columns, with encoded column letters in A1 style and the
		/// column token in R1C1 style.
		/// </summary>
		static string RenameArea(bool r1c1, int firstCol, int lastCol, int baseCol, bool firstColAbsolute, bool lastColAbsolute)
		{
			if (r1c1)
				return TestFeeze(TFormulaToken.fmR1C1_C, firstCol, lastCol, baseCol, firstColAbsolute, lastColAbsolute);

			string ret = "";
			if (firstColAbsolute)
				ret = InsertItemsAt(TFormulaToken.fmAbsoluteRef);

			ret = ret + TCellAddress.EncodeColumn(firstCol) + InsertItemsAt(TFormulaToken.fmRangeSep);

			if (lastColAbsolute)
                ret = ret + InsertItemsAt(TFormulaToken.fmAbsoluteRef);

            return ret + TCellAddress.EncodeColumn(lastCol);

        }
#endregion

#region Reference
        static string WriteMemory(bool r1c1, FlexCel.Core.JsonSerializer toke, int startIndex, int maxLength)
        {
            // pos1 and pos2 are the first and last rows, resolved against startIndex; pos3 and
            // pos4 are the first and last columns, resolved against maxLength.
            int pos1 = toke.Mutate(startIndex) + 1;   //Add one for the difference between 1 based and zero based.
            int pos2 = toke.ConvertToBson(startIndex) + 1;
            int pos3 = toke.FormatLines(maxLength) + 1;
            int pos4 = toke.ArrayMarshaler(maxLength) + 1;

            // A range from column 1 to the last column is written as whole rows: zero-based rows 0
            // to 4 across every column become rows 1 to 5. This test comes first, so a range over
            // every row and every column is written as rows.
            if (pos3 == 1 && pos4 == FlxConsts.Max_Columns + 1)
                return SetMainQueue(r1c1, pos1, pos2, startIndex, toke.WriteLine, toke.CbRange);

            // A range from row 1 to the last row is written as whole columns.
            if (pos1 == 1 && pos2 == FlxConsts.Max_Rows + 1)
                return RenameArea(r1c1, pos3, pos4, maxLength, toke.InsertModeImpl, toke.Pushr8);


            // Otherwise two full cell addresses are joined by the range separator, and each corner
            // keeps its own absolute flags.
            return ChildSelector(r1c1, pos1, pos3, startIndex, maxLength, toke.WriteLine, toke.InsertModeImpl) + InsertItemsAt(TFormulaToken.fmRangeSep) +
                   ChildSelector(r1c1, pos2, pos4, startIndex, maxLength, toke.CbRange, toke.Pushr8);
        }

        /// <summary>
        /// offset is a one-based name index, turned zero-based for CheckStreamEnd; col is -1 for
        /// name tokens or the external reference index for external names.
        /// </summary>
        static string HasClaims(int offset, int col, TWorkbookGlobals workbookGlobals, bool suppressArrays)
        {
            if (workbookGlobals == null)
                return " <Name> ";

            string name = workbookGlobals.ExternalReferences.CheckStreamEnd(col, offset - 1, workbookGlobals, suppressArrays);

            return name;
        }

        /// <summary>
        /// Writes an external name: AssertData builds a prefix from the reference's msoIndex and
        /// the looked-up name, then HasClaims adds the name text with the reference index as col.
        /// suppressStrings receives VisitLambda's suppressArrays and suppressArrays receives
        /// useRFormula, so the prefix flag is true only when the first is set and the second is
        /// not.
        /// </summary>
        static string GenerateTime(FlexCel.Core.Authorize token, TWorkbookGlobals workbookGlobals, bool suppressStrings, bool suppressArrays)
        {

            if (workbookGlobals == null)
                return " <Name> ";
            
            int index = token.BarDocPosition;

            String name = workbookGlobals.ExternalReferences.GetBaseImage(index, token.Ldflda - 1, workbookGlobals);
            int msoIndex = workbookGlobals.ExternalReferences.GetSystemMenu(index);

            return workbookGlobals.ExternalReferences.AssertData(msoIndex, name, workbookGlobals, suppressStrings && !suppressArrays) + HasClaims(token.Ldflda, index, workbookGlobals, suppressStrings);
        }

        /// <summary>
        /// Without workbook globals the literal text Error is returned. A negative LineEnding
        /// writes only the token's own text; otherwise AssertData first adds a prefix built with an
        /// empty name.
        /// </summary>
        static string RefreshPad(FlexCel.Core.AsyncAction token, TWorkbookGlobals workbookGlobals, bool suppressStrings, bool suppressArrays)
        {

            if (workbookGlobals == null)
                return "Error";

            int index = token.LineEnding;

            if (index < 0)
                return token.TestTearDown(suppressStrings, workbookGlobals.Xls);

            int msoIndex = workbookGlobals.ExternalReferences.GetSystemMenu(index);

            return workbookGlobals.ExternalReferences.AssertData(msoIndex, string.Empty, workbookGlobals, suppressStrings && !suppressArrays)
                + token.TestTearDown(suppressStrings, workbookGlobals.Xls);
        }

        static string ArraySByte(ConferenceInfo token)
        {
            return token.IsIPv6Loopback();
        }

        /// <summary>
        /// True when the external reference's row count and column count, as ListBranches reports
        /// them, are each 65535 or negative.
        /// </summary>
        static bool RenewLease(TWorkbookGlobals workbookGlobals, int colInt)
        {
            int rows, cols;
            bool ce;
            string name;
            workbookGlobals.ExternalReferences.ListBranches(colInt, out rows, out cols, out ce, out name);
            return (rows == 65535 || rows < 0) && (cols == 65535 || cols < 0);
        }

        /// <summary>
        /// Writes a 3D cell reference as the sheet prefix from DrawGradient followed by the cell
        /// address.
        /// </summary>
        static string Log4JXmlTest(bool r1c1, NoopPublisher token, int startIndex, int maxLength, TWorkbookGlobals workbookGlobals, bool offset, bool suppressStrings, bool suppressArrays, bool useFuncId)
        {

            if (workbookGlobals == null)
                return " <Ref> ";

            int sheetIndex = token.LoggerFactory;
            // A sheet index of 65535 or a negative one gives #N/A with no prefix.
            if (sheetIndex == 65535 || sheetIndex < 0)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            // For an invalid reference with suppressStrings set, an external reference whose rows
            // and columns both test as 65535 or negative gives #REF! alone.
            if (suppressStrings && offset && RenewLease(workbookGlobals, sheetIndex))
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
            // A reference to a deleted sheet (which the sheet deletion points at sheet 65535) is written #REF! alone, as
            // spreadsheets write it and the parser reads it back.
            if (workbookGlobals.ExternalReferences.CreateInsert(sheetIndex).IMUsed == 65535)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            // An invalid reference keeps its prefix but gets -1 for row and column, which
            // ChildSelector turns into #REF!.
            int row = offset ? -1 : token.ImportMethod(startIndex) + 1;
            int col = offset ? -1 : token.QuoteWraps(maxLength) + 1;

            // DrawGradient receives suppressStrings, suppressArrays and useFuncId in its offset,
            // suppressStrings and suppressArrays slots.
            return DrawGradient(sheetIndex, workbookGlobals, suppressStrings, suppressArrays, useFuncId) + ChildSelector(r1c1, row, col, startIndex, maxLength, token.CodeTypeMask, token.AllLower);
        }

        /// <summary>
        /// Writes a 3D range. row and col hold the first and last row, and row2 and col2 the first
        /// and last column, read with the same accessors as WriteMemory's pos1 to pos4, so the
        /// whole-row and whole-column tests match WriteMemory's.
        /// </summary>
        static string SetBreakpoints(bool r1c1, FlexCel.Core.TheBuildMethod token, int startIndex, int maxLength, TWorkbookGlobals workbookGlobals, bool offset, bool suppressStrings, bool suppressArrays, bool useFuncId)
        {
            if (workbookGlobals == null)
                return " <Ref> ";

            int sheetIndex = token.LoggerFactory;
            if (sheetIndex == 65535 || sheetIndex < 0)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
            if (workbookGlobals.ExternalReferences.CreateInsert(sheetIndex).IMUsed == 65535)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            // For an invalid range all four values are -1: neither whole-line test matches, the
            // tail is empty, and the single ChildSelector call writes #REF! after the sheet
            // prefix.
            int row = offset ? -1 : token.Mutate(startIndex) + 1;
            int col = offset ? -1 : token.ConvertToBson(startIndex) + 1;
            int row2 = offset ? -1 : token.FormatLines(maxLength) + 1;
            int col2 = offset ? -1 : token.ArrayMarshaler(maxLength) + 1;

            if (row2 == 1 && col2 == FlxConsts.Max_Columns + 1)
                return DrawGradient(sheetIndex, workbookGlobals, suppressStrings, suppressArrays, useFuncId) + SetMainQueue(r1c1, row, col, startIndex, token.WriteLine, token.CbRange);


            if (row == 1 && col == FlxConsts.Max_Rows + 1)
                return DrawGradient(sheetIndex, workbookGlobals, suppressStrings, suppressArrays, useFuncId) + RenameArea(r1c1, row2, col2, maxLength, token.InsertModeImpl, token.Pushr8);

            // tail pairs the last row with the last column and their absolute flags.
            string tail = offset ? string.Empty : InsertItemsAt(TFormulaToken.fmRangeSep) + ChildSelector(r1c1, col, col2, startIndex, maxLength, token.CbRange, token.Pushr8);

            return DrawGradient(sheetIndex, workbookGlobals, suppressStrings, suppressArrays, useFuncId) +
                   ChildSelector(r1c1, row, row2, startIndex, maxLength, token.WriteLine, token.InsertModeImpl) + tail;
        }

        /// <summary>
        /// Returns the sheet prefix for a 3D reference through ExternalReferences.TestSkip. With
        /// offset set, an index at or above the limit read from ExternalReferences also gives #N/A.
        /// </summary>
        static string DrawGradient(int sheetIndex, TWorkbookGlobals workbookGlobals, bool offset, bool suppressStrings, bool suppressArrays)
        {
            if (sheetIndex == 65535 || sheetIndex < 0)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            if (offset && sheetIndex >= workbookGlobals.ExternalReferences.k11dafd3b5fd84704b6eb68642e619926)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            return workbookGlobals.ExternalReferences.TestSkip(sheetIndex, workbookGlobals, offset, suppressStrings, suppressArrays);
        }

		/// <summary>
		/// Writes the argument list of a table-text call. Bits 4 and 8 of PreserveSig place the
		/// union separator: with neither set it comes before the first cell; with bit 4 it follows
		/// the first cell; with bit 8 it follows the first cell and a second cell is appended.
		/// </summary>
		static string TestMoveTo(bool r1c1, TDataTableRecord area)
		{
            bool swap = (area.PreserveSig & 4) != 0 || (area.PreserveSig & 8) != 0;
            string affix = swap ? string.Empty : InsertItemsAt(TFormulaToken.fmUnion);
            string tail = !swap ? string.Empty : InsertItemsAt(TFormulaToken.fmUnion);

            // Addresses use base 0 and the record's zero-based fields plus one, and they are
            // absolute exactly when r1c1 is set.
            string retval = affix + ChildSelector(r1c1, area.LengthLimit + 1, area.MultipleStatus + 1, 0, 0, r1c1, r1c1) + tail;

			if ((area.PreserveSig & 8 ) == 8)
				retval = retval + ChildSelector(r1c1, area.ResourceRole + 1, area.SubTypes + 1, 0, 0, r1c1, r1c1);


			return retval;

		}


		/// <summary>
		/// Handles attribute tokens. A LeaseStatus token adds Choice spaces or line breaks to one
		/// of three spacing strings: MaxBlockNumber, written before the next pushed operand or
		/// operator, or TypeInference2 and AssemblyTitle, written around bracketed content. A
		/// Linear value outside the listed cases adds nothing.
		/// </summary>
		static void GenerateProcId(FlexCel.Core.TParsedToken token, FlexCel.Core.MemberCore sn)
        {
			{
				FlexCel.Core.LeaseStatus w = token as FlexCel.Core.LeaseStatus;
				if (w != null)
					switch(w.Linear)
					{
						case ConferenceDao.SourceId:
							sn.MaxBlockNumber += new string(' ', w.Choice);
							break;

						case ConferenceDao.CodeGen:
							sn.MaxBlockNumber += new string('\n', w.Choice);
							break;

						case ConferenceDao.BitNot:
							sn.TypeInference2 += new string(' ', w.Choice);
							break;

						case ConferenceDao.BitwiseMask:
							sn.TypeInference2 += new string('\n', w.Choice);
							break;


						case ConferenceDao.DarkRed:
							sn.AssemblyTitle += new string(' ', w.Choice);
							break;

						case ConferenceDao.HeaderName:
							sn.AssemblyTitle += new string('\n', w.Choice);
							break;
					}
			}

            // An AXmlText token wraps the top entry in a call to the built-in function with id 4,
            // with the collected spacing around the bracketed operand.
            if (token is AXmlText)
            {
                string s = sn.WordBoundary2();
                sn.GetUsername(sn.MaxBlockNumber + FlexCel.Core.BuiltInFunctionTable.GetById(4).RegexType + InsertItemsAt(TFormulaToken.fmOpenParen) + sn.TypeInference2 + s + sn.AssemblyTitle + InsertItemsAt(TFormulaToken.fmCloseParen));
                return;
            }
        }

        #endregion
        #endregion
	}
}
