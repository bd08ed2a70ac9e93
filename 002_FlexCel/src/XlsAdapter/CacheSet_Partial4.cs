/*
 * Indexes rectangles in a quadtree for fast lookups by point and by area; each item spans
 * TimeMinutes..ImageHelper on the first coordinate and BindingInits..OPUriSsl on the second.
 * ViewInput<T> holds the root PageRange<T> and stores back whatever ReadBString returns, because
 * an insert outside the root's bounds creates a larger root above it. A node starts as a leaf with
 * a ten-slot buffer. When the buffer fills, the node snaps its bounds to a power-of-two square and
 * pushes each item into the quadrant that wholly contains it, keeping items that cross a midpoint
 * in its own list. ReaderRead collects the items on the path to one point, with the region that
 * path covers, and ReadRoles visits the items within a rectangle that SubscribeToAll accepts.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A class that can store a collection of rectangular objects for fast searches by position.

	/// For internal use only.

	/// </summary>
	///	
	internal class ViewInput<T>
        where T : EnumValues
	{
		/// <summary>
		/// Root of the tree, or null while empty.
		/// </summary>
		private PageRange<T> CreditedAmount;

		/// <summary>
		/// Puts an element on the collection.
		/// </summary>
		/// <param name="Sublocation">The element to be added.</param>
		public void HashElements(T Sublocation)
		{
			if (CreditedAmount == null)
			{
				CreditedAmount = new PageRange<T>(Sublocation);
				return;
			}

			// The result may be a new parent holding the old root as a quadrant, so it must
			// replace the field.
			CreditedAmount = CreditedAmount.ReadBString(Sublocation);
			return;
		}

		/// <summary>
		/// Returns a collection with the elements stored along the path to the given position.
		/// </summary>
		/// <param name="Throttle">The first coordinate of the position.</param>
		/// <param name="CompletionTime">The second coordinate of the position.</param>
		/// <param name="ConfigLock">A <see cref="EnumValues"/> that will receive the real bounds of the returned collection.</param>
		public List<T> ReaderRead(int Throttle, int CompletionTime, out EnumValues ConfigLock)
		{
			if (CreditedAmount == null)
			{
				ConfigLock = null;
				// An empty index gives null for both the list and the bounds, as a point outside
				// the root does.
				return null;
			}

			return CreditedAmount.ReleaseLease(Throttle, CompletionTime, out ConfigLock);
		}

		internal void Setting()
		{
			// Drops the whole tree; the next insert starts a fresh root leaf.
			CreditedAmount = null;
		}

		internal void ReadRoles(int LeftExpression, int SkipFinally, int TextVersion, int JobName, bool LastUsedAt, Action<T> FilteredItems)
		{
			if (CreditedAmount == null) return;
			// Argument order is min first, min second, max first, max second, matching the overlap
			// test in ResolveAsType.
			CreditedAmount.ResolveAsType(LeftExpression, SkipFinally, TextVersion, JobName, LastUsedAt, FilteredItems);
		}
	}

	/// <summary>
	/// Contains a recursive structure that allows fast seaches of a set of objects.

	/// </summary>
	///	
	internal class PageRange<T>
        where T:EnumValues
	{
		/// <summary>
		/// Leaf capacity; the tenth item put into a leaf splits it at once.
		/// </summary>
		private const int XmlData2 = 10;

		/// <summary>
		/// Inclusive node bounds: LessEqual..Uninitialized on the first coordinate and
		/// Friend..Unaligned on the second.
		/// </summary>
		private int LessEqual;
		private int Friend;
		private int Uninitialized;
		private int Unaligned;
		/// <summary>
		/// Items kept at this node because they cross a midpoint, or because a side of the node
		/// spans a single value; null until the first such item.
		/// </summary>
		private List<T> TheHarness;
		/// <summary>
		/// Leaf buffer, filled from slot 0, with BlockCaret counting the filled slots; null once
		/// the node has split, which is how the class tells a leaf from an inner node.
		/// </summary>
		private T[] EventLock;
		private int BlockCaret;

		/// <summary>
		/// Quadrant children: low/low, low/high, high/low and high/high in first/second order,
		/// where low means at or below the TagToType midpoint.
		/// </summary>
		private PageRange<T> DotNet4List;
		private PageRange<T> CatchBlocks;
		private PageRange<T> Entries;
		private PageRange<T> QueryParam;
	
		/// <summary>
		/// Leaf whose bounds are exactly the item's own; used for the first element of a tree.
		/// </summary>
		public PageRange(T IsDocumentType)
		{
			EventLock = new T[XmlData2];
			EventLock[0] = IsDocumentType;
			BlockCaret = 1;

			LessEqual = IsDocumentType.TimeMinutes;
			Friend = IsDocumentType.BindingInits;

			Uninitialized = IsDocumentType.ImageHelper;
			Unaligned = IsDocumentType.OPUriSsl;
		}
		
		/// <summary>
		/// Leaf with given bounds, so a new child covers its whole quadrant rather than just its
		/// first item.
		/// </summary>
		public PageRange(T IsLoaded, int SomeOtherParam, int OnMissing, int IsNewSlot, int CounterHelp)
		{
			EventLock = new T[XmlData2];
			EventLock[0] = IsLoaded;
			BlockCaret = 1;

			LessEqual = SomeOtherParam;
			Friend = OnMissing;

			Uninitialized = IsNewSlot;
			Unaligned = CounterHelp;
		}

		/// <summary>
		/// New root above IsEmbeded. Its bounds are the union of the item and the old root, snapped
		/// by OnShown, and the old root goes into the quadrant that fully holds it. The item itself
		/// always stays in TheHarness, and EventLock stays null, so this node is never a leaf.
		/// </summary>
		public PageRange(T RouteParam, PageRange<T> IsEmbeded)
		{
			LessEqual = RouteParam.TimeMinutes;
			Friend = RouteParam.BindingInits;

			Uninitialized = RouteParam.ImageHelper;
			Unaligned = RouteParam.OPUriSsl;
			
			BuildUp(IsEmbeded);

			OnShown();

			TheHarness = new List<T>();
			TheHarness.Add(RouteParam);

			int b;
			int c;
            TagToType(out b, out c);

			if (IsEmbeded.Unaligned <= c)
			{
				if (IsEmbeded.Uninitialized <= b) { DotNet4List = IsEmbeded; return; }
				if (IsEmbeded.LessEqual > b) { Entries = IsEmbeded; return; }
			}
			else if (IsEmbeded.Friend > c)
			{
				if (IsEmbeded.Uninitialized <= b) { CatchBlocks = IsEmbeded; return; }
				if (IsEmbeded.LessEqual > b) { QueryParam = IsEmbeded; return; }
			}
			// Reached when the old root crosses a midpoint of the new bounds.
			Shortie.GetSearchPath(XlsErr.ErrInternal);
		}

		/// <summary>
		/// Inserts an item and returns the node now at the top of this subtree: either this node,
		/// or a new parent when the item lies outside the bounds.
		/// </summary>
		internal PageRange<T> ReadBString(T ResponseType)
		{
			//If there is still room, just append the item.
			if (EventLock != null)
			{
				EventLock[BlockCaret] = ResponseType;
				BlockCaret++;

				// Only a leaf widens its bounds to fit an item; an inner node never does.
				if (ResponseType.TimeMinutes < LessEqual) LessEqual = ResponseType.TimeMinutes;
				if (ResponseType.BindingInits < Friend) Friend = ResponseType.BindingInits;
				if (ResponseType.ImageHelper > Uninitialized) Uninitialized = ResponseType.ImageHelper;
				if (ResponseType.OPUriSsl > Unaligned) Unaligned = ResponseType.OPUriSsl;

				if (BlockCaret >= XmlData2) SetDefaultSettings();
				return this;
			}

			//If it does not fit inside the area, fake a new root and change the depth.
			if (ResponseType.TimeMinutes < LessEqual || ResponseType.ImageHelper > Uninitialized || ResponseType.BindingInits < Friend || ResponseType.OPUriSsl > Unaligned)
			{
				// For example, a root covering 0..7 on both coordinates and an item at first 9..9
				// give a new root over 0..15. The old root lands in the low/low quadrant and the
				// item stays in the new root's TheHarness.
				return new PageRange<T>(ResponseType, this);
			}

			int b;
			int c;
            TagToType(out b, out c);
			// The item lies inside an inner node: it goes to a quadrant or stays here.
			OnNext(b, c, ResponseType);
			return this;
		}

		/// <summary>
		/// Splits a full leaf. The bounds are snapped first so the midpoints are fixed, every
		/// buffered item is routed, and the buffer is cleared, which turns this into an inner node.
		/// </summary>
		private void SetDefaultSettings()
		{
			OnShown();

			int b;
			int c;
            TagToType(out b, out c);

			for (int a = 0; a < BlockCaret; a++)
			{
				T ResponseType = EventLock[a];
				OnNext(b, c, ResponseType);
			}

			BlockCaret = 0;
			EventLock = null;
		}

		/// <summary>
		/// Routes only when both sides span at least two values; otherwise, and for any item
		/// crossing a midpoint, the item stays in TheHarness. Upper quadrants start one past the
		/// midpoint.
		/// </summary>
		private void OnNext(int PropertyFunc, int SegmentsCount, T Endpoint)
		{
			if (Uninitialized > LessEqual && Unaligned > Friend)
			{
				if (Endpoint.OPUriSsl <= SegmentsCount)
				{
					if (Endpoint.ImageHelper <= PropertyFunc) { TypeDefField(ref DotNet4List, Endpoint, LessEqual, Friend, PropertyFunc, SegmentsCount); return; }
					if (Endpoint.TimeMinutes > PropertyFunc) { TypeDefField(ref Entries, Endpoint, PropertyFunc + 1, Friend, Uninitialized, SegmentsCount); return; }
				}
				else if (Endpoint.BindingInits > SegmentsCount) 
				{
					if (Endpoint.ImageHelper <= PropertyFunc) { TypeDefField(ref CatchBlocks, Endpoint, LessEqual, SegmentsCount + 1, PropertyFunc, Unaligned); return; }
					if (Endpoint.TimeMinutes > PropertyFunc) { TypeDefField(ref QueryParam, Endpoint, PropertyFunc + 1, SegmentsCount + 1, Uninitialized, Unaligned); return; }
				}
			}

			if (TheHarness == null) TheHarness = new List<T>();
			TheHarness.Add(Endpoint);
		}

		/// <summary>
		/// Fills a child slot. An empty slot gets a leaf with the quadrant bounds; a child whose
		/// bounds hold the item takes it; any other child is wrapped in a new parent that keeps the
		/// item.
		/// </summary>
		private void TypeDefField(ref PageRange<T> EffectData, T CultureNames, int VolumeInfo, int ShouldValidate, int OptionalList, int CorModule2)
		{
			if (EffectData == null)
			{
				EffectData = new PageRange<T>(CultureNames, VolumeInfo, ShouldValidate, OptionalList, CorModule2);
				return;
			}
			if (AtHourOfDay(EffectData, CultureNames.TimeMinutes, CultureNames.BindingInits, CultureNames.ImageHelper, CultureNames.OPUriSsl))
			{
				// The returned node can be ignored, since an item that fits makes the child return
				// itself.
				EffectData.ReadBString(CultureNames);
				return;
			}
			EffectData = new PageRange<T>(CultureNames, EffectData);
		}

		/// <summary>
		/// True when the item's rectangle lies fully inside the node's bounds, edges included.
		/// </summary>
		private bool AtHourOfDay(PageRange<T> IsConditional, int InsertBanner, int ZoomComboBox, int IsEndOfStream, int FriendlyDate)
		{
			return InsertBanner >= IsConditional.LessEqual && IsEndOfStream <= IsConditional.Uninitialized && ZoomComboBox >= IsConditional.Friend &&  !(FriendlyDate > IsConditional.Unaligned);
		}


		/// <summary>
		/// Grows this node's bounds to also cover the other node's bounds.
		/// </summary>
		private void BuildUp(PageRange<T> DelaySign)
		{
			if (LessEqual > DelaySign.LessEqual) LessEqual = DelaySign.LessEqual;
			if (Friend > DelaySign.Friend) Friend = DelaySign.Friend;

			if (Uninitialized < DelaySign.Uninitialized) Uninitialized = DelaySign.Uninitialized;
			if (Unaligned < DelaySign.Unaligned) Unaligned = DelaySign.Unaligned;
		}

		/// <summary>
		/// Snaps the bounds to a square of power-of-two side a that starts at a multiple of a.
		/// Example: first 3..5 and second 0..1 give a = 3, rounded to 4. The block of 4 holding 3
		/// ends at 3, short of 5, so a doubles to 8 and both coordinates become 0..7.
		/// </summary>
		public void OnShown()
		{
			int a = Math.Max(Unaligned- Friend, Uninitialized - LessEqual) + 1;
			a = GetSymReader(a);
			int b = Friend / a * a + a -1;
			int c = LessEqual / a * a + a -1;
			// Doubling is needed because an aligned block of the rounded size can still be cut by
			// an alignment boundary.
			while (c < Uninitialized || b < Unaligned)
			{
				a *= 2;
				b = Friend / a * a + a - 1;
				c = LessEqual / a * a + a - 1;
			}	
		
			Unaligned = b;
			Uninitialized = c;

			Friend = Unaligned + 1 - a;
			LessEqual = Uninitialized + 1 - a;
		}
		/// <summary>
		/// Rounds up to a power of two by spreading the top set bit downward: 3 gives 4, 4 stays 4,
		/// and 5 gives 8.
		/// </summary>
		private static int GetSymReader(int DefaultKey)
		{
			DefaultKey--;
			DefaultKey |= DefaultKey >> 1;
			DefaultKey |= DefaultKey >> 2;
			DefaultKey |= DefaultKey >> 4;
			DefaultKey |= DefaultKey >> 8;
			DefaultKey |= DefaultKey >> 16;
			DefaultKey++;

			return DefaultKey;
		}


		/// <summary>
		/// Point lookup. A point outside the root bounds gives null; otherwise HasFiles starts at
		/// the root bounds and is narrowed on the way down. The listed items are not filtered
		/// against the point.
		/// </summary>
		internal List<T> ReleaseLease(int InPath, int GenderEnum, out EnumValues HasFiles)
		{

			if (InPath < LessEqual || InPath > Uninitialized || GenderEnum <Friend || GenderEnum > Unaligned)
			{
				HasFiles = null;
				return null;
			}

			HasFiles = new EnumValues(LessEqual, Friend, Uninitialized, Unaligned);

			List<T> NotNullTwo = new List<T>();
            GetFreeMemory(InPath, GenderEnum, HasFiles, NotNullTwo);

			return NotNullTwo;
		}

		/// <summary>
		/// Adds this node's own items; a leaf ends the walk. An inner node descends only into the
		/// quadrant holding the point, and an empty quadrant stops the walk with HasFiles left at
		/// that quadrant's bounds.
		/// </summary>
		private void GetFreeMemory(int HasText, int SchemaProvider, EnumValues ShowBaseTypes, List<T> NotNullTwo)
		{
			if (TheHarness != null) NotNullTwo.AddRange(TheHarness);

			// A leaf has no children, and its unused buffer slots are null, so only the filled
			// slots are added to the result.
			if (EventLock != null)
			{
				for (int a = 0; a < BlockCaret; a++) NotNullTwo.Add(EventLock[a]);
				return;
			}

            PageRange<T> UUID = GetUsingList(HasText, SchemaProvider, ShowBaseTypes);
			if (UUID != null) UUID.GetFreeMemory(HasText, SchemaProvider, ShowBaseTypes, NotNullTwo);
		}

        /// <summary>
        /// Picks the quadrant holding the point and cuts the matching halves of BufferedEvents. For
        /// example, on a 0..7 node with midpoints 3 and 3, point (5, 2) sets first min to 4 and
        /// second max to 3 and returns Entries.
        /// </summary>
        private PageRange<T> GetUsingList(int TargetName, int IsLcid, EnumValues BufferedEvents)
		{
			int IsDone;
			int NowUnmanaged;
			TagToType(out IsDone, out NowUnmanaged);

			if (TargetName <= IsDone)
			{
				BufferedEvents.ImageHelper = IsDone;
				if (IsLcid <= NowUnmanaged)
				{
					BufferedEvents.OPUriSsl = NowUnmanaged;
					return DotNet4List;
				}
				{
					BufferedEvents.BindingInits= NowUnmanaged + 1;
					return CatchBlocks;
				}
			}
			else
			{
				BufferedEvents.TimeMinutes = IsDone + 1;
				if (IsLcid <= NowUnmanaged)
				{
					BufferedEvents.OPUriSsl = NowUnmanaged;
					return Entries;
				}
				{
					BufferedEvents.BindingInits= NowUnmanaged + 1;
					return QueryParam;
				}
			}
		}

		
		
		/// <summary>
		/// Midpoints given as the last value of the lower half: 0..7 gives 3, so the halves are
		/// 0..3 and 4..7.
		/// </summary>
		private void TagToType(out int ContainerType, out int WhenExpression)
		{
			ContainerType = (Uninitialized + LessEqual + 1)/2 - 1;
			WhenExpression = (Unaligned + Friend + 1)/2 -1;
		}

		/// <summary>
		/// Area query over first DefaultCursor..InnerContent and second CanRead..FirstRun; a node
		/// that does not overlap that rectangle is skipped along with its whole subtree.
		/// </summary>
		internal void ResolveAsType(int DefaultCursor, int CanRead, int InnerContent, int FirstRun, bool ShouldShow, Action<T> Fingerprint)
		{

			if (InnerContent < LessEqual || DefaultCursor > Uninitialized || FirstRun < Friend || CanRead > Unaligned)
			{
				return;
			}

			TestEnumName(DefaultCursor, CanRead, InnerContent, FirstRun, ShouldShow, Fingerprint);
			return;
		}

		/// <summary>
		/// Offers every item stored at this node to SubscribeToAll and passes the accepted ones to
		/// the callback. It then asks all four children, each of which runs its own overlap check.
		/// </summary>
		private void TestEnumName(int EscChar, int OptionKeyword, int EndRegex, int ClientName, bool NewImageHeight, Action<T> Counter3)
		{

			if (TheHarness != null)
			{
				for (int a = 0; a < TheHarness.Count; a++)
                {
                    if (TheHarness[a].SubscribeToAll(EscChar, OptionKeyword, EndRegex, ClientName, NewImageHeight))
                    {
                        Counter3.Invoke(TheHarness[a]);
                    }
                }
			}

			if (EventLock != null)
			{
				for (int a = 0; a < EventLock.Length; a++)
				{
                    T CurrentSkinType = EventLock[a];
                    // Slots fill from 0, so the first null marks the end of the used part.
                    if (CurrentSkinType == null) break;

                    if (CurrentSkinType.SubscribeToAll(EscChar, OptionKeyword, EndRegex, ClientName, NewImageHeight))
                    {
                        Counter3.Invoke(CurrentSkinType);
                    }
				}
                return;
			}

			if (DotNet4List != null) DotNet4List.ResolveAsType(EscChar, OptionKeyword, EndRegex, ClientName, NewImageHeight, Counter3);
			if (CatchBlocks != null) CatchBlocks.ResolveAsType(EscChar, OptionKeyword, EndRegex, ClientName, NewImageHeight, Counter3);
			if (Entries != null) Entries.ResolveAsType(EscChar, OptionKeyword, EndRegex, ClientName, NewImageHeight, Counter3);
			if (QueryParam != null) QueryParam.ResolveAsType(EscChar, OptionKeyword, EndRegex, ClientName, NewImageHeight, Counter3);
		}
	}
}
