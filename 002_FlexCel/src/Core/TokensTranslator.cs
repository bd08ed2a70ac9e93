/*
 * Turns a parsed formula token list into a ChangePassword result. It walks tokenList once, in
 * order, and switches on each token's type to a helper that builds one entry and passes it to a
 * shared Int16Enum pool. At the end, ReadStringAt reads the result from that pool. Cell and range
 * helpers turn one-based rows and columns into zero-based ones, and resolve sheet-qualified
 * references through xls.OutputTypes. The operator and user-function helpers look back over
 * entries already in the pool, so operands must come before their operator or function in
 * tokenList. The file also declares three small holder types: TypeSpec, ColorRule and
 * FrameProcSym.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	#region Translation Classes
	internal static class UInt64Enum
	{
		/// <summary>
		/// xls must not be null, because IsInValidState is read before any token; that state is
		/// read once and shared by every operator conversion. Each helper receives the token
		/// through an `as` cast and returns when the cast gives null, so a token whose class does
		/// not match its TokenType adds nothing. Unsupported tokens, and types with no case here,
		/// are skipped silently.
		/// </summary>
		public static ChangePassword GetIndexes(ExcelFile xls, TTokenList tokenList)
		{
			TextMap formulaState = xls.IsInValidState;
			Int16Enum result = new Int16Enum();

			foreach(TToken t in tokenList)
			{
				switch(t.TokenType)
				{
					case TTokenType.CellAddress:
						AddCellAddress(xls, result, t as TTokenCellAddress);
						break;
					case TTokenType.RelativeCellAddress:
						AddRelativeCellAddress(xls, result, t as TTokenRelativeCellAddress);
						break;
					case TTokenType.CellRange:
						AddCellRange(xls, result, t as TTokenCellRange);
						break;
					case TTokenType.RelativeCellRange:
						AddRelativeCellRange(xls, result, t as TTokenRelativeCellRange);
						break;
					case TTokenType.FunctionToken:
						AddFunction(xls, result, t as TTokenFunction);
						break;
					case TTokenType.OperatorToken:
						AddOperator(result, formulaState, t as TTokenOperator);
						break;
					case TTokenType.RangeOp:
						AddRangeOp(result, t as TTokenRangeOp);
						break;
					case TTokenType.Whitespace:
						AddWhitespace(result, t as TTokenWhitespace);
						break;
					case TTokenType.Parenthesis:
						AddParenthesis(result, t as TTokenParenthesis);
						break;
					case TTokenType.Name:
						AddName(xls, result, t as TTokenName);
						break;
					case TTokenType.Data:
						AddData(xls, result, t as TTokenData);
						break;
					case TTokenType.DataArray:
						AddDataArray(result, t as TTokenDataArray);
						break;
					case TTokenType.MissingArgument:
						// Unlike the other cases, the missing-argument entry is the shared
						// DataBuilder.PARAMS value, and no helper is called.
						if (t is TTokenMissingArgument)
							result.LoadDefault(DataBuilder.PARAMS);
						break;
					case TTokenType.ReferenceError:
						AddReferenceError(result, t as TTokenReferenceError);
						break;
					case TTokenType.StructuredReference:
						AddStructuredReference(xls, result, t as TTokenStructuredReference);
						break;
					case TTokenType.LambdaCallName:
						AddLambdaCall(xls, result, t as TTokenLambdaCallName);
						break;
					case TTokenType.LambdaParameterReference:
						AddLambdaParameterReference(result, t as TTokenLambdaParameterReference);
						break;
					case TTokenType.LambdaParameterDefinition:
						AddLambdaParameterDefinition(result, t as TTokenLambdaParameterDefinition);
						break;
					case TTokenType.Unsupported:
						break;
				}
			}
			return result.ReadStringAt();
		}

		/// <summary>
		/// Looks the name up first in the active sheet's scope and then at index 0, the same index
		/// AddName uses for names with no sheet. With a null workbook it reports false instead of
		/// throwing.
		/// </summary>
		private static bool IsNamedRange(ExcelFile xls, string nameOrCellAddress)
		{
			if (xls == null) return false;

			return xls.FindNamedRange(nameOrCellAddress, xls.ActiveSheet) >= 0
				|| xls.FindNamedRange(nameOrCellAddress, 0) >= 0;
		}

		private static void AddCellAddress(ExcelFile xls, Int16Enum pool, TTokenCellAddress cellAddress)
		{
			if (cellAddress == null) return;

			// Without a sheet, the reference stays local; rows and columns drop by one, so A1 (row
			// 1, col 1) is stored as 0, 0 with its absolute flags kept.
			if (string.IsNullOrEmpty(cellAddress.Address.Sheet))
				pool.LoadDefault(checked(new RootAuto(OAuthProvider.RootNode, cellAddress.Address.Row - 1, cellAddress.Address.Col - 1, cellAddress.Address.RowAbsolute, cellAddress.Address.ColAbsolute)));
			else
				pool.LoadDefault(checked(new ConfigGraph(OAuthProvider.ScriptPacks, GetExternSheet(xls, cellAddress.ExternalBookName, cellAddress.Address.Sheet, cellAddress.Address.Sheet), cellAddress.Address.Row - 1, cellAddress.Address.Col - 1, cellAddress.Address.RowAbsolute, cellAddress.Address.ColAbsolute)));
		}

		private static void AddRelativeCellAddress(ExcelFile xls, Int16Enum pool, TTokenRelativeCellAddress cellAddress)
		{
			if (cellAddress == null) return;

			// Relative addresses keep their row and column offsets unchanged (no minus one), both
			// absolute flags are false, and every entry carries ExitDelegate.RelationalMask.
			if (string.IsNullOrEmpty(cellAddress.Sheet))
				pool.LoadDefault(new MongoMaxKey(OAuthProvider.HandledEof, cellAddress.RowOffset, cellAddress.ColOffset, false, false, ExitDelegate.RelationalMask));
			else
				pool.LoadDefault(new OpenIdProvider(OAuthProvider.ScriptPacks, GetExternSheet(xls, cellAddress.ExternalBookName, cellAddress.Sheet, cellAddress.Sheet), cellAddress.RowOffset, cellAddress.ColOffset, false, false, ExitDelegate.RelationalMask));
		}

		private static void AddCellRange(ExcelFile xls, Int16Enum pool, TTokenCellRange cellAddress)
		{
			if (cellAddress == null) return;

			// Only Sheet1 decides whether the range is local; when it is set, Sheet1 and Sheet2
			// together choose the index. For example, A1:B3 becomes rows 0 to 2 and columns 0 to
			// 1.
			if (string.IsNullOrEmpty(cellAddress.Sheet1))
				pool.LoadDefault(checked(new NoopConsumer(OAuthProvider.Target, cellAddress.Row1 - 1, cellAddress.Col1 - 1, cellAddress.Row1Absolute, cellAddress.Col1Absolute, cellAddress.Row2 - 1, cellAddress.Col2 - 1, cellAddress.Row2Absolute, cellAddress.Col2Absolute)));
			else
				pool.LoadDefault(checked(new SessionState(OAuthProvider.Paused, GetExternSheet(xls, cellAddress.ExternalBookName, cellAddress.Sheet1, cellAddress.Sheet2), cellAddress.Row1 - 1, cellAddress.Col1 - 1, cellAddress.Row1Absolute, cellAddress.Col1Absolute, cellAddress.Row2 - 1, cellAddress.Col2 - 1, cellAddress.Row2Absolute, cellAddress.Col2Absolute)));
		}

		private static void AddRelativeCellRange(ExcelFile xls, Int16Enum pool, TTokenRelativeCellRange cellAddress)
		{
			if (cellAddress == null) return;

			if (string.IsNullOrEmpty(cellAddress.Sheet1))
				pool.LoadDefault(new MongoUser(OAuthProvider.TcpEnvelope, cellAddress.RowOffset1, cellAddress.ColOffset1, false, false, cellAddress.RowOffset2, cellAddress.ColOffset2, false, false, ExitDelegate.RelationalMask));
			else
				pool.LoadDefault(new TypeAndMethods(OAuthProvider.Paused, GetExternSheet(xls, cellAddress.ExternalBookName, cellAddress.Sheet1, cellAddress.Sheet2), cellAddress.RowOffset1, cellAddress.ColOffset1, false, false, cellAddress.RowOffset2, cellAddress.ColOffset2, false, false, ExitDelegate.RelationalMask));
		}

		/// <summary>
		/// Kept as a single place where the external book name and the two sheet names become one
		/// index through OutputTypes.
		/// </summary>
		private static int GetExternSheet(ExcelFile xls, string book, string sheet1, string sheet2)
		{
			return xls.OutputTypes(book, sheet1, sheet2);
		}

		private static void AddReferenceError(Int16Enum pool, TTokenReferenceError cellAddress)
		{
			if (cellAddress == null) return;

			// Every reference error is stored with all coordinates zero. Is3D and IsArea only
			// choose among four OAuthProvider codes and between the single-cell (RootAuto) and
			// area (NoopConsumer) shapes.
			if (cellAddress.Is3D)
			{
				if (cellAddress.IsArea) //3DArea
                {
					pool.LoadDefault(new NoopConsumer(OAuthProvider.Committed, 0, 0, false, false, 0, 0, false, false));
					return;
				}
                else //3DRef
                {
					pool.LoadDefault(new RootAuto(OAuthProvider.SegmentLength, 0, 0, false, false));
					return;
                }
			}
			else
			{
				if (cellAddress.IsArea) //area
				{
					pool.LoadDefault(new NoopConsumer(OAuthProvider.DefaultSource, 0, 0, false, false, 0, 0, false, false));
					return;
				}
				{    //Just ordinary refs
					pool.LoadDefault(new RootAuto(OAuthProvider.JobtypeField, 0, 0, false, false));
					return;
				}
			}
		}

		/// <summary>
		/// structuredReference is read without a null check, so this helper needs a real
		/// TTokenStructuredReference.
		/// </summary>
		private static void AddStructuredReference(ExcelFile xls, Int16Enum pool, TTokenStructuredReference structuredReference)
		{
			ModulusRing scStructuredReference = new ModulusRing();
			scStructuredReference.ComImport = structuredReference.FirstColumn;
			scStructuredReference.KeyMap = structuredReference.LastColumn;

			scStructuredReference.StringEqual = structuredReference.Sections;
			scStructuredReference.AssetLinks = structuredReference.SpaceAfterComma;
			scStructuredReference.FalseBlock = structuredReference.SpaceAfterBrackets;

			ExcelFile detectedBook = xls;
			// When no workbook name is given, detectedBook stays xls and the index stays -1.
			// Otherwise the index comes from OutputTypes, using the sheet that holds the table in
			// the named book when that book is found.
			int detectedBookIx = -1; 
			if (!string.IsNullOrEmpty(structuredReference.WorkbookName))
			{
				detectedBook = xls.NonJsonPartial(structuredReference.WorkbookName);
				string sheetName = "";
				if (detectedBook != null)
				{
					int sheetIndex = detectedBook.GetTableSheet(structuredReference.TableName);
					sheetName = detectedBook.GetSheetName(sheetIndex);
				}
				detectedBookIx = xls.OutputTypes(structuredReference.WorkbookName, sheetName, sheetName);
			}

			pool.LoadDefault(new ColdObservable(detectedBook, detectedBookIx, structuredReference.TableName, scStructuredReference));
		}

		/// <summary>
		/// Uses function spec 255, the same spec AddFunction uses for user-defined calls. The code
		/// is built from that spec's NavPage2 under NotADateTime.
		/// </summary>
		private static void AddLambdaCall(ExcelFile xls, Int16Enum pool, TTokenLambdaCallName lambdaCallName)
		{
			if (lambdaCallName == null) return;

			TFunctionSpec info = FunctionSpecTable.GetById(255);

			OAuthProvider opCode = ScenarioBase.AddGlobalValue(OAuthProvider.NotADateTime, info.NavPage2);

			// Only 254 arguments or fewer get through, so the checked byte cast below cannot
			// overflow; for example, 3 arguments become byte 3.
			if (lambdaCallName.ArgumentCount >= 255)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, new object[] { info.FillShape });

			NotFound len = Int16Enum.GetMode(opCode, info, checked((byte)lambdaCallName.ArgumentCount), xls.IsInValidState);

			pool.LoadDefault(len);
		}

		private static void AddLambdaParameterReference(Int16Enum pool, TTokenLambdaParameterReference lambdaParamRef)
		{
			if (lambdaParamRef == null || string.IsNullOrEmpty(lambdaParamRef.ParameterName)) return;

			// Tokens with an empty parameter name are ignored instead of raising an error; the
			// same holds for parameter definitions below.
			pool.LoadDefault(new NativeType(lambdaParamRef.ParameterName));
		}

		private static void AddLambdaParameterDefinition(Int16Enum pool, TTokenLambdaParameterDefinition lambdaParameterDefinition)
		{
			if (lambdaParameterDefinition == null || string.IsNullOrEmpty(lambdaParameterDefinition.ParameterName)) return;

			pool.LoadDefault(new MongoQueryable(lambdaParameterDefinition.ParameterName, lambdaParameterDefinition.IsOptional));
		}


		private static void AddDataArray(Int16Enum pool, TTokenDataArray arr)
		{
			if (arr == null || arr.Data == null) return;
			// The array is cloned, so later changes to the token's own array do not reach the pool
			// entry; Array.Clone makes a shallow copy.
			pool.LoadDefault(new MockLambda((OAuthProvider)96, (object[,])arr.Data.Clone()));
		}

		private static void AddData(ExcelFile xls, Int16Enum pool, TTokenData ttd)
		{
			if (ttd == null) return;
			// The value is first turned into one of the allowed formula types, with the workbook's
			// 1904 date setting applied. Only double, error, bool and string results produce an
			// entry; any other type adds nothing.
			object result = TExcelTypes.ConvertToAllowedObject(ttd.Data, xls.OptionsDates1904);
			if (result is double)
			{
				double result1 = (double)result;
				// Whole numbers from 0 to 65535 use the compact MethodEntry form, and everything
				// else uses TArithmeticToken. For example, 42.0 gives MethodEntry(42), while 42.5
				// casts to 42, fails the equality test and gives TArithmeticToken(42.5). The range
				// test comes before the cast, so the checked cast never overflows.
				if (result1 >= 0 && result1 <= 65535 && checked((ushort)result1) == result1)
					pool.LoadDefault(new MethodEntry((int)checked((ushort)result1)));
				else
					pool.LoadDefault(new TArithmeticToken(result1));
				return;
			}
			else if (result is TFlxFormulaErrorValue)
			{
				pool.LoadDefault(new ConsoleSpinner((TFlxFormulaErrorValue)result));
				return;	
			}
			else if (result is bool)
			{
				pool.LoadDefault(new StringSeq((bool)result));
				return;
			}
			
			string s = result as string;
			if (s != null )
			{
				pool.LoadDefault(new ProxyMode(s, "unknown", true));
				return;
			}
		}

		private static void AddParenthesis(Int16Enum pool, TTokenParenthesis parenthesis)
		{
			if (parenthesis == null) return;

			// Every parenthesis token adds the same shared entry, InputTypeModel.Admins.
			pool.LoadDefault(InputTypeModel.Admins);
		}

		private static void AddName(ExcelFile xls, Int16Enum pool, TTokenName name)
		{
			if (name == null) return;

			// For a name in this workbook, the scope is index 0 when no sheet is given, or else
			// that sheet's index. An index of zero or below raises ErrCantFindNamedRange.
			if (string.IsNullOrEmpty(name.WorkbookName))
			{
				int sheetIndex = string.IsNullOrEmpty(name.Sheet) ? 0 : xls.GetSheetIndex(name.Sheet);
				int nameIndex = xls.FindNamedRange(name.Name, sheetIndex);
				if (nameIndex <= 0)
					FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, new object[] { name.Name });

				pool.LoadDefault(new NLogger(ScenarioBase.AddGlobalValue(OAuthProvider.Divide, TFmReturnType.Ref), nameIndex));
				return;
			}

			int externSheet;
			bool isLocal;
			// For a name qualified with a workbook, TrimLeft gives the book index and, through
			// isLocal and externSheet, tells whether to search a sheet scope here or the external
			// book's names.
			int bookIx = xls.TrimLeft(name.WorkbookName, false, false, false, false, true, out isLocal, out externSheet);
			if (bookIx < 0)
				FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, new object[] { name.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + name.Name });

			int nameIx = -1;
			if (isLocal)
				nameIx = xls.FindNamedRange(name.Name, checked(externSheet + 1));
			else
				nameIx = xls.ConvertResult(bookIx, name.Name);

			if (nameIx < 0)
				FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, new object[] { name.WorkbookName + TFormulaMessages.TokenString(TFormulaToken.fmExternalRef) + name.Name });

			// The stored name index is one-based (nameIx + 1), matching the Internal branch of
			// AddFunction.
			pool.LoadDefault(new CShellLink(ScenarioBase.AddGlobalValue(OAuthProvider.LabelToCfNode, TFmReturnType.Ref), bookIx, checked(nameIx + 1)));
		}

		private static void AddFunction(ExcelFile xls, Int16Enum pool, TTokenFunction func)
		{
			if (func == null) return;

			// A function name counts as acceptable when the workbook allows unknown functions or
			// when a named range of that name exists.
			bool cellIsValidFunction = xls != null && xls.AllowEnteringUnknownFunctionsAndNames ||
				IsNamedRange(xls, func.FunctionName);

			int ar = 0;
			TFunctionSpec function = FunctionSpecTable.GetByName(func.FunctionName);
			// A name missing from FunctionSpecTable becomes a user-defined call through spec 255.
			// A name reference (internal or external) is placed at the position GetFunctionStart
			// finds, and ar = 1 counts that extra operand in the argument count. Because ar is set
			// even when neither branch runs, an unknown and unaccepted name still reaches the
			// throw below with function still null.
			if (function == null && !string.IsNullOrEmpty(func.FunctionName))
			{
				TextType nameInfo = xls.WarnTest(func.FunctionName);

                if ((nameInfo != null) || cellIsValidFunction)
				{
					TUserDefinedFunctionLocation l = TUserDefinedFunctionLocation.External;
					string name = func.FunctionName;
					if (nameInfo != null)
					{
						name = nameInfo.UndoGroupDepth.InternalName;
						l = nameInfo.FirstChild;
					}

					// When the name is accepted only through the workbook or named-range test, and
					// WarnTest finds nothing, the call is stored as an internal name.
					if (cellIsValidFunction && nameInfo == null)
					{
						l = TUserDefinedFunctionLocation.Internal;
					}

					function = FunctionSpecTable.GetById(255);

					int bookIx=0;
					int nameIx=0;

					int nameIxPlus1 = GetFunctionStart(pool, func.ArgumentCount);

					if (l == TUserDefinedFunctionLocation.Internal)
					{
						xls.CheckType(name, -1, false, out nameIx);
						pool.UpdateIndices(nameIxPlus1, new NLogger(ScenarioBase.AddGlobalValue(OAuthProvider.Divide, TFmReturnType.Ref), checked(nameIx + 1)));
					}
					else
					{
						xls.GenerateETag(name, out bookIx, out nameIx);
						pool.UpdateIndices(nameIxPlus1, new CShellLink(ScenarioBase.AddGlobalValue(OAuthProvider.LabelToCfNode, TFmReturnType.Ref), bookIx, checked(nameIx + 1)));
					}
				}
				ar = 1;
			}

			if (function == null)
				FlxMessages.ThrowException(FlxErr.ErrFunctionNotFound, new object[] { func.FunctionName, func.FunctionName });

			// For specs with TypeReference, CheckType is called with the spec's TotalLength before
			// the code is chosen; the out position is not used.
			if (function.TypeReference)
			{
				int tpos;
				xls.CheckType(function.TotalLength, -1, true, out tpos);
			}

			OAuthProvider funcCode;
			// The NotADateTime code is used when FullNameCache and Denominator differ or when
			// TypeReference is set; otherwise the Func code is used. Both codes come from the
			// spec's NavPage2.
			if (function.FullNameCache != function.Denominator || function.TypeReference)
				funcCode = ScenarioBase.AddGlobalValue(OAuthProvider.NotADateTime, function.NavPage2);
			else
				funcCode = ScenarioBase.AddGlobalValue(OAuthProvider.Func, function.NavPage2);		
		

			// The argument limit counts the inserted name operand, so a user-defined call may have
			// at most 253 written arguments.
			if (checked(func.ArgumentCount + ar) >= 255)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, new object[] { function.FillShape });

			NotFound ptg = Int16Enum.GetMode(funcCode, function, checked((byte)(func.ArgumentCount + ar)), xls.IsInValidState);

			pool.LoadDefault(ptg);
		}

		/// <summary>
		/// Reads the pool through ReadStringAt, calls FindProperty, then calls GetExactType once
		/// per argument. The position GetCredentials returns is where AddFunction places the
		/// function-name reference.
		/// </summary>
		private static int GetFunctionStart(Int16Enum pool, int args)
		{
			ChangePassword str = pool.ReadStringAt();
			str.FindProperty();
			for (int i = 0; i < args; i++)
			{
				str.GetExactType();
			}
			return str.GetCredentials();

		}

		private static void AddWhitespace(Int16Enum pool, TTokenWhitespace space)
		{
			if (space == null) return;

			// Combinations of position and character not listed below keep StringField3, the same
			// value as a plain space before a token.
			LeaseStatus w = LeaseStatus.StringField3;

			switch (space.Position)
			{
				case TTokenWhitespacePosition.BeforeToken:
					switch (space.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							w = LeaseStatus.StringField3;
							break;

						case TTokenWhitespaceCharacter.LineFeed:
							w = LeaseStatus.CanSetText;
							break;
					}
					break;

				case TTokenWhitespacePosition.BeforeOpenParenthesis:
					switch (space.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							w = LeaseStatus.FloatRect;
							break;

						case TTokenWhitespaceCharacter.LineFeed:
							w = LeaseStatus.Access;
							break;
					}
					break;

				case TTokenWhitespacePosition.BeforeClosingParenthesis:
					switch (space.Character)
					{
						case TTokenWhitespaceCharacter.Space:
							w = LeaseStatus.Defines;
							break;

						case TTokenWhitespaceCharacter.LineFeed:
							w = LeaseStatus.InlineArg;
							break;
					}
					break;
			}
			
			// The count of repeated characters is kept, so three spaces become one entry with
			// count 3 and not three entries.
			pool.LoadDefault(new FnMode(w, space.WhitespaceCount, false));
		}

		private static void AddRangeOp(Int16Enum pool, TTokenRangeOp rangeOp)
		{	
			if (rangeOp == null) return;

			// Only union, intersection and range add an entry; any other TRangeOp value adds
			// nothing.
			switch(rangeOp.Operator)
			{
				case TRangeOp.Union:
                    pool.LoadDefault(DockItemStatus.ValidUsername);
					break;
				case TRangeOp.Intersection:
                    pool.LoadDefault(MiniLexer.LastStatement);
					break;
				case TRangeOp.Range:
                    pool.LoadDefault(XmlSerializer.WarningLevel);
					break;
			}

		}


		private static void AddOperator(Int16Enum pool, TextMap formulaState, TTokenOperator op)
		{
			if (op == null) return;

			int tokenArity = GetArity(op);
            // Starts at the last pool index and converts one operand per unit of arity, walking
            // backward. For A1+B1 the pool holds [A1, B1] and bIx2 = 1: the first call converts B1
            // and returns 0, the second converts A1 and returns -1, and only then is the operator
            // entry added.
            int bIx2 = checked(pool.ResponseUri - 1);

            for (int i = 0; i < tokenArity; i++)
            {
                bIx2 = ConvertArgument(pool, formulaState, bIx2, TFmReturnType.Value,  false, false);
            }

            NotFound ptg = Int16Enum.GetLineNumber(op.Operator);
			pool.LoadDefault(ptg);
		}

        private static void SetTokenClass(Int16Enum pool, TextMap formulaState, int index, OAuthProvider op, TFmReturnType newVclass)
        {
            byte aRefType;
            // When WriteHeap reports true, the entry stays as it is; otherwise it is replaced by
            // the result of Test3655Case3 using the new class code.
            if (ScenarioBase.WriteHeap(op, newVclass, out aRefType)) return;

			pool[index] = pool[index].Test3655Case3((OAuthProvider) aRefType, formulaState);
        }

		private static int ConvertArgument(Int16Enum pool, TextMap formulaState, int bix2, TFmReturnType vClass, bool mustBeMapped, bool isInsDel)
		{
			// Skips backward past ignored entries to the real operand, then sets its class from
			// vClass, isInsDel and mustBeMapped. The returned index is one below that operand, so
			// the next call looks at the operand before it.
			int bix = FindPreviousToken(pool, bix2);
			OAuthProvider aOp = pool[bix].ValuePlusTwo;
			TFmReturnType newVfromArray = ScenarioBase.Update3D(aOp);

			switch (vClass)
			{
				case TFmReturnType.Ref:
					// With a Ref target, only a Ref operand under isInsDel changes, and it becomes
					// Array; every other Ref case is left alone.
					if (isInsDel && newVfromArray == TFmReturnType.Ref)
					{
						SetTokenClass(pool, formulaState, bix, aOp, TFmReturnType.Array);
					}
					break;

				case TFmReturnType.Value:
					if (isInsDel)
					{
						SetTokenClass(pool, formulaState, bix, aOp, TFmReturnType.Array);
					}
					else
						if (!mustBeMapped || newVfromArray != TFmReturnType.Array)
						{
							SetTokenClass(pool, formulaState, bix, aOp, TFmReturnType.Value);
						}
					break;

				case TFmReturnType.Array:
					SetTokenClass(pool, formulaState, bix, aOp, TFmReturnType.Array);
					break;
			}

			return checked(bix - 1);
		}


		private static int FindPreviousToken(Int16Enum pool, int start)
		{
			// Entries whose IsNotId is Reserved2 or FakeDnsIpsEnv are not operands and are
			// skipped. If none is found down to index 0, ErrFormulaInvalid is raised.
			for (int i = start; i >= 0; i = checked(i - 1))
				if (pool[i].IsNotId != OAuthProvider.Reserved2 && pool[i].IsNotId!= OAuthProvider.FakeDnsIpsEnv) return i;

			FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, new object[] { "Token formula" });
			return 0;
		}

		/// <summary>
		/// Nop and any operator not listed give 0, so AddOperator converts no operands for them and
		/// only adds the operator entry.
		/// </summary>
		private static int GetArity(TTokenOperator op)
		{
            switch (op.Operator)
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
	#endregion

    internal struct TypeSpec
    {
        public int UserService;
        public TimeSpanUnits ErrorsField;
        public int QueryString;

        /// <summary>
        /// The constructor stores count, timeSpan and timeout, in that order, as UserService,
        /// ErrorsField and QueryString.
        /// </summary>
        public TypeSpec(int count, TimeSpanUnits timeSpan, int timeout)
        {
            UserService = count;
            ErrorsField = timeSpan;
            QueryString = timeout;
        }
    }

	#region ColorRule
    /// <summary>
    /// A list of THtmlTag items with two extra flags that travel with the list; the class adds no
    /// logic beyond them.
    /// </summary>
    internal sealed class ColorRule : List<THtmlTag>
	{
		internal bool NestedAssembly;
		internal bool Method;

		/// <summary>
		/// Converts this <see cref="ColorRule">ColorRule</see> to an array of <see cref="THtmlTag">THtmlTags</see>
		/// </summary>
		/// <returns></returns>
		internal THtmlTag[] ToStringTest()
		{
			// List.ToArray returns a new array, so changing it does not change this list.
			return ToArray();	
		}
	}
	#endregion

    #region FrameProcSym
    /// <summary>
    /// The two stored ints have fallback values: zero reads as 10 for ActiveDocument and 11 for
    /// CronExpression. For example, new FrameProcSym(0, 5) reads as 10 and 5, and a default
    /// instance reads as 10 and 11.
    /// </summary>
    internal struct FrameProcSym
	{
		public int NoEdit;
		public int ConcatString;

		public FrameProcSym(int x, int y)
		{
			NoEdit = x;
			ConcatString = y;
		}

		public int ActiveDocument
		{
			get {return NoEdit == 0? 10: NoEdit;}
		}

		public int CronExpression
		{
            get { return ConcatString == 0 ? 11 : ConcatString; }
        }
	}
    #endregion
}
