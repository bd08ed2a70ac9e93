/*
 * Decodes a byte-encoded formula into a token list held by a BaseTool. RaiseTick stores its
 * options in fields, then ImageSections walks the bytes and lets BuildTag read each token's
 * operands, move the cursor past them and append one token through EmptyIf and its wrappers. Array
 * and storyboard data are read through a second cursor that starts at the end of the token bytes.
 * Byte offsets recorded during the walk let Test3655Case4 rewrite the stored positions of some
 * tokens once all tokens exist. ParseBarrier must run before RaiseTick for its sheet set to change
 * how sheet references decode.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BuildConfig
	{
        /// <summary>
        /// Set from the relative argument on each RaiseTick call. It decides whether
        /// sheet-qualified references decode their row and column as signed offsets, and which kind
        /// Test2x0x0 picks.
        /// </summary>
        private bool _relative;
        /// <summary>
        /// Set on each RaiseTick call. BindParameter uses it to choose between FatalException and
        /// TakeClause.
        /// </summary>
        private bool _dataTable;
        /// <summary>
        /// Set on each RaiseTick call. It is passed to every function token built by ValidIfTrue
        /// and to the constant type that ListAll builds.
        /// </summary>
        private TypeRankPair _firstType;
        /// <summary>
        /// Keeps the low 8 bits of a column word, which hold the column. Bits 14 and 15 of that
        /// same word are the relative flags.
        /// </summary>
        private const int ColMask = 255;
        /// <summary>
        /// Null until ParseBarrier sets it. While null, every sheet-qualified reference is decoded
        /// as a three-dimensional token.
        /// </summary>
        private IndexEventArgs _removeRules;

        public BuildConfig()
        {
        }

        /// <summary>
        /// Decodes the len bytes from start and returns the finished token list. The out flags
        /// start false and are only set to true from inside BuildTag and CanDrag. If decoding fails
        /// in recovery mode, the failure is traced when tracing is on and an empty list is
        /// returned. Otherwise ErrBadFormula is raised with one-based coordinates, so row 0 and col
        /// 4 are reported as 1 and 5.
        /// </summary>
        public MemberBookmark RaiseTick(MvxTraceLevel context, int row, int col, byte[] data, int start, int len, bool relative, out bool hasRelative, out bool hasMembers, bool dataTable, TypeRankPair funcTypes)
        {
            hasRelative = false;
            hasMembers = false;
            _relative = relative;
            _dataTable = dataTable;
            // A fresh BaseTool on every call, so tokens from earlier calls never mix into this
            // result.
            var task = new BaseTool();
            _firstType = funcTypes;

            // The second offset is the exclusive end of the formula bytes. It also marks where the
            // trailing array data begins.
            if (!ImageSections(task, context, data, start, start + len, ref hasRelative, ref hasMembers))
            {
                if (context.Redundancies.IncludeNdc.RecoveryMode)
                {
                    if (FlexCelTrace.HasVariables)
                    {
                        FlexCelTrace.TestNotEquals(new TRecoveryInvalidFormulaTokens(XlsMessages.GetString(XlsErr.RecoveryInvalidFmla, new object[0]), context.Redundancies.IncludeNdc.ActiveFileName));
                    }
                    return new MemberBookmark(new FlexCel.Core.LeafUOct[0]);
                }
                XlsMessages.ThrowException(XlsErr.ErrBadFormula, new object[] { row + 1, col + 1, 0 });
            }

            return task.InputWithGuid();
        }

        /// <summary>
        /// Same as RaiseTick with dataTable false, for callers that do not need the relative or
        /// member flags.
        /// </summary>
        internal MemberBookmark TestMix(MvxTraceLevel context, int row, int col, byte[] data, int start, int len, bool relative, TypeRankPair funcTypes)
        {
            bool hasRelative, hasMembers;
            return RaiseTick(context, row, col, data, start, len, relative, out hasRelative, out hasMembers, false, funcTypes);
        }

        /// <summary>
        /// Every helper below ends here. Each one appends exactly one token to the task, so token
        /// order follows byte order.
        /// </summary>
        protected static void EmptyIf(BaseTool task, FlexCel.Core.LeafUOct token)
        {
            task.CreateTagSpan(token);
        }

        protected static void PushNS(BaseTool task, int value)
        {
            EmptyIf(task, new FakeReadIndex(value));
        }

        protected static void StoreNonce(BaseTool task, double value)
        {
            EmptyIf(task, new BaseContext(value));
        }

        protected static void MakeMacro(BaseTool task, string value)
        {
            EmptyIf(task, new FlexCel.Core.AMB_Settings(value, null, false));
        }

        protected static void SetValue2(BaseTool task, bool value)
        {
            EmptyIf(task, new InputState(value));
        }

        protected static void UpdateAll(BaseTool task, TFlxFormulaErrorValue value)
        {
            EmptyIf(task, new Parameter(value));
        }

        protected static void LineUp3(BaseTool task)
        {
            EmptyIf(task, CreateBundles.OriginalValue);
        }

        protected static void PrintText(BaseTool task, ExitKind token, int row, int colFlags)
        {
            // colFlags packs the column in its low byte. A clear bit 15 means the row is absolute
            // and a clear bit 14 means the column is absolute. The coordinates always go through
            // the mapping calls, whatever the flag bits say.
            EmptyIf(task, new VersionCommand(token, SpecialInput.TestMapByte(row), SpecialInput.ExecuteReader(colFlags & ColMask), (colFlags & 32768) == 0, (colFlags & 16384) == 0));
        }

        /// <summary>
        /// Splits a row word and a column-flags word into coordinates. An absolute part goes
        /// through the mapping calls. A relative part is read as a signed offset: row word 0xFFFF
        /// becomes -1, and column low byte 0xFE becomes -2 through the sbyte cast.
        /// </summary>
        private static void PrintMethods(int rowValue, int colFlags, out bool rowAbs, out bool colAbs, out int row, out int col)
        {
            rowAbs = (colFlags & 32768) == 0;
            colAbs = (colFlags & 16384) == 0;
            row = rowAbs ? SpecialInput.TestMapByte(rowValue) : (short)rowValue;
            col = colAbs ? SpecialInput.ExecuteReader(colFlags & ColMask) : (sbyte)(colFlags & ColMask);
        }

        /// <summary>
        /// Single-cell reference whose relative parts are offsets, decoded by PrintMethods.
        /// </summary>
        protected static void StoreDurably(BaseTool task, ExitKind token, int rowValue, int colFlags)
        {
            bool rowAbs, colAbs;
            int row, col;
            PrintMethods(rowValue, colFlags, out rowAbs, out colAbs, out row, out col);
            EmptyIf(task, new LeafList(token, row, col, rowAbs, colAbs, MockHelper.TimeSeconds));
        }

        /// <summary>
        /// Area reference. Both corners are always mapped as absolute coordinates, and only the
        /// flag bits record which parts are relative.
        /// </summary>
        protected static void GetMyself(BaseTool task, ExitKind token, int row1, int row2, int col1, int col2)
        {
            EmptyIf(task, new FlexCel.Core.RuntimeOS(token, SpecialInput.TestMapByte(row1), SpecialInput.ExecuteReader(col1 & ColMask), (col1 & 32768) == 0, (col1 & 16384) == 0, SpecialInput.TestMapByte(row2), SpecialInput.ExecuteReader(col2 & ColMask), (col2 & 32768) == 0, (col2 & 16384) == 0));
        }

        /// <summary>
        /// Area counterpart of StoreDurably. Each corner is decoded by PrintMethods, so relative
        /// parts become signed offsets.
        /// </summary>
        protected static void ProcessEntry(BaseTool task, ExitKind token, int row1Value, int row2Value, int col1Flags, int col2Flags)
        {
            bool row1Abs, col1Abs;
            int row1, col1;
            PrintMethods(row1Value, col1Flags, out row1Abs, out col1Abs, out row1, out col1);
            bool row2Abs, col2Abs;
            int row2, col2;
            PrintMethods(row2Value, col2Flags, out row2Abs, out col2Abs, out row2, out col2);
            EmptyIf(task, new FieldsBuilder(token, row1, col1, row1Abs, col1Abs, row2, col2, row2Abs, col2Abs, MockHelper.TimeSeconds));
        }

        /// <summary>
        /// Sheet-qualified single cell. With _relative set, the coordinates come from PrintMethods
        /// as possible offsets and a CodeException token is built. Otherwise they are mapped as
        /// absolute and an Output1 token is built.
        /// </summary>
        private void LoggerNameTest(BaseTool task, ExitKind token, int sheet, int rowValue, int colFlags)
        {
            if (_relative)
            {
                bool rowAbs, colAbs;
                int row, col;
                PrintMethods(rowValue, colFlags, out rowAbs, out colAbs, out row, out col);
                EmptyIf(task, new CodeException(token, sheet, row, col, rowAbs, colAbs, MockHelper.TimeSeconds));
                return;
            }
            EmptyIf(task, new Output1(token, sheet, SpecialInput.TestMapByte(rowValue), SpecialInput.ExecuteReader(colFlags & ColMask), (colFlags & 32768) == 0, (colFlags & 16384) == 0));
        }

        /// <summary>
        /// Sheet-qualified area, with the same choice between offsets and absolute mapping as
        /// LoggerNameTest.
        /// </summary>
        private void DoMiter(BaseTool task, ExitKind token, int sheet, int row1Value, int row2Value, int col1Flags, int col2Flags)
        {
            if (_relative)
            {
                bool row1Abs, col1Abs;
                int row1, col1;
                PrintMethods(row1Value, col1Flags, out row1Abs, out col1Abs, out row1, out col1);
                bool row2Abs, col2Abs;
                int row2, col2;
                PrintMethods(row2Value, col2Flags, out row2Abs, out col2Abs, out row2, out col2);
                EmptyIf(task, new OptsHelper(token, sheet, row1, col1, row1Abs, col1Abs, row2, col2, row2Abs, col2Abs, MockHelper.TimeSeconds));
                return;
            }
            EmptyIf(task, new ArraySeq_char(token, sheet, SpecialInput.TestMapByte(row1Value), SpecialInput.ExecuteReader(col1Flags & ColMask), (col1Flags & 32768) == 0, (col1Flags & 16384) == 0, SpecialInput.TestMapByte(row2Value), SpecialInput.ExecuteReader(col2Flags & ColMask), (col2Flags & 32768) == 0, (col2Flags & 16384) == 0));
        }

        /// <summary>
        /// The three listed kinds map to shared instances. Any other kind gets a new QiskitDriver
        /// built with 2 and the token.
        /// </summary>
        protected static void ParseTopLevel(BaseTool task, ExitKind token)
        {
            switch (token)
            {
                case ExitKind.OpenCurlyBrace:
                    EmptyIf(task, MathReference.WholeDocument);
                    return;
                case ExitKind.Child:
                    EmptyIf(task, GenericArg.Position2);
                    return;
                case ExitKind.ResultMessage:
                    EmptyIf(task, Subscription.ComparisonMask);
                    return;
                default:
                    EmptyIf(task, new QiskitDriver(2, token));
                    return;
            }
        }

        protected static void AsXmlDocument(BaseTool task, TOperator op)
        {
            EmptyIf(task, BaseTool.ReadStringInfo(op));
        }

        /// <summary>
        /// The argument count and funcTypes are handed to BaseTool.GetTimeout, which builds the
        /// function token.
        /// </summary>
        protected static void ValidIfTrue(BaseTool task, ExitKind token, NewExpr func, byte argCount, TypeRankPair funcTypes)
        {
            FlexCel.Core.LeafUOct ptg = BaseTool.GetTimeout(token, func, argCount, funcTypes);
            EmptyIf(task, ptg);
        }

        private void BindParameter(BaseTool task, int row, int col)
        {
            if (_dataTable)
            {
                EmptyIf(task, new FatalException(row, col));
                return;
            }
            EmptyIf(task, new TakeClause(row, col));
        }

        private static void AddReader(BaseTool task, int row, int col)
        {
            EmptyIf(task, new FlexCel.Core.ClipperBase(row, col));
        }

        /// <summary>
        /// startPosition is the exclusive end of the token bytes, not a start. The loop's own
        /// increment skips each token byte, while BuildTag skips its operands. For example, a
        /// LastModified token at offset 10 reads bytes 11 and 12, adds 2, and the next token is
        /// read at 13. If any token fails, the task is given DeferredQuery and false is returned.
        /// </summary>
        private bool ImageSections(BaseTool task, MvxTraceLevel contextRef, byte[] fmla, int ptr, int startPosition, ref bool allowRelative, ref bool members)
		{
            int i = ptr;
            // Second cursor for array and storyboard payloads, which sit after the token bytes. It
            // is advanced only by the cases that read those payloads.
            int mptr = startPosition;
            var result = new MouseLLHook();
			for (; i<startPosition; i++)
			{
			    // Hands result the byte offset and the current token count before each token is
			    // added, so byte offsets stored in tokens can later be looked up in result.
			    result.DerefWraps(i, task.CurrentRuleSet);
				byte tk = fmla[i];

				// cc is the base kind that selects the case, and realTk keeps the raw byte so
				// tokens keep their exact variant.
				ExitKind cc = FlexCel.Core.LeafUOct.IntRangeTest((ExitKind)tk);

                ExitKind realTk = (ExitKind)fmla[i];
                TUnsupportedFormulaErrorType lastError = TUnsupportedFormulaErrorType.FormulaTooComplex;
			    string args = null;
                if (!BuildTag(task, result, contextRef, cc, realTk, fmla, ref i, ref mptr, ref lastError, ref args, ref allowRelative, ref members))
			    {
			        task.DeferredQuery();
			        return false;
			    }
            }

		    // Records the end offset as well, so stored positions that point just past the last
		    // token can still be looked up.
		    result.DerefWraps(i, task.CurrentRuleSet);
		    // Must run after the final recording above, because it looks up stored positions in
		    // result.
		    Test3655Case4(task, result);
		    return true;
		}

		/// <summary>
		/// Handles the token at fmla[i]: reads its operands, appends its token, and leaves i on the
		/// last byte it used. Returning false stops the whole decode. Unlisted kinds, AdminPass and
		/// TheOutputCache all return false.
		/// </summary>
		private bool BuildTag(BaseTool task, 
            MouseLLHook result,
            MvxTraceLevel context, 
            ExitKind baseTk,
            ExitKind grLocalTk, 
            byte[] fmla, ref int i, ref int mPtr,
            ref TUnsupportedFormulaErrorType lastError, ref string args,
            ref bool allowRelative,
            ref bool members)
		{
            switch (baseTk)
			{
				#region Tokens
					
				#region Prefixes
				case ExitKind.TypeNamePrefix:
					// Two 16-bit values follow the token byte, a row at i+1 and a column at i+3, 4
					// bytes in all.
					AddReader(task, FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1), FlexCel.Core.HexFixture.ApplyWith(fmla, i + 3));

					i += 4;
					break;

				case ExitKind.GreenChannel:
                    BindParameter(task, FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1), FlexCel.Core.HexFixture.ApplyWith(fmla, i + 3));

					i += 4;
					break;
				#endregion

                case ExitKind.SUCCESSFUL: 
				case ExitKind.XOrigin:
				case ExitKind.GossipTimeout:
                case ExitKind.MetadataSystem:
                case ExitKind.NoLocal:
                case ExitKind.FieldOffsets:
                case ExitKind.UrlResolver:
                case ExitKind.UpdateAccount:
                case ExitKind.Position1:
                case ExitKind.DataProperty:
                case ExitKind.AMOUNT:
                    case ExitKind.Unreachable:
                case ExitKind.CoreService:
                case ExitKind.Volatiles:
                case ExitKind.SizeBuf:
                    AsXmlDocument(task, (TOperator)baseTk);
					break;

                case ExitKind.PARAMS:
                    LineUp3(task);
					break;

                case ExitKind.OpenCurlyBrace:
                case ExitKind.Child:
                case ExitKind.ResultMessage:
                    ParseTopLevel(task, baseTk);
					break;

                case ExitKind.ChunkPool:
                    EmptyIf(task, SpecificWriter.MemorySet);
					break;

                case ExitKind.Resource:
					long sConsumed;
					string s;
                    // The string starts after the token byte. sConsumed gives how many bytes it
                    // used, and i moves past all of them.
                    QueueStats.EmitEquality(false, fmla, i + 1, false, 0L, out s, out sConsumed);
					MakeMacro(task, s);
					i += (int)sConsumed;
					break;

                case ExitKind.JobsToDelete:
					int fallbackConsumed = 0;
                    // ListAll reports in fallbackConsumed how many operand bytes it used: 3, or
                    // more when it reads a table.
                    if (!ListAll(task, fmla, i + 1, ref fallbackConsumed))
					{
						return false;
					}
					i += fallbackConsumed;
					break;

                case ExitKind.AdminPass:
					return false;

                case ExitKind.TheOutputCache:
					return false;

                case ExitKind.SystemStats:
                    // One operand byte, read as an error value.
                    UpdateAll(task, (TFlxFormulaErrorValue)fmla[i + 1]);
					i += 1;
					break;

                case ExitKind.ArrayType:
                    // One operand byte. Only the value 1 gives true.
                    SetValue2(task, fmla[i + 1] == 1);
					i += 1;
					break;

                case ExitKind.LastModified:
                    PushNS(task, FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1));
					i += 2;
					break;

                case ExitKind.StringTable:
                    StoreNonce(task, BitConverter.ToDouble(fmla, i + 1));
					i += 8;
					break;

                case ExitKind.RequireSuccess:
                    // The token stream holds 7 operand bytes here. The array values are read at
                    // mPtr, which GetScriptState moves past them.
                    EmptyIf(task, GetScriptState(grLocalTk, fmla, ref mPtr));
					i += 3 + 4;
					break;

                case ExitKind.Func:
                    bool cell;
                    // The 2-byte function index must be known. If the lookup fails, the whole
                    // formula is rejected.
                    var ptg = AstBuilder.GetPrecedence(FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1), out cell);

				    if (!cell) return false;
                    // This kind carries no count byte, so the argument count comes from
                    // ptg.Indexed.
                    ValidIfTrue(task, grLocalTk, ptg, (byte)ptg.Indexed, _firstType);
                    i += 2;
					break;

                case ExitKind.Culture:
                    bool tAttr;
					int pos = FlexCel.Core.HexFixture.ApplyWith(fmla, i + 2);

                    var ptgAttr = AstBuilder.GetPrecedence(pos, out tAttr);

                    // The first operand byte holds the argument count in its low 7 bits, so 0x83
                    // gives 3. The 2-byte function index follows at i+2.
                    int aByte = (fmla[i+1] & 127);
                    if (!tAttr)
					{
				        // An unknown index is not rejected here. A function is built by
				        // TestGenerate from the raw index instead.
				        ValidIfTrue(task, grLocalTk, AstBuilder.TestGenerate(pos), (byte)aByte, _firstType);
					}
					else
					{
				        if (ptgAttr.ServiceCtor == 344)
				        {
				            // Sets the caller's hasRelative flag through the ref chain back to
				            // RaiseTick.
				            allowRelative = true;
				        }

				        if (ptgAttr.ServiceCtor == 255)
                        {
                            // May replace ptgAttr with a named function and lower aByte by one, so
                            // both must be updated before the token is built.
                            CanDrag(task, ref aByte, context, ref ptgAttr, result, ref members);
                        }

                        ValidIfTrue(task, grLocalTk, ptgAttr, (byte)aByte, _firstType);
                    }

                    i += 3;
					break;

                case ExitKind.Log4netLogger:
                    // Reads a 16-bit value at i+1, yet skips 4 operand bytes.
                    EmptyIf(task, new SentimentScore(grLocalTk, FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1)));
					i += 4;
					break;

                case ExitKind.Counter:
                    // Two 16-bit values at i+1 and i+3, in a 6-byte operand block.
                    EmptyIf(task, new TextNode(grLocalTk, FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1), FlexCel.Core.HexFixture.ApplyWith(fmla, i + 3)));
					i += 6;
					break;

                case ExitKind.Duration: case ExitKind.AccessPolicy:
                    // Row word at i+1 and column-flags word at i+3.
                    PrintText(task, grLocalTk, FlexCel.Core.HexFixture.ApplyWith(fmla, i+1), FlexCel.Core.HexFixture.ApplyWith(fmla, i+2+1));
					i += 4;
					break;

                case ExitKind.LocalPath:
		            StoreDurably(task, grLocalTk, FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1), FlexCel.Core.HexFixture.ApplyWith(fmla, i + 2 + 1));
					i += 4;
					break;

                case ExitKind.UniqueColumns: case ExitKind.Extensions:
                    // Operand order is row1, row2, col1, col2, each 16 bits, at i+1, i+3, i+5 and
                    // i+7.
                    GetMyself(task, grLocalTk, FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1), FlexCel.Core.HexFixture.ApplyWith(fmla, i + 2+1), FlexCel.Core.HexFixture.ApplyWith(fmla, i + 4+1), FlexCel.Core.HexFixture.ApplyWith(fmla, i + 6+1));
                    i += 8;
					break;

                case ExitKind.RealNameOffset:
                    ProcessEntry(task, grLocalTk, FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1), FlexCel.Core.HexFixture.ApplyWith(fmla, i + 2+1), FlexCel.Core.HexFixture.ApplyWith(fmla, i + 4+1), FlexCel.Core.HexFixture.ApplyWith(fmla, i + 6+1));
                    i += 8;
					break;

                case ExitKind.WriteToStream:
                    int consumed;
                    // The storyboard is read at mPtr, which then moves past it. The stored
                    // position is the byte offset after this token's 6 operand bytes plus the
                    // 16-bit value at i+5.
                    EmptyIf(task, new FlexCel.Core.TBaseFormulaParser(grLocalTk, GetStoryboard(fmla, mPtr, out consumed), i + 1 + 6 + FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1 + 4)));
					mPtr += consumed;
					i += 2 + 4;
					break;

                case ExitKind.ApiPath:
                    // Same position rule as the storyboard case, with an error byte read at i+1.
                    EmptyIf(task, new FlexCel.Core.HttpParameter(grLocalTk, (TFlxFormulaErrorValue)fmla[i + 1], i + 1 + 6 + FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1 + 4)));
					i += 2 + 4;
					break;

                case ExitKind.CreateAlways:
                    EmptyIf(task, new WhereClause(grLocalTk, i + 1 + 6 + FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1 + 4)));
					i += 2 + 4;
					break;

                case ExitKind.InvalidAmount:
                    // The stored position is the offset just after the 2 operand bytes plus the
                    // 16-bit value at i+1. For example, token at 20 with value 5 gives 20+3+5 =
                    // 28.
                    EmptyIf(task, new PlacedSurface(grLocalTk, i + 1 + 2 + FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1)));
					i += 2;
					break;

                case ExitKind.AskForDetail:
                    EmptyIf(task, new SetHandler(grLocalTk, i + 1 + 2 + FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1)));
					i += 2;
					break;

                case ExitKind.IntervalUnit:
                    EmptyIf(task, new ViewRenderer(grLocalTk, i + 1 + 2 + FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1)));
					i += 2;
					break;

                case ExitKind.MaxEvents: case ExitKind.OutputSave:
                    // Operands are sheet at i+1, row at i+3 and column flags at i+5.
                    int tokenId = FlexCel.Core.HexFixture.ApplyWith(fmla, i + 2 * 2 + 1);
                    int sheetIndex = FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1);
                    int subId = FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1 * 2 + 1);

                    // When ParseBarrier gave a set and it accepts this sheet index, the sheet is
                    // dropped and the token is re-kinded as a plain reference. Otherwise a
                    // sheet-qualified token is built.
                    if (_removeRules != null && _removeRules.AnalyzeCtor(sheetIndex))
                    {
                        PrintText(task, Test2x0x0(grLocalTk, baseTk), subId, tokenId);
                    }
                    else
                    {
						LoggerNameTest(task, grLocalTk, sheetIndex, subId, tokenId);
					}

                    i += 3 * 2;
					break;

                case ExitKind.DefaultVisible: case ExitKind.BaseValue:
                    // Sheet followed by row1, row2, col1 and col2, ten operand bytes in all.
                    int id1 = FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1);
                    int id2 = FlexCel.Core.HexFixture.ApplyWith(fmla, i + 1*2 + 1);
                    int id3 = FlexCel.Core.HexFixture.ApplyWith(fmla, i + 2*2 + 1);
                    int id4 = FlexCel.Core.HexFixture.ApplyWith(fmla, i + 3*2 + 1);
                    int id5 = FlexCel.Core.HexFixture.ApplyWith(fmla, i + 4*2 + 1);

                    if (_removeRules != null && _removeRules.AnalyzeCtor(id1))
                    {
				        GetMyself(task, Test2x0x0(grLocalTk, baseTk), id2, id3, id4, id5);
                    }
                    else
			        {
                        DoMiter(task, grLocalTk, id1, id2, id3, id4, id5);
                    }

                    i += 5 * 2;
			        break;

                default:
					return false;
				#endregion
			}

			return true;
		}

        /// <summary>
        /// Re-kinds a sheet-qualified token by moving it from one base number to another, keeping
        /// its distance above the base. For example, with _relative set, a MaxEvents raw value of
        /// 90 becomes 90-58+44 = 76. Other base kinds return the token unchanged.
        /// </summary>
        private ExitKind Test2x0x0(ExitKind token, ExitKind baseToken)
        {
            switch (baseToken)
            {
                case ExitKind.MaxEvents:
                    if (_relative)
                    {
                        return (ExitKind)((int)token - 58 + 44);
                    }
                    return (ExitKind)((int)token - 58 + 36);

                case ExitKind.DefaultVisible:
                    if (_relative)
                    {
                        return (ExitKind)((int)token - 59 + 45);
                    }
                    return (ExitKind)((int)token - 59 + 37);

                case ExitKind.OutputSave:
                    return (ExitKind)((int)token - 60 + 42);

                case ExitKind.BaseValue:
                    return (ExitKind)((int)token - 61 + 43);

                default:
                    return token;
            }
        }

        /// <summary>
        /// Runs for the function that ServiceCtor 255 selects. It uses calls on the token list,
        /// including one MediaBubbling5 per argument, and then checks the token that GetFreeMem
        /// returns. Only a SentimentScore that is not a TextNode, whose ResourceHash falls in
        /// 1..PropertyList, is used as a one-based index into context. If its name starts with
        /// "_xlfn." in any case, the rest of the name is looked up. For "_xlfn.ABC", the lookup is
        /// for "ABC".
        /// </summary>
        private static void CanDrag(BaseTool task, ref int argCount, MvxTraceLevel context, ref NewExpr func, MouseLLHook result, ref bool members)
        {
            MemberBookmark tokens = task.InputWithGuid();
            tokens.PerformRight();
            for (int k = 0; k < argCount; k++)
            {
                tokens.MediaBubbling5();
            }
            tokens.UnmapMember();

            var nameToken = tokens.GetFreeMem() as SentimentScore;
            if (nameToken is TextNode)
            {
                return;
            }
            if (nameToken == null)
            {
                return;
            }
            if (nameToken.ResourceHash <= 0 || nameToken.ResourceHash > context.PropertyList)
            {
                return;
            }

            string name = context[nameToken.ResourceHash - 1].AnyElement;
            if (name.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase))
            {
                NewExpr futureFunc = AstBuilder.GetAndSet(name.Substring("_xlfn.".Length));
                if (futureFunc != null)
                {
                    if (futureFunc.ServiceCtor == 515)
                    {
                        // Sets the caller's hasMembers flag through the ref chain back to
                        // RaiseTick.
                        members = true;
                    }
                    func = futureFunc;
                    int position = tokens.Test1x2x0();
                    // The position from Test1x2x0 is passed to both the task and result so they
                    // stay in step. argCount then drops by one, since the name token is no longer
                    // counted as an argument.
                    task.IsPrivate(position);
                    result.ErrorMessage2(position);
                    argCount--;
                }
            }
        }

        /// <summary>
        /// Reads a 16-bit count and then count records of four 16-bit fields. consumed is 2 + 8 per
        /// record, so a count of 3 uses 26 bytes.
        /// </summary>
        private Composer[] GetStoryboard(byte[] buf, int startPosition, out int consumed)
        {
            int count = FlexCel.Core.HexFixture.ApplyWith(buf, startPosition);
            startPosition += 2;
            consumed = 2 + count * 8;
            var ret = new Composer[count];

            for (int i = 0; i < count; i++)
            {
                ret[i].ParamForceKey = FlexCel.Core.HexFixture.ApplyWith(buf, startPosition);
                startPosition += 2;
                ret[i].AlreadExists = FlexCel.Core.HexFixture.ApplyWith(buf, startPosition);
                startPosition += 2;
                ret[i].RetryCount = FlexCel.Core.HexFixture.ApplyWith(buf, startPosition);
                startPosition += 2;
                ret[i].KeywordsVar = FlexCel.Core.HexFixture.ApplyWith(buf, startPosition);
                startPosition += 2;
            }
            return ret;
        }

        /// <summary>
        /// The header is a column byte and a 16-bit row word, both stored one less than the real
        /// size. A byte of 1 and a word of 2 give 2 columns and 3 rows. ReadToken then reads 6
        /// values row by row, and i, which is the caller's mPtr, ends after the last one.
        /// </summary>
        private static AdalConfig GetScriptState(ExitKind fileType, byte[] buf, ref int i)
        {
            int cols = buf[i] + 1;
            int rows = FlexCel.Core.HexFixture.ApplyWith(buf, i + 1) + 1;
            i += 3;
            var ret = new object[rows, cols];

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    ret[r, c] = ReadToken(buf, ref i);
                }
            }

            return new AdalConfig(fileType, ret);
        }

        private static TFlxFormulaErrorValue ObjectEvents(byte b)
        {
            return (TFlxFormulaErrorValue)b;
        }

        private static bool ZeroInZeroOut(byte parammask)
        {
            return parammask != 0;
        }

        /// <summary>
        /// Each value is a type byte plus its payload. Strings use the length that EmitEquality
        /// reports. Every other type uses exactly 8 bytes, of which only the first is read for bool
        /// and error values. An unknown type byte raises ErrBadToken.
        /// </summary>
        private static object ReadToken(byte[] buf, ref int i)
        {
            byte token = buf[i];
            i++;
            switch (token)
            {
                case 2:
                    long len;
                    string s;
                    QueueStats.EmitEquality(true, buf, i, false, 0L, out s, out len);
                    i += (int)len;
                    return s;
                case 0:
                    i += 8;
                    return null;
                case 1:
                    i += 8;
                    return BitConverter.ToDouble(buf, i - 8);
                case 4:
                    i += 8;
                    // Any nonzero first payload byte counts as true.
                    return ZeroInZeroOut(buf[i - 8]);
                case 16:
                    i += 8;
                    return ObjectEvents(buf[i - 8]);
                default:
                    XlsMessages.ThrowException(XlsErr.ErrBadToken, new object[] { token });
                    return string.Empty;
            }
        }

        /// <summary>
        /// The first word holds the entry count minus one, and the entries follow in 16-bit steps.
        /// A count word of 1 gives 2 entries, read at startPosition+2 and +4, each added to
        /// initValue.
        /// </summary>
        private static int[] TypedCreate(byte[] buf, int startPosition, int initValue)
        {
            int cant = FlexCel.Core.HexFixture.ApplyWith(buf, startPosition) + 1;

            var ret = new int[cant];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = initValue + FlexCel.Core.HexFixture.ApplyWith(buf, startPosition + 2 * (i + 1));
            }
            return ret;
        }

        /// <summary>
        /// The flag byte is tested in a fixed order: 16, 64, 1, 2, 4, then 8 or zero. The first
        /// match wins, so a byte with both 1 and 2 set yields only the bit-1 token. consumed starts
        /// at 3, for the flag byte and a 16-bit operand. If no bit matches, nothing is appended and
        /// true is still returned.
        /// </summary>
        private bool ListAll(BaseTool task, byte[] grbit, int startPosition, ref int consumed)
        {
            consumed = 3;

            if ((grbit[startPosition] & 16) == 16)
            {
                EmptyIf(task, TEvaluationId.OneByteOpCode);
                return true;
            }

            if ((grbit[startPosition] & 64) == 64)
            {
                // The byte after the flags gives the type, and the next byte is passed on. Bit 1
                // of the flags byte becomes the boolean argument.
                EmptyIf(task, _firstType.ConstantType((RoleAssignment)grbit[startPosition + 1], grbit[startPosition + 2], (grbit[startPosition] & 1) == 1));
                return true;
            }

            if ((grbit[startPosition] & 1) == 1)
            {
                EmptyIf(task, Event1.WordList);
                return true;
            }

            if ((grbit[startPosition] & 2) == 2)
            {
                EmptyIf(task, new OrderUpdated(startPosition + consumed + FlexCel.Core.HexFixture.ApplyWith(grbit, startPosition + 1)));
                return true;
            }

            if ((grbit[startPosition] & 4) == 4)
            {
                // Adds the table size to the 3 base bytes. A table count word of 1 gives 3 + 2*2 =
                // 7 bytes. Each entry is stored as a position relative to startPosition+3.
                consumed += (FlexCel.Core.HexFixture.ApplyWith(grbit, startPosition + 1) + 1) * 2;
                EmptyIf(task, new SizeQualifier(TypedCreate(grbit, startPosition + 1, startPosition + 3)));
                return true;
            }

            if ((grbit[startPosition] & 8) == 8 || grbit[startPosition] == 0)
            {
                // The stored position is one past the operand block plus the 16-bit value.
                // Test3655Case4 later rewrites it through result.
                EmptyIf(task, new FlexCel.Core.SparkleUI(1+startPosition + consumed + FlexCel.Core.HexFixture.ApplyWith(grbit, startPosition + 1)));
                return true;
            }

            return true;
        }

        /// <summary>
        /// Walks the tokens from last to first. For SparkleUI, SizeQualifier and HookProc tokens,
        /// every byte position they hold is replaced with the value result gives for it. Other
        /// token kinds are left as they are.
        /// </summary>
        private void Test3655Case4(BaseTool emmet, MouseLLHook result)
        {
            for (int i = emmet.CurrentRuleSet - 1; i >= 0; i--)
            {
                var np = emmet[i] as FlexCel.Core.SparkleUI;
                if (np != null)
                {
                    np.CallbackSwitch = result[np.CallbackSwitch];
                    continue;
                }

                var cfNp = emmet[i] as SizeQualifier;
                if (cfNp != null)
                {
                    for (int j = 0; j < cfNp.IsDismissed.Length; j++)
                    {
                        cfNp.IsDismissed[j] = result[cfNp.IsDismissed[j]];
                    }
                    continue;
                }

                var rangePtgNp = emmet[i] as FlexCel.Core.HookProc;
                if (rangePtgNp != null)
                {
                    rangePtgNp.MdFamORAssem = result[rangePtgNp.MdFamORAssem];
                    continue;
                }
            }
        }

        /// <summary>
        /// Kept until it is replaced. Only the two sheet-qualified cases in BuildTag read it, and a
        /// null value makes them always build sheet tokens.
        /// </summary>
        internal void ParseBarrier(IndexEventArgs removeRules)
        {
            _removeRules = removeRules;
        }
	}
}
