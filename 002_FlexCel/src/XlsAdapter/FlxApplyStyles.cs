/*
 * Keeps the cell anchor of a sheet object in step with the sheet: two corner cells, each with a
 * sub-cell offset, plus a flags value whose low two bits pick how the anchor follows row and
 * column changes. Anchors come in through FirstCall or Process1 and go out through ParentChain, or
 * are packed to and read from an 18-byte record by TestUnixEpoch and KeyDown. NewSet stores the
 * object's measured position in LastStartPath. EmptyIf later rebuilds the cell coordinates from it
 * after sizes change, with DropAllIndexes and TestWhereBIsB turning a measured offset back into a
 * cell and sub-cell value. When Modify is set the values are raw coordinates and most
 * repositioning is skipped, while EventC registers itself as the single instance in
 * DebuggerError.FHotPatch and hands out even ids.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;



namespace FlexCel.XlsAdapter
{
	#region Internal Classes
	/// <summary>
	/// Observable and GeneratorLock are inherited and hold the first row and column; the fields
	/// below hold the rest of the anchor, as Process1 and ParentChain map them.
	/// </summary>
	internal class TypeSpec: LeafVFTPath
	{
		/// <summary>
		/// Anchor flags as an int; only the low two bits are read as the anchor type, and the whole
		/// value goes to offset 0 of the record.
		/// </summary>
		private int Hidestorebrowserui;
		/// <summary>
		/// Per Process1: Incoming is Row2, TheWriter is Col2, RespondsToAll is Dy1,
		/// refocusingWithKeyboard is Dy2, Initialize is Dx1 and EndOfLife is Dx2.
		/// </summary>
		private int Incoming;
		private int TheWriter;
		private int RespondsToAll;
		private int refocusingWithKeyboard;
		private int Initialize;
		private int EndOfLife;
		/// <summary>
		/// Taken from ChartCoords; most methods return early on it, and KeyDown sign-extends the
		/// cell values when it is set.
		/// </summary>
		private bool Modify;
		/// <summary>
		/// When set, Replace5 and ProcessCore return false.
		/// </summary>
		internal bool ReadSide;
		/// <summary>
		/// Copied to and from TClientAnchor.TestDupEmail; stays BarCommand.ThisProxy unless
		/// FirstCall sets it.
		/// </summary>
		private BarCommand WillSelect;

		/// <summary>
		/// Measured position from NewSet; null until NewSet runs in one of the two non-resizing
		/// modes, and while null EmptyIf does nothing.
		/// </summary>
		private SepiaEffect LastStartPath;

		internal TypeSpec(Input3 PressAnyKey, MemberGetter ShowTitleBar, SetUpFixture Nonces, QueryCriteria SourcePath, bool CredentialData): base(PressAnyKey, ShowTitleBar, Nonces, SourcePath)
		{
			WillSelect = BarCommand.ThisProxy;
			Modify = CredentialData;
		}

		/// <summary>
		/// Process1 gets a null sheet here, so it records nothing; the measurement is taken
		/// afterwards by NewSet, only when SiteBase is true and PackageId is non-null.
		/// </summary>
		internal static TypeSpec FirstCall(TClientAnchor KindName, Input3 Object1, MemberGetter CustomErrors, SetUpFixture ProductName, QueryCriteria ForceLogLevel, ParameterUtils PackageId, bool SiteBase, bool ClientName)
		{
			TypeSpec Result = new TypeSpec(Object1, CustomErrors, ProductName, ForceLogLevel, ClientName);
			Result.Process1(KindName, null);
			Result.WillSelect = KindName.TestDupEmail;
			Result.TextSource = Result.InlineVar;
			if (SiteBase) Result.NewSet(PackageId);
			return Result;
		}
		#region ITObjectAdapter


		protected override BsonTrieNode SubscribeToAll(int UseConfigLocal, int ChildProperty, SetUpFixture MsgTypeId, MemberGetter Evaluated, FileInfoHelper BagType)
		{
			TypeSpec Result = (TypeSpec)base.SubscribeToAll(UseConfigLocal, ChildProperty, MsgTypeId, Evaluated, BagType);

			// ReadBson runs first, then the FeedPage held in NotImplemented is pointed back to
			// this new TypeSpec.
			Result.ReadBson();
			((FeedPage)Result.NotImplemented).GenericTypes = Result;

			// Chart coordinates are not shifted; otherwise both corners move by UseConfigLocal
			// rows and ChildProperty columns.
			if (!Modify)
			{
				Result.Observable = Result.Observable + UseConfigLocal;
				Result.GeneratorLock = Result.GeneratorLock + ChildProperty;
				Result.Incoming = Result.Incoming + UseConfigLocal;
				Result.TheWriter = Result.TheWriter + ChildProperty;
			}

			// The new object gets the result of WrapComment rather than this object's
			// LastStartPath reference.
			if (LastStartPath != null)
			{
				Result.LastStartPath = (SepiaEffect) LastStartPath.WrapComment();
			}

			// Rebuilds the cells from the stored measurement through EmptyIf, which does nothing
			// for MoveAndResize or when LastStartPath is null.
			if (!ForApplication())
			{
				Result.EmptyIf(BagType.STATIC);
			}

			return Result;
		}

		/// <summary>
		/// True only when CanvasSize is a FeedPage whose IsCrossDomain.SetToZero().NotBetween
		/// equals TObjectType.Comment; repositioning steps elsewhere skip such objects.
		/// </summary>
		public override bool ForApplication()
		{
			FeedPage Sheet = CanvasSize as FeedPage;
			return (Sheet != null) && Sheet.IsCrossDomain.SetToZero().NotBetween == TObjectType.Comment;
		}
		#endregion

		/// <summary>
		/// Writes the flags at offset 0, then Col1, Dx1, Row1, Dy1, Col2, Dx2, Row2, Dy2 in
		/// two-byte slots at 2 to 16, the layout KeyDown reads back. Values are copied to locals
		/// first, so clamping never changes the fields.
		/// </summary>
		internal override byte[] TestUnixEpoch(ParameterUtils RetentionDays)
		{
			byte[] Result = new byte[18];

			OpenInput.NewOid(Result, 0, Hidestorebrowserui);

			int Row1_L = Observable;
			int Row2_L = Incoming;
			int Col1_L = GeneratorLock;
			int Col2_L = TheWriter;
			int Dx1_L = Initialize;
			int Dx2_L = EndOfLife;
			int Dy1_L = RespondsToAll;
			int Dy2_L = refocusingWithKeyboard;
			
			// Chart coordinates pass through JsonMessage.Filtered in row/Dy and column/Dx pairs.
			if (Modify)
			{
				JsonMessage.Filtered(ref Row1_L, ref Dy1_L);
				JsonMessage.Filtered(ref Col1_L, ref Dx1_L);
				JsonMessage.Filtered(ref Row2_L, ref Dy2_L);
				JsonMessage.Filtered(ref Col2_L, ref Dx2_L);
			}
			else
			{
				JsonMessage.TestPullTwice(Row1_L);
				int CellSize = Col1_L;
				// A first column of 256 is checked as 255, but the local written to the record
				// keeps 256 unless ClearLog changes it.
				if (CellSize == 256) CellSize--;
				JsonMessage.IsStaticClass(CellSize);
				// Must run before Row2_L and Col2_L reach TestPullTwice and IsStaticClass, since
				// it may lower them to 65535 and 255.
				ClearLog(RetentionDays, ref Row1_L, ref Row2_L, ref Col1_L, ref Col2_L, ref Dx1_L, ref Dy1_L, ref Dx2_L, ref Dy2_L);
				JsonMessage.TestPullTwice(Row2_L);
				JsonMessage.IsStaticClass(Col2_L);

			}
			
			OpenInput.NewOid(Result, 2, Col1_L);
			OpenInput.NewOid(Result, 4, Dx1_L);
			OpenInput.NewOid(Result, 6, Row1_L);
			OpenInput.NewOid(Result, 8, Dy1_L);
			OpenInput.NewOid(Result, 10, Col2_L);
			OpenInput.NewOid(Result, 12, Dx2_L);
			OpenInput.NewOid(Result, 14, Row2_L);
			OpenInput.NewOid(Result, 16, Dy2_L);
		
			return Result;

		}

		/// <summary>
		/// Pins an anchor that ends past row 65535 or column 255 to that limit, with Dy2 255 or Dx2
		/// 1024. With a ParameterUtils it also moves the start back so the measured size is kept: w
		/// is the start offset inside Row1 and q the end offset measured from Row1, so w - q is
		/// minus the height. TestWhereBIsB then walks upward from row 65536 by that amount to give
		/// the new Row1 and Dy1.
		/// </summary>
		private void ClearLog(ParameterUtils HasBeenSeeked, ref int NamespaceUri, ref int PoolSize, ref int HasFile, ref int DeviceId, ref int MaxBatchSize, ref int CommitSequence, ref int PreviousTool, ref int RestCMD)
		{

			if (PoolSize > 65535)
			{
				if (HasBeenSeeked != null)
				{
					long w = 0; long q = 0;
					CreateConsumer(HasBeenSeeked, Observable, Observable, RespondsToAll, out w);
					CreateConsumer(HasBeenSeeked, Observable, Incoming, refocusingWithKeyboard, out q);
					long Ignored;
					TestWhereBIsB(HasBeenSeeked, 65536, false, w - q, out NamespaceUri, out CommitSequence, out Ignored);
				}
				PoolSize = 65535;
				RestCMD = 255;
			}

			// Same for columns: DropAllIndexes walks left from column 256 by the measured width to
			// give the new Col1 and Dx1.
			if (DeviceId > 255)
			{

				if (HasBeenSeeked != null)
				{
					long w = 0; long q = 0;
					OnSelectAll(HasBeenSeeked, GeneratorLock, GeneratorLock, Initialize, out w);
					OnSelectAll(HasBeenSeeked, GeneratorLock, TheWriter, EndOfLife, out q);
					long Ignored;
					DropAllIndexes(HasBeenSeeked, 256, false, w - q, out HasFile, out MaxBatchSize, out Ignored);
				}

				DeviceId = 255;
				PreviousTool = 1024;
			}
		}

		/// <summary>
		/// Low two bits of the flags: 0 and 1 give MoveAndResize, 2 gives MoveAndDontResize and 3
		/// gives DontMoveAndDontResize.
		/// </summary>
		private TFlxAnchorType ListItemText
		{
			get
			{
				switch (Hidestorebrowserui & 3)
				{
					case 0:
					case 1:
						return TFlxAnchorType.MoveAndResize;
					case 2:
						return TFlxAnchorType.MoveAndDontResize;	
					default:
						return TFlxAnchorType.DontMoveAndDontResize;
				}
			}
		}

		/// <summary>
		/// Distance from the start of column ExitFlag to column TargetFolder, counting each
		/// HasAlias width times 1024, plus the target column's width times MatchCase; going left
		/// subtracts. Example: widths 10, 20, 30 for columns 0 to 2, from 0 to 2 with MatchCase
		/// 512: 10240 + 20480 + 15360 = 46080.
		/// </summary>
		private void OnSelectAll(ParameterUtils ResponseType, int ExitFlag, int TargetFolder, int MatchCase, out long Provenance)
		{
			Provenance = 0;
			for (int i = ExitFlag; i < TargetFolder; i++) Provenance += ResponseType.HasAlias(i, true) * 1024;
			for (int i = ExitFlag; i > TargetFolder; i--) Provenance -= ResponseType.HasAlias(i - 1, true) * 1024;
			Provenance += ResponseType.HasAlias(TargetFolder, true) * MatchCase;
		}


		/// <summary>
		/// Vertical counterpart: ConvertImport's span from row SeatInfoId to row ByteCount, plus
		/// the end row's GetHotkey height times Sessions.
		/// </summary>
		private void CreateConsumer(ParameterUtils MethodGroup, int SeatInfoId, int ByteCount, int Sessions, out long BoolNull)
		{
			BoolNull = MethodGroup.ConvertImport(SeatInfoId, ByteCount);
			BoolNull += MethodGroup.GetHotkey(ByteCount, true) * Sessions;
		}

		/// <summary>
		/// Inverse of OnSelectAll: finds the column and Dx lying RangeValidator units from the
		/// start of column WithHeader. With AllRules the column stays WithHeader and only Dx is
		/// computed. A negative offset walks left and a positive one walks right. DaysExcluded
		/// returns where the found column starts, and Dx is the remainder divided by that width,
		/// rounded and clamped to 0..1024, or 0 for a zero width.
		/// </summary>
		private void DropAllIndexes(ParameterUtils BufferedOutput, int WithHeader, bool AllRules, long RangeValidator, out int RawContent, out int OtherIds, out long DaysExcluded)
		{
			int Col2 = WithHeader;
			long AllButStartCol = 0;
			long AllButStartCol2 = 0;
			if (AllRules)
			{
				RawContent = WithHeader;
			}
			else
			{
				if (RangeValidator < 0)
				{
					while (Col2 > 0)
					{
						if (AllButStartCol <= RangeValidator) break;
						AllButStartCol -= BufferedOutput.HasAlias(Col2 - 1, true) * 1024;
						AllButStartCol2 = AllButStartCol;
						Col2--;
					}
					RawContent = Col2;
				}
				else
				{
					// Example: widths of 10 from column 0 with offset 25600: sums 0, 10240 and
					// 20480 stay at or below it and 30720 passes it, so the column is 2, its start
					// is 20480, and Dx = (25600 - 20480) / 10 = 512.
					while (Col2 <= FlxConsts.Max_Columns)
					{
						if (AllButStartCol > RangeValidator) break;
						AllButStartCol2 = AllButStartCol;
						AllButStartCol += BufferedOutput.HasAlias(Col2, true) * 1024;
						Col2++;
					}
					RawContent = Col2 - 1;
				}
			}
				
			DaysExcluded = AllButStartCol2;
			// A negative column collapses to column 0 with Dx 0.
			if (RawContent < 0)
			{
				RawContent = 0;
				OtherIds = 0;
			}
			else
			{
				double WindowWidth = BufferedOutput.HasAlias(RawContent, true);

				if (BufferedOutput.HasAlias(RawContent, true) > 0)
				{
					OtherIds = (int)Math.Round(((double)(RangeValidator - AllButStartCol2)) / WindowWidth);
				}
				else
				{
					OtherIds = 0;
				}

				if (OtherIds > 1024) OtherIds = 1024;
				if (OtherIds < 0) OtherIds = 0;
			}
		}

		/// <summary>
		/// Row counterpart of DropAllIndexes: it uses GetHotkey heights scaled by 255, stops at
		/// FlxConsts.Max_Rows and clamps Dy to 0..255.
		/// </summary>
		private void TestWhereBIsB(ParameterUtils IsUnreadOnly, int MemberCache, bool DataSubtypeId, long RequestedScope, out int ObjectsToParse, out int CallbackUri, out long MyCollection)
		{
			int Row2 = MemberCache;
			long AllButStartRow = 0;
			long AllButStartRow2 = 0;
			if (DataSubtypeId)
			{
				ObjectsToParse = MemberCache;
			}
			else
			{
				if (RequestedScope < 0)
				{
					while (Row2 > 0)
					{
						if (AllButStartRow <= RequestedScope) break;
						AllButStartRow -= IsUnreadOnly.GetHotkey(Row2 - 1, true) * 255;
						AllButStartRow2 = AllButStartRow;
						Row2--;
					}
					ObjectsToParse = Row2;
				}
				else
				{
					while (Row2 <= FlxConsts.Max_Rows)
					{
						if (AllButStartRow > RequestedScope) break;
						AllButStartRow2 = AllButStartRow;
						AllButStartRow += IsUnreadOnly.GetHotkey(Row2, true) * 255;
						Row2++;
					}
					ObjectsToParse = Row2 - 1;
				}
			}
				
			MyCollection = AllButStartRow2;
			if (ObjectsToParse < 0)
			{
				ObjectsToParse = 0;
				CallbackUri = 0;
			}
			else
			{
				double LegendHeight = IsUnreadOnly.GetHotkey(ObjectsToParse, true);
				if (IsUnreadOnly.GetHotkey(ObjectsToParse, true) > 0)
				{
					CallbackUri = (int)Math.Round(((double)(RequestedScope - AllButStartRow2)) / LegendHeight);
				}
				else
				{
					CallbackUri = 0;
				}

				if (CallbackUri > 255) CallbackUri = 255;
				if (CallbackUri < 0) CallbackUri = 0;
			}
		}

		/// <summary>
		/// Records the measured position in LastStartPath so EmptyIf can restore it later;
		/// MoveAndResize objects record nothing.
		/// </summary>
		internal override void NewSet(ParameterUtils IntegralSets)
		{
			if (Modify) return; //Charts.

			if (IntegralSets == null) return;

			base.NewSet(IntegralSets);

			switch (ListItemText)
			{
				// Stores the start as an offset inside Col1 and Row1 and the end as a distance
				// from the start of Col1 and Row1, which keeps the size and the in-cell start.
				case TFlxAnchorType.MoveAndDontResize: 
					long Col1 = 0;
					long Col2 = 0;
					long Dx1 = 0;
					long Dx2 = 0;
					OnSelectAll(IntegralSets, GeneratorLock, GeneratorLock, Initialize, out Col1);
					CreateConsumer(IntegralSets, Observable, Observable, RespondsToAll, out Dx1);
					OnSelectAll(IntegralSets, GeneratorLock, TheWriter, EndOfLife, out Col2);
					CreateConsumer(IntegralSets, Observable, Incoming, refocusingWithKeyboard, out Dx2);
					LastStartPath = new SepiaEffect(ListItemText, Col1, Dx1, Col2, Dx2);
					break;
				
				// Stores positions from the sheet origin: aCol1 is the start from column 0, and
				// adding aCol1 - bCol1 (where column Col1 starts) turns the end into an origin
				// distance. Example: aCol1 5000 with bCol1 1000 puts Col1 at 4000, so an end 3000
				// past it lands at 7000.
				case TFlxAnchorType.DontMoveAndDontResize: 
					long aCol1 = 0;
					long aCol2 = 0;
					long aDx1 = 0;
					long aDx2 = 0;
					OnSelectAll(IntegralSets, 0, GeneratorLock, Initialize, out aCol1); 
					CreateConsumer(IntegralSets, 0, Observable, RespondsToAll, out aDx1);

					long bCol1;
					OnSelectAll(IntegralSets, GeneratorLock, GeneratorLock, Initialize, out bCol1);
					long bDx1;
					CreateConsumer(IntegralSets, Observable, Observable, RespondsToAll, out bDx1);

					OnSelectAll(IntegralSets, GeneratorLock, TheWriter, EndOfLife, out aCol2);
					aCol2 += aCol1 - bCol1;
					CreateConsumer(IntegralSets, Observable, Incoming, refocusingWithKeyboard, out aDx2);
					aDx2 += aDx1 - bDx1;

					LastStartPath = new SepiaEffect(ListItemText, aCol1, aDx1, aCol2, aDx2);
					break;
				
				case TFlxAnchorType.MoveAndResize:
				default: 
					break;
			}
		}

		/// <summary>
		/// Rebuilds the cell coordinates from LastStartPath after widths or heights may have
		/// changed, so NewSet must have run first.
		/// </summary>
		internal override void EmptyIf(ParameterUtils MeetingInfo)
		{
			if (Modify) return; //Charts.
			if (MeetingInfo == null) return;
			if (LastStartPath == null) return;

			switch (ListItemText)
			{
				case TFlxAnchorType.MoveAndDontResize: 
					int newRow1;
					int newCol1;
					int newRow2;
					int newCol2;
					long px;

					// Width and height of the object as measured when it was recorded.
					long WidthDiff = LastStartPath.Artist - LastStartPath.TokenResponse;
					long HeightDiff = LastStartPath.ColorReference - LastStartPath.TiltFactor;

					// Col1 stays put, and its Dx1 is recomputed from the stored in-cell offset,
					// but only when the column width is non-zero.
					if (MeetingInfo.HasAlias(GeneratorLock, true) != 0)
					{
						DropAllIndexes(MeetingInfo, GeneratorLock, true, LastStartPath.TokenResponse, out newCol1, out newCol2, out px);

						GeneratorLock = newCol1;
						Initialize = newCol2;
					}

					if (MeetingInfo.GetHotkey(Observable, true) != 0)
					{
						TestWhereBIsB(MeetingInfo, Observable, true, LastStartPath.TiltFactor, out newRow1, out newRow2, out px);
						Observable = newRow1;
						RespondsToAll = newRow2;
					}

					long OldWidth1;
					OnSelectAll(MeetingInfo, GeneratorLock, GeneratorLock, Initialize, out OldWidth1);
					long OldHeight1;
					CreateConsumer(MeetingInfo, Observable, Observable, RespondsToAll, out OldHeight1);

					// The end is placed the stored width past the new start, walking from Col1, so
					// the size holds even if the start cell changed size.
					DropAllIndexes(MeetingInfo, GeneratorLock, false, WidthDiff + OldWidth1, out newCol1, out newCol2, out px);
					TheWriter = newCol1;
					EndOfLife = newCol2;

					TestWhereBIsB(MeetingInfo, Observable, false, HeightDiff + OldHeight1, out newRow1, out newRow2, out px);
					Incoming = newRow1;
					refocusingWithKeyboard = newRow2;

					// Records the result again so a later EmptyIf starts from the new cells.
					NewSet(MeetingInfo);
					break;
				
				case TFlxAnchorType.DontMoveAndDontResize: 
					int newCol1p;
					int newCol2p;
					int newRow1p;
					int newRow2p;
					long pPx;
					
					// The start is found from column 0; pPx is where the found column starts, so
					// Artist - pPx is the end's distance from that column.
					DropAllIndexes(MeetingInfo, 0, false, LastStartPath.TokenResponse, out newCol1p, out newCol2p, out pPx);

					GeneratorLock = newCol1p;
					Initialize = newCol2p;

					DropAllIndexes(MeetingInfo, newCol1p, false, LastStartPath.Artist - pPx, out newCol1p, out newCol2p, out pPx);

					TheWriter = newCol1p;
					EndOfLife = newCol2p;

					TestWhereBIsB(MeetingInfo, 0, false, LastStartPath.TiltFactor, out newRow1p, out newRow2p, out pPx);
					Observable = newRow1p;
					RespondsToAll = newRow2p;

					TestWhereBIsB(MeetingInfo, newRow1p, false, LastStartPath.ColorReference - pPx, out newRow1p, out newRow2p, out pPx);
					Incoming = newRow1p;
					refocusingWithKeyboard = newRow2p;


					break;
				default: 
					break;
			}

		}

		/// <summary>
		/// Measures both corners from column IndentLengths + 1 and row Battery, and CaretOpacity1
		/// with the same origin turns the result back into cells. Chart coordinates return the raw
		/// Col1, Row1, Col2 and Row2.
		/// </summary>
		internal SepiaEffect HandleCreated(ParameterUtils AsBsonValue, int Battery, int IndentLengths)
		{
			if (Modify) return new SepiaEffect(ListItemText, GeneratorLock, Observable, TheWriter, Incoming); 
			long Col1 = 0;
			long Col2 = 0;
			long Dx1 = 0;
			long Dx2 = 0;
			OnSelectAll(AsBsonValue, IndentLengths + 1, GeneratorLock, Initialize, out Col1);
			CreateConsumer(AsBsonValue, Battery, Observable, RespondsToAll, out Dx1);
			OnSelectAll(AsBsonValue, IndentLengths + 1, TheWriter, EndOfLife, out Col2);
			CreateConsumer(AsBsonValue, Battery, Incoming, refocusingWithKeyboard, out Dx2);
			return new SepiaEffect(ListItemText, Col1, Dx1, Col2, Dx2);
		}

		/// <summary>
		/// Each corner is found on its own from the origin, so the first corner's result does not
		/// feed the second.
		/// </summary>
		internal void CaretOpacity1(SepiaEffect NewToken, ParameterUtils DefaultClosed, int DataTypeValue, int IsExpired)
		{
			if (Modify) return; //Charts.

			int newRow1, newCol1, newCol2, newRow2;
			long Ignored;

			DropAllIndexes(DefaultClosed, IsExpired + 1, false, NewToken.TokenResponse, out newCol1, out newCol2, out Ignored);

			GeneratorLock = newCol1;
			Initialize = newCol2;

			TestWhereBIsB(DefaultClosed, DataTypeValue, false, NewToken.TiltFactor, out newRow1, out newRow2, out Ignored);
			Observable = newRow1;
			RespondsToAll = newRow2;

			DropAllIndexes(DefaultClosed, IsExpired + 1, false, NewToken.Artist, out newCol1, out newCol2, out Ignored);
			TheWriter = newCol1;
			EndOfLife = newCol2;

			TestWhereBIsB(DefaultClosed, DataTypeValue, false, NewToken.ColorReference, out newRow1, out newRow2, out Ignored);
			Incoming = newRow1;
			refocusingWithKeyboard = newRow2;

		}

		
		/// <summary>
		/// Reverse of Process1; the flags value is cast straight to TFlxAnchorType, high bits
		/// included.
		/// </summary>
		internal TClientAnchor ParentChain()
		{
			return new TClientAnchor(Modify, (TFlxAnchorType)Hidestorebrowserui, Observable, RespondsToAll, GeneratorLock, Initialize, Incoming, refocusingWithKeyboard, TheWriter, EndOfLife) {TestDupEmail = WillSelect};
		}

		/// <summary>
		/// Copies every coordinate, then measures the position with NewSet when a sheet is given,
		/// unless ForApplication is true.
		/// </summary>
		internal void Process1(TClientAnchor AlsoInPath, ParameterUtils AdapterType)
		{
			Hidestorebrowserui = (int)AlsoInPath.AnchorType;
			Observable = AlsoInPath.Row1;
			RespondsToAll = AlsoInPath.Dy1;
			Incoming = AlsoInPath.Row2;
			refocusingWithKeyboard = AlsoInPath.Dy2;
			GeneratorLock = AlsoInPath.Col1;
			Initialize = AlsoInPath.Dx1;
			TheWriter = AlsoInPath.Col2;
			EndOfLife = AlsoInPath.Dx2;
		
			Modify = AlsoInPath.ChartCoords;

            if (AdapterType != null)
            {
                if (ForApplication()) return;
                NewSet(AdapterType);
            }
		}


		/// <summary>
		/// Shifts the anchor for a change to the cells in Invoked, with ExprClassName and Deletions
		/// scaling its row and column counts. Objects ending above or left of the range are
		/// untouched. Nothing after the base call runs unless LogOutput.Breakpoints equals
		/// LogOutput.BoolObj.
		/// </summary>
		internal override void RemoveHistory(TXlsCellRange Invoked, int ExprClassName, int Deletions, FileInfoHelper LogOutput, bool NextSibling)
		{
			if (Modify) return; //Charts.

			if (Incoming < Invoked.Top || TheWriter < Invoked.Left) return;

			base.RemoveHistory (Invoked, ExprClassName, Deletions, LogOutput, NextSibling);

			if (LogOutput.Breakpoints != LogOutput.BoolObj) return;

			var ClientAnchor = Hidestorebrowserui;
			// NextSibling makes the object move as a block whatever its flags say.
			if (NextSibling) ClientAnchor = (int)TFlxAnchorType.MoveAndDontResize;

			switch (ClientAnchor & 3)
			{
				// Each corner moves on its own, so the object can grow or shrink, and a corner
				// landing above Top or left of Left gets its Dy or Dx set to 0.
				case (int)TFlxAnchorType.MoveAndResize:
					if (Observable >= Invoked.Top && GeneratorLock >= Invoked.Left && GeneratorLock <= Invoked.Right)
					{
						int Row2 = Observable + ExprClassName * Invoked.RowCount;
                        Observable = OpenInput.CreateComment(Observable, Row2 - Observable, FlxConsts.Max_Rows, Invoked.Top);
						if (Row2 < Invoked.Top) RespondsToAll = 0;
					}

					if (GeneratorLock >= Invoked.Left && GeneratorLock <= Invoked.Right)
					{
						int Row2 = Incoming + ExprClassName * Invoked.RowCount;
                        Incoming = OpenInput.CreateComment(Incoming, Row2 - Incoming, FlxConsts.Max_Rows, Invoked.Top);
						if (Row2 < Invoked.Top) refocusingWithKeyboard = 0;
					}

					if (GeneratorLock >= Invoked.Left && Observable >= Invoked.Top && Observable <= Invoked.Bottom)
					{
						int Col2 = GeneratorLock + Deletions * Invoked.ColCount;
                        GeneratorLock = OpenInput.CreateComment(GeneratorLock, Col2 - GeneratorLock, FlxConsts.Max_Columns, Invoked.Left);
						if (Col2 < Invoked.Left) Initialize = 0;
					}

				    if (Observable >= Invoked.Top && Observable <= Invoked.Bottom)
					{
						int Col2 = TheWriter + Deletions * Invoked.ColCount;
                        TheWriter = OpenInput.CreateComment(TheWriter, Col2 - TheWriter, FlxConsts.Max_Columns, Invoked.Left);
						if (Col2 < Invoked.Left) EndOfLife = 0;
					}
					break;

				// Flag values 1 and 2 share this branch: the start moves by the full shift and the
				// end by the same amount measured from the new start, which keeps the size in
				// cells.
				case 1:
				case (int)TFlxAnchorType.MoveAndDontResize:
					if ((Observable >= Invoked.Top && GeneratorLock >= Invoked.Left && GeneratorLock <= Invoked.Right) || NextSibling)
					{
						int OldRow1 = Observable;

                        Observable = OpenInput.CreateComment(Observable, (ExprClassName * Invoked.RowCount), FlxConsts.Max_Rows, Invoked.Top);
                        Incoming = OpenInput.CreateComment(Incoming,
                            Observable - OldRow1, FlxConsts.Max_Rows, Observable);
					}
					

					if ((GeneratorLock >= Invoked.Left && Observable >= Invoked.Top && Observable <= Invoked.Bottom) || NextSibling)
					{
						int Col1_l = GeneratorLock;
                        GeneratorLock = OpenInput.CreateComment(GeneratorLock, (Deletions * Invoked.ColCount), FlxConsts.Max_Columns, Invoked.Left);

                        TheWriter = OpenInput.CreateComment(TheWriter,
                            GeneratorLock - Col1_l, FlxConsts.Max_Columns, GeneratorLock);
					}

					// These flags decide whether to keep the cell-based result or rebuild from the
					// stored measurement with EmptyIf; any match, or a comment object, keeps the
					// cells.
					bool RowIsEntirelyRemoved = Invoked.Left <= 0 && Invoked.Right >= FlxConsts.Max_Columns || Invoked.Top <= 0 && Invoked.Bottom >= FlxConsts.Max_Rows;

					bool AnchorIsOverOldRange = Observable >= Invoked.Top && Incoming <= Invoked.Bottom && GeneratorLock >= Invoked.Left && TheWriter <= Invoked.Right;

					bool IsBelow = Observable > Invoked.Bottom && Incoming < FlxConsts.Max_Rows;
					bool IsAfter = GeneratorLock > Invoked.Right && TheWriter < FlxConsts.Max_Columns;


					if ((RowIsEntirelyRemoved && (AnchorIsOverOldRange || IsAfter || IsBelow)) ||
						(!RowIsEntirelyRemoved && ((ExprClassName != 0 && IsAfter) || (ExprClassName == 0 && IsBelow))) ||
						ForApplication())
					{
						break;
					}
                    
                    EmptyIf(LogOutput.STATIC);
					break;
				// Objects of this type do not follow cells and are re-placed from their measured
				// position.
				case (int)TFlxAnchorType.DontMoveAndDontResize:
					if (!ForApplication()) EmptyIf(LogOutput.STATIC);
					break;
				default:
					break;
			}

		}

	/// <summary>
	/// Shifts both corners by ElseBlock rows and AllDay columns for the two moving types, through
	/// OpenInput.CreateComment with the sheet limits; other types and chart coordinates stay.
	/// </summary>
	internal void SetByStream(int ElseBlock, int AllDay, FileInfoHelper FSyncTrue)
		{
			if (Modify) return; //Charts.
			if (FSyncTrue.Breakpoints != FSyncTrue.BoolObj) return; 


			switch (ListItemText)
			{
				case TFlxAnchorType.MoveAndResize:
				case TFlxAnchorType.MoveAndDontResize:
                    Observable = OpenInput.CreateComment(Observable, ElseBlock, FlxConsts.Max_Rows, 0);
                    Incoming = OpenInput.CreateComment(Incoming, ElseBlock, FlxConsts.Max_Rows, 0);
                    GeneratorLock = OpenInput.CreateComment(GeneratorLock, AllDay, FlxConsts.Max_Columns, 0);
                    TheWriter = OpenInput.CreateComment(TheWriter, AllDay, FlxConsts.Max_Columns, 0);
					break;

				default:
					break;
			
			}

		
		}
	
	
		
		#region IComparable Members

		/// <summary>
		/// Returns -1 when the other object is not a TypeSpec, then uses the base comparison, then
		/// compares flags, Row1, Col1, Row2, Col2, Dx1, Dy1, Dx2, Dy2 and Modify in that order.
		/// </summary>
		internal override int SaveChanges(BsonTrieNode JobStoreType)
		{
			TypeSpec Obj = JobStoreType as TypeSpec;
			if (Obj == null) return -1;

			int c = base.SaveChanges(JobStoreType);
			if (c != 0) return c;
			c = Hidestorebrowserui.CompareTo(Obj.Hidestorebrowserui);
			if (c != 0) return c;
			c = Observable.CompareTo(Obj.Observable);
			if (c != 0) return c;
			c = GeneratorLock.CompareTo(Obj.GeneratorLock);
			if (c != 0) return c;
			c = Incoming.CompareTo(Obj.Incoming);
			if (c != 0) return c;
			c = TheWriter.CompareTo(Obj.TheWriter);
			if (c != 0) return c;
			c = Initialize.CompareTo(Obj.Initialize);
			if (c != 0) return c;
			c = RespondsToAll.CompareTo(Obj.RespondsToAll);
			if (c != 0) return c;
			c = EndOfLife.CompareTo(Obj.EndOfLife);
			if (c != 0) return c;
			c = refocusingWithKeyboard.CompareTo(Obj.refocusingWithKeyboard);
			if (c != 0) return c;
			c = Modify.CompareTo(Obj.Modify);
			if (c != 0) return c;
			return  0;
		}

		#endregion

		/// <summary>
		/// Reads the record at the offsets TestUnixEpoch writes, passing each value's limit and the
		/// record length to DeleteBlobImpl.
		/// </summary>
		internal override void KeyDown(byte[] DateTimeLocal)
		{
			int SignificantFlags = DateTimeLocal.Length;
			DeleteBlobImpl(ref Hidestorebrowserui, DateTimeLocal, 0, 65535, SignificantFlags); 
			DeleteBlobImpl(ref GeneratorLock, DateTimeLocal, 2, 65535, SignificantFlags);
			DeleteBlobImpl(ref Initialize, DateTimeLocal, 4, 1024, SignificantFlags);
			DeleteBlobImpl(ref Observable, DateTimeLocal, 6, 65535, SignificantFlags);
			DeleteBlobImpl(ref RespondsToAll, DateTimeLocal, 8, 255, SignificantFlags);
			DeleteBlobImpl(ref TheWriter, DateTimeLocal, 10, 65535, SignificantFlags);
			DeleteBlobImpl(ref EndOfLife, DateTimeLocal, 12, 1024, SignificantFlags);
			DeleteBlobImpl(ref Incoming, DateTimeLocal, 14, 65535, SignificantFlags);
			DeleteBlobImpl(ref refocusingWithKeyboard, DateTimeLocal, 16, 255, SignificantFlags);

			// The cast keeps the low 16 bits with sign, so a stored 65535 becomes -1.
			if (Modify)
			{
				Observable = (short)Observable;
				GeneratorLock = (short)GeneratorLock;
				Incoming = (short)Incoming;
				TheWriter = (short)TheWriter;
			}
		}

		/// <summary>
		/// ExpandedIcon tells whether the anchor lies wholly inside rows HasPublicKey..Verify and
		/// columns NotIncluded..PresetBorder. The result is that test for the moving types, and for
		/// DontMoveAndDontResize only when IsSetter is true. ReadSide forces false, and charts
		/// report inside but return false.
		/// </summary>
		internal override bool Replace5(bool IsSetter, int HasPublicKey, int Verify, int NotIncluded, int PresetBorder, out bool ExpandedIcon)
		{
			if (Modify) //Charts.
			{
				ExpandedIcon = true;
				return false;
			}
			ExpandedIcon = Observable >= HasPublicKey && Incoming <= Verify && GeneratorLock >= NotIncluded && TheWriter <= PresetBorder;
			if (ReadSide) return false;
			return (((Hidestorebrowserui & 3) == (int)TFlxAnchorType.MoveAndResize || 
				(Hidestorebrowserui & 3) == (int)TFlxAnchorType.MoveAndDontResize) || 
				(IsSetter && (Hidestorebrowserui & 3) == (int)TFlxAnchorType.DontMoveAndDontResize)) && ExpandedIcon;

		}

		/// <summary>
		/// Like Replace5, but never true for DontMoveAndDontResize.
		/// </summary>
		internal override bool ProcessCore(int DefaultTag, int AutoCreate, int RetryPolicy, int DurationType)
		{
			if (Modify) return false; //Charts.
			if (ReadSide) return false;
			return ListItemText != TFlxAnchorType.DontMoveAndDontResize && Observable >= DefaultTag && Incoming <= AutoCreate && GeneratorLock >= RetryPolicy && TheWriter <= DurationType;

		}

	}





	#endregion
	#region Find Helper
	/// <summary>
	/// Only one EventC is held at a time in DebuggerError.FHotPatch: the constructor and
	/// SubscribeToAll register, and ForAllMembers clears.
	/// </summary>
	internal class EventC: QueryCriteria
	{
		internal long DefaultContext;


		internal EventC(Input3 WebSiteName, MemberGetter OutputCache, SetUpFixture LParToken, QueryCriteria DoIndent): base(WebSiteName, OutputCache, LParToken, DoIndent)
		{
			RemoveAll();
		}

        private void RemoveAll()
		{
			// A second instance goes to MapReader.JobsPaused with XlsErr.ErrSolverDuplicated
			// instead of replacing the first.
			if (DebuggerError.FHotPatch == null)
			{
				DebuggerError.FHotPatch = this;
			}
			else	
			{
				MapReader.JobsPaused(XlsErr.ErrSolverDuplicated);
			}
		}

        internal override void ForAllMembers()
		{
			// Cleared before the base call so a later EventC can register.
			DebuggerError.FHotPatch = null;
			base.ForAllMembers();
		}

		protected override BsonTrieNode SubscribeToAll(int InvalidScheme, int EndRegexType, SetUpFixture IsOver9000, MemberGetter HasOverrides, FileInfoHelper RotationX)
		{
			EventC Result = (EventC)base.SubscribeToAll(InvalidScheme, EndRegexType, IsOver9000, HasOverrides, RotationX);
			// The new object registers too, which only takes the slot if it is empty.
			Result.RemoveAll();
			return Result;
		}

        internal override void ReadTextFrom(TXFRecordFields NLogDir, JsonArray IsCollapsed, RgbColor DefaultTimeout)
        {
            // The low four bits are set to 15 and the criteria count sits above them: with 3
            // entries the value is 15 | 48 = 63.
            InnerBinder = 15 | (WhereCriteria.DataSubtype << 4);
            base.ReadTextFrom(NLogDir, IsCollapsed, DefaultTimeout);
        }


		/// <summary>
		/// Hands out ids in steps of 2 from DefaultContext; Backpatch raises the counter so later
		/// ids pass a known one.
		/// </summary>
		internal long ParseQRegTest()
		{
			DefaultContext += 2;
			return DefaultContext;
		}

		internal void Backpatch(long Evening)
		{
			if (DefaultContext < Evening) DefaultContext = Evening;
		}

		/// <summary>
		/// Walks from the last entry to the first, calling MakeLookupKey on each index whose
		/// ToExplicitArgs returns true.
		/// </summary>
		internal void StringAndNull(NullProxy HandleSize)
		{
            for (int i = WhereCriteria.DataSubtype - 1; i >= 0; i--)
			{
				if (((CleanCommand)WhereCriteria[i]).ToExplicitArgs(HandleSize))
				{
                    WhereCriteria.MakeLookupKey(i);
				}
			}
		}

        internal void LoadDbiStream()
        {
            for (int i = 0; i < WhereCriteria.DataSubtype; i++)
            {
                ((CleanCommand)WhereCriteria[i]).ParseResult();
            }
        }

        internal void CommandRan1(TCustomTableStyleData DocType)
		{
            for (int i = 0; i < WhereCriteria.DataSubtype; i++)
			{
				((CleanCommand)WhereCriteria[i]).AddAcceptType(DocType);
			}
		}

		internal void HidePreview(int Chrome, int SystemFlags, FileInfoHelper MinusOne)
		{
            for (int i = 0; i < WhereCriteria.DataSubtype; i++)
			{
				((CleanCommand)WhereCriteria[i]).TestFirst(Chrome, SystemFlags, MinusOne);
			}
		}



		/// <summary>
		/// Returns the first Instance2 whose IsArbiterOnly.EndpointOrder equals QueueLimit;
		/// negative ids give null without searching.
		/// </summary>
		internal Instance2 PrintCharacter(long QueueLimit)
		{
			if (QueueLimit < 0) return null;
            for (int i = 0; i < WhereCriteria.DataSubtype; i++)
			{
				Instance2 Sh = WhereCriteria[i] as Instance2;
                if (Sh != null && Sh.IsArbiterOnly != null && Sh.IsArbiterOnly.EndpointOrder == QueueLimit) return Sh;
			}

			return null;
		}


	}
	#endregion
}
