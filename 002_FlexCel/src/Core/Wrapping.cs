/*
 * Compiles a list of formula tokens into a parsed-token stack. HasValidClaims walks the tokens in
 * order and hands each one to a handler chosen by token type, and each handler pushes zero or one
 * parsed token onto the shared Action2, whose finished form WithTotalCount returns.
 * Sheet-qualified references get an extern sheet index from the ExcelFile through CreateView, and
 * names and user-defined functions are looked up or registered in that same file. Operator
 * handling alone reads back what was already pushed: it retypes the operand tokens below the top
 * before pushing the operator, so those operands must already be on the stack.
 */
using FlexCel.Shared;

namespace FlexCel.Core
{
	internal static class Wrapping
	{
		#region Private Methods
		
		#region Compile
		/// <summary>
		/// A fresh stack is built for each call and filled in token order; Unsupported tokens, and
		/// any token type with no case, add nothing.
		/// </summary>
		public static DateFormat HasValidClaims(ExcelFile BarValue2, TTokenList ArrayLength)
		{
			WebPair TcpIp = BarValue2.OpenTime;

			Action2 OStack = new Action2();

			foreach (TToken ptg in ArrayLength)
			{
				switch (ptg.TokenType)
				{
					case TTokenType.CellAddress:
						{
							OneWay(BarValue2, OStack, ptg as TTokenCellAddress);
						}
						break;
					case TTokenType.RelativeCellAddress:
						{
							WithTypeName(BarValue2, OStack, ptg as TTokenRelativeCellAddress);
						}
						break;
					case TTokenType.CellRange:
						{
							LeftBalance(BarValue2, OStack, ptg as TTokenCellRange);
						}
						break;
					case TTokenType.RelativeCellRange:
						{
							SignRequest(BarValue2, OStack, ptg as TTokenRelativeCellRange);
						}
						break;
					case TTokenType.FunctionToken:
						{
							TestOneTwo(BarValue2, OStack, ptg as TTokenFunction);
						}
						break;
					case TTokenType.OperatorToken:
						{
							ReadTypeID(OStack, TcpIp, ptg as TTokenOperator);
						}
						break;
					case TTokenType.RangeOp:
						{
							NumberFromText(OStack, ptg as TTokenRangeOp);
						}
						break;
					case TTokenType.Whitespace:
						{
							WriteLongFixed(OStack, ptg as TTokenWhitespace);
						}
						break;
					case TTokenType.Parenthesis:
						{
							FilterMaxStack(OStack, ptg as TTokenParenthesis);
						}
						break;
					case TTokenType.Name:
						{
							IsMapped(BarValue2, OStack, ptg as TTokenName);
						}
						break;
					case TTokenType.Data:
						{
							PopComments(BarValue2, OStack, ptg as TTokenData);
						}
						break;
					case TTokenType.DataArray:
						{
							TestMaxUtc(OStack, ptg as TTokenDataArray);
						}
						break;
					case TTokenType.MissingArgument:
						// A missing argument pushes the shared MethodMeta token, and only when the
						// token really is a TTokenMissingArgument.
						if (ptg is TTokenMissingArgument)
						{
							OStack.SaveToStream(UrlContext.MethodMeta);
						}
						break;
					case TTokenType.ReferenceError:
						{
							ApplyCondition(OStack, ptg as TTokenReferenceError);
						}
						break;
					case TTokenType.StructuredReference:
						{
							CreateAnswer(BarValue2, OStack, ptg as TTokenStructuredReference);
						}
						break;

					case TTokenType.Unsupported:
						break;
				}
			}
			return OStack.WithTotalCount();
		}

