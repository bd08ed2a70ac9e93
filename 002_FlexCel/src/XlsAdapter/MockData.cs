/*
 * Holds one formula cell: its zero-based row and column, its parsed token list, its cached result,
 * its option flags, and optional array-formula and table data kept in a lazily created side
 * object. A cell is built either from a binary record, parsed in the private constructor that the
 * two static factories call, or from already parsed parts through the public constructor. Row
 * insertions, moves and copies shift the position and rewrite the tokens through TypeSpecTable
 * helpers. TestMinLocal evaluates the formula and uses packed pass markers to spot re-entry as a
 * circular reference. The cached result is written back as binary bytes in Download and
 * GetDockTarget, or as XML attributes in FindMin.
 */
using System;
using System.Globalization;

namespace FlexCel.XlsAdapter {
	[FlexCel.Core.Alias("Object", "TSingleFormulaValue")]
	internal sealed class MockData : DebuggerObject {
		/// <summary>
		/// Zero-based row, read from record offset 0; insertions, moves and offsets change it
		/// through range-checked helpers or checked arithmetic.
		/// </summary>
		internal int TheValue;
		/// <summary>
		/// Zero-based column, read from record offset 2 and shifted the same way as the row.
		/// </summary>
		internal int BlockType;
		/// <summary>
		/// Token list of the formula; every evaluation, position adjustment and write of this cell
		/// goes through it.
		/// </summary>
		private FlexCel.Core.CodeMappings TextboxResult;
		[FlexCel.Core.Alias("TSingleFormulaValue")]
		internal object Importable;
		/// <summary>
		/// Option flags read from record offset 14. The bit with value 1 is written as "ca" and in
		/// GetDockTarget, bit 2 is set by ForwardReply and masked off by Download, and bit 8 is
		/// cleared by GetDateTime.
		/// </summary>
		internal ushort SqlQuery;
		/// <summary>
		/// Flag set that backs OAuthAuthText, BlobEndpoint and Opener.
		/// </summary>
		private EnumSerializer DataProperty;
		/// <summary>
		/// Packs two 16-bit pass markers: CreatedDate in the low half and CamelCaseText in the high
		/// half. They are used only while EmptyContent is null.
		/// </summary>
		private uint MaxWorkingSet;
		/// <summary>
		/// Neighbour links, set to null by both constructors and by each clone.
		/// </summary>
		[FlexCel.Core.WeakRef]
		internal MockData BlockElement;
		[FlexCel.Core.WeakRef]
		internal MockData LongPrimitiveN;
		/// <summary>
		/// Scratch state handed to the token adjusters. FromInt32 creates or resets it,
		/// TestRgbPercent and ReplaceNode skip work when its Singularize check passes, and
		/// TestJournal drops it.
		/// </summary>
		private HttpParameter DefTag;
		/// <summary>
		/// Side object holding up to three optional parts (EmptyContent, MovedItems,
		/// PendingInvite); it stays null while none is set.
		/// </summary>
		private ReadOnlySet BoundaryName;
		/// <summary>
		/// Four zero bytes that Download writes right after the option flags.
		/// </summary>
		private static readonly byte[] AbnormalExit = new byte[4];
		/// <summary>
		/// Example: with MaxWorkingSet 0x00030005, CreatedDate reads 5 and CamelCaseText reads 3;
		/// setting CreatedDate to 7 keeps the high half and gives 0x00030007.
		/// </summary>
		private EncodeMethod CreatedDate { get {return (EncodeMethod)(ushort)(MaxWorkingSet); } set { MaxWorkingSet = value.EventType | (MaxWorkingSet & 0xFFFF0000);} }
		private EncodeMethod CamelCaseText { get {return (EncodeMethod)(ushort)(MaxWorkingSet >> 16); } set {MaxWorkingSet = (ushort)MaxWorkingSet | (((uint)value.EventType) << 16);} }
		/// <summary>
		/// Each property reads or toggles one bit of DataProperty and leaves the other bits
		/// untouched.
		/// </summary>
		internal bool OAuthAuthText { get { return (DataProperty & EnumSerializer.IsOriginalFile) != 0; } set { if (value) DataProperty |= EnumSerializer.IsOriginalFile; else DataProperty &= ~EnumSerializer.IsOriginalFile;} }
		internal bool BlobEndpoint { get { return (DataProperty & EnumSerializer.Event1) != 0; } set { if (value) DataProperty |= EnumSerializer.Event1; else DataProperty &= ~EnumSerializer.Event1;} }
		internal bool Opener { get { return (DataProperty & EnumSerializer.AliasRole) != 0; } set { if (value) DataProperty |= EnumSerializer.AliasRole; else DataProperty &= ~EnumSerializer.AliasRole;} }
		/// <summary>
		/// The three side properties share one pattern. A non-null assignment creates BoundaryName
		/// on first use. A null assignment clears that slot and drops the whole side object when
		/// GetContexts then returns true, so cells without extra data keep BoundaryName null.
		/// </summary>
		private TWriteProtRecord EmptyContent { get { return BoundaryName == null ? null : BoundaryName.IsGenerated; } set { if (value == null) { if (BoundaryName == null) return; BoundaryName.IsGenerated = null; if (BoundaryName.GetContexts()) BoundaryName = null;} else { if (BoundaryName == null) BoundaryName = new ReadOnlySet(); BoundaryName.IsGenerated = value; } } }
		internal MatcherHelpers MovedItems { get { return BoundaryName == null ? null : BoundaryName.MethodFilters; } set { if (value == null) { if (BoundaryName == null) return; BoundaryName.MethodFilters = null; if (BoundaryName.GetContexts()) BoundaryName = null;} else { if (BoundaryName == null) BoundaryName = new ReadOnlySet(); BoundaryName.MethodFilters = value; } } }
		internal Shorthand PendingInvite { get { return BoundaryName == null ? null : BoundaryName.Launched; } set { if (value == null) { if (BoundaryName == null) return; BoundaryName.Launched = null; if (BoundaryName.GetContexts()) BoundaryName = null;} else { if (BoundaryName == null) BoundaryName = new ReadOnlySet(); BoundaryName.Launched = value; } } }
		
		/// <summary>
		/// Parses a binary formula record. The value block is at offsets 6 to 13, the flags at 14,
		/// the token length at 20 and the tokens from 22.
		/// </summary>
		private MockData(ListingContext Recipients, byte[] NoSkipPrompt, FlexCel.Core.CircularList SpaRoom7)
			: base(){
			this.TheValue = FlexCel.Core.StringPair.FromGammaValue(NoSkipPrompt, 0);
			this.BlockType = FlexCel.Core.StringPair.FromGammaValue(NoSkipPrompt, 2);
			bool blobEndpoint;
			bool opener;
			// ProcessChar parses the token bytes starting at offset 22, using the length stored at
			// offset 20, and reports the two flags that ListEvents would otherwise compute.
			this.TextboxResult = TypeSpecTable.ProcessChar(Recipients, this.TheValue, this.BlockType, NoSkipPrompt, 22,FlexCel.Core.StringPair.FromGammaValue(NoSkipPrompt, 20), false, SpaRoom7, out blobEndpoint, out opener);
			this.BlobEndpoint = blobEndpoint;
			this.Opener = opener;
			this.BoundaryName = null;

			// Both pass markers start at zero, the value that TestMinLocal and AddTask use for no
			// pass in progress.
			this.CamelCaseText = (EncodeMethod)(ushort)0;
			this.CreatedDate = (EncodeMethod)(ushort)0;
			this.BlockElement = null;
			this.LongPrimitiveN = null;

			this.SqlQuery = checked((ushort)FlexCel.Core.StringPair.FromGammaValue(NoSkipPrompt, 14));
			this.Importable = null;
			// The eight value bytes hold a double unless bytes 12 and 13 read 0xFFFF. In that case
			// byte 6 selects the result type and byte 8 carries its payload.
			if (FlexCel.Core.StringPair.FromGammaValue(NoSkipPrompt, 12) != 0xFFFF)
			{
				this.Importable = BitConverter.ToDouble(NoSkipPrompt, 6);
				return;
			}
			// Type 0 stores an empty string that EvalTop can later replace with the text. Type 3
			// also stores an empty string. Unknown types leave the result null.
			switch (NoSkipPrompt[6])
			{
				default:
					return;
				case 0:
					this.Importable = string.Empty;
					return;
				case 1:
					this.Importable = (NoSkipPrompt[8] == (byte)1);
					return;
				case 2:
					// Maps the error byte to an error value; any code not listed here leaves
					// Importable null.
					switch (NoSkipPrompt[8])
					{
						case 0:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrNull;
							break;
						case 7:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrDiv0;
							break;
						case 15:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrValue;
							break;
						case 23:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrRef;
							break;
						case 29:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrName;
							break;
						case 36:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
							break;
						case 42:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
							break;
						case 43:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrGettingData;
							break;
						case 48:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrCalc;
							break;
						case 49:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrSpill;
							break;
						case 50:
							this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrField;
							break;
						default:
							break;
					}
					break;
				case 3:
					this.Importable = string.Empty;
					break;
			}
		}

