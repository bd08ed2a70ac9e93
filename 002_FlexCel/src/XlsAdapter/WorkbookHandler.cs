/*
 * Keeps ordered, indexed collections of workbook items. A generic list wrapper tracks whether it
 * is sorted and whether it has changed, and its subclasses add lazy sorting with binary search or
 * 1-based renumbering. FieldFill holds SchemaScope entries and builds a lookup by FoundAsset step
 * by step, adding only the entries appended since the previous lookup. TextAlignment indexes
 * TailWriter items by case-insensitive name, as chains of same-named items, and by position, with
 * a sorted list of the 1024-wide blocks that hold positions. Items whose position is not yet known
 * wait in a pending list that each position lookup or removal resolves first.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Security;
using System.Diagnostics;
using System.Collections;

namespace FlexCel.XlsAdapter
{
	#region ProviderTypes
	internal class ProviderTypes<T> where T: HardEncoder
	{
		protected List<T> Dynamic;
		protected IComparer<T> Level4;
		/// <summary>
		/// True only after Accept sorts with Level4; ParseOptions resets it because appending can
		/// break the order, while insert and set leave it as it is.
		/// </summary>
		protected bool LessEqual;
		/// <summary>
		/// Set by every mutation and cleared only by BrowserFixture.FromBgr, so it means the stored
		/// order numbers may be stale.
		/// </summary>
		protected bool Translations;

		internal ProviderTypes()
		{
			LessEqual = false;
			Dynamic = new List<T>();
		}

		internal void ParseOptions(T GoToFileReturn)
		{
			Dynamic.Add(GoToFileReturn);
			LessEqual = false;
			Translations = true;
		}

		/// <summary>
		/// The sorted flag is kept, so later binary searches stay valid only if the index preserves
		/// the order, such as the insertion point returned by GetDescription or CheckCount.
		/// </summary>
		internal void OnValidate(int IsAccepted, T Stylesheet)
		{
			Dynamic.Insert(IsAccepted, Stylesheet);
			Translations = true;
		}

		protected void ToProper(T ConferenceDao, int RequiresSSL)
		{
			Dynamic[RequiresSSL] = ConferenceDao;
			Translations = true;
		}

		internal T this[int OriginalItems]
		{
			get
			{
				return Dynamic[OriginalItems];
			}
			set
			{
				ToProper(value, OriginalItems);
			}
		}

		internal int Privacy
		{
			get
			{
				 return Dynamic.Count;
			}
		}

		/// <summary>
		/// Forwards the same arguments to each element in list order; GetNextSegment and
		/// CommonMethods follow the same pattern.
		/// </summary>
		internal void AtomDollar1(TXlsCellRange Permissions, int SourceIds, int IsUnicodeClass, MvxImageCache TextVersion, bool MappedId)
		{
			for (int i = 0; i < Privacy; i++)
			{
				this[i].OpenUndoGroup(Permissions, SourceIds, IsUnicodeClass, TextVersion, MappedId);
			}
		}

		internal void GetNextSegment(TXlsCellRange EventDate, int AdminDistrict2, int AsBsonDocument, MvxImageCache StartCalled)
		{
			for (int i = 0; i < Privacy; i++)
			{
				this[i].LookupMethod(EventDate, AdminDistrict2, AsBsonDocument, StartCalled);
			}
		}

		internal void CommonMethods(string WhenEmpty, string FireTimeUtc)
		{
			for (int i = 0; i < Privacy; i++)
			{
				this[i].TryRead(WhenEmpty, FireTimeUtc);
			}
		}

		/// <summary>
		/// Level4 is assigned only by subclasses; when it is null, List.Sort falls back to the
		/// default comparer for T.
		/// </summary>
		internal void Accept()
		{
			Dynamic.Sort(Level4);
			LessEqual = true;
			Translations = true;
		}

		internal void GetBinder(int TypeNames)
		{
			Dynamic.RemoveAt(TypeNames);
			Translations = true;
		}

		/// <summary>
		/// Removal by value leaves the sorted flag but marks positions for renumbering.
		/// </summary>
		internal void EndFile(T MemberNames)
		{
			Dynamic.Remove(MemberNames);
			Translations = true;
		}

	}
	#endregion ProviderTypes
	#region FieldFill
	/// <summary>
	/// Entries stay in insertion order in RxObject, and DoKeywordRole maps FoundAsset to an entry.
	/// Conventional counts how many list entries the map already covers, so each lookup indexes
	/// only newer entries.
	/// </summary>
	internal class FieldFill
	{
		#region Variables
		private readonly ProviderTypes<SchemaScope> RxObject;
		private Dictionary<int, SchemaScope> DoKeywordRole;
		private int Conventional;
		private readonly Lock GradientInput = new Lock();
		#endregion Variables
		#region Constructors
		internal FieldFill()
		{
			RxObject = new ProviderTypes<SchemaScope>();

		}
		#endregion Constructors

		#region Methods

		internal void ObjectConstant(SchemaScope Performers)
		{
			RxObject.ParseOptions(Performers);
		}

		internal void PageEvery()
		{
			for (int i = 0; i < RxObject.Privacy; i++)
			{
				RxObject[i].Editor.GetBlobImpl();
			}
		}

		internal void ReleaseContext(MvxImageCache JobFiles)
		{
			for (int i = 0; i < RxObject.Privacy; i++)
			{
				RxObject[i].Editor.PromptToReshow(JobFiles);
			}
		}


		internal void GetRepository(GcStats NameFullPath)
		{
			for (int i = 0; i < RxObject.Privacy; i++)
			{
				RxObject[i].Editor.AddPolygon(NameFullPath);
			}
		}

		#endregion Methods

		public int Member1
		{
			get
			{
				return RxObject.Privacy;
			}
		}

		#region XlsxEnrichMethods
		internal void GetLines2(TXlsCellRange ContainerPath, int DoToken, int HasFixedSize, MvxImageCache ReadRole, bool HasThis)
		{
			RxObject.AtomDollar1(ContainerPath, DoToken, HasFixedSize, ReadRole, HasThis);
		}

		internal void GetStoryboard(TXlsCellRange ModifierType, int LocalSettings, int GroupType, MvxImageCache IsNewSlot)
		{
			RxObject.GetNextSegment(ModifierType, LocalSettings, GroupType, IsNewSlot);
		}

		internal void TestVersion123(string JoinConditions, string HashAlgorithm)
		{
			RxObject.CommonMethods(JoinConditions, HashAlgorithm);
		}

		/// <summary>
		/// Null is ignored. The entry leaves both the list and the map, and the covered count drops
		/// by one but never below zero.
		/// </summary>
		internal void MapWithRemap3(SchemaScope SensorReading)
		{
			if (SensorReading == null) return;

			RxObject.EndFile(SensorReading);
			if (DoKeywordRole != null) DoKeywordRole.Remove(SensorReading.FoundAsset);

			if (Conventional > 0) Conventional--;
		}

		internal SchemaScope this[int IsLarge]
		{
			get 
			{
				return RxObject[IsLarge];
			}
		}

		/// <summary>
		/// Only the building of the map is locked. The loop runs from the last entry down to
		/// Conventional, so only new entries are added. For example, with Privacy 5 and
		/// Conventional 3, it indexes 4 and then 3 and sets Conventional to 5. Among the new
		/// entries, the lowest index wins on a duplicate FoundAsset because it is written last.
		/// </summary>
		internal SchemaScope SetShowDiskLoc(int TextBackground)
		{
			SchemaScope ret;
			lock (GradientInput)
			{
				if (DoKeywordRole == null) DoKeywordRole = new Dictionary<int, SchemaScope>();
				for (int i = RxObject.Privacy - 1; i >= Conventional; i--)
				{
					DoKeywordRole[RxObject[i].FoundAsset] = RxObject[i];
				}
				Conventional = RxObject.Privacy;
			}
			if (DoKeywordRole.TryGetValue(TextBackground, out ret)) return ret;
			return null;
		}
		#endregion //XlsxEnrichMethods
	}

	#endregion
	#region Hash Index Sub Classes

	/// <summary>
	/// Node of a singly linked chain holding every TailWriter that shares one name.
	/// </summary>
	internal class RedFoo
	{
		public TailWriter KillCursors;
		public RedFoo Asset2;
	}
	#endregion

	#region TextAlignment
	/// <summary>
	/// DefaultHorSize holds items whose position was negative when added. AddAfterSelf moves them
	/// into RouteInvoker once they have a position.
	/// </summary>
	internal class TextAlignment
	{
		readonly Dictionary<string, RedFoo> GpmodiSize;
		readonly Dictionary<long, TailWriter> RouteInvoker;
		readonly List<int> Outgoing;
		readonly List<TailWriter> DefaultHorSize;

		public TextAlignment()
		{
			GpmodiSize = new Dictionary<string, RedFoo>(StringComparer.OrdinalIgnoreCase);
			RouteInvoker = new Dictionary<long, TailWriter>();
			Outgoing = new List<int>();
			DefaultHorSize = new List<TailWriter>();
		}

		/// <summary>
		/// A negative position defers the item; otherwise its block is recorded and the position is
		/// mapped, replacing any earlier item at the same position.
		/// </summary>
		internal void MinusOperator(TailWriter IsDefaultValue)
		{
			long pos = IsDefaultValue.MyClassCleanup();
			if (pos < 0)
			{
				DefaultHorSize.Add(IsDefaultValue);
				return;
			}
			ReadOffset(pos);
			RouteInvoker[pos] = IsDefaultValue;
		}

		/// <summary>
		/// Block number is position divided by 1024, so position 2500 gives block 2. The complement
		/// of a failed binary search is the insertion point, which keeps Outgoing sorted with no
		/// duplicates.
		/// </summary>
		private void ReadOffset(long IsAbsoluteUri)
		{
			int block = (int)(IsAbsoluteUri/1024);
			int Position = Outgoing.BinarySearch(block);
			if (Position < 0)
			{
				Outgoing.Insert(~Position, block);
			}
		}

		/// <summary>
		/// Items with a null or empty name are not indexed. A new item goes second in an existing
		/// chain and the head stays: adding A, then B, then C gives A, C, B.
		/// </summary>
		internal void LayersChanged(TailWriter Pooled)
		{
			if (string.IsNullOrEmpty(Pooled.CurrentPC)) return;
			RedFoo newEntry = new RedFoo();
			newEntry.KillCursors = Pooled;
			RedFoo theList;
			if (GpmodiSize.TryGetValue(Pooled.CurrentPC, out theList))
			{
				newEntry.Asset2 = theList.Asset2;
				theList.Asset2 = newEntry;
			}
			else
			{
				newEntry.Asset2 = null;
				GpmodiSize.Add(Pooled.CurrentPC, newEntry);
			}
		}

		/// <summary>
		/// Pending items are resolved first so the block check below sees every known position.
		/// </summary>
		internal void ImageSections(long NuSpec)
		{
			AddAfterSelf();
			RouteInvoker.Remove(NuSpec);
			HandleRequest((int)(NuSpec /1024));
		}

		/// <summary>
		/// The block stays listed while any remaining position falls in it; this is a linear scan
		/// over all keys.
		/// </summary>
		private void HandleRequest(int OverflowAction)
		{
			if (RouteInvoker.Count==0)
				return;

			foreach (long key in RouteInvoker.Keys)
			{
				if ((int)(key/1024)==OverflowAction) return;
			}

			int Position = Outgoing.BinarySearch(OverflowAction);
			if (Position >= 0 && Position < Outgoing.Count) Outgoing.RemoveAt(Position);
		}

		/// <summary>
		/// The item is found by reference within its name chain. A middle node is unlinked from its
		/// predecessor. When the head is removed, the key is re-added with the next node, or
		/// dropped if the chain is empty.
		/// </summary>
		internal void SetUnchecked(TailWriter ErrorMessage)
		{
			AddAfterSelf();
			if (ErrorMessage == null || string.IsNullOrEmpty(ErrorMessage.CurrentPC)) return;
			RedFoo TheItems;
			if (!GpmodiSize.TryGetValue(ErrorMessage.CurrentPC, out TheItems)) return;
			RedFoo L = TheItems;
			RedFoo P = null;

			while (L !=null)
			{
				if (object.ReferenceEquals(L.KillCursors, ErrorMessage)) break;
				P = L;
				L = L.Asset2;
			}
			if (L == null) return;
			if (P != null)
			{
				P.Asset2 = L.Asset2;
				return;
			}

			RedFoo NewF = L.Asset2;
			GpmodiSize.Remove(ErrorMessage.CurrentPC);
			if (NewF != null) GpmodiSize.Add(ErrorMessage.CurrentPC, NewF);
		}

		/// <summary>
		/// Each pending item must now report a position; -1 raises an internal error. The list is
		/// cleared after all of them are moved.
		/// </summary>
		private void AddAfterSelf()
		{
			foreach (TailWriter fr in DefaultHorSize)
			{
				long pos = fr.MyClassCleanup();
				if (pos == -1) FlxMessages.ThrowException(FlxErr.ErrInternal);
				RouteInvoker[pos] = fr;
				ReadOffset(pos);
			}
			DefaultHorSize.Clear();
		}

		internal string GetIndexName(string Flags32)
		{
			if (Flags32 == null) return null;

			RedFoo theList;
			if (!GpmodiSize.TryGetValue(Flags32, out theList)) return null;
			if (theList.Asset2 != null) return null;
			return '@' + Flags32;
		}

		/// <summary>
		/// Same uniqueness rule as GetIndexName: a shared name returns null instead of choosing one
		/// of the items.
		/// </summary>
		internal TailWriter FindEnumValue(string Progress)
		{
			RedFoo theList;
			if (!GpmodiSize.TryGetValue(Progress, out theList)) return null;
			if (theList.Asset2 != null) return null;
			return theList.KillCursors;
		}

		/// <summary>
		/// Text that KVPair.Execute cannot turn into a position, or a position with no item, yields
		/// null.
		/// </summary>
		internal TailWriter DeleteConfirm(string Details)
		{
			AddAfterSelf();
			long Pos;
			if (!FlexCel.Core.KVPair.Execute(Details, out Pos)) return null;
			TailWriter TheRow;
            if (!RouteInvoker.TryGetValue(Pos, out TheRow)) return null;
			return TheRow;
		}

		internal TailWriter Overwrite(long OnceProperties)
		{
			AddAfterSelf();
			TailWriter TheRow;
			if (!RouteInvoker.TryGetValue(OnceProperties, out TheRow)) return null;
			return TheRow;
		}

		/// <summary>
		/// Returns a copy of the block numbers in ascending order.
		/// </summary>
		internal int[] AddDevice()
		{
			return Outgoing.ToArray();
		}
		
	}
	#endregion
	#region Sub Classes
	/// <summary>
	/// Sorted by the ClaimsRequest comparer; Animating is a single probe object that each search
	/// reuses by setting its LevelOrdinal.
	/// </summary>
	internal class ImageMetadata : ProviderTypes<QnAMakerModule>
	{
		readonly QnAMakerModule Animating = new QnAMakerModule(0);

		internal ImageMetadata()
		{
			Level4 = IEnumeratorOfT;
		}

		/// <summary>
		/// Sorts first if the list is not known to be sorted. Resource gets the match index or the
		/// insertion point. For example, with ordinals 10, 20 and 30, searching for 25 returns
		/// false with Resource 2.
		/// </summary>
		internal bool GetDescription(long BaseIdentifier, out int Resource)
		{
			if (!LessEqual) Accept();
			Animating.LevelOrdinal = BaseIdentifier;
			Resource = Dynamic.BinarySearch(0, Dynamic.Count, Animating, Level4);
			bool Ret = Resource >= 0;
			if (Resource < 0) Resource = ~Resource;
			return Ret;
		}

		private static readonly ClaimsRequest IEnumeratorOfT = new ClaimsRequest();
	}

	/// <summary>
	/// Null sorts before any item; otherwise items are ordered by EndDateTime.
	/// </summary>
	internal class HtmlStylizer : IComparer<TailWriter>
	{
		public int Compare(TailWriter SelectionPath, TailWriter NoSpellCheck)
		{
			if (SelectionPath == null) return (NoSpellCheck==null) ? 0: -1;
			if (NoSpellCheck == null) return 1;
			return SelectionPath.EndDateTime.CompareTo(NoSpellCheck.EndDateTime);
		}
	}

	internal class BrowserFixture : ProviderTypes<TailWriter>
	{
		internal BrowserFixture()
		{
			Level4 = TestContent;
		}

		/// <summary>
		/// Works like GetDescription, but builds a new probe TailWriter from NextRowKey on each
		/// call.
		/// </summary>
		internal bool CheckCount(int NextRowKey, ref int OptionalValue)
		{
			if (!LessEqual) Accept();
			OptionalValue = Dynamic.BinarySearch(0, Dynamic.Count, new TailWriter(NextRowKey), Level4);
			bool Ret = OptionalValue >= 0;
			if (OptionalValue < 0) OptionalValue = ~OptionalValue;
			return Ret;
		}

		/// <summary>
		/// Writes 1-based positions into LastStage, so three items get 1, 2 and 3. It is skipped
		/// when nothing has changed since the last renumbering.
		/// </summary>
		internal void FromBgr()
		{
			if (!Translations) return;
			for (int i = 0; i < Privacy; i++)
			{
				Dynamic[i].LastStage = i + 1;
			}
			Translations = false;
		}

        private static readonly HtmlStylizer TestContent = new HtmlStylizer();
	}

	/// <summary>
	/// PerfCount holds every item; ChangedIfNotNull holds only those added with BaseMarkTask set.
	/// </summary>
	internal class SimpleCommand
	{
		/// <summary>
		/// Removal from the subset depends on GetFieldsImpl at removal time, not on the flag given
		/// when the item was added.
		/// </summary>
		public void IsIgnoredType(TailWriter DBDatabase)
		{
			PerfCount.EndFile(DBDatabase);
			if (DBDatabase.GetFieldsImpl())
				ChangedIfNotNull.EndFile(DBDatabase);
		}

		public void StartDelayed(TailWriter DurationType, bool BaseMarkTask)
		{
			PerfCount.ParseOptions(DurationType);
			if (BaseMarkTask)
				ChangedIfNotNull.ParseOptions(DurationType);
		}

		private readonly BrowserFixture PerfCount= new BrowserFixture();
		private readonly BrowserFixture ChangedIfNotNull= new BrowserFixture();

		public int CanToggle
		{
			get
			{
				return PerfCount.Privacy;
			}
		}

		public int Symmetry
		{
			get
			{
				return ChangedIfNotNull.Privacy;
			}
		}

		public TailWriter OnFinish(int IsAlive)
		{
			return ChangedIfNotNull[IsAlive];
		}

		public TailWriter ClassNameTest(int PreRequestHook)
		{
			return PerfCount[PreRequestHook];
		}

		/// <summary>
		/// Renumbers only the full list; positions in the subset list are not refreshed here.
		/// </summary>
		public void ParseThreeGate()
		{
			PerfCount.FromBgr();
		}


	}

	internal class JEnumerable : ReplDelegate
	{
		#region Constructors
		public JEnumerable(StateMachine SkipFinally, TryFinally HttpWebRequest, Department EndCharacters, NewsSkillState SpaRoom7): base(SkipFinally, HttpWebRequest, EndCharacters, SpaRoom7) {}
		#endregion Constructors
	}

	/// <summary>
	/// Subclasses supply GetRegion, UpdateCaret and AllTaskGroups; FromUInt32 does nothing unless
	/// overridden.
	/// </summary>
	internal abstract class LongConstant : ReplDelegate
	{
		protected LongConstant(StateMachine ErrorReporting, TryFinally RemainingSeats, Department SpaRoom9, NewsSkillState WebsiteUrl): base(ErrorReporting, RemainingSeats, SpaRoom9, WebsiteUrl) {}
		internal abstract bool GetRegion(QnAMakerModule OrderDetails);

		internal abstract void UpdateCaret();

		internal abstract void AllTaskGroups(int ClassOrder, int IsoDateUtc, MvxImageCache ValueOne);

        internal virtual void FromUInt32(Promise CurrentLayout) {}
	}

	#endregion
}
