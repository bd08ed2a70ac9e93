/*
 * Walks a token list in order, passes each token by its TTokenType to one private helper that
 * appends entries to a ConstantTable, and returns the table's LogTest result. Most helpers resolve
 * sheets, external workbooks, names and functions through the ExcelFile, and its MeetingLink is
 * read before the loop, so the file must be non-null. Operator tokens first walk back over entries
 * already in the table to adjust their operands, so operands must arrive before their operator.
 * Cell addresses and ranges become zero-based here, while relative offsets pass through unchanged.
 */
using System;
using System.IO;
using FlexCel.Core;

#pragma warning disable 1591

// ReSharper disable CheckNamespace 
namespace FlexCel.Core
{
	/// <summary>
	/// Converts From a list of tokens to a formula expression ready to store in a FlexCel Table.
	/// </summary>
	internal static class Input3
	{
		#region Threaded Tokens
		public static CodeMappings CreateIsFalse(ExcelFile LimitAge, TTokenList CheckAttributes)
		{
			CircularList OpStack = LimitAge.MeetingLink;
			ConstantTable Result = new ConstantTable();
			
			foreach (TToken Token in CheckAttributes)
			{
				switch (Token.TokenType)
				{
					case TTokenType.CellAddress: Identifier(LimitAge, Result, Token as TTokenCellAddress);  break;
					case TTokenType.RelativeCellAddress: GetPixelSize(LimitAge, Result, Token as TTokenRelativeCellAddress); break;
					case TTokenType.CellRange: CloseFigure(LimitAge, Result, Token as TTokenCellRange); break;
					case TTokenType.RelativeCellRange: Replace6(LimitAge, Result, Token as TTokenRelativeCellRange); break;
					case TTokenType.FunctionToken: SetFont(LimitAge, Result, Token as TTokenFunction); break;
					case TTokenType.OperatorToken: ResetTitle(Result, OpStack, Token as TTokenOperator); break;
					case TTokenType.RangeOp: CheckFix(Result, Token as TTokenRangeOp); break;
					case TTokenType.Whitespace: CreateStepper(Result, Token as TTokenWhitespace); break;
					case TTokenType.Parenthesis: SerializeType(Result, Token as TTokenParenthesis); break;
					case TTokenType.Name: GetCurrentDate(LimitAge, Result, Token as TTokenName); break;
					case TTokenType.Data: LowestSetBit(LimitAge, Result, Token as TTokenData); break;
					case TTokenType.DataArray: GetProcessId(Result, Token as TTokenDataArray); break;
					case TTokenType.MissingArgument:
						// The type test guards the cast; a token tagged MissingArgument but of
						// another class adds nothing.
						if (Token is TTokenMissingArgument) Result.IsBuiltInType(MouseLLHook.IntoAttribute); break;
					case TTokenType.ReferenceError: InsertRecords(Result, Token as TTokenReferenceError); break;
					case TTokenType.StructuredReference: EnterCallback(LimitAge, Result, Token as TTokenStructuredReference); break;
					case TTokenType.LambdaCallName: TestOneBoolean(LimitAge, Result, Token as TTokenLambdaCallName); break;
					case TTokenType.LambdaParameterReference: EvenHourDate(Result, Token as TTokenLambdaParameterReference); break;
					case TTokenType.LambdaParameterDefinition: TryRemoveRule(Result, Token as TTokenLambdaParameterDefinition); break;
					case TTokenType.Unsupported:
						break;
				}
			}
			// The table is converted once, after every token has been appended; token types
			// without a case, and Unsupported, contribute nothing to it.
			return Result.LogTest();
		}

		/// <summary>
		/// True when ChosenName is a named range for the active sheet or for sheet index 0, the
		/// index GetCurrentDate also uses when no sheet is named; a null file gives false.
		/// </summary>
		private static bool SignedOut(ExcelFile LimitAge, string ChosenName)
		{
			if (LimitAge == null) return false;
			return LimitAge.FindNamedRange(ChosenName, LimitAge.ActiveSheet) >= 0 || LimitAge.FindNamedRange(ChosenName, 0) >= 0;
		}