		/// <summary>
		/// Builds a cell from parsed parts: row, column, tokens, optional array tokens with their
		/// range, the result, the date flag passed to FindTable, option flags and the bit stored in
		/// OAuthAuthText.
		/// </summary>
		internal MockData(int ProgressDialog, int Hierarchical, FlexCel.Core.TXlsCellRange UseCheckpoints, 
			FlexCel.Core.CodeMappings IsAutoClass, FlexCel.Core.CodeMappings PublicProperty, object IsUserDefined, int DownloadPath, bool RemovedItems, 
			int NamespaceUri, bool ILRanges)
		{
			this.CreatedDate = (EncodeMethod)(ushort)0;
			this.BlockElement = null;
			this.LongPrimitiveN = null;
			this.TheValue = ProgressDialog;
			this.BlockType = Hierarchical;
			this.Importable = null;
			this.OAuthAuthText = ILRanges;
			// FindTable normalises the supplied result, so dates, empty values and foreign objects
			// are stored as FindTable converts them.
			this.FindTable(IsUserDefined, RemovedItems);
			
			// The high marker starts at 1 here, while the binary constructor starts it at 0.
			this.CamelCaseText = (EncodeMethod)(ushort)1;
			this.SqlQuery = checked((ushort)DownloadPath);
			this.TextboxResult = IsAutoClass;
			// The array part is created only when array tokens are given; NamespaceUri is passed
			// straight to it.
			if (PublicProperty != null) this.PendingInvite = new Shorthand(545, UseCheckpoints, PublicProperty, NamespaceUri);
			else this.PendingInvite = null;

			// The flags are scanned only when tokens exist; otherwise they keep the cleared state
			// of a new flag set.
			if (this.TextboxResult != null)
			{
				bool blobEndpoint;
				bool opener;
				this.ListEvents(out blobEndpoint, out opener);
				this.BlobEndpoint = blobEndpoint;
				this.Opener = opener;
			}
		}

		/// <summary>
		/// Both factories forward their arguments unchanged to the private binary constructor.
		/// </summary>
		internal static MockData UseFormatter(ListingContext IsCheckable, byte[] ControllerType, FlexCel.Core.CircularList MapFunction)
		{
			return new MockData(IsCheckable, ControllerType, MapFunction);
		}

		internal static MockData DownloadText(ListingContext StreetNumber, byte[] ListStore, FlexCel.Core.CircularList StatusUrl)
		{
			return new MockData(StreetNumber, ListStore, StatusUrl);
		}

		internal override int OnceProp { get { return 6;} }
		
		internal override byte Equality4()
		{
			return 6;
		}

		/// <summary>
		/// Rewinds the token list with TestPassword and walks it until GetFlashPolicy reports the
		/// end. Each DemandLevel token whose CapturedScopes equals 344 sets the first output, and
		/// 515 sets the second. Both outputs start false.
		/// </summary>
		private void ListEvents(out bool CurrentHealth, out bool ConversationId)
		{
			CurrentHealth = ConversationId = false;
			this.TextboxResult.TestPassword();
			while (!this.TextboxResult.GetFlashPolicy())
			{
				FlexCel.Core.DemandLevel token = this.TextboxResult.XmlInputIs() as FlexCel.Core.DemandLevel;
				if (token != null)
				{
					if (token.FullPath().CapturedScopes == 344) CurrentHealth = true;
					if (token.FullPath().CapturedScopes == 515) ConversationId = true;
				}
			}
		}

		internal void ClearLog()
		{
			this.Importable = null;
		}

		/// <summary>
		/// Sets the option bit with value 2, which Download strips again before writing.
		/// </summary>
		internal void ForwardReply()
		{
			this.SqlQuery = checked((byte)(this.SqlQuery | 2));
		}

		/// <summary>
		/// True only for a non-empty string result. Download, GetDockTarget and SimplePInvoke use
		/// it to emit or size the extra string part; empty strings get none and are marked with
		/// type 3 by ToBsonValue.
		/// </summary>
		private bool EventParsing
		{
			get
			{
				string text = this.Importable as string;
				return text != null && text.Length > 0;
			}
		}

		/// <summary>
		/// Builds a new DtoBase on each read, so callers read it once per use.
		/// </summary>
		private DtoBase PrivateSetter
		{
			get
			{
				string text = this.Importable as string;
				if (text != null && text.Length > 0) return new DtoBase(text);
				return null;
			}
		}

		internal bool AddToUri()
		{
			return TypeSpecTable.Unmap2(this.TextboxResult, false);
		}

		internal bool WrapException(UnixNewLine TabsToSpaces)
		{
			return TypeSpecTable.ComputeFuture(this.TextboxResult, TabsToSpaces);
		}

		/// <summary>
		/// Clears the high pass marker and, when present, the array part's matching marker.
		/// </summary>
		internal void OpenProcess()
		{
			this.CamelCaseText = (EncodeMethod)(ushort)0;
			if (PendingInvite != null) PendingInvite.FinallySym = (EncodeMethod)(ushort)0;
		}

		/// <summary>
		/// Clears the low pass marker and, when present, the array part's matching marker.
		/// </summary>
		internal void TestHttp()
		{
			this.CreatedDate = (EncodeMethod)(ushort)0;
			if (PendingInvite != null) PendingInvite.StreamLock = (EncodeMethod)(ushort)0;
		}
		
		internal override bool Between
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Clones the cell for another workbook context. Setting BoundaryName to null first makes
		/// the setters below build a fresh side object for the clone. The cached result, both pass
		/// markers, the links and DefTag all start cleared.
		/// </summary>
		protected override MvxSetupState DoUpdateQuery(FooLayout CanonicalUrl)
		{
			MockData result = (MockData)base.DoUpdateQuery(CanonicalUrl);
			result.TheValue = this.TheValue;
			result.TextboxResult = this.TextboxResult.TestEditRed();
			result.Importable = null;
			result.BoundaryName = null;
			result.MovedItems = (MatcherHelpers)MvxSetupState.TestIndexOf(this.MovedItems, CanonicalUrl);
			result.PendingInvite = (Shorthand)MvxSetupState.TestIndexOf(this.PendingInvite, CanonicalUrl);
			result.OpenProcess();
			result.TestHttp();
			result.BlockElement = null;
			result.LongPrimitiveN = null;
			result.DefTag = null;
			return result;
		}

		internal FlexCel.Core.CodeMappings WithIdentity()
		{
			return this.TextboxResult.TestEditRed();
		}
		
