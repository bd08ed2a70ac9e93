using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Type1Point3<T> where T: JsonToken
	{
		private MongoException<T> CaretOpacity;

		/// <summary>
		/// The first item creates the root. Later adds may replace the root when an item falls
		/// outside its box.
		/// </summary>
		public void LineUp3(T OrderbyToken)
		{
			if (CaretOpacity == null)
			{
				CaretOpacity = new MongoException<T>(OrderbyToken);
				return;
			}

			CaretOpacity = CaretOpacity.ToRgbColor(OrderbyToken);
		}


		/// <summary>
		/// Returns null with a null box when nothing has been added.
		/// </summary>
		public List<T> SkipWhiteSpace(int WrappedMap, int ConstructorMap, out JsonToken JobFiles)
		{
			if (CaretOpacity == null)
			{
				JobFiles = null;
				return null;
			}

			return CaretOpacity.FindByCode(WrappedMap, ConstructorMap, out JobFiles);
		}

		internal void WriteEnumValue()
		{
			CaretOpacity = null;
		}

		internal void EmitSideEffect(int IndentEnumBody, int OriginalObject, int GroupByAlias, int CurrentPC, bool LongValue, Action<T> RequestOptions)
		{
			if (CaretOpacity == null) return;
			CaretOpacity.SerializeList(IndentEnumBody, OriginalObject, GroupByAlias, CurrentPC, LongValue, RequestOptions);
		}
	}

	internal class MongoException<T> where T : JsonToken
	{
		private const int MapFunc = 10;
		private int OpenIdProvider;
		private int STRINGTABLE;
		private int PIMapping;
		private int MemTable;

		private List<T> ThreadPattern;
		private T[] JumpListRaw; //Cheaper than a list

		private int AutoHideSize;

		private MongoException<T> Timezone;
		private MongoException<T> MD5Hash;
		private MongoException<T> WriteRes;
		private MongoException<T> ThumbMaxSize;

		public MongoException(T IsSingleLine)
		{
			// A leaf node: items go into this fixed array until it fills, then the node splits
			// into four quadrants.
			JumpListRaw = new T[MapFunc];
			JumpListRaw[0] = IsSingleLine;
			AutoHideSize = 1;

			OpenIdProvider = IsSingleLine.BtnClose;
			STRINGTABLE = IsSingleLine.ZoneNumeric;
			PIMapping = IsSingleLine.InlineField;
			MemTable = IsSingleLine.CachePosition;
		}

		public MongoException(T CurrentSchemas, int TheProperty, int ReadMode, int InDocument, int CanSet)
		{
			JumpListRaw = new T[MapFunc];
			JumpListRaw[0] = CurrentSchemas;
			AutoHideSize = 1;

			OpenIdProvider = TheProperty;
			STRINGTABLE = ReadMode;
			PIMapping = InDocument;
			MemTable = CanSet;
		}

		public MongoException(T CurrentKey, MongoException<T> Streamable)
		{
			OpenIdProvider = CurrentKey.BtnClose;
			STRINGTABLE = CurrentKey.ZoneNumeric;
			PIMapping = CurrentKey.InlineField;
			MemTable = CurrentKey.CachePosition;

			// The parent's box is the union of the new item and the old root, aligned by
			// SplitValues. The old root must then fall entirely inside exactly one quadrant. If it
			// doesn't, the tree can't be linked and an internal error is raised.
			IsEvaluator(Streamable);
			SplitValues();

			ThreadPattern = new List<T>();
			ThreadPattern.Add(CurrentKey);
			int i, j;
			ForwardChar4(out i, out j);

			if (Streamable.MemTable <= j)
			{
				if (Streamable.PIMapping <= i) { Timezone = Streamable; return; }
				if (Streamable.OpenIdProvider > i) { WriteRes = Streamable; return; }
			}
			else if (Streamable.STRINGTABLE > j)
			{
				if (Streamable.PIMapping <= i) { MD5Hash = Streamable; return; }
				if (Streamable.OpenIdProvider > i) { ThumbMaxSize = Streamable; return; }
			}
			WebApiConfig.BatchImpl(XlsErr.ErrInternal);
		}

		internal MongoException<T> ToRgbColor(T FooValue)
		{
			if (JumpListRaw != null)
			{
				// A null JumpListRaw means this node has already split, so this branch only runs
				// on leaves. The bounds grow to take in the new item, so a leaf's box always
				// encloses all its items.
				JumpListRaw[AutoHideSize] = FooValue;
				AutoHideSize++;
				if (FooValue.BtnClose < OpenIdProvider) OpenIdProvider = FooValue.BtnClose;
				if (FooValue.ZoneNumeric < STRINGTABLE) STRINGTABLE = FooValue.ZoneNumeric;
				if (FooValue.InlineField > PIMapping) PIMapping = FooValue.InlineField;
				if (FooValue.CachePosition > MemTable) MemTable = FooValue.CachePosition;

				// At MapFunc (10) items the leaf splits. SplitValues first aligns the bounds to a
				// power-of-two square, then TestPing pushes the buffered items down into the
				// quadrants.
				if (AutoHideSize < MapFunc) return this;

				SplitValues();
				TestPing();
				AutoHideSize = 0;
				JumpListRaw = null;
				return this;
			}

			// The item fits wholly inside this node, so it goes into the subtree. Otherwise a new
			// parent is built around this node, and the caller must keep the returned node as the
			// new root.
			if (FooValue.BtnClose >= OpenIdProvider && FooValue.InlineField <= PIMapping && FooValue.ZoneNumeric >= STRINGTABLE && FooValue.CachePosition <= MemTable)
			{
				int i, j;
				ForwardChar4(out i, out j);
				AddAction(i, j, FooValue);
				return this;
			}

			return new MongoException<T>(FooValue, this);
		}

		private void TestPing()
		{
			int i, j;
			ForwardChar4(out i, out j);
			for (int k = 0; k < AutoHideSize; k++)
			{
				T e = JumpListRaw[k];
				AddAction(i, j, e);
			}
		}

		private void AddAction(int CanvasSize, int HandlerFactory, T NoElement)
		{
			// A node whose span is a single unit on either axis can't be divided further, so
			// everything in it stays in ThreadPattern.
			if (PIMapping > OpenIdProvider && MemTable > STRINGTABLE)
			{
				// An item goes down into a quadrant only if it lies entirely on one side of both
				// midpoints. Items that straddle a midpoint stay on this node in ThreadPattern.
				if (NoElement.CachePosition <= HandlerFactory)
				{
					// Each quadrant gets the half of the box on its side of the midpoint. For a
					// 0..7 span with midpoint 3, the halves are 0..3 and 4..7.
					if (NoElement.InlineField <= CanvasSize) { PopLast(ref Timezone, NoElement, OpenIdProvider, STRINGTABLE, CanvasSize, HandlerFactory); return; }
					if (NoElement.BtnClose > CanvasSize) { PopLast(ref WriteRes, NoElement, CanvasSize + 1, STRINGTABLE, PIMapping, HandlerFactory); return; }
				}
				else if (NoElement.ZoneNumeric > HandlerFactory)
				{
					if (NoElement.InlineField <= CanvasSize) { PopLast(ref MD5Hash, NoElement, OpenIdProvider, HandlerFactory + 1, CanvasSize, MemTable); return; }
					if (NoElement.BtnClose > CanvasSize) { PopLast(ref ThumbMaxSize, NoElement, CanvasSize + 1, HandlerFactory + 1, PIMapping, MemTable); return; }
				}
			}

			if (ThreadPattern == null) ThreadPattern = new List<T>();
			ThreadPattern.Add(NoElement);
		}

		/// <summary>
		/// This creates the child on first use. If the item fits the existing child, it is added
		/// there. Otherwise a new node is built around the child and the item, and it takes the
		/// child's place.
		/// </summary>
		private void PopLast(ref MongoException<T> ILOffset, T WriteCount3, int PassedModules, int ImportAction, int AddAccessor, int CommandRunner)
		{
			if (ILOffset == null)
				ILOffset = new MongoException<T>(WriteCount3, PassedModules, ImportAction, AddAccessor, CommandRunner);
			else if (HasBodyData(ILOffset, WriteCount3.BtnClose, WriteCount3.ZoneNumeric, WriteCount3.InlineField, WriteCount3.CachePosition))
				ILOffset.ToRgbColor(WriteCount3);
			else
				ILOffset = new MongoException<T>(WriteCount3, ILOffset);
		}

		private bool HasBodyData(MongoException<T> AsInt32, int BuildNumber, int BlargMinus2, int EffectiveName, int SendQueueSize)
		{
			return BuildNumber >= AsInt32.OpenIdProvider && EffectiveName <= AsInt32.PIMapping && BlargMinus2 >= AsInt32.STRINGTABLE && SendQueueSize <= AsInt32.MemTable;
		}

		private void IsEvaluator(MongoException<T> EntireSurface)
		{
			if (OpenIdProvider > EntireSurface.OpenIdProvider) OpenIdProvider = EntireSurface.OpenIdProvider;
			if (STRINGTABLE > EntireSurface.STRINGTABLE) STRINGTABLE = EntireSurface.STRINGTABLE;
			if (PIMapping < EntireSurface.PIMapping) PIMapping = EntireSurface.PIMapping;
			if (MemTable < EntireSurface.MemTable) MemTable = EntireSurface.MemTable;
		}

		/// <summary>
		/// This widens the box to a square whose side is a power of two and whose edges are
		/// multiples of that side. For example, min 3 and max 5 on both axes give a span of 3,
		/// rounded up to 4. The aligned 4-box 0..3 ends before 5, so the side doubles to 8 and the
		/// bounds become 0..7.
		/// </summary>
		public void SplitValues()
		{
			int maxDif = Math.Max(MemTable - STRINGTABLE, PIMapping - OpenIdProvider) + 1;
			maxDif = MongoException<T>.AddAll(maxDif);

			int newmax = (STRINGTABLE / maxDif) * maxDif + (maxDif - 1);
			int newmin = (OpenIdProvider / maxDif) * maxDif + (maxDif - 1);

			while (newmin < PIMapping || newmax < MemTable)
			{
				maxDif <<= 1;

				newmax = (STRINGTABLE / maxDif) * maxDif + (maxDif - 1);
				newmin = (OpenIdProvider / maxDif) * maxDif + (maxDif - 1);
			}

			MemTable = newmax;
			PIMapping = newmin;
			STRINGTABLE = MemTable + 1 - maxDif;
			OpenIdProvider = PIMapping + 1 - maxDif;
		}

		/// <summary>
		/// Rounds up to the next power of two: 5 becomes 8 and 8 stays 8. Valid for positive inputs
		/// up to 2^30.
		/// </summary>
		private static int AddAll(int RequiredText)
		{
			RequiredText--;
			RequiredText |= RequiredText >> 1;
			RequiredText |= RequiredText >> 2;
			RequiredText |= RequiredText >> 4;
			RequiredText |= RequiredText >> 8;
			RequiredText |= RequiredText >> 16;
			RequiredText++;
			return RequiredText;
		}

		/// <summary>
		/// Returns the items stored on every node along the path to the cell, not only the items
		/// that contain it. Callers must still test each candidate. Images receives the box of the
		/// deepest node reached; the result holds for any cell inside that box. Both are null if
		/// the cell is outside the tree.
		/// </summary>
		internal List<T> FindByCode(int ArgTypes, int Uppercase, out JsonToken Images)
		{
			if (ArgTypes < OpenIdProvider || ArgTypes > PIMapping || Uppercase < STRINGTABLE || Uppercase > MemTable)
			{
				Images = null;
				return null;
			}

			Images = new JsonToken(OpenIdProvider, STRINGTABLE, PIMapping, MemTable);
			List<T> Result = new List<T>();

			DrawGrid(ArgTypes, Uppercase, Images, Result);
			return Result;
		}

		private void DrawGrid(int StateUrl, int NegativeOne, JsonToken MethodHandle, List<T> ParentTreeView)
		{
			if (ThreadPattern != null) ParentTreeView.AddRange(ThreadPattern);
			if (JumpListRaw != null)
			{
				for (int i = 0; i < AutoHideSize; i++) ParentTreeView.Add(JumpListRaw[i]);
				return;
			}

			MongoException<T> Node = OpenNextPage(StateUrl, NegativeOne, MethodHandle);
			if (Node != null) Node.DrawGrid(StateUrl, NegativeOne, MethodHandle, ParentTreeView);
		}

		/// <summary>
		/// This narrows BuiltinType to the chosen quadrant's bounds as the search descends, so the
		/// box ends up as the region the returned list covers.
		/// </summary>
		private MongoException<T> OpenNextPage(int UrlReferrer, int MailAddress, JsonToken BuiltinType)
		{
			int i, j;
			ForwardChar4(out i, out j);

			if (UrlReferrer <= i)
			{
				BuiltinType.InlineField = i;
				if (MailAddress <= j)
				{
					BuiltinType.CachePosition = j;
					return Timezone;
				}
				else
				{
					BuiltinType.ZoneNumeric = j + 1;
					return MD5Hash;
				}
			}
			else
			{
				BuiltinType.BtnClose = i + 1;
				if (MailAddress <= j)
				{
					BuiltinType.CachePosition = j;
					return WriteRes;
				}
				else
				{
					BuiltinType.ZoneNumeric = j + 1;
					return ThumbMaxSize;
				}
			}
		}

		/// <summary>
		/// These are the last indexes of the lower halves. With bounds 0..7 the result is
		/// (7+0+1)/2-1 = 3, so the lower half is 0..3.
		/// </summary>
		private void ForwardChar4(out int SubProperty2, out int IsHealthy)
		{
			SubProperty2 = (PIMapping + OpenIdProvider + 1) / 2 - 1;
			IsHealthy = (MemTable + STRINGTABLE + 1) / 2 - 1;
		}

		/// <summary>
		/// The arguments are the query area as (first-axis min, second-axis min, first-axis max,
		/// second-axis max). Subtrees that don't overlap it are skipped without visiting their
		/// items.
		/// </summary>
		internal void SerializeList(int TestDatabase, int Credentials, int IntValues, int MethodInfos, bool NativeColor, Action<T> MoreBlarg)
		{
			if (IntValues < OpenIdProvider || TestDatabase > PIMapping || MethodInfos < STRINGTABLE || Credentials > MemTable) return;
			WithProfile(TestDatabase, Credentials, IntValues, MethodInfos, NativeColor, MoreBlarg);
		}

		private void WithProfile(int DataSize, int Partitions, int ServicePath, int IsAbsoluteUrl, bool Rollovers, Action<T> IsSecure)
		{
			if (ThreadPattern != null)
			{
				for (int i = 0; i < ThreadPattern.Count; i++)
				{
					if (ThreadPattern[i].ResolveIn(DataSize, Partitions, ServicePath, IsAbsoluteUrl, Rollovers))
						IsSecure(ThreadPattern[i]);
				}
			}

			if (JumpListRaw != null)
			{
				for (int i = 0; i < JumpListRaw.Length; i++)
				{
					// The leaf array is filled from the front, so the first null marks the end of
					// the items.
					if (JumpListRaw[i] == null) break;
					if (JumpListRaw[i].ResolveIn(DataSize, Partitions, ServicePath, IsAbsoluteUrl, Rollovers))
						IsSecure(JumpListRaw[i]);
				}

				return;
			}

			if (Timezone != null) Timezone.SerializeList(DataSize, Partitions, ServicePath, IsAbsoluteUrl, Rollovers, IsSecure);
			if (MD5Hash != null) MD5Hash.SerializeList(DataSize, Partitions, ServicePath, IsAbsoluteUrl, Rollovers, IsSecure);
			if (WriteRes != null) WriteRes.SerializeList(DataSize, Partitions, ServicePath, IsAbsoluteUrl, Rollovers, IsSecure);
			if (ThumbMaxSize != null) ThumbMaxSize.SerializeList(DataSize, Partitions, ServicePath, IsAbsoluteUrl, Rollovers, IsSecure);
		}

	}

	internal class Platform
	{
		#region Protected fields
		
		/// <summary>
		/// Holds an ordered list of StageEntries
		/// </summary>
		protected List<StageEntry> StateDef;
		
		/// <summary>
		/// Flags whether the list is sorted
		/// </summary>
		protected bool Plugin;
		#endregion

		internal Platform()
		{
			Plugin = false;
			StateDef = new List<StageEntry>();
		}

		#region Helper methods
		/// <summary>
		/// Releases the resources used by the elements in this list.
		/// </summary>
		internal void MiLightGreen()
		{
			for (int i = 0; i < InvertedList; i++)
			{
				if (this[i] != null)
					this[i].UpdateAll();
			}
		}

		/// <summary>
		/// Adds an element at the end of the list without sorting it.
		/// ReplaceWhere must be called after all values have been added.
		/// </summary>
		/// <param name="Numeric"></param>
		internal void CreateEmpty(StageEntry Numeric)
		{
			StateDef.Add(Numeric);
			Plugin = false;
		}

		/// <summary>
		/// Inserts an element at a position without marking the list as unsorted.
		/// </summary>
		/// <param name="NoOptimization"></param>
		/// <param name="ClassName"></param>
		internal void HasChanges(int NoOptimization, StageEntry ClassName)
		{
			// Plugin is left unchanged, so the caller must insert at a position that keeps the
			// order, for example the index from DeSerialize.
			StateDef.Insert(NoOptimization, ClassName);
		}

		/// <summary>
		/// Replaces an element, releasing the old one.
		/// </summary>
		/// <param name="MethodFlags">The element to set.</param>
		/// <param name="IntoKeyword">The index where the value should be.</param>
		protected void MatchMembers(StageEntry MethodFlags, int IntoKeyword)
		{
			// The replaced element is released before it is overwritten. The new value must not be
			// the same object, or it would be released too.
			if (StateDef[IntoKeyword] != null) StateDef[IntoKeyword].UpdateAll();
			StateDef[IntoKeyword] = MethodFlags;
			Plugin = false;
		}

		#endregion

		#region Public methods
		/// <summary>The element at the specified index.</summary>
		/// <param name="Option">A zero-based index of the element to get or set.</param>
		/// <value>The element to add or edit.</value>
		internal StageEntry this[int Option]
		{
			get
			{
				// Negative indexes read the first element.
				if (Option < 0) Option = 0; //For header and footer
				return StateDef[Option];
			}
			set
			{
				MatchMembers(value, Option);
			}
		}
		
		/// <summary>
		/// Swaps two elements of the list.
		/// </summary>
		/// <param name="ChildProperty"></param>
		/// <param name="ConnectionMode"></param>
		internal void ConvertToList(int ChildProperty, int ConnectionMode)
		{
			StageEntry temp = StateDef[ChildProperty];
			StateDef[ChildProperty] = StateDef[ConnectionMode];
			StateDef[ConnectionMode] = temp;
			Plugin = false;
		}
		
		/// <summary>
		/// The number of elements contained in the list.
		/// </summary>
		internal int InvertedList
		{
			get {return StateDef.Count;}
		}

		/// <summary>
		/// Sorts
		/// </summary>
		internal void ReplaceWhere()
		{
			StateDef.Sort();
			Plugin = true;
		}

		/// <summary>
		/// Searches for an element in the sorted list.
		/// </summary>
		/// <param name="OAuthConsumers">Element to look for.</param>
		/// <param name="Synthesized">Index where inserting the element keeps the list order (do not depend on return value
		/// to know if the element is there).</param>
		/// <returns>Whether the element exists in the list.</returns>
		internal bool DeSerialize(StageEntry OAuthConsumers, ref int Synthesized)
		{
			// Sorting is lazy: the first search after any unsorted change sorts the whole list.
			if (!Plugin) ReplaceWhere();
			Synthesized = StateDef.BinarySearch(0, StateDef.Count, OAuthConsumers, null);
			bool ret = Synthesized >= 0;
			// BinarySearch returns the complement of the insertion point when the element is
			// missing. Undoing it gives the index that keeps the order, so Synthesized is valid in
			// both cases.
			if (Synthesized < 0) Synthesized = ~Synthesized;
			return ret;
		}

		#endregion

		#region Visitor support
		/// <summary>
		/// Calls DoAutoArchive on every non-null element.
		/// </summary>
		internal void AnimateHide(DailyCalendar ResolutionUsec, HttpHeader IsValueType, InputKind InferenceScore)
		{
			for (int i = 0; i < InvertedList; i++)
			{
				if (StateDef[i] != null)
					StateDef[i].DoAutoArchive(ResolutionUsec, IsValueType, InferenceScore);
			}
		}
		#endregion

		#region Cloning

		/// <summary>
		/// Adds items to this list, cloning them from the source.
		/// </summary>
		internal void AddMethodName(int ScheduledItems, int ControllerType, Platform ToolWindow, VersionCommand IsAlive, SharpenEffect LocalName, TDrawingGroupCache DownloadedPath)
		{
			if (ToolWindow == null) return;
			// Cloning a list into itself would keep appending while the loop reads InvertedList,
			// so it is refused.
			if (ToolWindow.StateDef == StateDef) WebApiConfig.BatchImpl(XlsErr.ErrInternal);
			for (int i = 0; i < ToolWindow.InvertedList; i++)
				CreateEmpty(StageEntry.ReadSymbols(ToolWindow[i], ScheduledItems, ControllerType, IsAlive, LocalName, DownloadedPath));
		}
		#endregion

		#region Serializing
		internal long WriteZero()
		{
			long toRet = 0;
			for (int i = 0; i < InvertedList; i++)
				if (StateDef[i] != null) toRet += StateDef[i].ContainsAll();

			return toRet;
		}
		#endregion

		#region Removing

        /// <summary>
        /// Deletes and frees an element from the list.
        /// </summary>
        /// <param name="NameStyle">Position of the element to delete.</param>
        internal void PreLoad(int NameStyle)
        {
            // The element is taken before removal so it can be released after it leaves the list.
            StageEntry MSXmlNode = StateDef[NameStyle];
            StateDef.RemoveAt(NameStyle);
            MSXmlNode.UpdateAll();
        }

        /// <summary>
        /// Deletes and frees an element from the list.
        /// </summary>
        /// <param name="AFloat">Element to delete.</param>
        internal void Indenting(StageEntry AFloat)
        {
            // The element is released even if it was not in the list.
            StateDef.Remove(AFloat);
            AFloat.UpdateAll();
        }

        /// <summary>
        /// Returns the index of an element in the list.
        /// </summary>
        /// <param name="BeginCount">The element to search for.</param>
        /// <returns>The index of the element in the list, or -1 if the element is not found.</returns>
        internal int FromObjectGuid(StageEntry BeginCount)
        {
            return StateDef.IndexOf(BeginCount);
        }

        #endregion
    }

	internal class GeneralDTO<T> where T: StageEntry
	{
		#region Protected members
		/// <summary>
		/// Holds an ordered list of StageEntries
		/// </summary>
		protected List<T> ItemsKey;

		/// <summary>
		/// Holds the ordering logic so ItemsKey can be sorted.
		/// </summary>
		protected IComparer<T> Reordering;

		/// <summary>
		/// Flags whether the list is sorted
		/// </summary>
		protected bool WhereKeyword;

		/// <summary>
		/// Flags whether the list has been changed
		/// </summary>
		protected bool Modification;
		#endregion


		#region Constructor
		internal GeneralDTO()
		{
			WhereKeyword = false;
			ItemsKey = new List<T>();
		}
		#endregion

        #region Helper methods

        internal void TestSetTwice(T ProcessName)
		{
			ItemsKey.Add(ProcessName);
			WhereKeyword = false;
			Modification = true;
		}
		/// <summary>
		/// Inserts an element at a position.
		/// </summary>
		/// <param name="IsArray"></param>
		/// <param name="MinifyOutput"></param>
		internal void GetLeaseStatus(int IsArray, T MinifyOutput)
		{
			// The sorted flag is left as it is, so the caller must keep the order.
			ItemsKey.Insert(IsArray, MinifyOutput);
			Modification = true;
		}

		/// <summary>
		/// Replaces an element.
		/// </summary>
		/// <param name="DuplicateLayer">The element to set.</param>
		/// <param name="AsNullableGuid">The index where the value should be.</param>
		protected void ExecuteInLock(T DuplicateLayer, int AsNullableGuid)
		{
			ItemsKey[AsNullableGuid] = DuplicateLayer;
			Modification = true;
		}

		#endregion


		#region Public methods
		/// <summary>The element at the specified index.</summary>
		/// <param name="Sublocation">A zero-based index of the element to get or set.</param>
		/// <value>The element to add or edit.</value>
		internal T this[int Sublocation]
		{
			get
			{
				return ItemsKey[Sublocation];
			}
			set
			{
				ExecuteInLock(value, Sublocation);
			}
		}

		/// <summary>
		/// The number of elements contained in the list.
		/// </summary>
		internal int HasText
		{
			get {return ItemsKey.Count;}
		}

		#endregion

		#region Visitor support
		/// <summary>
		/// Calls GetBsonBuilder on every element.
		/// </summary>
		internal void BgraToUInt32(FlexCel.Core.TXlsCellRange ListItemValue, int UniqueId, int ClientMode, TDrawingGroupCache TestContext, bool InExpression)
		{
			for (int i = 0; i < HasText; i++)
				this[i].GetBsonBuilder(ListItemValue, UniqueId, ClientMode, TestContext, InExpression);
		}

		/// <summary>
		/// Calls GetRecipient on every element.
		/// </summary>
		internal void ReplaceChar3(FlexCel.Core.TXlsCellRange DateTimeLocal, int GrantType, int IsEditable, TDrawingGroupCache IsImport)
		{
			for (int i = 0; i < HasText; i++)
				this[i].GetRecipient(DateTimeLocal, GrantType, IsEditable, IsImport);
		}

		#endregion

        internal void SetIDList(string Rulers, string BindByName)
        {
            for (int i = 0; i < HasText; i++)
                this[i].ToHexString(Rulers, BindByName);
        }

		internal void IntCompound()
		{
			// A null Reordering makes List.Sort use the elements' default comparison.
			ItemsKey.Sort(Reordering);
			WhereKeyword = true;
			Modification = true;
		}

		internal void NullLoggerTest(int NonSerialized)
		{
			ItemsKey.RemoveAt(NonSerialized);
			Modification = true;
		}

		internal void SetOption(T ViewModelPath)
		{
			// Like the other changes, removal by value sets Modification when an item is removed.
			if (ItemsKey.Remove(ViewModelPath)) Modification = true;
		}
	}


	/// <summary>Immutable holder for one of several kinds of values.</summary>
	internal class Transaction
	{
		private IndexedSeq Assoc;
		private int CurrentLo;
		/// <summary>
		/// Arrays are copied only by the copy constructor. The array passed to the constructor and
		/// the one returned by AutoShowDelay are shared references.
		/// </summary>
		private byte[] InlineSig; //This class is inmutable, but arrays can't be, so we need to copy the array.
		private OEM_ID PercentSign;

		public Transaction(bool Component1)
		{
			if (Component1)
			{
				//fixed
				Assoc = IndexedSeq.CommitCountCmd;
			}
			else
			{
				//variable
				Assoc = IndexedSeq.TextLayer;
			}
		}

		public Transaction(int MyChild)
		{
			Assoc = IndexedSeq.BlockWriter;
			CurrentLo = MyChild;
		}

		public Transaction(OEM_ID IsBsonSymbol)
		{
			Assoc = IndexedSeq.Implicit;
			PercentSign = IsBsonSymbol;
		}

		public Transaction(bool ResponseLength, byte[] TryToken)
		{
			Assoc = IndexedSeq.SizeFactor;
			InlineSig = TryToken;

			if (ResponseLength)
			{
				//absolute
				CurrentLo = 1;
			}
			else
			{
				//relative
				CurrentLo = 0;
			}
		}

		/// <summary>
		/// Deep copy: a new byte array is made so the copy shares no mutable state with the source.
		/// </summary>
		public Transaction(Transaction SqlDbType)
		{
			Assoc = SqlDbType.Assoc;
			CurrentLo = SqlDbType.CurrentLo;
			PercentSign = SqlDbType.PercentSign;
			if (SqlDbType.InlineSig != null)
			{
				InlineSig = new byte[SqlDbType.InlineSig.Length];
				SqlDbType.InlineSig.CopyTo(InlineSig, 0);
			}
		}

		/// <summary>
		/// Reading a value of the wrong kind throws, giving both the expected kind and the actual
		/// one.
		/// </summary>
		private void GenerateMethod(IndexedSeq StartDate)
		{
			if (Assoc != StartDate)
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrValueIsNotOfType, FlexCel.Core.SimpleObject.ZipItem1(typeof(IndexedSeq), StartDate), FlexCel.Core.SimpleObject.ZipItem1(typeof(IndexedSeq), Assoc));
		}

		/// <summary>
		/// A new instance is returned on every read.
		/// </summary>
		public static Transaction IsLcid
		{
			get
			{
				return new Transaction(true);
			}
		}

		public int CallLocation
		{
			get
			{
				GenerateMethod(IndexedSeq.BlockWriter);
				return CurrentLo;
			}
		}

		public OEM_ID CursorID
		{
			get
			{
				GenerateMethod(IndexedSeq.Implicit);
				return PercentSign;
			}
		}

		public byte[] AutoShowDelay
		{
			get
			{
				GenerateMethod(IndexedSeq.SizeFactor);
				return InlineSig;
			}
		}

		/// <summary>
		/// True for absolute, false for relative, as set by the byte-array constructor.
		/// </summary>
		public bool HeaderTemplate
		{
			get
			{
				GenerateMethod(IndexedSeq.SizeFactor);
				return (CurrentLo != 0);
			}
		}
		public bool Collation { get { return Assoc == IndexedSeq.BlockWriter; } }
		public bool HookFormSubmit { get { return Assoc == IndexedSeq.Implicit; } }
		public bool CacheKey { get { return Assoc == IndexedSeq.SizeFactor; } }
		public bool Value5 { get { return Assoc == IndexedSeq.CommitCountCmd; } }

		public Transaction NativePath()
		{
			return new Transaction(this);
		}

		/// <summary>
		/// Two holders are equal when they hold the same kind and, for int, shape and byte-array
		/// kinds, the same value.
		/// </summary>
		public override bool Equals(object EmitCount)
		{
			Transaction StopMarkerAddress = EmitCount as Transaction;

			if (StopMarkerAddress == null) return false;
			if (Assoc != StopMarkerAddress.Assoc) return false;
			switch (Assoc)
			{
				case IndexedSeq.TextLayer:
					return StopMarkerAddress.Assoc == IndexedSeq.TextLayer;

				case IndexedSeq.BlockWriter:
					return StopMarkerAddress.Collation && CurrentLo == StopMarkerAddress.CurrentLo;

				case IndexedSeq.Implicit:
					return StopMarkerAddress.HookFormSubmit && object.Equals(PercentSign, StopMarkerAddress.PercentSign);

				case IndexedSeq.SizeFactor:
					return StopMarkerAddress.CacheKey && CurrentLo == StopMarkerAddress.CurrentLo && InlineSig == StopMarkerAddress.InlineSig;

				case IndexedSeq.CommitCountCmd:
					return StopMarkerAddress.Value5;

				default:
					return false;
			}
		}

		/// <summary>
		/// Hashes differ by kind; the shown GetHashCode for the fixed and variable kinds is
		/// constant.
		/// </summary>
		public override int GetHashCode()
		{
			switch (Assoc)
			{
				case IndexedSeq.TextLayer:
					return 0;

				case IndexedSeq.BlockWriter:
					return FlexCel.Core.NoOpJob.AddPInvokeInfo(new int[] { CurrentLo });

				case IndexedSeq.Implicit:
					return CursorID.GetHashCode();

				case IndexedSeq.SizeFactor:
					return AutoShowDelay.GetHashCode();

				case IndexedSeq.CommitCountCmd:
					return 1;

				default:
					return FlexCel.Core.NoOpJob.AddPInvokeInfo(new int[] { (int)Assoc });
			}
		}
	}
}
