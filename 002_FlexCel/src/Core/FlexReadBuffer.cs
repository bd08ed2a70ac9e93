/*
 * Converts a parsed formula token list into a TTokenList of formula tokens, using the ExcelFile to
 * resolve names, sheets and files. Work is done in two passes over the same list. WriteUInt16
 * first records, by token index, the name of each call whose name is given by a trailing name
 * token. CaptureOfThis then converts every token through GetKeyword, which uses those recorded
 * names to build named calls and to drop the name tokens they absorbed. The remaining helpers
 * resolve 3D references, extern names and whitespace attributes for GetKeyword.
 */
using System;
using System.Linq;

#nullable disable
namespace FlexCel.Core
{
    internal static class FlexReadBuffer
    {
		/// <summary>
		/// Builds the result by first calling WriteUInt16 to learn which positions hold a call
		/// name, then converting each parsed token with GetKeyword. ValueIndexes marks the output
		/// as an array formula, and EnumValue is invoked to supply its span only in that case.
		/// FormatMessage is used only in the single-token case, to fetch the list that the lone
		/// token points at by its DelegateRemove and Closing values.
		/// </summary>
		public static TTokenList CaptureOfThis(ExcelFile Parents, TParsedTokenList NotNullTwo, bool ValueIndexes, Func<int, int, TParsedTokenList> FormatMessage, Func<TFormulaSpan> EnumValue)
		{
			// Count is the token count, used as the starting capacity.
			TTokenList Ctx = new TTokenList(NotNullTwo.Count);
            Ctx.IsArrayFormula = ValueIndexes;
            if (ValueIndexes) Ctx.Span = EnumValue();
        
            // A list that passes TestFindByName and holds exactly one token is not converted
            // itself; its WeatherInfo token is followed to another list. The recursion always
            // passes true, so the target is built as an array formula. It also passes a
            // FormatMessage that throws ErrInternal, so a second hop of this kind fails instead of
            // recursing again.
            if (NotNullTwo.TestFindByName() && NotNullTwo.Count == 1)
            {
                var FormatItems = (WeatherInfo)NotNullTwo.FillFromStatic(0);

                return CaptureOfThis(Parents, FormatMessage(FormatItems.DelegateRemove, FormatItems.Closing), true, (a, c) => { FlxMessages.ThrowException(FlxErr.ErrInternal); return null; }, EnumValue);
            }

            // Names has one slot per token index, and a slot stays null unless WriteUInt16 stored
            // a name or the "$LAMBDA" marker there.
            var Names = WriteUInt16(Parents, NotNullTwo);
            NotNullTwo.CalculateTotal();
            // Second pass: AssignTest gives the index of the token just read, and that index picks
            // the token's slot in Names.
            while (!NotNullTwo.TestVersion12())
            {
                var TokenListEnumerator = NotNullTwo.ExecuteHandler();

                var Token = GetKeyword(Parents, TokenListEnumerator, Names[NotNullTwo.AssignTest()]);
                // GetKeyword returns null for name tokens whose text was folded into a call, so
                // those tokens are left out of the output.
                if (Token != null)
                    Ctx.Add(Token);
            }

            return Ctx;
		}

