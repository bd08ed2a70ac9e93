/*
 * Defines record types whose extra behaviour is linked to other objects. CecilLoader is the owning
 * record: its three overrides skip their base work when the first SchemaScope returned by
 * LessThanTest has an Editor that reports DoPurge true. CecilLoader also reads counters from a
 * PingProcessor child, which attaches itself to its CecilLoader owner in its constructor and
 * detaches in RemapBlockCopy. CeilFunction, SchemaScope and PingProcessor register in, or notify,
 * the shared DynamicErasure slots when they are built, copied or removed. SchemaScope forwards
 * most base calls to an optional IsNumber Editor. PingProcessor supplies helpers that read
 * little-endian values from raw bytes and writes its payload in chunks.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter 
{
	#region DataAbstraction

    internal class CecilLoader : NewsSkillState
	{
	
        internal @CecilLoader(StateMachine SnappedKey, TryFinally RMenu, Department KeysAsRegexs, NewsSkillState isTrue) : base(SnappedKey, RMenu, KeysAsRegexs, isTrue)
        {
        }
		
		[FlexCel.Core.Borrower]
		internal QnAMakerModule PublicKey;
		
		[FlexCel.Core.Borrower]
		internal TailWriter IteratorClass;
		
		[FlexCel.Core.Borrower]
		internal PingProcessor InKeywordRole;
		
		[FlexCel.Core.Borrower]
		internal TextMarker TheInner;
		
		/// <summary>
		/// Returns the attached PingProcessor's UpdateLock, or 0 when no PingProcessor has attached
		/// itself.
		/// </summary>
		internal int Mention
		{
			get 
			{
				if (InKeywordRole == null) 
				{
					return 0;
				}
				return InKeywordRole.UpdateLock;
			}
		}
		
		internal int RoutePrefixUrl
		{
			get 
			{
				if (InKeywordRole == null) 
				{
					return 0;
				}
				return InKeywordRole.AlreadyExists;
			}
		}

		internal override void AddMethod(PlainStylizer PadToken, ProdTypeB ItemValue, FlexCel.Core.DomainImplB IsChoice)
		{
		    // When UpsertData reports true, the base write is skipped entirely.
		    if (UpsertData()) return;
			base.AddMethod(PadToken, ItemValue, IsChoice);
		}

	    /// <summary>
	    /// Looks up a SchemaScope through LessThanTest. Returns false if there is none or it has no
	    /// Editor; otherwise returns what the Editor's DoPurge reports.
	    /// </summary>
	    private bool UpsertData()
	    {
		    SchemaScope se = LessThanTest<SchemaScope>();
		    if (se?.Editor == null) return false;
		    return se.Editor.DoPurge();
	    }

	    internal override void InContext(FlexCel.Core.ExcelFile IsClassName, ref int OutputFile, ref int Persist_Event, ref int Variable, FlexCel.Core.DomainImplB VirtualHost, int Auto, int Only)
	    {
		    if (UpsertData()) return;
		    base.InContext(IsClassName, ref OutputFile, ref Persist_Event, ref Variable, VirtualHost, Auto, Only);
	    }

		/// <summary>
		/// Returns 0 when UpsertData is true, matching the skipped write in AddMethod.
		/// </summary>
		internal override Int64 Test3436()
		{
			if (UpsertData()) return 0;
			return base.Test3436();
		}
	}
    internal class CeilFunction : NewsSkillState
	{
	
		internal @CeilFunction(StateMachine GenericMethod, TryFinally SaveException, Department SourceName, NewsSkillState NoOfRecordsFetched) : base(GenericMethod, SaveException, SourceName, NoOfRecordsFetched)
		{
		    WriteUndefined();
		}

		/// <summary>
		/// First come, first served: this object claims DynamicErasure.JobFiles only while the slot
		/// is empty, so an existing holder is never replaced.
		/// </summary>
		void WriteUndefined()
		{
			if (DynamicErasure.JobFiles == null) DynamicErasure.JobFiles = this;
		}
	
		internal override void RemapBlockCopy()
		{
			base.RemapBlockCopy ();
			// Releases the shared slot only if this object holds it, so removing another
			// CeilFunction leaves the current holder in place.
			if (DynamicErasure.JobFiles == this) DynamicErasure.JobFiles = null;
		}
	
		protected override HardEncoder ThrowException(int idField, int BytesPerChar, Department BaseUrl, TryFinally Command, MvxImageCache ResultType)
		{
			@CeilFunction ret = (@CeilFunction)base.ThrowException (idField, BytesPerChar, BaseUrl, Command, ResultType);
			// The copy's WriteUndefined still claims the slot only if it is empty.
			if (DynamicErasure.JobFiles == this) ret.WriteUndefined();
			return ret;
		}
	}
    internal class SchemaScope : ReplDelegate
	{
	
        internal SchemaScope(StateMachine LanguageType, TryFinally BackToken, Department ErrorMsg, NewsSkillState fromRrName) : base(LanguageType, BackToken, ErrorMsg, fromRrName)
        {
            CreateForTest();
		}

		/// <summary>
		/// Reports each new SchemaScope, whether constructed or copied, to
		/// DynamicErasure.InactiveCode when that slot is set.
		/// </summary>
		void CreateForTest()
		{
			if (DynamicErasure.InactiveCode != null) DynamicErasure.InactiveCode.ObjectConstant(this);
		}

		internal @SchemaScope(TryFinally TaggedColumn, Department SyntaxToken, NewsSkillState CompileOption) : base(new StateMachine(0, 61457, 0), TaggedColumn, SyntaxToken, CompileOption)
		{
			// This form starts its data offset at 0; CompleteRaw and MapReduce in PingProcessor
			// measure positions from ReadLocalTime.
			ReadLocalTime = 0;
			CreateForTest();
		}
	
        internal IsNumber Editor;
		
		internal override void RemapBlockCopy()
		{
			base.RemapBlockCopy ();
			if (DynamicErasure.InactiveCode != null) DynamicErasure.InactiveCode.MapWithRemap3(this);
			if (DynamicErasure.VnodeState != null) DynamicErasure.VnodeState.AmIHealthyFork(this);
		}
		
		protected override HardEncoder ThrowException(int SetId, int ReplaceInput, Department WatchFileMaker, TryFinally IncludeOpt, MvxImageCache ListLen)
		{
			// The copy is registered like a new object. It then gets its own Editor, built by
			// IsNumber.FindTypeOrNull from this object's Editor, with FontFamily reset to 0 and
			// attached through DoLoadList. The copy's Editor is then given the IoIncomplete value
			// held in WatchFileMaker, and receives the same SetId and ReplaceInput through
			// PropertyTests.
			@SchemaScope ret = (@SchemaScope)base.ThrowException (SetId, ReplaceInput, WatchFileMaker, IncludeOpt, ListLen);
		    ret.CreateForTest();
			IsNumber ret2_1 = IsNumber.FindTypeOrNull(Editor, ListLen);
			ret2_1.FontFamily = 0;
			ret.DoLoadList (ret2_1, true);
			ret.Editor.HandleAwait(ref WatchFileMaker.IoIncomplete);
			ret.PropertyTests(SetId, ReplaceInput, ListLen);
			return ret;
		}
		
		internal override void AddMethod(PlainStylizer RecentToken, ProdTypeB UserIssueToken, FlexCel.Core.DomainImplB ClearCoverage)
		{
			base.AddMethod (RecentToken, UserIssueToken, ClearCoverage);
			// Position after the base write. The difference at the end is what the Editor wrote.
			// For example, 100 before and 130 after gives IsTable(30); with no Editor it gives
			// IsTable(0).
			int n_pos = checked((int)RecentToken.SampleSize);
			if (Editor != null)
			{
			    UserIssueToken = RunUndo(UserIssueToken);
				Editor.MultipleMixins(RecentToken, UserIssueToken);
			}
			ClearCoverage.IsTable(checked((int)(RecentToken.SampleSize - n_pos)));
		}

        /// <summary>
        /// Only when the Editor is a TwoController whose SingleEntry is ListBox does the token get
        /// a CloudOwnerSync entry from the EdmType commands and Silent set to true. Otherwise it is
        /// returned unchanged. The caller reassigns the result.
        /// </summary>
        private ProdTypeB RunUndo(ProdTypeB MimeTypes)
		{
			if ((Editor as TwoController)?.SingleEntry == TObjectType.ListBox)
			{
				var colRange = ActualPolicies.LessThanTest<EdmType>().CreateCommands();
				MimeTypes.CloudOwnerSync = colRange.AddEntities(new ArrayBuilder(1, 1, 100, MimeTypes.Invmask));
				MimeTypes.Silent = true;
			}

			return MimeTypes;
		}

        internal override bool SpecTestDivInt(ref XorBlendOp Return_Type)
		{
			Return_Type = XorBlendOp.CharacterData;
			// True only if GetForeground holds and there is no Editor. Return_Type is set to
			// CharacterData in either case.
			return GetForeground() && Editor == null;
		}
		
		internal override void InContext(FlexCel.Core.ExcelFile OutputFile, ref int result, ref int Rule_Name, ref int Num, FlexCel.Core.DomainImplB ResultType, int Id, int Result_Type)
		{
			base.InContext(OutputFile, ref result, ref Rule_Name, ref Num, ResultType, Id, Result_Type);
			// Adds the Editor's InitAllTasks result to Rule_Name under checked arithmetic, so an
			// overflow throws. Num is then set to 236 whether or not there is an Editor.
			if (Editor != null) Rule_Name = checked(Rule_Name + (int)Editor.InitAllTasks(OutputFile));
			Num = 236;
		}
		
		internal override void DoLoadList(IsNumber ParentId, bool Nickname)
		{
			// Passing null detaches the Editor. In that case the DynamicErasure bookkeeping below
			// is skipped.
			Editor = ParentId;
			if (Editor != null)
			{
			    // DynamicErasure.IoIncomplete keeps the largest FontFamily seen across all
			    // attached Editors.
			    if (Editor.FontFamily > DynamicErasure.IoIncomplete) DynamicErasure.IoIncomplete = Editor.FontFamily;
			    if (DynamicErasure.VnodeState != null && ParentId.GetCecilObject() == XorBlendOp.CharacterData)
			    {
			        DynamicErasure.VnodeState.QuoteWraps(this, Nickname);
			    }
			}

		}
		
		internal void PropertyTests(int n_len, int ReturnValue, MvxImageCache SetTable)
		{
			if (Editor != null) Editor.ReadNonFlushed(n_len, ReturnValue, SetTable);
		}
		
		internal override void OpenUndoGroup(FlexCel.Core.TXlsCellRange ResultType, int n_len, int ReturnValue, MvxImageCache d_name, bool n_rows)
		{
			base.OpenUndoGroup(ResultType, n_len, ReturnValue, d_name, n_rows);
			if (Editor != null) Editor.OpenStreamCore(ResultType, n_len, ReturnValue, d_name);
		}
		
		internal override void LookupMethod(FlexCel.Core.TXlsCellRange Return_Type, int d_len, int DoodleType, MvxImageCache ReturnValue)
		{
			base.LookupMethod(Return_Type, d_len, DoodleType, ReturnValue);
			if (Editor != null) Editor.SendMsgMessage(Return_Type, d_len, DoodleType, ReturnValue);
		}

			
		internal override void TryRead(string MethodName, string Modifiers)
		{
		    base.TryRead(MethodName, Modifiers);
		    if (Editor != null) Editor.IsClass(MethodName, Modifiers);
		}
		
        /// <summary>
        /// With no Editor the answer is true; otherwise the Editor's PopScanbeam decides.
        /// </summary>
        internal override bool Inequality()
		{
			if (Editor == null) return true;
			return Editor.PopScanbeam();
		}
	
		internal int FoundAsset
		{
			get 
			{
				if (Editor == null) return 0;
				return Editor.FontFamily;
			}
		}
		
		/// <summary>
		/// Only TwoController editors carry this flag. For any other Editor, or none, the getter
		/// returns false and the setter does nothing.
		/// </summary>
		internal bool Charset
		{
			get 
			{
				TwoController qb = Editor as TwoController;
				if (qb == null) return false;
				return qb.ReleaseLease();
			}
			set
			{
				TwoController qb = Editor as TwoController;
				if (qb == null) return;
				qb.TestBookmark(value);;
			}
		}
		
		/// <summary>
		/// Same rule as Charset: the getter returns 0 and the setter does nothing unless the Editor
		/// is a TwoController.
		/// </summary>
		internal int StorageSize
		{
			get 
			{
				TwoController qb = Editor as TwoController;
				if (qb == null) return 0;
				return qb.GetCellBox();
			}
			set
			{
				TwoController qb = Editor as TwoController;
				if (qb == null) return;
				qb.GetAllRoutes(value);
			}
		}
	}
    internal class CommonStrings : ReplDelegate
	{
		 internal CommonStrings(StateMachine Bf, TryFinally stringFilter, Department RequestHandler, NewsSkillState Anchor) : base(Bf, stringFilter, RequestHandler, Anchor)
		{
		}

		/// <summary>
		/// Built with a fixed 16-byte table stored in UserOnly. ReadLocalTime is then set to
		/// WrappedObject.
		/// </summary>
		internal CommonStrings(TryFinally IsValidTable, Department AppName, NewsSkillState UpperVar) : base(new StateMachine(64, 61726, 16), IsValidTable, AppName, UpperVar)
		{
			byte[] DataSource = {0x0D, 00, 00, 0x08, 0x0C, 00, 00, 0x08, 0x17, 00, 00, 0x08, 0xF7, 00, 00, 0x10};
			UserOnly = DataSource;;
            ReadLocalTime = WrappedObject;
		}
	}
	
	internal abstract class PingProcessor : HardEncoder
	{
		/// <summary>
		/// Read through CecilLoader.Mention; AlreadyExists is read through RoutePrefixUrl.
		/// </summary>
		internal int UpdateLock;

        internal int AlreadyExists;

        /// <summary>
        /// Produces the payload bytes that AddMethod writes after the base record.
        /// </summary>
        internal abstract byte[] WaitForTimer(NewImageDialog IsBinary);

        internal PingProcessor(StateMachine MyRuntime, TryFinally DescendingMode, Department ErrorResponse, NewsSkillState FormatId) : base(MyRuntime, DescendingMode, ErrorResponse, FormatId)
		{
			LoadComments();
		}

		/// <summary>
		/// Links this object to its owner. The double cast throws InvalidCastException if
		/// MemStreams is set but is not a CecilLoader. RemapBlockCopy undoes both steps.
		/// </summary>
		protected void LoadComments()
		{
			if (DynamicErasure.TestMode != null) DynamicErasure.TestMode.ParseOptions(this);
			if (MemStreams != null) ((CecilLoader)(object)MemStreams).InKeywordRole = this;
		}

		internal override void RemapBlockCopy()
		{
			base.RemapBlockCopy ();
			if (DynamicErasure.TestMode != null) DynamicErasure.TestMode.EndFile(this);
			if (MemStreams != null) ((CecilLoader)(object)MemStreams).InKeywordRole = null;
		}

		internal virtual bool AtLeastOne(bool Type3, int Schedulers_Per_NUMA_Node, int Extra, int ThumbnailId, int n_extra, out bool n_protect)
		{
			n_protect = false;
			return false;
		}
		
		internal virtual bool GetPersistNull(int NumOfColumns, int QueryResult2, int MachineInfo, int ValidateButton)
		{
			return false;
		}

        internal virtual void ShouldEqual(NewImageDialog SRQNumber)
        {
        }

        internal virtual void EscapedQuote(NewImageDialog IncomingCallsMask)
        {
        }
        #region baseEncodingUtilties		
		
		
		/// <summary>
		/// Reads a little-endian 16-bit value at n_case and caps it at n_rows. For example, bytes
		/// 0x34, 0x12 give 4660; with n_rows 100 the result is 100.
		/// </summary>
		private static int ItemEqual1(byte[] IsStandAlone,int n_case, int n_rows)
		{
			int ret = checked((int)(IsStandAlone[n_case] + (int)(IsStandAlone[n_case + 1] << 8)));
			if (ret > n_rows) return n_rows;
			return ret;
		} 
		
		/// <summary>
		/// Reads a little-endian 32-bit value at d_name and caps it at CacheId, so the final UInt32
		/// cast cannot overflow.
		/// </summary>
		private static UInt32 EndPeekMessage(byte[] UserRoles,int d_name,UInt32 CacheId)
		{
			//Have to do this long trick in order to avoid overflows in byte 3. Id byte 3 is bigger than 128, a simple UInt32 cast will raise.
			Int64 ret = checked(UserRoles[d_name] + (UserRoles[d_name + 1] << 8) + (UserRoles[d_name + 2] << 16) + ((Int64)UserRoles[d_name + 3] << 24));;
			if (ret > CacheId) return CacheId;
			return checked((UInt32)ret);;
		} 

		/// <summary>
		/// Req_Order is an absolute position; the bytes start at ReadLocalTime. RankCode is left
		/// unchanged if the position is before the data or the 2 bytes would pass ObjectIndex. For
		/// example, ReadLocalTime 4, Req_Order 6 and ObjectIndex 4 give 6-4+2=4, so the value is
		/// read at index 2.
		/// </summary>
		protected void CompleteRaw(ref int RankCode, byte[] CultureToken, int Req_Order, int MsgInfo, int ObjectIndex)
		{
			if (Req_Order < ReadLocalTime) return;
			if (checked(Req_Order - ReadLocalTime + 2) > ObjectIndex) return;

			RankCode = ItemEqual1(CultureToken, checked(Req_Order - ReadLocalTime), MsgInfo);
		} 

		/// <summary>
		/// The 4-byte counterpart of CompleteRaw, with the same range rule. ToStringHelper is left
		/// unchanged when the value does not fit.
		/// </summary>
		protected void MapReduce(ref UInt32 ToStringHelper, byte[] n_len, int StatsStartTime, UInt32 ActiveUntilMsec, int QueryResult)
		{
			if (StatsStartTime < ReadLocalTime) return;
			if (checked(StatsStartTime - ReadLocalTime + 4) > QueryResult) return;

			ToStringHelper = EndPeekMessage(n_len, checked(StatsStartTime - ReadLocalTime), ActiveUntilMsec);
		}
		#endregion
						
        internal override void AddMethod(PlainStylizer Uid, ProdTypeB OverflowToken, FlexCel.Core.DomainImplB Stack8)
		{
			base.AddMethod(Uid, OverflowToken, Stack8);
			byte[] TimerFormat = WaitForTimer(OverflowToken.Invmask);

			// Writes WrappedObject bytes in chunks that fit the room left, FindAs() minus
			// SampleSize. For example, 10 bytes with room reading 4 at each check give chunks
			// [0,4), [4,8), then a final [8,10). Each chunk is preceded by PurgeDocuments.
			if (WrappedObject > 0) 
			{
				int Left = WrappedObject;
				while (Left > checked(Stack8.FindAs() - Uid.SampleSize))
				{
					int n = checked((int)(Stack8.FindAs() - Uid.SampleSize)); 
					PurgeDocuments(Uid, OverflowToken, Stack8);
					Uid.AssertRegister(TimerFormat, (checked(WrappedObject - Left)), n);
					Left = checked(Left - n);
				}

				PurgeDocuments(Uid, OverflowToken, Stack8);
				Uid.AssertRegister(TimerFormat, (checked(WrappedObject - Left)), Left);
			}
		}
        internal override long Test3436()
		{
			// The reported size includes the WrappedObject payload bytes written by AddMethod.
			return checked(base.Test3436() + WrappedObject);
		}
		
		internal override void InContext(FlexCel.Core.ExcelFile Col, ref int SafeCursor, ref int AccountId, ref int Variable_Name, FlexCel.Core.DomainImplB Tag8, int Tag0, int Tag4)
		{
			base.InContext(Col, ref SafeCursor, ref AccountId, ref Variable_Name, Tag8, Tag0, Tag4);
			DrawFoldLines(ref SafeCursor, WrappedObject, ref AccountId, Tag8, Tag0, Tag4);
		}
		
		public virtual bool RequestEvents()
		{ 
			return false;
		}
	}
	#endregion
}