		/// <summary>
		/// Shifts this cell for a row or column insertion. Example: for a range whose rows give
		/// RowCount 2 and an Aggregator of 3, a qualifying cell moves down 6 rows, and
		/// ErrTooManyRows is raised if that passes Max_Rows.
		/// </summary>
		internal void RebuildCache(int JsonEncode, FlexCel.Core.TXlsCellRange MaximumAge, int Aggregator, int InternalTcpIp, FooLayout PreviousLine)
		{
			// The position moves only when WhiteList is non-negative and equals NtlmHeader; the
			// tokens and side parts are adjusted in every case.
			if (PreviousLine.WhiteList >= 0 && PreviousLine.NtlmHeader == PreviousLine.WhiteList)
			{
				if (Aggregator != 0 && JsonEncode >= MaximumAge.Top && this.BlockType <= MaximumAge.Right && this.BlockType >= MaximumAge.Left) ActionCall.TestTrueTrue(ref this.TheValue, checked(Aggregator * MaximumAge.RowCount), FlexCel.Core.FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
				if (InternalTcpIp != 0 && this.BlockType >= MaximumAge.Left && this.TheValue <= MaximumAge.Bottom && this.TheValue >= MaximumAge.Top) ActionCall.TestTrueTrue(ref this.BlockType, checked(InternalTcpIp * MaximumAge.ColCount), FlexCel.Core.FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			}
			// Token adjustment runs after the position change, so it sees the updated column while
			// using JsonEncode as the row.
			this.TestRgbPercent(JsonEncode, MaximumAge, Aggregator, InternalTcpIp, 0, 0, PreviousLine);
			if (this.MovedItems != null) this.MovedItems.FromRgbColor(MaximumAge, Aggregator, InternalTcpIp);
			if (this.PendingInvite != null) this.PendingInvite.AlterSettings(JsonEncode, this.BlockType, MaximumAge, Aggregator, InternalTcpIp, PreviousLine);
		}
		
		/// <summary>
		/// Moves this cell when a range is moved. Example: source top 2 and left 1, destination row
		/// 10 and column 1, and the cell at row 3 column 1 shifts by 8 rows to row 11 with its
		/// column unchanged.
		/// </summary>
		internal void MaybeConvert(FlexCel.Core.TXlsCellRange ImExplicit, int WhileToken, int SomeValuefff, FooLayout EmptyMember)
		{
			if (EmptyMember.NtlmHeader == EmptyMember.WhiteList && ImExplicit.HasRow(this.TheValue) && ImExplicit.HasCol(this.BlockType))
			{
				if (WhileToken != ImExplicit.Top)
					ActionCall.TestTrueTrue(ref this.TheValue, checked(WhileToken - ImExplicit.Top), FlexCel.Core.FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
				if (SomeValuefff != ImExplicit.Left)
					ActionCall.TestTrueTrue(ref this.BlockType, checked(SomeValuefff - ImExplicit.Left), FlexCel.Core.FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
			}
			// Tokens and side parts are adjusted after the position update; the array part
			// receives the new row and column.
			this.ReplaceNode(ImExplicit, WhileToken, SomeValuefff, EmptyMember);
			if (this.MovedItems != null) this.MovedItems.SetTest(ImExplicit, WhileToken, SomeValuefff);
			if (this.PendingInvite != null) this.PendingInvite.DoExecuteAsGet(this.TheValue, this.BlockType, ImExplicit, WhileToken, SomeValuefff, EmptyMember);
		}
		
		/// <summary>
		/// Offsets the cell by RequestCodec rows and SomeProperty columns. Tokens and the array
		/// part are adjusted first because both read the old BlockType; the position changes last.
		/// </summary>
		internal override void TestAsInt64(FlexCel.Core.TXlsCellRange IsExtracted, int Tagline, int RequestCodec, int SomeProperty, FooLayout PathResolver)
		{
			TestRgbPercent(Tagline, IsExtracted, 0, 0, RequestCodec, SomeProperty, PathResolver);
			if (this.MovedItems != null) this.MovedItems.LoadList(RequestCodec, SomeProperty);
			if (this.PendingInvite != null) this.PendingInvite.ParseTimeSpan(Tagline, this.BlockType, RequestCodec, SomeProperty, PathResolver, IsExtracted);
			this.TheValue = checked(this.TheValue + RequestCodec);
			this.BlockType = checked(this.BlockType + SomeProperty);
		}

		/// <summary>
		/// Adjusts the tokens for an insertion or an offset and reports parse failures with the
		/// one-based cell position.
		/// </summary>
		private void TestRgbPercent(int JobTitle, FlexCel.Core.TXlsCellRange InstanceType, int ReadOnlyProxy, int BaseAddTask, int SelectColumns, int LockHandler, FooLayout CountryType)
		{
			// The DefTag shortcut is taken only for a pure insertion with no offset, and only when
			// Singularize accepts it.
			if (this.DefTag != null && SelectColumns == 0 && LockHandler == 0 && this.DefTag.Singularize(InstanceType, CountryType, ReadOnlyProxy, BaseAddTask)) return;
			this.FromInt32();
			try
			{
				TypeSpecTable.PrintIntOctHex(this.TextboxResult, InstanceType, JobTitle, this.BlockType, ReadOnlyProxy, BaseAddTask, SelectColumns, LockHandler, CountryType, true, this.DefTag);
			}
			catch (ETokenException ex)
			{
				// ETokenException becomes ErrBadFormula carrying one-based row, one-based column
				// and the offending token.
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, new object[]
				{
					JobTitle + 1,
					this.BlockType + 1,
					ex.Token
				});
			}
		}

		/// <summary>
		/// Skips the move only when Singularize accepts both the source range and the range offset
		/// to the destination. Otherwise DefTag is refreshed and the tokens are rewritten.
		/// </summary>
		private void ReplaceNode(FlexCel.Core.TXlsCellRange ServerTimeout, int SecretType, int FooterView, FooLayout IndentEnumBody)
		{
			if (this.DefTag != null && DefTag.Singularize(ServerTimeout, IndentEnumBody, 1, 0) && DefTag.Singularize(ServerTimeout.Offset(SecretType, FooterView), IndentEnumBody, 1, 0)) return;
			this.FromInt32();
			try
			{
				TypeSpecTable.Simplify(this.TextboxResult, ServerTimeout, this.TheValue, this.BlockType, SecretType, FooterView, IndentEnumBody, DefTag);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, new object[]
				{
					this.TheValue + 1,
					this.BlockType + 1,
					ex.Token
				});
			}
		}

		/// <summary>
		/// Makes sure DefTag exists and starts from reset state before an adjuster fills it.
		/// </summary>
		public void FromInt32()
		{
			if (this.DefTag == null) this.DefTag = new HttpParameter();
			else this.DefTag.DrawShadow();
		}

		/// <summary>
		/// Drops DefTag once either of its bounds has moved away from -1.
		/// </summary>
		public void TestJournal()
		{
			if (this.DefTag != null)
			{
				if (this.DefTag.RightBound != -1 || this.DefTag.FavoriteSites != -1) this.DefTag = null;
			}
		}

		/// <summary>
		/// Runs InitializeTest over the main tokens and, when present, the array part's tokens.
		/// </summary>
		internal void ViewEngine(FooLayout SizeOnDisk)
		{
			TypeSpecTable.InitializeTest(this.TextboxResult, SizeOnDisk);
			if (this.PendingInvite != null && PendingInvite.Variant11 != null) TypeSpecTable.InitializeTest(PendingInvite.Variant11, SizeOnDisk);
		}

		internal void VolatileRead(string DeleteAllTasks, string IsBsonDateTime)
		{
			this.TextboxResult.SetReadRole(DeleteAllTasks, IsBsonDateTime);
		}
		
		/// <summary>
		/// Rewrites the tokens for a new position and reports parse failures with that one-based
		/// position.
		/// </summary>
		private void FromEvent(int NextInChain, int CompletionText, FlexCel.Core.ReliefEffect ChildObject)
		{
			try
			{
				TypeSpecTable.GetUnitNormal(this.TextboxResult, NextInChain, CompletionText, ChildObject);
			}
			catch (ETokenException ex)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadFormula, new object[]
				{
					NextInChain + 1,
					CompletionText + 1,
					ex.Token
				});
			}
		}