		private static void TestOneTwo(ExcelFile NumberToReturn, Action2 PersistIfNull, TTokenFunction IsWriteable)
		{
			if (IsWriteable == null) return;

			// An extra argument added to the function's count; it is set to 1 when the name is not
			// a built-in function.
			int ComputedAddFuncCount = 0; //If we add functions, we need to update this
			// Built-in functions are found by name; a miss with a non-empty name falls through to
			// the workbook's user-defined functions.
			PersonForXml Func = Model9.UpdateWiki(IsWriteable.FunctionName);

			if (Func == null && IsWriteable.FunctionName != null && IsWriteable.FunctionName.Length > 0) 
			{
                StepDefinition udf = NumberToReturn.AddMark(IsWriteable.FunctionName);
				if (udf != null)
				{
					TUserDefinedFunctionLocation UDFLocation = TUserDefinedFunctionLocation.External; //This is only to avoid warnings
					string name = IsWriteable.FunctionName;

					if (udf!=null)
					{
						name = udf.ArrayAccess.InternalName; //it might require normalization
						UDFLocation = udf.DefaultGen;
					}



					// A user-defined function is compiled as function 255, with its name
					// registered in the workbook: internal ones through SetupFixture, external
					// ones through HasExplicit.
					Func = Model9.ThisExplicit(255);
					int i; int fIndex;

					if (UDFLocation==TUserDefinedFunctionLocation.Internal)
					{
						NumberToReturn.SetupFixture(name, false, out fIndex);
					}
					else
					{
						NumberToReturn.HasExplicit(name, out i, out fIndex);
					}
				}
				ComputedAddFuncCount = 1;
			}

			// When neither lookup found a function, ErrFunctionNotFound is raised with the name.
			if (Func == null)
			{
				FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, new object[] {IsWriteable.FunctionName, IsWriteable.FunctionName});
			}

			// For functions with FdPrivate set, the name in NumPages is also registered through
			// SetupFixture.
			if (Func.FdPrivate) 
			{
				int cIndex;
				NumberToReturn.SetupFixture(Func.NumPages, true, out cIndex);
			}

			Nominator res;
			GrandParent resop;

			// The SignOutFunc token class is chosen when Milliseconds and KbAnswer differ or
			// FdPrivate is set, and the Func class otherwise; either one is passed to
			// SelectElement together with ShouldReset.
			if (Func.Milliseconds != Func.KbAnswer || Func.FdPrivate) 
			{
				resop = PInvokeInfo.SelectElement(GrandParent.SignOutFunc, Func.ShouldReset);
			}
			else
			{
				resop = PInvokeInfo.SelectElement(GrandParent.Func, Func.ShouldReset);
			}

			// The count is stored as a byte, so 255 or more is rejected: a user-defined function
			// with 254 arguments plus the extra 1 reaches 255 and throws ErrTooMuchArgs.
			if (IsWriteable.ArgumentCount + ComputedAddFuncCount >= 255) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, new object[] {Func.UserFlags});
			res = Action2.AtomDollar3(resop, Func, (byte)(IsWriteable.ArgumentCount + ComputedAddFuncCount), NumberToReturn.OpenTime);

