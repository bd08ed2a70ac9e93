/*
 * Keeps a spatial index of rectangular objects as a quadtree, where each object gives its minimum
 * and maximum x and y. SystemStart holds the root node, and every insertion replaces that root
 * with whatever node the insert returns, because inserting outside the current bounds builds a
 * larger parent above the old root. A leaf keeps objects in a small array until its tenth object
 * arrives. It then snaps its bounds to an aligned power-of-two square and pushes each object into
 * one of four quadrant children, or into the node's own list if the object straddles a midline.
 * Point queries collect candidates along one path down the tree, while rectangle queries visit
 * every overlapping node and filter with each object's own test.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Owner of the root node; the root is null until the first insertion and again after clearing.
    /// </summary>
    internal class SystemStart<T>where T:ServerUpgraded
	{	 
		private RestFnImpl<T> Candidates = null;

		/// <summary>
		/// Inserts an object: the first one creates a leaf bounded by exactly that object, and
		/// later ones must store the returned node since it may be a new parent.
		/// </summary>
		public void RemoveSegment(T Throttle)
		{
			if (Candidates == null)
			{
				Candidates = new RestFnImpl<T>(Throttle);
			}
			else
			{
				Candidates = Candidates.NarrowTo(Throttle);					
			}
		}

		/// <summary>
		/// Returns null and a null rectangle on an empty index; otherwise the root decides whether
		/// the point lies inside its bounds.
		/// </summary>
		public List<T> Percent1(int IsToken, int CanonicalID, out ServerUpgraded BaseReader)
		{
			if (Candidates == null)
			{
				BaseReader = null;
				return null;
			}
			return Candidates.ReplyEmail(IsToken, CanonicalID, out BaseReader);
		}

        internal void CreateHmac()
        {
            Candidates = null;
        }

        /// <summary>
        /// The four integers are the query's min x, min y, max x and max y, as compared in
        /// CopyUpTo.
        /// </summary>
        internal void DrawImage(int SpaRoom5, int IncludeFiles, int ColorOutHigh, int BrushWidth, bool CredentialData, Action<T> Disallow)
		{
			if (Candidates == null) return;
			Candidates.CopyUpTo(SpaRoom5, IncludeFiles, ColorOutHigh, BrushWidth, CredentialData, Disallow);
		}


	}

	/// <summary>
	/// One quadtree node, acting as a leaf while CurrentTarget is non-null and as an internal node
	/// with up to four children after that.
	/// </summary>
	internal class RestFnImpl <T>where T:ServerUpgraded
	{
		const int StorageFiles = 10;

		/// <summary>
		/// Node bounds, all inclusive: TableIndex and Partials are min and max x, Capacity and
		/// SelectionEnd are min and max y.
		/// </summary>
		int TableIndex;
		int Capacity;
		int Partials;
		int SelectionEnd;

		/// <summary>
		/// Objects kept at an internal node because they do not fit wholly inside a single
		/// quadrant.
		/// </summary>
		List<T> FoodOfGrocery;
        /// <summary>
        /// Leaf storage with ShadowSize used slots; unused slots stay null, which Contact relies on
        /// to stop.
        /// </summary>
        T[] CurrentTarget;
        int ShadowSize;

        /// <summary>
        /// Quadrant children: SystemProperty is low x and low y, EqualityUnits high x and low y,
        /// Changing low x and high y, LinenumStart high x and high y.
        /// </summary>
        RestFnImpl<T> SystemProperty;
		RestFnImpl<T> Changing;
		RestFnImpl<T> EqualityUnits;
		RestFnImpl<T> LinenumStart;


		public RestFnImpl(T StatusValue)
		{
			CurrentTarget = new T[StorageFiles];
			CurrentTarget[0] = StatusValue;
			ShadowSize = 1;

			TableIndex = StatusValue.ObjectToID;
			Capacity = StatusValue.PhoneNumbers;
			Partials = StatusValue.ContextKey;
			SelectionEnd = StatusValue.MockScheduler;
		}

		/// <summary>
		/// Leaf with fixed quadrant bounds handed down by a parent, so a later split keeps the
		/// quadrant's alignment.
		/// </summary>
		public RestFnImpl(T SharedSet, int GroupType, int AppConfig, int FriendlyDate, int Arbiters)
		{
			CurrentTarget = new T[StorageFiles];
			CurrentTarget[0] = SharedSet;
			ShadowSize = 1;
	
			TableIndex = GroupType;
			Capacity = AppConfig;
			Partials = FriendlyDate;
			SelectionEnd = Arbiters;
		}

		/// <summary>
		/// Builds a parent above an existing node when a new object falls outside it: the bounds
		/// become the snapped union of both, the new object goes straight into this node's list,
		/// and the old node must then fit wholly inside one quadrant.
		/// </summary>
		public RestFnImpl(T HourlyWage, RestFnImpl<T> Credentials)
		{
			TableIndex = HourlyWage.ObjectToID;
			Capacity = HourlyWage.PhoneNumbers;
			Partials = HourlyWage.ContextKey;
			SelectionEnd = HourlyWage.MockScheduler;

            GetPrimaryKey(Credentials);
			UpdateRelease();
            FoodOfGrocery = new List<T>(); //Instead of creating the node, we create a list.
            FoodOfGrocery.Add(HourlyWage);
			
			int XZoomToWindow, YZoomToWindow;
			IsNumericType(out XZoomToWindow, out YZoomToWindow);
			if (Credentials.SelectionEnd <= YZoomToWindow)
			{			
				if (Credentials.Partials <= XZoomToWindow)
				{
					System.Diagnostics.Debug.Assert(SystemProperty == null);
					SystemProperty = Credentials;
					return;
				}
				if (Credentials.TableIndex > XZoomToWindow)
				{
					System.Diagnostics.Debug.Assert(EqualityUnits == null);
					EqualityUnits = Credentials;
					return;
				}
			}
			else if (Credentials.Capacity > YZoomToWindow)
			{
				if (Credentials.Partials <= XZoomToWindow)
				{
					System.Diagnostics.Debug.Assert(Changing == null);
					Changing = Credentials;
					return;
				}
				if (Credentials.TableIndex > XZoomToWindow)
				{
					System.Diagnostics.Debug.Assert(LinenumStart == null);
					LinenumStart = Credentials;
					return;
				}
			}

			// Reached only when the old node straddles a midline of the enlarged square, which
			// would break the rule that children lie inside one quadrant.
			XlsMessages.ThrowException(XlsErr.ErrInternal);
		}

		/// <summary>
		/// Returns the node that should replace this one in the caller's reference: itself when the
		/// object is absorbed, or a new parent when an internal node's bounds do not contain the
		/// object.
		/// </summary>
		internal RestFnImpl<T> NarrowTo(T Lowercase)
		{
			if (CurrentTarget != null)
			{
                CurrentTarget[ShadowSize] = Lowercase;
                ShadowSize++;

				if (Lowercase.ObjectToID < TableIndex) TableIndex = Lowercase.ObjectToID;
				if (Lowercase.PhoneNumbers < Capacity) Capacity = Lowercase.PhoneNumbers;
				if (Lowercase.ContextKey > Partials) Partials = Lowercase.ContextKey;
				if (Lowercase.MockScheduler > SelectionEnd) SelectionEnd = Lowercase.MockScheduler;

                // Leaf bounds have grown to enclose every object added, so the split below can
                // place all of them.
                if (ShadowSize < StorageFiles) return this;
 
                // Snapping must come before distribution because the midpoints used for routing
                // derive from the snapped bounds.
                UpdateRelease();

                //Distribute objects to sub nodes.
                NoQuery();
                ShadowSize = 0;
                CurrentTarget = null;

                return this;
			}

			// An internal node's bounds are fixed, so an object that is only partly inside cannot
			// be stored here.
			if (Lowercase.ObjectToID >= TableIndex &&
				Lowercase.ContextKey <= Partials &&
				Lowercase.PhoneNumbers >= Capacity &&
				Lowercase.MockScheduler <= SelectionEnd)
			{
				int XZoomToWindow, YZoomToWindow;
				IsNumericType(out XZoomToWindow, out YZoomToWindow);
				TestMapInt32(XZoomToWindow, YZoomToWindow, Lowercase);
				return this;
			}

			return new RestFnImpl<T>(Lowercase, this);
		}

		private void NoQuery()
		{
			int XZoomToWindow, YZoomToWindow;
			IsNumericType(out XZoomToWindow, out YZoomToWindow);
			for (int cdx = 0; cdx < ShadowSize; cdx++)
			{
				T RDest = CurrentTarget[cdx];	
				TestMapInt32(XZoomToWindow, YZoomToWindow, RDest);
			}
		}

		private void TestMapInt32(int DataSource, int ConversationId, T StreetNumber)
		{
			// A node one unit wide or high on either axis has no usable midline, so everything
			// lands in its list.
			if (Partials > TableIndex && SelectionEnd > Capacity)
			{
				if (StreetNumber.MockScheduler <= ConversationId)
				{
					if (StreetNumber.ContextKey <= DataSource)
					{
						//4 divided into 1
						LoadInputFile(ref SystemProperty, StreetNumber, TableIndex, Capacity, DataSource, ConversationId);
						return;
					}

					if (StreetNumber.ObjectToID > DataSource)
					{
						//4 divided into 2
						LoadInputFile(ref EqualityUnits, StreetNumber, DataSource + 1, Capacity, Partials, ConversationId);
						return;
					}
				}

				else if (StreetNumber.PhoneNumbers > ConversationId)
				{
					if (StreetNumber.ContextKey <= DataSource)
					{
						//4 divided into 3
						LoadInputFile(ref Changing, StreetNumber, TableIndex, ConversationId + 1, DataSource, SelectionEnd);
						return;
					}

					if (StreetNumber.ObjectToID > DataSource)
					{
						//4 divided into 4
						LoadInputFile(ref LinenumStart, StreetNumber, DataSource + 1, ConversationId + 1, Partials, SelectionEnd);
						return;
					}
				}
			}

			// Objects crossing a midline, or not subdividable, stay at this level.
			if (FoodOfGrocery == null) FoodOfGrocery = new List<T>(); //Instead of creating the node, we create a list.
			FoodOfGrocery.Add(StreetNumber);
		}

		/// <summary>
		/// Routes an object into a quadrant slot, creating a leaf with the quadrant bounds, growing
		/// the child in place, or wrapping the child in a larger parent when the object falls
		/// outside it.
		/// </summary>
		private void LoadInputFile(ref RestFnImpl<T> SubtypeId, T LengthInMeters, int HotelTypes, int IsOverridable, int Topics, int VarianceToken)
		{
			if (SubtypeId == null)
			{
				SubtypeId = new RestFnImpl<T>(LengthInMeters, HotelTypes, IsOverridable, Topics, VarianceToken);
			}
			else if (ParseElement(SubtypeId, LengthInMeters.ObjectToID, LengthInMeters.PhoneNumbers, LengthInMeters.ContextKey, LengthInMeters.MockScheduler)) 
			{
				SubtypeId = SubtypeId.NarrowTo(LengthInMeters); //the node grows by itself.
			}
			else
			{
				SubtypeId = new RestFnImpl<T>(LengthInMeters, SubtypeId);
			}
		}

		/// <summary>
		/// True when the given box lies entirely within the node's bounds.
		/// </summary>
		private bool ParseElement(RestFnImpl<T> RunCount,
			int HasGet, int Methodk,int ForeignKeys, int EqualsKeyword) 
		{ 
			return (HasGet >= RunCount.TableIndex && ForeignKeys <= RunCount.Partials && Methodk >= RunCount.Capacity && EqualsKeyword <= RunCount.SelectionEnd);
		}

		/// <summary>
		/// Widens this node's bounds to also cover the other node's bounds.
		/// </summary>
		private void GetPrimaryKey(RestFnImpl<T> CacheFilename)
		{
			if (TableIndex > CacheFilename.TableIndex) TableIndex = CacheFilename.TableIndex;
			if (Capacity > CacheFilename.Capacity) Capacity = CacheFilename.Capacity;
			if (Partials < CacheFilename.Partials) Partials = CacheFilename.Partials;
			if (SelectionEnd < CacheFilename.SelectionEnd) SelectionEnd = CacheFilename.SelectionEnd;
		}

		/// <summary>
		/// Example: x 3..9, y 2..4 gives Tag = max(2, 6) + 1 = 7, rounded to 8; the aligned block
		/// 0..7 misses x = 9, so Tag doubles to 16, giving bounds 0..15 on both axes.
		/// </summary>
		public void UpdateRelease()
		{
			//Make y and x break bounds into 2^n buckets.
			int Tag = Math.Max(SelectionEnd - Capacity, Partials-TableIndex) + 1;
			Tag = OnCreated(Tag);

			// Last coordinate of the Tag-sized aligned block that contains the current minimum.
			int orr = Capacity / Tag * Tag + Tag - 1;
			int odl = TableIndex / Tag * Tag + Tag - 1;

			while(odl < Partials || orr < SelectionEnd)
			{
				Tag *= 2;
				
				orr = Capacity / Tag * Tag + Tag - 1;
				odl = TableIndex / Tag * Tag + Tag - 1;
			}

			SelectionEnd = orr;
			Partials = odl;

			Capacity = SelectionEnd + 1 - Tag;
			TableIndex = Partials + 1 - Tag;
		}

		/// <summary>
		/// Example: 7 becomes 6, the shifts fill the low bits to 7, and the increment gives 8; an
		/// exact power such as 8 returns unchanged.
		/// </summary>
		private static int OnCreated(int ShouldBeMapped)
		{
			//Round up to the next power of 2.
			ShouldBeMapped--;
			ShouldBeMapped |= ShouldBeMapped >> 1;
			ShouldBeMapped |= ShouldBeMapped >> 2;
			ShouldBeMapped |= ShouldBeMapped >> 4;
			ShouldBeMapped |= ShouldBeMapped >> 8;
			ShouldBeMapped |= ShouldBeMapped >> 16;
			ShouldBeMapped++;
			return ShouldBeMapped;
		}

		/// <summary>
		/// Returns null when the point is outside the bounds; otherwise the out rectangle starts at
		/// these bounds and shrinks to the quadrant on each step down.
		/// </summary>
		internal List<T> ReplyEmail(int TotalTime, int AssetLinks, out ServerUpgraded WriteCount2)
		{
			if (TotalTime < TableIndex || TotalTime > Partials || AssetLinks < Capacity || AssetLinks > SelectionEnd)
			{
				WriteCount2 = null;
				return null;
			}

			WriteCount2 = new ServerUpgraded(TableIndex, Capacity, Partials, SelectionEnd);
			List<T> Lset = new List<T>();
			ReadAsXml(TotalTime, AssetLinks, WriteCount2, Lset);
			return Lset;
		}

		/// <summary>
		/// Adds this node's list, then either all leaf objects, which ends the walk, or descends
		/// into the quadrant holding the point; a missing child stops the walk with the rectangle
		/// set to that empty quadrant.
		/// </summary>
		private void ReadAsXml(int ExampleUrl, int ShopContent, ServerUpgraded Octoface, List<T> AcceptEncoding)
		{
			if (FoodOfGrocery != null) AcceptEncoding.AddRange(FoodOfGrocery);
			if (CurrentTarget != null) 
			{
				for (int i = 0; i < ShadowSize; i++) AcceptEncoding.Add(CurrentTarget[i]);
				return;
			}

			RestFnImpl<T> right = StartDrag(ExampleUrl, ShopContent, Octoface);

			if (right != null)
				right.ReadAsXml(ExampleUrl, ShopContent, Octoface, AcceptEncoding);
		}

		/// <summary>
		/// Picks the quadrant that holds the point and moves the rectangle's edges to that
		/// quadrant's sides, using mid and mid + 1 as in TestMapInt32.
		/// </summary>
		private RestFnImpl<T> StartDrag(int IsUnreachable, int PeopleList, ServerUpgraded TextEditor)
		{
			int XZoomToWindow, YZoomToWindow;
			IsNumericType(out XZoomToWindow, out YZoomToWindow);
			if (IsUnreachable <= XZoomToWindow)
			{
				TextEditor.ContextKey = XZoomToWindow;
				if (PeopleList <= YZoomToWindow)
				{
					TextEditor.MockScheduler = YZoomToWindow;
					return SystemProperty;
				}

				TextEditor.PhoneNumbers = YZoomToWindow + 1;
				return Changing;
			}

			TextEditor.ObjectToID = XZoomToWindow + 1;
			if (PeopleList <= YZoomToWindow)
			{
				TextEditor.MockScheduler = YZoomToWindow;
				return EqualityUnits;
			}

			TextEditor.PhoneNumbers = YZoomToWindow + 1;
			return LinenumStart;
		}

		private void IsNumericType(out int ZoomToWindow, out int LastIndexSize)
		{
			// Example: bounds 0..15 give (15 + 0 + 1) / 2 - 1 = 7, so the low half is 0..7 and the
			// high half is 8..15.
			ZoomToWindow = (Partials + TableIndex + 1) / 2 - 1;
			LastIndexSize = (SelectionEnd + Capacity + 1) / 2 - 1;
		}

		internal void CopyUpTo(int AdoOptions, int IsTypeBuilder, int Durable, int ServicePath, bool GroupKeyword, Action<T> Repeatinterval)
		{
			// Skips this subtree when the query rectangle does not overlap the node's bounds.
			if (Durable < TableIndex || AdoOptions > Partials || ServicePath < Capacity || IsTypeBuilder > SelectionEnd) return;
			Contact(AdoOptions, IsTypeBuilder, Durable, ServicePath, GroupKeyword, Repeatinterval);
		}

		/// <summary>
		/// The final decision for each object belongs to its AsEnumerable check; child subtrees are
		/// visited in the order of the four slots.
		/// </summary>
		private void Contact(int CharValue, int Favicon, int RequiresAmount, int GotoToken, bool Component1, Action<T> StartMode)
		{
			if (FoodOfGrocery != null)
			{
				for (int stdx = 0; stdx < FoodOfGrocery.Count; stdx++)
				{
					if (FoodOfGrocery[stdx].AsEnumerable(CharValue, Favicon, RequiresAmount, GotoToken, Component1)) StartMode(FoodOfGrocery[stdx]);
				}
			}

			if (CurrentTarget != null)
			{
				for (int cdx = 0; cdx < CurrentTarget.Length; cdx++)
				{
					if (CurrentTarget[cdx] == null) 
						break;

					if (CurrentTarget[cdx].AsEnumerable(CharValue, Favicon, RequiresAmount, GotoToken, Component1)) StartMode(CurrentTarget[cdx]);
				}
			}
			else
			{
				if (SystemProperty != null) SystemProperty.CopyUpTo(CharValue, Favicon, RequiresAmount, GotoToken, Component1, StartMode);
				if (Changing != null) Changing.CopyUpTo(CharValue, Favicon, RequiresAmount, GotoToken, Component1, StartMode);
				if (EqualityUnits != null) EqualityUnits.CopyUpTo(CharValue, Favicon, RequiresAmount, GotoToken, Component1, StartMode);
				if (LinenumStart != null) LinenumStart.CopyUpTo(CharValue, Favicon, RequiresAmount, GotoToken, Component1, StartMode);
			}
		}

	}
}