		/// <summary>
		/// Uses the cell's current column as the target column.
		/// </summary>
		internal void GetTitle(FlexCel.Core.CodeMappings BasisSet, int OptAttributes, FlexCel.Core.ReliefEffect OpenDocuments)
		{
			GetDateTime(BasisSet, OptAttributes, BlockType, OpenDocuments);
		}

		/// <summary>
		/// Replaces the tokens with TestEditRed's result from the given list, clears option bit 8,
		/// adjusts the tokens to the target position, then rescans the flags. The local names are
		/// swapped, but the first out value still lands in BlobEndpoint, as in the constructors.
		/// </summary>
		internal void GetDateTime(FlexCel.Core.CodeMappings CacheHits, int SpaRoom1, int PaidDate, FlexCel.Core.ReliefEffect RoomType)
		{
			this.TextboxResult = CacheHits.TestEditRed();
			this.SqlQuery &= 0xFFF7;
			this.FromEvent(SpaRoom1, PaidDate, RoomType);
			bool ConversationId;
			bool CurrentHealth;
			ListEvents(out ConversationId, out CurrentHealth);
			this.BlobEndpoint = ConversationId;
			this.Opener = CurrentHealth;
		}

		/// <summary>
		/// Reports the anchor of an array formula whose first token is a JArray, packed with the
		/// row in the high 32 bits. Example: row 5, column 3 gives 0x0000000500000003. Unfinished
		/// token lists return false.
		/// </summary>
		internal bool ReloadState(out ulong AuthorSummary)
		{
			AuthorSummary = 0L;
			if (this.TextboxResult.LastFinished != Stage.Finished) return false;
			this.TextboxResult.TestPassword();
			FlexCel.Core.JArray ja = this.TextboxResult.XmlInputIs() as FlexCel.Core.JArray;
			if (ja != null) AuthorSummary = checked(((((ulong)ja.FJobStore) << 32)) + (uint)ja.Invalid);
			return ja != null;
		}

		internal void EvalTop(string InitLocals)
		{
			this.Importable = InitLocals;
		}
		
		/// <summary>
		/// Stores an evaluation result. Under precision-as-displayed a number is first rounded to
		/// its shown form, and NaN or infinity becomes ErrNum.
		/// </summary>
		private void CallReset(object ResponseLength, bool CommentUri, FlexCel.Core.ExcelFile IsUnpausing, int SomeMethod)
		{
			double DurationCategory;
			object ToBeExcluded = ResponseLength;

			if (IsUnpausing.OptionsPrecisionAsDisplayed && FlexCel.Core.TExcelTypes.ObjectToCellType(ResponseLength) == FlexCel.Core.TCellType.Number) ToBeExcluded = this.EmitExit(ResponseLength, IsUnpausing, ToBeExcluded, SomeMethod);

			// The NaN and infinity test reads the original value, not the rounded one.
			if (FlexCel.Core.FlxUtils.IsValType(ResponseLength, out DurationCategory))
			{
				if (Double.IsNaN(DurationCategory) || Double.IsInfinity(DurationCategory)) ToBeExcluded = FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
			}
			
			FindTable(ToBeExcluded, CommentUri);
		}

		/// <summary>
		/// Rounds a number to what its display format shows. If the format does not fit, the value
		/// becomes a run of 19 '#' characters. If keepValue is set, the value is returned
		/// unchanged.
		/// </summary>
		private object EmitExit(object HttpOnly, FlexCel.Core.ExcelFile ClientMode, object CommandNames, int IsListening)
		{
			string format = ClientMode.GetCellVisibleFormatDef(IsListening, checked(this.TheValue + 1), checked(this.BlockType + 1)).Format;
			if (format != null && format.Length > 0)
			{
				double number = Convert.ToDouble(HttpOnly, CultureInfo.CurrentCulture);
				FlexCel.Core.EntryAuto entryauto = new FlexCel.Core.EntryAuto(format);
				bool formatFits;
				bool formatFlag;
				bool keepValue;
				string WriterBaseStreamName = entryauto.StrongConnect(number, out formatFits, out formatFlag, out keepValue);
				if (keepValue) return CommandNames;
				if (!formatFits) CommandNames = "###################";
				else
				{
					if (WriterBaseStreamName != null && WriterBaseStreamName.Length > 0)
					{
						int decimalPos = -1;
						int decimals = 0;
						int percentCount = 0;
						bool hasDigits = false;
						// Counts the digit placeholders after the last '.', since each '.'
						// restarts the count, along with each '%'. Digits before any '.' only set
						// hasDigits.
						for (int i = 0; i < WriterBaseStreamName.Length; i = checked(i + 1))
						{
							switch (WriterBaseStreamName[i])
							{
								case '#':
								case '0':
									if (decimalPos >= 0) decimals = checked(decimals + 1);
									hasDigits = true;
									break;
								case '%':
									percentCount = checked(percentCount + 1);
									break;
								case '.':
									decimalPos = i;
									decimals = 0;
									break;
							}
						}
						// Each '%' adds two places. Example: "0.00%" gives 2 + 2 = 4, so 0.123456
						// is stored as 0.1235.
						if (hasDigits) CommandNames = FlexCel.Core.HistoryPad.IsEntryPoint(number, checked(decimals + percentCount * 2));
					}
				}
			}
			return CommandNames;
		}