        /// <summary>
        /// Returns an array indexed like the token list. For each FuncVar token that is an
        /// MvxRestRequest, it reads ahead past the call's other arguments to the token that names
        /// the call. It stores that name both at the call's index and at the name token's index.
        /// When the name can't be resolved, only the call's slot gets "$LAMBDA" and the name
        /// token's slot stays null.
        /// </summary>
        private static string[] WriteUInt16(ExcelFile HandlerFactory, TParsedTokenList ManagedType)
        {
            var CellNames = new string[ManagedType.Count];
            ManagedType.AddEdgeToSEL();
            while (!ManagedType.AddVariables())
            {
                var TokenListEnumerator = ManagedType.DoDecode();
                if (TokenListEnumerator.CacheManager == TParsedTokenKind.FuncVar && TokenListEnumerator is MvxRestRequest)
                {

                    // n is the index of the FuncVar token, saved before reading ahead so it can be
                    // handed back in the finally block.
                    int n = ManagedType.AssignTest();
                    try
                    {
                        // This skips the other tokens that belong to the function. With
                        // ArgCount = 3 it skips 2 tokens, and the next token read must be the
                        // name.
                        for (int i = 0; i < TokenListEnumerator.ArgCount - 1; i++) ManagedType.TestOneInt64();
                        // The token after the skipped ones must be a NullableValues; anything else
                        // raises ErrInternal.
                        var e = ManagedType.DoDecode() as NullableValues;
                        if (e != null)
                        {
                            string CellName;

                            // A non-negative LineEnding sends the lookup through OpenAsync, the
                            // same call TestClose uses for extern names; otherwise IsRelativePath
                            // resolves it from Ldflda alone.
                            if (e.LineEnding >= 0)
                            {
                                string UnescapedName;
                                bool IsValid;
                                HandlerFactory.OpenAsync(e.LineEnding, e.Ldflda, out CellName, out UnescapedName, out _, out IsValid, out _);
                                if (!IsValid)
                                {
                                    // continue still runs the finally block, so FillProperties(n)
                                    // is called on this path too.
                                    CellNames[n] = "$LAMBDA";
                                    continue;
                                }

                                // Both slots get the name. The call's slot gives GetKeyword the
                                // function name, and the name token's non-null slot makes
                                // GetKeyword drop that token.
                                CellNames[ManagedType.AssignTest()] = UnescapedName;
                                CellNames[n] = UnescapedName;
                            }
                            else
                            {
                                HandlerFactory.IsRelativePath(e.Ldflda, out var UnescapedName, out var IsValid, out _);
                                if (!IsValid)
                                {
                                    CellNames[n] = "$LAMBDA";
                                    continue;
                                }

                                CellNames[ManagedType.AssignTest()] = UnescapedName;
                                CellNames[n] = UnescapedName;
                            }
                        }
                        else FlxMessages.ThrowException(FlxErr.ErrInternal);
                    }
                    finally
                    {
                        // Runs on every exit from the try, including continue and a thrown
                        // ErrInternal, handing FillProperties the index saved before reading
                        // ahead.
                        ManagedType.FillProperties(n);
                    }
                }
            }
            return CellNames;
        }

