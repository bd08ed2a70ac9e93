/*
 * Turns a binary formula token stream, the bytes of data from tokenStart up to tokenStart +
 * tokenLength, into a TParsedTokenList. AtomNonOctal stores the per-call mode flags in fields and
 * hands off to CleanName, which walks the stream one token byte at a time. For each token,
 * CleanName lets PrintHashCode read the operands that follow, advance the byte position and append
 * one token through TestEnum. Array constants and subexpression type tables are read from a second
 * cursor that starts at the end of the token stream. Once every token is in, Exception2 rewrites
 * the byte offsets held by jump-style tokens using the positions CleanName recorded. ReadValues
 * supplies the external-reference table that decides whether a 3D reference is rewritten as a
 * plain one.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Xml;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Keeps the mode flags for the current parse, plus the token cache and external-reference
	/// table that the token builders use.
	/// </summary>
	internal class UsageVector
	{
		#region UsageVector
		/// <summary>
		/// Copied from inNameMode on every AtomNonOctal call. PutExpires, IntConst and FindUnique
		/// read it to choose between token shapes.
		/// </summary>
		private bool NameContainer;
		/// <summary>
		/// Copied from altRefMode on every call. It only chooses which token type IdSelectors
		/// builds for a what-if table cell.
		/// </summary>
		private bool MsftEventData;
		/// <summary>
		/// Passed to every function token and used to build the attribute token for flag 0x40, so
		/// it must be set before any parse.
		/// </summary>
		private FlexCel.Core.TTokenCache Failure;
		/// <summary>
		/// Masks a column word down to its low byte. The FuncVar branch also compares a function's
		/// LastTag with this same value.
		/// </summary>
		private const int NullableOf = 255;//Can't be 0xFF, we use -1 to mark missing sheet reference.
        /// <summary>
        /// Stays null until ReadValues runs. While it is null, 3D references are never rewritten
        /// into plain references.
        /// </summary>
        private TExternalReferences ParentWindow;


      public UsageVector(FlexCel.Core.TTokenCache failure)
		{
			Failure = failure;
		}

		/// <summary>
		/// hasSubtotal and hasAggregate start false and are set only by the FuncVar branch. When
		/// parsing fails in recovery mode, a trace entry is written and the list from
		/// ValidateResult.GetStringIndex is returned instead. Outside recovery mode, ErrBadFormula
		/// goes to XlsMessages.ThrowException with 1-based coordinates: row 0, col 2 are reported
		/// as 1, 3.
		/// </summary>
		public TParsedTokenList AtomNonOctal(TNameList globals, int row, int col, byte[] data, int tokenStart, int tokenLength, bool inNameMode, out bool hasSubtotal, out bool hasAggregate, bool altRefMode = false)
		{
			hasSubtotal = false;
			hasAggregate = false;
			// These are stored in fields rather than passed along because the private token
			// builders read them directly.
			NameContainer = inNameMode;
			MsftEventData = altRefMode;
			ByteConstant result = new ByteConstant();
			
			if (!CleanName(result, globals, data, tokenStart, tokenStart + tokenLength, ref hasSubtotal, ref hasAggregate))
			{
                

                if (globals.MimeMapping.Xls.RecoveryMode)
                {
                    // The trace entry is only built when listeners exist, so the message lookup is
                    // skipped otherwise.
                    if (FlexCelTrace.HasListeners)
                        FlexCelTrace.Write(new TRecoveryInvalidFormulaTokens(XlsMessages.GetString(XlsErr.RecoveryInvalidFmla), globals.MimeMapping.Xls.ActiveFileName));
                    return new TParsedTokenList(ValidateResult.GetStringIndex<FlexCel.Core.TParsedToken>());
                }

                XlsMessages.ThrowException(XlsErr.ErrBadFormula, row + 1, col + 1, 0);
            }		
			
			// Only reached when CleanName succeeded. The builder produces the final token list.
			return result.AcceptEvent();
		}

		/// <summary>
		/// Convenience entry point for TestNoArgs. It parses with altRefMode false and discards
		/// both out flags.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal TParsedTokenList TestNoArgs(TNameList globals, int row, int col, byte[] data, int tokenStart, int tokenLength, bool inNameMode)
		{
			bool anyCellReferenceRelative, rowRelative = false;
            return AtomNonOctal(globals, row, col, data, tokenStart, tokenLength, inNameMode, out anyCellReferenceRelative, out rowRelative, false);
		}
		#endregion

		/// <summary>
		/// Every token this class produces is appended through here, in stream order, so token
		/// indexes follow byte order.
		/// </summary>
		protected static void TestEnum(ByteConstant tokens, FlexCel.Core.TParsedToken token)
		{
			tokens.BuildQuery(token);
		}

		/// <summary>
		/// RunTest, TryGetKeyInput, ReplaceMode2, TestQtz259 and PlusRegister2 each wrap one
		/// literal value in its constant token type and append it.
		/// </summary>
		protected static void RunTest(ByteConstant tokens, int value)
		{
			TestEnum(tokens, new SetContentType(value));
		}

		protected static void TryGetKeyInput(ByteConstant tokens, double value)
		{
			TestEnum(tokens, new FlexCel.Core.TNumberConstToken(value));
		}

		protected static void ReplaceMode2(ByteConstant tokens, string value)
		{
			TestEnum(tokens, new TStringConstToken(value, string.Empty, false));
		}

        protected static void TestQtz259(ByteConstant tokens, bool value)
		{
			TestEnum(tokens, new TBoolConstToken(value));
		}

		protected static void PlusRegister2(ByteConstant tokens, TFlxFormulaErrorValue value)
		{
			TestEnum(tokens, new TErrorConstToken(value));
		}

		/// <summary>
		/// Appends the shared UIUtilities.Config instance. PrintHashCode uses it for a missing
		/// argument.
		/// </summary>
		protected static void FindFieldProps(ByteConstant tokens)
		{
			TestEnum(tokens, FlexCel.Core.UIUtilities.Config);
		}

		/// <summary>
		/// Converts both parts the absolute way whatever the relative bits say, while still
		/// recording them. Example: col 0xC003 has both 0x8000 and 0x4000 set, so both flags are
		/// false and column byte 3 goes through Repeat1.
		/// </summary>
		protected static void AddPluralRule(ByteConstant tokens, FlexCel.Core.TParsedTokenKind tokenId, int row, int col)
		{
			TestEnum(tokens, new FlexCel.Core.PropertyGetter(tokenId, TIndexChecks.Test3Keys(row), TIndexChecks.Repeat1(col & NullableOf), (col & 0x8000) == 0, (col & 0x4000) == 0));
		}

		/// <summary>
		/// Unpacks a stored row word and column word. Bit 0x8000 of the column word clear means the
		/// row is absolute, and bit 0x4000 clear means the column is absolute. A relative part
		/// keeps its sign as an offset, so row 0xFFFF becomes -1 and column byte 0xFF becomes -1.
		/// Absolute parts go through the TIndexChecks conversions.
		/// </summary>
		private static void SetMaxScan(int row, int col, out bool rowAbs, out bool colAbs, out int rowValue, out int colValue)
		{
			rowAbs = (col & 0x8000) == 0;
			colAbs = (col & 0x4000) == 0;
			// Example: relative row word 0xFFFE becomes (short) -2. A relative column word of
			// 0x40FE keeps byte 0xFE, which (sbyte) turns into -2.
			rowValue = rowAbs ? TIndexChecks.Test3Keys(row) : (short)row;
			colValue = colAbs ? TIndexChecks.Repeat1(col & NullableOf) : (sbyte)(col & NullableOf);
		}

		/// <summary>
		/// Single relative cell: the row value and column value from SetMaxScan are passed in that
		/// order, along with both absolute flags and AtomController.Inherited.
		/// </summary>
		protected static void ParseProperty(ByteConstant tokens, FlexCel.Core.TParsedTokenKind tokenId, int row, int col)
		{
			bool isCaseSensitive, includePlural;
			int maxDaysToScan, minDaysToScan;
			SetMaxScan(row, col, out isCaseSensitive, out includePlural, out maxDaysToScan, out minDaysToScan);

			TestEnum(tokens, new Model11(tokenId, maxDaysToScan, minDaysToScan, isCaseSensitive, includePlural, AtomController.Inherited));
		}

		/// <summary>
		/// Area version of AddPluralRule. Callers pass first row, last row, first column, last
		/// column, which are the words at pos+1, +3, +5 and +7.
		/// </summary>
		protected static void NotNullSubtype(ByteConstant tokens, FlexCel.Core.TParsedTokenKind tokenId, int row1, int row2, int col1, int col2)
		{
			TestEnum(tokens, new FlexCel.Core.JsonSerializer(tokenId, TIndexChecks.Test3Keys(row1), TIndexChecks.Repeat1(col1 & NullableOf), (col1 & 0x8000) == 0, (col1 & 0x4000) == 0, TIndexChecks.Test3Keys(row2), TIndexChecks.Repeat1(col2 & NullableOf), (col2 & 0x8000) == 0, (col2 & 0x4000) == 0));
		}

		/// <summary>
		/// Relative-area version. Each corner is unpacked separately by SetMaxScan, so each corner
		/// keeps its own flags.
		/// </summary>
		protected static void CanTemplate(ByteConstant tokens, FlexCel.Core.TParsedTokenKind tokenId, int row1, int row2, int col1, int col2)
		{
			bool start, end;
			int maxDaysToScan, minDaysToScan;
			SetMaxScan(row1, col1, out start, out end, out maxDaysToScan, out minDaysToScan);
			bool day, discovery;
			int maxDaySearch, minDaySearch;
			SetMaxScan(row2, col2, out day, out discovery, out maxDaySearch, out minDaySearch);

			TestEnum(tokens, new CacheItem(tokenId, maxDaysToScan, minDaysToScan, start, end, maxDaySearch, minDaySearch, day, discovery, AtomController.Inherited));
		}

		/// <summary>
		/// In name mode, relative parts stay as signed offsets. Otherwise the TIndexChecks conversions
		/// are applied whatever the relative bits say.
		/// </summary>
		private void PutExpires(ByteConstant tokens, FlexCel.Core.TParsedTokenKind tokenId, int sheet, int row, int col)
		{
			if (NameContainer)
			{
				bool isCaseSensitive, includePlural;
				int maxDaysToScan, minDaysToScan;
				SetMaxScan(row, col, out isCaseSensitive, out includePlural, out maxDaysToScan, out minDaysToScan);

                TestEnum(tokens, new FlexCel.Core.ModelObject2(tokenId, sheet, maxDaysToScan, minDaysToScan, isCaseSensitive, includePlural, AtomController.Inherited));
			}
			else
			{
				// A sheet index of -1, meaning no sheet, is passed through unchanged.
				TestEnum(tokens, new NoopPublisher(tokenId, sheet, TIndexChecks.Test3Keys(row), TIndexChecks.Repeat1(col & NullableOf), (col & 0x8000) == 0, (col & 0x4000) == 0));
			}
		}

		/// <summary>
		/// Area counterpart of PutExpires. In name mode both corners keep signed relative offsets;
		/// otherwise both corners go through the TIndexChecks conversions.
		/// </summary>
		private void IntConst(ByteConstant tokens, FlexCel.Core.TParsedTokenKind tokenId, int sheet, int row1, int row2, int col1, int col2)
		{
			if (NameContainer)
			{
				bool isCaseSensitive, includePlural;
				int maxDaysToScan, minDaysToScan;
				SetMaxScan(row1, col1, out isCaseSensitive, out includePlural, out maxDaysToScan, out minDaysToScan);

				bool start, end;
				int maxDaysToSearch, minDaysToSearch;
				SetMaxScan(row2, col2, out start, out end, out maxDaysToSearch, out minDaysToSearch);

				TestEnum(tokens, new GuidGenerator(tokenId, sheet, maxDaysToScan, minDaysToScan, isCaseSensitive, includePlural, maxDaysToSearch, minDaysToSearch, start, end, AtomController.Inherited));
			}
			else
			{
				TestEnum(tokens, new FlexCel.Core.TheBuildMethod(tokenId, sheet, TIndexChecks.Test3Keys(row1), TIndexChecks.Repeat1(col1 & NullableOf), (col1 & 0x8000) == 0, (col1 & 0x4000) == 0, TIndexChecks.Test3Keys(row2), TIndexChecks.Repeat1(col2 & NullableOf), (col2 & 0x8000) == 0, (col2 & 0x4000) == 0));
			}
		}

		/// <summary>
		/// Intersect, Union and Range each reuse a shared token instance. Any other kind gets a new
		/// TraceLog built from 2 and the kind.
		/// </summary>
		protected static void IfHead(ByteConstant tokens, FlexCel.Core.TParsedTokenKind tokenId)
		{
			switch (tokenId)
			{
				case FlexCel.Core.TParsedTokenKind.Intersect:
					TestEnum(tokens, FlexCel.Core.AmbrosiaOutput.ILanguage);
					break;
				case FlexCel.Core.TParsedTokenKind.Union:
					TestEnum(tokens, PosterizeData.AppVirtualPath);
					break;
				case FlexCel.Core.TParsedTokenKind.Range:
					TestEnum(tokens, TRangeToken.FunctionTypes);
					break;
				default:
					TestEnum(tokens, new FlexCel.Core.TraceLog(2, tokenId));
					break;
			}
		}

		/// <summary>
		/// The operator token comes from ByteConstant.TestMapUInt64, keyed by the operator value
		/// cast from the base token kind.
		/// </summary>
		protected static void GetScriptState(ByteConstant tokens, TOperator op)
		{
			TestEnum(tokens, ByteConstant.TestMapUInt64(op));
		}

		/// <summary>
		/// Builds a function token from its kind, definition, argument count and token cache, then
		/// appends it.
		/// </summary>
		protected static void FindRulesets(ByteConstant tokens, FlexCel.Core.TParsedTokenKind tokenId, FlexCel.Core.TBuiltInFunctionDef Func, byte argCount, FlexCel.Core.TTokenCache nonce)
		{
			FlexCel.Core.TParsedToken token = ByteConstant.CredWrite(tokenId, Func, argCount, nonce);
			TestEnum(tokens, token);
		}

		/// <summary>
		/// Both token types receive the same two words. MsftEventData alone decides which type is
		/// built.
		/// </summary>
		private void IdSelectors(ByteConstant tokens, int first, int second)
		{
			if (MsftEventData)
			{
				TestEnum(tokens, new BusyLock(first, second));
			}
			else
			{
				TestEnum(tokens, new FlexCel.Core.MockDbFactory(first, second));
			}
		}

		/// <summary>
		/// Shared-formula link with its two 16-bit operands.
		/// </summary>
		private static void AddMapping(ByteConstant tokens, int first, int second)
		{
			TestEnum(tokens, new FlexCel.Core.WeatherInfo(first, second));
		}

		/// <summary>
		/// i points at a token byte. PrintHashCode advances it past that token's operands, and the
		/// loop's i++ then steps onto the next token byte. Returns false on the first token that is
		/// rejected, so a bad byte anywhere fails the whole formula.
		/// </summary>
		private bool CleanName(ByteConstant tokens, TNameList globals, byte[] data, int tokenStart, int tokenEnd, ref bool hasSubtotal, ref bool hasAggregate)
		{
			int i = tokenStart;
			int end = tokenEnd;
			// Starts at tokenEnd. Array constants and subexpression type tables are read from here
			// onward, and the position moves forward as each one is consumed.
			int storeEnd = end;
			AdoAdapter vectorForRemove = new AdoAdapter();
			for (; i < end; i++)
			{
				// Records the current byte offset together with the number of tokens added so far.
				// Exception2 later looks offsets up in this record.
				vectorForRemove.ForeachLine(i, tokens.MoreOptions);
				byte b = data[i];
				// The switch runs on this base kind. The raw byte kind, passed as token, is what
				// gets stored, so different bytes that share a base kind keep their own kind in
				// the output.
				FlexCel.Core.TParsedTokenKind tracedNode = FlexCel.Core.TParsedToken.HasAggregates((FlexCel.Core.TParsedTokenKind)b);

				if (!PrintHashCode(tokens, vectorForRemove, globals, tracedNode, (FlexCel.Core.TParsedTokenKind)b, data, ref i, ref storeEnd, ref hasSubtotal, ref hasAggregate))
				{
					tokens.LogsFor();
					return false;
				}
			}

			// The end offset is recorded too, so a jump that lands exactly on tokenEnd can still
			// be looked up.
			vectorForRemove.ForeachLine(i, tokens.MoreOptions);
			// This must run only after every token exists, because it rewrites offsets using the
			// finished position record.
			Exception2(tokens, vectorForRemove);
			return true;
		}

		/// <summary>
		/// PrintHashCode reads the operands after the token byte at pos and adds their size to pos;
		/// the loop adds 1 for the token byte itself. Example: a NumberConst at pos 10 reads bytes
		/// 11 to 18, pos becomes 18, and the next token starts at 19. Returns false for kinds it
		/// rejects.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private bool PrintHashCode(ByteConstant tokens, AdoAdapter positions,TNameList globals, FlexCel.Core.TParsedTokenKind baseToken, FlexCel.Core.TParsedTokenKind token, byte[] data, ref int pos, ref int arrayPos, ref bool hasSubtotal, ref bool hasAggregate)
		{
			switch (baseToken)
			{
				case FlexCel.Core.TParsedTokenKind.SharedFormulaLink:
					AddMapping(tokens, ByteArrayConverter.GetUInt16(data, pos + 1), ByteArrayConverter.GetUInt16(data, pos + 3));
					pos += 4;
					break;
				case FlexCel.Core.TParsedTokenKind.WhatIfTableCell:
					IdSelectors(tokens, ByteArrayConverter.GetUInt16(data, pos + 1), ByteArrayConverter.GetUInt16(data, pos + 3));
					pos += 4;
					break;
				case FlexCel.Core.TParsedTokenKind.Add:
				case FlexCel.Core.TParsedTokenKind.Subtract:
				case FlexCel.Core.TParsedTokenKind.Multiply:
				case FlexCel.Core.TParsedTokenKind.Divide:
				case FlexCel.Core.TParsedTokenKind.Power:
				case FlexCel.Core.TParsedTokenKind.Concat:
				case FlexCel.Core.TParsedTokenKind.LessThan:
				case FlexCel.Core.TParsedTokenKind.LessOrEqual:
				case FlexCel.Core.TParsedTokenKind.Equal:
				case FlexCel.Core.TParsedTokenKind.GreaterOrEqual:
				case FlexCel.Core.TParsedTokenKind.GreaterThan:
				case FlexCel.Core.TParsedTokenKind.NotEqual:
				case FlexCel.Core.TParsedTokenKind.UnaryPlus:
				case FlexCel.Core.TParsedTokenKind.UnaryMinus:
				case FlexCel.Core.TParsedTokenKind.Percent:
					// Every operator kind in this group casts directly to TOperator.
					GetScriptState(tokens, (TOperator)baseToken);
					break;
				case FlexCel.Core.TParsedTokenKind.MissingArg:
					FindFieldProps(tokens);
					break;
				case FlexCel.Core.TParsedTokenKind.Intersect:
					IfHead(tokens, baseToken);
					break;
				case FlexCel.Core.TParsedTokenKind.Union:
					IfHead(tokens, baseToken);
					break;
				case FlexCel.Core.TParsedTokenKind.Range:
					IfHead(tokens, baseToken);
					break;
				case FlexCel.Core.TParsedTokenKind.Parentheses:
					TestEnum(tokens, FlexCel.Core.Murmur3AUnsafe.MethodDefOrRef);
					break;
				case FlexCel.Core.TParsedTokenKind.StringConst:
                    long n;
					string text;
					// n is the number of bytes the string took, and pos moves past exactly that
					// many.
					TRecordStrings.GetSession(false, data, pos + 1, false, 0, out text, out n);
					ReplaceMode2(tokens, text);
					pos += (int)n;
					break;
				case FlexCel.Core.TParsedTokenKind.Attribute:
				{
					// BlobTypeHeader sets the attribute's size, which is at least 3 bytes.
					int padding = 0;
					if (!BlobTypeHeader(tokens, data, pos + 1, ref padding))
						return false;
					pos += padding;
					break;
				}
				// Sheet start and end markers are never accepted, so either one fails the parse.
				case FlexCel.Core.TParsedTokenKind.SheetStart:
					return false;
				case FlexCel.Core.TParsedTokenKind.SheetEnd:
					return false;
				case FlexCel.Core.TParsedTokenKind.ErrorConst:
					PlusRegister2(tokens, (TFlxFormulaErrorValue)data[pos + 1]);
					pos += 1;
					break;
				case FlexCel.Core.TParsedTokenKind.BoolConst:
					// Only a byte value of 1 counts as true; 0, 2 or any other value gives false.
					TestQtz259(tokens, data[pos + 1] == 1);
					pos += 1;
					break;
				case FlexCel.Core.TParsedTokenKind.IntConst:
					// Read as an unsigned word, so the value lies between 0 and 65535.
					RunTest(tokens, ByteArrayConverter.GetUInt16(data, pos + 1));
					pos += 2;
					break;
				case FlexCel.Core.TParsedTokenKind.NumberConst:
					TryGetKeyInput(tokens, BitConverter.ToDouble(data, pos + 1));
					pos += 8;
					break;
				case FlexCel.Core.TParsedTokenKind.ArrayConst:
					// The values come from the arrayPos area, and arrayPos moves past them. In the
					// token stream itself, the 7 operand bytes are skipped.
					TestEnum(tokens, NoValueLoose(token, data, ref arrayPos));
					pos += 7;
					break;
				case FlexCel.Core.TParsedTokenKind.Func:
					bool isRecognized;
                    FlexCel.Core.TBuiltInFunctionDef function = FlexCel.Core.BuiltInFunctionTable.TryGetById(ByteArrayConverter.GetUInt16(data, pos + 1), out isRecognized);
					if (!isRecognized)
						return false;
					// The argument count for a fixed-argument function comes from the definition's
					// SiteUrl, not from the stream. An unknown function id fails the parse.
					FindRulesets(tokens, token, function, (byte)function.SiteUrl, Failure);
					pos += 2;
					break;
				case FlexCel.Core.TParsedTokenKind.FuncVar:
					bool shouldMute;
					int typeId2 = ByteArrayConverter.GetUInt16(data, pos + 2);
					FlexCel.Core.TBuiltInFunctionDef readFunction = FlexCel.Core.BuiltInFunctionTable.TryGetById(typeId2, out shouldMute);
					// The low 7 bits give the argument count. Example: byte 0x83 gives 3
					// arguments.
					int alw = data[pos + 1] & 0x7F;
					if (!shouldMute)
					{
						// Unknown ids are kept as a placeholder definition from GetUnknown rather
						// than failing the parse.
						FindRulesets(tokens, token, FlexCel.Core.BuiltInFunctionTable.GetUnknown(typeId2), (byte)alw, Failure);
					}
					else
					{
						// A LastTag of 344 sets hasSubtotal for the caller.
						if (readFunction.LastTag == 344)
						{
							hasSubtotal = true;
						}

						if (readFunction.LastTag == NullableOf) //If external, we allow all CellReferences, even invalid ones, we will throw an error if we need to evaluate them.
						{
							// RunObservable may swap readFunction for a named function and lower
							// alw by one before the token is built.
							RunObservable(tokens, ref alw, globals, ref readFunction, positions, ref hasAggregate);
						}

						FindRulesets(tokens, token, readFunction, (byte)alw, Failure);
					}
					pos += 3;
					break;
				case FlexCel.Core.TParsedTokenKind.Name:
					// The name index is a word at pos+1. The token takes 4 operand bytes in all.
					TestEnum(tokens, new FlexCel.Core.NullableValues(token, ByteArrayConverter.GetUInt16(data, pos + 1)));
					pos += 4;
					break;
				case FlexCel.Core.TParsedTokenKind.ExternalName:
					// Two words, at pos+1 and pos+3, out of 6 operand bytes.
					TestEnum(tokens, new FlexCel.Core.Authorize(token, ByteArrayConverter.GetUInt16(data, pos + 1), ByteArrayConverter.GetUInt16(data, pos + 3)));
					pos += 6;
					break;
				case FlexCel.Core.TParsedTokenKind.CellReference:
				case FlexCel.Core.TParsedTokenKind.InvalidCellReference:
					// Row word at pos+1, column word (with the relative bits) at pos+3.
					AddPluralRule(tokens, token, ByteArrayConverter.GetUInt16(data, pos + 1), ByteArrayConverter.GetUInt16(data, pos + 2 + 1));
					pos += 4;
					break;
				case FlexCel.Core.TParsedTokenKind.RelativeCellReference:
					ParseProperty(tokens, token, ByteArrayConverter.GetUInt16(data, pos + 1), ByteArrayConverter.GetUInt16(data, pos + 2 + 1));
					pos += 4;
					break;
				case FlexCel.Core.TParsedTokenKind.RangeReference:
				case FlexCel.Core.TParsedTokenKind.InvalidRangeReference:
					NotNullSubtype(tokens, token, ByteArrayConverter.GetUInt16(data, pos + 1), ByteArrayConverter.GetUInt16(data, pos + 2 + 1), ByteArrayConverter.GetUInt16(data, pos + 4 + 1), ByteArrayConverter.GetUInt16(data, pos + 6 + 1));
					pos += 8;
					break;
				case FlexCel.Core.TParsedTokenKind.RelativeRangeReference:
					CanTemplate(tokens, token, ByteArrayConverter.GetUInt16(data, pos + 1), ByteArrayConverter.GetUInt16(data, pos + 2 + 1), ByteArrayConverter.GetUInt16(data, pos + 4 + 1), ByteArrayConverter.GetUInt16(data, pos + 6 + 1));
					pos += 8;
					break;
				case FlexCel.Core.TParsedTokenKind.SubExprArea:
					int rpcSizeP;
					// The end offset is pos + 7 plus the length word at pos+5. Example: pos 20
					// with length 12 gives 39. The type table is read at arrayPos, and arrayPos
					// then moves by the table's size.
					TestEnum(tokens, new FlexCel.Core.SspiPackage(token, ConvertLambda(data, arrayPos, out rpcSizeP), pos + 1 + 6 + ByteArrayConverter.GetUInt16(data, pos + 1 + 4)));
					arrayPos += rpcSizeP;
					pos += 6;
					break;
				case FlexCel.Core.TParsedTokenKind.SubExprError:
					TestEnum(tokens, new FlexCel.Core.Parsers(token, (TFlxFormulaErrorValue)data[pos + 1], pos + 1 + 6 + ByteArrayConverter.GetUInt16(data, pos + 1 + 4)));
					pos += 6;
					break;
				case FlexCel.Core.TParsedTokenKind.SubExprNoArea:
					TestEnum(tokens, new SpecialModel(token, pos + 1 + 6 + ByteArrayConverter.GetUInt16(data, pos + 1 + 4)));
					pos += 6;
					break;
				case FlexCel.Core.TParsedTokenKind.SubExprReference:
					// Short form: the length word is at pos+1, so the offset is pos + 3 + length.
					// Example: pos 20 with length 5 gives 28.
					TestEnum(tokens, new TreeFlattener(token, pos + 1 + 2 + ByteArrayConverter.GetUInt16(data, pos + 1)));
					pos += 2;
					break;
				case FlexCel.Core.TParsedTokenKind.SubExprNameArea:
					TestEnum(tokens, new FlexCel.Core.BadJob2(token, pos + 1 + 2 + ByteArrayConverter.GetUInt16(data, pos + 1)));
					pos += 2;
					break;
				case FlexCel.Core.TParsedTokenKind.SubExprNameNoArea:
					TestEnum(tokens, new NullLiteral(token, pos + 1 + 2 + ByteArrayConverter.GetUInt16(data, pos + 1)));
					pos += 2;
					break;
				case FlexCel.Core.TParsedTokenKind.CellReference3d:
				case FlexCel.Core.TParsedTokenKind.InvalidCellReference3d:
					int rowRangeEnd = ByteArrayConverter.GetUInt16(data, pos + 4 + 1);
					// A sheet word of 0xFFFF is turned into -1, the same marker that the comment
					// on NullableOf refers to.
					int sheetIdx = ByteArrayConverter.GetUInt16(data, pos + 1);
					if (sheetIdx == 0xFFFF)
						sheetIdx = -1;

					// The word at pos+3 is passed on as the row and the word at pos+5 as the
					// column word.
					int firstCol = ByteArrayConverter.GetUInt16(data, pos + 2 + 1);

					// When the external-reference table reports this sheet through IsChangeIntent,
					// the reference loses its sheet and becomes a plain cell token of the kind
					// FindUnique picks.
					if (ParentWindow != null && ParentWindow.IsChangeIntent(sheetIdx))
						AddPluralRule(tokens, FindUnique(token, baseToken), firstCol, rowRangeEnd);
					else
						PutExpires(tokens, token, sheetIdx, firstCol, rowRangeEnd);

					pos += 6;
					break;

				case FlexCel.Core.TParsedTokenKind.RangeReference3d:
				case FlexCel.Core.TParsedTokenKind.InvalidRangeReference3d:
					int sheetIdx2 = ByteArrayConverter.GetUInt16(data, pos + 1);
					if (sheetIdx2 == 0xFFFF)
						sheetIdx2 = -1;

					// Four words after the sheet word: first row, last row, first column, last
					// column, which makes 10 operand bytes with the sheet.
					int firstRow = ByteArrayConverter.GetUInt16(data, pos + 2 + 1);
					int lastRow = ByteArrayConverter.GetUInt16(data, pos + 4 + 1);
					int firstCol2 = ByteArrayConverter.GetUInt16(data, pos + 6 + 1);
					int lastCol = ByteArrayConverter.GetUInt16(data, pos + 8 + 1);

					if (ParentWindow != null && ParentWindow.IsChangeIntent(sheetIdx2))
						NotNullSubtype(tokens, FindUnique(token, baseToken), firstRow, lastRow, firstCol2, lastCol);
					else
						IntConst(tokens, token, sheetIdx2, firstRow, lastRow, firstCol2, lastCol);

					pos += 10;
					break;
				default:
					// Any kind not handled above fails the whole parse.
					return false;
			}
		    return true;
		}

        /// <summary>
        /// Moves a 3D kind to another kind by arithmetic on the raw token value, so any distance
        /// from the base kind is kept. Example: CellReference3d token 58 becomes 44 in name mode
        /// and 36 otherwise; token 90 becomes 76 or 68. Kinds other than the four 3D ones are
        /// returned unchanged.
        /// </summary>
        private FlexCel.Core.TParsedTokenKind FindUnique(FlexCel.Core.TParsedTokenKind token, FlexCel.Core.TParsedTokenKind baseToken)
		{
			switch(baseToken)
			{
				case FlexCel.Core.TParsedTokenKind.CellReference3d:
					if (NameContainer)
						return (FlexCel.Core.TParsedTokenKind)(token -  58 + 44);
					else
						return (FlexCel.Core.TParsedTokenKind)(token -  58 + 36);
				case FlexCel.Core.TParsedTokenKind.RangeReference3d:
					if (NameContainer)
						return(FlexCel.Core.TParsedTokenKind)(token -  59 + 45);
					else
						return (FlexCel.Core.TParsedTokenKind)(token -  59 + 37);
				case FlexCel.Core.TParsedTokenKind.InvalidCellReference3d:
					return (FlexCel.Core.TParsedTokenKind)(token - 60 + 42);
				case FlexCel.Core.TParsedTokenKind.InvalidRangeReference3d:
					return (FlexCel.Core.TParsedTokenKind)(token - 61 + 43);
				default:
					return token;
			}
		}


		/// <summary>
		/// Looks back at the tokens already parsed to find the value that ExecuteHandler returns.
		/// Only a NullableValues that is not an Authorize, and whose index falls within globals,
		/// leads to a name lookup. If that name has the "_xlfn." prefix and names a built-in
		/// function, it replaces function.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity")]
		private static void RunObservable(ByteConstant tokens, ref int argCount, TNameList globals, ref FlexCel.Core.TBuiltInFunctionDef function, AdoAdapter positions, ref bool hasAggregate)
		{
			TParsedTokenList ifmla = tokens.AcceptEvent();
			ifmla.AddEdgeToSEL();

			for (int i = 0; i < argCount; i++)
				ifmla.TestOneInt64();

			ifmla.ComposeEmail();

			FlexCel.Core.NullableValues v;
			v = ifmla.ExecuteHandler() as FlexCel.Core.NullableValues;
			if (v is FlexCel.Core.Authorize)
				return;

			if (v == null)
				return;

			// The index is 1-based: 0 or anything above the name count is ignored, and index 1
			// reads globals[0].
			if (v.Ldflda <= 0 || v.Ldflda > globals.h3afd4e0c73584368a0ef42f3ce351f21)
				return;
			string name = globals[v.Ldflda - 1].Name;

			// The first prefix is matched ignoring case. The "_xlws." check after it uses the
			// default comparison. Example: "_xlfn._xlws.X" becomes "X".
			if (name.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase))
			{
				string funcName = name.Substring("_xlfn.".Length);
				if (funcName.StartsWith("_xlws."))
					funcName = funcName.Substring("_xlws.".Length);

				FlexCel.Core.TBuiltInFunctionDef test = FlexCel.Core.BuiltInFunctionTable.GetByName(funcName);
				if (test != null)
				{
					// A LastTag of 515 sets hasAggregate for the caller.
					if (test.LastTag == 515)
						hasAggregate = true;
					function = test;
					// The token list and the position record are both cut to the size AssignTest
					// returns, and argCount drops by one to match.
					int size = ifmla.AssignTest();
                    tokens.SetLength(size);
					positions.SafeGetTypes(size);
					argCount--;
				}
			}
		}

		/// <summary>
		/// Reads a count word, then count records of four words each, so size = 2 + count * 8.
		/// Example: count 3 gives 26 bytes; count 0 gives an empty array and size 2. pos is a local
		/// copy, so the caller moves arrayPos itself.
		/// </summary>
		private FlexCel.Core.RpcType[] ConvertLambda(byte[] data, int pos, out int size)
		{
			int totalTypes = ByteArrayConverter.GetUInt16(data, pos);
			pos += 2;
			size = 2 + totalTypes * 8;
			FlexCel.Core.RpcType[] lostContext = new FlexCel.Core.RpcType[totalTypes];

			for (int i = 0; i < lostContext.Length; i++)
			{
				lostContext[i].TypeIdentity = ByteArrayConverter.GetUInt16(data, pos);
				pos += 2;
				lostContext[i].OutputPolicy = ByteArrayConverter.GetUInt16(data, pos);
				pos += 2;
				lostContext[i].ErrorHandlers = ByteArrayConverter.GetUInt16(data, pos);
				pos += 2;
				lostContext[i].TriggerField= ByteArrayConverter.GetUInt16(data, pos);
				pos += 2;
			}

			return lostContext;
		}

		/// <summary>
		/// Column and row counts are stored as one less than the real count. Example: byte 2 and
		/// word 0 give 3 columns and 1 row. Values are read row by row, and pos, which is the
		/// shared arrayPos, moves past all of them.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static Native32 NoValueLoose(FlexCel.Core.TParsedTokenKind token, byte[] data,ref int pos)
		{
			int numCols = unchecked((int)(data[pos] + 1u));
			int numRows = unchecked((int)(ByteArrayConverter.GetUInt16(data, pos + 1) + 1u));
			pos += 3;
			object[,] c = new object[numRows, numCols];

			for (int i = 0; i < numRows; i++)
				for (int j = 0; j < numCols; j++)
				{
					c[i,j] = GetAllTypes(data, ref pos);
				}

			return new Native32(token, c);
		}

		private static TFlxFormulaErrorValue GetFreeMemory(byte value)
		{
			return (TFlxFormulaErrorValue)value;
		}

		/// <summary>
		/// Any nonzero byte is true.
		/// </summary>
		private static bool AssertMany(byte value)
		{
			if (value == 0)
				return false;

			return true;
		}

		/// <summary>
		/// Reads a type byte followed by its value. Types 0, 1, 4 and 16 always take 8 bytes, even
		/// when only the first byte is used; strings take the length GetSession reports. Any other
		/// type byte goes to XlsMessages.ThrowException with ErrBadToken.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private static object GetAllTypes(byte[] data, ref int pos)
		{
			byte type = data[pos];
			pos++;

			switch(type)
			{
				case 0:
					pos += 8;
					return null;
				case 1:
					pos += 8;
					return BitConverter.ToDouble(data, pos - 8);
				case 2:
					long n;
					string ifmla;

					TRecordStrings.GetSession(true, data, pos,false, 0, out ifmla, out n);
					pos += (int)n;
					return ifmla;
				case 4:
                    pos += 8;
					return AssertMany(data[pos - 8]);
				case 16:
					pos += 8;
					return GetFreeMemory(data[pos - 8]);
				default:
					XlsMessages.ThrowException(XlsErr.ErrBadToken, type);
					return String.Empty;
			}
		}

		/// <summary>
		/// Reads a count word, then count + 1 words, adding offset to each. Example: count 2 yields
		/// 3 entries.
		/// </summary>
		private static int[] ReadMeta(byte[] data, int pos, int offset)
		{
			int[] result = new int[ByteArrayConverter.GetUInt16(data, pos) + 1];
			for (int i = 0; i < result.Length; i++)
				result[i] = offset + ByteArrayConverter.GetUInt16(data, pos + 2 * (i + 1));

			return result;
		}

		/// <summary>
		/// pos is the attribute's flag byte, just after the token byte. size starts at 3, covering
		/// the flag byte and one data word. Flags are tested in a fixed order and the first match
		/// wins, so a byte with both 0x10 and 0x04 set takes the 0x10 branch. Every path returns
		/// true.
		/// </summary>
		private bool BlobTypeHeader(ByteConstant tokens, byte[] data, int pos, ref int size)
		{
			size = 3;
			if ((data[pos] & 0x10) == 0x10)
			{
				TestEnum(tokens, FlexCel.Core.AXmlText.UnknownBang);
				return true;
			}

			if ((data[pos] & 0x40) == 0x40)
			{
				// The next two bytes and bit 0x01 of the flag byte are passed to the token cache,
				// which builds the token.
				TestEnum(tokens, Failure.PlusTest((ConferenceDao)data[pos + 1], data[pos + 2], (data[pos] & 0x01) == 0x01));
				return true;
			}

			if ((data[pos] & 0x01) == 0x01)
			{
				TestEnum(tokens, FlexCel.Core.TextTool.CachedInterest);
				return true;
			}

			if ((data[pos] & 0x02) == 0x02)
			{
				// The target is the byte offset pos + 3 plus the data word.
				TestEnum(tokens, new FlexCel.Core.HslaFunction(pos + size + ByteArrayConverter.GetUInt16(data, pos + 1)));
				return true;
			}

			if ((data[pos] & 0x04) == 0x04)
			{
				// A jump table with a count word of 2 holds 3 words, so size grows from 3 to 9.
				// The offsets are measured from pos + 3.
				size += (ByteArrayConverter.GetUInt16(data, pos + 1) + 1) * 2;
				TestEnum(tokens, new FlexCel.Core.Entity1(ReadMeta(data, pos + 1, pos + 3)));
				return true;
			}

			// A flag byte of 0 is handled like flag 0x08. The stored offset, 1 + pos + 3 + word,
			// is remapped later by Exception2.
			if ((data[pos] & 0x08) == 0x08 || data[pos] == 0)
			{
				TestEnum(tokens, new SearchCommands(1 + pos + size + ByteArrayConverter.GetUInt16(data, pos + 1)));
				return true;
			}

			return true;
		}

		/// <summary>
		/// Replaces the byte offsets stored in SearchCommands, Entity1 and BSONTypes tokens with
		/// the token counts that CleanName recorded at those offsets. Every offset must be one that
		/// CleanName recorded, including tokenEnd.
		/// </summary>
		private void Exception2(ByteConstant tokens, AdoAdapter positions)
		{
			for (int i = tokens.MoreOptions -1; i >= 0; i--)
			{
                SearchCommands node1 = tokens[i] as SearchCommands;
				if (node1 != null)
					node1.MessageBuffer = positions[node1.MessageBuffer];
				else
				{
					FlexCel.Core.Entity1 node2 = tokens[i] as FlexCel.Core.Entity1;
					if (node2 != null)
						for (int j = 0; j < node2.ComparisonMask.Length; j++)
							node2.ComparisonMask[j] = positions[node2.ComparisonMask[j]];
					else
					{
						FlexCel.Core.BSONTypes t = tokens[i] as FlexCel.Core.BSONTypes;
						if (t != null)
						{
							t.CatchBlockRole = positions[t.CatchBlockRole];
						}
					}
				}
			}
		}

		/// <summary>
		/// Set this before parsing so that 3D references to the sheets it reports are rewritten. If
		/// it is left null, those references are kept as they are.
		/// </summary>
		internal void ReadValues(TExternalReferences parentWindow)
		{
			this.ParentWindow = parentWindow;
		}
	}
}
