/*
 * Keeps a code-page registry for text encodings and, mostly, a spatial index that stores items
 * with two-dimensional integer bounds and answers point and range queries over them. ViewModel5
 * owns the root ConferenceDao node. Each node buffers up to ten items, then snaps its bounds to a
 * power-of-two square and spreads the items over four quadrant children, keeping items that
 * straddle a midpoint in its own list. When an item falls outside the root, a larger parent node
 * replaces the root. The rest of the file holds small list, comparer, record and path-resolution
 * helpers used by the XLS adapter.
 */
using System;
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable IDE0060, IDE0061

/// <summary>
/// Static encoding helper: gives ASCII as a default and looks up encodings by code-page number.
/// </summary>
static class ArgModel
{
	static readonly Encoding IsFirst;



	/// <summary>
	/// Registering CodePagesEncodingProvider lets Encoding.GetEncoding in SetIsUsed resolve legacy
	/// code pages that the runtime does not include by default; the static constructor runs before
	/// any member is used.
	/// </summary>
	static ArgModel()
	{
		IsFirst = Encoding.ASCII;
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
	}

	public static Encoding SetIsUsed(int SUCCEEDED)
	{
		return Encoding.GetEncoding(SUCCEEDED);
	}

	public static Encoding KbQuestion
	{
		get
		{
			return IsFirst;
		}
	}