        /// <summary>
        /// Maps one parsed token to a formula token. Dashes is this token's slot from Names: for a
        /// call it is the name to use, and for a Name or ExternalName token a non-null value means
        /// the token was folded into a call. Kinds with no mapping, including SheetStart and
        /// SheetEnd, become TTokenUnsupported.
        /// </summary>
        private static TToken GetKeyword(ExcelFile NonceLength, TParsedToken OriginalItems, string Dashes)
		{
			switch (OriginalItems.CacheManager)
			{
				case TParsedTokenKind.SharedFormulaLink: return new TTokenUnsupported();
				case TParsedTokenKind.Add:  return new TTokenOperator(TOperator.Add);
                case TParsedTokenKind.Subtract:  return new TTokenOperator(TOperator.Sub);
                case TParsedTokenKind.Multiply:  return new TTokenOperator(TOperator.Mul);
                case TParsedTokenKind.Divide:  return new TTokenOperator(TOperator.Div);
                case TParsedTokenKind.Power:  return new TTokenOperator(TOperator.Power);
                case TParsedTokenKind.Concat:  return new TTokenOperator(TOperator.Concat);
                case TParsedTokenKind.LessThan:  return new TTokenOperator(TOperator.LT);
                case TParsedTokenKind.LessOrEqual:  return new TTokenOperator(TOperator.LE);
                case TParsedTokenKind.Equal:  return new TTokenOperator(TOperator.EQ);
                case TParsedTokenKind.GreaterOrEqual:  return new TTokenOperator(TOperator.GE);
                case TParsedTokenKind.GreaterThan:  return new TTokenOperator(TOperator.GT);
                case TParsedTokenKind.NotEqual:  return new TTokenOperator(TOperator.NE);
                case TParsedTokenKind.Intersect:  return new TTokenRangeOp(TRangeOp.Intersection);
                case TParsedTokenKind.Union: return new TTokenRangeOp(TRangeOp.Union);
                case TParsedTokenKind.Range: return new TTokenRangeOp(TRangeOp.Range);
                case TParsedTokenKind.UnaryPlus: return new TTokenOperator(TOperator.UPlus);
                case TParsedTokenKind.UnaryMinus: return new TTokenOperator(TOperator.Neg);
                case TParsedTokenKind.Percent: return new TTokenOperator(TOperator.Percent);
                case TParsedTokenKind.Parentheses: return new TTokenParenthesis();
                case TParsedTokenKind.MissingArg: return new TTokenMissingArgument();
                case TParsedTokenKind.StringConst: return new TTokenData(((TStringConstToken)OriginalItems).AnalyzeCtor());
                case TParsedTokenKind.Attribute: return CollapseLines(OriginalItems);
                case TParsedTokenKind.SheetStart:
                case TParsedTokenKind.SheetEnd:
                    return new TTokenUnsupported();
                case TParsedTokenKind.ErrorConst: return new TTokenData((object)((TErrorConstToken)OriginalItems).TestConversion());
                case TParsedTokenKind.BoolConst: return new TTokenData((object)((TBoolConstToken)OriginalItems).TryStart());
                case TParsedTokenKind.IntConst: return new TTokenData((object)((SetContentType)OriginalItems).FindOnPath());
                case TParsedTokenKind.NumberConst: return new TTokenData((object)((TNumberConstToken)OriginalItems).GetMaster());
                case TParsedTokenKind.ArrayConst: return new TTokenDataArray(((Native32)OriginalItems).LoginRequired);
                case TParsedTokenKind.Func:
                case TParsedTokenKind.FuncVar:
                    int NumberOfParams;
                    bool IsCorEval;
                    // TypeIsArray is false here, so for ordinary calls the name always comes from
                    // RegexType.
                    var FuncName = RemapBlockCopy(OriginalItems as TFunctionToken, out NumberOfParams, false, out IsCorEval);
                    // For a call named by a token, RemapBlockCopy returns an empty name and one
                    // fewer parameter, because the name token is counted in ArgCount. For example,
                    // ArgCount 3 with the name "MYFN" gives TTokenFunction("MYFN", 2, true).
                    if (IsCorEval)
                    {
                        // An unresolved name gives a lambda call instead. The name token's slot is
                        // null in that case, so the name token stays in the output as its own
                        // token and the +1 counts it again: ArgCount 3 gives NumberOfParams 2 and
                        // TTokenLambdaCallName(3).
                        if (Dashes == "$LAMBDA")
                        {
                            return new TTokenLambdaCallName(NumberOfParams + 1);
                        }
                        return new TTokenFunction(Dashes, NumberOfParams, true); 
                    }

                    return new TTokenFunction(FuncName, NumberOfParams, IsCorEval);
                case TParsedTokenKind.Name:
                    if (Dashes != null) return null; //This is not a valid token, as it might be a cell in the current sheet.
                    var NamedRangeOpen = (NullableValues)OriginalItems;
                    var e = NonceLength.GetNamedRange(NamedRangeOpen.Ldflda);
					if (e == null) return new TTokenUnsupported();
                    // A NameSheetIndex of zero or less gives an empty sheet name; otherwise the
                    // sheet name is looked up by that index.
                    var SheetName = e.NameSheetIndex <= 0? "": NonceLength.GetSheetName(e.NameSheetIndex);
                    return new TTokenName(e.Name, null, SheetName);
                case TParsedTokenKind.CellReference:
                    var CellAddress = (PropertyGetter)OriginalItems;
                    // Row and column are shifted up by one, so index 0 becomes 1. checked makes an
                    // overflow at int.MaxValue throw OverflowException rather than wrap. Local
                    // references carry empty sheet and file names.
                    return new TTokenCellAddress("", checked(new TCellAddress(CellAddress.Restart + 1, CellAddress.TextViewList + 1, CellAddress.CodeTypeMask, CellAddress.AllLower)));
                case TParsedTokenKind.RelativeCellReference:
                    var RelativeCellAddress = (Model11)OriginalItems;
                    return checked(new TTokenRelativeCellAddress("", "", RelativeCellAddress.Restart + 1, RelativeCellAddress.TextViewList + 1));
                case TParsedTokenKind.RangeReference:
                    var CellRange = (JsonSerializer)OriginalItems;
                    // All four bounds get the same +1 shift under checked, while the last four
                    // values pass through unchanged.
                    return checked(new TTokenCellRange("", "", "", CellRange.Escalate + 1, CellRange.MethodMapKey + 1, CellRange.BottomFiller + 1, CellRange.CONTINUE + 1,
                        CellRange.WriteLine, CellRange.InsertModeImpl, CellRange.CbRange, CellRange.Pushr8));
                case TParsedTokenKind.RelativeRangeReference:
                    var RelativeCellRange = (CacheItem)OriginalItems;
                    return checked(new TTokenRelativeCellRange("", "", "", RelativeCellRange.Escalate + 1, RelativeCellRange.MethodMapKey + 1, RelativeCellRange.BottomFiller + 1, RelativeCellRange.CONTINUE + 1));
                case TParsedTokenKind.InvalidCellReference: return new TTokenReferenceError(false, false, false);
                case TParsedTokenKind.InvalidRangeReference: return new TTokenReferenceError(true, false, false);
                case TParsedTokenKind.ExternalName:
                    // As with Name, an ExternalName token folded into a call is dropped.
                    if (Dashes != null) return null; //This is not a valid token, as it might be a cell in the current sheet.
                    return TestClose(NonceLength, OriginalItems);
                case TParsedTokenKind.CellReference3d: return ReadSymbol(NonceLength, OriginalItems);
                case TParsedTokenKind.RangeReference3d: return SetupParser(NonceLength, OriginalItems);
                case TParsedTokenKind.InvalidCellReference3d: return new TTokenReferenceError(false, true, false);
                case TParsedTokenKind.InvalidRangeReference3d: return new TTokenReferenceError(true, true, false);
                case TParsedTokenKind.TableReference:
                    var StructuredReference = (AsyncAction)OriginalItems;
                    string FileName = "";
                    // FileName comes from the token's LineEnding only when that value is
                    // non-negative; otherwise the reference has an empty file name.
                    if (StructuredReference.LineEnding >= 0) NonceLength.OptimizePng(StructuredReference.LineEnding, out _, out FileName, out _, out _);
                    return new TTokenStructuredReference(FileName, StructuredReference.ToolItem, StructuredReference.MappedId.StringEqual, StructuredReference.MappedId.ComImport, StructuredReference.MappedId.KeyMap, StructuredReference.MappedId.AssetLinks, StructuredReference.MappedId.FalseBlock);
                case TParsedTokenKind.LambdaParamUse2:
                case TParsedTokenKind.LambdaParamUse:
                    var ParameterReference = (NormHiLoKey)OriginalItems;
                    return new TTokenLambdaParameterReference(ParameterReference.AddWithAlias(false));
                case TParsedTokenKind.LambdaParamDef:
                    var ParameterDefinition = (HealthDTO)OriginalItems;
                    return new TTokenLambdaParameterDefinition(ParameterDefinition.SetHotkey(false, false), ParameterDefinition.CurrentSchemas);
                default: return new TTokenUnsupported();
			}
		}