		/// <summary>
		/// Normalises any result into Importable. Doubles pass straight through, and the other
		/// cases are converted by cell type.
		/// </summary>
		private void FindTable(object DeletedCount, bool Relations)
		{
			if (DeletedCount is double)
			{
				this.Importable = DeletedCount;
				return;
			}
			this.Importable = null;
			// MdbReader results count as empty and end up as 0.0; ArgumentHelper results become
			// ErrCalc.
			if (DeletedCount is FlexCel.Core.MdbReader) DeletedCount = null;
			if (DeletedCount is FlexCel.Core.ArgumentHelper) DeletedCount = FlexCel.Core.TFlxFormulaErrorValue.ErrCalc;
			switch (FlexCel.Core.TExcelTypes.ObjectToCellType(DeletedCount))
			{
				case FlexCel.Core.TCellType.DateTime:
					{
						// Dates become serial numbers using the flag passed in Relations.
						double dateValue = FlexCel.Core.FlxDateTime.ToOADate((DateTime)DeletedCount, Relations);
						this.Importable = dateValue;
						return;
					}
				case FlexCel.Core.TCellType.Empty:
					{
						double emptyValue = 0.0;
						this.Importable = emptyValue;
						return;
					}
				case FlexCel.Core.TCellType.Number:
					{
						double numberValue = Convert.ToDouble(DeletedCount, CultureInfo.CurrentCulture);
						this.Importable = numberValue;
						return;
					}
				case FlexCel.Core.TCellType.String:
					this.Importable = DeletedCount.ToString();
					return;
				case FlexCel.Core.TCellType.Bool:
					this.Importable = DeletedCount;
					return;
				case FlexCel.Core.TCellType.Error:
					this.Importable = (FlexCel.Core.TFlxFormulaErrorValue)DeletedCount;
					return;
			}
			// Any remaining cell type is stored as ErrNA.
			this.Importable = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// Builds the eight-byte value block that the binary constructor reads. A number is written
		/// as its double bytes. Any other result sets bytes 6 and 7 to 0xFFFF, with the type in
		/// byte 0 and the payload in byte 2.
		/// </summary>
		private byte[] ToBsonValue()
		{
			double number;
			if (FlexCel.Core.FlxUtils.IsValType(this.Importable, out number)) return BitConverter.GetBytes(number);

			string text;
			byte[] array = new byte[8];
			if (FlexCel.Core.FlxUtils.IsType(this.Importable, out text))
			{
				// A string leaves the type byte at 0 unless it is empty, which gets type 3.
				FlexCel.Core.StringPair.AddLineItem(array, 6, 0xFFFF);
				if (text.Length == 0) array[0] = 3;
			}
			else if (this.Importable is bool)
			{
				array[0] = 1;
				if (Convert.ToBoolean(this.Importable, CultureInfo.CurrentCulture)) array[2] = 1;
				else array[2] = 0;
				FlexCel.Core.StringPair.AddLineItem(array, 6, 0xFFFF);
			}
			else
			{
				FlexCel.Core.TFlxFormulaErrorValue error;
				// Anything that is not a number, string, bool or error value is written as ErrNA.
				FlexCel.Core.TFlxFormulaErrorValue errorValue = FlexCel.Core.FlxUtils.IsValType(this.Importable, out error) ? error : FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
				array[0] = 2;
				array[2] = checked((byte)(int)errorValue);
				FlexCel.Core.StringPair.AddLineItem(array, 6, 0xFFFF);
			}
			return array;
		}

		[return: FlexCel.Core.Alias("TFormulaValue")]
		internal static object MixinImportant(FlexCel.Core.CodeMappings RemotePath, FlexCel.Core.Purchase InLock)
		{
			// Evaluates with no extra context, taking the VerifyToken path.
			return DispatchWrite(null, RemotePath, InLock, false);
		}

		/// <summary>
		/// Evaluates the tokens and turns failures into error values. FlexCelException becomes
		/// ErrNA, FormatException and ArithmeticException become ErrValue, and
		/// ArgumentOutOfRangeException becomes ErrNum.
		/// </summary>
		[FlexCel.Core.Alias("TFormulaValue")]
		internal static object DispatchWrite(FlexCel.Core.InNamespaceFn Siblings, FlexCel.Core.CodeMappings IsSorted, FlexCel.Core.Purchase SpaRoom13, bool SomeStrings)
		{
			try
			{
				if (SomeStrings) return IsSorted.InsertAddEnd(SpaRoom13, new FlexCel.Core.CaseLabel(), default(FlexCel.Core.TheConstructor));
				return IsSorted.VerifyToken(SpaRoom13, Siblings, new FlexCel.Core.CaseLabel(), default(FlexCel.Core.TheConstructor));
			}
			catch (FlexCel.Core.FlexCelException)
			{
				return FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
			}
			catch (FormatException)
			{
				return FlexCel.Core.TFlxFormulaErrorValue.ErrValue;
			}
			catch (ArithmeticException)
			{
				return FlexCel.Core.TFlxFormulaErrorValue.ErrValue;
			}
			catch (ArgumentOutOfRangeException)
			{
				return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
			}
		}

		/// <summary>
		/// Builds a TFormula holding formula text, the stored result, both token lists and the
		/// span. When UsedNonces is set, the text stays null.
		/// </summary>
		internal override object PutCodePage(NLogApiMerger BaseTimeUtc, ref FlexCel.Core.LateBoundCtor IsPublic)
		{
			FlexCel.Core.CodeMappings Elements1 = (this.PendingInvite == null) ? null : this.PendingInvite.Variant11;
			string opttext = null;
			try
			{
				if (!IsPublic.UsedNonces) opttext = EnumType.GetNLogLevel(this.TextboxResult, this.TheValue, this.BlockType, BaseTimeUtc, IsPublic);
			}
			catch (FlexCel.Core.FlexCelException)
			{
				// On failure the text becomes the formula start token followed by the #N/A string.
				opttext = (FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmStartFormula) + FlexCel.Core.TFormulaMessages.ErrString(FlexCel.Core.TFlxFormulaErrorValue.ErrNA));
			}
			FlexCel.Core.TFormulaSpan FormulaSpan = NonJson(BaseTimeUtc);
			return new FlexCel.Core.TFormula(opttext, this.Importable, this.TextboxResult, Elements1, true, FormulaSpan);
		}

		internal override double InstanceMethod(out FlexCel.Core.TCellType DelegateToken, out FlexCel.Core.TFlxFormulaErrorValue FirstExtent)
		{
			// Reads AddComments, so a value held in EmptyContent takes precedence over Importable.
			return FlexCel.Core.TExcelTypes.AdjustForScale(this.AddComments, out DelegateToken, out FirstExtent);
		}

		/// <summary>
		/// Returns an empty span without a lookup source. Otherwise it returns the array size or
		/// table size, flagged by whether this cell holds the array or table part itself.
		/// </summary>
		private FlexCel.Core.TFormulaSpan NonJson(NLogApiMerger MinimumItems)
		{
			FlexCel.Core.TFormulaSpan span = new FlexCel.Core.TFormulaSpan();
			if (MinimumItems == null) return span;
			Shorthand arrayFormula;
			int top;
			int left;
			int rowCount;
			int colCount;
			if (ImplicitGrant(MinimumItems, out arrayFormula, out top, out left, out rowCount, out colCount)) span = new FlexCel.Core.TFormulaSpan(rowCount, colCount, PendingInvite != null);
			else
			{
				MatcherHelpers ThreadPoolSize;
				if (this.IsStaticResult(MinimumItems, out ThreadPoolSize, out top, out left, out rowCount, out colCount)) span = new FlexCel.Core.TFormulaSpan(rowCount, colCount, this.MovedItems != null);
			}
			return span;
		}

		/// <summary>
		/// Writes the record body in this order: value block, flags, four zero bytes, tokens, then
		/// the optional array part, table part and string part.
		/// </summary>
		internal override void Download(ExistsCommand ConfigPath, FubuRuntime DocumentLength, int Coolness)
		{
			this.VariadicArgs3a(ConfigPath);
			// The bit with value 2 never reaches the output.
			ConfigPath.TestNameUnique(checked((ushort)(this.SqlQuery & ~2)));
			ConfigPath.WriteConstant(AbnormalExit, 4);
			TypeSpecTable.FindCreatorOf(DocumentLength.Bipart.RealObject, ConfigPath, VenuesResponse.LpRebootMsg, this.TextboxResult, true);
			if (this.PendingInvite != null) this.PendingInvite.DoBulkInsert(ConfigPath, Coolness, this.BlockType, DocumentLength);
			if (this.MovedItems != null) this.MovedItems.Download(ConfigPath, DocumentLength, Coolness);
			if (this.EventParsing) this.PrivateSetter.GetPageRanges(ConfigPath);
		}
		private void VariadicArgs3a(ExistsCommand LessSource)
		{
			byte[] data = this.ToBsonValue();
			LessSource.WriteConstant(data, data.Length);
		}

		internal override void ActiveFormTest(OAuthWorkflow OnKeyword, int Int64Property, AddressType MyProperty)
		{
			// Always throws an internal error.
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal, new object[0]);
		}

