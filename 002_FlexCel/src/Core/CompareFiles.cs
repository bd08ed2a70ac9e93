/*
 * Turns a list of formula tokens into a parsed token list. GetYFromValue walks the input once and
 * hands each token, by its TokenType, to one helper, and each helper appends parsed tokens to a
 * shared ByteConstant builder. Function tokens can also put a name token in front of their
 * arguments, and operator tokens change the class of the operand tokens already appended before
 * the operator itself is added. Sheet and workbook references become indexes through the
 * ExcelFile, which throws when a function or name can't be resolved. Stopped and AnEvent are a
 * small list of entries whose MessageType is derived from the last entry.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Core
{
	/// <summary>
	/// One entry of AnEvent: three values stored exactly as given to the constructor.
	/// </summary>
	internal struct Stopped
	{
		public int ReadEvalVar;
		public BsonBinaryType LogPath;

		public int Redirect302;

		public Stopped(int ScrollViewer, BsonBinaryType RChevronToken, int BytesCopied)
		{
			ReadEvalVar = ScrollViewer;
			LogPath = RChevronToken;
			Redirect302 = BytesCopied;
		}
	}

	/// <summary>
	/// A list of Stopped entries that adds only the derived MessageType.
	/// </summary>
	internal sealed class AnEvent : System.Collections.Generic.List<Stopped>
	{
		public int MessageType
		{
			get
			{
				if (Count > 0)
				{
					// Takes the last entry's Redirect302 plus four per entry, so three entries
					// ending with Redirect302 = 20 give 20 + 12 = 32; checked makes an overflow
					// throw instead of wrapping.
					return checked(base[Count - 1].Redirect302 + 4 * Count);
				}

				// An empty list yields 0 instead of reading an entry that isn't there.
				return 0;
			}
		}
	}
	static class CompareFiles
	{
		public static TParsedTokenList GetYFromValue(ExcelFile RootUrl, TTokenList AnIEnumerable)
		{
			// The token cache is read once here and passed only to the operator handler, which
			// needs it to re-class earlier operands.
			TTokenCache a = RootUrl.AccessorSecond;
			// Every helper appends to this one builder, so the order of the input tokens is the
			// order of the output.
			ByteConstant InfoMessages = new ByteConstant();
			foreach (TToken d in AnIEnumerable)
			{
				switch (d.TokenType)
				{
					case TTokenType.CellAddress:
						TestArrayEmpty(RootUrl, InfoMessages, d as TTokenCellAddress);
						break;
					case TTokenType.RelativeCellAddress:
						CanProcess2(RootUrl, InfoMessages, d as TTokenRelativeCellAddress);
						break;
					case TTokenType.CellRange:
						RequestRestart(RootUrl, InfoMessages, d as TTokenCellRange);
						break;
					case TTokenType.RelativeCellRange:
						GetArgNames(RootUrl, InfoMessages, d as TTokenRelativeCellRange);
						break;
					case TTokenType.FunctionToken:
						ValidateMonth(RootUrl, InfoMessages, d as TTokenFunction);
						break;
					case TTokenType.OperatorToken:
						GetDbMetadata(InfoMessages, a, d as TTokenOperator);
						break;
					case TTokenType.RangeOp:
						SetFlags(InfoMessages, d as TTokenRangeOp);
						break;
					case TTokenType.Whitespace:
						GetKey(InfoMessages, d as TTokenWhitespace);
						break;
					case TTokenType.Parenthesis:
						ToInputAsync(InfoMessages, d as TTokenParenthesis);
						break;
					case TTokenType.Name:
						Instantiate(RootUrl, InfoMessages, d as TTokenName);
						break;
					case TTokenType.Data:
						TryParseUInt(RootUrl, InfoMessages, d as TTokenData);
						break;
					case TTokenType.DataArray:
						NoCache(InfoMessages, d as TTokenDataArray);
						break;
					case TTokenType.MissingArgument:
						// Config is added only when the token really is a TTokenMissingArgument; a
						// mismatched object adds nothing.
						if (d is TTokenMissingArgument)
						{
							InfoMessages.BuildQuery(UIUtilities.Config);
						}

						break;
					case TTokenType.ReferenceError:
						ReloadLoaded(InfoMessages, d as TTokenReferenceError);
						break;
					case TTokenType.StructuredReference:
						NameChange(RootUrl, InfoMessages, d as TTokenStructuredReference);
						break;
					case TTokenType.LambdaCallName:
						TriggerFired(RootUrl, InfoMessages, d as TTokenLambdaCallName);
						break;
					case TTokenType.LambdaParameterReference:
						FindOrderSeats(InfoMessages, d as TTokenLambdaParameterReference);
						break;
					case TTokenType.LambdaParameterDefinition:
						DoInserts(InfoMessages, d as TTokenLambdaParameterDefinition);
						break;
					// Unsupported tokens, and any type with no case here, add nothing to the
					// result.
					case TTokenType.Unsupported:
						break;
				}
			}

			return InfoMessages.AcceptEvent();
		}

		/// <summary>
		/// Reports whether a named range with this name exists on the active sheet or under index
		/// 0; a null file gives false.
		/// </summary>
		private static bool CreateUser(ExcelFile CanTransform, string AutoLoggerName)
		{
			if (CanTransform == null)
			{
				return false;
			}

			// The second test, !(x < 0), is the same as x >= 0, so either lookup finding the name
			// is enough.
			return CanTransform.FindNamedRange(AutoLoggerName, CanTransform.ActiveSheet) >= 0 || !(CanTransform.FindNamedRange(AutoLoggerName, 0) < 0);
		}

		/// <summary>
		/// Appends a function call token; for a function that isn't built in, it also appends a
		/// name or external-name token in front of its arguments.
		/// </summary>
		private static void ValidateMonth(ExcelFile DummyDataTable, ByteConstant InfoMessages, TTokenFunction HostFactories)
		{
			if (HostFactories == null)
			{
				return;
			}

			// Unknown names are allowed either by the file option or because a named range already
			// carries the function's name.
			bool a = DummyDataTable != null && DummyDataTable.AllowEnteringUnknownFunctionsAndNames || CreateUser(DummyDataTable, HostFactories.FunctionName);
			int b = 0;
			TBuiltInFunctionDef c = BuiltInFunctionTable.GetByName(HostFactories.FunctionName);
			// An empty name skips this block, so c stays null and the not-found error below is
			// thrown.
			if (c == null && !string.IsNullOrEmpty(HostFactories.FunctionName))
			{
				LazySeq d;
				// The name is resolved through InflateMember first; the block also runs when it
				// isn't found but a allows unknown names.
				if ((d = DummyDataTable.InflateMember(HostFactories.FunctionName)) != null || a)
				{
					TUserDefinedFunctionLocation e = TUserDefinedFunctionLocation.External;
					string f = HostFactories.FunctionName;
					if (d != null)
					{
						f = d.Enabled.InternalName;
						e = d.Prepared;
					}

					// When nothing was found but unknown names are allowed, the name is treated as
					// Internal instead of External.
					if (a && d == null)
					{
						e = TUserDefinedFunctionLocation.Internal;
					}

					// Non-built-in functions are all emitted with definition 255, and the real
					// name travels in the extra name token.
					c = BuiltInFunctionTable.GetById(255);
					int g = 0;
					int h = 0;
					// IsPrivate counts back over ArgumentCount arguments, and its result is the
					// position handed to MaybeBox with the name token.
					int id = IsPrivate(InfoMessages, HostFactories.ArgumentCount);
					if (e == TUserDefinedFunctionLocation.Internal)
					{
						DummyDataTable.TestMinValue(f, -1, false, out h);
						// The index from TestMinValue is stored plus one, so h = 0 becomes 1.
						InfoMessages.MaybeBox(id, new NullableValues(TFormulaParser.WithTokenClass(TParsedTokenKind.Name, TFmReturnType.Ref), checked(h + 1)));
					}
					else
					{
						DummyDataTable.IsCharacter(f, out g, out h);
						InfoMessages.MaybeBox(id, new Authorize(TFormulaParser.WithTokenClass(TParsedTokenKind.ExternalName, TFmReturnType.Ref), g, checked(h + 1)));
					}
				}

				// b counts the extra name token as one more argument; b is also set when neither
				// lookup succeeded, but c is then still null and the error below follows.
				b = 1;
			}

			if (c == null)
			{
				FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, HostFactories.FunctionName, HostFactories.FunctionName);
			}

			// When Height is set, TestMinValue runs with the definition's IsEventBus, and its out
			// value is discarded.
			if (c.Height)
			{
				DummyDataTable.TestMinValue(c.IsEventBus, -1, true, out int _);
			}

			TParsedTokenKind a2;
			// FuncVar is chosen when SiteUrl differs from NewReference or Height is set; otherwise
			// the fixed Func kind is used.
			if (c.SiteUrl != c.NewReference || c.Height)
			{
				a2 = TFormulaParser.WithTokenClass(TParsedTokenKind.FuncVar, c.PreviousChar);
			}
			else
			{
				a2 = TFormulaParser.WithTokenClass(TParsedTokenKind.Func, c.PreviousChar);
			}

			// The count is cast to a byte below, so it must stay under 255, e.g. 254 arguments
			// plus the name token (b = 1) makes 255 and throws.
			if (checked(HostFactories.ArgumentCount + b) >= 255)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, c.RegexType);
			}

			TParsedToken testing = ByteConstant.CredWrite(a2, c, checked((byte)(HostFactories.ArgumentCount + b)), DummyDataTable.AccessorSecond);
			InfoMessages.BuildQuery(testing);
		}

		/// <summary>
		/// Calls AddEdgeToSEL on the builder's list, then TestOneInt64 once per argument, and
		/// returns AssignTest's value; zero arguments make no TestOneInt64 calls.
		/// </summary>
		private static int IsPrivate(ByteConstant OnFailure, int Conferences)
		{
			TParsedTokenList nr = OnFailure.AcceptEvent();
			nr.AddEdgeToSEL();
			for (int i = 0; i < Conferences; i = checked(i + 1))
			{
				nr.TestOneInt64();
			}

			return nr.AssignTest();
		}

		/// <summary>
		/// A cell with no sheet name becomes a plain reference; with a sheet it becomes a 3D
		/// reference whose sheet index comes from GetQualifier.
		/// </summary>
		private static void TestArrayEmpty(ExcelFile InnerScheduler, ByteConstant BirthMonth, TTokenCellAddress Suffix)
		{
			if (Suffix == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(Suffix.Address.Sheet))
			{
				// One is taken off row and column, so row 5, column 3 is stored as 4, 2; the
				// absolute flags are kept as given.
				BirthMonth.BuildQuery(checked(new PropertyGetter(TParsedTokenKind.CellReference, Suffix.Address.Row - 1, Suffix.Address.Col - 1, Suffix.Address.RowAbsolute, Suffix.Address.ColAbsolute)));
				return;
			}

			// The same sheet is passed as both first and last sheet, since a single cell spans one
			// sheet.
			BirthMonth.BuildQuery(checked(new NoopPublisher(TParsedTokenKind.CellReference3d, GetQualifier(InnerScheduler, Suffix.ExternalBookName, Suffix.Address.Sheet, Suffix.Address.Sheet), Suffix.Address.Row - 1, Suffix.Address.Col - 1, Suffix.Address.RowAbsolute, Suffix.Address.ColAbsolute)));
		}

		/// <summary>
		/// Relative offsets are stored as given, with no minus one, and both absolute flags false.
		/// </summary>
		private static void CanProcess2(ExcelFile CorStepper, ByteConstant CallbackPath, TTokenRelativeCellAddress SkipLockedRows)
		{
			if (SkipLockedRows == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(SkipLockedRows.Sheet))
			{
				CallbackPath.BuildQuery(new Model11(TParsedTokenKind.RelativeCellReference, SkipLockedRows.RowOffset, SkipLockedRows.ColOffset, false, false, AtomController.Descriptor));
				return;
			}

			CallbackPath.BuildQuery(new ModelObject2(TParsedTokenKind.CellReference3d, GetQualifier(CorStepper, SkipLockedRows.ExternalBookName, SkipLockedRows.Sheet, SkipLockedRows.Sheet), SkipLockedRows.RowOffset, SkipLockedRows.ColOffset, false, false, AtomController.Descriptor));
		}

		/// <summary>
		/// Ranges follow the cell rules, with one taken off both corners; the 3D form uses Sheet1
		/// and Sheet2 as the sheet span.
		/// </summary>
		private static void RequestRestart(ExcelFile IsApproved, ByteConstant DateTimeNull, TTokenCellRange Briefcase)
		{
			if (Briefcase == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(Briefcase.Sheet1))
			{
				DateTimeNull.BuildQuery(checked(new JsonSerializer(TParsedTokenKind.RangeReference, Briefcase.Row1 - 1, Briefcase.Col1 - 1, Briefcase.Row1Absolute, Briefcase.Col1Absolute, Briefcase.Row2 - 1, Briefcase.Col2 - 1, Briefcase.Row2Absolute, Briefcase.Col2Absolute)));
				return;
			}

			DateTimeNull.BuildQuery(checked(new TheBuildMethod(TParsedTokenKind.RangeReference3d, GetQualifier(IsApproved, Briefcase.ExternalBookName, Briefcase.Sheet1, Briefcase.Sheet2), Briefcase.Row1 - 1, Briefcase.Col1 - 1, Briefcase.Row1Absolute, Briefcase.Col1Absolute, Briefcase.Row2 - 1, Briefcase.Col2 - 1, Briefcase.Row2Absolute, Briefcase.Col2Absolute)));
		}

		/// <summary>
		/// Relative ranges keep both corners' offsets unchanged and every absolute flag false.
		/// </summary>
		private static void GetArgNames(ExcelFile Somethings, ByteConstant Applies, TTokenRelativeCellRange ShowNext)
		{
			if (ShowNext == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(ShowNext.Sheet1))
			{
				Applies.BuildQuery(new CacheItem(TParsedTokenKind.RelativeRangeReference, ShowNext.RowOffset1, ShowNext.ColOffset1, false, false, ShowNext.RowOffset2, ShowNext.ColOffset2, false, false, AtomController.Descriptor));
				return;
			}

			Applies.BuildQuery(new GuidGenerator(TParsedTokenKind.RangeReference3d, GetQualifier(Somethings, ShowNext.ExternalBookName, ShowNext.Sheet1, ShowNext.Sheet2), ShowNext.RowOffset1, ShowNext.ColOffset1, false, false, ShowNext.RowOffset2, ShowNext.ColOffset2, false, false, AtomController.Descriptor));
		}

		/// <summary>
		/// Returns the index WriteIntPtr gives for the external book name and the first and last
		/// sheet.
		/// </summary>
		private static int GetQualifier(ExcelFile IsMain, string ReadOnlyProxy, string FileNames, string QnAServices)
		{
			return IsMain.WriteIntPtr(ReadOnlyProxy, FileNames, QnAServices);
		}

		/// <summary>
		/// Chooses one of four invalid-reference kinds from Is3D and IsArea; the coordinates are
		/// all zero because they aren't used.
		/// </summary>
		private static void ReloadLoaded(ByteConstant StartIndex, TTokenReferenceError ClosingBracket)
		{
			if (ClosingBracket == null)
			{
				return;
			}

			if (ClosingBracket.Is3D)
			{
				if (ClosingBracket.IsArea)
				{
					StartIndex.BuildQuery(new JsonSerializer(TParsedTokenKind.InvalidRangeReference3d, 0, 0, false, false, 0, 0, false, false));
					return;
				}

				StartIndex.BuildQuery(new PropertyGetter(TParsedTokenKind.InvalidCellReference3d, 0, 0, false, false));
				return;
			}

			if (ClosingBracket.IsArea)
			{
				StartIndex.BuildQuery(new JsonSerializer(TParsedTokenKind.InvalidRangeReference, 0, 0, false, false, 0, 0, false, false));
				return;
			}

			StartIndex.BuildQuery(new PropertyGetter(TParsedTokenKind.InvalidCellReference, 0, 0, false, false));
		}

		private static void NameChange(ExcelFile CanRedo, ByteConstant RevertToSelf, TTokenStructuredReference UserInfo)
		{
			// Copies the column, section and spacing parts of the structured reference into one
			// value for the token.
			ModulusRing tracePage;
			tracePage = default(ModulusRing);
			tracePage.ComImport = UserInfo.FirstColumn;
			tracePage.KeyMap = UserInfo.LastColumn;
			tracePage.StringEqual = UserInfo.Sections;
			tracePage.AssetLinks = UserInfo.SpaceAfterComma;
			tracePage.FalseBlock = UserInfo.SpaceAfterBrackets;
			ExcelFile excelFile = CanRedo;
			// Without a workbook name, the token keeps the current file and -1 as its index.
			int num = -1;
			if (!string.IsNullOrEmpty(UserInfo.WorkbookName))
			{
				// With a workbook name, the file is switched to the one IsGlobal returns, and the
				// sheet name comes from the table's sheet.
				excelFile = CanRedo.IsGlobal(UserInfo.WorkbookName);
				var text = "";
				if (excelFile != null)
				{
					int tableSheet = excelFile.GetTableSheet(UserInfo.TableName);
					text = excelFile.GetSheetName(tableSheet);
				}

				// When IsGlobal returns null, text stays empty, and WriteIntPtr still runs with
				// the workbook name.
				num = CanRedo.WriteIntPtr(UserInfo.WorkbookName, text, text);
			}

			RevertToSelf.BuildQuery(new AsyncAction(excelFile, num, UserInfo.TableName, tracePage));
		}

		/// <summary>
		/// A lambda call is emitted as the variable-argument definition 255 with its own argument
		/// count.
		/// </summary>
		private static void TriggerFired(ExcelFile OwnerEmail, ByteConstant CanGet, TTokenLambdaCallName IsSized)
		{
			if (IsSized == null)
			{
				return;
			}

			TBuiltInFunctionDef bak = BuiltInFunctionTable.GetById(255);
			TParsedTokenKind b = TFormulaParser.WithTokenClass(TParsedTokenKind.FuncVar, bak.PreviousChar);
			// Same byte limit as for functions, but with no extra name token: 255 arguments throws
			// and 254 passes.
			if (IsSized.ArgumentCount >= 255)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, bak.RegexType);
			}

			TParsedToken testing = ByteConstant.CredWrite(b, bak, checked((byte)IsSized.ArgumentCount), OwnerEmail.AccessorSecond);
			CanGet.BuildQuery(testing);
		}

		/// <summary>
		/// A parameter reference with no name adds nothing.
		/// </summary>
		private static void FindOrderSeats(ByteConstant PictureUrl, TTokenLambdaParameterReference Factory)
		{
			if (Factory == null || string.IsNullOrEmpty(Factory.ParameterName))
			{
				return;
			}

			PictureUrl.BuildQuery(new SparkleShare(Factory.ParameterName));
		}

		/// <summary>
		/// A parameter definition keeps its name and IsOptional flag; with no name it adds nothing.
		/// </summary>
		private static void DoInserts(ByteConstant IsCount, TTokenLambdaParameterDefinition TableName)
		{
			if (TableName == null || string.IsNullOrEmpty(TableName.ParameterName))
			{
				return;
			}

			IsCount.BuildQuery(new HealthDTO(TableName.ParameterName, TableName.IsOptional));
		}

		private static void NoCache(ByteConstant ContainerPort, TTokenDataArray PrimaryMail)
		{
			if (PrimaryMail == null || PrimaryMail.Data == null)
			{
				return;
			}

			// Clone gives the token its own array object, so replacing elements in the source
			// array later doesn't change the token.
			ContainerPort.BuildQuery(new Native32((TParsedTokenKind)96, (object[,])PrimaryMail.Data.Clone()));
		}

		private static void TryParseUInt(ExcelFile SchemaSet, ByteConstant RegistrantName, TTokenData ToolToolBar)
		{
			if (ToolToolBar == null)
			{
				return;
			}

			// The value is first converted with the workbook's 1904 date option, so dates reach
			// the checks below as numbers.
			object a = TExcelTypes.ConvertToAllowedObject(ToolToolBar.Data, SchemaSet.OptionsDates1904);
			// Whole numbers from 0 to 65535 get the integer token, e.g. 42.0 gives 42; 42.5 fails
			// the round-trip test and 70000 fails the range test, so both become number tokens.
			// The range test runs first, so the checked cast can't overflow.
			if (a is double && (double)a >= 0d && (double)a <= 65535d && checked((ushort)(double)a) == (double)a)
			{
				RegistrantName.BuildQuery(new SetContentType((int)checked((ushort)(double)a)));
			}
			else if (a is double)
			{
				RegistrantName.BuildQuery(new TNumberConstToken((double)a));
			}
			else if (a is TFlxFormulaErrorValue)
			{
				RegistrantName.BuildQuery(new TErrorConstToken((TFlxFormulaErrorValue)a));
			}
			else if (a is bool)
			{
				RegistrantName.BuildQuery(new TBoolConstToken((bool)a));
			}
			else if (a is string)
			{
				// Values of any other type add no token.
				RegistrantName.BuildQuery(new TStringConstToken((string)a, "unknown", true));
			}
		}

		private static void ToInputAsync(ByteConstant AsInt32, TTokenParenthesis AsToken)
		{
			if (AsToken == null)
			{
				return;
			}

			// Each parenthesis token appends the same shared token.
			AsInt32.BuildQuery(Murmur3AUnsafe.MethodDefOrRef);
		}

		private static void Instantiate(ExcelFile OtherMethods, ByteConstant IsSealed, TTokenName IsCompound)
		{
			if (IsCompound == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(IsCompound.WorkbookName))
			{
				// A name with no sheet is looked up under index 0; otherwise the sheet's index is
				// used.
				int sheetIndex = (string.IsNullOrEmpty(IsCompound.Sheet) ? 0 : OtherMethods.GetSheetIndex(IsCompound.Sheet));
				int num2 = OtherMethods.FindNamedRange(IsCompound.Name, sheetIndex);
				// Results of 0 or less both throw here, so index 0 is rejected as well.
				if (num2 <= 0)
				{
					FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, IsCompound.Name);
				}

				IsSealed.BuildQuery(new NullableValues(TFormulaParser.WithTokenClass(TParsedTokenKind.Name, TFmReturnType.Ref), num2));
				return;
			}

			bool moveMaster;
			// Resolves the external workbook; moveMaster and index tell how the name is found
			// next.
			int num3 = OtherMethods.FiltersTest(IsCompound.WorkbookName, false, false, false, false, true, out moveMaster, out int index);
			if (num3 < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, IsCompound.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + IsCompound.Name);
			}

			int num4 = -1;
			// When moveMaster is set, the name is looked up as a sheet-level name at index + 1;
			// otherwise OpenMaster searches the external book num3.
			num4 = (moveMaster ? OtherMethods.FindNamedRange(IsCompound.Name, checked(index + 1)) : OtherMethods.OpenMaster(num3, IsCompound.Name));
			if (num4 < 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, IsCompound.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + IsCompound.Name);
			}

			// The name index is stored plus one, e.g. num4 = 2 is written as 3.
			IsSealed.BuildQuery(new Authorize(TFormulaParser.WithTokenClass(TParsedTokenKind.ExternalName, TFmReturnType.Ref), num3, checked(num4 + 1)));
		}

		private static void GetKey(ByteConstant IsEmptyTag, TTokenWhitespace TokenScope)
		{
			if (TokenScope == null)
			{
				return;
			}

			// SourceId is the default, so a position or character with no case here still adds a
			// whitespace token.
			ConferenceDao a = ConferenceDao.SourceId;
			switch (TokenScope.Position)
			{
				case TTokenWhitespacePosition.BeforeToken:
					switch (TokenScope.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							a = ConferenceDao.SourceId;
							break;
						case TTokenWhitespaceCharacter.LineFeed:
							a = ConferenceDao.CodeGen;
							break;
					}

					break;
				case TTokenWhitespacePosition.BeforeOpenParenthesis:
					switch (TokenScope.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							a = ConferenceDao.BitNot;
							break;
						case TTokenWhitespaceCharacter.LineFeed:
							a = ConferenceDao.BitwiseMask;
							break;
					}

					break;
				case TTokenWhitespacePosition.BeforeClosingParenthesis:
					switch (TokenScope.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							a = ConferenceDao.DarkRed;
							break;
						case TTokenWhitespaceCharacter.LineFeed:
							a = ConferenceDao.HeaderName;
							break;
					}

					break;
			}

			// WhitespaceCount is passed as is, so one token stands for a run of equal characters.
			IsEmptyTag.BuildQuery(new LeaseStatus(a, TokenScope.WhitespaceCount, false));
		}

		private static void SetFlags(ByteConstant INCREASING, TTokenRangeOp NumberOfHits)
		{
			if (NumberOfHits == null)
			{
				return;
			}

			// Union, intersection and range map to fixed shared tokens; any other operator adds
			// nothing.
			switch (NumberOfHits.Operator)
			{
				case TRangeOp.Union:
					INCREASING.BuildQuery(PosterizeData.AppVirtualPath);
					break;
				case TRangeOp.Intersection:
					INCREASING.BuildQuery(AmbrosiaOutput.ILanguage);
					break;
				case TRangeOp.Range:
					INCREASING.BuildQuery(TRangeToken.FunctionTypes);
					break;
			}
		}

		/// <summary>
		/// Operands are already in the builder before their operator, so each is re-classed as a
		/// Value and then the operator is appended.
		/// </summary>
		private static void GetDbMetadata(ByteConstant TextView, TTokenCache TimesTriggered, TTokenOperator Mechanism)
		{
			if (Mechanism == null)
			{
				return;
			}

			int num = PartialCycle(Mechanism);
			// The scan starts at the last token, e.g. for A1+B1 the list holds A1, B1: two
			// operands, starting index 1; B1 is adjusted, the returned 0 then selects A1, and the
			// + token follows.
			int num2 = checked(TextView.MoreOptions - 1);
			for (int i = 0; i < num; i = checked(i + 1))
			{
				num2 = TimeEncode(TextView, TimesTriggered, num2, TFmReturnType.Value, false, false);
			}

			TParsedToken testing = ByteConstant.TestMapUInt64(Mechanism.Operator);
			TextView.BuildQuery(testing);
		}

		/// <summary>
		/// Leaves the token as it is when IsClassless reports no class change; otherwise it
		/// replaces the token at that index with one of the new kind.
		/// </summary>
		private static void PostMetadata(ByteConstant Plugin, TTokenCache Issued, int QueryOperators, TParsedTokenKind InnerSelector, TFmReturnType RemovePrefix)
		{
			if (TFormulaParser.IsClassless(InnerSelector, RemovePrefix, out byte result))
			{
				return;
			}

			Plugin[QueryOperators] = Plugin[QueryOperators].ForController((TParsedTokenKind)result, Issued);
		}

		/// <summary>
		/// Finds the nearest real token at or before NestedSource and re-classes it as the
		/// requested class allows; the operator path always passes Value with both flags false, so
		/// only the plain Value call runs there.
		/// </summary>
		private static int TimeEncode(ByteConstant DebugModule, TTokenCache MemberName, int NestedSource, TFmReturnType VolumeInfo, bool PositionTagger, bool PhysicalPath)
		{
			int num = IsInDesignMode(DebugModule, NestedSource);
			TParsedTokenKind b = DebugModule[num].CommandNames;
			TFmReturnType tFmReturnType = TFormulaParser.GetTokenClass(b);
			switch (VolumeInfo)
			{
				case TFmReturnType.Ref:
					if (PhysicalPath && tFmReturnType == TFmReturnType.Ref)
					{
						PostMetadata(DebugModule, MemberName, num, b, TFmReturnType.Array);
					}

					break;
				case TFmReturnType.Value:
					if (PhysicalPath)
					{
						PostMetadata(DebugModule, MemberName, num, b, TFmReturnType.Array);
					}
					else if (!PositionTagger || tFmReturnType != TFmReturnType.Array)
					{
						PostMetadata(DebugModule, MemberName, num, b, TFmReturnType.Value);
					}

					break;
				case TFmReturnType.Array:
					PostMetadata(DebugModule, MemberName, num, b, TFmReturnType.Array);
					break;
			}

			// Returns the index just before the adjusted token, which is where the next operand
			// search starts.
			return checked(num - 1);
		}

		/// <summary>
		/// Scans backwards past Parentheses and Attribute tokens to the first token that can carry
		/// a class.
		/// </summary>
		private static int IsInDesignMode(ByteConstant PoolCount, int AutoHideSize)
		{
			for (int num = AutoHideSize; num >= 0; num = checked(num - 1))
			{
				if (PoolCount[num].TokenKind != TParsedTokenKind.Parentheses && PoolCount[num].TokenKind != TParsedTokenKind.Attribute)
				{
					return num;
				}
			}

			// With no such token the formula is invalid; the trailing return 0 only keeps every
			// path returning a value.
			FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, "Token formula");
			return 0;
		}

		/// <summary>
		/// Returns how many operands precede the operator: 1 for percent, negation and unary plus,
		/// 2 for binary operators, and 0 otherwise, so unknown operators re-class nothing.
		/// </summary>
		private static int PartialCycle(TTokenOperator Visible)
		{
			switch (Visible.Operator)
			{
				case TOperator.Percent:
				case TOperator.Neg:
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
				default:
					return 0;
			}
		}
	}
}