			PersistIfNull.SaveToStream(res);
		}

        private static void OneWay(ExcelFile ExtentCount, Action2 Username, TTokenCellAddress DefaultCursor)
        {
			if (DefaultCursor == null) return;

			// Without a sheet the address is pushed as a same-sheet reference; with one, the
			// extern sheet index from CreateView is added. Rows and columns are stored 0-based, so
			// row 1, column 1 becomes 0, 0.
			if (string.IsNullOrEmpty(DefaultCursor.Address.Sheet)) 
			{
				Username.SaveToStream(new IsPercentage(GrandParent.OldGossip, DefaultCursor.Address.Row - 1, DefaultCursor.Address.Col - 1, DefaultCursor.Address.RowAbsolute, DefaultCursor.Address.ColAbsolute));
			}
			else
			{
				Username.SaveToStream(new TFormulaCellContext(GrandParent.Scavenged, CreateView(ExtentCount, DefaultCursor.ExternalBookName, DefaultCursor.Address.Sheet, DefaultCursor.Address.Sheet), DefaultCursor.Address.Row - 1, DefaultCursor.Address.Col - 1, DefaultCursor.Address.RowAbsolute, DefaultCursor.Address.ColAbsolute));
			}
		}
		
        private static void WithTypeName(ExcelFile Categories, Action2 IsDefined, TTokenRelativeCellAddress ReadOutEvents)
        {
			if (ReadOutEvents == null) return;

			// Relative addresses keep their offsets as given, with both absolute flags false,
			// unlike absolute addresses, which are shifted to 0-based.
			if (string.IsNullOrEmpty(ReadOutEvents.Sheet)) 
			{
				IsDefined.SaveToStream(new ArglistAccess(GrandParent.TheTuple, ReadOutEvents.RowOffset, ReadOutEvents.ColOffset, false, false, MapExpr.PreDelivery));
			}
			else
			{
				IsDefined.SaveToStream(new VDirTool(GrandParent.Scavenged, CreateView(Categories, ReadOutEvents.ExternalBookName, ReadOutEvents.Sheet, ReadOutEvents.Sheet), ReadOutEvents.RowOffset, ReadOutEvents.ColOffset, false, false, MapExpr.PreDelivery));
			}
		}
		
        private static void LeftBalance(ExcelFile ExtraData, Action2 CartIdPrompt, TTokenCellRange ObjectCount)
        {
			if (ObjectCount == null) return;

			// Same split as for single cells, applied to both corners; a sheet-qualified range
			// passes Sheet1 and Sheet2, so a span over several sheets maps to one extern index.
			if (string.IsNullOrEmpty(ObjectCount.Sheet1)) 
			{
				CartIdPrompt.SaveToStream(new WriteEvents(GrandParent.Registered, ObjectCount.Row1 - 1, ObjectCount.Col1 - 1, ObjectCount.Row1Absolute, ObjectCount.Col1Absolute, ObjectCount.Row2 - 1, ObjectCount.Col2 - 1, ObjectCount.Row2Absolute, ObjectCount.Col2Absolute));
			}
			else
			{
				CartIdPrompt.SaveToStream(new SearchCommands(GrandParent.Login, CreateView(ExtraData, ObjectCount.ExternalBookName, ObjectCount.Sheet1, ObjectCount.Sheet2), ObjectCount.Row1 - 1, ObjectCount.Col1 - 1, ObjectCount.Row1Absolute, ObjectCount.Col1Absolute, ObjectCount.Row2 - 1, ObjectCount.Col2 - 1, ObjectCount.Row2Absolute, ObjectCount.Col2Absolute));
			}
		}
		
        private static void SignRequest(ExcelFile IsMapReduce, Action2 Declarators, TTokenRelativeCellRange AsString)
        {
			if (AsString == null) return;

			// Offsets are kept as given for both corners, as with single relative addresses.
			if (string.IsNullOrEmpty(AsString.Sheet1)) 
			{
				Declarators.SaveToStream(new DropDownButton(GrandParent.ChildModels, AsString.RowOffset1, AsString.ColOffset1, false, false, AsString.RowOffset2, AsString.ColOffset2, false, false, MapExpr.PreDelivery));
			}
			else
			{
				Declarators.SaveToStream(new Int128(GrandParent.Login, CreateView(IsMapReduce, AsString.ExternalBookName, AsString.Sheet1, AsString.Sheet2), AsString.RowOffset1, AsString.ColOffset1, false, false, AsString.RowOffset2, AsString.ColOffset2, false, false, MapExpr.PreDelivery));
			}
		}

		/// <summary>
		/// Turns an optional external book name and a first and last sheet name into the workbook's
		/// extern sheet index through ParseGuid.
		/// </summary>
		private static int CreateView(ExcelFile LoadedSchemas, string StepOver, string InsertedText, string MultiMedia)
        {
			return LoadedSchemas.ParseGuid(StepOver, InsertedText, MultiMedia);
		}
		
        private static void ApplyCondition(Action2 AllowEmpty, TTokenReferenceError LocalTime)
        {
			if (LocalTime == null) return;
			// Reference errors keep no coordinates; the 3D and area flags only choose one of four
			// token ids, all with zeroed positions.
			if (LocalTime.Is3D) 
			{
				if (LocalTime.IsArea) 
				{
					AllowEmpty.SaveToStream(new WriteEvents(GrandParent.IsFirst, 0, 0, false, false, 0, 0, false, false));
				}
				else
				{
					AllowEmpty.SaveToStream(new IsPercentage(GrandParent.TState, 0, 0, false, false));
				}
			}
			else
			{
				if (LocalTime.IsArea) 
				{
					AllowEmpty.SaveToStream(new WriteEvents(GrandParent.MaxAge, 0, 0, false, false, 0, 0, false, false));
				}
				else
				{
					AllowEmpty.SaveToStream(new IsPercentage(GrandParent.FnDo0, 0, 0, false, false));
				}
			}
		}
		
		private static void CreateAnswer(ExcelFile ParamTypes, Action2 SyncingFolder, TTokenStructuredReference Values6)
        {
			// The column, section and spacing details of the structured reference are copied into
			// a Manifest value.
			Manifest NameProvider = default(Manifest);
			
            NameProvider.TestRunTime = Values6.FirstColumn;
            NameProvider.TreeNodes = Values6.LastColumn;
            NameProvider.Deserializers = Values6.Sections;
            NameProvider.InsertModeImpl = Values6.SpaceAfterComma;
            NameProvider.Development = Values6.SpaceAfterBrackets;


			// Without a workbook name the table belongs to this file and the extern index stays
			// -1.
			ExcelFile eOuter = ParamTypes;
			int eOuterIndex = -1;

			if (!string.IsNullOrEmpty(Values6.WorkbookName))
			{
				eOuter = ParamTypes.BuildTypes(Values6.WorkbookName);

				// When the named workbook cannot be resolved, an empty sheet name is passed to
				// ParseGuid.
				string refSheet = "";
				if (eOuter != null)
				{
					int sheet = eOuter.GetTableSheet(Values6.TableName);
					refSheet = eOuter.GetSheetName(sheet);
				}
				eOuterIndex = ParamTypes.ParseGuid(Values6.WorkbookName, refSheet, refSheet);
			}

            SyncingFolder.SaveToStream(new SkillEvent(eOuter, eOuterIndex, Values6.TableName, NameProvider));            
        }

        private static void TestMaxUtc(Action2 Artists, TTokenDataArray IsPartialPart)
        {
			if (IsPartialPart == null || IsPartialPart.Data == null) return;            
            // The array is cloned, so the pushed token does not hold the same array instance as
            // the input token.
            Artists.SaveToStream(new Generics(GrandParent.Orphaned, (object[,])IsPartialPart.Data.Clone()));
        }
        private static void PopComments(ExcelFile ShowNext, Action2 FalseExpr, TTokenData Evaluating)
        {
			if (Evaluating == null) return;


            // Data is converted with the workbook's 1904 date setting before a token type is
            // chosen; a converted value of any other type pushes nothing.
            object val = TExcelTypes.ConvertToAllowedObject(Evaluating.Data, ShowNext.OptionsDates1904);

			if (val is double)
			{
                double valID = (double)val;
                // Whole numbers from 0 to 65535 use the small SimpleFunction token: 3 goes there,
                // while 3.5, 70000 and -1 go to Something as doubles.
                if (valID >= 0 && valID <= ushort.MaxValue && (ushort)valID == valID)
                {
                    FalseExpr.SaveToStream(new SimpleFunction((ushort)valID));
                    return;
                }

				FalseExpr.SaveToStream(new Something(valID));
				return;
			}

			if (val is TFlxFormulaErrorValue)
			{
				FalseExpr.SaveToStream(new CaptureProxy((TFlxFormulaErrorValue)val));
				return;
			}

			if (val is bool)
			{
				FalseExpr.SaveToStream(new AccessDialect((bool)val));
				return;
			}

			string valStr = val as string;
			if (valStr != null)
			{
				FalseExpr.SaveToStream(new IndexBased(valStr, "unknown", true));
				return;
			}
		}
        private static void FilterMaxStack(Action2 ImportsClauses, TTokenParenthesis FalseStatement)
        {
			if (FalseStatement == null) return;
   
            // Every parenthesis pushes the same shared InvalidMarker token.
            ImportsClauses.SaveToStream(BoundedCache.InvalidMarker);
        }

        private static void IsMapped(ExcelFile Balance, Action2 Subscription, TTokenName InsertBanner)
        {
			if (InsertBanner == null) return;

			if (string.IsNullOrEmpty(InsertBanner.WorkbookName))
			{
				// No sheet means a workbook-level name, looked up with sheet index 0; a result of
				// 0 or less means not found and raises ErrCantFindNamedRange.
				int SheetIndex = string.IsNullOrEmpty(InsertBanner.Sheet) ? 0: Balance.GetSheetIndex(InsertBanner.Sheet);
				int nIndex = Balance.FindNamedRange(InsertBanner.Name, SheetIndex);

				if (nIndex <= 0)
				{
					FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, new object[] {InsertBanner.Name} );
				}

				Subscription.SaveToStream(new DatePrompt(GrandParent.TextWrapping, nIndex));
			}
			else
			{
				// A name in another workbook is pushed as an external name: the extern sheet of that
				// workbook and the 1-based index of the name in it (or in this workbook, when the
				// workbook named is this one).
				ExcelFile eOuter = Balance.BuildTypes(InsertBanner.WorkbookName);
				bool IsLocal;
				int LocalSheet;
				int ExternSheet = Balance.FiltersTest(InsertBanner.WorkbookName, false, false, false, false, true, out IsLocal, out LocalSheet);
				// An extern sheet below 0 forces -1 so that the check below throws; for a book
				// that is not local, the name index from OpenMaster is made 1-based by adding 1.
				int nIndex = ExternSheet < 0 ? -1 : IsLocal ? Balance.FindNamedRange(InsertBanner.Name, LocalSheet + 1) : Balance.OpenMaster(ExternSheet, InsertBanner.Name) + 1;
				if (nIndex <= 0)
				{
					// The message shows the book and the name joined by the external reference
					// separator.
					FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, new object[] {InsertBanner.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + InsertBanner.Name} );
				}

				Subscription.SaveToStream(new Authorize(TFormulaParser.WithTokenClass(TParsedTokenKind.ExternalName, TFmReturnType.Ref), ExternSheet, nIndex));
			}
		}

        private static void WriteLongFixed(Action2 IsAggregate, TTokenWhitespace FilePath)
        {
			if (FilePath == null) return;

			// The default is NoopEnvelope, so any position or character with no case below is
			// treated like a space before the token.
			GeneralItem Cmd = GeneralItem.NoopEnvelope;

			switch (FilePath.Start)
			{
				case TTokenWhitespacePosition.BeforeToken:
			        switch (FilePath.Character)
			        {
				        case TTokenWhitespaceCharacter.Space:
					        Cmd = GeneralItem.NoopEnvelope;
					        break;

				        case TTokenWhitespaceCharacter.LineFeed:
					        Cmd = GeneralItem.OperatorType;
					        break;
			        }
					break;

				case TTokenWhitespacePosition.BeforeOpenParenthesis:
					switch (FilePath.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							Cmd = GeneralItem.MasterName;
							break;

						case TTokenWhitespaceCharacter.LineFeed:
							Cmd = GeneralItem.Expressions;
							break;
					}
					break;

				case TTokenWhitespacePosition.BeforeClosingParenthesis:
					switch (FilePath.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							Cmd = GeneralItem.McNamespace;
							break;
						
						case TTokenWhitespaceCharacter.LineFeed:
							Cmd = GeneralItem.MatchRegex;
							break;
					}
					break;
			}

            // The token records the whitespace kind and its count: three line feeds before a
            // closing parenthesis give MatchRegex with 3.
            IsAggregate.SaveToStream(new SortByWrapper(Cmd, FilePath.WhitespaceCount, false));
        }

        private static void NumberFromText(Action2 SearchPattern, TTokenRangeOp TokenIssuer)
        {
			if (TokenIssuer == null) return;

			// Each range operator maps to a shared token; any other operator value pushes nothing.
			switch (TokenIssuer.Operator)
			{
				case TRangeOp.Union:
                    SearchPattern.SaveToStream(PathIsRelative.Fields);
					break;
				case TRangeOp.Intersection:
					SearchPattern.SaveToStream(MockPipelines.OpenNoRecall);
					break;
				case TRangeOp.Range:
					SearchPattern.SaveToStream(TEvalState.Resolve);
					break;
			}
		}
        private static void ReadTypeID(Action2 Extensions, WebPair InternalTcpIp, TTokenOperator MarkerType)
        {
		    if (MarkerType == null) return;

            // Unary operators retype one operand and binary ones two; Nop pushes the operator
            // without touching the stack.
            int numOps = SerializeTest(MarkerType);
            // Starts at the top of the stack, and each ApplyWith call returns the index just below
            // the operand it retyped, so the next operand is looked for beneath it.
            int i = Extensions.VisibilityMask - 1;
            
            for (int j = 0; j < numOps; j++) //Prefix all operands with VALUE.
            {
                i = ApplyWith(Extensions, InternalTcpIp, i, TFmReturnType.Value, false, false);
            }
           
			// The operator is pushed only after its operands, keeping postfix order.
			Nominator op = Action2.TestSafeMode(MarkerType.Operator);
            Extensions.SaveToStream(op);
        }

        private static void Redefine(Action2 Clustered, WebPair LibraryVersion, int SeatInfoId, GrandParent TopBlock ,TFmReturnType ContentVisible)
        {
            byte newClass;
            // StartPlugins decides from the current class and the wanted type whether a change is
            // needed; when it returns true the token is left alone.
            if (PInvokeInfo.StartPlugins(TopBlock, ContentVisible, out newClass)) return;

            // The stack entry is overwritten with the result of PushOptional for the new class.
            Clustered[SeatInfoId] = Clustered[SeatInfoId].PushOptional((GrandParent)newClass, LibraryVersion);
        }

        private static int ApplyWith(Action2 Occupied, WebPair FrameIndex, int Counter, TFmReturnType Business, bool UserService, bool Whitespace)
        {
            // Skips entries whose Models is PlusMe or SupportedFlags, so those never receive the
            // class change.
            int i = IsAllUpperCase(Occupied, Counter);
            GrandParent Prc = Occupied[i].Arbiters;
            TFmReturnType Wc = PInvokeInfo.Command4(Prc);

            // Ref becomes Array only when Whitespace is set and the token is already Ref. Value
            // becomes Array with Whitespace, and otherwise becomes Value unless UserService is set
            // and the token is Array. Array always becomes Array. Operators here pass Value with
            // both flags false, so their operands become Value.
            switch (Business)
            {
                case TFmReturnType.Ref:
                    if (Whitespace && Wc == TFmReturnType.Ref) 
						Redefine(Occupied, FrameIndex, i, Prc, TFmReturnType.Array);
                    break;

                case TFmReturnType.Value:
                    if (Whitespace)
                        Redefine(Occupied, FrameIndex, i, Prc, TFmReturnType.Array);
                    else if (!UserService || Wc != TFmReturnType.Array)
                        Redefine(Occupied, FrameIndex, i, Prc, TFmReturnType.Value);
                    break;

                case TFmReturnType.Array:
                    Redefine(Occupied, FrameIndex, i, Prc, TFmReturnType.Array);
                    break;
            }

            return i - 1;
        }

        private static int IsAllUpperCase(Action2 BasePath, int OpeningBracket)
        {
            // Searches down from the given index, so an operator with no usable operand below it
            // raises ErrFormulaInvalid; an example is a binary operator on an empty stack, where
            // the start index is -1.
            for (int i = OpeningBracket; i >= 0; i--)
            {
                if (BasePath[i].Models != GrandParent.PlusMe && BasePath[i].Models != GrandParent.SupportedFlags)
                    return i;
            }

            FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, new object[] {"Token formula"});
            return 0; //this will never reach here

        }
        private static int SerializeTest(TTokenOperator Producers)
        {
            switch (Producers.Operator)
            {
                case TOperator.Neg: //Unary
                case TOperator.Percent: //Unary
                    return 1;

                case TOperator.Add:
                case TOperator.Sub:
                case TOperator.Mul:
                case TOperator.Div:
                case TOperator.Power:
                case TOperator.Concat:

                case TOperator.LT:
                case TOperator.LE:
                case TOperator.EQ:
                case TOperator.GE:
                case TOperator.GT:
                case TOperator.NE:
                    return 2;

				case TOperator.UPlus:
                    return 1;

                // Nop and any operator not listed have no operands, so ReadTypeID retypes nothing.
                case TOperator.Nop:
                default:
                    return 0;
            }
        }
		#endregion
		#endregion
	}
}
