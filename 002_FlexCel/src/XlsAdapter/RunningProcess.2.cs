/*
 * Turns a run of formula token bytes into a list of parsed token objects and returns that list
 * wrapped in a CommandScript. SetTargetUri stores the per-call options in fields, then
 * Test3655Case4 walks the bytes from the start index to the end index. For each token byte,
 * PopOnBigWorks picks a builder, reads the operands that follow, moves the shared cursor past them
 * and appends the token through WithCookies. Array constants and similar extra data are read from
 * a second cursor that starts at the end of the token range. Once the walk finishes, CopyFiles
 * rewrites the byte positions that jump tokens stored, using the position map built during the
 * walk.
 */
namespace FlexCel.XlsAdapter
{
	using System;
	using FlexCel.Core;

	#region RunningProcess
	#pragma warning disable 0618, 0612
	internal class RunningProcess
	{
		/// <summary>
		/// Per-call flags copied from SetTargetUri's arguments. CryptoSetup picks the
		/// relative-reference builders in ConstantAnswer, UpdateState and ReplaceSelect's callers,
		/// and changes the type shift in AsJsonBytes. BaseReader picks the token class in
		/// OutputNode.
		/// </summary>
		private bool CryptoSetup, BaseReader;
		/// <summary>
		/// Passed to every special-function token built in UnpackTask, and used by Remember when a
		/// token's flag byte has bit 0x40 set.
		/// </summary>
		private OpenIdButton FirstEvent;

		/// <summary>
		/// Serves both as a low-byte mask on column words and as the WriterList value that makes
		/// the ContinuePrompt case look up a function by name.
		/// </summary>
		private const int Emit2Data = 255;
		/// <summary>
		/// Set only through CreateAnchor. While it is null, the FlushTest branches in PopOnBigWorks
		/// are never taken, so those references always go to ConstantAnswer or UpdateState.
		/// </summary>
		private UserCast Unlimited;

		/// <summary>
		/// SelectLambda holds the bytes, and the tokens lie in [Acknowledged, Acknowledged +
		/// FloatValue). ArgumentCount and SnapshotTime are used only in the error message, each
		/// shown plus one. OnLabel is set when a variable-argument token has WriterList 344;
		/// FollowUpDays is set when a name lookup finds WriterList 515.
		/// </summary>
		public CommandScript SetTargetUri(ViewModel3 IsRunning, int ArgumentCount, int SnapshotTime, byte[] SelectLambda, int Acknowledged, int FloatValue,  
			bool InternalHttpIp, out bool OnLabel, out bool FollowUpDays, bool RealmUrl, OpenIdButton ServiceBus)
		{
			OnLabel = false;
			FollowUpDays = false;
			// These fields must be set before the walk starts, because the operand builders read
			// them rather than taking them as arguments.
			CryptoSetup = InternalHttpIp;
			BaseReader = RealmUrl;
			CodedIndex co = new CodedIndex();
			FirstEvent = ServiceBus;
			// The end index is exclusive. A false result means a token type was unknown or
			// rejected, or a function index could not be resolved.
			if (!Test3655Case4(co, IsRunning, SelectLambda, Acknowledged, checked(Acknowledged + FloatValue), ref OnLabel, ref FollowUpDays))
			{
				// In recovery mode a bad formula is traced and replaced with a token list built
				// from BadJob2.TestUseSsl, and loading carries on instead of throwing.
				if (IsRunning.ToDate.LogOnMode.RecoveryMode)
				{
					if (FlexCelTrace.HasListeners)
						FlexCelTrace.Write(new TRecoveryInvalidFormulaTokens(XlsMessages.GetString(XlsErr.RecoveryInvalidFmla), IsRunning.ToDate.LogOnMode.ActiveFileName));
					return new CommandScript(BadJob2.TestUseSsl<FlexCel.Core.TParsedToken>());
				}
				// Outside recovery mode this throws, so control never reaches the return below
				// with a failed parse.
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, checked(ArgumentCount + 1), checked(SnapshotTime + 1), 0);
			}

			// Reached only after a full walk, when CopyFiles has already translated the stored
			// jump positions.
			return co.DeleteCodeWiki();
		}

		
		/// <summary>
		/// Same as SetTargetUri, except that both out flags are thrown away and RealmUrl is false,
		/// so PftPositive tokens are always built as InformationDto here.
		/// </summary>
		internal CommandScript VisitText(ViewModel3 OAuthConsumers, int Tracks, int MinifyOutput, byte[] CurrentTokens,
			int Sub2ProperName, int ListDatabases, bool SalePrice, OpenIdButton NameFullPath)
		{
			return SetTargetUri(OAuthConsumers, Tracks, MinifyOutput, CurrentTokens, Sub2ProperName, ListDatabases, 
				SalePrice, out _, out _, false, NameFullPath);
		}

		
		
		
		#region Public Methods
		#region Generic Operands
		/// <summary>
		/// Every operand helper below ends here; it is the one place a finished token is appended
		/// to the list.
		/// </summary>
		protected static void WithCookies(CodedIndex BestPhoto, FlexCel.Core.TParsedToken DownloadedPath)
		{
			BestPhoto.GetCoordinates (DownloadedPath);
		}
		#endregion
		#region Single Value Operands
		protected static void TestInstance(CodedIndex Translation, int Scheduler)
		{
			WithCookies(Translation, new FlexCel.Core.SecretStore(Scheduler));
		}
		#endregion