		/// <summary>
		/// Appends a function call entry whose argument byte counts the token's arguments plus, for
		/// a user-defined function, one more for the function-name reference stored first.
		/// </summary>
		private static void SetFont(ExcelFile LimitAge, ConstantTable Result, TTokenFunction BusinessUnits)
		{
			if (BusinessUnits == null) return;

			// && binds tighter than ||, so this reads (non-null file that allows unknown
			// functions) or (a named range has this name).
			bool HasUnknownVars = LimitAge != null && LimitAge.AllowEnteringUnknownFunctionsAndNames || SignedOut(LimitAge, BusinessUnits.FunctionName);
			int Offset = 0;
			var Fun = CommonUtils.SetPinvokeMap(BusinessUnits.FunctionName);
			ConditionType Cc;

			// With no built-in match, the name is accepted as user-defined if JValueAddition knows
			// it or HasUnknownVars holds; otherwise Fun stays null and the check below raises
			// ErrFunctionNotFound.
			if (Fun == null && !string.IsNullOrEmpty(BusinessUnits.FunctionName))
			{
				// User Defined function.
				Joiner ReferStyle = LimitAge.JValueAddition(BusinessUnits.FunctionName);
				if (ReferStyle != null || HasUnknownVars)
				{
					// External is only a starting value: a function JValueAddition knows takes its
					// own internal name and location, and one accepted only through HasUnknownVars
					// becomes Internal.
					TUserDefinedFunctionLocation Loc = TUserDefinedFunctionLocation.External;
					string Name = BusinessUnits.FunctionName;
					if (ReferStyle != null)
					{
						Name = ReferStyle.LayoutEnglish.InternalName;
						Loc = ReferStyle.DefaultMod;
					}
					if (HasUnknownVars && ReferStyle == null) Loc = TUserDefinedFunctionLocation.Internal;

					// Every user-defined call uses the entry GetExpectedSet returns for 255, as
					// lambda calls in TestOneBoolean do.
					Fun = CommonUtils.GetExpectedSet(255);
					int ExtIndex = 0;
					int ToBeDeleted = 0;
					// The name reference goes at the position OnHelp computes, not at the end, and
					// its index is stored plus one; internal names are registered through
					// TestHelp, external ones through LinkedResource, which also supplies the link
					// index.
					int UserIndex = Result.OnHelp(BusinessUnits.ArgumentCount);
					if (Loc == TUserDefinedFunctionLocation.Internal)
					{
						LimitAge.TestHelp(Name, false, out ToBeDeleted);
						Result.SetByStream(UserIndex, new QSimAssert(LinqToMongo.Test3Keys(ConditionType.RedLevels, TFmReturnType.Ref), ToBeDeleted + 1));
					}
					else
					{
						LimitAge.LinkedResource(Name, out ExtIndex, out ToBeDeleted);
						Result.SetByStream(UserIndex, new Attributable(LinqToMongo.Test3Keys(ConditionType.Volatiles, TFmReturnType.Ref), ExtIndex, ToBeDeleted + 1));
					}
				}

				// Offset is 1 for any non-empty name without a built-in match, even when the
				// branch above was skipped.
				Offset = 1;
			}

			if (Fun == null) FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, BusinessUnits.FunctionName, BusinessUnits.FunctionName);
			// DockBarBottom functions also register their ExcludePaths name through TestHelp with
			// the flag true; the returned index is discarded.
			if (Fun.DockBarBottom) {int Dummy3; LimitAge.TestHelp(Fun.ExcludePaths, true, out Dummy3);}

