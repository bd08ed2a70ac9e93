/*
 * Indexes rectangular cell ranges in a region quadtree so the ranges near a cell, or the ones
 * overlapping a range, can be found without scanning them all. Each range is a MathOperator whose
 * CompanyName/InProgress form the low corner and ValueBacking/ClearOne the high corner.
 * CacheHelpers holds the root and must take whatever AddFileHandler returns, because adding an
 * object outside the root's bounds creates a larger parent node that becomes the new root. A node
 * starts as a leaf buffering objects; when the buffer fills, its bounds snap to an aligned
 * power-of-two square and the objects move into four quadrant children, while objects crossing a
 * split line stay in the node's own list. Lookups descend one quadrant per level and collect those
 * lists, and range visits recurse into every child that overlaps.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using System.Linq;

namespace FlexCel.XlsAdapter
{
	#region Cache Helpers
	///<summary>
	/// Keeps MathOperators in a quadtree so they can be found quickly by cell position.
	///</summary>
	internal class CacheHelpers<T>
		where T: MathOperator
	{
		/// <summary>
		/// Root of the quadtree; null until the first object is added, and again after ParsePath.
		/// </summary>
		private ToolBarSlider<T> FuncList;

		///<summary>
		/// Adds an object to the tree.
		///</summary>
		/// <param name="OnlyFor">The object to add.</param>
		public void TryGetByFirst(T OnlyFor)
		{
			if (FuncList == null)
			{
				// The first object becomes a leaf whose bounds are exactly that object's range.
				FuncList = new ToolBarSlider<T>(OnlyFor);
				return;
			}

			// A new parent is returned when the object lies outside the current root, so the root
			// must be reassigned here or the tree would lose that object.
			FuncList = FuncList.AddFileHandler(OnlyFor);
		}

		/// <summary>
		/// Returns the objects stored in the nodes that contain the cell at <paramref name="InRow"/>, <paramref name="InCol"/>.
		/// </summary>
		/// <param name="InRow">Row of the cell to search.</param>
		/// <param name="InCol">Column of the cell to search.</param>
		/// <param name="IsDefined">The bounds of the region searched, or <b>null</b> if the cell is outside the tree.</param>
		/// <returns>The objects found, or <b>null</b> if the cell is outside the tree.</returns>
		public List<T> GetBoundaries(int InRow, int InCol, out MathOperator IsDefined)
		{
			if (FuncList == null)
			{
				IsDefined = null;
				return null;
			}

			// Also returns null when the cell is outside the root's bounds; otherwise IsDefined is
			// the region the search narrowed to.
			return FuncList.LinkClicked(InRow, InCol, out IsDefined);
		}

		internal void ParsePath()
		{
			// Drops the whole tree; the next add starts a fresh root.
			FuncList = null;
		}

		internal void UnloadSymbols(int RangeStart, int RangeEnd, int ColStart, int ColEnd, bool AllowExtendedFormats, Action<T> DeclaredKeys)
		{
			if (FuncList == null) return;
			// The callback gets each stored object in an overlapping node that also passes its own
			// NameEquals test with these same arguments, in this order.
			FuncList.CheckForEvent(RangeStart, RangeEnd, ColStart, ColEnd, AllowExtendedFormats, DeclaredKeys);
		}
	}

	///<summary>
	/// A simple quadtree used as to perform fast searchs on a grid position.
	///</summary>
	internal class ToolBarSlider<T>
		where T:MathOperator
	{
		#region Private fields
		/// <summary>
		/// Leaf capacity: Parent starts at 1 and reaches 10 on the tenth object, which splits the
		/// leaf.
		/// </summary>
		private const int MAX_ITEMS = 10;
		/// <summary>
		/// Node bounds: MachineID..HtmlDivider is the CompanyName..ValueBacking axis, compared with
		/// the row in lookups, and FTimeout..SaveAccount is the InProgress..ClearOne axis, compared
		/// with the column.
		/// </summary>
		private int MachineID;
		private int HtmlDivider;
		private int FTimeout;
		private int SaveAccount;

		/// <summary>
		/// Objects that cross a split line of this node, or that the merging constructor keeps
		/// here, and so are not stored in any child.
		/// </summary>
		private List<T> HashCard;

		/// <summary>
		/// Leaf buffer, filled from index 0 in order with Parent as the count; it is non-null only
		/// while the node is a leaf.
		/// </summary>
		private T[] ProjectInfo;
		private int Parent;

		/// <summary>
		/// Quadrant children split at GetScaleFactor's midpoints: RootPattern low/low, HashChange
		/// high first axis/low second, ResolverUser low/high, ProductDebug high/high.
		/// </summary>
		private ToolBarSlider<T> RootPattern;
		private ToolBarSlider<T> ResolverUser;
		private ToolBarSlider<T> HashChange;
		private ToolBarSlider<T> ProductDebug;
		#endregion

		#region Constructors
		public ToolBarSlider(T AllowEditing)
		{
			ProjectInfo = new T[MAX_ITEMS];
			ProjectInfo[0] = AllowEditing;
			Parent = 1;
			MachineID = AllowEditing.CompanyName;
			FTimeout = AllowEditing.InProgress;
			HtmlDivider = AllowEditing.ValueBacking;
			SaveAccount = AllowEditing.ClearOne;
		}

		/// <summary>
		/// Leaf for a quadrant: its bounds come from the parent's split, and later objects routed
		/// here lie inside them, so the bounds don't change.
		/// </summary>
		public ToolBarSlider(T AllowEditing, int Left, int Top, int Right, int Bottom)
		{
			ProjectInfo = new T[MAX_ITEMS];
			ProjectInfo[0] = AllowEditing;
			Parent = 1;

			MachineID = Left;
			FTimeout = Top;
			HtmlDivider = Right;
			SaveAccount = Bottom;
		}

		//Merges the object "Moved" with the Node objects.
		public ToolBarSlider(T Moved, ToolBarSlider<T> Original)
		{
			// Builds a parent covering both Moved and the existing subtree Original; Moved is kept
			// in this node's own list and Original becomes one child.
			MachineID = Moved.CompanyName;
			FTimeout = Moved.InProgress;
			HtmlDivider = Moved.ValueBacking;
			SaveAccount = Moved.ClearOne;

			// After growing to include Original, the box is snapped to an aligned power-of-two
			// square so the midpoints halve it evenly.
			AdjustSize(Original);

			GetIndentName();

			HashCard = new List<T>();
			HashCard.Add(Moved);

			int mid_row, mid_col;
			GetScaleFactor(out mid_row, out mid_col);
			// Original goes under the one quadrant holding it entirely; e.g. bounds 0..7 give
			// midpoints 3, so an Original with ValueBacking 3 and ClearOne 2 becomes RootPattern.
			if (Original.SaveAccount <= mid_col)
			{
				if (Original.HtmlDivider <= mid_row)
				{
					RootPattern = Original;
					return;
				}
				if (Original.MachineID > mid_row)
				{
					HashChange = Original;
					return;
				}
			}
			else if (Original.FTimeout > mid_col)
			{
				if (Original.HtmlDivider <= mid_row)
				{
					ResolverUser = Original;
					return;
				}
				if (Original.MachineID > mid_row)
				{
					ProductDebug = Original;
					return;
				}
			}

			// Reached when Original crosses a midpoint and fits no single quadrant.
			XlsMessages.ThrowException(XlsErr.ErrInternal);
		}

		/// <summary>
		/// Adds a new object to the Node.
		/// </summary>
		/// <param name="CurPt">The object to add</param>
		/// <returns>The root of the tree after the object was added.</returns>
		internal ToolBarSlider<T> AddFileHandler(T CurPt)
		{
			if (ProjectInfo != null)
			{
				//Node is not filled.
				ProjectInfo[Parent] = CurPt;
				Parent++;

				// While buffering, the leaf's bounds grow to include each new object.
				if (CurPt.CompanyName < MachineID)
					MachineID = CurPt.CompanyName;
				if (CurPt.InProgress < FTimeout)
					FTimeout = CurPt.InProgress;
				if (CurPt.ValueBacking > HtmlDivider)
					HtmlDivider = CurPt.ValueBacking;
				if (CurPt.ClearOne > SaveAccount)
					SaveAccount = CurPt.ClearOne;

				if (Parent < MAX_ITEMS)
					return this;

				// On the tenth object the leaf turns internal: it snaps its bounds, redistributes
				// the buffered objects, and drops the buffer, since a null ProjectInfo is what
				// marks an internal node.
				GetIndentName();
				Create();
				Parent = 0;
				ProjectInfo = null;

				return this;
			}

			//Node is filled and CurPt is outside the subtree.
			if (!(CurPt.CompanyName >= MachineID && CurPt.ValueBacking <= HtmlDivider && CurPt.InProgress >= FTimeout && CurPt.ClearOne <= SaveAccount))
				return new ToolBarSlider<T>(CurPt, this);

			//Node is filled and CurPt is inside the subtree - Just insert it.
			int SetPos, WrapList;
			// CurPt lies inside this node, so it is routed by the midpoints; an outside object
			// instead got a new parent above, which the caller must take as its root.
			GetScaleFactor(out SetPos, out WrapList);
			Insert(SetPos, WrapList, CurPt);
			return this;
		}

		private void Create()
		{
			int SetPos, WrapList;
			GetScaleFactor(out SetPos, out WrapList);

			// Parent equals MAX_ITEMS at this point, so every buffered object is placed.
			for (int i = 0; i < Parent; i++)
			{
				T CurPt = ProjectInfo[i];
				Insert(SetPos, WrapList, CurPt);
			}
		}

		private void Insert(int SetPos, int WrapList, T CurPt)
		{
			// A node spanning a single row or column cannot split, so everything stays local;
			// otherwise an object wholly on one side of both midpoints goes to that quadrant, e.g.
			// node 4..7 has midpoint 5, so the upper quadrants start at 6.
			if (HtmlDivider > MachineID && SaveAccount > FTimeout)
			{
				if (CurPt.ClearOne <= WrapList)
				{
					if (CurPt.ValueBacking <= SetPos)
					{
						TestNewDateYMD(ref RootPattern, CurPt, MachineID, FTimeout, SetPos, WrapList);
						return;
					}

					if (CurPt.CompanyName > SetPos)
					{
						TestNewDateYMD(ref HashChange, CurPt, SetPos + 1, FTimeout, HtmlDivider, WrapList);
						return;
					}
				}
				else if (CurPt.InProgress > WrapList)
				{
					if (CurPt.ValueBacking <= SetPos)
					{
						TestNewDateYMD(ref ResolverUser, CurPt, MachineID, WrapList + 1, SetPos, SaveAccount);
						return;
					}

					if (CurPt.CompanyName > SetPos)
					{
						TestNewDateYMD(ref ProductDebug, CurPt, SetPos + 1, WrapList + 1, HtmlDivider, SaveAccount);
						return;
					}
				}
			}

			//If we arrive here the item is not contained in the Node.
			if (HashCard == null) HashCard = new List<T>();
			// Objects crossing a midpoint land in the local list.
			HashCard.Add(CurPt);
		}

		private void TestNewDateYMD(ref ToolBarSlider<T> CurNode, T CurPt, int left, int top, int right, int bottom)
		{
			// An empty quadrant gets a new leaf with the quadrant's bounds; an existing child that
			// contains the object takes it; otherwise the child is replaced by a parent covering
			// both.
			if (CurNode == null)
				CurNode = new ToolBarSlider<T>(CurPt, left, top, right, bottom);
			else if (TestHsl(CurNode, CurPt.CompanyName, CurPt.InProgress, CurPt.ValueBacking, CurPt.ClearOne))
				CurNode.AddFileHandler(CurPt);
			else
				CurNode = new ToolBarSlider<T>(CurPt, CurNode);
		}
		#endregion

		private bool TestHsl(ToolBarSlider<T> CurNode, int left, int top, int right, int bottom)
		{
			return left >= CurNode.MachineID && right <= CurNode.HtmlDivider && top >= CurNode.FTimeout && bottom <= CurNode.SaveAccount;
		}
		#region Auxiliary members
		private void AdjustSize(ToolBarSlider<T> CurNode)
		{
			if (MachineID > CurNode.MachineID) MachineID = CurNode.MachineID;
			if (FTimeout > CurNode.FTimeout) FTimeout = CurNode.FTimeout;
			if (HtmlDivider < CurNode.HtmlDivider) HtmlDivider = CurNode.HtmlDivider;
			if (SaveAccount < CurNode.SaveAccount) SaveAccount = CurNode.SaveAccount;
		}

		public void GetIndentName()
		{
			// Side length needed to cover the larger span, counting both ends.
			int QuadDim = Math.Max(SaveAccount - FTimeout, HtmlDivider - MachineID) + 1;

			// Rounded up to a power of two.
			QuadDim = GetMemberList(QuadDim);

			int bottom = (FTimeout / QuadDim) * QuadDim + QuadDim - 1;
			int right = (MachineID / QuadDim) * QuadDim + QuadDim - 1;

			// Doubles until the aligned block starting at the multiple of QuadDim below each low
			// edge reaches the high edges; e.g. rows 3..6 and columns 0..1 give 4, the row block
			// 0..3 misses 6, so QuadDim becomes 8 and both axes become 0..7.
			while (right < HtmlDivider || bottom < SaveAccount)
			{
				QuadDim *= 2;
				bottom = (FTimeout / QuadDim) * QuadDim + QuadDim - 1;
				right = (MachineID / QuadDim) * QuadDim + QuadDim - 1;
			}

			SaveAccount = bottom;
			HtmlDivider = right;
			FTimeout = SaveAccount + 1 - QuadDim;
			MachineID = HtmlDivider + 1 - QuadDim;
		}

		private static int GetMemberList(int v)
		{
			// Smears the highest set bit downward to get the next power of two at or above v: 5 →
			// 4 → 7 → 8, while 8 stays 8.
			v--;
			v |= v >> 1;
			v |= v >> 2;
			v |= v >> 4;
			v |= v >> 8;
			v |= v >> 16;
			v++;
			return v;
		}
		#endregion

		#region Get Boundaries
		//Will get the objects that are inside the spedified boundaries.
		internal List<T> LinkClicked(int SitePrecedence, int EndOffset, out MathOperator FirstRecord)
		{
			// A cell outside this node yields null, the same as CacheHelpers with no tree.
			if (SitePrecedence < MachineID || SitePrecedence > HtmlDivider || EndOffset < FTimeout || EndOffset > SaveAccount)
			{
				FirstRecord = null;
				return null;
			}

			// Starts as this node's bounds; SetBoundary halves it on each axis per level
			// descended.
			FirstRecord = new MathOperator(MachineID, FTimeout, HtmlDivider, SaveAccount);

			List<T> Result = new List<T>();
			Rescale(SitePrecedence, EndOffset, FirstRecord, Result);
			return Result;
		}


		//Used to quickly search inside the collection.
		private void Rescale(int OptionFlags, int Interactivity, MathOperator Issued, List<T> BeginRegexType)
		{
			if (HashCard != null)
				BeginRegexType.AddRange(HashCard);

			if (ProjectInfo != null) //No subtree
			{
				// Only the filled slots are added, not the null entries of unused slots.
				for (int i = 0; i < Parent; i++) BeginRegexType.Add(ProjectInfo[i]);
				return;
			}

			// Descends only into the quadrant holding the cell; the local lists along the path are
			// added whether or not their objects cover the cell, so callers get candidates.
			var v = SetBoundary(OptionFlags, Interactivity, Issued);

			if (v != null)
				v.Rescale(OptionFlags, Interactivity, Issued, BeginRegexType);
		}

		private ToolBarSlider<T> SetBoundary(int SemicolonToken, int TypeAttr, MathOperator ShowArguments)
		{
			int mid_row, mid_col;
			GetScaleFactor(out mid_row, out mid_col);
			// Cells on the midpoint row or column belong to the low quadrant, matching the <=
			// tests in Insert.
			if (SemicolonToken <= mid_row)
			{
				ShowArguments.ValueBacking = mid_row;

				if (TypeAttr <= mid_col)
				{
					ShowArguments.ClearOne = mid_col;
					return RootPattern;
				}
				else
				{
					ShowArguments.InProgress = mid_col + 1;
					return ResolverUser;
				}
			}
			else //oRow > mid_row
			{
				ShowArguments.CompanyName = mid_row + 1;

				if (TypeAttr <= mid_col)
				{
					ShowArguments.ClearOne = mid_col;
					return HashChange;
				}
				else
				{
					ShowArguments.InProgress = mid_col + 1;
					return ProductDebug;
				}
			}
		}
		#endregion

		private void GetScaleFactor(out int mid_row, out int mid_col)
		{
			// Last index of the low half: for 0..7, (7 + 0 + 1) / 2 - 1 = 3.
			mid_row = (HtmlDivider + MachineID + 1) / 2 - 1;
			mid_col = (SaveAccount + FTimeout + 1) / 2 - 1;
		}

		internal void CheckForEvent(int PathInfo, int LBracketToken, int Booking, int ErrorMessages, bool Transient, Action<T> IsAlive)
		{
			// Skips this subtree when the query box misses it; the arguments are read as
			// first-axis low, second-axis low, first-axis high, second-axis high, in the order of
			// MachineID, FTimeout, HtmlDivider, SaveAccount.
			if (Booking < MachineID || PathInfo > HtmlDivider || ErrorMessages < FTimeout || LBracketToken > SaveAccount) return;
			DeleteDatabase(PathInfo, LBracketToken, Booking, ErrorMessages, Transient, IsAlive);
		}

		private void DeleteDatabase(int LongPrimitiveN, int SourceCount, int ChunkNumber, int IsPrimaryBlob, bool YieldToken, Action<T> AssetFilenames)
		{
			if (HashCard != null)
			{
				for (int i = 0; i < HashCard.Count; i++)
				{
					// Local objects are tested one by one, since overlapping the node doesn't mean
					// they overlap the query.
					if (HashCard[i].NameEquals(LongPrimitiveN, SourceCount, ChunkNumber, IsPrimaryBlob, YieldToken)) AssetFilenames(HashCard[i]);
				}
			}

			if (ProjectInfo != null) //No subtree
			{
				for (int i = 0; i < ProjectInfo.Length; i++)
				{
					// Slots fill in order, so the first null marks the end of the buffer.
					if (ProjectInfo[i] == null) return;
					if (!ProjectInfo[i].NameEquals(LongPrimitiveN, SourceCount, ChunkNumber, IsPrimaryBlob, YieldToken)) continue;
					AssetFilenames(ProjectInfo[i]);
				}
			}
			else
			{
				// Each child repeats the overlap test before it is visited.
				if (RootPattern != null) RootPattern.CheckForEvent(LongPrimitiveN, SourceCount, ChunkNumber, IsPrimaryBlob, YieldToken, AssetFilenames);
				if (ResolverUser != null) ResolverUser.CheckForEvent(LongPrimitiveN, SourceCount, ChunkNumber, IsPrimaryBlob, YieldToken, AssetFilenames);
				if (HashChange != null) HashChange.CheckForEvent(LongPrimitiveN, SourceCount, ChunkNumber, IsPrimaryBlob, YieldToken, AssetFilenames);
				if (ProductDebug != null) ProductDebug.CheckForEvent(LongPrimitiveN, SourceCount, ChunkNumber, IsPrimaryBlob, YieldToken, AssetFilenames);
			}
		}
	}
	#endregion
}