		#region Double Value Operands
		protected static void MyTestCleanup(CodedIndex LineEnding, double CommandType)
		{
			WithCookies(LineEnding, new MongoHash(CommandType));
		}
		#endregion

		#region String Value Operands		
		protected static void ConvertType(CodedIndex SessionHandle, string SuperClassMap)			
		{				
			WithCookies(SessionHandle, new IndexHelper(SuperClassMap, "", false));
		}
		#endregion
		
		#region Bool Value Operands
		protected static void ReplaceService(CodedIndex ReleaseDate, bool Provenance)
		{
			WithCookies(ReleaseDate, new Counted(Provenance));
		}
		#endregion

		#region Error Value Operands
		protected static void IndexedCall(CodedIndex DateWithAllDay, TFlxFormulaErrorValue ChildNodes)
		{
			WithCookies(DateWithAllDay, new LoadExample(ChildNodes));
		}
		#endregion
		#region Missing Arg Operands
		protected static void ScaleSize(CodedIndex ExitCode)
		{
			WithCookies(ExitCode, FlexCel.Core.MD5Wrapper.MappedStrings);
		}
		#endregion
		#region OneToTwoByteRef Operands
		/// <summary>
		/// A reference whose row and column are always stored as absolute indexes. Bits 0x8000 and
		/// 0x4000 of the column word are only passed on as flags, and the low byte is the column.
		/// </summary>
		protected static void JValueEquals(CodedIndex IsDirty, TChartSeriesLinkList Updated, int LastCallToGo, int FormValues)
		{
			WithCookies(IsDirty, new FlexCel.Core.UnwrapCall(Updated,
				FoeList.CreateElement(LastCallToGo),
				FoeList.WithFlags(FormValues & Emit2Data),
				(FormValues & 0x8000) == 0, (FormValues & 0x4000) == 0));
		}
		/// <summary>
		/// Splits a row and a column word into flags and values. When bit 0x8000 of ParsedName is
		/// clear, the row goes through CreateElement; when it is set, the row is treated as a
		/// signed 16-bit offset, so 0xFFFE becomes -2. Bit 0x4000 does the same for the low byte,
		/// read as a signed byte, so ParsedName 0xC0FE gives both flags false and PrivateData -2.
		/// </summary>
		private static void ReplaceSelect(int PointerRank, int ParsedName, out bool NotNullTwo, out bool FormName, out int IsAnsiClass, out int PrivateData)
		{
			NotNullTwo = (ParsedName & 0x8000) == 0;
			FormName = (ParsedName & 0x4000) == 0;
			IsAnsiClass = NotNullTwo ? FoeList.CreateElement(PointerRank) : (short)PointerRank;
			PrivateData = FormName ? FoeList.WithFlags(ParsedName & Emit2Data) : (sbyte)(ParsedName & Emit2Data);
		}
		#endregion
		#region TwoToThreeByteRef Operands
		/// <summary>
		/// Uses ReplaceSelect, so rows and columns whose relative bit is set become signed offsets
		/// rather than absolute indexes.
		/// </summary>
		protected static void ConvertCore(CodedIndex LabelText, TChartSeriesLinkList NoConflicts, int StartTags, int NoEncryption)
		{
			bool NotNullTwo, FormName;
			int IsAnsiClass, PrivateData;
			ReplaceSelect(StartTags, NoEncryption, out NotNullTwo, out FormName, out IsAnsiClass, out PrivateData);

			WithCookies(LabelText, new FlexCel.Core.BreakOrigin(NoConflicts, IsAnsiClass, PrivateData,
				NotNullTwo, FormName, Assign.TryBlockRole));
		}
		#endregion
		#region ThreeToFourByteRef Operands
		protected static void SimpleType(CodedIndex ThreadLocks, TChartSeriesLinkList XrdsAutoAnswer, int ModeKind, int ListStore, int ConventionPack, int IsModifiable)
		{
			WithCookies(ThreadLocks, new CV_PMFR32_NVMA(XrdsAutoAnswer,
				FoeList.CreateElement(ModeKind),
				FoeList.WithFlags(ConventionPack & Emit2Data),
				(ConventionPack & 0x8000) == 0, (ConventionPack & 0x4000) == 0,
				FoeList.CreateElement(ListStore),
				FoeList.WithFlags(IsModifiable & Emit2Data),
				(IsModifiable & 0x8000) == 0, (IsModifiable & 0x4000) == 0));
		}
		#endregion
		#region FourToFiveByteRef Operands
		/// <summary>
		/// An area: ReplaceSelect runs once for the first corner and once for the second, and all
		/// eight results go into one StatementList.
		/// </summary>
		protected static void TrickyCast4(CodedIndex SubtypeId, TChartSeriesLinkList DifferentProp, int IsUnreachable, int PoolCount, int OutlineWidth, int NullTwo)
		{
			bool NotNullTwo, FormName;
			int IsAnsiClass, PrivateData;
			ReplaceSelect(IsUnreachable, OutlineWidth, out NotNullTwo, out FormName, out IsAnsiClass, out PrivateData);
			bool NotNullTwo1, FormName1;
			int IsAnsiClass1, PrivateData1;
			ReplaceSelect(PoolCount, NullTwo, out NotNullTwo1, out FormName1, out IsAnsiClass1, out PrivateData1);
			WithCookies(SubtypeId, new StatementList(DifferentProp, IsAnsiClass, PrivateData,
				NotNullTwo, FormName, IsAnsiClass1, PrivateData1, NotNullTwo1, FormName1, Assign.TryBlockRole));
		}
		#endregion