        private static TToken TestClose(ExcelFile MatcherNames, TParsedToken AliasToken)
        {
            var ExternNamedRange = AliasToken as Authorize;
            MatcherNames.OpenAsync(ExternNamedRange.LineEnding, ExternNamedRange.Ldflda, out string FileName, out string UnescapedName, out int SheetIndex, out _, out _);
            // A global name (sheet index 0) has no sheet; a local one is on the sheet of the other
            // file that its extern sheet points at.
            string SheetName = "";
            if (SheetIndex > 0) MatcherNames.OptimizePng(ExternNamedRange.LineEnding, out _, out _, out SheetName, out _);
            return new TTokenName(UnescapedName, FileName, SheetName);
        }

        /// <summary>
        /// Resolves a 3D single-cell reference. OptimizePng turns the token's LineEnding into a
        /// file name and a sheet name, and the row and column get the same checked +1 shift as
        /// local references. Tokens of neither expected type become TTokenUnsupported.
        /// </summary>
        private static TToken ReadSymbol(ExcelFile OutputFiles, TParsedToken FavoriteCheese)
        {
            var RelativeCellAddress = FavoriteCheese as ModelObject2;
            if (RelativeCellAddress != null)
            {
                OutputFiles.OptimizePng(RelativeCellAddress.LineEnding, out _, out string FileName, out string SheetName, out _);
                return checked(new TTokenRelativeCellAddress(FileName, SheetName, RelativeCellAddress.Restart + 1, RelativeCellAddress.TextViewList + 1));
            }
            
            var CellAddress = FavoriteCheese as NoopPublisher;
            if (CellAddress != null)
            {
                OutputFiles.OptimizePng(CellAddress.LineEnding, out _, out string FileName, out string SheetName, out _);
                return new TTokenCellAddress(FileName, checked(new TCellAddress(SheetName, CellAddress.Restart + 1, CellAddress.TextViewList + 1, 
                    CellAddress.CodeTypeMask, CellAddress.AllLower)));
            }
            
            return new TTokenUnsupported();
        }

