using System;
using System.Text;

using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter

{
    /// <summary>
    /// Every member is static and stateless. All per-call state lives in the GeoNearHits stack and
    /// the ref string passed down from HandleResize.
    /// </summary>
    internal static class EnumType
    {
        /// <summary>
        /// Entry point with default settings. Options is -1, so GetMemberMap applies no length
        /// limit, and primitiveType is false, so the leading start token is kept.
        /// </summary>
        internal static string GetNLogLevel(CodeMappings codeMappings, int i, int cellFormula2, NLogApiMerger prefixOperator, LateBoundCtor lateBoundCtor)
        {
            OwinHttpWriter useless = null;
            // The writer is taken from prefixOperator only when one is supplied. Otherwise every
            // writer-dependent helper falls back to its placeholder text such as " <Name> " or "
            // <Ref> ".
            if (prefixOperator != null) useless = prefixOperator.EventSourcing;
            return UpperCaseTest(codeMappings, i, cellFormula2, prefixOperator, useless, -1, false, lateBoundCtor);
        }
        internal static string UpperCaseTest(CodeMappings codeMappings, int i, int cellFormula2, NLogApiMerger prefixOperator, OwinHttpWriter owinHttpWriter, int options, bool primitiveType, LateBoundCtor lateBoundCtor)
        {
            // Forwards with inResourceMode, outOnly and fillMask all false. Push re-enters here to
            // render nested token lists.
            return HandleResize(codeMappings, i, cellFormula2, prefixOperator, owinHttpWriter, options, primitiveType, false, false, false, lateBoundCtor);
        }


        internal static string HandleResize(CodeMappings codeMappings, int i, int modeInfo, NLogApiMerger prefixOperator, OwinHttpWriter owinHttpWriter, int options, bool primitiveType, bool inResourceMode, bool outOnly, bool fillMask, LateBoundCtor lateBoundCtor)
        {
            // The leading start-formula token is kept only if nothing later clears it: operand and
            // array-operand tokens, primitiveType or fillMask do so.
            string s = OmitName(TFormulaToken.fmStartFormula);
            // Used as a stack of text fragments. RegisterAction takes the most recent fragment and
            // RemovePair adds one; the whitespace buffers are also carried on this object.
            GeoNearHits sb = new GeoNearHits();
            bool noCellReference = false;
            // lateBoundCtor is only dereferenced when prefixOperator is non-null and primitiveType
            // is false. The result is passed down as the useR1C1 flag of every reference writer.
            if (prefixOperator != null && !primitiveType) noCellReference = lateBoundCtor.Method;


            // The cursor is reset before the loop. The loop then runs until VisitMember reports
            // the end, taking each token with AppendCount.
            codeMappings.TestMinusOne();
            while (!codeMappings.VisitMember())
            {
                TNameUsageMap aMember = codeMappings.AppendCount();
                ConditionType tType = aMember.Creator;
                ReadStartArray(aMember, noCellReference, i, modeInfo, tType, codeMappings, prefixOperator, owinHttpWriter, sb, ref s, options, primitiveType, inResourceMode, outOnly, lateBoundCtor);
            }

            // Cleared after the loop, so even a formula that kept its start token through all
            // tokens loses it here.
            if (primitiveType || fillMask) s = string.Empty;
            // Conversation is checked as the stack count. An empty token list yields an empty
            // string rather than a lone start token.
            if (sb.Conversation == 0) return string.Empty; //Did not find any Tokens.

            // A well-formed token list leaves exactly one fragment, the whole expression. Only
            // that top fragment is returned.
            return s + sb.RegisterAction();
        }

        /// <summary>
        /// Maps a token enum value to its text through TFormulaMessages. All punctuation and
        /// operator text in this class goes through here.
        /// </summary>
        private static string OmitName(TFormulaToken fmStartFormula)
        {
            return TFormulaMessages.TokenString(fmStartFormula);
        }


        /// <summary>
        /// Dispatches on the token type. For binary operators the right operand is popped first
        /// because it was pushed last.
        /// </summary>
        private static void ReadStartArray(TNameUsageMap aMember, bool noCellReference, int i, int modeInfo, ConditionType tType, CodeMappings codeMappings, NLogApiMerger prefixOperator, OwinHttpWriter owinHttpWriter, GeoNearHits sb, ref string s, int options, bool primitiveType, bool inResourceMode, bool outOnly, LateBoundCtor lateBoundCtor)
        {
            switch (tType)
            {
                case ConditionType.OrgWrite: //Operand:
                    // A nested operand is rendered recursively and pushed as one fragment. The
                    // outer start token is then dropped, since the nested text carries its own.
                    Push(aMember, i, modeInfo, prefixOperator, owinHttpWriter, sb, options, primitiveType, lateBoundCtor);
                    s = string.Empty;
                    break;

                case ConditionType.SudoRequired: //ArrayOperand:
                    MergeOperators(noCellReference, aMember, prefixOperator, sb);
                    s = string.Empty;
                    break;

                case ConditionType.RandomSlug: //Add:
                    {
                        // Pop order matters: formulaString2 is the right operand, formulaString
                        // the left. Stack [A, B] gives A + Event0 + plus + B. The same pattern
                        // repeats for every binary operator below.
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmPlus) +
                            formulaString2); //The formula strings are separated by the appropiate operators.
                    }
                    break;

                case ConditionType.PermToken: //Subtract:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmMinus) +
                            formulaString2);
                    }
                    break;

                case ConditionType.FileType: //Multiply:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmMul) +
                            formulaString2);
                    }
                    break;

                case ConditionType.OrgHookAdmin: //Divide:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmDiv) +
                            formulaString2);
                    }
                    break;

                case ConditionType.ConferenceId: //Power:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmPower) +
                            formulaString2);
                    }
                    break;

                case ConditionType.BulkInsertTask: //Concat :
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmAnd) +
                            formulaString2);
                    }
                    break;

                case ConditionType.OuterIndent: //IsLT:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmLT) +
                            formulaString2);
                    }
                    break;

                case ConditionType.MiddleName: //IsLE:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmLE) +
                            formulaString2);
                    }
                    break;

                case ConditionType.JobRunTime: //IsEQ:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                          OmitName(TFormulaToken.fmEQ) +
                          formulaString2);
                    }
                    break;

                case ConditionType.ReadAsDateTime: //IsGE:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                           OmitName(TFormulaToken.fmGE) +
                           formulaString2);
                    }
                    break;

                case ConditionType.DecodeOnceOnly: //IsGT:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                           OmitName(TFormulaToken.fmGT) +
                           formulaString2);
                    }
                    break;

                case ConditionType.NextStatement: //IsNE:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmNE) +
                            formulaString2);
                    }
                    break;

                case ConditionType.CodeReplacer: //IsIsect:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmIntersect) +
                            formulaString2);
                    }
                    break;

                case ConditionType.HeaderSize: //Union:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                        OmitName(TFormulaToken.fmUnion) +
                        formulaString2);
                    }
                    break;

                case ConditionType.Pascal: //Range:
                    {
                        string formulaString2 = sb.RegisterAction();
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                        OmitName(TFormulaToken.fmRangeSep) +
                        formulaString2);
                    }
                    break;

                case ConditionType.D2sLookupY: //Plus:
                    {
                        // Unary plus takes one operand and puts the pending whitespace and the
                        // sign before it.
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(sb.Event0 +
                          OmitName(TFormulaToken.fmPlus) +
                          formulaString);
                    }
                    break;

                case ConditionType.MaxSignature: //Minus:
                    {
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(sb.Event0 +
                          OmitName(TFormulaToken.fmMinus) +
                          formulaString);
                    }
                    break;

                // Percent is postfix: the operand comes first, then the whitespace buffer and the
                // percent sign.
                case ConditionType.LoggingName: //Percent:
                    {
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(formulaString + sb.Event0 +
                            OmitName(TFormulaToken.fmPercent));
                    }
                    break;

                case ConditionType.IndexerAccess: //Parenthesis:
                    {
                        string formulaString = sb.RegisterAction();
                        sb.RemovePair(sb.Track +
                          OmitName(TFormulaToken.fmOpenParen) +
                          formulaString +
                          sb.ToDoTask +
                          OmitName(TFormulaToken.fmCloseParen));
                    }
                    break;

                case ConditionType.PipelineKey: //Blank:
                    // A blank token pushes only the pending whitespace, so function arguments keep
                    // their slot count.
                    sb.RemovePair(sb.Event0);
                    break;

                case ConditionType.Slice: //String Constant:
                    // The string is escaped and length-checked by GetMemberMap against options
                    // before it is quoted.
                    sb.RemovePair(sb.Event0 +
                      OmitName(TFormulaToken.fmStr) +
                      GetMemberMap(((HomeAddress)aMember).GetDomainBase(), options) +
                      OmitName(TFormulaToken.fmStr));
                    break;

                case ConditionType.Resource: //GroupingOperation:
                    // Grouping tokens only adjust whitespace buffers or wrap the top fragment.
                    // They push nothing new unless the member is a HomeInput.
                    SetGroups(aMember, sb);
                    break;

                case ConditionType.InlineSig: //Error
                    sb.RemovePair(sb.Event0 + DefaultSort(((FooBase)aMember).GetBitArray()));
                    break;

                case ConditionType.CbLocals: //bool
                    sb.RemovePair(sb.Event0 + HueSaturation(((GetGuidFunc)aMember).ConvertTypeIs()));
                    break;

                case ConditionType.AutoShowDelay: //double
                    sb.RemovePair(sb.Event0 + TFormulaMessages.FloatToString(((LiteralExpr)aMember).MoveViewDown()));
                    break;

                case ConditionType.LogFactory:
                    sb.RemovePair(sb.Event0 + TFormulaMessages.FloatToString(((ClientBase)aMember).EndpointForNew()));
                    break;

                case ConditionType.HandleCount: //object[,]
                    // Array constants use options as the per-element string length limit, the same
                    // as string constants.
                    sb.RemovePair(sb.Event0 + GetXsdType(((GeoJsonPoint)aMember).DeleteEmails, options));
                    break;

                case ConditionType.OverThreshold: //Func
                case ConditionType.Func:
                    {
                        // The arguments are rebuilt in source order from values popped in reverse
                        // order.
                        System.Text.StringBuilder argsString = new StringBuilder();
                        DemandLevel af = (DemandLevel)aMember;
                        bool depFunction = false;
                        int nMissing;
                        bool customMacro;
                        // ReplaceRule yields the function text and sets nMissing to the number of
                        // argument fragments to pop. Event0 is read here, before any popping.
                        string fn = sb.Event0 + StackPopper.ReplaceRule(af, out nMissing, primitiveType, out customMacro);

                        if (nMissing > 0)
                        {
                            // The first value popped is the last argument, at index nMissing - 1.
                            string missingArg = sb.RegisterAction();
                            argsString.Append(missingArg);
                            if (IsNAFunction(af, nMissing - 1, missingArg)) depFunction = true;
                        }

                        // Each further pop is inserted in front with a separator. For A, B, C on
                        // the stack and nMissing 3: "C", then "B,C", then "A,B,C", with argument
                        // indexes 2, 1, 0 checked in that order.
                        for (int k = 2; k <= nMissing; k++)
                        {
                            string arg = sb.RegisterAction();
                            if (IsNAFunction(af, nMissing - k, arg)) depFunction = true;
                            argsString.Insert(0, arg + OmitName(TFormulaToken.fmFunctionSep));
                        }

                        // For custom macros the function name itself was pushed before the
                        // arguments, so it is popped last. It is resolved through the writer when
                        // one exists.
                        if (customMacro) fn += HandleFunctionWithoutConvert(owinHttpWriter, sb.RegisterAction());

                        // If any checked argument position held the #N/A text for a listed
                        // function, the whole call is written as #N/A and its arguments are
                        // discarded.
                        if (depFunction)
                        {
                            sb.RemovePair(sb.Event0 + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA));
                        }
                        else
                        {
                            sb.RemovePair(fn +
                                OmitName(TFormulaToken.fmOpenParen) +
                                sb.Track +
                                argsString.ToString() +
                                sb.ToDoTask +
                                OmitName(TFormulaToken.fmCloseParen));
                        }
                    }
                    break;

                case ConditionType.RedLevels: //Name:
                    // Name indexes here are 1-based; Negations subtracts one. The sheet is -1
                    // because no sheet is tied to this token.
                    sb.RemovePair(sb.Event0 + Negations(((QSimAssert)aMember).Codec, -1, owinHttpWriter, primitiveType));
                    break;

                case (ConditionType.ExampleType): //NameX:
                case (ConditionType.First32Mask): //Ref3D:
                    // Both token kinds are cast to the same single-cell type and written as one
                    // cell address.
                    sb.RemovePair(sb.Event0 + Unwrap(noCellReference, (FlexCel.Core.HueFixture)aMember, i, modeInfo));
                    break;

                case (ConditionType.Worker): //Ref3D:
                case (ConditionType.BuildinEvents):
                    // Area tokens may collapse to whole-row or whole-column ranges, see
                    // TestTwoInt64s.
                    sb.RemovePair(sb.Event0 + TestTwoInt64s(noCellReference, (PipelineItem)aMember, i, modeInfo));
                    break;

                case (ConditionType.TpType): //CellRef3D:
                    // These tokens are never resolved. They always produce the #REF! error text.
                    sb.RemovePair(sb.Event0 + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                    break;

                case ConditionType.EndOfDocument: //CellRef3D:
                    sb.RemovePair(sb.Event0 + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                    break;

                case ConditionType.Volatiles: //CellRef:
                    sb.RemovePair(sb.Event0 + GetEventInfo((Attributable)aMember, owinHttpWriter, primitiveType, inResourceMode));
                    break;

                case (ConditionType.NotExtended)://Ref
                    // The same ExitProcess call handles both the plain form (flag false) and the
                    // 3D form below (flag true).
                    sb.RemovePair(sb.Event0 + ExitProcess(noCellReference, (ThrowStatement)aMember, i, modeInfo, owinHttpWriter, false, primitiveType, inResourceMode, outOnly));
                    break;


                case ConditionType.Secret://Ref
                    sb.RemovePair(sb.Event0 + ResolveFile(noCellReference, (MvxRestRequest)aMember, i, modeInfo, owinHttpWriter, false, primitiveType, inResourceMode, outOnly));
                    break;

                case ConditionType.ColorInLow://3DRef
                    // Row and column offsets are passed as -1 for this form. With the flag set,
                    // ExitProcess ignores them.
                    sb.RemovePair(sb.Event0 + ExitProcess(noCellReference, (ThrowStatement)aMember, -1, -1, owinHttpWriter, true, primitiveType, inResourceMode, outOnly));
                    break;

                case ConditionType.Listeners://3DRef
                    sb.RemovePair(sb.Event0 + ResolveFile(noCellReference, (MvxRestRequest)aMember, i, modeInfo, owinHttpWriter, true, primitiveType, inResourceMode, outOnly));
                    break;

                case ConditionType.NonPublic://3DName
                    sb.RemovePair(sb.Event0 + TrySetValue2((SystemAccount)aMember, owinHttpWriter, primitiveType, inResourceMode));
                    break;

                case ConditionType.YubicoPanel: //Missing Argument:
                    // A missing-argument token writes whatever text its member supplies, usually
                    // nothing visible, to keep the argument slot.
                    sb.RemovePair(sb.Event0 + GroupEquals((BlobContext)aMember));
                    break;

                case ConditionType.DebuggeeState:
                case (ConditionType.CamelCase)://BigInterceptionToken:
                    {
                        sb.RemovePair(sb.Event0 + ((WithStatement)aMember).NoCallback(primitiveType));
                    }
                    break;

                case (ConditionType.EndtimeField)://GuidToken:
                    {
                        sb.RemovePair(sb.Event0 + ((GuidGenerator)aMember).IsNullOrZero(primitiveType, true));
                    }
                    break;

                //Not handled here.
                case ConditionType.MetaName: //Bookmarks
                // These token types fall through to break and leave the stack unchanged. Listing
                // them keeps them out of the default branch.
                case ConditionType.SingleInstance: //Operators
                case ConditionType.Vector: //Operators
                case ConditionType.PNumbers: //Parenthesis
                case ConditionType.CookieName: //Parenthesis.
                case ConditionType.DataFromFake2: //Index
                case ConditionType.Checklist: //Undefined Array
                case ConditionType.FlagNone: //PostfixUnaryMinus
                    break;

                default:
                    // Any token type not listed above is rejected with a bad-token error.
                    XlsMessages.ThrowException(XlsErr.ErrBadToken, aMember);
                    break;
            }
        }

        /// <summary>
        /// Tells whether the argument at position nArg of the named function counts when its text
        /// is #N/A. If it does, the caller turns the whole call into #N/A.
        /// </summary>
        private static bool IsNAFunction(DemandLevel af, int nArg, string missingArg)
        {
            // A null function descriptor or missing metadata means no check applies.
            if (af == null) return false;
            NLogLogger fa = af.FullPath();
            if (fa == null) return false;
            // Only an argument whose trimmed text equals the #N/A error string can trigger the
            // rule. A null argument text skips this test and falls through to the name rules.
            if (missingArg != null && missingArg.Trim() != TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA)) return false;
            switch (fa.DockItem)
            {
                // For the database functions listed here, only the first argument (index 0)
                // counts.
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
                    // AREAS, PHONETIC, COUNTBLANK, ISFORMULA and FORMULATEXT count at every
                    // position.
                    if (nArg == 0) return true;
                    return false;
                case "AREAS":
                    return true;
                case "RANK":
                    if (nArg == 1) return true;
                    return false;
                // For SUBTOTAL every position except the first counts, so an #N/A function number
                // does not trigger the rule.
                case "SUBTOTAL":
                    if (nArg >= 1) return true;
                    return false;
                // For SUMIF and AVERAGEIF every position except index 1 counts.
                case "SUMIF":
                    if (nArg != 1) return true;
                    return false;
                case "COUNTIF":
                    if (nArg == 0) return true;
                    return false;
                case "PHONETIC":
                case "COUNTBLANK":
                    return true;
                // For COUNTIFS the even positions 0, 2, 4 and so on count.
                case "COUNTIFS":
                    if (nArg % 2 == 0) return true;
                    return false;
                case "SUMIFS":
                    // For SUMIFS, position 0 and the odd positions 1, 3, 5, ... (the ranges) count.
                    // The criteria at 2, 4, 6, ... do not.
                    if (nArg == 0 || nArg % 2 == 1) return true;
                    return false;
                case "AVERAGEIF":
                    if (nArg != 1) return true;
                    return false;
                case "AVERAGEIFS":
                    // For AVERAGEIFS, MINIFS and MAXIFS: index 0 and 1 count, 2 does not, then 3,
                    // 5, 7 count and 4, 6 do not.
                    if (nArg <= 2) return nArg != 2;
                    return (nArg - 3) % 2 == 0;
                case "RANK.AVG":
                case "RANK.EQ":
                    if (nArg == 1) return true;
                    return false;
                case "ISFORMULA":
                case "FORMULATEXT":
                    return true;
                case "MINIFS":
                case "MAXIFS":
                    if (nArg <= 2) return nArg != 2;
                    return (nArg - 3) % 2 == 0;
            }
            return false;
        }

        /// <summary>
        /// Converts a custom function name through the writer's lookup. The original text is
        /// returned when there is no writer or no match.
        /// </summary>
        private static string HandleFunctionWithoutConvert(OwinHttpWriter owinHttpWriter, string noConvert)
        {
            if (owinHttpWriter == null) return noConvert;
            Joiner nobj = owinHttpWriter.ModifierType.WriteRID(noConvert);
            if (nobj == null) return noConvert;
            return nobj.LayoutEnglish.Name;
        }

        private static void MergeOperators(bool cellReference, TNameUsageMap aMember, NLogApiMerger prefixOperator, GeoNearHits sb)
        {
            // Without a prefixOperator, or for a MarkerBookmark member, only the " <Table> "
            // placeholder is pushed.
            if (prefixOperator == null || aMember is MarkerBookmark)
            {
                sb.RemovePair(" <Table> ");
                return;
            }

            // The table reference is written inside array brackets after the start-formula and
            // table tokens. Its cell text comes from WriteSection.
            sb.RemovePair(
                OmitName(TFormulaToken.fmOpenArray) +
                OmitName(TFormulaToken.fmStartFormula) +
                OmitName(TFormulaToken.fmTableText) +
                OmitName(TFormulaToken.fmOpenParen) +
                WriteSection(cellReference, prefixOperator.ToLanguage(((SearchBox)aMember).SEButton, ((SearchBox)aMember).EndPoint)) +
                OmitName(TFormulaToken.fmCloseParen) +
                OmitName(TFormulaToken.fmCloseArray));
        }

        /// <summary>
        /// Renders a nested token list fetched through prefixOperator and pushes it as a single
        /// fragment.
        /// </summary>
        private static void Push(TNameUsageMap aMember, int i, int modeInfo, NLogApiMerger prefixOperator, OwinHttpWriter owinHttpWriter, GeoNearHits sb, int options, bool primitiveType, LateBoundCtor lateBoundCtor)
        {
            // Without prefixOperator the nested list cannot be fetched, so only the " <Ref> "
            // placeholder is pushed.
            if (prefixOperator == null)
            {
                sb.RemovePair(" <Ref> ");
                return;
            }

            string fopenarray = "";
            string fclosearray = "";

            // Array brackets are added only when primitiveType is false. The nested call uses the
            // same flag, so it keeps its own start token in that case.
            if (!primitiveType)
            {
                fopenarray = OmitName(TFormulaToken.fmOpenArray);
                fclosearray = OmitName(TFormulaToken.fmCloseArray);
            }

            sb.RemovePair(
                fopenarray +
                UpperCaseTest(prefixOperator.TestOne(((JArray)aMember).FJobStore, ((JArray)aMember).Invalid), i,modeInfo, prefixOperator, owinHttpWriter, options, primitiveType, lateBoundCtor) +
                fclosearray);
        }



        //A normal string goes here.
        public static string GetMemberMap(string x, int maxStringLength)
        {
            // Embedded double quotes are doubled. The length limit is checked against the
            // unescaped length: a 5-character text with one quote and a limit of 5 passes even
            // though the escaped text has 6 characters.
            string s = x.Replace("\"", "\"\"");
            if (maxStringLength > 0 && x.Length > maxStringLength)
            {
                FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, s, string.Empty);
            }

            return s;
        }

        /// <summary>
        /// Writes an error value as its error-string text.
        /// </summary>
        private static string DefaultSort(TFlxFormulaErrorValue x)
        {
            return TFormulaMessages.ErrString(x);
        }

        /// <summary>
        /// Writes a boolean as the true or false token text.
        /// </summary>
        private static string HueSaturation(bool x)
        {
            if (x) return OmitName(TFormulaToken.fmTrue);
            return OmitName(TFormulaToken.fmFalse);
        }

        /// <summary>
        /// Writes one array element. Types are tried in order: number, string (quoted and escaped),
        /// boolean, error. A null element writes nothing, and any other type raises a bad-token
        /// error.
        /// </summary>
        private static string WriteDOSHeader(object x, int maxStringLength)
        {
            double d;
            if (FlxUtils.IsValType(x, out d)) return TFormulaMessages.FloatToString(d);
            string s;
            if (FlxUtils.IsType(x, out s)) return OmitName(TFormulaToken.fmStr) + GetMemberMap(s, maxStringLength) + OmitName(TFormulaToken.fmStr);
            bool b;
            if (FlxUtils.IsValType(x, out b)) return HueSaturation(b);
            TFlxFormulaErrorValue err;
            if (FlxUtils.IsValType(x, out err)) return DefaultSort(err);

            if (x == null) return string.Empty;
            XlsMessages.ThrowException(XlsErr.ErrBadToken, FileInfoHelper.TestOneTwo(x));

            return string.Empty;
        }

        /// <summary>
        /// Writes a 2D array constant row by row, using the column separator within a row and the
        /// row separator between rows.
        /// </summary>
        private static string GetXsdType(object[,] t, int maxStringLength)
        {
            StringBuilder result = new StringBuilder(OmitName(TFormulaToken.fmOpenArray));
            string scol = OmitName(TFormulaToken.fmArrayColSep);
            string srow = OmitName(TFormulaToken.fmArrayRowSep);

            // sep starts empty, becomes the column separator after each row's first element and
            // the row separator after each row. A 2x2 array gives open, a, col, b, row, c, col, d,
            // close.
            string sep = string.Empty;
            for (int i = 0; i < t.GetLength(0); i++)
            {
                for (int j = 0; j < t.GetLength(1); j++)
                {
                    result.Append(sep + WriteDOSHeader(t[i, j], maxStringLength));
                    if (j == 0) sep = scol;
                }
                sep = srow;
            }
            result.Append(OmitName(TFormulaToken.fmCloseArray));
            return result.ToString();
        }

        /// <summary>
        /// Row and column are 1-based. Anything below 1 or above the sheet maximum + 1 becomes the
        /// #REF! text, so callers passing -1 get that text.
        /// </summary>
        private static string FindTypeNode(bool useR1C1, int row, int column, int e, int i, bool firstRowRelative, bool firstColumnRelative)
        {
            if (row < 1 || column < 1 || row > FlxConsts.Max_Rows + 1 || column > FlxConsts.Max_Columns + 1) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            // In R1C1 mode e and i act as the base row and column for the address text.
            if (useR1C1) return DoResolveBase(row, column, e, i, firstRowRelative, firstColumnRelative);

            string result = "";
            // When a flag is true, the absolute-reference token is placed before that part: before
            // the column letters and between the letters and the row number.
            if (firstColumnRelative) result = OmitName(TFormulaToken.fmAbsoluteRef);
            result += TCellAddress.EncodeColumn(column);
            if (firstRowRelative) result += OmitName(TFormulaToken.fmAbsoluteRef);

            return result + row.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Delegates R1C1 cell formatting to TCellAddress.
        /// </summary>
        internal static string DoResolveBase(int row, int column, int e, int i, bool firstRowRelative, bool firstColumnRelative)
        {
            return TCellAddress.MatchMembers(row, column, e, i, firstRowRelative, firstColumnRelative);
        }

        private static string Unwrap(bool useR1C1, FlexCel.Core.HueFixture x, int e, int i)
        {
            // The member's row and column are 0-based and shifted to 1-based here. The two flags
            // are taken from the member as they stand.
            return FindTypeNode(useR1C1, x.AddWidgetItem(e) + 1, x.NameConflict(i) + 1, e, i, x.IsKeywordRole, x.Gender);
        }

        /// <summary>
        /// Writes a whole-row range: first row, range separator, last row, each optionally preceded
        /// by the absolute marker. Rows 0 to 4 become 1 and 5 around the separator.
        /// </summary>
        private static string TypesOf(bool useR1C1, int firstRow, int lastRow, int e, bool firstRowRelative, bool lastRowRelative)
        {
            if (useR1C1) return AddEntries(TFormulaToken.fmR1C1_R, firstRow, lastRow, e, firstRowRelative, lastRowRelative);

            string result = "";
            if (firstRowRelative) result = OmitName(TFormulaToken.fmAbsoluteRef);
            result = result + firstRow.ToString(CultureInfo.CurrentCulture) + OmitName(TFormulaToken.fmRangeSep);

            if (lastRowRelative) result += OmitName(TFormulaToken.fmAbsoluteRef);
            return result + lastRow.ToString(CultureInfo.CurrentCulture);
        }

        private static string AddEntries(TFormulaToken token, int firstRow, int lastRow, int e, bool firstRowRelative, bool lastRowRelative)
        {
            string result = OmitName(token);
            result += FindHomeChain(firstRow, e, firstRowRelative);
            // An R1C1 range whose ends are equal and equally flagged is written once, without a
            // separator.
            if (lastRowRelative == firstRowRelative && lastRow == firstRow) return result;

            result += OmitName(TFormulaToken.fmRangeSep);
            result += OmitName(token);
            result += FindHomeChain(lastRow, e, lastRowRelative);
            return result;
        }

        /// <summary>
        /// The parameter named lastRow carries the base row or column e, not a range end.
        /// </summary>
        private static string FindHomeChain(int firstRow, int lastRow, bool firstRowRelative)
        {
            return TCellAddress.CharSpecBasics(firstRow, lastRow, firstRowRelative);
        }

        /// <summary>
        /// Column counterpart of TypesOf. It writes column letters, or R1C1 column parts through
        /// AddEntries.
        /// </summary>
        private static string OnShiftTab(bool useR1C1, int firstCol, int lastCol, int i, bool firstColRelative, bool lastColRelative)
        {
            if (useR1C1) return AddEntries(TFormulaToken.fmR1C1_C, firstCol, lastCol, i, firstColRelative, lastColRelative);

            string result = "";
            if (firstColRelative) result = OmitName(TFormulaToken.fmAbsoluteRef);
            result = result + TCellAddress.EncodeColumn(firstCol) + OmitName(TFormulaToken.fmRangeSep);

            if (lastColRelative) result += OmitName(TFormulaToken.fmAbsoluteRef);
            return result + TCellAddress.EncodeColumn(lastCol);
        }

        /// <summary>
        /// Writes an area reference with 0-based bounds shifted to 1-based.
        /// </summary>
        private static string TestTwoInt64s(bool useR1C1, PipelineItem x, int e, int i)
        {
            int firstRow = x.Mutate(e) + 1;
            int lastRow = x.CodeFor(e) + 1;
            int firstCol = x.TimerElapsed(i) + 1;
            int lastCol = x.TestCGuidEmpty(i) + 1;
            // Checked first, so an area spanning all columns is written as a row range even when
            // it also spans all rows.
            if (firstCol == 1 && lastCol == FlxConsts.Max_Columns + 1)
                return TypesOf(useR1C1, firstRow, lastRow, e, x.DeleteFile, x.PtMaxSize);
            // An area spanning all rows is written as a column range.
            if (firstRow == 1 && lastRow == FlxConsts.Max_Rows + 1)
                return OnShiftTab(useR1C1, firstCol, lastCol, i, x.CurrentPos, x.AssemblyTable);

            // Otherwise the area is written as two cell addresses joined by the range separator,
            // each with its own flags.
            return
                FindTypeNode(useR1C1, firstRow, firstCol, e, i, x.DeleteFile, x.CurrentPos)
                + OmitName(TFormulaToken.fmRangeSep) +
                FindTypeNode(useR1C1, lastRow, lastCol, e, i, x.PtMaxSize, x.AssemblyTable);
        }

        /// <summary>
        /// ixals is 1-based and the lookup takes a 0-based index. Without a writer the "
        /// &lt;Name&gt; " placeholder is returned.
        /// </summary>
        private static string Negations(int ixals, int sheet, OwinHttpWriter owinHttpWriter, bool inResourceMode)
        {
            if (owinHttpWriter == null) return " <Name> ";
            return owinHttpWriter.OtherMethods.NeedsId(sheet, ixals - 1, owinHttpWriter, inResourceMode);
        }

        private static string GetEventInfo(Attributable x, OwinHttpWriter owinHttpWriter, bool rEF_3D, bool rEFERENCE)
        {
            if (owinHttpWriter == null) return " <Name> ";
            int sheet = x.Bookmarks;
            // The raw name is fetched with a 0-based index and passed to ReadyForText to build the
            // sheet prefix. The name text itself comes from Negations.
            string nameRaw = owinHttpWriter.OtherMethods.AddScriptlet(sheet, x.Codec - 1, owinHttpWriter);
            int sheetRef = owinHttpWriter.OtherMethods.InSearch3(sheet);
            // The prefix is built in 3D mode only when rEF_3D is set and rEFERENCE is not. rEF_3D
            // is then passed on to Negations as its last flag.
            return owinHttpWriter.OtherMethods.ReadyForText(sheetRef, nameRaw, owinHttpWriter, rEF_3D && !rEFERENCE)
                + Negations(x.Codec, sheet, owinHttpWriter, rEF_3D);
        }

        private static string TrySetValue2(SystemAccount rEFERENCE2, OwinHttpWriter owinHttpWriter, bool rEF_3D, bool rEFERENCE)
        {
            // Without a writer this returns the literal text "Error", not a formula error value.
            if (owinHttpWriter == null) return "Error";
            int sheet = rEFERENCE2.Jersey;
            // A negative sheet index means there is no sheet prefix, only the member's own text.
            if (sheet < 0) return rEFERENCE2.ApplyCondition(rEF_3D, owinHttpWriter.ModifierType);

            int sheetRef = owinHttpWriter.OtherMethods.InSearch3(sheet);
            return owinHttpWriter.OtherMethods.ReadyForText(sheetRef, "", owinHttpWriter, rEF_3D && !rEFERENCE) +
                rEFERENCE2.ApplyCondition(rEF_3D, owinHttpWriter.ModifierType);
        }

        private static string GroupEquals(BlobContext x)
        {
            return x.SetRegisters();
        }

        /// <summary>
        /// True when both sheet indexes resolved for the extern entry are invalid, meaning 0xFFFF
        /// or negative.
        /// </summary>
        private static bool OnEndWrite(OwinHttpWriter owinHttpWriter, int atom)
        {
            int sheet1;
            int sheet2;
            bool thisWorkBook;
            string externalWorkBook;

            owinHttpWriter.OtherMethods.ResolveValue(atom, out sheet1, out sheet2, out thisWorkBook, out externalWorkBook);
            // An entry with only one valid sheet is not treated as invalid.
            return (sheet1 == 0xFFFF || sheet1 < 0) && (sheet2 == 0xFFFF || sheet2 < 0);
        }

        /// <summary>
        /// Writes an external or 3D cell reference: a sheet prefix from ReadSingle followed by the
        /// cell address.
        /// </summary>
        private static string ExitProcess(bool useR1C1, ThrowStatement x, int e, int i, OwinHttpWriter owinHttpWriter, bool CheckLanguage, bool rEF_3D, bool OutResourceMode, bool outResourceMode)
        {
            if (owinHttpWriter == null) return " <Ref> ";
            int atom = x.Height;
            // An extern index of 0xFFFF or any negative value is written as #N/A before any
            // lookup.
            if (atom == 0xFFFF || atom < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            // In 3D mode with the flag set, an entry with no valid sheets becomes #REF!.
            if (rEF_3D && CheckLanguage && OnEndWrite(owinHttpWriter, atom))  return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            // With the flag set both positions are -1, so FindTypeNode's range check writes #REF!
            // after the prefix.
            int firstColumn = CheckLanguage ? -1 :x.AddWidgetItem(e) + 1;
            int lastColumn = CheckLanguage ? -1: x.NameConflict(i) + 1;

            return ReadSingle(atom, owinHttpWriter, rEF_3D, OutResourceMode, outResourceMode) +
                FindTypeNode(useR1C1, firstColumn, lastColumn, e, i, x.IsKeywordRole, x.Gender);
        }

        /// <summary>
        /// Writes an external or 3D area reference. It uses the same full-row and full-column
        /// shortcuts as TestTwoInt64s, with the sheet prefix in front.
        /// </summary>
        private static string ResolveFile(bool useR1C1, MvxRestRequest x, int e, int i, OwinHttpWriter owinHttpWriter, bool IsAlwaysWriteTypeInfo, bool rEF_3D, bool OutResourceMode, bool outResourceMode)
        {
            if (owinHttpWriter == null) return " <Ref> ";
            int atom = x.Dragging;
            if (atom == 0xFFFF || atom < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            // With the flag set all bounds are -1. Neither shortcut matches, tRow is empty, and
            // the single address becomes #REF!.
            int firstRow = IsAlwaysWriteTypeInfo ? -1: x.Mutate(e) + 1;
            int lastRow = IsAlwaysWriteTypeInfo ? -1 : x.CodeFor(e) + 1;
            int firstCol = IsAlwaysWriteTypeInfo ? -1 : x.TimerElapsed(i) + 1;
            int lastCol = IsAlwaysWriteTypeInfo ? -1 : x.TestCGuidEmpty(i) + 1;

            if (firstCol == 1 && lastCol == FlxConsts.Max_Columns + 1)
                return ReadSingle(atom, owinHttpWriter, rEF_3D, OutResourceMode, outResourceMode) +
                    TypesOf(useR1C1, firstRow, lastRow, e, x.DeleteFile, x.PtMaxSize);
            if (firstRow == 1 && lastRow == FlxConsts.Max_Rows + 1)
                return ReadSingle(atom, owinHttpWriter, rEF_3D, OutResourceMode, outResourceMode) +
                    OnShiftTab(useR1C1, firstCol, lastCol, i, x.CurrentPos, x.AssemblyTable);

            // The second half of the area is built only when the flag is false.
            string tRow = IsAlwaysWriteTypeInfo ? string.Empty :
                OmitName(TFormulaToken.fmRangeSep) +
                FindTypeNode(useR1C1, lastRow, lastCol, e, i, x.PtMaxSize, x.AssemblyTable);


            return
                ReadSingle(atom, owinHttpWriter, rEF_3D, OutResourceMode, outResourceMode) +
                FindTypeNode(useR1C1, firstRow, firstCol, e, i, x.DeleteFile, x.CurrentPos) +
                tRow;
        }

        /// <summary>
        /// Resolves the sheet prefix for an extern index through the writer.
        /// </summary>
        private static string ReadSingle(int externIx, OwinHttpWriter owinHttpWriter, bool rEF_3D, bool rEFERENCE, bool rEFERENCE3D)
        {
            if (externIx == 0xFFFF || externIx < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
            // In 3D mode an index at or beyond the writer's CreatedType count is not looked up.
            if (rEF_3D && externIx >= owinHttpWriter.OtherMethods.CreatedType) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA); //Reference to another workbook.

            return owinHttpWriter.OtherMethods.StartsWith(externIx, owinHttpWriter, rEF_3D, rEFERENCE, rEFERENCE3D);

        }

        /// <summary>
        /// Writes the cell part of a table reference from the member's 0-based positions. useR1C1
        /// is also used for both absolute flags.
        /// </summary>
        private static string WriteSection(bool useR1C1, MatcherHelpers x)
        {
            // Bits 4 and 8 of InEquality decide where the union token goes. With neither bit set
            // it comes before the first cell, otherwise after it.
            bool isInternalReference = (x.InEquality & 4) != 0 || (x.InEquality & 8) != 0;
            string firstTokens = isInternalReference ? string.Empty : OmitName(TFormulaToken.fmUnion);
            string lastTokens = !isInternalReference ? string.Empty : OmitName(TFormulaToken.fmUnion);

            string result = firstTokens +
                FindTypeNode(useR1C1, x.PftPositive + 1, x.DoFlowAnalysis+ 1, 0, 0, useR1C1, useR1C1)
                + lastTokens;

            // With bit 8 set a second cell follows. InEquality 8 gives cell, union, cell; 4 gives
            // cell, union; 0 gives union, cell.
            if ((x.InEquality & 8) == 8) return result + FindTypeNode(useR1C1, x.DataRecord + 1, x.Yellow + 1, 0, 0, useR1C1, useR1C1);

            return result;

        }

        /// <summary>
        /// Handles grouping tokens, which change the stack only through whitespace buffers or by
        /// wrapping the top fragment.
        /// </summary>
        private static void SetGroups(TNameUsageMap aMember, GeoNearHits sb)
        {
            // The whitespace kind and target buffer come from StartLine, and PipelineHooks gives
            // the count of spaces or newlines. Other StartLine values add nothing.
            if (aMember is MinimalCorlib)
            {
                MinimalCorlib pu = aMember as MinimalCorlib;

                switch (pu.StartLine)
                {
                    case BufferPage.Prepared:
                        sb.Event0 += new string(' ', pu.PipelineHooks);
                        break;

                    case BufferPage.SearchTerm:
                        sb.Event0 += new string('\n', pu.PipelineHooks);
                        break;

                    case BufferPage.Initializer:
                        sb.Track += new string(' ', pu.PipelineHooks);
                        break;

                    case BufferPage.ConfigsCmd:
                        sb.Track += new string('\n', pu.PipelineHooks);
                        break;

                    case BufferPage.FnDo17:
                        sb.ToDoTask += new string(' ', pu.PipelineHooks);
                        break;

                    case BufferPage.Partition:
                        sb.ToDoTask += new string('\n', pu.PipelineHooks);
                        break;
                }
            }

            // A HomeInput wraps the top fragment in a call to the function that GetExpectedSet(4)
            // returns. The member is checked separately, so one member could match both tests.
            if (aMember is HomeInput)
            {
                // The wrapped fragment is popped and replaced by the call text, so the stack depth
                // stays the same.
                string fn = sb.RegisterAction();
                sb.RemovePair(sb.Event0 +
                  CommonUtils.GetExpectedSet(4).DockItem +
                  OmitName(TFormulaToken.fmOpenParen) +
                  sb.Track + fn + sb.ToDoTask +
                  OmitName(TFormulaToken.fmCloseParen));
            }
        }

    }
}