		#region OneToThreeByteRef Operands
		/// <summary>
		/// Reference with an extra leading value (ValidatorType). CryptoSetup picks between
		/// EventSpec, which takes signed offsets through ReplaceSelect, and InstallHost, which
		/// always takes absolute values.
		/// </summary>
		private void ConstantAnswer(CodedIndex MaxJsonLength, TChartSeriesLinkList InMemorySize, int ValidatorType, int RecreateState, int MinSize)
		{
			if (CryptoSetup)
			{
				bool NotNullTwo, FormName;
				int IsAnsiClass, PrivateData;
				ReplaceSelect(RecreateState, MinSize, out NotNullTwo, out FormName, out IsAnsiClass, out PrivateData);

				WithCookies(MaxJsonLength, new EventSpec(InMemorySize, ValidatorType, IsAnsiClass, PrivateData,
					NotNullTwo, FormName, Assign.TryBlockRole));
			}
			else
			{
				WithCookies(MaxJsonLength, new FlexCel.Core.InstallHost(InMemorySize, ValidatorType,
					FoeList.CreateElement(RecreateState),
					FoeList.WithFlags(MinSize & Emit2Data),
					(MinSize & 0x8000) == 0, (MinSize & 0x4000) == 0));
			}
		}
		#endregion
		#region TwoToFiveByteRef Operands
		/// <summary>
		/// Area version of ConstantAnswer. With CryptoSetup, both corners go through ReplaceSelect
		/// into a Scanbeam; otherwise a BarResolver gets absolute values for both corners.
		/// </summary>
		private void UpdateState(CodedIndex StickyVisible, TChartSeriesLinkList IsCollapsed, int WriteCount, 
			int LongCaption, int ConfigLock, int MetadataName, int SqlServer)
		{
			if (CryptoSetup)
			{
				bool NotNullTwo, FormName;
				int IsAnsiClass, PrivateData;
				ReplaceSelect(LongCaption, MetadataName, out NotNullTwo, out FormName, out IsAnsiClass, out PrivateData);
				bool NotNullTwo1, FormName1;
				int IsAnsiClass1, PrivateData1;
				ReplaceSelect(ConfigLock, SqlServer, out NotNullTwo1, out FormName1, out IsAnsiClass1, out PrivateData1);

				WithCookies(StickyVisible, new Scanbeam(IsCollapsed, WriteCount, 
					 IsAnsiClass, PrivateData, NotNullTwo, FormName, IsAnsiClass1, PrivateData1, NotNullTwo1, FormName1, 
					Assign.TryBlockRole));
			}
			else
			{
				WithCookies(StickyVisible, new FlexCel.Core.BarResolver(IsCollapsed, WriteCount,
					FoeList.CreateElement(LongCaption),
					FoeList.WithFlags(MetadataName & Emit2Data),
					(MetadataName & 0x8000) == 0, (MetadataName & 0x4000) == 0,
					FoeList.CreateElement(ConfigLock),
					FoeList.WithFlags(SqlServer & Emit2Data),
					(SqlServer & 0x8000) == 0, (SqlServer & 0x4000) == 0));
			}
		}
		#endregion

		#region LookupTableOperands
		/// <summary>
		/// Three token types reuse shared instances; every other type gets a new Binary built with
		/// 2 and the type.
		/// </summary>
		protected static void AskTaskIndex(CodedIndex PurgeStorage, TChartSeriesLinkList StartKey)
		{
			switch(StartKey)
			{
				case TChartSeriesLinkList.TryCast: WithCookies(PurgeStorage, ImageTag.StateAcquired); break;
				case TChartSeriesLinkList.Authenticate: WithCookies(PurgeStorage, ProxyData.Ovlops); break;
				case TChartSeriesLinkList.ChunkDirty: WithCookies(PurgeStorage, ConfigA.SyncObject); break;
				default: WithCookies(PurgeStorage, new Binary(2, StartKey)); break;
			}
		}

		protected static void GetFdgRules(CodedIndex Footer, TOperator ExampleUrl)
		{
			WithCookies(Footer, CodedIndex.DoubleValue(ExampleUrl));
		}
		#endregion
		#region Special Operands
		/// <summary>
		/// The function descriptor and argument count come from the caller, so the fixed-argument
		/// and variable-argument cases can share this path.
		/// </summary>
		protected static void UnpackTask(CodedIndex ValueDouble, TChartSeriesLinkList WatermarkColor, JobRunShell Func, byte InheritsType, OpenIdButton UriFormatText)
		{

			FlexCel.Core.TParsedToken channelJobsFull = CodedIndex.ResultUpdated (WatermarkColor, Func, InheritsType, UriFormatText);
			WithCookies(ValueDouble, channelJobsFull);
		}
		#endregion
		#endregion

		/// <summary>
		/// Two row/column values read from the stream; BaseReader picks between SspiHandle and
		/// InformationDto.
		/// </summary>
		private void OutputNode(CodedIndex Mobile, int EncodedMacKey, int IsByReference)
		{
			if (BaseReader)
				WithCookies(Mobile, new SspiHandle(EncodedMacKey, IsByReference));
			else
				WithCookies(Mobile, new InformationDto(EncodedMacKey, IsByReference));
		}