	/// <summary>
	/// Extension that returns the encoding's IANA web name.
	/// </summary>
	public static string GetIdGenerator(this Encoding IsRoot)
	{
		return IsRoot.WebName;
	}
}
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds the root of a ConferenceDao tree; the root is created lazily on the first insert and
	/// may be swapped for a new parent as items arrive.
	/// </summary>
	internal class ViewModel5<T> where T:DummyTool
	{
		ConferenceDao<T> Redostack;
		/// <summary>
		/// Inserts one item; MethodTests can return a new node that wraps the old root, so the
		/// result must be stored back.
		/// </summary>
		public void GetQueryObject(T NewEndDate)
		{
			if (Redostack == null)
				Redostack = new ConferenceDao<T>(NewEndDate);
			else
				Redostack = Redostack.MethodTests(NewEndDate);
		}

		/// <summary>
		/// Point query. When the tree is empty, or the point lies outside it, both the list and
		/// ConventionPack are null.
		/// </summary>
		public List<T> ToRatio(int CanceledText, int GoBackToStart, out DummyTool ConventionPack)
		{
			if (Redostack == null)
			{
				ConventionPack = null;
				return null;
			}
			return Redostack.ForFiles(CanceledText, GoBackToStart, out ConventionPack);
		}

		internal void SetDayExcluded()
		{
			Redostack = null;
		}

		/// <summary>
		/// Range query that calls Fullscreen for each stored item whose SetLastCommand check
		/// passes; it does nothing on an empty tree.
		/// </summary>
		internal void InMonth(int TypeOfParsing, int EmptyTemplate, int TraceLevel, int CorObjectValue, bool ListDatabases, Action<T> Fullscreen)
		{
			if (Redostack == null) return;
			Redostack.RemoveHistory(TypeOfParsing, EmptyTemplate, TraceLevel, CorObjectValue, ListDatabases, Fullscreen);
		}

	}
}
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Quadtree-like node. The first dimension spans [Width, BitsPerDigit] and takes items'
	/// SymrecStream..TypeReference; the second spans [Aspect43, NestedClass] and takes
	/// VERSION..Snapshots. Once the node has split, the bounds are a square whose side is a power
	/// of two and whose start is a multiple of that side.
	/// </summary>
	internal class ConferenceDao<T> where T:DummyTool
	{
		/// <summary>
		/// Number of items a node buffers in ChunkEdge before it splits into quadrants.
		/// </summary>
		const int Button1 = 10;

		/// <summary>
		/// Items kept at this node itself: items that straddle a midpoint, items in a node too
		/// narrow to split, and the item that created a parent node.
		/// </summary>
		List<T> IsFolded;
		/// <summary>
		/// Insert buffer, used while the node has not split; it is null after the split, and
		/// Ldvirtftn counts the used slots.
		/// </summary>
		T[] ChunkEdge;
		int Ldvirtftn;
		private int Width;
		private int Aspect43;
		private int BitsPerDigit;
		private int NestedClass;
		/// <summary>
		/// Quadrant children: CursorZoom is low/low, Servers is first-low/second-high, Decision is
		/// first-high/second-low and BeginObject is high/high.
		/// </summary>
		ConferenceDao<T> CursorZoom;
		ConferenceDao<T> Servers;
		ConferenceDao<T> Decision;
		ConferenceDao<T> BeginObject;

		/// <summary>
		/// Leaf node whose bounds are exactly those of its first item.
		/// </summary>
		public ConferenceDao(T VisualLines)  
		{
			ChunkEdge = new T[Button1];
			ChunkEdge[0]  = VisualLines;
			Ldvirtftn = 1;

			Width = VisualLines.SymrecStream;
			Aspect43 = VisualLines.VERSION;
			BitsPerDigit = VisualLines.TypeReference;
			NestedClass = VisualLines.Snapshots;
		}

		/// <summary>
		/// Leaf node with given quadrant bounds; DropIndex passes the parent's quadrant, which
		/// already contains the item, so the bounds are not widened.
		/// </summary>
		public ConferenceDao(T PaddingTop, int LocalName, int ClientApp, int MaxResults, int IsOnlyOneWord)  
		{
			ChunkEdge = new T[Button1];
			ChunkEdge[0]  = PaddingTop;
			Ldvirtftn = 1;

			Width = LocalName;
			Aspect43 = ClientApp;
			BitsPerDigit = MaxResults;
			NestedClass = IsOnlyOneWord;
		}

		/// <summary>
		/// Builds a parent that covers both a new item and an existing node: bounds are merged,
		/// then aligned, and the item goes straight into IsFolded. The old node becomes one
		/// quadrant child.
		/// </summary>
		public ConferenceDao(T Basename, ConferenceDao<T> OpenTime)
		{
			Width = Basename.SymrecStream;
			Aspect43 = Basename.VERSION;
			BitsPerDigit = Basename.TypeReference;
			NestedClass = Basename.Snapshots;

			TrackEventEx(OpenTime);
			GetViewEngines();

			IsFolded = new List<T>();
			IsFolded.Add(Basename);

			int QBitRead;
			int SignedPackage;


			QuitClicked(out QBitRead, out SignedPackage);
			// The old node must sit wholly in one quadrant of the aligned parent; any other layout
			// is reported as XlsErr.ErrInternal.
			if (OpenTime.NestedClass <= SignedPackage)
			{
				if (OpenTime.BitsPerDigit <= QBitRead) 
					CursorZoom = OpenTime;
				else if (OpenTime.Width > QBitRead) 
					Decision = OpenTime;
				else InputArg.TransformUri(XlsErr.ErrInternal);
			}
			else 
			{
				if (OpenTime.Aspect43 > SignedPackage)
				{
					if (OpenTime.BitsPerDigit <= QBitRead) 
						Servers = OpenTime;
					else if (OpenTime.Width > QBitRead) 
						BeginObject = OpenTime;
					else InputArg.TransformUri(XlsErr.ErrInternal);
				}
				else InputArg.TransformUri(XlsErr.ErrInternal);
			}
		}

		/// <summary>
		/// Inserts and returns the node that is now the root of this subtree: this, or a new parent
		/// when the item lies outside the bounds.
		/// </summary>
		internal ConferenceDao<T> MethodTests(T IsFromFile)
		{
			if (ChunkEdge != null)
			{
				ChunkEdge[Ldvirtftn] = IsFromFile;
				Ldvirtftn++;

				if (IsFromFile.SymrecStream < Width) Width = IsFromFile.SymrecStream;
				if (IsFromFile.VERSION < Aspect43) Aspect43 = IsFromFile.VERSION;
				if (IsFromFile.TypeReference > BitsPerDigit) BitsPerDigit = IsFromFile.TypeReference;
				if (IsFromFile.Snapshots > NestedClass) NestedClass = IsFromFile.Snapshots;

				// The tenth item triggers the split: bounds are aligned first so SetMaxAge uses
				// the final midpoints, then the buffer is dropped.
				if (Ldvirtftn >= Button1)
				{
					GetViewEngines();
					SetMaxAge();

					Ldvirtftn = 0;
					ChunkEdge = null;
				}
				return this;
			}

			// A contained item is routed straight to a quadrant or to IsFolded.
			if (IsFromFile.SymrecStream >= Width && IsFromFile.TypeReference <= BitsPerDigit && IsFromFile.VERSION >= Aspect43 && IsFromFile.Snapshots <= NestedClass)
			{
				int SeqNumber, ThisOffset;
				QuitClicked(out SeqNumber, out ThisOffset);
				PrepareText(SeqNumber, ThisOffset, IsFromFile);
				return this;
			}

			return new ConferenceDao<T>(IsFromFile, this);
		}



		/// <summary>
		/// Moves every buffered item into a quadrant or into IsFolded, using the midpoints of the
		/// aligned bounds.
		/// </summary>
		void SetMaxAge()
		{
			int QBitRead, SignedPackage;
			QuitClicked(out QBitRead, out SignedPackage);
			for (int i = 0; i < Ldvirtftn; i++)
			{
				T sf = ChunkEdge[i];
				PrepareText(QBitRead, SignedPackage, sf);
			}
		}

		/// <summary>
		/// Chooses where one contained item goes. Example: bounds 0..15 on both axes give midpoints
		/// 7 and 7; an item spanning 2..5 × 9..12 goes to Servers with bounds 0..7 × 8..15, while
		/// an item spanning 6..9 on the first axis stays here.
		/// </summary>
		private void PrepareText(int IntValues, int WaitingForLock, T TestStreamName)
		{
			// A node one unit wide on either axis has no midpoint to split on.
			if (BitsPerDigit <= Width || NestedClass <= Aspect43)
			{
				//Can't split.
				if (IsFolded == null) IsFolded = new List<T>();
				IsFolded.Add(TestStreamName);
				return;
			}

			if (TestStreamName.Snapshots <= WaitingForLock)
			{
				if (TestStreamName.TypeReference <= IntValues)
				{
					DropIndex(ref CursorZoom, TestStreamName, Width, Aspect43, IntValues, WaitingForLock);
					return;
				}

				if (TestStreamName.SymrecStream > IntValues) 
				{
					DropIndex(ref Decision, TestStreamName, IntValues + 1, Aspect43, BitsPerDigit, WaitingForLock);
					return;
				}
			}
			else if (TestStreamName.VERSION > WaitingForLock)
			{
				if (TestStreamName.TypeReference <= IntValues)
				{
					DropIndex(ref Servers, TestStreamName, Width, WaitingForLock + 1, IntValues, NestedClass);
					return;
				}
				if (TestStreamName.SymrecStream > IntValues)
				{
					DropIndex(ref BeginObject, TestStreamName, IntValues + 1, WaitingForLock + 1, BitsPerDigit, NestedClass);
					return;
				}
			}

			if (IsFolded == null) IsFolded = new List<T>();
			IsFolded.Add(TestStreamName);
		}

		/// <summary>
		/// Puts an item into a child slot: it creates the child, inserts into it when the child
		/// contains the item, or otherwise replaces the slot with a parent that covers both.
		/// </summary>
		private void DropIndex(ref ConferenceDao<T> Stateless, T Repeat, int WasDisposed, int MessageHandler, int Projector, int AsBytes)
		{
			if (Stateless == null) Stateless = new ConferenceDao<T>(Repeat, WasDisposed, MessageHandler, Projector, AsBytes);
			else if (Test2x2x2(Stateless, Repeat.SymrecStream, Repeat.VERSION, Repeat.TypeReference, Repeat.Snapshots))
				Stateless.MethodTests(Repeat);
			else Stateless = new ConferenceDao<T>(Repeat, Stateless);
		}


		/// <summary>
		/// True when the node's bounds contain the item's bounds on both axes.
		/// </summary>
		private bool Test2x2x2(ConferenceDao<T> TryBlock, int OtherId, int NodeProvider, int CancelText, int Frontbrakes)
		{
			return (OtherId >= TryBlock.Width && CancelText <= TryBlock.BitsPerDigit && NodeProvider >= TryBlock.Aspect43 && Frontbrakes <= TryBlock.NestedClass);
		}

		/// <summary>
		/// Widens this node's bounds to the union with another node's bounds.
		/// </summary>
		private void TrackEventEx(ConferenceDao<T> Pooled)
		{
			if (Width > Pooled.Width) Width = Pooled.Width;
			if (Aspect43 > Pooled.Aspect43) Aspect43 = Pooled.Aspect43;
			if (BitsPerDigit < Pooled.BitsPerDigit) BitsPerDigit = Pooled.BitsPerDigit;
			if (NestedClass < Pooled.NestedClass) NestedClass = Pooled.NestedClass;
		}

		/// <summary>
		/// Snaps bounds to an aligned power-of-two square. Example: first axis 5..9, second axis
		/// 0..2 gives max(2,4)+1=5, rounded to 8; the block ends are 7 and 7, but 7&lt;9, so the
		/// side doubles to 16 and the bounds become 0..15 on both axes.
		/// </summary>
		public void GetViewEngines()
		{
			int BoundsPerThreads = Math.Max(NestedClass - Aspect43, BitsPerDigit - Width) + 1;
			BoundsPerThreads = RemoveAt(BoundsPerThreads);

			int nec = Aspect43 / BoundsPerThreads * BoundsPerThreads + BoundsPerThreads - 1;
			int nsc = Width / BoundsPerThreads * BoundsPerThreads + BoundsPerThreads - 1;

			// A span that crosses a block boundary needs a larger block, so the side doubles until
			// both axes' maxima fit in the block that holds their minima.
			while (nsc < BitsPerDigit || nec < NestedClass)
			{
				BoundsPerThreads *= 2;
				nec = Aspect43 / BoundsPerThreads * BoundsPerThreads + BoundsPerThreads - 1;
				nsc = Width / BoundsPerThreads * BoundsPerThreads + BoundsPerThreads - 1;
			}

			NestedClass = nec;
			BitsPerDigit = nsc;
			Aspect43 = NestedClass + 1 - BoundsPerThreads;
			Width = BitsPerDigit + 1 - BoundsPerThreads;
		}

		/// <summary>
		/// Example: 5 becomes 4, the OR-shifts fill the low bits to 7, and the increment gives 8;
		/// an exact power such as 8 stays 8.
		/// </summary>
		private static int RemoveAt(int IconForeground)
		{
			//Rounds up to the next power of 2.
			IconForeground--;
			IconForeground |= IconForeground >> 1;
			IconForeground |= IconForeground >> 2;
			IconForeground |= IconForeground >> 4;
			IconForeground |= IconForeground >> 8;
			IconForeground |= IconForeground >> 16;
			IconForeground++;
			return IconForeground;
		}

		/// <summary>
		/// Point query in which DebugMode is on the first axis and Explain on the second. It
		/// returns every item stored along the path to the point's quadrant; the items are not
		/// tested against the point here. CompletionData starts from this node's bounds and is
		/// narrowed on each step.
		/// </summary>
		internal List<T> ForFiles(int DebugMode, int Explain, out DummyTool CompletionData)
		{
			if (DebugMode < Width || DebugMode > BitsPerDigit || Explain < Aspect43 || Explain > NestedClass)
			{
				CompletionData = null;
				return null;
			}

			CompletionData = new DummyTool(Width, Aspect43, BitsPerDigit, NestedClass);
			List<T> SubValue = new List<T>();
			CheckSwitch(DebugMode, Explain, CompletionData, SubValue);

			return SubValue;
		}

		/// <summary>
		/// Collects the items at this node; a node that has not split has no children, so the walk
		/// stops there.
		/// </summary>
		private void CheckSwitch(int Replies, int FavoriteSiteId, DummyTool TypeLoadHelper, List<T> SubValue)
		{
			if (IsFolded != null)
				SubValue.AddRange(IsFolded);

			if (ChunkEdge != null)
			{
				for (int i = 0; i < Ldvirtftn; i++) SubValue.Add(ChunkEdge[i]);
				return;
			}

			ConferenceDao<T> found = IntCompound(Replies, FavoriteSiteId, TypeLoadHelper);
			if (found != null)
				found.CheckSwitch(Replies, FavoriteSiteId, TypeLoadHelper, SubValue);
		}

		/// <summary>
		/// Picks the child quadrant that holds the point and shrinks EventSourcing to that
		/// quadrant's bounds, even when the child is null.
		/// </summary>
		private ConferenceDao<T> IntCompound(int Drawable, int QualifiedName, DummyTool EventSourcing)
		{
			int QBitRead;
			int SignedPackage;

			QuitClicked(out QBitRead, out SignedPackage);

			if (Drawable <= QBitRead)
			{
				EventSourcing.TypeReference = QBitRead;
				if (QualifiedName <= SignedPackage) { EventSourcing.Snapshots = SignedPackage; return CursorZoom; }
				else { EventSourcing.VERSION = SignedPackage + 1; return Servers; }
			}
			else
			{
				EventSourcing.SymrecStream = QBitRead + 1;
				if (QualifiedName <= SignedPackage) { EventSourcing.Snapshots = SignedPackage; return Decision; }
				else { EventSourcing.VERSION = SignedPackage + 1; return BeginObject; }
			}
		}

		/// <summary>
		/// Midpoints are the last index of each low half. Example: Width 0 and BitsPerDigit 15 give
		/// (15+0+1)/2-1 = 7, so the halves are 0..7 and 8..15.
		/// </summary>
		private void QuitClicked(out int TotalAmount, out int IsByReference)
		{
			TotalAmount = (BitsPerDigit + Width + 1) / 2 - 1;
			IsByReference = (NestedClass + Aspect43 + 1) / 2 - 1;
		}

		/// <summary>
		/// The query range is RunTicks..Street1 on the first axis and DateTimeLocal..FakeEvents on
		/// the second; subtrees with no overlap are skipped.
		/// </summary>
		internal void RemoveHistory(int RunTicks, int DateTimeLocal, int Street1, int FakeEvents, bool PackageName, Action<T> DeviceId)
		{
			if (Street1 < Width || RunTicks > BitsPerDigit || FakeEvents < Aspect43 || DateTimeLocal > NestedClass)
				return;

			GetOrCreate(RunTicks, DateTimeLocal, Street1, FakeEvents, PackageName, DeviceId);
		}

		/// <summary>
		/// Tests each local item with SetLastCommand and calls the callback on matches, then
		/// recurses into the children only after the node has split.
		/// </summary>
		private void GetOrCreate(int Param1, int DummyProp, int HasUsers, int PopReceipt, bool HasNamed, Action<T> ShowAsPopup)
		{
			if (IsFolded != null)
				for (int i = 0; i < IsFolded.Count; i++)
					if (IsFolded[i].SetLastCommand(Param1, DummyProp, HasUsers, PopReceipt, HasNamed))
						ShowAsPopup(IsFolded[i]);

			// The buffer array has fixed length, so the scan stops at the first empty slot.
			if (ChunkEdge != null)
				for (int i = 0; i < ChunkEdge.Length; i++)
				{
					if (ChunkEdge[i] == null) break;
					if (ChunkEdge[i].SetLastCommand(Param1, DummyProp, HasUsers, PopReceipt, HasNamed))
						ShowAsPopup(ChunkEdge[i]);
				}
			else
			{
				if (CursorZoom != null)
					CursorZoom.RemoveHistory(Param1, DummyProp, HasUsers, PopReceipt, HasNamed, ShowAsPopup);
				if (Servers != null)
					Servers.RemoveHistory(Param1, DummyProp, HasUsers, PopReceipt, HasNamed, ShowAsPopup);
				if (Decision != null)
					Decision.RemoveHistory(Param1, DummyProp, HasUsers, PopReceipt, HasNamed, ShowAsPopup);
				if (BeginObject != null)
					BeginObject.RemoveHistory(Param1, DummyProp, HasUsers, PopReceipt, HasNamed, ShowAsPopup);
			}
		}
	}
}
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// List wrapper with a comparer: IdentitySym marks the list as sorted and ItemIndex marks it as
	/// modified since those flags were last reset.
	/// </summary>
	internal class BarResolver<T> where T:XmlBamlNode
	{
		protected List<T> CachedChunks;
		protected IComparer<T> BasicName;

		/// <summary>
		/// Appending clears IdentitySym; insert, replace and remove set ItemIndex but leave
		/// IdentitySym as it was.
		/// </summary>
		protected bool IdentitySym;
		protected bool ItemIndex;

		internal BarResolver()
		{
			IdentitySym = false;
			CachedChunks = new List<T>();
		}

		internal void GetFiles(T BoundType)
		{
			CachedChunks.Add(BoundType);
			IdentitySym = false;
			ItemIndex = true;
		}

		internal void ProcessMessage(int IsListening, T PasswordFormat)
		{
			CachedChunks.Insert(IsListening, PasswordFormat);
			ItemIndex = true;
		}

		protected void GetAwaiter(T IsRecording, int IsFaulted)
		{
			CachedChunks[IsFaulted] = IsRecording;
			ItemIndex = true;
		}

		/// <summary>
		/// The setter goes through GetAwaiter so that the modified flag is set.
		/// </summary>
		internal T this[int Renderer]
		{
			set 
			{
				GetAwaiter(value, Renderer);
			}
			get 
			{
				return CachedChunks[Renderer];
			}
		}

		internal int CancelText
		{
		  get { return CachedChunks.Count; }
		}

		/// <summary>
		/// These loops read CancelText on each pass, so they always use the current Count.
		/// </summary>
		internal void ColumnInt(TXlsCellRange FieldsToSend, int CreditText, int IsEmptyChanged, ServiceControl IsAbsoluteUrl, bool FauxHomePath)
		{
			for (int i = 0; i < CancelText; i++)
				this[i].ToInts(FieldsToSend, CreditText, IsEmptyChanged, IsAbsoluteUrl, FauxHomePath);
		}

		internal void AddContent(TXlsCellRange TimeAcquiring, int PipelineHooks, int AThing, ServiceControl IsCapped)
		{
			for (int i = 0; i < CancelText; i++)
				this[i].ProcessGuards(TimeAcquiring, PipelineHooks, AThing, IsCapped);
		}

		internal void PrintToConsole(string HasAutoIncPK, string ActualSize)
		{
			for (int i = 0; i < CancelText; i++)
				this[i].WordBoundary5(HasAutoIncPK, ActualSize);
		}

		/// <summary>
		/// Sorts with BasicName, which a derived class must set, and then marks the list as sorted.
		/// </summary>
		internal void InitObj2()
		{
			CachedChunks.Sort(BasicName);
			IdentitySym = true;
			ItemIndex = true;
		}

		internal void HandleResize(int ToFormat)
		{
			CachedChunks.RemoveAt(ToFormat);
			ItemIndex = true;
		}

		/// <summary>
		/// Like the other edits, removal by value sets the changed flag when an item is removed.
		/// </summary>
		internal void Within(T Closes)
		{
			if (CachedChunks.Remove(Closes)) ItemIndex = true;
		}
	}

	/// <summary>
	/// One BsonBinaryData with a list of related ones; a default-constructed value has a null list,
	/// unlike one made by the constructor.
	/// </summary>
	internal struct Settable
	{
		public BsonBinaryData OwinVersion;
		public List<BsonBinaryData> UserUpdated;

		public Settable(BsonBinaryData TypeArgument)
		{
			OwinVersion = TypeArgument;
			UserUpdated = new List<BsonBinaryData>();
		}
	}
}
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Orders Authentication objects by their IsClosed values.
	/// </summary>
	class JsonSettings : IComparer<Authentication>
	{
		public int Compare(Authentication CurrentSchemas, Authentication CodeColumn)
		{
			return CurrentSchemas.IsClosed.CompareTo(CodeColumn.IsClosed);
		}


	}
}
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record that adds two unsigned values taken from the Width and Height of a
	/// THeaderOrFooterAnchor and stores them as 8 bytes.
	/// </summary>
	internal class Js1Exception : GlobalData
	{
		private uint FaultedReason;
		private uint StateEdit;

		internal Js1Exception(EngineFactory IsConstrained, TypeTuple CrossStreet, IntRect BirthYear, FlexCel.Core.DarkenBlendOp HasSymbols): base(IsConstrained, CrossStreet, BirthYear, HasSymbols)
		{
		}

		internal Js1Exception(THeaderOrFooterAnchor RecoveryResult, EngineFactory NextRowKey, TypeTuple DownloadPath, IntRect Business, FlexCel.Core.DarkenBlendOp DaysFormat): base(NextRowKey, DownloadPath, Business, DaysFormat)
		{
			FaultedReason = (uint)RecoveryResult.Width;
			StateEdit = (uint)RecoveryResult.Height;
			Reader4 = BlockIdPrefix;
		}

		internal THeaderOrFooterAnchor IsInsert()
		{
			return new THeaderOrFooterAnchor(FaultedReason, StateEdit);
		}

		/// <summary>
		/// After the base copy, the new object is set up with AsExpando and linked back through its
		/// DataWriter's Shipped.
		/// </summary>
		protected override XmlBamlNode LoadLayouts(int ImplicitAuth, int ItemBox, IntRect CommandNames, TypeTuple Timezone, ServiceControl ShowEndOfLine)
		{
			Js1Exception Ret = (Js1Exception)base.LoadLayouts(ImplicitAuth, ItemBox, CommandNames, Timezone, ShowEndOfLine);
			Ret.AsExpando();
			((SetupFixture)Ret.DataWriter).Shipped = Ret;
			return Ret;
		}

		internal void ContainsPoint(THeaderOrFooterAnchor AffectedEntity)
		{
			FaultedReason = (uint)AffectedEntity.Width;
			StateEdit = (uint)AffectedEntity.Height;
		}

		/// <summary>
		/// Layout: FaultedReason at offset 0, then StateEdit at offset 4.
		/// </summary>
		internal override byte[] AddNamespaces(DeviceHelpers HandlerFactory)
		{
			byte[] Data = new byte[8];
			FlexCel.Core.FakeRegistry.Test3655Case4(Data, 0, FaultedReason);
			FlexCel.Core.FakeRegistry.Test3655Case4(Data, 4, StateEdit);
			return Data;
		}

		/// <summary>
		/// Any other type sorts first (-1); otherwise compare the base fields, then FaultedReason,
		/// then StateEdit.
		/// </summary>
		internal override int PrependTime(XmlBamlNode AddressFamily)
		{
			Js1Exception Other = AddressFamily as Js1Exception;
			if (Other == null) return -1;

			int Result = base.PrependTime(AddressFamily);
			if (Result != 0) return Result;

			Result = FaultedReason.CompareTo(Other.FaultedReason);
			if (Result != 0) return Result;

			return StateEdit.CompareTo(Other.StateEdit);
		}

		/// <summary>
		/// Reads both values back from the same offsets used by AddNamespaces, passing the buffer
		/// length to Reserved0.
		/// </summary>
		internal override void VolatileRead(byte[] NativeType)
		{
			int DataLength = NativeType.Length;
			Reserved0(ref FaultedReason, NativeType, 0, uint.MaxValue, DataLength);
			Reserved0(ref StateEdit, NativeType, 4, uint.MaxValue, DataLength);
		}
	}
}
namespace FlexCel.XlsAdapter
{
	internal static class MessageHandler
	{
		internal static FlexCel.Core.DarkenBlendOp MakeName(IntRect SpaceId, int QBitCount, string PublicKeyToken)
		{
			string Actual = PublicKeyToken;
			if (PublicKeyToken != null)
			{
				if (PublicKeyToken.StartsWith("\\", StringComparison.Ordinal))
				{
					Closed(ref QBitCount, ref PublicKeyToken);
				}
				else if (PublicKeyToken.StartsWith("@", StringComparison.Ordinal))
				{
					Authentication Ret = SpaceId.Evaluated.BitNotTest(PublicKeyToken.Substring(1));
					if (Ret == null)
						InputArg.TransformUri(XlsErr.ErrObjectNotFound, Actual);
					return Ret.Truncated;
				}
				else if (PublicKeyToken.StartsWith("|", StringComparison.Ordinal))
				{
					Authentication Ret = SpaceId.Evaluated.RewriteMethod(PublicKeyToken.Substring(1));
					if (Ret == null)
						InputArg.TransformUri(XlsErr.ErrObjectNotFound, Actual);
					return Ret.Truncated;
				}
			}

			// A failed parse in Closed leaves -2, so it fails here as well.
			if (QBitCount < 0 || QBitCount >= SpaceId.DbMutex.CancelText)
				InputArg.TransformUri(XlsErr.ErrObjectNotFound, Actual);
			
			// An entry of another type yields null and not an error.
			FlexCel.Core.DarkenBlendOp Group = SpaceId.DbMutex.FixtureSetup(QBitCount).UpdateDataFrom() as FlexCel.Core.DarkenBlendOp;
			if (Group == null) return null;
			return SetCreated(Group, PublicKeyToken) as FlexCel.Core.DarkenBlendOp;
		}

