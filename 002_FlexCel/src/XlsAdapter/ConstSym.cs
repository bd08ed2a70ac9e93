/*
 * Turns a byte range of encoded formula data into a list of token objects. SetupProcess stores the
 * flags and cache in fields, then PerformDDR walks the bytes one token at a time. TestAsObjectId
 * switches on each token's kind, reads that token's operands and hands the built object to
 * FlushSamples, which appends it to a NoopEnvelope. Array constants and extra range lists are read
 * from a second cursor that starts at the end of the token bytes. After the walk, Search2 turns
 * stored byte offsets into token indexes using the FieldBinder filled during the walk.
 */
using System;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Converts binary formula data into a list of tokens.
	/// </summary>
	internal class ConstSym
	{
		/// <summary>
		/// Copied from SetupProcess's append argument on each call. It chooses the
		/// TryCompare-decoded token forms in XmlInputIs and TestOneE, and changes the offsets used
		/// by GetArgs.
		/// </summary>
		bool MappedAddr;
		bool FastDeliver;
		
		/// <summary>
		/// Cache passed into SetupProcess. Func and UserAboutMe tokens use it through
		/// ResolveGetter, and IgnoreRequest uses it for the 0x40 attribute case.
		/// </summary>
		private OutputReport Sty;
		/// <summary>
		/// Set only by AsAlpha. While it is null, the StateLoaded, ResponseID, InSingleQuote and
		/// MdPublic tokens always take the sheet-qualified path.
		/// </summary>
		private ActionManager NameLookup;

	
		/// <summary>
		/// Here endchar is a length, because PerformDDR receives startchar + endchar as its end.
		/// The instance fields are reset on each call, so one instance handles one parse at a time.
		/// On success it returns tokenList.IsWhitespace(). On failure in recovery mode it logs a
		/// trace and returns an empty AllQualifier. Otherwise it reports ErrBadFormula with
		/// one-based position and count.
		/// </summary>
		public AllQualifier SetupProcess(ModelObject3 tokens, int position, int tokenCount, byte[] rgce, int startchar, int endchar, bool append, out bool formulaTextChanged, out bool compileConvert, bool needsxfextindex, OutputReport cache)
		{
			formulaTextChanged = false;
			compileConvert = false;


			MappedAddr = append;
			FastDeliver = needsxfextindex;	

			NoopEnvelope tokenList = new NoopEnvelope();
			Sty = cache;

			// formulaTextChanged and compileConvert only become true inside the UserAboutMe
			// handling and Accept.
			if (!PerformDDR(tokenList, tokens, rgce, startchar, startchar + endchar, out formulaTextChanged, out compileConvert))
			{
				if (tokens.BorderFrame.PrimitiveValue.RecoveryMode)
				{
					if (FlexCelTrace.Condition) FlexCelTrace.LineBreak(new TRecoveryInvalidFormulaTokens(ReduceProduct.LastIndexOf(XlsErr.RecoveryInvalidFmla), tokens.BorderFrame.PrimitiveValue.ActiveFileName));
					return new AllQualifier(new FlexCel.Core.HomeAddress[0]);
				}

				ReduceProduct.DoClose(XlsErr.ErrBadFormula, position + 1, tokenCount + 1, 0);
			}
			
			return tokenList.IsWhitespace(); 
		}

		internal AllQualifier IsDynamic(ModelObject3 binary, int position, int tokenCount, byte[] rgce, int startchar, int endchar, bool append, OutputReport cache)
		{
			bool formulaTextChanged, compileConvert;
			return SetupProcess(binary, position, tokenCount, rgce, startchar, endchar, append, out formulaTextChanged, out compileConvert, false, cache);
		}

		/// <summary>
		/// Every token helper in this class appends through this one call, so TestAsDateTime is the
		/// single place where tokens enter the list.
		/// </summary>
		protected static void FlushSamples(NoopEnvelope tList, FlexCel.Core.HomeAddress stateKey)
		{
			tList.TestAsDateTime(stateKey);
		}

		
		protected static void CheckFrozen(NoopEnvelope tList, int location)
		{
			FlushSamples(tList, new TStringConstToken(location));
		}


		protected static void InitLineNode(NoopEnvelope tList, double val)
		{
			FlushSamples(tList, new LazyInit(val));
		}

		protected static void GetFirst(NoopEnvelope tList, string name)
		{
			FlushSamples(tList, new FlexCel.Core.ModelWithGuid(name, null, false));
		}


		protected static void StartComment(NoopEnvelope tList, bool boolVal)
		{
			FlushSamples(tList,  new SassCompiler(boolVal));
		}
		
		protected static void IsNotPartial(NoopEnvelope tList, TFlxFormulaErrorValue val)
		{
			FlushSamples(tList, new ErrorCodes(val));
		}



		protected static void GetDetail(NoopEnvelope tList)
		{
			FlushSamples(tList, BlobProperties.Prepares3);
		}


		/// <summary>
		/// Decodes one packed reference. Bits 0x8000 and 0x4000 of cce become two flags that are
		/// true when the bit is clear, and the low byte becomes the column. For example, cce =
		/// 0x4003 gives column value CurriedLambda(3), first flag true and second flag false.
		/// </summary>
		protected static void ErrorMessage3(NoopEnvelope tList, TCustomTableStyleData fe, int rgcePB, int cce)
		{
			FlushSamples(tList, new PackerEncoding(fe, OptionalNode.GetUsedMethods(rgcePB), OptionalNode.CurriedLambda(cce & 0xff), (cce & 0x8000) == 0, (cce & 0x4000) == 0));
		}

		/// <summary>
		/// Splits a row/column pair into flags and numbers. When a flag bit is set, the raw value
		/// is taken as signed instead of going through OptionalNode. Example: row = 0xFFFF and col
		/// = 0xC005 set both bits, so comparisonStatement = (short)0xFFFF = -1 and comparisonType =
		/// (sbyte)5 = 5. With col = 0x0005, both flags are true and OptionalNode maps the values.
		/// </summary>
		private static void TryCompare(int row, int col, out bool generic, out bool declStatement, out int comparisonStatement, out int comparisonType)
		{
			generic = (col & 0x8000) == 0;
			declStatement = (col & 0x4000) == 0;
			comparisonStatement = generic ? OptionalNode.GetUsedMethods(row) : (short)row;
			comparisonType = declStatement ? OptionalNode.CurriedLambda(col & 0xff) : (sbyte)(col & 0xff);
		}

		/// <summary>
		/// Same operand layout as ErrorMessage3, but decoded through TryCompare. Set bits therefore
		/// give signed raw values instead of OptionalNode results.
		/// </summary>
		protected static void EmptyIndexer(NoopEnvelope tList, TCustomTableStyleData fe, int left, int right)
		{
			bool isClass, isInterface;
			int numParents, arrayValue;
			TryCompare(left, right, out isClass, out isInterface, out numParents, out arrayValue);
			FlushSamples(tList,  new BsonMinKey(fe, numParents, arrayValue, isClass, isInterface, PrimitiveType.AutoShowFrame));
		}

		protected static void AutoFromLoMdHi(NoopEnvelope tList, TCustomTableStyleData fe, int row1, int row2, int col1, int col2)
		{
			FlushSamples(tList,  new CloudBlockBlob(fe, OptionalNode.GetUsedMethods(row1), OptionalNode.CurriedLambda(col1 & 0xff), (col1 & 0x8000) == 0, (col1 & 0x4000) == 0, OptionalNode.GetUsedMethods(row2), OptionalNode.CurriedLambda(col2 & 0xff), (col2 & 0x8000) == 0, (col2 & 0x4000) == 0));
		}

		/// <summary>
		/// Decodes both corners separately with TryCompare. Each corner gets its own pair of flags,
		/// taken from its own column word.
		/// </summary>
		protected static void SetTagCache(NoopEnvelope tList, TCustomTableStyleData fieldName, int row1, int row2, int col1, int col2)
		{
			bool isClass, isInterface;
			int numParents, arrayValue;
			TryCompare(row1, col1, out isClass, out isInterface, out numParents, out arrayValue);
			
			bool isClass1, isInterface1;
			int numParents1, arrayValue1;
			TryCompare(row2, col2, out isClass1, out isInterface1, out numParents1, out arrayValue1);

			FlushSamples(tList,  new FlexCel.Core.CV_VTS_desc(fieldName, numParents, arrayValue, isClass, isInterface, numParents1, arrayValue1, isClass1, isInterface1, PrimitiveType.AutoShowFrame));
		}

		
		/// <summary>
		/// MappedAddr picks the form. When it is set, TryCompare gives signed values for set bits.
		/// Otherwise the row and column always go through OptionalNode.
		/// </summary>
		private void XmlInputIs(NoopEnvelope tList, TCustomTableStyleData fe, int sheet, int row, int col)
		{
			if (MappedAddr)
			{
				bool isClass, isInterface;
				int numParents, arrayValue;
				TryCompare(row, col, out isClass, out isInterface, out numParents, out arrayValue);
				FlushSamples(tList, new ChildSource(fe, sheet, numParents, arrayValue, isClass, isInterface, PrimitiveType.AutoShowFrame));
			}
			else
			{
				FlushSamples(tList, new ImageReader(fe, sheet, OptionalNode.GetUsedMethods(row), OptionalNode.CurriedLambda(col & 0xff), (col & 0x8000) == 0, (col & 0x4000) == 0));
			}
		}

		/// <summary>
		/// Two-corner form of XmlInputIs. The choice on MappedAddr and the bit meanings are the
		/// same as there.
		/// </summary>
		private void TestOneE(NoopEnvelope tList, TCustomTableStyleData fe, int sheet, int row1, int row2, int col1, int col2)
		{
			if (MappedAddr)
			{
				bool isClass, isInterface;
				int numParents, arrayValue;
				TryCompare(row1, col1, out isClass, out isInterface, out numParents, out arrayValue);
				
				bool isClass1, isInterface1;
				int numParents1, arrayValue1;
				TryCompare(row2, col2, out isClass1, out isInterface1, out numParents1, out arrayValue1);

				FlushSamples(tList,  new FlexCel.Core.AcceptElement(fe, sheet, numParents, arrayValue, isClass, isInterface, numParents1, arrayValue1, isClass1, isInterface1, PrimitiveType.AutoShowFrame));
			}
			else
			{
				FlushSamples(tList, new TDivideToken(fe, sheet, OptionalNode.GetUsedMethods(row1), OptionalNode.CurriedLambda(col1 & 0xff), (col1 & 0x8000) == 0, (col1 & 0x4000) == 0, OptionalNode.GetUsedMethods(row2), OptionalNode.CurriedLambda(col2 & 0xff), (col2 & 0x8000) == 0, (col2 & 0x4000) == 0));
			}
		}

		/// <summary>
		/// Flush direct tokens to tList
		/// </summary>
		protected static void GetClassID(NoopEnvelope tList, TCustomTableStyleData fe)
		{
			// The three listed kinds get the shared instances named here. Every other kind gets a
			// new DynamicDrop with first argument 2.
			switch (fe)
			{
				case TCustomTableStyleData.Ldsfld:
					FlushSamples(tList, TailWriter.InEmacs);
					break;
				
				case TCustomTableStyleData.FileBasename:
					FlushSamples(tList, AXmlAttribute.Function);
					break;
				case TCustomTableStyleData.NameBytes:
					FlushSamples(tList, BazView.OrdinaryUser);
					break;
				default:
					FlushSamples(tList, new DynamicDrop(2, fe));
					break;
			}
		}



		protected static void StringPlusNull(NoopEnvelope tList, TOperator tOperator)
		{
			FlushSamples(tList, NoopEnvelope.DeleteFile(tOperator));
		}

		#region Add user defined functions 

        /// <summary>
        /// NoopEnvelope.MovePosition builds the token from the kind, the function entry, the
        /// argument count and the cache. This method only appends the result.
        /// </summary>
        protected static void ResolveGetter(NoopEnvelope tList, TCustomTableStyleData fe, TXlsxStringCachePoint xlimportFunction, byte fcce, OutputReport cache)
		{
			FlexCel.Core.HomeAddress ret =  NoopEnvelope.MovePosition(fe, xlimportFunction, fcce, cache);

			FlushSamples(tList, ret);
		}
		
		#endregion Add user defined functions 
		#region Add User Defined Names

		/// <summary>
		/// Both token types get the same two operands. Only FastDeliver decides which type is
		/// built.
		/// </summary>
		private void Decompile(NoopEnvelope tList, int sheetNameCCe, int sheetNameRgb)
		{
			if (FastDeliver)
			{
				FlushSamples(tList, new Images(sheetNameCCe, sheetNameRgb));
			}
			else
			{	
				FlushSamples(tList, new CompileSass(sheetNameCCe, sheetNameRgb));
			}
		}
		#endregion Add User Defined Names

		#region Add Unsupported Tokens
		
		private static void BuildOrQuery(NoopEnvelope tList, int startYield, int strm)
		{
			FlushSamples(tList, new RuleBuilder(startYield, strm));
		}

		#endregion Add Unsupported Tokens
		#region Read Tokens

		/// <summary>
		/// Each loop pass first records in indexes the current byte offset together with the token
		/// count so far. Search2 later uses this to map byte offsets to token indexes. The handler
		/// advances position past the operands, and the position++ here skips the kind byte. extInf
		/// starts at endPos, so operands stored after the token bytes are read from there onward.
		/// </summary>
		private bool PerformDDR(NoopEnvelope tList, ModelObject3 tokens, byte[] rgce, int startchar, int endchar, out bool formulaTextChanged, out bool compileConvert)
		{
			formulaTextChanged = false;
			compileConvert = false;

			int position = startchar;
			int endPos = endchar;
			int extInf = endPos;

			FieldBinder indexes = new FieldBinder();

			while (position < endPos)
			{
				indexes.OnDrop(position, tList.OtherValue);

				byte nextToken = rgce[position];
				// The switch uses the kind normalized by NumberTest, while the raw byte is passed
				// to the handlers. This lets one case serve several encodings of the same token.
				TCustomTableStyleData baseToken = (FlexCel.Core.HomeAddress.NumberTest((TCustomTableStyleData)nextToken));
				TUnsupportedFormulaErrorType unsupportedType = TUnsupportedFormulaErrorType.FormulaTooComplex;
				string unsupportedValue = null;

				// A false return stops the whole parse. TestConcat runs on the partly built list
				// before PerformDDR reports failure.
				if (!TestAsObjectId(tList, indexes, tokens, (TCustomTableStyleData)nextToken, baseToken, rgce, ref position, ref extInf, ref unsupportedType, ref unsupportedValue, ref formulaTextChanged, ref compileConvert)) 
				{
					tList.TestConcat();
					return false;
				}

				position++;
			}

			// Records the end offset too, so a jump that targets the byte just past the last token
			// still resolves in Search2.
			indexes.OnDrop(position, tList.OtherValue);
			Search2(tList, indexes);
			return true;
		}

		/// <summary>
		/// Handles one token whose kind byte is at position. On return, position must point at the
		/// token's last operand byte, because the caller adds one. It returns false for an
		/// unhandled kind or for operand data that fails a check.
		/// </summary>
		private bool TestAsObjectId(NoopEnvelope ptf, FieldBinder indexes, ModelObject3 tokens, TCustomTableStyleData nextToken, TCustomTableStyleData token1, byte[] rgce, ref int position, ref int extInf, ref TUnsupportedFormulaErrorType unsupportedType, ref string unsupportedValue, ref bool formulaTextChanged, ref bool compileConvert)
		{
			switch (token1)
			{
				case TCustomTableStyleData.TheName:
					// Two two-byte operands at position+1 and position+3, so 4 operand bytes are
					// skipped.
					BuildOrQuery(ptf, TraceLogWriter.OnPreRender(rgce, position + 1), TraceLogWriter.OnPreRender(rgce, position + 3));
					position += 4;
					break;
				case TCustomTableStyleData.Stopped:
					Decompile(ptf, TraceLogWriter.OnPreRender(rgce, position + 1), TraceLogWriter.OnPreRender(rgce, position + 3));
					position += 4;
					break;
				case TCustomTableStyleData.RequestScheme:
				case TCustomTableStyleData.OldTextLength:
				case TCustomTableStyleData.SizeElement:
				case TCustomTableStyleData.TheHash:
				case TCustomTableStyleData.Splorg:
				case TCustomTableStyleData.DeleteRequest:
				case TCustomTableStyleData.EncryptionKey:
				case TCustomTableStyleData.OuterJoined:
				case TCustomTableStyleData.GeneratorLock:
				case TCustomTableStyleData.NextMarker:
				case TCustomTableStyleData.RgbTable:
                case TCustomTableStyleData.StateHasItems:
                case TCustomTableStyleData.BufferStream:
                case TCustomTableStyleData.CatchHandler:
                case TCustomTableStyleData.ColonRole:
					// All these kinds have no operands. The enum value is cast straight to
					// TOperator.
					StringPlusNull(ptf, (TOperator)token1);
					break;
				case TCustomTableStyleData.BorderColour:
					GetDetail(ptf);
					break;
				case TCustomTableStyleData.Ldsfld:
					GetClassID(ptf, token1);
					break;
				case TCustomTableStyleData.FileBasename:
					GetClassID(ptf, token1);
					break;
				case TCustomTableStyleData.NameBytes:
					GetClassID(ptf, token1);
					break;
				case TCustomTableStyleData.CurrentHandler:
					FlushSamples(ptf, Shoppers.AllowOneLine);
					break;
				case TCustomTableStyleData.Implements:
					long lookahead;
					string nextString;
					// The string starts right after the kind byte. lookahead is its encoded length
					// in bytes, and that many bytes are skipped.
					ResourceAsset.PullAllWrapped(false, rgce, position + 1, false, 0, out nextString, out lookahead);
					GetFirst(ptf, nextString);
					position += (int)lookahead;
					break;
				case TCustomTableStyleData.Scalar:
					int skip = 0;
					// IgnoreRequest sets skip to the operand length. It is always at least 3, and
					// longer for the 0x04 jump table.
					if (!IgnoreRequest(ptf, rgce, position + 1, ref skip))
					{
						return false;
					}
					position += skip;
					break;
				case TCustomTableStyleData.IntProperty2:
					return false;
				case TCustomTableStyleData.Password:
					return false;
				case TCustomTableStyleData.TheUrlResolver:
					IsNotPartial(ptf, (TFlxFormulaErrorValue)rgce[position + 1]);
					position ++;
					break;
				case TCustomTableStyleData.ServiceCtor:
					StartComment(ptf, rgce[position + 1] == 1);
					position ++;
					break;
				case TCustomTableStyleData.CtUnion:
					CheckFrozen(ptf, TraceLogWriter.OnPreRender(rgce, position + 1));
					position += 2;
					break;
				case TCustomTableStyleData.NoEncryption:
					// An 8-byte double follows the kind byte.
					double tempDouble = BitConverter.ToDouble(rgce, position + 1);
					InitLineNode(ptf, tempDouble);
					position += 8;
					break;
				case TCustomTableStyleData.AliasManager:
					// The array values live in the extra area at extInf, not inline. The 7 inline
					// operand bytes are skipped, and IndexOfItem moves extInf past the data it
					// reads.
					if (!HasArrayData(rgce, extInf))
					{
						return false;
					}
					FlushSamples(ptf, IndexOfItem(nextToken, rgce, ref extInf));
					position += 7;
					break;
				case TCustomTableStyleData.Func:
					bool funcUnsupported;
					// When the out flag comes back false, the token fails. Otherwise the argument
					// count is taken from the function entry's BlockStack.
					TXlsxStringCachePoint xlimportFunction = ArgReader.ForwardChar3(TraceLogWriter.OnPreRender(rgce, position + 1), out funcUnsupported);
					if (!funcUnsupported)
					{
						return false;
					}
					ResolveGetter(ptf, nextToken, xlimportFunction, (byte)xlimportFunction.BlockStack, Sty);
					position += 2;
					break;
				case TCustomTableStyleData.UserAboutMe:
					bool unsupported;
					// The layout is an argument-count byte at position+1 and a function id at
					// position+2. Only the low 7 bits of the count are kept, so 0x83 gives 3.
					int funcId = TraceLogWriter.OnPreRender(rgce, position + 2);
					TXlsxStringCachePoint xlimportFunction2 = ArgReader.ForwardChar3(funcId, out unsupported);
					int cce = rgce[position + 1] & 127;
					if (!unsupported) //non defined function
					{
						ResolveGetter(ptf, nextToken, ArgReader.DoubleNegation(funcId), (byte) cce, Sty);
					}
					else
					{
						// Entries with PrecedingQuery 344 mark the formula text as changed.
						// Entries with 255 go through Accept, which may replace the entry and
						// lower cce.
						if (xlimportFunction2.PrecedingQuery == 344) formulaTextChanged = true;
						if (xlimportFunction2.PrecedingQuery == 255) 
						{
							Accept(ptf, ref cce, tokens, ref xlimportFunction2, indexes, ref compileConvert);
						}


						ResolveGetter(ptf, nextToken, xlimportFunction2, (byte)cce, Sty);
					}

					position += 3;
					break;
				case TCustomTableStyleData.AcceptLanguage:
					FlushSamples(ptf, new SsaForm(nextToken, TraceLogWriter.OnPreRender(rgce, position + 1)));
					position += 4;
					break;
				case TCustomTableStyleData.SetupRequired:
					FlushSamples(ptf, new FlexCel.Core.MvxConsoleView(nextToken, TraceLogWriter.OnPreRender(rgce, position + 1), TraceLogWriter.OnPreRender(rgce, position + 3)));
					position += 6;
					break;
				case TCustomTableStyleData.EditOpts:
				case TCustomTableStyleData.InsertUtilRaw:
					ErrorMessage3(ptf, nextToken, TraceLogWriter.OnPreRender(rgce, position + 1), TraceLogWriter.OnPreRender(rgce, position + 2 + 1));
					position += 4;
					break;
				case TCustomTableStyleData.ThreadExecutor:
					EmptyIndexer(ptf, nextToken, TraceLogWriter.OnPreRender(rgce, position + 1), TraceLogWriter.OnPreRender(rgce, position + 2 + 1));
					position += 4;
					break;
				case TCustomTableStyleData.Thens:
				case TCustomTableStyleData.UpdateMD5:
					AutoFromLoMdHi(ptf, nextToken, TraceLogWriter.OnPreRender(rgce, position + 1), TraceLogWriter.OnPreRender(rgce, position + 2 + 1), TraceLogWriter.OnPreRender(rgce, position + 4 + 1), TraceLogWriter.OnPreRender(rgce, position + 6 + 1));
					position += 8;
					break;
				case TCustomTableStyleData.DetailKey:
					SetTagCache(ptf, nextToken, TraceLogWriter.OnPreRender(rgce, position + 1), TraceLogWriter.OnPreRender(rgce, position + 2 + 1), TraceLogWriter.OnPreRender(rgce, position + 4 + 1), TraceLogWriter.OnPreRender(rgce, position + 6 + 1));
					position += 8;
					break;
				case TCustomTableStyleData.LessEqual:
					// Before reading, this checks that extInf is inside rgce and that a two-byte
					// count plus count × 8 bytes fits in what is left. GetMean relies on that. For
					// example, a count of 3 needs 26 bytes from extInf.
					if (extInf < 0 || extInf + 2 > rgce.Length || 2L + TraceLogWriter.OnPreRender(rgce, extInf) * 8L > rgce.Length - extInf)
					{
						return false;
					}
					int extendedSize;
					// The jump target is the absolute byte offset just past this token's 6 operand
					// bytes, plus the value at position+5. For example, position 10 with value 4
					// gives 10+1+6+4 = 21. Search2 later maps that offset to a token index.
					FlushSamples(ptf, new FlexCel.Core.LocatedToken(nextToken, GetMean(rgce, extInf, out extendedSize), position + 1 + 6 + TraceLogWriter.OnPreRender(rgce, position + 1 + 4)));
					extInf += extendedSize;
					position += 6;
					break;
				case TCustomTableStyleData.ColorDodgeOp:
					FlushSamples(ptf, new SampleService(nextToken, (TFlxFormulaErrorValue)rgce[position + 1], position + 1 + 6 + TraceLogWriter.OnPreRender(rgce, position + 1 + 4)));
					position += 6;
					break;
				case TCustomTableStyleData.CallbackSwitch:
					FlushSamples(ptf, new BusyManager(nextToken, position + 1 + 6 + TraceLogWriter.OnPreRender(rgce, position + 1 + 4)));
					position += 6;
					break;
				case TCustomTableStyleData.GitBranchName:
					// These three use a two-byte length at position+1. Their target is position+3
					// plus that value.
					FlushSamples(ptf, new FlexCel.Core.Yammer(nextToken, position + 1 + 2 + TraceLogWriter.OnPreRender(rgce, position + 1)));
					position += 2;
					break;
				case TCustomTableStyleData.BottomMargin:
					FlushSamples(ptf, new Envelope(nextToken, position + 1 + 2 + TraceLogWriter.OnPreRender(rgce, position + 1)));
					position += 2;
					break;
				case TCustomTableStyleData.Importable:
					FlushSamples(ptf, new PosterizePixel(nextToken, position + 1 + 2 + TraceLogWriter.OnPreRender(rgce, position + 1)));
					position += 2;
					break;
				case TCustomTableStyleData.StateLoaded:
				case TCustomTableStyleData.ResponseID:
					// Operand layout: an id at position+1, a row word at position+3 and a column
					// word at position+5, for 6 bytes in all.
					int cce2 = TraceLogWriter.OnPreRender(rgce, position + 4 + 1);
					int nameId = TraceLogWriter.OnPreRender(rgce, position + 1);
					int b2 = TraceLogWriter.OnPreRender(rgce, position + 2 + 1);
					// When NameLookup.Expire accepts the id, the sheet part is dropped. GetArgs
					// picks the matching kind without a sheet, and the token is built from the row
					// and column alone.
					if (NameLookup != null && NameLookup.Expire(nameId)) 
					{
						ErrorMessage3(ptf, GetArgs(nextToken, token1), b2, cce2);
					}
					else
					{
						XmlInputIs(ptf, nextToken, nameId, b2, cce2);
					}

					position += 6;
					break;
				case TCustomTableStyleData.InSingleQuote:
				case TCustomTableStyleData.MdPublic:
					// Operand layout: a sheet at +1, rows at +3 and +5, and columns at +7 and +9,
					// for 10 bytes in all.
					int sheet = TraceLogWriter.OnPreRender(rgce, position + 1);
					int row1 = TraceLogWriter.OnPreRender(rgce, position + 2 + 1);
					int row2 = TraceLogWriter.OnPreRender(rgce, position + 4 + 1);
					int col1 = TraceLogWriter.OnPreRender(rgce, position + 6 + 1);
					int col2 = TraceLogWriter.OnPreRender(rgce, position + 8 + 1);
					if (NameLookup != null && NameLookup.Expire(sheet))
					{
						AutoFromLoMdHi(ptf, GetArgs(nextToken, token1), row1, row2, col1, col2);
					}
					else
					{
						TestOneE(ptf, nextToken, sheet, row1, row2, col1, col2);
					}

					position += 10;
					break;
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Moves a sheet-qualified kind to its matching kind without a sheet by a fixed offset. For
		/// StateLoaded and InSingleQuote that offset is tool - 14 when MappedAddr is set and tool -
		/// 22 otherwise. For ResponseID and MdPublic it is tool - 18. For example, tool 90 with
		/// StateLoaded becomes 76 or 68.
		/// </summary>
		private TCustomTableStyleData GetArgs(TCustomTableStyleData tool, TCustomTableStyleData command)
        {
            switch (command)
			{
				case TCustomTableStyleData.StateLoaded:
					if (MappedAddr) return (TCustomTableStyleData)((int)tool - 58 + 44);
					else return (TCustomTableStyleData)((int)tool - 58 + 36);
				case TCustomTableStyleData.InSingleQuote:
					if (MappedAddr) return (TCustomTableStyleData)((int)tool - 59 + 45);
					else return (TCustomTableStyleData)((int)tool - 59 + 37);
				case TCustomTableStyleData.ResponseID:
					return (TCustomTableStyleData)((int)tool - 60 + 42); 
				case TCustomTableStyleData.MdPublic:
					return (TCustomTableStyleData)((int)tool - 61 + 43); 
				default:
					return tool;
			}
		}


		/// <summary>
		/// Works on tList.IsWhitespace(). After Directives, it calls ReleaseMessage once per
		/// argument and then KeyToKeyInput, and looks at what TestJavaScript returns. Only an
		/// SsaForm that is not an MvxConsoleView is handled further.
		/// </summary>
		private static void Accept(NoopEnvelope tList, ref int cce, ModelObject3 tokens, ref TXlsxStringCachePoint xlimportFunction, FieldBinder indexes, ref bool compileConvert)
		{
			AllQualifier temp = tList.IsWhitespace();
			temp.Directives();

			for (int i = 0; i < cce; i++)
			{
				temp.ReleaseMessage();
			}
			
			temp.KeyToKeyInput();
			
			SsaForm supTkn = (temp.TestJavaScript() as SsaForm);
			if (supTkn is FlexCel.Core.MvxConsoleView) return;

			if (supTkn == null) return;
			// Whitespace is a one-based index into tokens. Zero, and values above RequestLimit,
			// are ignored.
			if (supTkn.Whitespace > 0 && supTkn.Whitespace <= tokens.RequestLimit)
			{
				string nameToFix = tokens[supTkn.Whitespace - 1].MySyntaxErrors;

				// The prefix match ignores case. For example, "_xlfn.ABC" becomes "ABC", which is
				// then looked up again.
				if (nameToFix.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase))
				{
					string fixedName = nameToFix.Substring("_xlfn.".Length);
					TXlsxStringCachePoint d = ArgReader.GetOtherValue(fixedName);

					if (d != null)
					{
						if (d.PrecedingQuery == 515) 
						{
							compileConvert = true; 
						}

						xlimportFunction = d;

						// The same index goes to both the token list and the offset map so they
						// stay in step. cce drops by one, so the count later passed to
						// ResolveGetter does not include that token.
						int ow = temp.MapVirtualKey();
						tList.GetPrefixes(ow);
						indexes.TaggedError(ow);

						cce--;
					}
				}
			}
		}



		/// <summary>
		/// Reads a two-byte count and then four two-byte fields per entry. skip = 2 + cce × 8, so 3
		/// entries consume 26 bytes. The caller checks beforehand that these bytes exist.
		/// </summary>
		private FlexCel.Core.MyAsyncTarget[] GetMean(byte[] rgce, int startChar, out int skip)
		{
			int cce = TraceLogWriter.OnPreRender(rgce, startChar);
			startChar += 2;
			skip = 2 + cce * 8;
			FlexCel.Core.MyAsyncTarget[] ret = new FlexCel.Core.MyAsyncTarget[cce];
			for (int i = 0; i < cce; i++)
			{
				ret[i].ExcludeRules = TraceLogWriter.OnPreRender(rgce, startChar);
				startChar += 2;

				ret[i].TheAction = TraceLogWriter.OnPreRender(rgce, startChar);
				startChar += 2;

				ret[i].LoadFrom = TraceLogWriter.OnPreRender(rgce, startChar);
				startChar += 2;

				ret[i].Chain1 = TraceLogWriter.OnPreRender(rgce, startChar);
				startChar += 2;
			}
			return ret;
		}

		/// <summary>
		/// The header is a one-byte column count and a two-byte row count, both stored minus one.
		/// For example, byte 1 and value 2 give 2 × 3 = 6 cells. The check only requires the cell
		/// count to be no more than the bytes left after the 3-byte header.
		/// </summary>
		private static bool HasArrayData(byte[] rgce, int extInf)
		{
			if (extInf < 0 || extInf + 3 > rgce.Length) return false;
			long cellCount = (long)(rgce[extInf] + 1) * (TraceLogWriter.OnPreRender(rgce, extInf + 1) + 1);
			return cellCount <= rgce.Length - extInf - 3;
		}

		/// <summary>
		/// Uses the same header as HasArrayData and fills cells row by row. extInf ends just past
		/// the last cell, which is where the next extra data starts.
		/// </summary>
		private static TwistData IndexOfItem(TCustomTableStyleData nextToken, byte[] rgce, ref int extInf)
		{
			int cols = rgce[extInf] + 1;
			int rows = TraceLogWriter.OnPreRender(rgce, extInf + 1) + 1;
			extInf += 3;

			object[,] cells = new object[rows, cols];
			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					cells[r, c] = JumpTable(rgce, ref extInf);
				}
			}

			return new TwistData(nextToken, cells);
		}


		private static TFlxFormulaErrorValue SlotForDll(byte theError)
		{
			return (TFlxFormulaErrorValue)theError;
		}

		private static Boolean CallBackZone(byte v)
		{
			if (v==0x00) return false;
			else return true;
		}

		
		/// <summary>
		/// Each cell is a type byte. Blank, number, boolean and error cells then take 8 bytes,
		/// where boolean and error use only the first of them. A string takes as many bytes as
		/// PullAllWrapped reports. Other type bytes are reported as ErrBadToken.
		/// </summary>
		private static object JumpTable(byte[] rgce, ref int position)
		{
			byte recordType = rgce[position];
			position ++;

			switch (recordType)
			{
				case 0x00: //blank
					position += 8;
					return null;
				case 0x01: //number
					position += 8;
					return BitConverter.ToDouble(rgce, position - 8);
				case 0x02: //string
					long lookahead;
					string nextString;
					ResourceAsset.PullAllWrapped(true, rgce, position, false, 0, out nextString, out lookahead);
					position += (int)lookahead;
					return nextString;
				case 0x04: //Boolean
					position += 8;
					return CallBackZone(rgce[position - 8]);
				case 0x10: //Error
					position += 8;
					return SlotForDll(rgce[position - 8]); 
				default:
					ReduceProduct.DoClose(XlsErr.ErrBadToken, recordType);
					return String.Empty; //must assign a value before exiting (Although this code will never execute).
			}
		}

		/// <summary>
		/// Builds count+1 absolute offsets. Each is nextextInf plus a two-byte value at
		/// startChar+2, startChar+4 and so on. A count of 2 gives 3 entries.
		/// </summary>
		private static int[] ScanChildren(byte[] rgce, int startChar, int nextextInf)
		{
			int[] ret = new int[TraceLogWriter.OnPreRender(rgce, startChar) + 1];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = nextextInf + TraceLogWriter.OnPreRender(rgce, startChar + 2 * (i + 1));
			}

			return ret;
		}

		/// <summary>
		/// Reads an attribute token. Returns true if the token was read.
		/// </summary>
		private bool IgnoreRequest(NoopEnvelope ptf, byte[] rgce, int startChar, ref int skip)
		{
			// The flag bits are tested in a fixed order: 0x10, 0x40, 0x01, 0x02, 0x04, and then
			// 0x08 or zero. The first match decides the token. A byte that matches none adds no
			// token but still skips 3 bytes.
			skip = 3; 
			if ((rgce[startChar] & 0x10) == 0x10)
			{
				FlushSamples(ptf, MongoException.Native);
				return true;
			}

			if ((rgce[startChar] & 0x40) == 0x40)
			{
				FlushSamples(ptf, Sty.OnRowChanging((PropertyExpr)rgce[startChar + 1], rgce[startChar + 2], (rgce[startChar] & 0x01) == 0x01));
				return true;
			}


			if ((rgce[startChar] & 0x01) == 0x01)
			{
				FlushSamples(ptf, InstanceOfExpr.NButton);
				return true;
			}

			if ((rgce[startChar] & 0x02) == 0x02)
			{
				// The target is the offset past this 3-byte attribute plus the two-byte value.
				FlushSamples(ptf, new SectionAuto(startChar + skip + TraceLogWriter.OnPreRender(rgce, startChar + 1)));
				return true;
			}

			if ((rgce[startChar] & 0x04) == 0x04)
			{
				// The jump table follows the attribute, so skip grows by (count+1) × 2. A count of
				// 2 gives skip 9.
				skip += (TraceLogWriter.OnPreRender(rgce, startChar + 1) + 1) * 2;
				FlushSamples(ptf, new WriterChoice(ScanChildren(rgce, startChar + 1, startChar + 3)));
				return true;
			}

			if ((rgce[startChar] & 0x08) == 0x08 || rgce[startChar] == 0x0)
			{
				// Same as the 0x02 target, plus one more byte.
				FlushSamples(ptf, new SocketProxy(1 + startChar + skip + TraceLogWriter.OnPreRender(rgce, startChar + 1)));
				return true;
			}
			return true;
		}
		#endregion Read Tokens
		#region Write Tokens



		

		/// <summary>
		/// This function needs to scan all tokens and change the token index by real indexes.
		/// </summary>
		private void Search2(NoopEnvelope tList, FieldBinder indexes)
		{
			// Only these three token types carry byte offsets. Each stored offset is replaced by
			// the token index recorded in indexes. Other tokens are left as they are.
			for (int i = tList.OtherValue - 1; i >= 0; i--)
			{
				SocketProxy b = (tList[i] as SocketProxy);
				if (b != null) 
				{
					b.PInvokes = indexes[b.PInvokes];
					continue;
				}

				WriterChoice c = (tList[i] as WriterChoice);
				if (c != null)
				{
					for (int j = 0; j < c.IsCachePublic.Length; j++)
					{
						c.IsCachePublic[j] = indexes[c.IsCachePublic[j]];
					}

					continue;
				}

				CommandResult a = (tList[i] as CommandResult);
				if (a != null)
				{
					a.KeywordTable = indexes[a.KeywordTable];
					continue;
				}
			}
		}
		#endregion Write Tokens

		/// <summary>
		/// Sets the lookup used by the StateLoaded, ResponseID, InSingleQuote and MdPublic tokens.
		/// It must be called before SetupProcess for those tokens to use it.
		/// </summary>
		internal void AsAlpha(ActionManager mdlToks)
		{
			NameLookup = mdlToks;
		}
		
	}
}
