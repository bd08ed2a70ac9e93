/*
 * Holds two kinds of structure. PUTAttribute and ColorBgra form a two-level collection in which
 * owners forward their calls to every non-null child; ColorBgra also keeps a filtered attribute
 * set that Activated writes out before its children. ExplainPlan and TFChunkChaser form a quadtree
 * over rectangles spanning EmailTextBox..LineEndingMode on one axis and LineBegin..Segments on the
 * other. A node starts as a small leaf; once full it becomes a power-of-two-aligned square with
 * four quadrant children, and any item crossing a midline stays at the node itself. Because an
 * insertion may replace the root, ExplainPlan stores whatever node each insertion returns.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Null entries are skipped by each forwarding loop but kept by TestPassword, so positions stay
	/// aligned between a list and its copy.
	/// </summary>
	internal class PUTAttribute<K, T> where K : RopeNode where T : ColorBgra<K>
	{
		private List<T> LabelTip;

		internal PUTAttribute()
		{
			this.LabelTip = new List<T>();
		}

		internal List<T> BaseText
		{
			get
			{
				return this.LabelTip;
			}
		}

		internal void ClearForUpdate(TXlsCellRange DirectDelegate, int AddedItems, int SecretKey, FloorFixture NewScreenshot)
		{
			for (int i = 0; i < this.BaseText.Count; i++)
			{
				T item = this.BaseText[i];
				if (item != null)
				{
					item.SimpleParseAt(DirectDelegate, AddedItems, SecretKey, NewScreenshot);
				}
			}
		}

		internal void EndOperation(TXlsCellRange DecimalRange, int OpenFailed, int StringProperty, FloorFixture Replacement)
		{
			for (int i = 0; i < this.BaseText.Count; i++)
			{
				T item = this.BaseText[i];
				if (item != null)
				{
					item.Succeed(DecimalRange, OpenFailed, StringProperty, Replacement);
				}
			}
		}

		/// <summary>
		/// Appends a deep copy of every entry to the target list, so the target keeps any entries
		/// it already had. Null entries are copied as null.
		/// </summary>
		internal virtual void TestPassword(PUTAttribute<K, T> FormId, FloorFixture Component2)
		{
			for (int i = 0; i < this.LabelTip.Count; i++)
			{
				FormId.LabelTip.Add(this.LabelTip[i] == null ? default(T) : (T)this.LabelTip[i].AssertInstance(Component2));
			}
		}

		internal void TestTicks(int IsFailed, int CleanShutdown, LeafFriendFcn AsDateTime)
		{
			for (int i = 0; i < this.BaseText.Count; i++)
			{
				T item = this.BaseText[i];
				if (item != null)
				{
					item.Uninitialize(IsFailed, CleanShutdown, AsDateTime);
				}
			}
		}
	}

	internal abstract class ColorBgra<T> where T : RopeNode
	{
		#region Variables
		InputHandler[] PopupSupported;
		protected List<T> UseGrouping;
		#endregion


		#region Properties
		internal abstract long NoWildcardUri { get;}
		#endregion

		protected ColorBgra()
		{
			this.UseGrouping = new List<T>();
		}

		#region Methods
		internal abstract ColorBgra<T> GetPoints1();

		/// <summary>
		/// Builds the set that Activated writes out. Entries named id, invalid, refreshOnLoad or
		/// upgradeOnRefresh are dropped, and the last two are written by Activated only when
		/// IsInt64 is set. PossiblyEmpty prepends one extra entry built from "invalid" and "true".
		/// </summary>
		protected void OutlineParams(TraceLog Nullreal, bool PossiblyEmpty)
		{	
			List<InputHandler> l = new List<InputHandler>();

			if (PossiblyEmpty)
				l.Add(new InputHandler("", "invalid", "true", ""));

			foreach (InputHandler h in Nullreal.MaskGamma())
				if (h.PowerSaver != "id" && h.PowerSaver != "invalid" && h.PowerSaver != "refreshOnLoad" && h.PowerSaver != "upgradeOnRefresh")
				{
					l.Add(h);
				}			

			this.PopupSupported = l.ToArray();
		}

		internal void Activated(AccessorFn EmptyGuid, string CreatedOn, bool IsInt64)
		{
			// Nothing is written until OutlineParams has filled the attribute set.
			if (this.PopupSupported == null) return;

			EmptyGuid.TestUpdateMany(CreatedOn, true);

			// Attributes in the XML namespace-declaration namespace are skipped, and a cacheId
			// attribute is written from the current NoWildcardUri value rather than from its
			// stored text.
			foreach (InputHandler h in this.PopupSupported)
				if (h.TAKING != "http://www.w3.org/2000/xmlns/")
				{
					if (h.PowerSaver == "cacheId")
					{
						EmptyGuid.EmitNull("cacheId", NoWildcardUri);
					}
					else EmptyGuid.ConvertNum(h.AliasFormat, h.TAKING, h.PowerSaver, h.Greater);
				}

			if (IsInt64)
			{
				EmptyGuid.ToNullableType("refreshOnLoad", true);
				EmptyGuid.ToNullableType("upgradeOnRefresh", true);
			}
		
			// Children are written after all attributes and before the closing FormCulture call.
			foreach (T item in this.UseGrouping)
			{
				item.Matching(EmptyGuid);
			}

			EmptyGuid.FormCulture();
		}

        internal void SimpleParseAt(TXlsCellRange MarginSize, int RegisterText, int IsReadyForSend, FloorFixture LivePreview)
		{
			for (int i = 0; i < this.UseGrouping.Count; i++)
			{
				T item = this.UseGrouping[i];
				if (item != null)
				{
					item.RemoveKey(MarginSize, RegisterText, IsReadyForSend, LivePreview);
				}
			}

		}

		internal void Succeed(TXlsCellRange ScrollOffset, int RefNum, int OriginalEvent, FloorFixture LocalName)
		{
			for (int i = 0; i < this.UseGrouping.Count; i++)
			{
				T item = this.UseGrouping[i];
				if (item != null)
				{
					item.ShowInTopPane(ScrollOffset, RefNum, OriginalEvent, LocalName);
				}
			}

		}

		internal void Uninitialize(int NullableEnum, int MaximumValue, LeafFriendFcn ChunkNumber)
		{
			for (int i = 0; i < this.UseGrouping.Count; i++)
			{
				T item = this.UseGrouping[i];
				if (item != null)
				{
					item.DeleteUser(NullableEnum, MaximumValue, ChunkNumber);
				}
			}
		}

		/// <summary>
		/// Asks the subclass for a new empty instance, deep-copies each non-null child and copies
		/// the attribute array element by element. Unlike TestPassword, null children are dropped
		/// here, so child positions can shift.
		/// </summary>
		internal virtual ColorBgra<T> AssertInstance(FloorFixture LongCaption)
		{
			ColorBgra<T> n = this.GetPoints1();

			for (int i = 0; i < this.UseGrouping.Count; i++)
			{
				T item = this.UseGrouping[i];
				if (item != null)
				{
					n.UseGrouping.Add((T)(object)CSharpLanguage.AsByteArray((CSharpLanguage)(object)item, LongCaption));
				}
			}

			if (this.PopupSupported != null)
			{
				n.PopupSupported = new InputHandler[this.PopupSupported.Length];
				for (int i = 0; i < this.PopupSupported.Length; i++)
				{
					n.PopupSupported[i] = this.PopupSupported[i];
				}
			}

			return n;
		}
		#endregion
	}

	/// <summary>
	/// The root is created lazily on the first insertion, and every query on an empty tree returns
	/// nothing.
	/// </summary>
	internal class ExplainPlan<T> where T: GeoNearOptions
	{
		TFChunkChaser<T> Uninitialized;

		public void ShiftByte(T DelaySign)
		{
			if (this.Uninitialized == null)
			{
				this.Uninitialized = new TFChunkChaser<T>(DelaySign);
				return;
			}
			// AddVariable can return a new root that encloses the old one, so its result must
			// replace the stored root.
			this.Uninitialized = this.Uninitialized.AddVariable(DelaySign);
		}

		public List<T> AcceptTypedRef(int QueueCount, int ConstructorMap, out GeoNearOptions SuperProp)
		{
			if (this.Uninitialized == null)
			{
				SuperProp = null;
				return null;
			}

			return this.Uninitialized.AddPartial(QueueCount, ConstructorMap, out SuperProp);
		}

		internal void SetBackground()
		{
			this.Uninitialized = null;
		}

		internal void WhenStarted(int PreProperty, int AddinManager, int NumberToTake, int ErrorReporting, bool UtcInstance, Action<T> RootNode)
		{
			if (this.Uninitialized == null) return;

			this.Uninitialized.TestFormatJ(PreProperty, AddinManager, NumberToTake, ErrorReporting, UtcInstance, RootNode);
		}
	
	}

	/// <summary>
	/// Each node is either a leaf, whose items are in BadXri while IsUnhandled is null, or an inner
	/// node, whose BadXri is null while IsUnhandled holds the items straddling a midline, with up
	/// to four quadrant children.
	/// </summary>
	internal class TFChunkChaser<T> where T:GeoNearOptions
	{
		#region Variables
		/// <summary>
		/// Leaf capacity: a leaf converts when its count reaches this value, so it holds at most
		/// nine items between calls.
		/// </summary>
		const int StatsStorage = 10;

		/// <summary>
		/// Inclusive node bounds: SystemProperty..RaiseException covers
		/// EmailTextBox..LineEndingMode, and LetKeywordRole..LinkDemand covers LineBegin..Segments.
		/// </summary>
		int SystemProperty;
		int LetKeywordRole;
		int RaiseException;
		int LinkDemand;
		List<T> IsUnhandled;
		T[] BadXri;
		int Hseparator1;

		/// <summary>
		/// Quadrant children, split at FieldAttr's midpoints: JsonPath is low on both axes,
		/// Postcode low on the first and high on the second, DbName high on the first and low on
		/// the second, and FieldNotMapped high on both.
		/// </summary>
		TFChunkChaser<T> JsonPath;
		TFChunkChaser<T> Postcode;
		TFChunkChaser<T> DbName;
		TFChunkChaser<T> FieldNotMapped;
		#endregion

		#region constructors

		public TFChunkChaser(T SomeInt)
		{
			this.BadXri = new T[StatsStorage];
			BadXri[0] = SomeInt;
			this.Hseparator1 = 1;
			this.SystemProperty = SomeInt.EmailTextBox;
			this.LetKeywordRole = SomeInt.LineBegin;
			this.RaiseException = SomeInt.LineEndingMode;
			this.LinkDemand = SomeInt.Segments;
		}

		public TFChunkChaser(T EmittedEvents, int CanDragDrop, int AsBsonDocument, int RotationY, int PausedReason)
		{
			this.BadXri = new T[StatsStorage];
			BadXri[0] = EmittedEvents;
			this.Hseparator1 = 1;
			this.SystemProperty = CanDragDrop;
			this.LetKeywordRole = AsBsonDocument;
			this.RaiseException = RotationY;
			this.LinkDemand = PausedReason;
		}

		/// <summary>
		/// Builds a new root above an existing node for an item outside that node's bounds. The
		/// bounds cover both, are aligned to a power-of-two square, and the item is kept at this
		/// node; the old node must land wholly inside one quadrant.
		/// </summary>
		public TFChunkChaser(T FormValues, TFChunkChaser<T> ShowMinimized)
		{
			this.SystemProperty = FormValues.EmailTextBox;
			this.LetKeywordRole = FormValues.LineBegin;
			this.RaiseException = FormValues.LineEndingMode;
			this.LinkDemand = FormValues.Segments;

			this.ReplyConflict(ShowMinimized); //This will make the p have valid numbers.
			this.SwitchChunk();

			this.IsUnhandled = new List<T>();
			this.IsUnhandled.Add(FormValues);
			
			//also, there is a list of partials that want to be at this node, but are too small for this level.

			int midx, midy;
			this.FieldAttr(out midx, out midy);

			if (ShowMinimized.LinkDemand <= midy)
			{
				if (ShowMinimized.RaiseException <= midx)
				{
					JsonPath = ShowMinimized;
				}
				else if (ShowMinimized.SystemProperty > midx)
				{
					DbName = ShowMinimized;
				}
				else
					CurvesData.EnsureValue(XlsErr.ErrInternal);
					
			}
			else if (ShowMinimized.LetKeywordRole > midy)
			{
				if (ShowMinimized.RaiseException <= midx)
				{
					Postcode = ShowMinimized;
				}
				else if (ShowMinimized.SystemProperty > midx)
				{
					FieldNotMapped = ShowMinimized;
				}
				else
					CurvesData.EnsureValue(XlsErr.ErrInternal);

			}
			else
				CurvesData.EnsureValue(XlsErr.ErrInternal);
			

		}

		#endregion

		internal TFChunkChaser<T> AddVariable(T CausedBy)
		{
			// While a node is a leaf, its bounds grow to the tight bounding box of its items;
			// alignment happens only when it converts.
			if (this.BadXri != null)
			{
				this.BadXri[Hseparator1] = CausedBy;
				this.Hseparator1++;

				if (CausedBy.EmailTextBox < this.SystemProperty) this.SystemProperty = CausedBy.EmailTextBox;
				if (CausedBy.LineBegin < this.LetKeywordRole) this.LetKeywordRole = CausedBy.LineBegin;
				if (CausedBy.LineEndingMode > this.RaiseException) this.RaiseException = CausedBy.LineEndingMode; 
				if (CausedBy.Segments > this.LinkDemand) this.LinkDemand = CausedBy.Segments;

				// On reaching capacity, the leaf aligns its bounds, moves its items into quadrants
				// or the straddler list, and drops the array.
				if (this.Hseparator1 < StatsStorage) return this;
				this.SwitchChunk();
				this.GenerateTime();
				Hseparator1 = 0;
				this.BadXri = null; //free space

				return this;

			}

			// An inner node's bounds stay fixed, so an item outside them needs a new enclosing
			// root.
			if (CausedBy.EmailTextBox < this.SystemProperty || CausedBy.LineEndingMode > this.RaiseException || CausedBy.LineBegin < this.LetKeywordRole || CausedBy.Segments > this.LinkDemand)
			{
				TFChunkChaser<T> o = new TFChunkChaser<T>(CausedBy, this); //this will make the partial have valid numbers, but if the subpartial doesn't fit, a
				//new one will be created, so we wont have n^2 for additions
				return o;
			}

			else
			{
				int midx, midy;
				this.FieldAttr(out midx, out midy);
				LoadFromString(midx, midy, CausedBy);
				return this;
			}


		}

		private void GenerateTime()
		{
			int midx, midy;
			this.FieldAttr(out midx, out midy);

			for (int i = 0; i < this.Hseparator1; i++)
			{
				T item = this.BadXri[i];
				this.LoadFromString(midx, midy, item);
			}
		}

		private void LoadFromString(int FieldsToSend, int TotalBytesSent, T Verifier)
		{
			// A node only one cell wide or high cannot be split, so every item lands in its
			// straddler list.
			if (this.RaiseException > this.SystemProperty && this.LinkDemand > this.LetKeywordRole)
			{
				// An item moves to a quadrant only when it lies wholly on one side of both
				// midlines. Each child's bounds are the matching half on each axis; for 0..7 the
				// halves are 0..3 and 4..7.
				if (Verifier.Segments <= TotalBytesSent)
				{
					if (Verifier.LineEndingMode <= FieldsToSend)
					{
						this.SendMail(ref this.JsonPath, Verifier, this.SystemProperty, this.LetKeywordRole, FieldsToSend,TotalBytesSent);
						return;
					}
					else if (Verifier.EmailTextBox > FieldsToSend)
					{
						this.SendMail(ref this.DbName, Verifier, FieldsToSend + 1, this.LetKeywordRole, this.RaiseException, TotalBytesSent);
						return;
					}
				}
				else if (Verifier.LineBegin > TotalBytesSent)
				{
					if (Verifier.LineEndingMode <= FieldsToSend)
					{
						this.SendMail(ref this.Postcode, Verifier, this.SystemProperty, TotalBytesSent + 1, FieldsToSend, this.LinkDemand);
						return;
					}
					else if (Verifier.EmailTextBox > FieldsToSend)
					{
						this.SendMail(ref this.FieldNotMapped, Verifier, FieldsToSend + 1, TotalBytesSent + 1, this.RaiseException, this.LinkDemand);
						return;
					}
				}

			}

			if (this.IsUnhandled == null)
				this.IsUnhandled = new List<T>();

			this.IsUnhandled.Add(Verifier);
		}

		private void SendMail(ref TFChunkChaser<T> IsNestedFamily, T IsDebugging, int ReturnToUrl, int ArrayOfArrays, int DownVotes, int IsUnicodeClass)
		{
			if (IsNestedFamily == null)
			{
				IsNestedFamily = new TFChunkChaser<T>(IsDebugging, ReturnToUrl, ArrayOfArrays, DownVotes, IsUnicodeClass);
			}
			else if (MarkLine(IsNestedFamily, IsDebugging.EmailTextBox, IsDebugging.LineBegin, IsDebugging.LineEndingMode, IsDebugging.Segments))
			{
				// MarkLine has shown that the item lies inside the child, and for such an item
				// AddVariable returns the same node, so its result can be ignored.
				IsNestedFamily.AddVariable(IsDebugging);
			}
			else
				IsNestedFamily = new TFChunkChaser<T>(IsDebugging, IsNestedFamily);
		}

		private bool MarkLine(TFChunkChaser<T> FolderSize, int AsInt64, int ModulePath, int IsPositive, int DisabledMode)
		{
			return (AsInt64 >= FolderSize.SystemProperty && IsPositive <= FolderSize.RaiseException && ModulePath >= FolderSize.LetKeywordRole && DisabledMode <= FolderSize.LinkDemand);
		}

		private void ReplyConflict(TFChunkChaser<T> PrimaryKeySql)
		{
			if (this.SystemProperty > PrimaryKeySql.SystemProperty) this.SystemProperty = PrimaryKeySql.SystemProperty;
			if (this.LetKeywordRole > PrimaryKeySql.LetKeywordRole) this.LetKeywordRole = PrimaryKeySql.LetKeywordRole;
			if (this.RaiseException < PrimaryKeySql.RaiseException) this.RaiseException = PrimaryKeySql.RaiseException;
			if (this.LinkDemand < PrimaryKeySql.LinkDemand) this.LinkDemand = PrimaryKeySql.LinkDemand;
		}

		public void SwitchChunk()
		{
			// Turns the bounds into a square whose side is a power of two and whose corners sit on
			// multiples of it. For a first axis of 3..5 and a second of 2..2, side starts at 3 and
			// rounds to 4, giving upper bounds 3 and 3. Since 5 is not covered, side doubles to 8
			// and both axes become 0..7.
			int side = Math.Max(this.LinkDemand - this.LetKeywordRole, this.RaiseException - this.SystemProperty) + 1;
			side = TFChunkChaser<T>.Grouping1(side);

			int ubX = this.LetKeywordRole / side * side + side - 1;
			int ubY = this.SystemProperty / side * side + side - 1;

			while (ubY < this.RaiseException || ubX < this.LinkDemand)
			{
				side *= 2;
				ubX = this.LetKeywordRole / side * side + side - 1;
				ubY = this.SystemProperty / side * side + side - 1;
			}

			this.LinkDemand = ubX;
			this.RaiseException = ubY;
			this.LetKeywordRole = this.LinkDemand + 1 - side;
			this.SystemProperty = this.RaiseException + 1 - side;

		}

		/// <summary>
		/// Spreads the highest set bit of x-1 into all lower bits and adds one: 5 becomes 4, then
		/// 7, then 8, while 8 stays 8 and 1 stays 1.
		/// </summary>
		private static int Grouping1(int Lowercase)
		{
			//The point of this method is to find minimum k = 2^int so x <= k
			Lowercase--;
			Lowercase |= Lowercase >> 1;
			Lowercase |= Lowercase >> 2;
			Lowercase |= Lowercase >> 4;
			Lowercase |= Lowercase >> 8;
			Lowercase |= Lowercase >> 16;
			Lowercase++;
			return Lowercase;
		}
		
		/// <summary>
		/// Point lookup: when the point is outside the root, returns null and null bounds.
		/// Otherwise JsonEncode starts as the root's bounds and is narrowed to the last quadrant
		/// visited.
		/// </summary>
		internal List<T> AddPartial(int Object2, int Counter2, out GeoNearOptions JsonEncode)
		{
			if (Object2 < this.SystemProperty || Object2 > this.RaiseException || Counter2 < this.LetKeywordRole || Counter2 > this.LinkDemand)
			{
				JsonEncode = null;
				return null;
			}

			JsonEncode = new GeoNearOptions(this.SystemProperty, this.LetKeywordRole, this.RaiseException, this.LinkDemand);
			List<T> IsIgnored = new List<T>();
			
			OneInOneOut(Object2, Counter2, JsonEncode, IsIgnored);
			return IsIgnored;

		}
		/// <summary>
		/// Collects every straddler on the path down to the point plus all items of the leaf
		/// reached, without testing whether each item covers the point.
		/// </summary>
		private void OneInOneOut(int ReadRole, int UndoStack, GeoNearOptions CommitStamp, List<T> ControlPoints)
		{
			if (this.IsUnhandled != null) ControlPoints.AddRange(this.IsUnhandled);
			if (this.BadXri != null)
			{
				// Only the filled slots before the count are added, not the null ones after them.
				for (int i = 0; i < this.Hseparator1; i++) ControlPoints.Add(this.BadXri[i]);
				return;
			}

			TFChunkChaser<T> w = this.GetMethods(ReadRole, UndoStack, CommitStamp);
			if (w != null)
				w.OneInOneOut(ReadRole, UndoStack, CommitStamp, ControlPoints);
		}

		private TFChunkChaser<T> GetMethods(int ArchiveEvery, int BuiltInClient, GeoNearOptions CreatedDate)
		{
			int midx, midy;
			FieldAttr(out midx, out midy);

			// Picks the quadrant holding the point and narrows the bounds in place, so after
			// descent they describe the last quadrant chosen, even when that quadrant has no node.
			if (ArchiveEvery <= midx)
			{
				CreatedDate.LineEndingMode = midx;

				if (BuiltInClient <= midy)
				{
					CreatedDate.Segments = midy;
					return this.JsonPath;
				}
				else
				{
					CreatedDate.LineBegin = midy + 1;
					return this.Postcode;
				}
			}
			else
			{
				CreatedDate.EmailTextBox = midx + 1;
				if (BuiltInClient <= midy)
				{
					CreatedDate.Segments = midy;
					return this.DbName;
				}
				else
				{
					CreatedDate.LineBegin = midy + 1;
					return this.FieldNotMapped;
				}

			}



		}

		private void FieldAttr(out int InsertionTime, out int DockItem)
		{
			//Ensure that the rect will be at least 1 wide 
			//and at least 1 high.
			InsertionTime = (this.RaiseException + this.SystemProperty + 1) / 2 - 1; //Integer div by 2
			DockItem = (this.LinkDemand + this.LetKeywordRole + 1) / 2 - 1; //Integer div by 2
		}

		internal void TestFormatJ(int CurrentContext, int IsSealed, int IsMultiline, int CaretOffset, bool IsAsync, Action<T> YieldToken)
		{
			// Skips the node when the query rectangle, spanning CurrentContext..IsMultiline on the
			// first axis and IsSealed..CaretOffset on the second, does not overlap the node's
			// bounds.
			if (IsMultiline < this.SystemProperty || CurrentContext > this.RaiseException || CaretOffset < this.LetKeywordRole || IsSealed > this.LinkDemand)
			{
				return;
			}
			this.GetSchemaTable(CurrentContext, IsSealed, IsMultiline, CaretOffset, IsAsync, YieldToken);
		}

		private void GetSchemaTable(int DBPassword, int LChevron, int IsLocked, int Recipient, bool XapFile, Action<T> StreamRevision)
		{
			// Each stored item is tested with ProcessEnum and passed to the callback on a match.
			// Children are visited only for inner nodes, and each child rechecks overlap itself.
			if (this.IsUnhandled != null)
			{
				//Compare with each point on the list and add
				//  if it is inside the query.
				for (int i = 0; i < this.IsUnhandled.Count; i++)
				{
					if (this.IsUnhandled[i].ProcessEnum(DBPassword, LChevron, IsLocked, Recipient, XapFile))
						StreamRevision(this.IsUnhandled[i]);
				}
			}

			if (BadXri != null)
			{
				for (int i = 0; i < this.BadXri.Length; i++)
				{
					// Leaf slots fill from index 0 without gaps, so the first null ends the scan.
					if (BadXri[i] == null)
						break;
					//array was already stuffed. 
					//so no more items exist below this

					if(BadXri[i].ProcessEnum(DBPassword, LChevron, IsLocked, Recipient, XapFile))
						StreamRevision(BadXri[i]);
				}
				return;
			}

			//if we have no points try below
			if (this.JsonPath != null)
				this.JsonPath.TestFormatJ(DBPassword, LChevron, IsLocked, Recipient, XapFile, StreamRevision);
			if (this.Postcode != null)
				this.Postcode.TestFormatJ(DBPassword, LChevron, IsLocked, Recipient, XapFile, StreamRevision);
			if (this.DbName != null)
				this.DbName.TestFormatJ(DBPassword, LChevron, IsLocked, Recipient, XapFile, StreamRevision);
			if (this.FieldNotMapped != null)
				this.FieldNotMapped.TestFormatJ(DBPassword, LChevron, IsLocked, Recipient, XapFile, StreamRevision);

		}
		
	}

}