		/// <summary>
		/// Example: "\3\2\1" sets the index to 2 and the path to "2\1"; "\3" sets the index to 2
		/// and the path to null.
		/// </summary>
		private static void Closed(ref int XrdsAutoAnswer, ref string SignReturnTo)
		{
			SignReturnTo = SignReturnTo.Substring(1);
			int SlashPos = SignReturnTo.IndexOf("\\", StringComparison.Ordinal);
			if (SlashPos >= 0)
			{
				if (!MainForm.BlobTraffic(SignReturnTo.Substring(0, SlashPos), out XrdsAutoAnswer)) XrdsAutoAnswer = -1;
				XrdsAutoAnswer--;
				SignReturnTo = SignReturnTo.Substring(SlashPos + 1);
				return;
			}

			if (!MainForm.BlobTraffic(SignReturnTo, out XrdsAutoAnswer)) XrdsAutoAnswer = -1;
			XrdsAutoAnswer--;
			SignReturnTo = null;
		}

		internal static XmlBamlNode SetCreated(FlexCel.Core.DarkenBlendOp NumberReturned, string UriFormatText)
		{
			return ShowPolicy(NumberReturned, UriFormatText, UriFormatText);
		}

		/// <summary>
		/// Walks one backslash-separated child index per call; an empty or null path returns the
		/// current node. IdHack shrinks on each call, while ConfigManager keeps the full path for
		/// error messages.
		/// </summary>
		private static XmlBamlNode ShowPolicy(FlexCel.Core.DarkenBlendOp IListProperty, string IdHack, string ConfigManager)
		{
			if (string.IsNullOrEmpty(IdHack)) return IListProperty;

			int SlashPos = IdHack.IndexOf("\\", StringComparison.Ordinal);
			string CurrentPart = IdHack;
			string RemainingPath = null;
			if (SlashPos >= 0)
			{
				CurrentPart = IdHack.Substring(0, SlashPos);
				RemainingPath = IdHack.Substring(SlashPos + 1);
			}

			int ChildIndex;
			if (!MainForm.BlobTraffic(CurrentPart, out ChildIndex)) ChildIndex = -1;
			// Child indexes are used as written, with no decrement, unlike the leading "\N".
			if (ChildIndex < 0 || ChildIndex >= IListProperty.Script.IpAddress)
				InputArg.TransformUri(XlsErr.ErrObjectNotFound, ConfigManager);

			FlexCel.Core.DarkenBlendOp Child = IListProperty.Script[ChildIndex] as FlexCel.Core.DarkenBlendOp;
			if (Child == null)
				InputArg.TransformUri(XlsErr.ErrObjectNotFound, ConfigManager);

			return ShowPolicy(Child, RemainingPath, ConfigManager);
		}
	}
}
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record that registers itself with SetterBuilder.HasSecurity on creation and leaves it in
	/// TestSetWrapped; it keeps a long at StateClient offset 0 and a flag word at offset 4.
	/// </summary>
	internal class EnumValue: FontManager
	{
		
		internal EnumValue(EngineFactory IsOverride, TypeTuple Postcode, IntRect Public, FlexCel.Core.DarkenBlendOp DelayStatus): base(IsOverride, Postcode, Public, DelayStatus)
		{
			XmlAndHtml();
		}


		/// <summary>
		/// Registers in the owner's list and makes the DataWriter point back to this object.
		/// </summary>
		private void XmlAndHtml()
		{
			if (SetterBuilder.HasSecurity != null)
				SetterBuilder.HasSecurity.GetFiles(this);
			if (DataWriter != null) ((SetupFixture)DataWriter).LockedValue = this;
		}

		/// <summary>
		/// Builds a bare record with no owner that only carries the value; it is not registered.
		/// </summary>
		internal EnumValue(long MinifyOutput): base(null, null, null, null)
		{
			StateClient = new byte[4];
			InExpression = MinifyOutput;
		}

		/// <summary>
		/// Maps the booleans onto flag bits: CustomKeys to dynamicPropPointers, LabelWidth to
		/// unlocked, PurgeStorage to pipelinesFenced, EmployeeId to inDispose, MyProperty to
		/// brushesAllocated and ThreadId to useResources.
		/// </summary>
		internal EnumValue(int InputProperty, long ReadCallCount, TypeTuple AString, IntRect GitCommitId, FlexCel.Core.DarkenBlendOp HookFormSubmit, bool CustomKeys, bool LabelWidth, bool PurgeStorage, bool EmployeeId, bool MyProperty, bool ThreadId): base(new EngineFactory(InputProperty, 61450, 8) , AString, GitCommitId, HookFormSubmit)
		{
			XmlAndHtml();
			InExpression = ReadCallCount;
			
			int Flag = 0; 
			if (CustomKeys) Flag |= (int)TFlagsEnum.dynamicPropPointers;
			if (LabelWidth) Flag |= (int)TFlagsEnum.unlocked;
			if (PurgeStorage) Flag |= (int)TFlagsEnum.pipelinesFenced;
			if (ThreadId) Flag |= (int)TFlagsEnum.useResources;
			if (MyProperty) Flag |= (int)TFlagsEnum.brushesAllocated;
			if (EmployeeId) Flag |= (int)TFlagsEnum.inDispose;
			
			FlexCel.Core.FakeRegistry.Test3655Case4(StateClient, 4, Flag);
			Reader4 = 8;
		}

		/// <summary>
		/// Undoes what registration set up: it finds this record's position through PEDump and
		/// removes it, clears the DataWriter back-link and passes InExpression to
		/// Evaluated.MediaMixin1.
		/// </summary>
		internal override void TestSetWrapped()
		{
			base.TestSetWrapped();
			if (SetterBuilder.IsRaisingEvent != null) SetterBuilder.IsRaisingEvent.AddHwndHook();
			if (SetterBuilder.FieldDef != null) SetterBuilder.FieldDef.BeginScope(this);
			
			int HasValues;
			if (SetterBuilder.HasSecurity != null && SetterBuilder.HasSecurity.PEDump(InExpression, out HasValues))
				SetterBuilder.HasSecurity.HandleResize(HasValues);
			if (DataWriter != null) ((SetupFixture)DataWriter).LockedValue = null;
			if (SetterBuilder.Evaluated != null) SetterBuilder.Evaluated.MediaMixin1(InExpression);
		}

		/// <summary>
		/// The copy registers itself and takes a new value from IsRaisingEvent.ConvertValue() in
		/// place of the source's value.
		/// </summary>
		protected override XmlBamlNode LoadLayouts(int ConsumerId, int IsBinary, IntRect LoadPalette, TypeTuple CopyState, ServiceControl RatingSignals)
		{
			EnumValue Ret = (EnumValue)base.LoadLayouts(ConsumerId, IsBinary, LoadPalette, CopyState, RatingSignals);
			Ret.XmlAndHtml();
			Ret.InExpression = Ret.SetterBuilder.IsRaisingEvent.ConvertValue();
			return Ret;
		}

		internal long InExpression
		{
			get
			{
				return FlexCel.Core.FakeRegistry.StartAttaching(StateClient, 0);
			}
			set
			{
				FlexCel.Core.FakeRegistry.Test3655Case4(StateClient, 0, value);	
			}
		}

		internal long LoadedJobs
		{
			get
			{
				return FlexCel.Core.FakeRegistry.StartAttaching(StateClient, 4);
			}
			set
			{
				FlexCel.Core.FakeRegistry.Test3655Case4(StateClient, 4, value);
			}
		}

		/// <summary>
		/// The shape type lives in ModulusRole above the low 4 bits. Example: ModulusRole 83 reads
		/// as type 5 with low bits 3; setting type 7 gives (7&lt;&lt;4)|3 = 115.
		/// </summary>
		internal TShapeType EditMode
		{
			get
			{
				return (TShapeType)(ModulusRole >> 4);
			}
			set
			{
				ModulusRole = ((int)value << 4) | (ModulusRole & 15);
			}
		}

		/// <summary>
		/// For shape types of 1000 or more, the base write sees a different type value, and for
		/// Trapezoid2007 bit 128 of LoadedJobs is toggled; the finally block puts back both fields
		/// even when the base throws.
		/// </summary>
		internal override void FindTypeRef(PutUserData EscapedValue, AfterMapAction Mapped3, DirtyFlagMap MinimumLength)
		{
			int SaveModulusRole = ModulusRole;
			long SaveLoadedJobs = LoadedJobs;			

			try
			{
				if ((int)EditMode >= 1000)
					switch (EditMode)
					{
						// 128 sets the stored type to 8 (128>>4), and the low 4 bits are kept.
						case TShapeType.Trapezoid2007:
							ModulusRole = (ModulusRole & 15) | 128;
							if ((LoadedJobs & 128L) == 0)
								LoadedJobs |= 128L;
							else
								LoadedJobs &= ~128L;
							break;
						case TShapeType.RightArrow:
							ModulusRole = (ModulusRole & 15) | 208;
							break;
						default:
							ModulusRole = (ModulusRole & 15);
							break;															
					}
				base.FindTypeRef(EscapedValue, Mapped3, MinimumLength);
			}
			finally
			{
				ModulusRole = SaveModulusRole;
				LoadedJobs = SaveLoadedJobs;
			}
		}
	}
}
namespace FlexCel.XlsAdapter
{
	internal struct HttpHeader
	{
		public TBlipTransformList ListDict;
		public ResourcePath ViewCache;
		public string[] Analysis;
	