		static void SetPooled(CodedIndex NestedSource, int IsInDesignTool, int MaxPageSize)
			{WithCookies(NestedSource, new GridFileInfo(IsInDesignTool, MaxPageSize));}

		#region Private Methods
		/// <summary>
		/// Returns false as soon as PopOnBigWorks rejects a token. LastResult.ExplicitType is
		/// called first, so the caller gets a failure with the list already handled.
		/// </summary>
		private bool Test3655Case4(CodedIndex LastResult, ViewModel3 KeyString, byte[] EditMode, 
			int StartDate, int Culture, ref bool WeeklyToken, ref bool OtherIds)
		{
			int i = StartDate;
			int EndTok = Culture;
			// Second cursor for extra data stored after the token range. It starts at the end
			// index and moves only when array constants or DbPathDefault tables are read.
			int lastToken = EndTok;

			TwoExtension helper = new TwoExtension();

			for (; i < EndTok; i = checked(i + 1))
			{
				// Records the byte position against the current token count before the token is
				// added. CopyFiles later uses this map to turn stored byte positions into token
				// positions.
				helper.ResolveIn(i, LastResult.Member3);

				byte b = EditMode[i];
				// The raw byte is still passed on as well, because the builders need the original
				// type, not just the base type Test2x3 returns.
				TChartSeriesLinkList type = FlexCel.Core.TParsedToken.Test2x3((TChartSeriesLinkList)b);

                TUnsupportedFormulaErrorType unsupportedFormulaErrorType = TUnsupportedFormulaErrorType.FormulaTooComplex;
                string ControlNamingContainerID = null;
                // i is passed by reference. The called case moves it past the operands only, and
                // the loop's own increment then skips the type byte: a LayoutText token at 10 puts
                // the next token at 13.
                if (!PopOnBigWorks(LastResult, helper, KeyString, type, (TChartSeriesLinkList)b, EditMode, ref i,
                    ref lastToken, ref unsupportedFormulaErrorType, ref ControlNamingContainerID, ref WeeklyToken, ref OtherIds))
                {
                    LastResult.ExplicitType();
                    return false;
                }
				
			}
			#region Adapt relative references
			// Also records the end position, so a stored jump that points just past the last token
			// can be translated.
			helper.ResolveIn(i, LastResult.Member3);
			CopyFiles(LastResult, helper);
			#endregion Adapt relative references

			return true;
		}

