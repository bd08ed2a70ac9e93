/*
 * Converts a TTokenList of formula tokens into a sequence of entries held by a DumpingHandler.
 * Checkpoint visits the tokens in order and dispatches on each token's type to a helper, and each
 * helper builds one entry and appends it with SetRawPosition. Helpers resolve sheets, workbooks,
 * named ranges and functions through the ExcelFile, and throw FlxMessages errors for unknown
 * functions or names and for argument counts of 255 or more. Operator tokens reach back into
 * entries already emitted to adjust the return class of their operands, so operands must precede
 * their operator in the token list. The handler's final state is returned through IsJobStateful.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal static class DictionaryKey
	{
		/// <summary>
		/// All helpers share PartElement, and OriginalDataIndex is passed on to operators and
		/// function calls. A token whose runtime type does not match its TokenType becomes null
		/// through the as cast, and most helpers then return without emitting anything. Unsupported
		/// tokens and types without a case add nothing.
		/// </summary>
		public static SetChannel Checkpoint(ExcelFile HasUsers, TTokenList SavedFilterOutputBytes)
		{
			TypePair OriginalDataIndex = HasUsers.MultipleEntry;
			DumpingHandler PartElement = new DumpingHandler();
			foreach (TToken T in SavedFilterOutputBytes)
			{
				switch (T.TokenType)
				{
					case TTokenType.CellAddress:
						SchedulerError(HasUsers, PartElement, T as TTokenCellAddress);
						break;
					case TTokenType.RelativeCellAddress:
						GetUserState(HasUsers, PartElement, T as TTokenRelativeCellAddress);
						break;
					case TTokenType.CellRange:
						Input7(HasUsers, PartElement, T as TTokenCellRange);
						break;
					case TTokenType.RelativeCellRange:
						TryRemoveRule(HasUsers, PartElement, T as TTokenRelativeCellRange);
						break;
					case TTokenType.FunctionToken:
						GetFooterBytes(HasUsers, PartElement, T as TTokenFunction);
						break;
					case TTokenType.OperatorToken:
						RemoveItem(PartElement, OriginalDataIndex, T as TTokenOperator);
						break;
					case TTokenType.RangeOp:
						CreateType(PartElement, T as TTokenRangeOp);
						break;
					case TTokenType.Whitespace:
						WrapMessage(PartElement, T as TTokenWhitespace);
						break;
					case TTokenType.Parenthesis:
						TestAsDouble(PartElement, T as TTokenParenthesis);
						break;
					case TTokenType.Name:
						InsertAsRight(HasUsers, PartElement, T as TTokenName);
						break;
					case TTokenType.Data:
						SetCaret(HasUsers, PartElement, T as TTokenData);
						break;
					case TTokenType.DataArray:
						ToUInt16(PartElement, T as TTokenDataArray);
						break;
					case TTokenType.MissingArgument:
						// A missing argument appends the single shared SZARRAY.ServerTooBusy entry
						// rather than building a new one.
						if (T as TTokenMissingArgument != null) PartElement.SetRawPosition(SZARRAY.ServerTooBusy);
						break;
					case TTokenType.ReferenceError:
						AsDirectInsert(PartElement, T as TTokenReferenceError);
						break;
					case TTokenType.StructuredReference:
						VisitCaseLabel(HasUsers, PartElement, T as TTokenStructuredReference);
						break;
					case TTokenType.LambdaCallName:
						PushNS(HasUsers, PartElement, T as TTokenLambdaCallName);
						break;
					case TTokenType.LambdaParameterReference:
						InputTypes(PartElement, T as TTokenLambdaParameterReference);
						break;
					case TTokenType.LambdaParameterDefinition:
						CanDrag(PartElement, T as TTokenLambdaParameterDefinition);
						break;
					case TTokenType.Unsupported:
						break;
				}
			}

			return PartElement.IsJobStateful();
		}

		/// <summary>
		/// Returns true when the name exists as a named range, searched first with the active sheet
		/// and then with sheet index 0. A null file gives false.
		/// </summary>
		private static bool TestMinusOne(ExcelFile DefaultTimeOut, string ErrorMessage)
		{
			if (DefaultTimeOut == null) return false;

			return DefaultTimeOut.FindNamedRange(ErrorMessage, DefaultTimeOut.ActiveSheet) >= 0 || DefaultTimeOut.FindNamedRange(ErrorMessage, 0) >= 0;
		}

		/// <summary>
		/// Handles a function call. A known function comes from GetGateCount.CreateWrapper.
		/// Otherwise, if ExceptionTest2 finds the name, or unknown names are allowed, the call is
		/// rewritten as a user-defined call: the generic descriptor ListChangesets(255) is used, a
		/// name-reference entry is inserted among the already-emitted arguments, and
		/// PostalProxyPort counts it as one extra argument. If none of this applies, OrderData
		/// stays null and ErrFunctionNotFound is thrown.
		/// </summary>
		private static void GetFooterBytes(ExcelFile XmlName, DumpingHandler Crypt32X509Cert2, TTokenFunction HasBytesKey)
		{
			if (HasBytesKey == null) return;

			// Because && binds tighter than ||, this is true when the file is non-null and allows
			// unknown names, or when the function name already exists as a named range.
			bool IsBackColorAutomatic = XmlName != null && XmlName.AllowEnteringUnknownFunctionsAndNames || TestMinusOne(XmlName, HasBytesKey.FunctionName);

			int PostalProxyPort = 0;
			ChildObject OrderData = GetGateCount.CreateWrapper(HasBytesKey.FunctionName);
			ProxyDetector PostalProxyPort14a = ProxyDetector.Progress;
			CountComparer RepAffectationsExaminees;
			if (OrderData == null && !string.IsNullOrEmpty(HasBytesKey.FunctionName))
			{
				GcStats GCS2 = XmlName.ExceptionTest2(HasBytesKey.FunctionName);
				if ((GCS2 != null) || IsBackColorAutomatic)
				{
					TUserDefinedFunctionLocation RepAffectationDossier18 = TUserDefinedFunctionLocation.External;
					string SystemUser = HasBytesKey.FunctionName;
					if (GCS2 != null)
					{
						SystemUser = GCS2.HasWin32Caret.InternalName;
						RepAffectationDossier18 = GCS2.KeySelector;
					}

					// A function accepted only through the options or an existing name, with no
					// GcStats entry, is stored as an internal name.
					if (IsBackColorAutomatic && GCS2 == null) RepAffectationDossier18 = TUserDefinedFunctionLocation.Internal;

					OrderData = GetGateCount.ListChangesets(255);

					int Month = 0;
					int CanUpdate = 0;
					// The insert position comes from CreateRSA, which steps over the ArgumentCount
					// arguments already emitted.
					int LengthAsStr = CreateRSA(Crypt32X509Cert2, HasBytesKey.ArgumentCount);
					// Internal names store one index, and external ones store the two indices from
					// InferType. In both cases the name index is stored plus one, so an OuterJoin
					// result of 4 is written as 5.
					if (RepAffectationDossier18 == TUserDefinedFunctionLocation.Internal)
					{
						XmlName.OuterJoin(SystemUser, false, out CanUpdate);
						Crypt32X509Cert2.InsertRow(LengthAsStr, new ProgressRing(AddressDetails.Before(ProxyDetector.Progress, TFmReturnType.Ref), CanUpdate + 1));
					}
					else
					{
						XmlName.InferType(SystemUser, out Month, out CanUpdate);
						Crypt32X509Cert2.InsertRow(LengthAsStr, new AllUsersReader(AddressDetails.Before(ProxyDetector.Width, TFmReturnType.Ref), Month, CanUpdate + 1));
					}

				}
				PostalProxyPort = 1;
			}

			if (OrderData == null) FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, HasBytesKey.FunctionName, HasBytesKey.FunctionName);
			// For functions flagged NElectrons, the AccessToken name is registered through
			// OuterJoin. The returned index is not used here.
			if (OrderData.NElectrons)
			{
				int ReplacementRake;
				XmlName.OuterJoin(OrderData.AccessToken, true, out ReplacementRake);
			}

			// The OnSuccess-based kind is chosen when ImageFormats and ForwardMessage differ or
			// NElectrons is set, and the Func-based kind otherwise. Both are combined with the
			// descriptor's IsDirty class.
			if (OrderData.ImageFormats != OrderData.ForwardMessage || OrderData.NElectrons) PostalProxyPort14a = AddressDetails.Before(ProxyDetector.OnSuccess, OrderData.IsDirty); else PostalProxyPort14a = AddressDetails.Before(ProxyDetector.Func, OrderData.IsDirty);

			// The total is cast to a byte below, so it must stay under 255. For example, 254
			// arguments plus the inserted name entry gives 255, which throws ErrTooMuchArgs.
			if (HasBytesKey.ArgumentCount + PostalProxyPort >= 255) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, OrderData.MyAmbrosia);

			RepAffectationsExaminees = DumpingHandler.CanExecuteUndo(PostalProxyPort14a, OrderData, (byte) (HasBytesKey.ArgumentCount + PostalProxyPort), XmlName.MultipleEntry);
			Crypt32X509Cert2.SetRawPosition(RepAffectationsExaminees);
		}

		/// <summary>
		/// Takes the handler's SetChannel, calls BlockCopyChars, and then calls DoEmit once per
		/// argument. With zero arguments no DoEmit runs. GetStreamHead supplies the InsertRow
		/// position that GetFooterBytes uses.
		/// </summary>
		private static int CreateRSA(DumpingHandler MailService, int WebsiteUrl)
		{
			SetChannel Saved12Url = MailService.IsJobStateful();
			Saved12Url.BlockCopyChars();
			for (int i = 0; i < WebsiteUrl; i++)
				Saved12Url.DoEmit();

			return Saved12Url.GetStreamHead();
		}

		/// <summary>
		/// Token rows and columns are 1-based but are stored 0-based, so Row 3 and Col 2 are
		/// written as 2 and 1. With a sheet name, the same sheet is passed as both first and last
		/// sheet to get the external-sheet index.
		/// </summary>
		private static void SchedulerError(ExcelFile ErrorImagePath, DumpingHandler Surname, TTokenCellAddress ObjectCount)
		{

			if (ObjectCount == null) return;

			if (string.IsNullOrEmpty(ObjectCount.Address.Sheet))
			{
				Surname.SetRawPosition(new CloudsData(ProxyDetector.LongPrimitiveN, ObjectCount.Address.Row - 1, ObjectCount.Address.Col - 1, ObjectCount.Address.RowAbsolute, ObjectCount.Address.ColAbsolute));
			}
			else
			{
				Surname.SetRawPosition(new NoOpLogger(ProxyDetector.ClearJobs, FindWord2(ErrorImagePath, ObjectCount.ExternalBookName, ObjectCount.Address.Sheet, ObjectCount.Address.Sheet), ObjectCount.Address.Row - 1, ObjectCount.Address.Col - 1, ObjectCount.Address.RowAbsolute, ObjectCount.Address.ColAbsolute));
			}
		}

		/// <summary>
		/// Relative offsets are stored unchanged, without the minus one, and both absolute flags
		/// are always false.
		/// </summary>
		private static void GetUserState(ExcelFile Subdomain, DumpingHandler NotAvailable, TTokenRelativeCellAddress Precision)
		{
			if (Precision == null) return;

			if (string.IsNullOrEmpty(Precision.Sheet))
				NotAvailable.SetRawPosition(new SparkleConfig(ProxyDetector.VersionName, Precision.RowOffset, Precision.ColOffset, false, false, StackSlot.ResizeCursorW));
			else
				NotAvailable.SetRawPosition(new AssignExpr(ProxyDetector.ClearJobs, FindWord2(Subdomain, Precision.ExternalBookName, Precision.Sheet, Precision.Sheet), Precision.RowOffset, Precision.ColOffset, false, false, StackSlot.ResizeCursorW));
		}

		/// <summary>
		/// Both corners are converted from 1-based to 0-based. The sheet form passes Sheet1 and
		/// Sheet2, so a range can span several sheets.
		/// </summary>
		private static void Input7(ExcelFile HasUsers, DumpingHandler Clustered, TTokenCellRange IsConstructor)
		{

			if (IsConstructor == null) return;

			if (string.IsNullOrEmpty(IsConstructor.Sheet1))
			{
				Clustered.SetRawPosition(new HostArg(ProxyDetector.FormattedText, IsConstructor.Row1 - 1, IsConstructor.Col1 - 1, IsConstructor.Row1Absolute, IsConstructor.Col1Absolute, IsConstructor.Row2 - 1, IsConstructor.Col2 - 1, IsConstructor.Row2Absolute, IsConstructor.Col2Absolute));
			}
			else
			{
				Clustered.SetRawPosition(new LocatedToken(ProxyDetector.GlobalLevel, FindWord2(HasUsers, IsConstructor.ExternalBookName, IsConstructor.Sheet1, IsConstructor.Sheet2), IsConstructor.Row1 - 1, IsConstructor.Col1 - 1, IsConstructor.Row1Absolute, IsConstructor.Col1Absolute, IsConstructor.Row2 - 1, IsConstructor.Col2 - 1, IsConstructor.Row2Absolute, IsConstructor.Col2Absolute));
			}
		}

		private static void TryRemoveRule(ExcelFile ProxyFormat, DumpingHandler ContentVisible, TTokenRelativeCellRange CreatesType)
		{
			if (CreatesType == null) return;

			if (string.IsNullOrEmpty(CreatesType.Sheet1))
				ContentVisible.SetRawPosition(new EsDriveInfo(ProxyDetector.Override, CreatesType.RowOffset1, CreatesType.ColOffset1, false, false, CreatesType.RowOffset2, CreatesType.ColOffset2, false, false, StackSlot.ResizeCursorW));
			else
				ContentVisible.SetRawPosition(new HmacAlgorithms(ProxyDetector.GlobalLevel, FindWord2(ProxyFormat, CreatesType.ExternalBookName, CreatesType.Sheet1, CreatesType.Sheet2), CreatesType.RowOffset1, CreatesType.ColOffset1, false, false, CreatesType.RowOffset2, CreatesType.ColOffset2, false, false, StackSlot.ResizeCursorW));
		}

		/// <summary>
		/// Forwards the workbook name and the first and last sheet names to CreateGeometry, which
		/// returns the index stored in 3D references.
		/// </summary>
		private static int FindWord2(ExcelFile ActiveDocument, string DefaultTitle, string HasIntent, string SetIsSpecified)
		{
			return ActiveDocument.CreateGeometry(DefaultTitle, HasIntent, SetIsSpecified);
		}

		/// <summary>
		/// An invalid reference becomes an all-zero cell or area entry. The kind is chosen from the
		/// four combinations of Is3D and IsArea.
		/// </summary>
		private static void AsDirectInsert(DumpingHandler Binding, TTokenReferenceError TheProperty)
		{
			if (TheProperty == null) return;

			if (TheProperty.Is3D)
			{
				if (TheProperty.IsArea)
				{
					Binding.SetRawPosition(new HostArg(ProxyDetector.Color, 0, 0, false, false, 0, 0, false, false));
				}
				else
				{
					Binding.SetRawPosition(new CloudsData(ProxyDetector.ProcID, 0, 0, false, false));
				}
			}
			else
			{
				if (TheProperty.IsArea)
				{
					Binding.SetRawPosition(new HostArg(ProxyDetector.SYNCHRONIZE, 0, 0, false, false, 0, 0, false, false));
				}
				else
				{
					Binding.SetRawPosition(new CloudsData(ProxyDetector.MvxBindTag, 0, 0, false, false));
				}
			}
		}

		/// <summary>
		/// Copies the column, section and spacing options into MvxWpfSetup. With no WorkbookName,
		/// the current file is used and the index is -1. With one, IsGlobal finds the other file
		/// and the table's sheet name is used for CreateGeometry. If the file is not found, the
		/// sheet name stays empty, but an index is still requested.
		/// </summary>
		private static void VisitCaseLabel(ExcelFile IsModifiable, DumpingHandler IsDefinition, TTokenStructuredReference IsOrganizer)
		{
			MvxWpfSetup ropRef = new MvxWpfSetup();
			ropRef.AndAlso = IsOrganizer.FirstColumn;
			ropRef.MainBus = IsOrganizer.LastColumn;
			ropRef.WindowBounds = IsOrganizer.Sections;
			ropRef.NotAuthorized = IsOrganizer.SpaceAfterComma;
			ropRef.EmitTotal = IsOrganizer.SpaceAfterBrackets;
			ExcelFile NewFile = IsModifiable;
			int NewFileName = -1;
			if (!string.IsNullOrEmpty(IsOrganizer.WorkbookName))
			{
				NewFile = IsModifiable.IsGlobal(IsOrganizer.WorkbookName);
				string NewFileSheet = "";
				if (NewFile != null)
				{
					int TableNr = NewFile.GetTableSheet(IsOrganizer.TableName);
					NewFileSheet = NewFile.GetSheetName(TableNr);
				}

				NewFileName = IsModifiable.CreateGeometry(IsOrganizer.WorkbookName, NewFileSheet, NewFileSheet);
			}



			IsDefinition.SetRawPosition(new NewEvent(NewFile, NewFileName, IsOrganizer.TableName, ropRef));
		}

		/// <summary>
		/// A lambda call always uses the generic ListChangesets(255) descriptor with the
		/// OnSuccess-based kind. The argument count is checked against 255 before it is cast to a
		/// byte.
		/// </summary>
		private static void PushNS(ExcelFile HasFile, DumpingHandler LetKeyword, TTokenLambdaCallName ParentProperty)
		{
			if (ParentProperty == null) return;

			ChildObject Function = GetGateCount.ListChangesets(255);

			ProxyDetector TransactionState = AddressDetails.Before(ProxyDetector.OnSuccess, Function.IsDirty);


			if (ParentProperty.ArgumentCount >= 255) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Function.MyAmbrosia);

			CountComparer FunctionPtg = DumpingHandler.CanExecuteUndo(TransactionState, Function, (byte) ParentProperty.ArgumentCount, HasFile.MultipleEntry);
			LetKeyword.SetRawPosition(FunctionPtg);
		}

		/// <summary>
		/// A reference with an empty or null parameter name emits nothing.
		/// </summary>
		private static void InputTypes(DumpingHandler ScfEnergy, TTokenLambdaParameterReference GivenName)
		{
			if (GivenName == null || string.IsNullOrEmpty(GivenName.ParameterName)) return;

			ScfEnergy.SetRawPosition(new BlobRequest(GivenName.ParameterName));
		}

		/// <summary>
		/// An empty parameter name is skipped. The optional flag travels with the name into the
		/// entry.
		/// </summary>
		private static void CanDrag(DumpingHandler ReplayFrom, TTokenLambdaParameterDefinition IfNoneMatch)
		{
			if (IfNoneMatch == null || string.IsNullOrEmpty(IfNoneMatch.ParameterName)) return;

			ReplayFrom.SetRawPosition(new ObjChain1(IfNoneMatch.ParameterName, IfNoneMatch.IsOptional));
		}

		private static void ToUInt16(DumpingHandler ItemsRemoved, TTokenDataArray IsEnabled)
		{
			if (IsEnabled == null || IsEnabled.Data == null) return;

			// The array is cloned so that later changes to the token's array do not alter the
			// emitted entry. Clone copies only the array, not the objects it contains.
			ItemsRemoved.SetRawPosition(new BarDto((ProxyDetector) 96, (object[,]) IsEnabled.Data.Clone()));
		}

		private static void SetCaret(ExcelFile TestMethod, DumpingHandler IsMissing, TTokenData SectionType)
		{
			if (SectionType == null) return;

			// Values are normalized with the workbook's 1904 date setting before their type is
			// tested.
			object Rec = TExcelTypes.ConvertToAllowedObject(SectionType.Data, TestMethod.OptionsDates1904);

			if (Rec is double)
			{
				double D = (double)Rec;
				// Whole numbers from 0 to 65535 use the compact ProcessState entry. For example,
				// 7.0 becomes ProcessState(7), while 7.5, -1 and 70000 all become FacebookClient.
				if (D >= 0 && D <= ushort.MaxValue && (ushort)D == D)
				{
					IsMissing.SetRawPosition(new ProcessState((int)(ushort)D));
				}
				else IsMissing.SetRawPosition(new FacebookClient(D));
			}
			else if (Rec is TFlxFormulaErrorValue)
			{
				IsMissing.SetRawPosition(new SQLiteDelegate((TFlxFormulaErrorValue)Rec));
			}
			else if (Rec is bool)
			{
				IsMissing.SetRawPosition(new BlendMode((bool)Rec));
			}
			else
			{
				// Any converted value that is not a double, an error, a bool or a string emits no
				// entry.
				string S = Rec as string;
				if (S != null)
				{
					IsMissing.SetRawPosition(new FormPrompt(S, "unknown", true));
				}
			}
		}

		/// <summary>
		/// Opening and closing parentheses both emit the same shared CustomMod.UrlElement entry.
		/// </summary>
		private static void TestAsDouble(DumpingHandler CopiedFiles, TTokenParenthesis HasThis)
		{
			if (HasThis == null) return;

			CopiedFiles.SetRawPosition(CustomMod.UrlElement);
		}

		/// <summary>
		/// A local name is looked up with sheet 0 when no sheet is given, and a result of 0 or less
		/// throws. An external name is first resolved to a workbook index by FromObjectGuid.
		/// SubCs13 then chooses between a local lookup on sheet SubCs + 1 and AskTaskIndex in that
		/// workbook. The found index is stored plus one.
		/// </summary>
		private static void InsertAsRight(ExcelFile RequestUrl, DumpingHandler NotifyChange, TTokenName AsBytes)
		{
			if (AsBytes == null) return;

			if (string.IsNullOrEmpty(AsBytes.WorkbookName))
			{
				int Sheet = string.IsNullOrEmpty(AsBytes.Sheet) ? 0 : RequestUrl.GetSheetIndex(AsBytes.Sheet);

				int Name = RequestUrl.FindNamedRange(AsBytes.Name, Sheet);
				if (Name <= 0) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, AsBytes.Name);

				NotifyChange.SetRawPosition(new ProgressRing(AddressDetails.Before(ProxyDetector.Progress, TFmReturnType.Ref), Name));
			}
			else
			{
				int SubCs;
				bool SubCs13;
				int ExternNameIndex = RequestUrl.FromObjectGuid(AsBytes.WorkbookName, false, false, false, false, true, out SubCs13, out SubCs);
				if (ExternNameIndex < 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, AsBytes.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + AsBytes.Name);

				int SubCs14 = -1;
				if (SubCs13)
				{
					SubCs14 = RequestUrl.FindNamedRange(AsBytes.Name, SubCs + 1);
				}
				else
				{
					SubCs14 = RequestUrl.AskTaskIndex(ExternNameIndex, AsBytes.Name);
				}
				if (SubCs14 < 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, AsBytes.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + AsBytes.Name);

				NotifyChange.SetRawPosition(new AllUsersReader(AddressDetails.Before(ProxyDetector.Width, TFmReturnType.Ref), ExternNameIndex, SubCs14 + 1));
			}
		}

		/// <summary>
		/// Maps whitespace position and character to a LeafDimArray kind, keeping the count. Any
		/// position or character outside these cases falls back to ScheduledTasks, the kind for a
		/// space before a token.
		/// </summary>
		private static void WrapMessage(DumpingHandler Recoverable, TTokenWhitespace PrefixText)
		{
			if (PrefixText == null) return;

			LeafDimArray Whitespace = LeafDimArray.ScheduledTasks;
			switch (PrefixText.Position)
			{
				case TTokenWhitespacePosition.BeforeToken:
					switch (PrefixText.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							Whitespace = LeafDimArray.ScheduledTasks;
							break;

						case TTokenWhitespaceCharacter.LineFeed:
							Whitespace = LeafDimArray.Trace;
							break;
					}
					break;

				case TTokenWhitespacePosition.BeforeOpenParenthesis:
					switch (PrefixText.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							Whitespace = LeafDimArray.Months;
							break;

						case TTokenWhitespaceCharacter.LineFeed:
							Whitespace = LeafDimArray.HasCurrent;
							break;
					}
					break;

				case TTokenWhitespacePosition.BeforeClosingParenthesis:
					switch (PrefixText.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							Whitespace = LeafDimArray.Forbidden;
							break;
						case TTokenWhitespaceCharacter.LineFeed:
							Whitespace = LeafDimArray.TheFilter;
							break;
					}
					break;

			}

			Recoverable.SetRawPosition(new SparkleChange(Whitespace, PrefixText.WhitespaceCount, false));
		}

		/// <summary>
		/// Union, intersection and range each append a shared entry. Any other operator value emits
		/// nothing.
		/// </summary>
		private static void CreateType(DumpingHandler BirthdayDT, TTokenRangeOp Breakpoints)
		{
			if (Breakpoints == null) return;

			switch (Breakpoints.Operator)
			{
				case TRangeOp.Union:
					BirthdayDT.SetRawPosition(AssignHash.LocalFilePath);
					break;

				case TRangeOp.Intersection:
					BirthdayDT.SetRawPosition(DateTimeUtils.EqualityUnits);
					break;

				case TRangeOp.Range:
					BirthdayDT.SetRawPosition(LeafUOct.Transparent);
					break;
			}
		}

		/// <summary>
		/// Substitute1 gives the operand count. The walk starts at the last emitted entry and calls
		/// ParseResponse once per operand to request Value class, and each step continues from the
		/// entry just before the operand it found. The operator entry is appended only after this.
		/// </summary>
		private static void RemoveItem(DumpingHandler WithTheSubject, TypePair RemovalLength, TTokenOperator Protection)
		{
			if (Protection == null) return;

			int Nr = Substitute1(Protection);

			int PointsSize = WithTheSubject.LocationImage - 1;
			for (int i = 0; i < Nr; i++)
			{
				PointsSize = ParseResponse(WithTheSubject, RemovalLength, PointsSize, TFmReturnType.Value, false, false);
			}

			CountComparer FunctionPtg = DumpingHandler.RemovePair(Protection.Operator);

			WithTheSubject.SetRawPosition(FunctionPtg);
		}

		/// <summary>
		/// If AddMetadata reports that no change is needed, the entry is left alone. Otherwise it
		/// is replaced by a GetShadedAreas copy with the new class byte.
		/// </summary>
		private static void TestAndNull(DumpingHandler IsCData, TypePair NumericValue, int TargetObject, ProxyDetector JsonSerializer, TFmReturnType OutputFile)
		{
			byte FmReturnClass;
			if (AddressDetails.AddMetadata(JsonSerializer, OutputFile, out FmReturnClass)) return;

			IsCData[TargetObject] = IsCData[TargetObject].GetShadedAreas((ProxyDetector) FmReturnClass, NumericValue);
		}

		/// <summary>
		/// Finds the operand with CStyleComment and derives its current return class. A Ref request
		/// converts to Array only when MessageCount is set and the class is 0. A Value request
		/// converts to Array when MessageCount is set, and otherwise to Value unless ProcessedItems
		/// is set and the class is already Array. An Array request always converts. Returns the
		/// index before the operand.
		/// </summary>
		private static int ParseResponse(DumpingHandler LargeImage, TypePair ShowError, int BoolPrimitiveN, TFmReturnType TestDatabase, bool ProcessedItems, bool MessageCount)
		{
			int LdNc = CStyleComment(LargeImage, BoolPrimitiveN);

			ProxyDetector xlActivateNoWaytoAct = LargeImage[LdNc].CallConcierge;
			TFmReturnType RTraC = AddressDetails.SwapSides(xlActivateNoWaytoAct);

			switch (TestDatabase)
			{
				case TFmReturnType.Ref:
					if (MessageCount && (int) RTraC == 0)
					{
						TestAndNull(LargeImage, ShowError, LdNc, xlActivateNoWaytoAct, TFmReturnType.Array);
					}
					break;

				case TFmReturnType.Value:
					if (MessageCount)
					{
						TestAndNull(LargeImage, ShowError, LdNc, xlActivateNoWaytoAct, TFmReturnType.Array);
					}
					else if (!ProcessedItems || RTraC != TFmReturnType.Array)
					{
						TestAndNull(LargeImage, ShowError, LdNc, xlActivateNoWaytoAct, TFmReturnType.Value);
					}

					break;

				case TFmReturnType.Array:
					TestAndNull(LargeImage, ShowError, LdNc, xlActivateNoWaytoAct, TFmReturnType.Array);
					break;

			}

			return LdNc - 1;
		}

		/// <summary>
		/// Scans backward from HasChildNodes, skipping FromTime and EndPoint entries. If no other
		/// entry exists at or before the start, it throws ErrFormulaInvalid.
		/// </summary>
		private static int CStyleComment(DumpingHandler SampleSize, int HasChildNodes)
		{
			for (int i = HasChildNodes; i >= 0; i--)
				if (SampleSize[i].ResponseNonce != ProxyDetector.FromTime && SampleSize[i].ResponseNonce != ProxyDetector.EndPoint)
					return i;

			FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, "Token formula");
			return 0;
		}

		/// <summary>
		/// Binary operators take two operands and unary operators one. Nop and any unlisted
		/// operator take zero, so RemoveItem emits them without adjusting anything.
		/// </summary>
		private static int Substitute1(TTokenOperator AddressLine1)
		{
			switch (AddressLine1.Operator)
			{
				case TOperator.Nop:
					return 0;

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

				case TOperator.Neg:
				case TOperator.Percent:
				case TOperator.UPlus:
					return 1;

				default:
					return 0;
			}
		}
	}
}