		/// <summary>
		/// When Generics returns a result, only the cached value is written, through InvalidFilter3
		/// for numbers, bools and errors or as a string. Otherwise the full formula is written with
		/// its value block, one flag bit, the message bytes and an optional string part.
		/// </summary>
		internal void GetDockTarget(OAuthWorkflow TablePrefix, int NumberOfHits, int HasScopes, int Easting, AddressType IsEmptyTag)
		{
			byte[] buffer;
			MsgMessage message = new MsgMessage();
			int NameBuilder;
			if (message.Generics(AttributesBag.TestBlue(IsEmptyTag.Clippy.RealObject, this.TextboxResult, VenuesResponse.LpRebootMsg, out NameBuilder), 0, IsEmptyTag.Clippy, IsEmptyTag.Clippy.OtherMethods) != null)
			{
				double DurationCategory2;
				bool ExceptionMessage;
				FlexCel.Core.TFlxFormulaErrorValue FirstExtent;
				object object1;
				if (FlexCel.Core.FlxUtils.IsValType(object1 = this.Importable, out DurationCategory2)) new InvalidFilter3(HasScopes, Easting, new QualifiedType(DurationCategory2)).UnloadClass(TablePrefix, NumberOfHits, IsEmptyTag, true, 1);
				else if (FlexCel.Core.FlxUtils.IsValType(object1, out ExceptionMessage)) new InvalidFilter3(HasScopes, Easting, new OAuthToken(ExceptionMessage)).UnloadClass(TablePrefix, NumberOfHits, IsEmptyTag, true, 1);
				else if (FlexCel.Core.FlxUtils.IsValType(object1, out FirstExtent)) new InvalidFilter3(HasScopes, Easting, new OAuthToken(FirstExtent)).UnloadClass(TablePrefix, NumberOfHits, IsEmptyTag, true, 1);
				else if (object1 != null)
				{
					TablePrefix.CreateAction(4);
					TablePrefix.GenerateCall(checked((ushort)NumberOfHits));
					TablePrefix.CreateAction(checked((byte)HasScopes));
					TablePrefix.GenerateCall(IsEmptyTag.DeleteLayer(Easting));
					Int64JsonToken.GetFileNameFor(TablePrefix, NumberOfHits, Convert.ToString(object1, CultureInfo.InvariantCulture), IsEmptyTag);
				}
			}
			else
			{
				TablePrefix.CreateAction(6);
				TablePrefix.GenerateCall(checked((ushort)NumberOfHits));
				TablePrefix.CreateAction(checked((byte)HasScopes));
				TablePrefix.GenerateCall(IsEmptyTag.DeleteLayer(Easting));
				TablePrefix.TestAllCount(this.ToBsonValue(), 0, 8);
				// Only the option bit with value 1 is written here.
				TablePrefix.CreateAction(checked((byte)(this.SqlQuery & 1)));
				int size = message.SerializedType;
				TablePrefix.GenerateCall(checked((ushort)size));
				buffer = new byte[size];
				message.IsInReplace2(buffer, 0);
				TablePrefix.TestAllCount(buffer, 0, size);
				if (this.EventParsing) this.PrivateSetter.GetPattern(TablePrefix);
			}
		}

		internal override int EmitContainer()
		{
			// Adds a fixed 16 bytes and the token byte count to the base size.
			return checked(base.EmitContainer() + 16 + TypeSpecTable.EmitExposers(TextboxResult, VenuesResponse.LpRebootMsg));
		}

		/// <summary>
		/// Mirrors Download: the four zero bytes plus each optional part that Download writes.
		/// </summary>
		internal override int SimplePInvoke()
		{
			int size = checked(EmitContainer() + 4);
			if (this.MovedItems != null) size = checked(size + this.MovedItems.SimplePInvoke());
			if (this.PendingInvite != null) size = checked(size + this.PendingInvite.SimplePInvoke());
			if (this.EventParsing) size = checked(size + this.PrivateSetter.IsStarted);
			return size;
		}

		/// <summary>
		/// An array result keeps only its top-left item, and an empty array yields ErrNA; other
		/// results pass through unchanged.
		/// </summary>
		private static object ListContainers([FlexCel.Core.Alias("TFormulaValue")] object Version1)
		{
			object[,] array = Version1 as object[,];
			if (array != null)
			{
				if (array.GetLength(0) > 0 && array.GetLength(1) > 0) return array[0, 0];
				return FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
			}
			return Version1;
		}
		internal bool DocComment { get { return TextboxResult.ReadAttribulte(); } }
		/// <summary>
		/// True when a finished token list begins with a SearchBox token.
		/// </summary>
		internal bool Notnull
		{
			get
			{
				if (this.TextboxResult.LastFinished != Stage.Finished) return false;
				this.TextboxResult.TestPassword();
				return this.TextboxResult.XmlInputIs() as FlexCel.Core.SearchBox != null;
			}
		}

		/// <summary>
		/// Finds the array part this cell belongs to through its anchor token and returns that
		/// part's height and width. It fails on an unfinished list, a non-JArray first token, or a
		/// missing lookup entry.
		/// </summary>
		private bool ImplicitGrant(NLogApiMerger SequenceID, out Shorthand SpaceAsPlus, out int DataSize, out int OptionalInt, out int TypeKeyword, out int ZipCode)
		{
			DataSize = OptionalInt = TypeKeyword = ZipCode = 0;
			SpaceAsPlus = null;
			if (this.TextboxResult.LastFinished != Stage.Finished) return false;
			this.TextboxResult.TestPassword();
			FlexCel.Core.JArray array = this.TextboxResult.XmlInputIs() as FlexCel.Core.JArray;
			if (array == null) return false;
			DataSize = array.FJobStore;
			OptionalInt = array.Invalid;
			if (!SequenceID.ArrayShort(DataSize, OptionalInt, out SpaceAsPlus) || SpaceAsPlus == null) return false;
			TypeKeyword = SpaceAsPlus.ParentControl;
			ZipCode = SpaceAsPlus.AccelGroup;
			return true;
		}

		/// <summary>
		/// Finds the table this cell belongs to. Example: PROTOCOL 2 and NoneBlobType 4 give 3
		/// rows; LineInput 1 and AppId 1 give 1 column.
		/// </summary>
		private bool IsStaticResult(NLogApiMerger Repeatcount, out MatcherHelpers ThreadPoolSize, out int IsConstrained, out int Sensitive, out int WeeklyToken, out int NuSpec)
		{
			IsConstrained = Sensitive = WeeklyToken = NuSpec = 0;
			ThreadPoolSize = null;
			if (this.TextboxResult.LastFinished != Stage.Finished) return false;
			this.TextboxResult.TestPassword();
			FlexCel.Core.SearchBox table = this.TextboxResult.XmlInputIs() as FlexCel.Core.SearchBox;
			if (table == null) return false;
			IsConstrained = table.SEButton;
			Sensitive = table.EndPoint;
			if (!Repeatcount.MemberLookup(IsConstrained, Sensitive, out ThreadPoolSize) || ThreadPoolSize == null) return false;
			WeeklyToken = checked(ThreadPoolSize.NoneBlobType - ThreadPoolSize.PROTOCOL + 1);
			NuSpec = checked(ThreadPoolSize.AppId - ThreadPoolSize.LineInput + 1);
			return true;
		}

		/// <summary>
		/// Picks the item for the cell's offset inside an array result. A single row or column is
		/// broadcast. Example: a 1×3 result at offset (2, 1) uses row 0 and returns item [0,1].
		/// Negative or too-large offsets give ErrNA.
		/// </summary>
		private static object HighlightUpTo([FlexCel.Core.Alias("TFormulaValue")] object[,] SkillIds, int FaultedMessage, int HasFixedSize)
		{
			if (SkillIds == null || FaultedMessage < 0 || HasFixedSize < 0) return FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
			if (SkillIds.GetLength(0) == 1) FaultedMessage = 0;
			if (SkillIds.GetLength(1) == 1) HasFixedSize = 0;
			if (FaultedMessage >= SkillIds.GetLength(0) || HasFixedSize >= SkillIds.GetLength(1)) return FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
			return SkillIds[FaultedMessage, HasFixedSize];
		}

		/// <summary>
		/// Keeps a separate value and marker record while both counts are positive, replacing it
		/// whenever any of the three numbers changes. Otherwise it removes that record.
		/// </summary>
		internal void WithInterval(int Spaces, int Restarted, int FoundRoutes)
		{
			if (Spaces <= 0 || Restarted <= 0) { this.EmptyContent = null; return; }
			if (this.EmptyContent == null || this.EmptyContent.RepoDelete != Spaces || this.EmptyContent.IndentChar != Restarted || this.EmptyContent.InputStates != FoundRoutes) this.EmptyContent = new TWriteProtRecord();
			this.EmptyContent.RepoDelete = Spaces;
			this.EmptyContent.IndentChar = Restarted;
			this.EmptyContent.InputStates = FoundRoutes;
		}