		/// <summary>
		/// ContentVisible points at the type byte, so operands start at ContentVisible + 1; each
		/// case adds the operand length. Returning false aborts the whole parse.
		/// </summary>
		private bool PopOnBigWorks(CodedIndex AllAfter, TwoExtension Exporter, ViewModel3 GenerationId, TChartSeriesLinkList EmailPrompt, TChartSeriesLinkList Height, byte[] CurrentProcess, ref int ContentVisible, ref int NumPages, ref TUnsupportedFormulaErrorType JoinKeyword, ref string PostalCode, ref bool CanUndo, ref bool SelectedIndex)
		{
			switch (EmailPrompt)
			{
				// Both operands are read two bytes apart, at +1 and +3, and the cursor then moves
				// 4.
				case TChartSeriesLinkList.HscalespinRed: SetPooled(AllAfter, MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 1)), MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 3))); checked {ContentVisible += 4;} break;
				case TChartSeriesLinkList.PftPositive: OutputNode(AllAfter, MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 1)), MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 3))); checked {ContentVisible += 4;} break;
				case TChartSeriesLinkList.DataProperty:
				case TChartSeriesLinkList.Setter:
				case TChartSeriesLinkList.S2dLookupY:
				case TChartSeriesLinkList.DefinesCmd:
				case TChartSeriesLinkList.CompileVar:
				case TChartSeriesLinkList.Transfer:
				case TChartSeriesLinkList.NotExtended:
				case TChartSeriesLinkList.LpCommand: 
				case TChartSeriesLinkList.DieException:
				case TChartSeriesLinkList.Margin:
				case TChartSeriesLinkList.ProbingMode:
				case TChartSeriesLinkList.BrokerRaw:
				case TChartSeriesLinkList.GenericTypes:
				case TChartSeriesLinkList.Artists:
				// All of these types become operator tokens through a cast of the same numeric
				// value, so they carry no operand bytes and the cursor does not move.
				case TChartSeriesLinkList.CaretOpacity:				GetFdgRules(AllAfter, (TOperator)EmailPrompt); break;
				case TChartSeriesLinkList.WorkStream: ScaleSize(AllAfter); break;
				case TChartSeriesLinkList.TryCast: AskTaskIndex(AllAfter, EmailPrompt); break;
				case TChartSeriesLinkList.Authenticate: AskTaskIndex(AllAfter, EmailPrompt); break;
				case TChartSeriesLinkList.ChunkDirty: AskTaskIndex(AllAfter, EmailPrompt); break;
				case TChartSeriesLinkList.ExpiresToken: WithCookies(AllAfter, General.PrepareCount); break;
				// String literal read starting right after the type byte. The reader reports how
				// many bytes it used, and the cursor moves by that amount.
				case TChartSeriesLinkList.UnknownOption:
					{
						long NameText;
						string TextToo;
						ThingService.RegisterCache(false, CurrentProcess, checked(ContentVisible + 1), false, 0, out TextToo, out NameText);
						ConvertType(AllAfter, TextToo);
						checked {ContentVisible += (int)NameText;}
					}
					break;
				case TChartSeriesLinkList.Declare:
					{
						int len;
						// Remember returns the operand length through len, which is at least 3.
						if (!Remember(AllAfter, CurrentProcess, checked(ContentVisible + 1), out len)) return false;
						checked {ContentVisible += len;}
					}
					break;
				// These two types, and any type not listed, make the whole formula fail.
				case TChartSeriesLinkList.InterfaceType: return false;
				case TChartSeriesLinkList.CastPattern: return false;
				// Error and boolean literals take one byte; a boolean is true only when that byte
				// is exactly 1.
				case TChartSeriesLinkList.OffColumnStart: IndexedCall(AllAfter, (TFlxFormulaErrorValue)CurrentProcess[checked(ContentVisible + 1)]); checked {ContentVisible += 1;} break;
				case TChartSeriesLinkList.DebugFlags: ReplaceService(AllAfter, CurrentProcess[checked(ContentVisible + 1)] == 1); checked {ContentVisible += 1;} break;
				case TChartSeriesLinkList.LayoutText: TestInstance(AllAfter, MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 1))); checked {ContentVisible += 2;} break;
				// Number literal: eight bytes read as a double.
				case TChartSeriesLinkList.VerBuild: MyTestCleanup(AllAfter, BitConverter.ToDouble(CurrentProcess, checked(ContentVisible + 1))); checked {ContentVisible += 8;} break;
				// The array data itself is read from the NumPages cursor past the token range;
				// only the fixed 7-byte header sits inline.
				case TChartSeriesLinkList.NoStartDate: WithCookies(AllAfter, GetChunkName(Height, CurrentProcess, ref NumPages)); checked {ContentVisible += 7;} break;
				case TChartSeriesLinkList.Func:
					bool NumberRequiresAmount;
					// When the function index cannot be resolved, the parse fails. When it
					// resolves, the argument count comes from the descriptor's FillText.
					JobRunShell j = SpecialType.Connect(MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 1)), out NumberRequiresAmount);
					if (!NumberRequiresAmount) return false;
					UnpackTask(AllAfter, Height, j, checked((byte)j.FillText), FirstEvent); checked {ContentVisible += 2;}
					break;
				case TChartSeriesLinkList.ContinuePrompt:
					bool QAHintedAmount;
					// Layout: a byte at +1 whose low 7 bits are the argument count, then the
					// function index at +2; the cursor moves 3.
					int Offset = MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 2)));
					JobRunShell f = SpecialType.Connect(Offset, out QAHintedAmount);
					// An unresolved index does not fail here; BinaryFold builds a descriptor from
					// the raw index instead.
					int Var = CurrentProcess[checked((int)(ContentVisible + 1))] & 0x7F;
					if (!QAHintedAmount) 
						UnpackTask(AllAfter, Height, SpecialType.BinaryFold(Offset), checked((byte)Var), FirstEvent);
					else
					{
						if (f.WriterList == 344) 
							CanUndo = true;
						// This descriptor value means the real function is named by an operand.
						// AssertHasFile may swap f for the looked-up function and lower Var by
						// one.
						if (f.WriterList == Emit2Data)
							AssertHasFile(AllAfter, ref Var, GenerationId, ref f, Exporter, ref SelectedIndex);
						UnpackTask(AllAfter, Height, f, checked((byte)Var), FirstEvent);
					}
					checked {ContentVisible += 3;} 
					break;
				case TChartSeriesLinkList.VersionKey: WithCookies(AllAfter, new FlexCel.Core.NullAstType(Height, MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 1)))); checked {ContentVisible += 4;} break;
				case TChartSeriesLinkList.AutoHideSize: WithCookies(AllAfter, new FullUrlModel(Height, 
					MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 1)), MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 3))));
					checked {ContentVisible += 6;} break;
				// Both types share one builder, with the row at +1 and the column word at +3.
				case TChartSeriesLinkList.HttpContext:
				case TChartSeriesLinkList.RepoStatus: JValueEquals(AllAfter, Height,
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 1))), 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 2) + 1))); 
					checked {ContentVisible += 4;} 
					break;
				case TChartSeriesLinkList.MultiStream: ConvertCore(AllAfter, Height, 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 1))), 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 2) + 1))); 
					checked {ContentVisible += 4;} 
					break;
				case TChartSeriesLinkList.FNoDataAlign:
				case TChartSeriesLinkList.KeyValueForm: SimpleType(AllAfter, Height, 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 1))), 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 2) + 1)), 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 4) + 1)), 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 6) + 1))); 
					checked {ContentVisible += 8;} 
					break;
				case TChartSeriesLinkList.AssignmentsId: TrickyCast4(AllAfter, Height, 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 1))), 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 2) + 1)), 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 4) + 1)), 
					MergeResult.RunAndWait(CurrentProcess, checked((int)(ContentVisible + 6) + 1))); 
					checked {ContentVisible += 8;} 
					break;
				case TChartSeriesLinkList.DbPathDefault: 
					int TraceDate;
					// TransSt reads the table at NumPages. The stored position is the byte after
					// this token's 6-byte payload plus the length stored at +5.
					WithCookies(AllAfter, new Commit(Height, TransSt(CurrentProcess, NumPages, out TraceDate), checked(ContentVisible + 1 + 6 + MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 1 + 4))))); 
					checked
						{
							// NumPages moves by the bytes TransSt used, so later extra-data reads
							// start after this table.
							NumPages += TraceDate;
							ContentVisible += 6;
						}
					break;
				case TChartSeriesLinkList.AbandonMessage: WithCookies(AllAfter, checked(new FlexCel.Core.Client2(Height, 
					(TFlxFormulaErrorValue)CurrentProcess[ContentVisible + 1], 
					ContentVisible + 1 + 6 + MergeResult.RunAndWait(CurrentProcess, ContentVisible + 1 + 4)))); 
					checked {ContentVisible += 6;} 
					break;
				case TChartSeriesLinkList.Endfilter: WithCookies(AllAfter, new FlexCel.Core.TaskItem(Height, checked(ContentVisible + 1 + 6 + MergeResult.RunAndWait(CurrentProcess, ContentVisible + 1 + 4)))); 
					checked {ContentVisible += 6;} 
					break;
				// Same pattern with a 2-byte payload: the stored position is ContentVisible + 3
				// plus the length at +1.
				case TChartSeriesLinkList.PIMapping: WithCookies(AllAfter, new LongParser(Height, checked(ContentVisible + 1 + 2 + MergeResult.RunAndWait(CurrentProcess, ContentVisible + 1)))); 
					checked {ContentVisible += 2;} 
					break;
				case TChartSeriesLinkList.FieldParts: WithCookies(AllAfter, new CompilerAssign(Height, checked(ContentVisible + 1 + 2 + MergeResult.RunAndWait(CurrentProcess, ContentVisible + 1)))); 
					checked {ContentVisible += 2;} 
					break;
				case TChartSeriesLinkList.CurLineEnd: WithCookies(AllAfter, new Article(Height, checked(ContentVisible + 1 + 2 + MergeResult.RunAndWait(CurrentProcess, ContentVisible + 1)))); 
					checked {ContentVisible += 2;} 
					break;
				case TChartSeriesLinkList.NotSpecified:
				// The first value is read first because 0xFFFF marks "none" and is turned into -1
				// before FlushTest sees it.
				case TChartSeriesLinkList.ErrorDebugging: int hash4;
					hash4 = MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 4 + 1));
					int StartHour = MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 1));
					if (StartHour == UInt16.MaxValue) StartHour = -1;
					int AllowTimeBetween = MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 2 + 1));
					// When the anchor accepts this value, the reference is rebuilt as a plain
					// reference with a shifted token type, and the leading value is dropped.
					if (Unlimited != null && Unlimited.FlushTest(StartHour))
					{
						JValueEquals(AllAfter, AsJsonBytes(Height, EmailPrompt), AllowTimeBetween, hash4);
					}
					else
					{
						ConstantAnswer(AllAfter, Height, StartHour, AllowTimeBetween, hash4);
					}
					checked {ContentVisible += 6;} 
					break;
				// Area form of the case above: five values at odd offsets +1 through +9, and a
				// 10-byte payload.
				case TChartSeriesLinkList.OpenIdProvider: 
				case TChartSeriesLinkList.PropertyType: 
					int StartMe = MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 1));
					if (StartMe == UInt16.MaxValue) StartMe = -1;
					int Location = MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 2 + 1));
					int EndHour = MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 4 + 1));
					int OldFields = MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 6 + 1));
					int p3 = MergeResult.RunAndWait(CurrentProcess, checked(ContentVisible + 8 + 1));
					if (Unlimited != null && Unlimited.FlushTest(StartMe))
					{
						SimpleType(AllAfter, AsJsonBytes(Height, EmailPrompt), 
							Location, EndHour, OldFields, p3);
					}
					else
					{
						UpdateState(AllAfter, Height, StartMe, Location, EndHour, OldFields, p3);
					}
					checked {ContentVisible += 10;} 
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Shifts the raw type code when a reference is rewritten as a plain one; the shift depends
		/// on the base type and, for two of them, on CryptoSetup. For a raw value of 90 with base
		/// NotSpecified, the result is 90 - 58 + 44 = 76 with CryptoSetup, or 68 without.
		/// </summary>
		private TChartSeriesLinkList AsJsonBytes(TChartSeriesLinkList ReverseOrder, TChartSeriesLinkList PersistIfNull)
		{
			switch (PersistIfNull)
			{
				case TChartSeriesLinkList.NotSpecified: 
					if (CryptoSetup)
						return (TChartSeriesLinkList)checked((int)ReverseOrder - 58 + 44);
					else
						return (TChartSeriesLinkList)checked((int)ReverseOrder - 58 + 36);
				case TChartSeriesLinkList.OpenIdProvider: 
					if (CryptoSetup)
						return (TChartSeriesLinkList)checked((int)ReverseOrder - 59 + 45);
					else
						return (TChartSeriesLinkList)checked((int)ReverseOrder - 59 + 37);
				// These two base types shift the same way whatever CryptoSetup is.
				case TChartSeriesLinkList.ErrorDebugging: return (TChartSeriesLinkList)checked((int)ReverseOrder - 60 + 42); 
				case TChartSeriesLinkList.PropertyType: return (TChartSeriesLinkList)checked((int)ReverseOrder - 61 + 43); 
				default: return ReverseOrder;
			}
		}

		/// <summary>
		/// Handles a function named by an operand. It looks back past the argument tokens, takes
		/// the token reached there as a name index and, if that name has the "_xlfn." prefix, looks
		/// up the real function by the unprefixed name.
		/// </summary>
		private static void AssertHasFile(CodedIndex Friction, ref int ChildSpaces, ViewModel3 Relatives, ref JobRunShell ForeachToken, TwoExtension Member2, ref bool RequiresAmount)
		{
			CommandScript formulaToken = Friction.DeleteCodeWiki();
			formulaToken.OnHidden();
			string prefixed;
			// Steps back over one entry per argument, so the token reached is the one before the
			// arguments.
			for (int i = 0; i < ChildSpaces; i++) formulaToken.PeekMessage();
			formulaToken.IsNotHidden();
			var afNumber = formulaToken.CompleteDialog() as FlexCel.Core.NullAstType;
			// Any other token kind, or a FullUrlModel, leaves the descriptor and count unchanged.
			if (afNumber is FullUrlModel) return;

			if (afNumber == null) return;
			// FullMutex is a 1-based index into Relatives; zero, negative or too-large values are
			// ignored.
			if (afNumber.FullMutex <= 0 || afNumber.FullMutex > Relatives.NumberUpdated) return;
			prefixed = Relatives[checked(afNumber.FullMutex - 1)].IsUnicodeClass;
			// The prefix test ignores case, but the inner "_xlws." test below uses the default
			// culture-sensitive comparison.
			if (!prefixed.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase)) return; 

			string unprefixed = prefixed.Substring("_xlfn.".Length);
			if (unprefixed.StartsWith("_xlws.")) unprefixed = unprefixed.Substring("_xlws.".Length);
			JobRunShell tt = SpecialType.ReadBoolean(unprefixed);
			if (tt == null) return; //may be not prefixed
			// The caller turns this flag into the FollowUpDays output.
			if (tt.WriterList == 515) RequiresAmount = true;
			ForeachToken = tt; 
			// The name operand's offset is passed to both the token list and the position map, so
			// they stay aligned before CopyFiles runs.
			int Offset = formulaToken.CloneContext();
			Friction.OnMouseUp(Offset);
			Member2.EmptyLine(Offset);
			// The name operand no longer counts as an argument, so the count passed to UnpackTask
			// drops by one.
			checked {ChildSpaces--;}
		}

		/// <summary>
		/// Reads a count, then four values per entry, each two bytes apart. OhlohUser is a local
		/// copy, so the caller learns the length through SpaRoom11: a count of 3 gives 2 + 3 * 8 =
		/// 26.
		/// </summary>
		private OPWrapper2[] TransSt(byte[] SomeOtherParam, int OhlohUser, out int SpaRoom11)
		{
			int TimeOut = MergeResult.RunAndWait(SomeOtherParam, OhlohUser); 
			OhlohUser = checked(OhlohUser+2);
			SpaRoom11 = checked(2 + TimeOut*8);
			OPWrapper2[] res = new OPWrapper2[TimeOut];
			for (int i = 0; i < TimeOut; i++)
			{
				res[i].Sessions = MergeResult.RunAndWait(SomeOtherParam, OhlohUser); OhlohUser = checked(OhlohUser+2);
				res[i].Buttons = MergeResult.RunAndWait(SomeOtherParam, OhlohUser); OhlohUser = checked(OhlohUser+2);
				res[i].Parents = MergeResult.RunAndWait(SomeOtherParam, OhlohUser); OhlohUser = checked(OhlohUser+2);
				res[i].Consecutive = MergeResult.RunAndWait(SomeOtherParam, OhlohUser); OhlohUser = checked(OhlohUser+2);
			}
			return res;
		}

		/// <summary>
		/// The header holds a byte for columns minus one and a value for rows minus one. With 1 and
		/// 2 that gives 2 columns and 3 rows, so six entries are read row by row.
		/// </summary>
		private static RareFields GetChunkName(TChartSeriesLinkList EmailList, byte[] EventLogHTML, ref int InstanceType)
		{
			int cols = checked(EventLogHTML[InstanceType] + 1);
			int rows = checked(MergeResult.RunAndWait(EventLogHTML, checked(InstanceType+1)) + 1);

			// Skips the 3-byte header. InstanceType is by reference, so the caller's extra-data
			// cursor ends after the last entry.
			checked {InstanceType += 3;}
			object[,] arr = new object[rows, cols];
			for (int row = 0; row < rows; row++)
				for (int col = 0; col < cols; col++)
					arr[row, col] = AssertField(EventLogHTML, ref InstanceType);
			
			return new RareFields(EmailList, arr);

		}

		static TFlxFormulaErrorValue GetUrls(byte KeyType)
		{
			return (TFlxFormulaErrorValue)KeyType;
		}

		private static bool GetStart(byte SaveAs)
		{
			return SaveAs != 0;
		}

		/// <summary>
		/// Each entry starts with a type byte. Every kind except strings then uses 8 bytes, 9 in
		/// all; strings use as many bytes as the reader reports.
		/// </summary>
		private static object AssertField(byte[] LineRange, ref int Slider)
		{
			byte tokenType = LineRange[Slider];
			Slider += 1;
			switch (tokenType)
			{
				case 0: Slider += 8; return null;
				// The finally block moves the cursor after the value has been read, so the return
				// still sees the old position.
				case 1: try{return BitConverter.ToDouble(LineRange, Slider);} finally {Slider += 8;}
				case 2: 
					long charCount;
					string s;
					ThingService.RegisterCache(true, LineRange, Slider, false, 0, out s, out charCount);
					Slider += (int)charCount;
					return s;
				// Boolean and error entries use only their first byte but still take up the full 8
				// bytes.
				case 4: try{return GetStart(LineRange[Slider]);} finally {Slider += 8;}
				case 16: try{return GetUrls(LineRange[Slider]);} finally {Slider += 8;}
				// An unknown type byte throws; the return after it only satisfies the compiler.
				default: 
					XlsMessages.ThrowException(XlsErr.ErrBadToken, tokenType);
					return String.Empty;
			}
		}


		/// <summary>
		/// Reads n at CanTimeout and returns n + 1 positions from the words after it, each added to
		/// FindNextText. With n = 1, two words are read at CanTimeout + 2 and CanTimeout + 4.
		/// </summary>
		private static int[] CreateFunction(byte[] CurrentLocale, int CanTimeout, int FindNextText)
		{
			int count = checked(MergeResult.RunAndWait(CurrentLocale, CanTimeout) + 1);
			int[] np = new int[count];
			for (int i = 0; i < np.Length; i++)
				np[i] = checked(FindNextText + MergeResult.RunAndWait(CurrentLocale, checked(CanTimeout + 2*(i+1))));
			return np;
		}


		/// <summary>
		/// Decodes the flag byte at FriendlyName and appends one matching token. StrokeShape
		/// returns the operand length, 3 unless the jump-table form makes it longer.
		/// </summary>
		private bool Remember(CodedIndex Headliner, byte[] IsObjectId, int FriendlyName, out int StrokeShape)
		{
			StrokeShape = 3;
			// The bits are tested in a fixed order, so a byte with several bits set takes the
			// first matching branch.
			if ((IsObjectId[FriendlyName] & 0x10) == 0x10)
			{
				WithCookies(Headliner, FlexCel.Core.DepObjFixture.DaysOfWeek);
				return true;
			}

			if ((IsObjectId[FriendlyName] & 0x40) == 0x40) 
			{
				// Builds its token through FirstEvent from the next two bytes, passing the low bit
				// of the flag byte as well.
				WithCookies(Headliner, FirstEvent.GetCredentials((FakeScheduler)IsObjectId[FriendlyName + 1], IsObjectId[FriendlyName + 2], (IsObjectId[FriendlyName] & 0x01) == 1));
				return true;
			}

			if ((IsObjectId[FriendlyName] & 0x01) == 0x01) 
			{
				WithCookies(Headliner, QnAMakerResult.QuoteArray);
				return true;
			}

			if ((IsObjectId[FriendlyName] & 0x02) == 0x02) 
			{
				// The jump target is the byte after this operand plus the stored length, kept as a
				// byte position until CopyFiles translates it.
				WithCookies(Headliner, new FlexCel.Core.RouterNode(checked(FriendlyName + StrokeShape + MergeResult.RunAndWait(IsObjectId, checked(FriendlyName + 1)))));
				return true;
			}

			if ((IsObjectId[FriendlyName] & 0x04) == 0x04) 
			{
				// A table of n + 1 two-byte entries follows the 3-byte header, so n = 2 gives 3 +
				// 6 = 9.
				checked {StrokeShape += (MergeResult.RunAndWait(IsObjectId, FriendlyName + 1) + 1) * 2;}
				WithCookies(Headliner, new ComLogger(CreateFunction(IsObjectId, checked(FriendlyName + 1), checked(FriendlyName + 3))));
				return true;
			}

			// A zero byte, or bit 0x08, stores a position one byte past the operand plus the
			// stored length.
			if ((IsObjectId[FriendlyName] == 0) || (((IsObjectId[FriendlyName] & 0x08) == 0x08))) //default
			{
				WithCookies(Headliner, new FlexCel.Core.PrintTime(
					checked(1 + FriendlyName + StrokeShape + MergeResult.RunAndWait(IsObjectId, FriendlyName + 1))));
				return true;
			}
			// A flag byte that matches none of the tests adds no token but still counts as a
			// 3-byte operand.
			return true;
		}

		/// <summary>
		/// Runs after the walk and rewrites the stored byte positions of jump tokens through the
		/// position map, so they point at token indexes.
		/// </summary>
		private void CopyFiles(CodedIndex ParentSpaceId, TwoExtension FavoriteCheese)
		{
			// Visits every token from last to first; tokens of other kinds are left alone.
			for (int i = checked(ParentSpaceId.Member3 - 1); i >= 0; i--)
			{
				var number = ParentSpaceId[i] as FlexCel.Core.PrintTime;
				if (number != null)
				{
					number.CompletedEvent = FavoriteCheese[number.CompletedEvent];
					continue;
				}
				var newUnionType = ParentSpaceId[i] as ComLogger;
				if (newUnionType != null)
				{
					for (int j = 0; j < newUnionType.NullLiteral.Length; j++)
						newUnionType.NullLiteral[j] = FavoriteCheese[newUnionType.NullLiteral[j]];
					continue;
				}
				var RunStatement = ParentSpaceId[i] as FlexCel.Core.Failed;
				if (RunStatement != null)
					RunStatement.IsClosed = FavoriteCheese[RunStatement.IsClosed];
			}
		}
		#endregion		
		/// <summary>
		/// Sets the object whose FlushTest decides which references PopOnBigWorks rewrites; it must
		/// be set before parsing for that check to run.
		/// </summary>
		internal void CreateAnchor(UserCast FileName)
		{
			Unlimited = FileName;			
		}
	}
	#endregion
}