        /// <summary>
        /// Resolves a 3D range the same way. The third name from OptimizePng is passed on as
        /// LastSheetName next to SheetName. Tokens of neither expected type become
        /// TTokenUnsupported.
        /// </summary>
        private static TToken SetupParser(ExcelFile IsOnlyOneWord, TParsedToken NodeView)
        {
            var RelativeCellRange = NodeView as GuidGenerator;
            if (RelativeCellRange != null)
            {
                IsOnlyOneWord.OptimizePng(RelativeCellRange.LineEnding, out _, out string FileName, out string SheetName, out string LastSheetName);
                return checked(new TTokenRelativeCellRange(FileName, SheetName, LastSheetName,
                    RelativeCellRange.Escalate + 1, RelativeCellRange.MethodMapKey + 1, RelativeCellRange.BottomFiller + 1, RelativeCellRange.CONTINUE + 1));
            }

            var CellRange = NodeView as TheBuildMethod;
            if (CellRange != null)
            {
                IsOnlyOneWord.OptimizePng(CellRange.LineEnding, out _, out string FileName, out string SheetName, out string LastSheetName);
                return checked(new TTokenCellRange(FileName, SheetName, LastSheetName,
                    CellRange.Escalate + 1, CellRange.MethodMapKey + 1, CellRange.BottomFiller + 1, CellRange.CONTINUE + 1, CellRange.WriteLine,
                    CellRange.InsertModeImpl, CellRange.CbRange, CellRange.Pushr8));
            }

            return new TTokenUnsupported();
        }

        /// <summary>
        /// Maps an Attribute token. For a LeaseStatus, six Linear values each pick space or line
        /// feed and a position (before the token, before an opening parenthesis or before a closing
        /// one), with Choice passed through. TheEncoders and any unlisted Linear value fall through
        /// to the checks below.
        /// </summary>
        private static TToken CollapseLines(TParsedToken IsInValidState)
        {
            var Whitespace = IsInValidState as LeaseStatus;
            if (Whitespace != null)
            {
                switch (Whitespace.Linear)
                {
                    case ConferenceDao.TheEncoders: break;
                    case ConferenceDao.SourceId: return new TTokenWhitespace(Whitespace.Choice, TTokenWhitespaceCharacter.Space, TTokenWhitespacePosition.BeforeToken);
                    case ConferenceDao.CodeGen: return new TTokenWhitespace(Whitespace.Choice, TTokenWhitespaceCharacter.LineFeed, TTokenWhitespacePosition.BeforeToken);
                    case ConferenceDao.BitNot: return new TTokenWhitespace(Whitespace.Choice, TTokenWhitespaceCharacter.Space, TTokenWhitespacePosition.BeforeOpenParenthesis);
                    case ConferenceDao.BitwiseMask: return new TTokenWhitespace(Whitespace.Choice, TTokenWhitespaceCharacter.LineFeed, TTokenWhitespacePosition.BeforeOpenParenthesis);
                    case ConferenceDao.DarkRed: return new TTokenWhitespace(Whitespace.Choice, TTokenWhitespaceCharacter.Space, TTokenWhitespacePosition.BeforeClosingParenthesis);
                    case ConferenceDao.HeaderName: return new TTokenWhitespace(Whitespace.Choice, TTokenWhitespaceCharacter.LineFeed, TTokenWhitespacePosition.BeforeClosingParenthesis);
                }
            }

            // AXmlText becomes a one-argument function whose name is taken from entry 4 of
            // BuiltInFunctionTable.GetById.
            if (IsInValidState is AXmlText) return new TTokenFunction(BuiltInFunctionTable.GetById(4).RegexType, 1, false);
            return new TTokenUnsupported();
        }

		#region Helper functions
		/// <summary>
		/// Returns the name for a call and sets Transition to its argument count. For an
		/// MvxRestRequest it sets CorEval, takes one off the count and returns an empty string, so
		/// the caller must supply the name. Otherwise, when TypeIsArray is set and the definition's
		/// ADDRESS flag is true, IsEventBus is returned in place of RegexType.
		/// </summary>
		internal static string RemapBlockCopy(TFunctionToken Condition, out int Transition, bool TypeIsArray, out bool CorEval)
		{
            TBuiltInFunctionDef InstructionTransistion;

            InstructionTransistion = Condition.Substitute2();
			Transition = Condition.ArgCount;

            CorEval = Condition is MvxRestRequest;
			if (CorEval)
			{
				Transition--;

				return string.Empty;
			}

			if (TypeIsArray && InstructionTransistion.ADDRESS)
				return InstructionTransistion.IsEventBus;
				
			return InstructionTransistion.RegexType;
		}
		#endregion
    }	
}