		/// <summary>
		/// The four marker helpers use EmptyContent while it exists and fall back to the packed
		/// fields otherwise.
		/// </summary>
		private bool StartNow(EncodeMethod KeepRule)
		{
			if (this.EmptyContent == null) return this.CreatedDate == KeepRule;
			return this.EmptyContent.BlockList == KeepRule;
		}
		
		private void AddTask(EncodeMethod IsReplicaSet)
		{
			if (this.EmptyContent == null) this.CreatedDate = IsReplicaSet;
			else this.EmptyContent.BlockList = IsReplicaSet;
		}
		
		private bool EnforceType(EncodeMethod RotateCW)
		{
			if (this.EmptyContent == null) return this.CamelCaseText == RotateCW;
			return this.EmptyContent.OrderedKeys == RotateCW;
		}
		
		private void SanitizeValue(EncodeMethod BestFriend)
		{
			if (this.EmptyContent == null) this.CamelCaseText = BestFriend;
			else this.EmptyContent.OrderedKeys = BestFriend;
		}

		/// <summary>
		/// Stores a result in EmptyContent when present, otherwise through CallReset with its
		/// display-precision rounding.
		/// </summary>
		internal void TestBsonNull(object RoleName, bool HttpCache, FlexCel.Core.ExcelFile OwnerName, int SensorDataType)
		{
			if (this.EmptyContent != null) this.EmptyContent.Repositories = FlexCel.Core.TExcelTypes.ConvertToAllowedObject(RoleName, HttpCache);
			else this.CallReset(RoleName, HttpCache, OwnerName, SensorDataType);
		}

		/// <summary>
		/// Like TestBsonNull but without display rounding.
		/// </summary>
		internal void Precalculate(object Goodbye, bool IsSslRequired)
		{
			if (this.EmptyContent != null) this.EmptyContent.Repositories = FlexCel.Core.TExcelTypes.ConvertToAllowedObject(Goodbye, IsSslRequired);
			else this.FindTable(Goodbye, IsSslRequired);
		}


		internal object AddComments
		{
			get
			{
				return (this.EmptyContent != null) ? EmptyContent.Repositories : this.Importable;
			}
		}

		/// <summary>
		/// Evaluates the cell once per pass marker. The high marker flags a finished pass, and the
		/// low marker flags a pass in progress, which on re-entry is a circular reference.
		/// </summary>
		internal void TestMinLocal(ObjectName CacheDirectory, FlexCel.Core.ExcelFile FromFormat, int ModuleCompiled, FlexCel.Core.CaseLabel BirthMonth, FlexCel.Core.TheConstructor QueryOperators, EncodeMethod GlobalReadLock)
		{
			// Already evaluated in this pass: the stored result stands.
			if (EnforceType(GlobalReadLock)) return;
			// When the abort flag is set, the result becomes ErrNA and the pass is marked
			// finished.
			if (BirthMonth.LockedToETag)
			{
				BirthMonth.LockedToETag = true;
				Precalculate(FlexCel.Core.TFlxFormulaErrorValue.ErrNA, false);
				SanitizeValue(GlobalReadLock);
				AddTask((EncodeMethod)(ushort)0);
				return;
			}
			// Re-entered while still evaluating. With circular references allowed, only the flag
			// is raised; otherwise the cell gets ErrRef, the reference is reported and the pass is
			// closed.
			if (StartNow(GlobalReadLock))
			{
				if (FromFormat.OptionsRecalcCircularReferences)
				{
					BirthMonth.NoEmailContent = true;
				}
				else
				{
					Precalculate(FlexCel.Core.TFlxFormulaErrorValue.ErrRef, CacheDirectory.DirectDelegate);
					FromFormat.ExampleWith(FlexCel.Core.TUnsupportedFormulaErrorType.CircularReference, null);
					SanitizeValue(GlobalReadLock);
					AddTask((EncodeMethod)(ushort)0);
					BirthMonth.NoEmailContent = FromFormat.OptionsRecalcCircularReferences || FromFormat.InMonthOnDay();
				}
				return;
			}
			AddTask(GlobalReadLock);

			// Nested evaluation can replace EmptyContent, so it is restored after each path before
			// storing the result.
			TWriteProtRecord savedContent = this.EmptyContent;
			try
			{
				Shorthand PendingInvite;
				int top; int left; int rowCount; int colCount;
				if (ImplicitGrant(CacheDirectory, out PendingInvite, out top, out left, out rowCount, out colCount))
				{
					FlexCel.Core.Purchase Inclass = new FlexCel.Core.Purchase(FromFormat, ModuleCompiled, this.TheValue, this.BlockType, rowCount, colCount, 0, 0, this.DocComment);
					object[,] results = PendingInvite.Switches(Inclass, BirthMonth, QueryOperators, GlobalReadLock);
					this.EmptyContent = savedContent;
					// The value is stored only if a nested call has not already finished this
					// pass.
					if (!EnforceType(GlobalReadLock)) TestBsonNull(HighlightUpTo(results, checked(this.TheValue - top), checked(this.BlockType - left)), CacheDirectory.DirectDelegate, FromFormat, ModuleCompiled);
				}
				else
				{
					FlexCel.Core.Purchase Inclass2 = new FlexCel.Core.Purchase(FromFormat, ModuleCompiled, this.TheValue, this.BlockType, 0, colCount, 0, 0, this.DocComment);
					object value = this.TextboxResult.VerifyToken(Inclass2, FlexCel.Core.DarkenBlendOp.ParamDef, BirthMonth, QueryOperators);
					this.EmptyContent = savedContent;
					if (!EnforceType(GlobalReadLock)) this.TestBsonNull(ListContainers(value), CacheDirectory.DirectDelegate, FromFormat, ModuleCompiled);
				}
			}
			catch (FlexCel.Core.FlexCelException)
			{
				this.EmptyContent = savedContent;
				Precalculate(FlexCel.Core.TFlxFormulaErrorValue.ErrNA, false);
			}
			catch (FormatException)
			{
				this.EmptyContent = savedContent;
				this.Precalculate(FlexCel.Core.TFlxFormulaErrorValue.ErrValue, false);
			}
			catch (ArithmeticException)
			{
				this.EmptyContent = savedContent;
				Precalculate(FlexCel.Core.TFlxFormulaErrorValue.ErrValue, false);
			}
			catch (ArgumentOutOfRangeException)
			{
				this.EmptyContent = savedContent;
				Precalculate(FlexCel.Core.TFlxFormulaErrorValue.ErrNum, false);
			}
			// An abort during evaluation overrides whatever was stored with ErrNA.
			if (BirthMonth.LockedToETag)
			{
				this.Precalculate(FlexCel.Core.TFlxFormulaErrorValue.ErrNA, false);
			}
			// Clears the in-progress marker and marks the pass finished, whichever path ran.
			this.AddTask((EncodeMethod)(ushort)0);
			this.SanitizeValue(GlobalReadLock);
			return;
		}

		public FlexCel.Core.TTokenList AnalyzeSeq(FlexCel.Core.ExcelFile SecondId, NLogApiMerger IsSpecialCss, Func<int, int, FlexCel.Core.CodeMappings> IsMain)
		{
			// The span is passed as a callback, so NonJson runs only if MapCreator asks for it.
			return FlexCel.Core.StackPopper.MapCreator(SecondId, this.TextboxResult, false, IsMain, () => this.NonJson(IsSpecialCss));
		}

		internal void FindParents(ActionEndpoint IsLaunchingNew)
		{
			TypeSpecTable.EnumConstant(this.TextboxResult, IsLaunchingNew);
			if (this.PendingInvite != null) TypeSpecTable.EnumConstant(PendingInvite.Variant11, IsLaunchingNew);
		}

