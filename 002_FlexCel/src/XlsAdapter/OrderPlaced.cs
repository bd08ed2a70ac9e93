/*
 * Decodes a byte range holding a formula token stream into a list of token objects and returns
 * that list converted by SafeToString. BinaryRead sets per-parse state (MembersByName, HmacSha256,
 * Drvdcls) and then calls TestPopFirst, which walks the bytes one token at a time. For each token,
 * RunWithTimeout reads the operands, adds one token object through Test1x0 and moves the cursor
 * past those operands. Array and constant data is read from a second cursor that starts at the end
 * of the token range. After the walk, FromCategory turns byte offsets stored in jump-style tokens
 * into the positions recorded during the walk.
 */
using System;
using System.Text;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class OrderPlaced
	{
		/// <summary>
		/// Copied from ReflectionEx on each BinaryRead call. It selects the coordinate decoding in
		/// CompileExpr and TryRaven and the offsets used by ReadCurrent.
		/// </summary>
		bool MembersByName;
		/// <summary>
		/// Copied from CastTypeToken on each BinaryRead call. It picks TiltBehavior over
		/// FavoriteSite in InMonth. FindToken always passes false.
		/// </summary>
		bool HmacSha256;
		/// <summary>
		/// Stays null until ProcessBuffers is called. While it is null, the Navigator, HeapList,
		/// NoEdit and DataSet cases always take the CompileExpr or TryRaven path.
		/// </summary>
		ValueResolver BaseRuleSet = null;

		/// <summary>
		/// Kept so GetSetting1 and the Space branch of TestMoveLeft can use the adapter given to
		/// the current BinaryRead call.
		/// </summary>
		EmailAdapter Drvdcls = null;
		/// <summary>
		/// Mask for the low byte of a packed value. The bits above it are tested separately as
		/// 0x8000 and 0x4000.
		/// </summary>
		private const int Secondary = 255;

		public OrderPlaced()
		{
		}

		/// <summary>
		/// MenuIcon is the first byte and FilterStart is the length, so parsing covers [MenuIcon,
		/// MenuIcon + FilterStart). ValuePlusOne and Statuses are reset here and can only be set to
		/// true by the MasterColumn case.
		/// </summary>
		public BaseClass BinaryRead(IndexMap InnerRoot, int SecureTcpPort, int FieldHandle, byte[] Amounts, int MenuIcon, int FilterStart, bool ReflectionEx, out bool ValuePlusOne, out bool Statuses, bool CastTypeToken, EmailAdapter NeedTime)
		{
			ValuePlusOne = false;
			Statuses = false;
			MembersByName = ReflectionEx; HmacSha256 = CastTypeToken;
			ListAuto ha = new ListAuto();

			Drvdcls = NeedTime;

			if (!TestPopFirst(ha, InnerRoot, Amounts, MenuIcon, MenuIcon + FilterStart, ref ValuePlusOne, ref Statuses))
			{
				// With recovery mode on, a bad token stream does not stop the load. The event is
				// traced and a one-token result from RealTimer.TestUpload is returned.
				if (InnerRoot.RootDirectory.CreatingStream.RecoveryMode) 
				{
					if (FlexCelTrace.HasListeners)
					{
						FlexCelTrace.Write(new TRecoveryInvalidFormulaTokens(XlsMessages.GetString(XlsErr.RecoveryInvalidFmla), InnerRoot.RootDirectory.CreatingStream.ActiveFileName));
					}
					return new BaseClass(RealTimer.TestUpload<CheckIdWindow>());
				}

				// SecureTcpPort and FieldHandle are reported one-based.
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, SecureTcpPort + 1, FieldHandle + 1, 0);
			}
			return ha.SafeToString();
		}

		/// <summary>
		/// Used for defined names. Name must be a ptg.
		/// </summary>
		internal BaseClass FindToken(IndexMap ExtraParam, int AutoFlush, int ArrayIndex, byte[] ReadPreference, int DataSubtypeId, int Predecessor, bool DownloadedPath, EmailAdapter TheInt1)
		{
			bool HandlerReset;
			bool HandlerContinue;

			// The two flag results are discarded and CastTypeToken is forced to false, so InMonth
			// always builds FavoriteSite here.
			return BinaryRead(ExtraParam, AutoFlush, ArrayIndex, ReadPreference, DataSubtypeId, Predecessor, DownloadedPath, out HandlerReset, out HandlerContinue, false, TheInt1);
		}

		/// <summary>
		/// Every token builder in this class adds its token through this one call, so the list
		/// grows in the same order as the bytes are read.
		/// </summary>
		protected static void Test1x0(ListAuto SizeLimit, CheckIdWindow CanThrow)
		{
			SizeLimit.RunAsPrompt(CanThrow);
		}

		protected static void SumAggregate(ListAuto ImageSize, int IsConstant) 
		{
			Test1x0(ImageSize, new ErrorPipeline(IsConstant));
		}

		protected static void FindFile(ListAuto DependencyType, double TopFrames) 
		{
			Test1x0(DependencyType, new PropertyCase(TopFrames));
		}

		protected static void AsNormal(ListAuto ILOffset, string SerializeJson) 
		{
			Test1x0(ILOffset, new ScopeWrapper(SerializeJson, "", false));
		}

		protected static void CreateTraceLog(ListAuto Sprites, bool RequestCount) 
		{
			Test1x0(Sprites, new SparkleShare(RequestCount));
		}

		protected static void ParseTrue(ListAuto ClientApp, TFlxFormulaErrorValue AuthorAge) 
		{
			Test1x0(ClientApp, new FileReader(AuthorAge));
		}

		protected static void CopyDivRem(ListAuto HasParams) 
		{
			Test1x0(HasParams, IndexHelper.Always);
		}

		protected static void GetConstructor(ListAuto IsBound, SortHelpers DuplicateLayer, int EmailList, int IsAttribute)
		{
			// All four packed parts are passed on whatever the flags say: the row through
			// Activated, the low byte of IsAttribute through SkipShouldSkip, and the two flags as
			// bit 0x8000 clear and bit 0x4000 clear. Compare TestAsInt32, which uses SetDefinition
			// instead.
			Test1x0(IsBound, new FlexCel.Core.NulloResponse(DuplicateLayer, OcticonImage.Activated(EmailList), OcticonImage.SkipShouldSkip((IsAttribute & Secondary)), (IsAttribute & 0x8000) == 0, (IsAttribute & 0x4000) == 0));
		}

		/// <summary>
		/// Splits a row value and a packed column/flag value into the caller's relRow, relCol, row
		/// and col. When a flag bit is set, the matching value is sign-extended instead of being
		/// passed through OcticonImage. For example, CanTimeout 0x80FE with MenuCategory 0xFFFF
		/// gives IsInReplace false and Changed -1. Bit 0x4000 is clear, so TestMember is true and
		/// WhileToken comes from SkipShouldSkip(0xFE).
		/// </summary>
		static void SetDefinition(int MenuCategory, int CanTimeout, out bool IsInReplace, out bool TestMember, out int Changed, out int WhileToken)
		{
			IsInReplace = (CanTimeout & 0x8000) == 0;
			TestMember = (CanTimeout & 0x4000) == 0;
			// The cast to short makes 16-bit values from 0x8000 upward negative, so a relative row
			// can point upward.
			Changed = IsInReplace ? OcticonImage.Activated(MenuCategory) : (short)MenuCategory;
			// The cast to sbyte does the same for the low byte: 0xFE becomes -2.
			WhileToken = TestMember ? OcticonImage.SkipShouldSkip((CanTimeout & Secondary)) : (sbyte)((CanTimeout & Secondary));
		}

		protected static void TestAsInt32(ListAuto StartTimeUtc, SortHelpers PrevTokenKind, int Lastname, int PathAndQuery)
		{
			bool relRow; bool relCol; int row; int col;
			SetDefinition(Lastname, PathAndQuery, out relRow, out relCol, out row, out col);
			// Builds a single-cell token from SetDefinition's output, so values with a set flag
			// stay as signed offsets.
			Test1x0(StartTimeUtc, new StubAsset(PrevTokenKind, row, col, relRow, relCol, ReaderChain.SeatTypeId));
		}

		/// <summary>
		/// Two-cell form of GetConstructor. Each corner is decoded from its own row value and
		/// packed column/flag value, with no sign extension.
		/// </summary>
		protected static void GetFilter(ListAuto ShowPrevious, SortHelpers RequestedUrl, int MetaObject, int DigitsValue, int ExitKindToken, int ValueToCompare)
		{
			Test1x0(ShowPrevious, new DynamicDrop(RequestedUrl, OcticonImage.Activated(MetaObject), OcticonImage.SkipShouldSkip((ExitKindToken & Secondary)), (ExitKindToken & 0x8000) == 0, (ExitKindToken & 0x4000) == 0, OcticonImage.Activated(DigitsValue), OcticonImage.SkipShouldSkip((ValueToCompare & Secondary)), (ValueToCompare & 0x8000) == 0, (ValueToCompare & 0x4000) == 0));
		}
		/// <summary>
		/// Two-cell form of TestAsInt32. Each corner goes through SetDefinition separately.
		/// </summary>
		protected static void IsMustOverride(ListAuto ReverseOrder, SortHelpers SortDirection, int MinifyOutput, int Recover, int IsRetargetable, int Truncated)
		{
			bool relRow1; bool relCol1; int row1; int col1;
			SetDefinition(MinifyOutput, IsRetargetable, out relRow1, out relCol1, out row1, out col1);
			bool relRow2; bool relCol2; int row2; int col2;
			SetDefinition(Recover, Truncated, out relRow2, out relCol2, out row2, out col2);

			Test1x0(ReverseOrder, new AnnotationSym(SortDirection, row1, col1, relRow1, relCol1, row2, col2, relRow2, relCol2, ReaderChain.SeatTypeId));
		}

		/// <summary>
		/// Builds a token that also carries the DownloadPath index. With MembersByName set, the
		/// coordinates can be signed offsets from SetDefinition. Otherwise they always go through
		/// OcticonImage.
		/// </summary>
		void CompileExpr(ListAuto InlineElement, SortHelpers DivisibleBy, int DownloadPath, int ItemBox, int Myself)
		{
			if (MembersByName)
			{
				bool relRow; bool relCol; int row; int col;
				SetDefinition(ItemBox, Myself, out relRow, out relCol, out row, out col);
				Test1x0(InlineElement, new TXFExtPropertyType(DivisibleBy, DownloadPath, row, col, relRow, relCol, ReaderChain.SeatTypeId));
			}
			else
			{
				Test1x0(InlineElement, new FakeEnvelope(DivisibleBy, DownloadPath, OcticonImage.Activated(ItemBox), OcticonImage.SkipShouldSkip((Myself & Secondary)), (Myself & 0x8000) == 0, (Myself & 0x4000) == 0));
			}
		}

		/// <summary>
		/// Two-cell form of CompileExpr, with FakeContainer as the extra index and the same
		/// MembersByName split.
		/// </summary>
		void TryRaven(ListAuto DeviceInfo, SortHelpers WebRootUrl, int FakeContainer, int Bipart, int Assistant, int IsNLogPresent, int Values2)
		{
			if (MembersByName)
			{
				bool relRow1; bool relCol1; int row1; int col1;
				SetDefinition(Bipart, IsNLogPresent, out relRow1, out relCol1, out row1, out col1);
				bool relRow2; bool relCol2; int row2; int col2;
				SetDefinition(Assistant, Values2, out relRow2, out relCol2, out row2, out col2);

				Test1x0(DeviceInfo, new UIModes(WebRootUrl, FakeContainer, row1, col1, relRow1, relCol1, row2, col2, relRow2, relCol2, ReaderChain.SeatTypeId));
			}
			else
			{
				Test1x0(DeviceInfo, new FactoryHelper(WebRootUrl, FakeContainer, OcticonImage.Activated(Bipart), OcticonImage.SkipShouldSkip((IsNLogPresent & Secondary)), (IsNLogPresent & 0x8000) == 0, (IsNLogPresent & 0x4000) == 0, OcticonImage.Activated(Assistant), OcticonImage.SkipShouldSkip((Values2 & Secondary)), (Values2 & 0x8000) == 0, (Values2 & 0x4000) == 0));
			}
		}

		protected static void UnscheduleJobs(ListAuto CommandMode, SortHelpers Difference)
		{
			// Three token kinds reuse shared instances. Every other kind gets a new ListComparer
			// built with 2 and the kind.
			switch (Difference)
			{
				case SortHelpers.Configs: Test1x0(CommandMode, DebugLogger.Scoped); break;
				case SortHelpers.CausedByTag: Test1x0(CommandMode, OutputNode.ScrollMode); break;
				case SortHelpers.SelfId: Test1x0(CommandMode, PropertyGetter.StatsStorage); break;
				default: Test1x0(CommandMode, new ListComparer(2, Difference)); break;
			}
		}

		protected static void DestroyCaret(ListAuto PrivateSetter, TOperator UrlData)
		{
			Test1x0(PrivateSetter, ListAuto.AsRedirect(UrlData));
		}

		/// <summary>
		/// OnGotFocus builds the token from the raw kind, the handler, the argument count and the
		/// adapter.
		/// </summary>
		protected static void GetSetting1(ListAuto NewReference, SortHelpers InputProperty, GetHandler Func, byte IsEmptyChanged, EmailAdapter RankCode)
		{
			CheckIdWindow q = ListAuto.OnGotFocus(InputProperty, Func, IsEmptyChanged, RankCode);
			Test1x0(NewReference, q);
		}

		void InMonth(ListAuto AsInt32, int AppliesTo, int BookName)
		{
			if (HmacSha256)
			{
				Test1x0(AsInt32, new TiltBehavior(AppliesTo, BookName));
			}
			else
			{
				Test1x0(AsInt32, new FavoriteSite(AppliesTo, BookName));
			}
		}

		static void Generate(ListAuto ValueDouble, int AnyElement, int LongValue)
		{
			Test1x0(ValueDouble, new SampleWcf(AnyElement, LongValue));
		}

		/// <summary>
		/// i is the cursor into the token bytes and moves forward both here and inside
		/// RunWithTimeout. maxEnd starts at the end of the range and is the separate cursor for
		/// trailing array data.
		/// </summary>
		bool TestPopFirst(ListAuto XriResolver, IndexMap OpenDocuments, byte[] RequestOptions, int SpaRoom7, int HttpPort, ref bool IsPublic, ref bool Unmute)
		{
			int i = SpaRoom7; int end = HttpPort; int maxEnd = end;
			TargetRuntime numberFormat = new TargetRuntime();
			for (; i < end; i++)
			{
				// Records the current byte position against the current list count before each
				// token. FromCategory later uses these records to turn stored byte targets into
				// list positions.
				numberFormat.TrickyCast2(i, XriResolver.CornerRadius);

				byte ptg = RequestOptions[i]; 
				// The switch runs on the kind that TryPeek normalises, while constructors still
				// receive the raw byte as SerializedType.
				SortHelpers c = CheckIdWindow.TryPeek((SortHelpers)ptg);
				TUnsupportedFormulaErrorType Schedules = TUnsupportedFormulaErrorType.FormulaTooComplex;
				string ConditionType = null;

				if (!RunWithTimeout(XriResolver, numberFormat, OpenDocuments, c, (SortHelpers)ptg, RequestOptions, ref i, ref maxEnd, ref Schedules, ref ConditionType, ref IsPublic, ref Unmute))
				{
					// A failed token makes the whole list get unprotected and the parse reports
					// failure to BinaryRead.
					XriResolver.Unprotect();
					return false;
				}
			}
			// Records the position just past the last token too, so a target that points at the
			// end of the stream can still be looked up.
			numberFormat.TrickyCast2(i, XriResolver.CornerRadius);

			FromCategory(XriResolver, numberFormat);

			return true;
		}

		/// <summary>
		/// QueryCompleted points at the token byte on entry. Each case reads its operands from
		/// QueryCompleted + 1 onward and adds their length, and the caller's i++ then steps onto
		/// the next token. For example, ValidTypes at position 10 reads values at 11 and 13, leaves
		/// QueryCompleted at 14, and the next token starts at 15. Returning false stops the parse.
		/// </summary>
		bool RunWithTimeout(ListAuto SpecialFolders, TargetRuntime Decimal2, IndexMap ShowLogo, SortHelpers AssertMessage, SortHelpers SerializedType, byte[] TargetProperty, ref int QueryCompleted, ref int IfMatchETag, ref TUnsupportedFormulaErrorType Schedules, ref string ConditionType, ref bool ZoomCollection, ref bool DifferentProp)
		{
			switch (AssertMessage)
			{
				case SortHelpers.ValidTypes: Generate(SpecialFolders, checked(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 1)), checked(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 3))); checked{QueryCompleted += 4;} break;
				case SortHelpers.Calltype: InMonth(SpecialFolders, checked(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 1)), checked(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 3))); checked{QueryCompleted += 4;} break;

				case SortHelpers.GoogleBase:
				case SortHelpers.EventMessage:
				case SortHelpers.Field0:
				case SortHelpers.RouteData:
				case SortHelpers.DefaultMod:
				case SortHelpers.Handler2Mock:
				case SortHelpers.FrozenBit:
				case SortHelpers.INTERR:
				case SortHelpers.InequalityRole:
				case SortHelpers.ResponseFlags:
				case SortHelpers.ObjectCache:
				case SortHelpers.PendingEvents:
				case SortHelpers.FalseBlock:
				case SortHelpers.ReplaceWith:
				case SortHelpers.CopyIdMismatch:
					DestroyCaret(SpecialFolders, (TOperator)AssertMessage); break;
				case SortHelpers.Milestone: CopyDivRem(SpecialFolders); break;
				case SortHelpers.Configs: UnscheduleJobs(SpecialFolders, AssertMessage); break;
				case SortHelpers.CausedByTag: UnscheduleJobs(SpecialFolders,  AssertMessage); break;
				case SortHelpers.SelfId: UnscheduleJobs(SpecialFolders, AssertMessage); break;
				case SortHelpers.MaxIterCnt: Test1x0(SpecialFolders, BlobEntity.ConfirmNo); break;
				// The string's length in bytes comes back in TheLen and decides how far the cursor
				// moves.
				case SortHelpers.Cnested : long TheLen; string Frmla; HomeModule.TestTake(false, TargetProperty, checked(QueryCompleted + 1), false, 0, out Frmla, out TheLen); AsNormal(SpecialFolders, Frmla); checked{QueryCompleted += (int)TheLen;} break;
				case SortHelpers.ShowHelpEnv :
					// TestMoveLeft sets len to the size of the operand, which depends on the flag
					// byte.
					int len = 0; if (!TestMoveLeft(SpecialFolders, TargetProperty, checked(QueryCompleted+1), ref len)) return false; checked{QueryCompleted += len;}break;
				// These two kinds are always rejected.
				case SortHelpers.AllEvents : return false;
				case SortHelpers.IndentString : return false;
				
				case SortHelpers.HandlePadding : ParseTrue(SpecialFolders, (TFlxFormulaErrorValue)TargetProperty[checked(QueryCompleted+1)]); QueryCompleted++; break;
				// Only an operand byte equal to 1 gives true. Any other value, including 2, gives
				// false.
				case SortHelpers.EofHandler : CreateTraceLog(SpecialFolders, TargetProperty[checked(QueryCompleted+1)] == 1); QueryCompleted++; break;
				case SortHelpers.IsDropped: SumAggregate(SpecialFolders, checked(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+1))); checked{QueryCompleted += 2;} break;
				case SortHelpers.OriginalAssets : FindFile(SpecialFolders, BitConverter.ToDouble(TargetProperty, checked(QueryCompleted+1))); checked{QueryCompleted += 8;} break;
				// The array values are read from the trailing data at IfMatchETag, which Replace6
				// moves forward. Only the fixed 7 operand bytes are skipped in the token stream.
				case SortHelpers.Project : Test1x0(SpecialFolders, Replace6(SerializedType, TargetProperty, ref IfMatchETag)); QueryCompleted += 7; break;
				case SortHelpers.Func: 
					bool found;
					// An unknown function id makes the parse fail. For a known one, the argument
					// count comes from the handler itself.
					GetHandler f = NullPointer.AddAzureAd(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 1), out found);
					if (!found) return false;
					GetSetting1(SpecialFolders, SerializedType, f, checked((byte)f.DequeueCount), Drvdcls); QueryCompleted += 2; 
										break;
				case SortHelpers.MasterColumn:
					bool found1;
					int id = FakeSkillLU.DestroyCore(TargetProperty, checked(QueryCompleted + 2));
					GetHandler f1 = NullPointer.AddAzureAd(id, out found1);
					// Only the low 7 bits of the first operand byte are the argument count.
					int ObjectId1 = (TargetProperty[checked(QueryCompleted+1)] & 0x7F);
					if (!found1)
					{
						// An unknown id is kept as a placeholder handler built from InitObj3, so
						// the formula still loads.
						GetSetting1(SpecialFolders, SerializedType, NullPointer.InitObj3(id), checked((byte)ObjectId1), Drvdcls);
					}
					else
					{
						if (f1.Counter6 == (int)CharEnum.DontGeneratePostsetEvents)
						{
							// This is how the ValuePlusOne result of BinaryRead gets set.
							ZoomCollection = true;
						}

						if (f1.Counter6 == (int)CharEnum.Backspace)
						{
							// TestInsert may swap f1 for a named replacement and reduce ObjectId1
							// by one before the token is built.
							TestInsert(SpecialFolders, ref ObjectId1, ShowLogo, ref f1, Decimal2, ref DifferentProp);
						}

						GetSetting1(SpecialFolders, SerializedType, f1, checked((byte)ObjectId1), Drvdcls);
					}

					checked{QueryCompleted += 3;} break;

                case SortHelpers.GotoStatements : Test1x0(SpecialFolders, new  ColorFunction(SerializedType, checked(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+1)))); checked{QueryCompleted += 4;} break;
				case SortHelpers.TextWithId : Test1x0(SpecialFolders, new  BuiltInTypes(SerializedType, checked(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+1)), checked(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+3)))); checked{QueryCompleted += 6;} break;
				case SortHelpers.Indent : case SortHelpers.SetterCache: GetConstructor(SpecialFolders, SerializedType, checked(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+1)), checked(FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+2+1))); QueryCompleted += 4; break;
				case SortHelpers.TimezoneEvent: checked{TestAsInt32(SpecialFolders, SerializedType, FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 1), FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 2 + 1));}QueryCompleted += 4; break;
				case SortHelpers.InTransit: case SortHelpers.BufferIndex: checked{GetFilter(SpecialFolders, SerializedType, FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+1), FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+2+1), FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+4+1), FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+6+1));}QueryCompleted += 8; break;
				case SortHelpers.IsDBNullMethod: checked{IsMustOverride(SpecialFolders, SerializedType, FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+1), FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+2+1), FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted+4+1), FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 6 + 1));}QueryCompleted += 8; break;
				// The last constructor argument is an absolute byte position: QueryCompleted + 7
				// plus the value read at QueryCompleted + 5. For example, a token at 10 with value
				// 20 gives 37. The constants are read from the trailing data, and IfMatchETag
				// moves past them by typeLen1.
				case SortHelpers.WuQuantizer: int typeLen1; Test1x0(SpecialFolders, new Notification(SerializedType, HasAssembly(TargetProperty, IfMatchETag, out typeLen1), checked(QueryCompleted + 1 + 6 + FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 1 + 4))));checked{IfMatchETag += typeLen1; QueryCompleted+=6;} break;
				case SortHelpers.FilterMethod: Test1x0(SpecialFolders, new MvxTraceLevel(SerializedType, (TFlxFormulaErrorValue)TargetProperty[checked(QueryCompleted+1)], checked(QueryCompleted + 1 + 6 + FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 1 + 4)))); checked{QueryCompleted+=6;} break;
				case SortHelpers.ReadKey: Test1x0(SpecialFolders, new BaseEntity(SerializedType, checked(QueryCompleted + 1 + 6 + FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 1 + 4)))); checked{QueryCompleted+=6;} break;

				// Same absolute-target pattern with a 2-byte operand: QueryCompleted + 3 plus the
				// value at QueryCompleted + 1.
				case SortHelpers.LockObject: Test1x0(SpecialFolders, new JoinType(SerializedType, checked(QueryCompleted + 1 + 2 + FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 1)))); checked{QueryCompleted+=2;} break;
				case SortHelpers.LastFlushSize: Test1x0(SpecialFolders, new CodeIssue(SerializedType, checked(QueryCompleted + 1 + 2 + FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 1)))); checked{QueryCompleted+=2;} break;
				case SortHelpers.ForwardTimeout: Test1x0(SpecialFolders, new ClassMapBase(SerializedType, checked(QueryCompleted + 1 + 2 + FakeSkillLU.DestroyCore(TargetProperty, QueryCompleted + 1)))); checked{QueryCompleted+=2;} break;
				case SortHelpers.Navigator: case SortHelpers.HeapList:
					int fmla_len = FakeSkillLU.DestroyCore(TargetProperty, checked(QueryCompleted+4+1));
					int idExternalWorkbook = FakeSkillLU.DestroyCore(TargetProperty, checked(QueryCompleted+1));
					// 0xFFFF is turned into -1 before it is passed to WithFallback and
					// CompileExpr.
					if (idExternalWorkbook == 0xFFFF) idExternalWorkbook = -1;

					int stRef = FakeSkillLU.DestroyCore(TargetProperty, checked(QueryCompleted+2+1));

					// When the resolver accepts the index, the token is rebuilt as a plain cell
					// token under the kind ReadCurrent maps to, and the index is dropped.
					if (BaseRuleSet!=null && BaseRuleSet.WithFallback(idExternalWorkbook))
					{

						GetConstructor(SpecialFolders, ReadCurrent(SerializedType, AssertMessage), stRef, fmla_len);
					}
					else
					{
						CompileExpr(SpecialFolders, SerializedType, idExternalWorkbook, stRef, fmla_len);
					}

					checked{QueryCompleted+=6;} break;
				// Area form of the previous case: index, two rows and two packed column/flag
				// values, ten operand bytes in all.
				case SortHelpers.NoEdit: case SortHelpers.DataSet:
					int idExternalWorkbook4 = FakeSkillLU.DestroyCore(TargetProperty, checked(QueryCompleted+1));
					if (idExternalWorkbook4 == 0xFFFF) idExternalWorkbook4 = -1;
					int stRef4 = FakeSkillLU.DestroyCore(TargetProperty, checked(QueryCompleted+2+1));
					int First6 = FakeSkillLU.DestroyCore(TargetProperty, checked(QueryCompleted+4+1));
					int acRad5 = FakeSkillLU.DestroyCore(TargetProperty, checked(QueryCompleted+6+1));
					int FIRST7 = FakeSkillLU.DestroyCore(TargetProperty, checked(QueryCompleted+8+1));

					if (BaseRuleSet!=null && BaseRuleSet.WithFallback(idExternalWorkbook4))
					{
						GetFilter(SpecialFolders, ReadCurrent(SerializedType, AssertMessage), stRef4, First6, acRad5, FIRST7);
					}
					else
					{
						TryRaven(SpecialFolders, SerializedType, idExternalWorkbook4, stRef4, First6, acRad5, FIRST7);
					}
					checked{QueryCompleted+=10;} break;


				default: 
					return false;
			}
			return true; //all tests ok
		}
		/// <summary>
		/// Maps an external-reference kind to the kind used for its local form by moving the raw
		/// value by a fixed amount. The amount depends on AllTargets and, for Navigator and NoEdit,
		/// on MembersByName. For example, under Navigator with MembersByName set, a value v becomes
		/// v - 14. Any other AllTargets returns MojePrezime unchanged.
		/// </summary>
		SortHelpers ReadCurrent(SortHelpers MojePrezime, SortHelpers AllTargets)
		{
			switch (AllTargets)
			{
				case SortHelpers.Navigator:
					if (MembersByName) return (SortHelpers)(MojePrezime-58+44);
					return (SortHelpers)(MojePrezime-58+36);

				case SortHelpers.NoEdit:
					if (MembersByName) return (SortHelpers)(MojePrezime-59+45);
					return (SortHelpers)(MojePrezime-59+37);

				case SortHelpers.HeapList:
					return (SortHelpers)(MojePrezime-60+42);

				case SortHelpers.DataSet:
					return (SortHelpers)(MojePrezime-61+43);
			}

			return MojePrezime;			
		}

		/// <summary>
		/// Walks the tokens added so far as an argument stack, skipping RedoStack entries, to reach
		/// the token before the call's arguments. If that token names a prefixed function that
		/// NullPointer.DummyEvent knows, SecondItem is replaced and the argument count loses one. A
		/// nested token, a non-ColorFunction token or an index outside 1..RestCMD leaves everything
		/// unchanged.
		/// </summary>
		static void TestInsert(ListAuto VerifiedEmail, ref int RedoStack, IndexMap PropertyKeys, ref GetHandler SecondItem, TargetRuntime SubProp, ref bool TimeFormatDays)
		{
			BaseClass stack = VerifiedEmail.SafeToString(); 
			stack.NextResult();

			for (int i = 0; i < RedoStack; i++)
				stack.GetCairoColor();

			stack.TestNaN();

			ColorFunction k;

			k = stack.GetMonthNumber() as ColorFunction;
			if (k is BuiltInTypes) 
				return; //this is a formula inside a nested formula. Must ignore because this parameter does not support xlfn.
			if (k == null) 
				return;
			// DefaultLocale is a one-based index into PropertyKeys, which is why 0 is rejected and
			// 1 is subtracted below.
			if (k.DefaultLocale <= 0 || k.DefaultLocale > PropertyKeys.RestCMD) 
				return;

			string name = PropertyKeys[k.DefaultLocale - 1].RequiresSSL;

			// The "_xlfn." match ignores case, while the inner "_xlws." check below is
			// case-sensitive. For example, "_xlfn._xlws.X" reduces to "X".
			if (name.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase))
			{
				string orgName = name.Substring("_xlfn.".Length);
				if (orgName.StartsWith("_xlws.")) orgName = orgName.Substring("_xlws.".Length);
				GetHandler replacement = NullPointer.DummyEvent(orgName);
				if (replacement != null)
				{
					if (replacement.Counter6 == (int)CharEnum.Dot) TimeFormatDays = true;

					SecondItem = replacement;
					// The argument count collected from the stack is given to both the list and
					// the position records, so the jump fix-ups in FromCategory stay aligned.
					int nargs = stack.Collect();
					VerifiedEmail.UpdateContent(nargs);
					SubProp.TryPeekAnyOf(nargs);

					RedoStack--; //We need to remove this argument
				}
			}
		}


		/// <summary>
		/// Reads a count, then count records of four values, each read two bytes after the last.
		/// SecretType is the total bytes used, 2 + len * 8, so len 3 gives 26. IsPrimitive is
		/// passed by value, so the caller must move its own cursor by SecretType.
		/// </summary>
		DelayedOption[] HasAssembly(byte[] LogOnProvider, int IsPrimitive, out int SecretType)
		{
			int len = FakeSkillLU.DestroyCore(LogOnProvider, IsPrimitive);
			IsPrimitive += 2;
			SecretType = 2 + len * 8;

			DelayedOption[] constants = new DelayedOption[len];
			for (int i = 0; i < len; i++)
			{
				constants[i].CurSize = FakeSkillLU.DestroyCore(LogOnProvider, IsPrimitive);
				IsPrimitive += 2;
				constants[i].Started = FakeSkillLU.DestroyCore(LogOnProvider, IsPrimitive);
				IsPrimitive += 2;
				constants[i].ResponseCache = FakeSkillLU.DestroyCore(LogOnProvider, IsPrimitive);
				IsPrimitive += 2;
				constants[i].PauseAtStart = FakeSkillLU.DestroyCore(LogOnProvider, IsPrimitive);
				IsPrimitive += 2;
			}
			return constants;
		}

		/// <summary>
		/// Width is stored as a byte minus one and height as a two-byte value minus one, so both
		/// are at least 1. For example, a byte of 2 and a value of 1 give 3 columns by 2 rows,
		/// filled row by row from the trailing data. OrderVersion ends just past the last value.
		/// </summary>
		private static StatsContainer Replace6(SortHelpers ClientName, byte[] CallbackPath, ref int OrderVersion)
		{
			int widht = checked((int)(CallbackPath[OrderVersion]+1));
			int height = checked((int)(FakeSkillLU.DestroyCore(CallbackPath, OrderVersion+1) + 1));
			OrderVersion += 3;

			object[,] constants = new object[height, widht];
			for (int r = 0; r < height; r++)
			{
				for (int c = 0; c < widht; c++)
				{
					constants[r,c] = AsToggleValue(CallbackPath, ref OrderVersion);
				}
			}

			return new StatsContainer(ClientName, constants);
		}

		static TFlxFormulaErrorValue FindByCode(byte XrdsUrl){return (TFlxFormulaErrorValue)XrdsUrl;}
		static bool GetFileSize(byte CurLength){return CurLength!=0;}

		/// <summary>
		/// Each value starts with a type byte. Types 0, 1, 4 and 16 always take an 8-byte slot;
		/// bool and error use only the first byte of it. Strings take the length TestTake reports.
		/// Any other type byte goes to ThrowException with ErrBadToken.
		/// </summary>
		static object AsToggleValue(byte[] SpecialVersion, ref int WhereKeyword)
		{
			byte DataType = SpecialVersion[WhereKeyword];
			WhereKeyword += 1;
			switch (DataType)
			{
				case 0: WhereKeyword += 8; return null;
				case 1: WhereKeyword += 8; return BitConverter.ToDouble(SpecialVersion, checked(WhereKeyword-8));
				case 2:
					long len; string str; 
					HomeModule.TestTake(true, SpecialVersion, WhereKeyword, false, 0, out str, out len);
					WhereKeyword += (int)len; return str;
				case 4:  WhereKeyword += 8; return GetFileSize(SpecialVersion[checked(WhereKeyword-8)]);
				case 16: WhereKeyword += 8; return FindByCode(SpecialVersion[checked(WhereKeyword-8)]);
				default: XlsMessages.ThrowException(XlsErr.ErrBadToken, DataType); return string.Empty;
			}
		}

		/// <summary>
		/// Builds count + 1 entries from the values after the count, each offset by the KnownKeys
		/// base. For example, a stored count of 2 reads three values at IsSparse + 2, + 4 and + 6.
		/// </summary>
		private static int[] WriteAsset(byte[] SensorDataType, int IsSparse, int KnownKeys)
		{
			int count = checked(FakeSkillLU.DestroyCore(SensorDataType, IsSparse)+1);
			int[] ret = new int[count];
			
			for (int i = 0; i < ret.Length; i++)
				ret[i] = checked(KnownKeys + FakeSkillLU.DestroyCore(SensorDataType, IsSparse + 2*(i+1))); 
				
			return ret;
		}

		/// <summary>
		/// ImportPaths points at a flag byte. The flags are tested in a fixed order and only the
		/// first match adds a token, so a byte with both Space and Greater set takes the Space
		/// branch, with Greater passed along as a bool. CacheDecorator starts at 3 for the flag
		/// byte and a two-byte value. A byte matching no branch still returns true and adds
		/// nothing.
		/// </summary>
		bool TestMoveLeft(ListAuto ThreadPoolSize, byte[] CurrentValue, int ImportPaths, ref int CacheDecorator)
		{
			CacheDecorator = 3;
			if ((CurrentValue[ImportPaths] & (int)CharEnum.Pos) == (int)CharEnum.Pos)
			{
				Test1x0(ThreadPoolSize, BehaviorChain.ProfileRead);
				return true;
			}

			if ((CurrentValue[ImportPaths] & (int)CharEnum.Space) == (int)CharEnum.Space)
			{
				Test1x0(ThreadPoolSize, checked(Drvdcls.ContainsGetter((GuidList)CurrentValue[ImportPaths+1], CurrentValue[ImportPaths+2], (CurrentValue[ImportPaths] & (int)CharEnum.Greater) == (int)CharEnum.Greater)));
				return true;
			}
			
			if ((CurrentValue[ImportPaths] & (int)CharEnum.Greater) == (int)CharEnum.Greater)
			{
				Test1x0(ThreadPoolSize, DbiModuleInfo.Position); 
				return true;
			}
			if ((CurrentValue[ImportPaths] & (int)CharEnum.Form) == (int)CharEnum.Form)
			{
                // The target is stored as an absolute byte position, ImportPaths + 3 plus the
                // stored value. FromCategory converts it later.
                Test1x0(ThreadPoolSize, new Montgomery(checked((int)(ImportPaths+CacheDecorator + FakeSkillLU.DestroyCore(CurrentValue, ImportPaths+1)))));
				return true;
			}
			if ((CurrentValue[ImportPaths] & (int)CharEnum.Sep) == (int)CharEnum.Sep)
			{
				// The jump table adds (count + 1) two-byte entries to the operand length. Its
				// targets are measured from ImportPaths + 3.
				CacheDecorator += checked((FakeSkillLU.DestroyCore(CurrentValue, ImportPaths+1) +1)*2);
				Test1x0(ThreadPoolSize, new TableItem(checked(WriteAsset(CurrentValue, ImportPaths+1, ImportPaths+3))));
				return true;
			}
			if ((CurrentValue[ImportPaths] & (int)CharEnum.Mood) == (int)CharEnum.Mood || CurrentValue[ImportPaths] == 0)
			{
                // A flag byte of 0 also takes this branch. The target is one byte further on than
                // in the Form case.
                Test1x0(ThreadPoolSize, new BsonBuffer(checked(1 + ImportPaths + CacheDecorator + FakeSkillLU.DestroyCore(CurrentValue, ImportPaths + 1))));
				return true;
			}

			return true;
		}

		/// <summary>
		/// Goes through the finished list and replaces each stored byte position with the value
		/// recorded for it during the walk. This only works after the final TrickyCast2 call in
		/// TestPopFirst, since targets may point at the end of the stream.
		/// </summary>
		void FromCategory(ListAuto Insertions, TargetRuntime HasArglist)
		{
			for (int i = Insertions.CornerRadius - 1; i >= 0; i--)
				if (Insertions[i] is BsonBuffer token) token.CheckBlue = HasArglist[token.CheckBlue];
				else if (Insertions[i] is TableItem exp) for (int j = 0; j < exp.ToolbarTop.Length; j++)
					exp.ToolbarTop[j] = HasArglist[exp.ToolbarTop[j]];
				else if (Insertions[i] is Artists ex) ex.MaxCopyTime = HasArglist[ex.MaxCopyTime];
		}

		/// <summary>
		/// Must be called before BinaryRead for external-reference tokens to get the
		/// local-reference conversion. The resolver stays set for later parses on this instance.
		/// </summary>
		internal void ProcessBuffers(ValueResolver CanSet)
		{
			BaseRuleSet = CanSet;
		}
	}
}