		/// <summary>
		/// Copies the value: ListDict and ViewCache are duplicated through their own methods, and
		/// Analysis gets a new array that holds the same strings.
		/// </summary>
		public HttpHeader RunInternal()
		{
			HttpHeader ret = new HttpHeader();
			ret.ListDict = null;
			if (ListDict != null) ret.ListDict = ListDict.Clone();
			ret.ViewCache = null;
			if (ViewCache != null) ret.ViewCache = ViewCache.PauseForEvent();
			ret.Analysis = null;
			if (Analysis != null)
			{
				ret.Analysis = new string[Analysis.Length];
				Analysis.CopyTo(ret.Analysis, 0);
			}
			return ret;
		}
	}
}
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Passes all arguments to the SetRunAs base with no added state.
	/// </summary>
	class Global : SetRunAs
	{
		internal Global(int AllEndpoints, byte[] IsInMemberBody, TSheetOptionsRecord RegistrantName) : base(AllEndpoints, IsInMemberBody, RegistrantName)
		{
		}
	}
}
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds two strings and a byte array; the constructor stores the array reference as given.
	/// </summary>
	internal struct SampleJob
	{
		public string BytesRead;
		public string StateListen;
		public byte[] ContextKey;

		public SampleJob(string DateOnly, string Aliases, byte[] IsAutoLayout)
		{
			BytesRead = DateOnly;
			StateListen = Aliases;
			ContextKey = IsAutoLayout;
		}
	}
}