		/// <summary>
		/// Writes the cell's XML attributes and formula text, then the value. Cells that are part
		/// of a table or array but not its holder write no formula.
		/// </summary>
		internal override void FindMin(StatController GuidProperty, int UrlData, ObjectName WithException, TimeExtensions SelectedFolder)
		{
			string cellType = this.Route2(SelectedFolder.OriginalStart);
			if (cellType != null) GuidProperty.AsyncGet("t", cellType);
			if (!this.DocComment || this.PendingInvite != null)
			{
				if (!this.Notnull || this.MovedItems != null)
				{
					GuidProperty.ResetColor("f", false);
					string text;
					if (PendingInvite != null)
					{
						GuidProperty.AsyncGet("t", "array");
						// The array range starts at this cell's row UrlData and column.
						TestIntValues(GuidProperty, UrlData, this.BlockType, PendingInvite.ParentControl, PendingInvite.AccelGroup);
						GuidProperty.RemoveNodes("aca", (PendingInvite.AutoSort & 1) != 0, false);
						text = EnumType.HandleResize(PendingInvite.Variant11, UrlData, this.BlockType, WithException, WithException.EventSourcing, FlexCel.Core.FlxConsts.Max_FormulaStringConstant, true, false, WithException.PropertyMaps, false, FlexCel.Core.LateBoundCtor.DatabaseName);
					}
					else if (MovedItems != null)
					{
						GuidProperty.AsyncGet("t", "dataTable");
						checked { TestIntValues(GuidProperty, MovedItems.PROTOCOL, MovedItems.LineInput, MovedItems.NoneBlobType - MovedItems.PROTOCOL + 1, MovedItems.AppId - MovedItems.LineInput + 1); }
						text = null;
						this.TestMapUInt64(GuidProperty);
					}
					else text = EnumType.HandleResize(TextboxResult, UrlData, BlockType, WithException, WithException.EventSourcing, FlexCel.Core.FlxConsts.Max_FormulaStringConstant, true, false, WithException.PropertyMaps, false, FlexCel.Core.LateBoundCtor.DatabaseName);
					// The bit with value 1 is written as "ca", and the OAuthAuthText bit as "bx".
					GuidProperty.RemoveNodes("ca", (this.SqlQuery & 1) != 0, false);
					GuidProperty.RemoveNodes("bx", this.OAuthAuthText, false);
					if (text != null) GuidProperty.PopulateForm(text);
					GuidProperty.CreateJson();
				}
			}
			this.ReadCustomMods(GuidProperty, SelectedFolder);
		}
		/// <summary>
		/// Writes the table's flags, and its input cell references when the matching flags and
		/// non-negative coordinates allow.
		/// </summary>
		private void TestMapUInt64(StatController ImplClassName)
		{
			ImplClassName.RemoveNodes("dtr", MovedItems.AdminDistrict2, false);
			ImplClassName.RemoveNodes("dt2D", MovedItems.IsDisplayClass, false);
			ImplClassName.RemoveNodes("del1", MovedItems.OpenIdChannel, false);
			ImplClassName.RemoveNodes("del2", MovedItems.CommitStampEnd, false);
			if (!MovedItems.OpenIdChannel && MovedItems.PftPositive >= 0 && MovedItems.DoFlowAnalysis >= 0)
			{
				// Coordinates are zero-based, so one is added before forming the address.
				FlexCel.Core.TCellAddress Width = checked(new FlexCel.Core.TCellAddress(MovedItems.PftPositive + 1, MovedItems.DoFlowAnalysis + 1));
				ImplClassName.AsyncGet("r1", Width.CellRef);
			}
			if (MovedItems.IsDisplayClass && !MovedItems.CommitStampEnd && MovedItems.DataRecord >= 0 && MovedItems.Yellow >= 0)
			{
				FlexCel.Core.TCellAddress Width2 = checked(new FlexCel.Core.TCellAddress(MovedItems.DataRecord + 1, MovedItems.Yellow + 1));
				ImplClassName.AsyncGet("r2", Width2.CellRef);
			}
		}

		/// <summary>
		/// Writes the cached result as "v". Numbers and dates become ISO 8601 text when
		/// OriginalStart is set, and serial numbers otherwise.
		/// </summary>
		private void ReadCustomMods(StatController BigNumber, TimeExtensions WriteSymbols)
		{
			switch (FlexCel.Core.TExcelTypes.ObjectToCellType(this.Importable))
			{
				default:
					return;
				case FlexCel.Core.TCellType.Number:
					if (WriteSymbols.OriginalStart)
					{
						BigNumber.GetTextLine("v", FlexCel.Core.FlxDateTime.ToISO8601Local(Convert.ToDouble(this.Importable, CultureInfo.InvariantCulture), WriteSymbols.Intrusive));
						return;
					}
					BigNumber.VerifyFileHash("v", Convert.ToDouble(this.Importable, CultureInfo.InvariantCulture));
					return;
				case FlexCel.Core.TCellType.DateTime:
					if (WriteSymbols.OriginalStart)
					{
						BigNumber.GetTextLine("v", FlexCel.Core.FlxDateTime.ToISO8601Local(FlexCel.Core.FlxDateTime.ToOADate(Convert.ToDateTime(this.Importable, CultureInfo.InvariantCulture), WriteSymbols.Intrusive), WriteSymbols.Intrusive));
						return;
					}
					BigNumber.VerifyFileHash("v", FlexCel.Core.FlxDateTime.ToOADate(Convert.ToDateTime(this.Importable, CultureInfo.InvariantCulture), WriteSymbols.Intrusive));
					return;
				case FlexCel.Core.TCellType.String:
					BigNumber.GetTextLine("v", Convert.ToString(this.Importable, CultureInfo.InvariantCulture));
					return;
				case FlexCel.Core.TCellType.Bool:
					BigNumber.SetMetadata("v", Convert.ToBoolean(this.Importable, CultureInfo.InvariantCulture));
					return;
				case FlexCel.Core.TCellType.Error:
					{
            FlexCel.Core.TFlxFormulaErrorValue id;
            id = (FlexCel.Core.TFlxFormulaErrorValue)this.Importable;
            // Error codes numbered 48 or above are written as #VALUE!.
            if ((int)id >= 48) id = FlexCel.Core.TFlxFormulaErrorValue.ErrValue;
						BigNumber.GetTextLine("v", FlexCel.Core.TFormulaMessages.ErrString(id));
						return;
					}
			}
		}

		private static void TestIntValues(StatController Inches, int ResponseStatus, int Symmetry, int Favorited, int LogOnProvider)
		{
			// Example: start (0, 0) with 2 rows and 3 columns gives A1 and C2, joined by the range
			// separator. A 1×1 size writes the single address.
			FlexCel.Core.TCellAddress BeginRange = checked(new FlexCel.Core.TCellAddress(ResponseStatus + 1, Symmetry + 1));
			FlexCel.Core.TCellAddress EndRange = checked(new FlexCel.Core.TCellAddress(ResponseStatus + Favorited, Symmetry + LogOnProvider));
			if (BeginRange.CellRef == EndRange.CellRef) Inches.AsyncGet("ref", BeginRange.CellRef);
			else Inches.AsyncGet("ref", BeginRange.CellRef + FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmRangeSep) + EndRange.CellRef);
		}

		/// <summary>
		/// Picks the XML type code for the cached result. Numbers and dates get "d" only in date
		/// mode, and empty values get none.
		/// </summary>
		private string Route2(bool ResponseNonce)
		{
			switch (FlexCel.Core.TExcelTypes.ObjectToCellType(this.Importable))
			{
				case FlexCel.Core.TCellType.DateTime:
				case FlexCel.Core.TCellType.Number:
					if (ResponseNonce) return "d";
					return null;
				case FlexCel.Core.TCellType.String:
					return "str";
				case FlexCel.Core.TCellType.Bool:
					return "b";
				case FlexCel.Core.TCellType.Error:
					return "e";
				case FlexCel.Core.TCellType.Empty:
					return null;
				case FlexCel.Core.TCellType.Formula:
					// A formula as a cached result is an internal error.
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal, new object[0]);
					break;
			}
			return null;
		}

	}
}