			// A function whose OpeningBracket and AutoSelect differ, or any DockBarBottom one, is
			// encoded with OverThreshold, otherwise with Func; both are combined with PrimaryMail
			// through Test3Keys.
			if (Fun.OpeningBracket != Fun.AutoSelect || Fun.DockBarBottom)
			{
				Cc = LinqToMongo.Test3Keys(ConditionType.OverThreshold, Fun.PrimaryMail);
			}
			else
			{
				Cc = LinqToMongo.Test3Keys(ConditionType.Func, Fun.PrimaryMail);
			}

			// The count is cast to a byte, so totals of 255 or more are rejected: 254 arguments to
			// a user-defined function give 254 + 1 = 255 and raise ErrTooMuchArgs.
			if (BusinessUnits.ArgumentCount + Offset >= 255) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Fun.DockItem);
			HistoryPad Value = ConstantTable.CanExecuteRedo(Cc, Fun, (byte)(BusinessUnits.ArgumentCount + Offset), LimitAge.MeetingLink);
			Result.IsBuiltInType(Value);
		}

		/// <summary>
		/// Takes the LogTest view of what is built so far, calls TestPassword once and
		/// TestGetOptions once per argument, and returns PutBuffer, which SetFont uses as the slot
		/// for the function-name reference.
		/// </summary>
		private static int OnHelp(this ConstantTable Result, int ArgumentCount)
		{
			var TempResult = Result.LogTest();
			TempResult.TestPassword();
			for (int i = 0; i < ArgumentCount; i++) TempResult.TestGetOptions();
			return TempResult.PutBuffer();
		}

		private static void Identifier(ExcelFile LimitAge, ConstantTable Result, TTokenCellAddress ClientId)
		{
			if (ClientId == null) return;
			// Rows and columns are one-based in the token and zero-based in the entry, so row 3,
			// column 2 is stored as 2, 1; with a sheet name the 3D form is used, with the sheet
			// index from DeployElevated.
			if (string.IsNullOrEmpty(ClientId.Address.Sheet)) Result.IsBuiltInType(new HueFixture(ConditionType.ExampleType, ClientId.Address.Row - 1, ClientId.Address.Col - 1, ClientId.Address.RowAbsolute, ClientId.Address.ColAbsolute));
			else Result.IsBuiltInType(new ThrowStatement(ConditionType.NotExtended, DeployElevated(LimitAge, ClientId.ExternalBookName, ClientId.Address.Sheet, ClientId.Address.Sheet), ClientId.Address.Row - 1, ClientId.Address.Col - 1, ClientId.Address.RowAbsolute, ClientId.Address.ColAbsolute));
		}

		private static void GetPixelSize(ExcelFile LimitAge, ConstantTable Result, TTokenRelativeCellAddress ReindexMat)
		{
			if (ReindexMat == null) return;
			// Relative offsets are stored as given, not shifted by one, and both absolute flags
			// are false.
			if (string.IsNullOrEmpty(ReindexMat.Sheet)) Result.IsBuiltInType(new VectorReader(ConditionType.First32Mask, ReindexMat.RowOffset, ReindexMat.ColOffset, false, false, ReliefEffect.ContainerJobs));
			else Result.IsBuiltInType(new Model5(ConditionType.NotExtended, DeployElevated(LimitAge, ReindexMat.ExternalBookName, ReindexMat.Sheet, ReindexMat.Sheet), ReindexMat.RowOffset, ReindexMat.ColOffset, false, false, ReliefEffect.ContainerJobs));
		}

		private static void CloseFigure(ExcelFile LimitAge, ConstantTable Result, TTokenCellRange GroupData)
		{
			if (GroupData == null) return;
			// Both corners become zero-based; when Sheet1 is set, the span from Sheet1 to Sheet2
			// is resolved to one sheet index through Compile.
			if (string.IsNullOrEmpty(GroupData.Sheet1)) Result.IsBuiltInType(new PipelineItem(ConditionType.BuildinEvents, GroupData.Row1 - 1, GroupData.Col1 - 1, GroupData.Row1Absolute, GroupData.Col1Absolute, GroupData.Row2 - 1, GroupData.Col2 - 1, GroupData.Row2Absolute, GroupData.Col2Absolute));
			else Result.IsBuiltInType(new MvxRestRequest(ConditionType.Secret, DeployElevated(LimitAge, GroupData.ExternalBookName, GroupData.Sheet1, GroupData.Sheet2), GroupData.Row1 - 1, GroupData.Col1 - 1, GroupData.Row1Absolute, GroupData.Col1Absolute, GroupData.Row2 - 1, GroupData.Col2 - 1, GroupData.Row2Absolute, GroupData.Col2Absolute));
		}
		
		private static void Replace6(ExcelFile LimitAge, ConstantTable Result, TTokenRelativeCellRange Boundary)
		{
			if (Boundary == null) return;
			// Relative counterpart of CloseFigure: offsets unchanged and all four absolute flags
			// false.
			if (string.IsNullOrEmpty(Boundary.Sheet1)) Result.IsBuiltInType(new SearchResult(ConditionType.Worker, Boundary.RowOffset1, Boundary.ColOffset1, false,false, Boundary.RowOffset2, Boundary.ColOffset2,false, false, ReliefEffect.ContainerJobs));
			else Result.IsBuiltInType(new SparkleSetup(ConditionType.Secret, DeployElevated(LimitAge, Boundary.ExternalBookName, Boundary.Sheet1, Boundary.Sheet2), Boundary.RowOffset1, Boundary.ColOffset1,false, false, Boundary.RowOffset2, Boundary.ColOffset2, false, false, ReliefEffect.ContainerJobs));
		}	
		
		private static int DeployElevated(ExcelFile LimitAge, string BookName, string Sheet1, string Sheet2)
		{
			// The 3D cell and range helpers resolve book and sheets through this Compile call;
			// EnterCallback calls Compile directly.
			return LimitAge.Compile(BookName, Sheet1, Sheet2);
		}

		private static void InsertRecords(ConstantTable Result, TTokenReferenceError Occluder)
		{
			if (Occluder == null) return;
			// Picks one of four fixed error entries by the 3D and area flags; all coordinates are
			// zero and no flag is absolute.
			if (Occluder.Is3D)
			{
				if (Occluder.IsArea) Result.IsBuiltInType(new PipelineItem(ConditionType.Listeners, 0, 0, false, false, 0,0,false, false));
				else Result.IsBuiltInType(new HueFixture(ConditionType.ColorInLow, 0,0, false, false));
			}
			else if (Occluder.IsArea) Result.IsBuiltInType(new PipelineItem(ConditionType.EndOfDocument, 0, 0, false, false, 0, 0, false, false));
			else Result.IsBuiltInType(new HueFixture(ConditionType.TpType, 0,0, false, false));
		}

		private static void EnterCallback(ExcelFile LimitAge, ConstantTable Result, TTokenStructuredReference AsOfUtc)
		{
			ParameterBase StructuredExpr = new ParameterBase
			{
				RecordRead = AsOfUtc.FirstColumn,
				GenericMi = AsOfUtc.LastColumn,
				TypeReferences = AsOfUtc.Sections,
				WriterType = AsOfUtc.SpaceAfterComma,
				Darken = AsOfUtc.SpaceAfterBrackets
			};
			
			ExcelFile File = LimitAge;
			int LinkInternalFile = -1;
			// For a table in another workbook, ByteAndUShort finds that file and the table's sheet
			// name is used to register the link; if no file is found, empty sheet names are passed
			// and the entry keeps a null file. Without a workbook name the current file is used
			// and the link index stays -1.
			if (!string.IsNullOrEmpty(AsOfUtc.WorkbookName))
			{
				File = LimitAge.ByteAndUShort(AsOfUtc.WorkbookName);

				string SheetName = "";
				if (File != null) 
				{
					int SheetIndex = File.GetTableSheet(AsOfUtc.TableName);
					SheetName = File.GetSheetName(SheetIndex);
				}
				
				LinkInternalFile = LimitAge.Compile(AsOfUtc.WorkbookName, SheetName, SheetName);
			}

			Result.IsBuiltInType(new SystemAccount(File, LinkInternalFile, AsOfUtc.TableName, StructuredExpr));
		}

		private static void TestOneBoolean(ExcelFile LimitAge, ConstantTable Result, TTokenLambdaCallName CommonPrefixes)
		{
			if (CommonPrefixes == null) return;

			NLogLogger Fun = CommonUtils.GetExpectedSet(255);
			// Lambda calls always use the 255 entry with OverThreshold and add no name-reference
			// offset, so the 255 limit applies to ArgumentCount alone.
			ConditionType Cc = LinqToMongo.Test3Keys(ConditionType.OverThreshold, Fun.PrimaryMail);
												
			if (CommonPrefixes.ArgumentCount >= 255) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Fun.DockItem);
			HistoryPad Value = ConstantTable.CanExecuteRedo(Cc, Fun, (byte)CommonPrefixes.ArgumentCount, LimitAge.MeetingLink);
			Result.IsBuiltInType(Value);
		}

		private static void EvenHourDate(ConstantTable Result, TTokenLambdaParameterReference DashStroke)
		{
			// Parameter references, like the definitions below, are skipped when the name is null
			// or empty.
			if (DashStroke == null || string.IsNullOrEmpty(DashStroke.ParameterName)) return;
			Result.IsBuiltInType(new DateTimeUtils(DashStroke.ParameterName));
		}

		private static void TryRemoveRule(ConstantTable Result, TTokenLambdaParameterDefinition NeedsPage)
		{
			if (NeedsPage == null || string.IsNullOrEmpty(NeedsPage.ParameterName)) return;
			Result.IsBuiltInType(new GuidGenerator(NeedsPage.ParameterName, NeedsPage.IsOptional));
		}

		private static void GetProcessId(ConstantTable Result, TTokenDataArray Uninstall)
		{
			if (Uninstall == null || Uninstall.Data == null) return;
			// Array.Clone copies shallowly, so the stored entry no longer shares the token's array
			// but still shares its element objects.
			Result.IsBuiltInType(new GeoJsonPoint(ConditionType.None, (object[,])Uninstall.Data.Clone()));
		}

		private static void LowestSetBit(ExcelFile LimitAge, ConstantTable Result, TTokenData KeywordChars)
		{
			if (KeywordChars == null) return;
			// Values are normalised with the workbook's 1904 date setting; a result that is not a
			// double, error, bool or string adds nothing.
			object Value = TExcelTypes.ConvertToAllowedObject(KeywordChars.Data, LimitAge.OptionsDates1904);

			// doubles can be converted to short or int, but we need to make sure they really are short or int.
			if (Value is double)
			{
				double D = (double)Value;
				// (ushort)D == D rejects fractions: 42.0 is stored as ushort 42, while 42.5, -1
				// and 70000 stay doubles.
				if (D >= 0 && D <= ushort.MaxValue && (ushort)D == D)
				{
					Result.IsBuiltInType(new LiteralExpr((ushort)D));
				}
				else
				{
					Result.IsBuiltInType(new ClientBase(D));
				}
			}
			else if (Value is TFlxFormulaErrorValue)
			{
				Result.IsBuiltInType(new FooBase((TFlxFormulaErrorValue)Value));
			}
			else if (Value is bool)
			{
				Result.IsBuiltInType(new GetGuidFunc((bool)Value));
			}
			else if (Value is string)
			{
				Result.IsBuiltInType(new HomeAddress((string)Value, "unknown", true));
			}
		}

		private static void SerializeType(ConstantTable Result, TTokenParenthesis BruVersion)
			{
			if (BruVersion == null) return;
			// Every parenthesis token appends the same shared Binders entry; the token's contents
			// are not read.
			Result.IsBuiltInType(VimHost.Binders);
		}

		private static void GetCurrentDate(ExcelFile LimitAge, ConstantTable Result, TTokenName Controlled)
		{
			if (Controlled == null) return;

			if (string.IsNullOrEmpty(Controlled.WorkbookName))
			{
				// An unnamed sheet searches sheet index 0; here a found index of 0 counts as not
				// found, unlike the external branch, which rejects only negatives.
				int SheetIndex = string.IsNullOrEmpty(Controlled.Sheet) ? 0: LimitAge.GetSheetIndex(Controlled.Sheet);
				int Index = LimitAge.FindNamedRange(Controlled.Name, SheetIndex);
				if (Index <= 0) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, Controlled.Name);

				Result.IsBuiltInType(new QSimAssert(LinqToMongo.Test3Keys(ConditionType.RedLevels, TFmReturnType.Ref), Index));
			}
			else
			{
				int DummySheet;
				bool IsLocalSheet;
				// When IsLocalSheet is set the name is searched with FindNamedRange at DummySheet
				// + 1, otherwise GetBytesLE looks it up in link ExtIndex; either way the stored
				// index is one more than the found one.
				int ExtIndex = LimitAge.GetDataForSpan(Controlled.WorkbookName, false, false, false, false, true, out IsLocalSheet, out DummySheet);
				if (ExtIndex < 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, Controlled.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + Controlled.Name);

				int Index = -1;
				if (IsLocalSheet)
				{
					Index = LimitAge.FindNamedRange(Controlled.Name, DummySheet + 1);
				}
				else
				{
					Index = LimitAge.GetBytesLE(ExtIndex, Controlled.Name);
				}

				if (Index < 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, Controlled.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + Controlled.Name);
				Result.IsBuiltInType(new Attributable(LinqToMongo.Test3Keys(ConditionType.Volatiles, TFmReturnType.Ref), ExtIndex, Index + 1));
			}
		}

		private static void CreateStepper(ConstantTable Result, TTokenWhitespace Mailbox)
		{
			if (Mailbox == null) return;

			// Any combination not listed below, such as another character or position, keeps
			// Prepared, the same value as a space before a token.
			BufferPage Caution = BufferPage.Prepared;

			switch (Mailbox.Position)
			{
				case TTokenWhitespacePosition.BeforeToken:
					switch (Mailbox.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							Caution = BufferPage.Prepared;
							break;

						case TTokenWhitespaceCharacter.LineFeed:
							Caution = BufferPage.SearchTerm;
							break;
					}
					break;

				case TTokenWhitespacePosition.BeforeOpenParenthesis:
					switch (Mailbox.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							Caution = BufferPage.Initializer;
							break;

						case TTokenWhitespaceCharacter.LineFeed:
							Caution = BufferPage.ConfigsCmd;
							break;
					}
					break;

				case TTokenWhitespacePosition.BeforeClosingParenthesis:
					switch (Mailbox.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							Caution = BufferPage.FnDo17;
							break;

						case TTokenWhitespaceCharacter.LineFeed:
							Caution = BufferPage.Partition;
							break;
					}
					break;
			}

			Result.IsBuiltInType(new MinimalCorlib(Caution, Mailbox.WhitespaceCount, false));
		}

		private static void CheckFix(ConstantTable Result, TTokenRangeOp DataContext)
		{
			if (DataContext == null) return;

			// Each range operator appends its own shared entry; an operator outside these three
			// adds nothing.
			switch (DataContext.Operator)
			{
				case TRangeOp.Union:
					Result.IsBuiltInType(ResultValue.Prompt);
					break;
				case TRangeOp.Intersection:
					Result.IsBuiltInType(Win32Point.UseInlinePath);
					break;
				case TRangeOp.Range:
					Result.IsBuiltInType(ComponentDTO.HorizJoins);
					break;
			}
		}

		/// <summary>
		/// Walks back once per operand from the last entry and lets LastIndexOf adjust each for a
		/// Value result before the operator entry is appended; e.g. Add with operands at 4 and 5
		/// visits 5, then 4.
		/// </summary>
		private static void ResetTitle(ConstantTable Result, CircularList OpStack, TTokenOperator Scope)
		{
			if (Scope == null) return;
			int ParamCount = Scope.ParamCount();
			int LastExpIndex = Result.TestContext - 1;
			for (int i = 0; i < ParamCount; i++)
			{
				LastExpIndex = Result.LastIndexOf(OpStack, LastExpIndex, TFmReturnType.Value, false, false);
			}
			HistoryPad Value = ConstantTable.GetCairoColor(Scope.Operator);

			Result.IsBuiltInType(Value);
		}

		private static void NumberConst(this ConstantTable Result, CircularList OpStack, int OpIndex, ConditionType Cc, TFmReturnType RequiredPreferredRarity)
		{
			byte Pi;
			// GetLines2 returning true means the entry already suits the required type and is left
			// as is; otherwise it is replaced by its IListSmokeTest conversion to the condition
			// given in Pi.
			if (LinqToMongo.GetLines2(Cc, RequiredPreferredRarity, out Pi)) return;

			Result[OpIndex] = Result[OpIndex].IListSmokeTest((ConditionType)Pi, OpStack);
		}

		/// <summary>
		/// Finds the nearest operand entry at or below LastExpIndex and returns the index just
		/// below it for the next call. Ref converts to Array only with InternalHttpIp and an entry
		/// type of 0; Value converts to Array with InternalHttpIp, else to Value unless Preferred
		/// is set and the entry is already Array; Array always converts. ResetTitle passes Value
		/// with both flags false.
		/// </summary>
		private static int LastIndexOf(this ConstantTable Result, CircularList OpStack, int LastExpIndex, TFmReturnType DataContext, bool Preferred, bool InternalHttpIp)
		{
			int CellExp = Result.GetClassMap(LastExpIndex);

			ConditionType AddCc = Result[CellExp].ShowToDoList;
			TFmReturnType RequiredPreferredRarity = LinqToMongo.BoolValueConst(AddCc);

			switch (DataContext)
			{
				case TFmReturnType.Ref:
					if (InternalHttpIp && RequiredPreferredRarity == 0)  Result.NumberConst(OpStack, CellExp, AddCc, TFmReturnType.Array);
					break;

				case TFmReturnType.Value:
					if (InternalHttpIp) 			Result.NumberConst(OpStack, CellExp, AddCc, TFmReturnType.Array);
					else if (!Preferred || RequiredPreferredRarity != TFmReturnType.Array) 	Result.NumberConst(OpStack, CellExp, AddCc, TFmReturnType.Value);
					break;

				case TFmReturnType.Array:
					Result.NumberConst(OpStack, CellExp, AddCc, TFmReturnType.Array);
					break;
			}
			return CellExp - 1;
		}


		private static int GetClassMap(this ConstantTable Result, int StartIndex)
		{
			// Entries whose OutputCount is IndexerAccess or Resource are skipped; if none
			// qualifies, ErrFormulaInvalid is raised, e.g. an operator first in the list starts at
			// -1, so the loop never runs.
			for (int i = StartIndex; i >= 0; i--)
			{
				if (Result[i].OutputCount != ConditionType.IndexerAccess && Result[i].OutputCount != ConditionType.Resource)
				{
					return i;
				}
			}

			FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid,"Token formula");
			return 0;

		}

		private static int ParamCount(this TTokenOperator Wrapper)
		{
			// Neg, Percent and UPlus take one operand and the arithmetic, concatenation and
			// comparison operators two; Nop and any other operator take none, so ResetTitle
			// adjusts nothing for them.
			switch (Wrapper.Operator)
			{
				case TOperator.Neg:
				case TOperator.Percent:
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



				case TOperator.Nop:
				default:
					return 0;
			}
		}
		#endregion
	}
}
