/*
 * Keeps ordered lists of sheet-level items, with hooks that fire as items come and go.
 * AllowRole<T> wraps a List<T> with a sorted flag and two overridable callbacks: one runs after an
 * item is placed at an index, the other before an item leaves. Appends and replacements clear the
 * flag, and lookups sort first when it is clear. CacheHit is a List<ModulusRing> kept in ascending
 * NumberUpdated order and found by a guess-and-narrow search; it forwards writes, size sums and
 * column shifts to its items, often limited to a TXlsCellRange. OddballService reads and writes
 * sheet visibility as the two low bits of byte fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.Report;

namespace FlexCel.XlsAdapter
	{
	#region AllowRole
	/// <summary>
	/// Subclasses override GetTaskWebLink and IsWordBorder to track items. Sorting moves items
	/// without calling either hook, so indexes reported earlier can change silently.
	/// </summary>
	internal class AllowRole<T> : Authorize2 where T: AnyEnumerable
	{
		/// <summary>
		/// True while the list is known to be in order; it starts true because an empty list is
		/// sorted.
		/// </summary>
		protected bool CssUrlRegex=true;
		private readonly List<T> HandlerBMock;

		internal AllowRole()
		{
			HandlerBMock=new List<T>();
		}

		/// <summary>
		/// Appends at the end and reports index Count-1. Any append clears the sorted flag, even
		/// when the new item happens to be the largest.
		/// </summary>
		internal void GdkColorAlpha(T SelectionBrush)
		{
			HandlerBMock.Add(SelectionBrush);
			GetTaskWebLink(SelectionBrush, AbsolutePath-1);
			if (CssUrlRegex) CssUrlRegex=false;
		}

		/// <summary>
		/// Inserts without touching the sorted flag, so callers must pass a position that keeps the
		/// order, such as the one from TestMapIdField.
		/// </summary>
		internal void NewPartition(int MetadataName, T DocType)
		{
			HandlerBMock.Insert(MetadataName, DocType);
			GetTaskWebLink(DocType, MetadataName);
		}

		/// <summary>
		/// The outgoing item, if not null, is reported to IsWordBorder first, and the incoming one
		/// is reported only when not null, so null can sit in a slot.
		/// </summary>
		protected void EvenMinuteDate(T WrappedNode, int CaretOffset)
		{
			if (HandlerBMock[CaretOffset] != null) IsWordBorder(HandlerBMock[CaretOffset], CaretOffset);

			HandlerBMock[CaretOffset]=WrappedNode;
			CssUrlRegex=false; //The list is unsorted

			if (WrappedNode != null) GetTaskWebLink(WrappedNode, CaretOffset);
		}


		internal T this[int IsFixedSize]
		{
			get {return HandlerBMock[IsFixedSize];}
			set { EvenMinuteDate(value, IsFixedSize); }
		}

		/// <summary>
		/// Reports the item before removing it, so the hook still sees it at its old index.
		/// </summary>
		internal virtual void DoParse(int ConnectionMode)
		{
			IsWordBorder(HandlerBMock[ConnectionMode], ConnectionMode);
			HandlerBMock.RemoveAt(ConnectionMode);
		}

		internal virtual void GetTaskWebLink(T TokenResponse, int LoggedInUser) {}
		internal virtual void IsWordBorder(T ServerHi, int OrderedNodes) {}

		internal int AbsolutePath
		{
			get{return HandlerBMock.Count;}
		}

		/// <summary>
		/// Reports items from last to first before clearing, so each index passed is still valid.
		/// </summary>
		public virtual void VkKeyScanEx()
		{
			for (int i = AbsolutePath - 1; i >= 0; i--)
				IsWordBorder(HandlerBMock[i], i);

			HandlerBMock.Clear();
		}

		internal virtual void OnDragLeave()
		{
			HandlerBMock.Sort();
			CssUrlRegex=true;
		}

		internal void HasKeys()
		{
			if (!CssUrlRegex) OnDragLeave();
		}

		/// <summary>
		/// Uses the default comparer of T. Example: for items 2, 5 and 9, a search for 6 gets ~2
		/// from BinarySearch, which is turned back into insertion point 2 with false returned.
		/// </summary>
		internal bool TestMapIdField(T FormIndex, out int MetaReadRole)
		{
			if (!CssUrlRegex) OnDragLeave();

			//MetaReadRole index to insert or index of item.
			MetaReadRole=HandlerBMock.BinarySearch(0, HandlerBMock.Count, FormIndex, null);

			bool Found=MetaReadRole >= 0;
			if (MetaReadRole < 0) MetaReadRole = ~MetaReadRole;
			return Found;
		}

		/// <summary>
		/// Builds the copy of one item for ParseHundreds through AnyEnumerable.PointIsVertex;
		/// subclasses can override how items are copied.
		/// </summary>
		protected virtual T CaptureOfThis(T QuitMenuItem, OperatorCast SmtpPassword)
		{
			return (T)AnyEnumerable.PointIsVertex(QuitMenuItem, SmtpPassword);
		}

		/// <summary>
		/// Appends copies of another list's items. Each added item is reported with its new index
		/// in this list.
		/// </summary>
		internal virtual void ParseHundreds(AllowRole<T> MainMenu, OperatorCast CharacterClass)
		{
			if (MainMenu != null)
			{
				// Copying a list into itself would keep growing the count the loop reads, so it is
				// refused.
				if (MainMenu.HandlerBMock == HandlerBMock)
					XlsMessages.ThrowException(XlsErr.ErrInternal);

				HandlerBMock.Capacity+=MainMenu.AbsolutePath;
				CssUrlRegex=false;
				for (int i = 0; i < MainMenu.AbsolutePath; i++)
				{
					T AddedItem=CaptureOfThis(MainMenu[i], CharacterClass);
					HandlerBMock.Add(AddedItem);
					GetTaskWebLink(AddedItem, AbsolutePath-1);
				}
			}
		}

		/// <summary>
		/// Sums TestIn of non-null items; the total is kept in an int before being widened to long.
		/// </summary>
		internal virtual long TotalTime
		{
			get
			{
				int Result=0;
				for (int i = AbsolutePath - 1; i >= 0; i--)
				{
					T ar = HandlerBMock[i];
					if (ar != null) Result += ar.TestIn();
				}
				return Result;
			}
		}

		/// <summary>
		/// Same walk as TotalTime, summing FeatureSetup instead.
		/// </summary>
		internal virtual long FauxPrefixPath
		{
			get
			{
				int Result=0;
				for (int i = AbsolutePath - 1; i >= 0; i--)
				{
					T ar = HandlerBMock[i];
					if (ar != null) Result += ar.FeatureSetup();
				}
				return Result;
			}
		}


		/// <summary>
		/// Passes the three arguments to ReadDigit of each non-null item, in list order.
		/// </summary>
		public virtual void GetFragment(PragmaCmd Variadic, OutlineData DefaultModel, int ReturnToken)
		{
			int n = HandlerBMock.Count;
			for (int i = 0; i < n; i++)
			{
				T ar = HandlerBMock[i];
				if (ar != null) ar.ReadDigit(Variadic, DefaultModel, ReturnToken);
			}
		}

		/// <summary>
		/// Same pattern, calling RemoveOrThrow on each non-null item.
		/// </summary>
		public virtual void TraverseChunk(MatcherHelpers SelectLambda, int GoBackToStart, AFnImpl Footer)
		{
			int n = HandlerBMock.Count;
			for (int i = 0; i < n; i++)
			{
				T ar = HandlerBMock[i];
				if (ar != null) ar.RemoveOrThrow(SelectLambda, GoBackToStart, Footer);
			}
		}
	}
	#endregion

	#region CacheHit
	/// <summary>
	/// Items must stay in ascending NumberUpdated order for SetSingle. The overridable IsFullTrust
	/// is told of each item placed, and Backpatch of each item leaving.
	/// </summary>
	internal class CacheHit : List<ModulusRing>
	{
		public CacheHit(int SendFailureIn):base(SendFailureIn){}

		/// <summary>
		/// Writing through this indexer goes to AddToLookup, so the old item gets Backpatch and
		/// TestPoint3D; the private helpers below write through base instead.
		/// </summary>
		public new ModulusRing this [int ForToken]
		{
			get {return base[ForToken];}
			[System.Diagnostics.DebuggerStepThrough]
			set { AddToLookup(ForToken, value); }
		}

		public virtual void IsFullTrust(ModulusRing FieldOfView, int BagType){}
		public virtual void Backpatch(ModulusRing TenantName, int IsLast) {}

		public void PageData(int Workspaces)
		{
			ModulusRing ix = this[Workspaces];
			Backpatch(ix, Workspaces);
			ix.TestPoint3D();
			RemoveAt(Workspaces);
		}

		/// <summary>
		/// Replaces the item with the same NumberUpdated, or inserts at the position that keeps the
		/// order.
		/// </summary>
		public void PushBack(ModulusRing BytesCopied)
		{
			int Position;
			if (ReadFromXml(BytesCopied.NumberUpdated, out Position)) AddToLookup(Position, BytesCopied);
			else ExtractDate(Position, BytesCopied);
		}

		public void ExtractDate(int Drawable, ModulusRing WriteConcern)
		{
			Insert(Drawable, WriteConcern);
			IsFullTrust(WriteConcern, Drawable);
		}

		public void AddToLookup(int StatusBarText, ModulusRing ConversationId)
		{
			ModulusRing ix = this[StatusBarText];
			Backpatch(ix, StatusBarText);
			ix.TestPoint3D();

			base[StatusBarText] = ConversationId;
			IsFullTrust(ConversationId, StatusBarText);
		}

		/// <summary>
		/// Every item gets Backpatch, from last to first, before any gets TestPoint3D; then the
		/// list is emptied.
		/// </summary>
		public void ForModel()
		{
			for (int i = Count - 1; i >= 0; i--)
				Backpatch(this[i], i);
			IndexerSetter();

			Clear();
		}

		/// <summary>
		/// Unlike PageData, removes the item without calling TestPoint3D on it.
		/// </summary>
		internal void FromHexString(int EndPointIndex)
		{
			ModulusRing ix = this[EndPointIndex];
			Backpatch(ix, EndPointIndex);
			RemoveAt(EndPointIndex);
		}

		/// <summary>
		/// Passed as the last argument to WriteOperand and RequireSsl; subclasses may override it.
		/// </summary>
		internal virtual int Manufacture
		{
			get {return 1;}
		}

		internal virtual long TagName
		{
			get
			{
				int Result=0;
				for (int i = Count - 1; i >= 0; i--)
					Result += this[i].SetWindowLong();
				return Result;
			}
		}

		public int ActionMethod
		{
			get
			{
				int Result=0;
				for (int i = Count - 1; i >= 0; i--)
					Result += base[i].GetPrefixes();
				return Result;
			}
		}

		/// <summary>
		/// Counts only items whose NumberUpdated lies between Left and Right, both ends included.
		/// </summary>
		internal virtual long CreateHardLink(FlexCel.Core.TXlsCellRange AppliesTo)
		{
			long Size=0;
			int n = Count;
			for (int i = 0; i < n; i++)
			{
				ModulusRing id = this[i];
				int ColIndex = id.NumberUpdated;
				if (ColIndex >= AppliesTo.Left && ColIndex <= AppliesTo.Right) Size += id.SetWindowLong();
			}

			return Size;
		}

		public virtual void ReadAcl(PragmaCmd AccountName, OutlineData CANCELLED, int UserMapper)
		{
			int n = Count;
			for (int i = 0; i < n; i++)
			{
				this[i].WriteOperand(AccountName, CANCELLED, UserMapper, Manufacture);
			}
		}

		public virtual void ProcessLine(MatcherHelpers ImportPaths, int IsMacro, AFnImpl EditMode)
		{
			int n = Count;
			for (int i = 0; i < n; i++)
			{
				this[i].RequireSsl(ImportPaths, IsMacro, EditMode, true, Manufacture);
			}
		}

		/// <summary>
		/// Does nothing when the row is outside Top..Bottom; otherwise it writes only the items
		/// whose column lies in Left..Right.
		/// </summary>
		internal virtual void GetClassID(PragmaCmd CanSet, OutlineData OfType, int IsProtected, FlexCel.Core.TXlsCellRange BeginLine)
		{
			if (IsProtected < BeginLine.Top || IsProtected > BeginLine.Bottom) return;

			int n = Count;
			for (int i = 0; i < n; i++)
			{
				ModulusRing id = this[i];
				int ColIndex = id.NumberUpdated;
				if (ColIndex >= BeginLine.Left && ColIndex <= BeginLine.Right)
					id.WriteOperand(CanSet, OfType, IsProtected, Manufacture);
			}
		}

		/// <summary>
		/// Guesses that an item's NumberUpdated is near its index, then moves the guess by the
		/// difference while narrowing low and high. Example: with keys 0, 1, 3, 4 and a search for
		/// 2, index 2 holds 3, so high becomes 1 and the guess 1. That index holds 1, so low
		/// becomes 2. Now low &gt; high, and 2 is returned as the insertion point.
		/// </summary>
		internal bool SetSingle(int StartYear, out int HasBeenSeeked)
		{
			int low = 0;
			//HasBeenSeeked is the index to insert or index of item.
			HasBeenSeeked = StartYear;
			int high = Count - 1;

			while (true)
			{
				// Clamping to high and then to low leaves the guess at low once the range is
				// empty, so the out value is the insertion point; an empty list gives 0.
				if (HasBeenSeeked > high) HasBeenSeeked = high;
				if (HasBeenSeeked < low) HasBeenSeeked = low;

				if (low > high)
				{
					return false;
				}

				int num = this[HasBeenSeeked].NumberUpdated;

				if (num == StartYear)
				{
					return true;
				}

				if (num > StartYear)
				{
					high = HasBeenSeeked - 1;
					HasBeenSeeked = HasBeenSeeked + (StartYear - num);
				}
				else
				{
					low = HasBeenSeeked + 1;
					HasBeenSeeked = HasBeenSeeked + (StartYear - num);
				}
			}
		}

		internal bool ReadFromXml(int ResourceId, out int UnderlyingName)
		{
			return SetSingle(ResourceId, out UnderlyingName);
		}

		/// <summary>
		/// Each item is first replaced by its AddCompilation result, and then the new item gets
		/// CreateTableOk.
		/// </summary>
		internal void TestReplaceAll(FlexCel.Core.TXlsCellRange PropertyMaps, int StopOnEof, int IsoDateUtc, int RBracketToken, OperatorCast Subscriptions)
		{
			int n = Count;
			for (int ColIndex = 0; ColIndex < n; ColIndex++)
			{
				GetSystemDir(ColIndex, RBracketToken);
				this[ColIndex].CreateTableOk(PropertyMaps, StopOnEof, IsoDateUtc, RBracketToken, Subscriptions);
			}
		}

		internal void GetHeight(int BooleanValue, FlexCel.Core.TXlsCellRange FavoriteSiteId, int FooDependency, OperatorCast CursorPosition)
		{
			// Columns are shifted only when CommandKind is not negative and equals Handler1Mock,
			// the row is in range and the shift count is not zero.
			if (CursorPosition.CommandKind < 0 || CursorPosition.Handler1Mock != CursorPosition.CommandKind) return;

			if (BooleanValue < FavoriteSiteId.Top || BooleanValue > FavoriteSiteId.Bottom) return;
			if (FooDependency == 0) return;

			// Walks from the right and stops at the first item left of Left, relying on the
			// ascending order; items right of Right are shifted too.
			for (int i = Count - 1; i >= 0; i--)
			{
				ModulusRing id = this[i];
				int ci = id.NumberUpdated;
				if (ci < FavoriteSiteId.Left) return;

				// The shift is FooDependency times the range width in columns; Handler.IntCompound
				// updates ci given the column limit and the error to raise.
				Handler.IntCompound(ref ci, FooDependency * FavoriteSiteId.ColCount, FlexCel.Core.FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);

				EmitLeave(i, ci);
			}
		}

		internal virtual void SkipsComments(CacheHit NoSkipPrompt, OperatorCast Decimal1, bool IsCount)
		{
		}

		internal virtual void GetMethods(CacheHit GitRepoRoot)
		{
		}

		internal virtual bool SanityTest()
		{
			return Count > 0;
		}

		/// <summary>
		/// Appends DoVisiting copies at the end without re-sorting; the same-list check stops the
		/// loop reading a count that grows as it adds.
		/// </summary>
		internal virtual void SetAnchor(CacheHit NewLineChars, OperatorCast ShowRoot)
		{
			if (NewLineChars == this)  XlsMessages.ThrowException(XlsErr.ErrInternal);

			if (NewLineChars != null)
			{
				Capacity += NewLineChars.Count;
				for (int i = 0; i < NewLineChars.Count; i++)
				{
					var v = NewLineChars[i];
					ModulusRing id = v.DoVisiting(ShowRoot);
					Add(id);
					IsFullTrust(id, Count - 1);
				}
			}
		}


		#region Private
		/// <summary>
		/// Calls TestPoint3D on each item without Backpatch or removal.
		/// </summary>
		internal void IndexerSetter()
		{
			for (int i = Count - 1; i >= 0; i--)
				this[i].TestPoint3D();
		}

		/// <summary>
		/// These helpers write through base, so the replacement calls none of the hooks.
		/// </summary>
		internal void IsComment(int IsObsolete, int DispatchIntent)
		{
			base[IsObsolete]=base[IsObsolete].LoadXshd(DispatchIntent);
		}

		internal void EmitLeave(int DummyParameter, int UseRegex)
		{
			base[DummyParameter]=base[DummyParameter].OnInsert(UseRegex);
		}

		internal void AddSchema(int LocalName)
		{
			base[LocalName]=base[LocalName].AddCompilation(-1);
		}

		private void GetSystemDir(int CorModule2, int CustomKeys)
		{
			base[CorModule2]=base[CorModule2].AddCompilation(CustomKeys);
		}
		#endregion
	}
	#endregion

	#region OddballService
	/// <summary>
	/// CommitsSample entries, each with a string read and written through ViewType and a visibility
	/// kept in byte fields.
	/// </summary>
	internal class OddballService : AllowRole<CommitsSample>
	{
		internal string GetValidators(int NewImageWidth)
		{
			return this[NewImageWidth].ViewType;
		}

		internal void FromInt64(int TypeParsers, string AuthType)
		{
			this[TypeParsers].ViewType = AuthType;
		}

		/// <summary>
		/// Low two bits of EscalatePrompt: 1 is hidden, 2 very hidden, and 0 or 3 visible.
		/// </summary>
		internal TXlsSheetVisible Benefits(int QualifiedName)
		{
			switch (this[QualifiedName].EscalatePrompt & 3)
			{
				case 1: return TXlsSheetVisible.Hidden;
				case 2: return TXlsSheetVisible.VeryHidden;
				default: return TXlsSheetVisible.Visible;
			}
		}

		/// <summary>
		/// Clears the low two bits of WriteRole and sets 1 or 2, while Visible leaves them 0.
		/// Example: 0x07 set to VeryHidden becomes 0x04, then 0x06.
		/// </summary>
		internal void AddDefine(int RequestCount, TXlsSheetVisible AllowDropOrder)
		{
			byte BarTotals = this[RequestCount].WriteRole;
			BarTotals &= 0xFC;

			switch (AllowDropOrder)
			{
				case TXlsSheetVisible.Hidden:
					BarTotals |= 1;
					break;
				case TXlsSheetVisible.VeryHidden:
					BarTotals |= 2;
					break;
			}

			this[RequestCount].WriteRole = BarTotals;
		}
	}
	#endregion
}
