/*
 * Turns a TTokenList into a parsed token list. BuildAttribute walks the tokens in order and
 * dispatches each one by TokenType to a helper. Each helper appends parsed tokens to one shared
 * ListAuto builder, which is converted with SafeToString at the end. Helpers that touch sheets,
 * external books, named ranges or user-defined functions resolve them through the ExcelFile and
 * throw through FlxMessages when a lookup fails. Operator and function handling look back at
 * tokens already in the builder, so operands and arguments must be appended before the token that
 * uses them.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.XlsAdapter.FlxFunction;




namespace FlexCel.Core
{
	internal static class Flags32
	{
		/// <summary>
		/// IsSecure is dereferenced for IsCapped at once, so it must be non-null. A token whose
		/// type matches no case, or is Unsupported, adds nothing to the result.
		/// </summary>
		public static TParsedTokenList BuildAttribute(ExcelFile IsSecure, TTokenList CorFunction)
		{
			TTokenCache preferListSeparator = IsSecure.IsCapped;
			ListAuto token = new ListAuto();

			foreach (TToken t in CorFunction)
			{
				switch (t.TokenType)
				{
					case TTokenType.CellAddress:
						ReadSerString(IsSecure, token, t as TTokenCellAddress);
						break;
					case TTokenType.RelativeCellAddress:
						Replace7(IsSecure, token, t as TTokenRelativeCellAddress);
						break;
					case TTokenType.CellRange:
						GetRouteValues(IsSecure, token, t as TTokenCellRange);
						break;
					case TTokenType.RelativeCellRange:
						AddChain(IsSecure, token, t as TTokenRelativeCellRange);
						break;
					case TTokenType.FunctionToken:
						NoCache(IsSecure, token, t as TTokenFunction);
						break;
					case TTokenType.OperatorToken:
						// Operators also get the token cache, which is used when an earlier
						// operand token is rebuilt with a different class.
						AddDeclarator(token, preferListSeparator, t as TTokenOperator);
						break;
					case TTokenType.RangeOp:
						AsObservable(token, t as TTokenRangeOp);
						break;
					case TTokenType.Whitespace:
						ComputeFuture(token, t as TTokenWhitespace);
						break;
					case TTokenType.Parenthesis:
						GetSearchUrl(token, t as TTokenParenthesis);
						break;
					case TTokenType.Name:
						FindEvents(IsSecure, token, t as TTokenName);
						break;
					case TTokenType.Data:
						SetChecksum(IsSecure, token, t as TTokenData);
						break;
					case TTokenType.DataArray:
						BoundLerp(token, t as TTokenDataArray);
						break;
					case TTokenType.MissingArgument:
						// Only an actual TTokenMissingArgument instance adds the shared
						// IndexHelper.Always token.
						if (t is TTokenMissingArgument)
							token.RunAsPrompt(IndexHelper.Always);
						break;
					case TTokenType.ReferenceError:
						Exception2(token, t as TTokenReferenceError);
						break;
					case TTokenType.StructuredReference:
						LoadStopped(IsSecure, token, t as TTokenStructuredReference);
						break;
					case TTokenType.LambdaCallName:
						GenerateMethod(IsSecure, token, t as TTokenLambdaCallName);
						break;
					case TTokenType.LambdaParameterReference:
						IsStaticResult(token, t as TTokenLambdaParameterReference);
						break;
					case TTokenType.LambdaParameterDefinition:
						Exactly(token, t as TTokenLambdaParameterDefinition);
						break;
					case TTokenType.Unsupported:
						break;
				}
			}
			return token.SafeToString();
		}

		/// <summary>
		/// True when the name exists as a named range on the active sheet or at sheet index 0, the
		/// same index FindEvents uses when no sheet is given. A null workbook gives false.
		/// </summary>
		static bool ParseBlockItem(ExcelFile IsThreadSafe, string IsModified)
		{
			if (IsThreadSafe == null) return false;

			return IsThreadSafe.FindNamedRange(IsModified, IsThreadSafe.ActiveSheet) >= 0 || IsThreadSafe.FindNamedRange(IsModified, 0) >= 0;
		}

		private static void NoCache(ExcelFile ThrowException, ListAuto Localities, TTokenFunction HasSetter)
		{
			if (HasSetter == null) return;

			// Unknown names are accepted when the workbook allows unknown functions and names, or
			// when the name is already a named range. Because && binds tighter than ||, the first
			// test needs a non-null workbook.
			bool addAsInternalFunction = ThrowException != null && ThrowException.AllowEnteringUnknownFunctionsAndNames || ParseBlockItem(ThrowException, HasSetter.FunctionName);
			int skipLastArg = 0;
			var fun = WorksheetFunctionTable.GetByName(HasSetter.FunctionName);
			// Names missing from the built-in table are looked up as user-defined functions. A
			// registered one supplies its internal name and its location.
			if (fun == null && !String.IsNullOrEmpty(HasSetter.FunctionName))
			{
				ServiceFactory usrDef = ThrowException.TimerTick(HasSetter.FunctionName);
				if (usrDef != null || addAsInternalFunction)
				{
					TUserDefinedFunctionLocation loc = TUserDefinedFunctionLocation.External;
					string name = HasSetter.FunctionName;
					
					if (usrDef != null)
					{
						name = usrDef.Constants.InternalName;
						loc = usrDef.InstanceName;
					}
					if (addAsInternalFunction && usrDef == null)
					{
						loc = TUserDefinedFunctionLocation.Internal;
					}

					// Such calls use the function with id 255, and the name token counts as an
					// extra argument, which is why skipLastArg becomes 1 below.
					fun = WorksheetFunctionTable.GetById(255);
					int usrDefIndex = 0;
					int sheetIndex = 0;
					// Gets the position, measured over the ArgumentCount arguments already in the
					// builder, that is passed to TryGetProvider together with the name token.
					int tokenVal = Flags32.AsUnmapKeys(Localities, HasSetter.ArgumentCount);

					if (loc == TUserDefinedFunctionLocation.Internal)
					{
						// Internal names resolve to an index through RouteResolver, and that index
						// is stored one-based, so index 0 becomes 1.
						ThrowException.RouteResolver(name, -1, false, out sheetIndex);
						Localities.TryGetProvider(tokenVal, new NullableValues(MetroWindow.WarnFormat(TParsedTokenKind.GotoStatements, TFmReturnType.Ref), checked(sheetIndex + 1)));
					}
					else
					{
						// External functions carry both the user-defined index and a one-based
						// sheet index.
						ThrowException.SeqReturnsASeq(name, out usrDefIndex, out sheetIndex);
						Localities.TryGetProvider(tokenVal, new BuiltInTypes(MetroWindow.WarnFormat(TParsedTokenKind.TextWithId, TFmReturnType.Ref), usrDefIndex, checked(sheetIndex + 1)));
					}
				}
				// Set even when nothing was found; in that case fun is still null and the check
				// below throws.
				skipLastArg = 1;
			}

			// Reached with a null function when the name is empty, or when it is neither built in,
			// registered nor allowed.
			if (fun == null) FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, HasSetter.FunctionName, HasSetter.FunctionName);

			if (fun.RefCount)
			{
				int UsrDefIndex;
				ThrowException.RouteResolver(fun.IsVirtual, -1, true, out UsrDefIndex);
			}

			TParsedTokenKind token1FuncPtg; 
			// The MasterColumn kind is chosen when DequeueCount and SavePalette differ or RefCount
			// is set, otherwise Func. For example, DequeueCount 1 with SavePalette 3 picks
			// MasterColumn.
			if (fun.DequeueCount != fun.SavePalette || fun.RefCount) token1FuncPtg = MetroWindow.WarnFormat(TParsedTokenKind.MasterColumn, fun.LibraryVersion);
			else token1FuncPtg = MetroWindow.WarnFormat(TParsedTokenKind.Func, fun.LibraryVersion);

			// The total must fit in a byte below 255: a user-defined call with 254 arguments plus
			// the name slot totals 255 and throws.
			if (checked(HasSetter.ArgumentCount + skipLastArg) >= 255) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, fun.ResourceFiles);

			TParsedToken token2 = ListAuto.OnGotFocus(token1FuncPtg, fun, checked((byte)(HasSetter.ArgumentCount + skipLastArg)), ThrowException.IsCapped);

			Localities.RunAsPrompt(token2);

		}

		/// <summary>
		/// Creates a parsed view of the builder and calls NextResult once. It then calls
		/// GetCairoColor once per argument and returns the position that AssignTest reports.
		/// </summary>
		private static int AsUnmapKeys(ListAuto IsRendering, int LogMessages)
		{
			TParsedTokenList pos = IsRendering.SafeToString();
			pos.NextResult();
			for (int i = 0; i < LogMessages; i++) pos.GetCairoColor();
			return pos.AssignTest();
		}

		/// <summary>
		/// Token addresses are one-based and parsed tokens zero-based, so A1 (row 1, column 1) is
		/// stored as 0,0. A sheet name switches to the 3D form, with an index from RemapFunction
		/// where that sheet is both first and last.
		/// </summary>
		private static void ReadSerString(ExcelFile NumJobsFired, ListAuto TestDataPath, TTokenCellAddress Suspended)
		{
			if (Suspended == null) return;
			if (String.IsNullOrEmpty(Suspended.Address.Sheet))
				TestDataPath.RunAsPrompt(checked(new PropertyGetter(TParsedTokenKind.Indent, Suspended.Address.Row - 1, Suspended.Address.Col - 1, Suspended.Address.RowAbsolute, Suspended.Address.ColAbsolute)));
			else
				TestDataPath.RunAsPrompt(checked(new FakeEnvelope(TParsedTokenKind.Navigator, Flags32.RemapFunction(NumJobsFired, Suspended.ExternalBookName, Suspended.Address.Sheet, Suspended.Address.Sheet), Suspended.Address.Row - 1, Suspended.Address.Col - 1, Suspended.Address.RowAbsolute, Suspended.Address.ColAbsolute)));
		}

		/// <summary>
		/// Relative addresses keep their row and column offsets unchanged, with both absolute flags
		/// false and ReaderChain.RequestID attached.
		/// </summary>
		private static void Replace7(ExcelFile AddressFamily, ListAuto Spaces, TTokenRelativeCellAddress UnderlyingName)
		{
			if (UnderlyingName == null) return;
			if (String.IsNullOrEmpty(UnderlyingName.Sheet))
				Spaces.RunAsPrompt(new StubAsset(TParsedTokenKind.TimezoneEvent, UnderlyingName.RowOffset, UnderlyingName.ColOffset, false, false, ReaderChain.RequestID));
			else
				Spaces.RunAsPrompt(new SparkleBubbles(TParsedTokenKind.Navigator, Flags32.RemapFunction(AddressFamily, UnderlyingName.ExternalBookName, UnderlyingName.Sheet, UnderlyingName.Sheet), UnderlyingName.RowOffset, UnderlyingName.ColOffset, false, false, ReaderChain.RequestID));
		}

		/// <summary>
		/// Same conversion for two-corner ranges: each corner is shifted to zero-based. Sheet1
		/// alone decides between the local and the 3D form, and Sheet1 to Sheet2 is passed as the
		/// sheet span.
		/// </summary>
		private static void GetRouteValues(ExcelFile IsAssembly, ListAuto Reduce, TTokenCellRange ParentSpaceId)
		{
			if (ParentSpaceId == null) return;
			if (String.IsNullOrEmpty(ParentSpaceId.Sheet1))
				Reduce.RunAsPrompt(checked(new DynamicDrop(TParsedTokenKind.InTransit, ParentSpaceId.Row1 - 1, ParentSpaceId.Col1 - 1, ParentSpaceId.Row1Absolute, ParentSpaceId.Col1Absolute, ParentSpaceId.Row2 - 1, ParentSpaceId.Col2 - 1, ParentSpaceId.Row2Absolute, ParentSpaceId.Col2Absolute)));
			else
				Reduce.RunAsPrompt(checked(new FactoryHelper(TParsedTokenKind.NoEdit, Flags32.RemapFunction(IsAssembly, ParentSpaceId.ExternalBookName, ParentSpaceId.Sheet1, ParentSpaceId.Sheet2), ParentSpaceId.Row1 - 1, ParentSpaceId.Col1 - 1, ParentSpaceId.Row1Absolute, ParentSpaceId.Col1Absolute, ParentSpaceId.Row2 - 1, ParentSpaceId.Col2 - 1, ParentSpaceId.Row2Absolute, ParentSpaceId.Col2Absolute)));
		}

		/// <summary>
		/// Relative ranges keep both corners as offsets, and only Sheet1 decides whether the
		/// sheet-indexed form is used.
		/// </summary>
		private static void AddChain(ExcelFile DataSize, ListAuto TargetType, TTokenRelativeCellRange GivenName)
		{
			if (GivenName == null) return;
			if (String.IsNullOrEmpty(GivenName.Sheet1))
				TargetType.RunAsPrompt(new AnnotationSym(TParsedTokenKind.IsDBNullMethod, GivenName.RowOffset1, GivenName.ColOffset1, false, false, GivenName.RowOffset2, GivenName.ColOffset2, false, false, ReaderChain.RequestID));
			else
				TargetType.RunAsPrompt(new UIModes(TParsedTokenKind.NoEdit, Flags32.RemapFunction(DataSize, GivenName.ExternalBookName, GivenName.Sheet1, GivenName.Sheet2), GivenName.RowOffset1, GivenName.ColOffset1, false, false, GivenName.RowOffset2, GivenName.ColOffset2, false, false, ReaderChain.RequestID));
		}
		/// <summary>
		/// Returns the workbook's index for the external book and sheet span, which the 3D tokens
		/// store.
		/// </summary>
		private static int RemapFunction(ExcelFile CommandLine, string DurationType, string RelevantFormat, string SourceCount)
		{
			return CommandLine.UnmapSimple(DurationType, RelevantFormat, SourceCount);
		}

		/// <summary>
		/// Picks one of four error-reference kinds from Is3D and IsArea; all coordinates and
		/// absolute flags are zero or false.
		/// </summary>
		private static void Exception2(ListAuto MimeTypes, TTokenReferenceError Groups)
		{
			if (Groups == null) return;

			if (Groups.Is3D)
			{
				if (Groups.IsArea)
					MimeTypes.RunAsPrompt(new DynamicDrop(TParsedTokenKind.DataSet, 0, 0, false, false, 0, 0, false, false)); //3D Ref error
				else
					MimeTypes.RunAsPrompt(new PropertyGetter(TParsedTokenKind.HeapList, 0, 0, false, false)); //3D Ref error
			}
			else
			{
				if (Groups.IsArea)
					MimeTypes.RunAsPrompt(new DynamicDrop(TParsedTokenKind.BufferIndex, 0, 0, false, false, 0, 0, false, false));//Area ref error
				else
					MimeTypes.RunAsPrompt(new PropertyGetter(TParsedTokenKind.SetterCache, 0, 0, false, false)); //Ref error
			}
		}

		/// <summary>
		/// Participants is read before any check, so it must be non-null. Its column span, sections
		/// and spacing flags are copied into the BuilderKey that goes into the token.
		/// </summary>
		private static void LoadStopped(ExcelFile GetMethod, ListAuto CompareTo, TTokenStructuredReference Participants)
		{
			BuilderKey sInfo = new BuilderKey
				{
					FieldLayout = Participants.FirstColumn,
					SystemAssembly = Participants.LastColumn,
					Level2 = Participants.Sections,
					AllPluginTypes = Participants.SpaceAfterComma,
					BorderFrame = Participants.SpaceAfterBrackets
				};

			ExcelFile wb = GetMethod;
			// ixti stays -1, and wb stays the current workbook, when no workbook name is given.
			int ixti = -1;
			if (!String.IsNullOrEmpty(Participants.WorkbookName))
			{
				// For an external book, the sheet holding the table is looked up in that workbook.
				// If the workbook isn't found, wb is null and an empty sheet name is used to get
				// the index.
				wb = GetMethod.IsGlobal(Participants.WorkbookName);
				string sh = "";
				if (wb != null)
				{
					int shIdx = wb.GetTableSheet(Participants.TableName);
					sh = wb.GetSheetName(shIdx);
				}

				ixti = GetMethod.UnmapSimple(Participants.WorkbookName, sh, sh);
			}

			CompareTo.RunAsPrompt(new LatLng(wb, ixti, Participants.TableName, sInfo));

		}

		/// <summary>
		/// Lambda calls always use the function with id 255 and the MasterColumn kind. The argument
		/// count is limited to 254 as in NoCache, but without an extra name slot.
		/// </summary>
		private static void GenerateMethod(ExcelFile CorModule2, ListAuto DbPath, TTokenLambdaCallName Connection)
		{
			if (Connection == null) return;
			var fun = WorksheetFunctionTable.GetById(255);

			TParsedTokenKind token1FuncPtg = MetroWindow.WarnFormat(TParsedTokenKind.MasterColumn, fun.LibraryVersion);

			if (Connection.ArgumentCount >= 255) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, fun.ResourceFiles);

			TParsedToken token2 = ListAuto.OnGotFocus(token1FuncPtg, fun, checked((byte)Connection.ArgumentCount), CorModule2.IsCapped);

			DbPath.RunAsPrompt(token2);
		}

		/// <summary>
		/// A null reference or an empty parameter name adds nothing.
		/// </summary>
		private static void IsStaticResult(ListAuto LeftExpression, TTokenLambdaParameterReference Template)
		{
			if (Template == null || String.IsNullOrEmpty(Template.ParameterName)) return;
			LeftExpression.RunAsPrompt(new Language(Template.ParameterName));
		}

		/// <summary>
		/// Definitions also record whether the parameter is optional; empty names add nothing.
		/// </summary>
		private static void Exactly(ListAuto AsyncState, TTokenLambdaParameterDefinition NotRequired)
		{
			if (NotRequired == null || String.IsNullOrEmpty(NotRequired.ParameterName)) return;
			AsyncState.RunAsPrompt(new AudienceScope(NotRequired.ParameterName, NotRequired.IsOptional));
		}

		/// <summary>
		/// The array is cloned, so later writes to the token's Data array don't show in the parsed
		/// token. A null array adds nothing.
		/// </summary>
		private static void BoundLerp(ListAuto DayData, TTokenDataArray AlphaBlending)
		{
			if (AlphaBlending == null || AlphaBlending.Data == null) return;
			DayData.RunAsPrompt(new StatsContainer(TParsedTokenKind.Inlineointeger, (object[,])AlphaBlending.Data.Clone())); 
		}

		private static void SetChecksum(ExcelFile IsAttached, ListAuto Containers, TTokenData ConverterType)
		{
			if (ConverterType == null) return;

			// Normalizes the value using the workbook's 1904 date setting, then picks a token by
			// the type of the result.
			object data = TExcelTypes.ConvertToAllowedObject(ConverterType.Data, IsAttached.OptionsDates1904);

			if (data is double)
			{
				double d = (double)data;

				// Whole numbers from 0 to 65535 use the integer token, so 3.0 gives 3, while 3.5,
				// -1 or 70000 use the double token. NaN fails the comparisons and also becomes a
				// double.
				if (d >= 0 && d <= 65535 && (ushort)d == d) 
					Containers.RunAsPrompt(new ErrorPipeline((int)((ushort)d)));
				else 			
					Containers.RunAsPrompt(new PropertyCase((double)data));

				return;
			}

			if (data is TFlxFormulaErrorValue)
			{
				Containers.RunAsPrompt(new FileReader((TFlxFormulaErrorValue)data));
				return;
			}

			if (data is Boolean)
			{
				Containers.RunAsPrompt(new SparkleShare((bool)data));
				return;
			}

			// Strings go into a string token; any other type, including null, adds nothing.
			string s = data as string;
			if (s != null)
			{
				Containers.RunAsPrompt(new ScopeWrapper(s, "unknown", true));
				return;
			}
		}

		private static void GetSearchUrl(ListAuto CascadeMode, TTokenParenthesis JoinVariable)
		{
			if (JoinVariable == null) return;
			CascadeMode.RunAsPrompt(BlobEntity.ConfirmNo); //Token parenthesis
		}

		/// <summary>
		/// Local names are looked up at sheet index 0 when no sheet is given, or at that sheet's
		/// index. A result of zero or less throws, and the index is stored as found.
		/// </summary>
		private static void FindEvents(ExcelFile Parser, ListAuto AllowEmpty, TTokenName PreferTable)
		{
			if (PreferTable == null) return;
			if (string.IsNullOrEmpty(PreferTable.WorkbookName))
			{
				int shIndex = string.IsNullOrEmpty(PreferTable.Sheet)? 0 : Parser.GetSheetIndex(PreferTable.Sheet);
				int name = Parser.FindNamedRange(PreferTable.Name, shIndex);
				if (name <= 0) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, PreferTable.Name);
				AllowEmpty.RunAsPrompt(new NullableValues(MetroWindow.WarnFormat(TParsedTokenKind.GotoStatements, TFmReturnType.Ref), name));
			}
			else
			{
				int maxEntries;
				bool useSheet;
				// External names first resolve the book to an ixti. A negative value throws, with
				// a message that joins the book name, the external-reference separator and the
				// name.
				int ixti = Parser.AddFieldRVA(PreferTable.WorkbookName, false, false, false, false, true, out useSheet, out maxEntries);
				if (ixti < 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, PreferTable.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + PreferTable.Name);

				int name = -1;
				// When useSheet is set, the name is looked up in this workbook at maxEntries + 1;
				// otherwise it is looked up in the external book. The stored name index is
				// one-based, so 4 is stored as 5.
				if (useSheet) name = Parser.FindNamedRange(PreferTable.Name, checked(maxEntries + 1));
				else name = Parser.IsStreamEnd(ixti, PreferTable.Name);
				if (name < 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, PreferTable.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + PreferTable.Name);

				AllowEmpty.RunAsPrompt(new BuiltInTypes(MetroWindow.WarnFormat(TParsedTokenKind.TextWithId, TFmReturnType.Ref), ixti, checked(name + 1)));
			}

		}

		/// <summary>
		/// Maps position and character to a whitespace kind. Unmatched positions or characters keep
		/// IndexHint, the same kind a leading space gets.
		/// </summary>
		private static void ComputeFuture(ListAuto ReadEncoding, TTokenWhitespace NullableDouble)
		{
			if (NullableDouble == null) return;

			GuidList tokenVal = GuidList.IndexHint;

			switch (NullableDouble.Position)
			{
				case TTokenWhitespacePosition.BeforeToken:
					switch (NullableDouble.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							tokenVal = GuidList.IndexHint;
							break;
						case TTokenWhitespaceCharacter.LineFeed:
							tokenVal = GuidList.CookieName;
							break;
					}
					break;
				case TTokenWhitespacePosition.BeforeOpenParenthesis:
					switch (NullableDouble.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							tokenVal = GuidList.Improved;
							break;
						case TTokenWhitespaceCharacter.LineFeed:
							tokenVal = GuidList.FileExtension;
							break;
					}
					break;
				case TTokenWhitespacePosition.BeforeClosingParenthesis:
					switch (NullableDouble.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							tokenVal = GuidList.IsAccessor;
							break;
						case TTokenWhitespaceCharacter.LineFeed:
							tokenVal = GuidList.CallvirtGetter;
							break;
					}
					break;
			}

			// The count of repeated whitespace characters goes into the token unchanged.
			ReadEncoding.RunAsPrompt(new LeaseStatus(tokenVal, NullableDouble.WhitespaceCount, false)); //Whitespace
		}

		/// <summary>
		/// Union, intersection and range each append a shared token; other operator values add
		/// nothing.
		/// </summary>
		private static void AsObservable(ListAuto CustomType, TTokenRangeOp Sequence)
		{
			if (Sequence == null) return;
			switch (Sequence.Operator)
			{
				case TRangeOp.Union:
					CustomType.RunAsPrompt(OutputNode.ScrollMode);
					break;
				case TRangeOp.Intersection:
					CustomType.RunAsPrompt(DebugLogger.Scoped);
					break;
				case TRangeOp.Range:
					CustomType.RunAsPrompt(PropertyGetter.StatsStorage);
					break;
			}
		}

		/// <summary>
		/// Operands are found by walking back from the last token, since they are already appended.
		/// Each operand is set to the Value class before the operator token is added.
		/// </summary>
		private static void AddDeclarator(ListAuto Remote, TTokenCache Values6, TTokenOperator IsPinned)
		{
			if (IsPinned == null) return;

			int opCount = UnpackTask(IsPinned);

			// With [1, 2] in the builder for 1+2 and CornerRadius 2, the walk starts at index 1
			// and finds 2. GetFilePathFor then returns 0, and the next step finds 1 there.
			int LastOpToken = checked(Remote.CornerRadius - 1);

			for (int i = 0; i < opCount; i++)
			{
				LastOpToken = GetFilePathFor(Remote, Values6, LastOpToken, TFmReturnType.Value, false, false);
			}

			TParsedToken op = ListAuto.AsRedirect(IsPinned.Operator);

			Remote.RunAsPrompt(op);
		}

		/// <summary>
		/// Asks GetVarNames whether the token's kind already suits the wanted return type. If not,
		/// the token at CommentType is replaced by a copy built with the returned kind and the
		/// token cache.
		/// </summary>
		static void JValueEquals(ListAuto ModifierToken, TTokenCache SpaRoom13, int CommentType, TParsedTokenKind WriterSettings, TFmReturnType VerifyMD5)
		{
			Byte Code;
			if (MetroWindow.GetVarNames(WriterSettings, VerifyMD5, out Code)) return; //It is already ok
			ModifierToken[CommentType] = ModifierToken[CommentType].ForController((TParsedTokenKind)Code, SpaRoom13);
		}

		private static int GetFilePathFor(ListAuto DialogName, TTokenCache Mapped3, int TopExpression, TFmReturnType Constructors, bool ShowSelection, bool Intent) //Returns the index of the operand from the operator..
		{
			// Skips back past MaxIterCnt and ShowHelpEnv tokens to find the operand, then compares
			// the requested class with the operand's default class from ForEvent.
			int tIx = KeyToKeyInput(DialogName, TopExpression);
			TParsedTokenKind tokenClass = DialogName[tIx].DataWorkQ;
			TFmReturnType defClass = MetroWindow.ForEvent(tokenClass);

			// Ref changes only when Intent is set and the default is Ref, and then to Array. Value
			// becomes Array under Intent; otherwise it becomes Value, unless ShowSelection is set
			// and the default is Array. Array always converts. AddDeclarator passes Value with
			// both flags false, so every operand it visits is set to Value.
			switch (Constructors)
			{
				case TFmReturnType.Ref:
					if (Intent && defClass == TFmReturnType.Ref) JValueEquals(DialogName, Mapped3, tIx, tokenClass, TFmReturnType.Array);
					break;

				case TFmReturnType.Value:
					if (Intent) JValueEquals(DialogName, Mapped3, tIx, tokenClass, TFmReturnType.Array);
					else if (!ShowSelection || defClass != TFmReturnType.Array) JValueEquals(DialogName, Mapped3, tIx, tokenClass, TFmReturnType.Value);
					break;

				case TFmReturnType.Array:
					JValueEquals(DialogName, Mapped3, tIx, tokenClass, TFmReturnType.Array);
					break;
			}

			// The index just before the operand is where the next operand search starts.
			return checked(tIx - 1);
		}

		/// <summary>
		/// Scans back from the given index and returns the first token whose kind is neither
		/// MaxIterCnt nor ShowHelpEnv. If none remains down to index 0, the formula is invalid and
		/// it throws.
		/// </summary>
		private static int KeyToKeyInput(ListAuto FireTimestamp, int IsFromFile)
		{
			for (int i = IsFromFile; i >= 0; i--)
			{
				if (FireTimestamp[i].TokenKind != TParsedTokenKind.MaxIterCnt && FireTimestamp[i].TokenKind != TParsedTokenKind.ShowHelpEnv) return i;
			}

			FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, "Token formula");

			return 0;
		}

		/// <summary>
		/// Gives how many operands AddDeclarator adjusts: 1 for Neg, Percent and UPlus, and 2 for
		/// arithmetic, concatenation and comparisons. Nop and any other operator give 0, so they
		/// are appended without touching earlier tokens.
		/// </summary>
		private static int UnpackTask(TTokenOperator CairoColor)
		{
			switch (CairoColor.Operator)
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
	}
}
