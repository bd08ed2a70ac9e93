/*
 * Indexes items with rectangular extents in a quadtree: a leaf keeps up to ten items in an array,
 * and an internal node keeps four quadrant children plus a list of items that cross its midlines.
 * OpenWrite may return a new parent when an item falls outside the current block, so callers must
 * keep the returned node as the root. When a leaf fills, its bounds are aligned to a power-of-two
 * square and its items are redistributed. DocInfo gathers candidates for one cell, and AutoDetect
 * reports the items that EnsureValid accepts for an area.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A tree of items with extents.
	/// </summary>
	/// <remarks>
	/// Each node covers a block of rows and columns. Up to a fixed number of items are kept in a simple array; when it fills,
	/// the block is split into four quadrants and the items are moved to them. Items that don't fit in a single quadrant stay in the node.
	/// </remarks>
	internal class ByteSerializer<T> where T : SpecialInput
	{
		/// <summary>
		/// Inclusive top and bottom edges of the block (StreamLock, GrfMode) and its left and right
		/// edges (SourceSpan, EntityFactory), matching an item's AcceptPoolSize, LeakDetector,
		/// Common and Disconnecting.
		/// </summary>
		int StreamLock;
		int SourceSpan;

		int GrfMode;
		int EntityFactory;

		List<T> RefreshButton; //Items that don't fit in a single quadrant.

		private const int MaxTreeLeaves = 10; //Items kept in the array before the node is split.
		
		/// <summary>
		/// Quadrant children in the order top-left, top-right, bottom-left, bottom-right; each
		/// stays null until an item is routed there.
		/// </summary>
		ByteSerializer<T> VisitedFile;
		ByteSerializer<T> TransPixel200;
		
		ByteSerializer<T> HostMetaLink;
		ByteSerializer<T> AllPluginTypes;

		/// <summary>
		/// Leaf array, of which TheLogs slots are filled; it is null in any internal node.
		/// </summary>
		T[] CommonWeb;
		int TheLogs;
		#region Private Methods
		/// <summary>
		/// Rounds a positive value up to a power of two by copying the top bit of value - 1 into
		/// every lower bit and adding one: 5 gives 4, then 7, then 8, while 8 stays 8.
		/// </summary>
		private static int GuidTest(int SyncingFolder)
		{
			SyncingFolder --;
			SyncingFolder |= SyncingFolder >> 1;
			SyncingFolder |= SyncingFolder >> 2;
			SyncingFolder |= SyncingFolder >> 4;
			SyncingFolder |= SyncingFolder >> 8;
			SyncingFolder |= SyncingFolder >> 16;
			SyncingFolder ++;
			return SyncingFolder;
		}
		#endregion
		#region Constructors
		public ByteSerializer(T FullNameCache)
		{
			CommonWeb = new T[MaxTreeLeaves];
			CommonWeb[0] = FullNameCache;
			TheLogs = 1;

			StreamLock = FullNameCache.AcceptPoolSize;
			SourceSpan = FullNameCache.Common;
			GrfMode = FullNameCache.LeakDetector;
			EntityFactory = FullNameCache.Disconnecting;
		}

		/// <summary>
		/// Leaf for one item whose block is a given quadrant, passed as top, left, bottom, right.
		/// </summary>
		public ByteSerializer(T HasAwait, int ColorOutHigh, int ClrNamespace, int StartYear,int StaticName)
		{
			CommonWeb = new T[MaxTreeLeaves];
			CommonWeb[0] = HasAwait;
			TheLogs = 1;
			
			StreamLock = ColorOutHigh;
			SourceSpan = ClrNamespace;
			GrfMode = StartYear;
			EntityFactory = StaticName;
		}

		/// <summary>
		/// Parent over an existing node that doesn't contain the new item: its block is the aligned
		/// union of both, the item goes to the crossing list, and the old node becomes the quadrant
		/// that wholly holds it.
		/// </summary>
		public ByteSerializer(T Balance, ByteSerializer<T> Rollovers)
		{
			StreamLock = Balance.AcceptPoolSize;
			SourceSpan = Balance.Common;
			GrfMode = Balance.LeakDetector;
			EntityFactory = Balance.Disconnecting;

			TestFunction(Rollovers);
			WithBehavior();

			RefreshButton = new List<T>();
			RefreshButton.Add(Balance);
			
			int Middle, MiddleEnd;
			ContainsN(out Middle, out MiddleEnd);
			if (Rollovers.EntityFactory  <= MiddleEnd)
			{
				if (Rollovers.GrfMode <= Middle)
				{
					VisitedFile = Rollovers;
					return;
				}
				else if (Rollovers.StreamLock > Middle)
				{
					HostMetaLink = Rollovers;
					return;
				}
			}
			else if (Rollovers.SourceSpan > MiddleEnd)
			{
				if (Rollovers.GrfMode <= Middle)
				{
					TransPixel200 = Rollovers;
					return;
				}
				else if (Rollovers.StreamLock > Middle)
				{
					AllPluginTypes = Rollovers;
					return;
				}
			}

			//This should never happen.
			GenericWriter.AddRepository(XlsErr.ErrInternal);
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// A leaf always stores the item and grows its bounds to enclose it; an internal node
		/// routes an item inside its block, and otherwise a new parent holding both is returned.
		/// </summary>
		internal ByteSerializer<T> OpenWrite( T WriteSymbols)
		{
			if (CommonWeb != null)
			{
				CommonWeb[TheLogs]=WriteSymbols;
				TheLogs++;

				if (WriteSymbols.AcceptPoolSize < StreamLock) StreamLock = WriteSymbols.AcceptPoolSize;
				if (WriteSymbols.Common < SourceSpan) SourceSpan = WriteSymbols.Common;
				if (WriteSymbols.LeakDetector > GrfMode) GrfMode = WriteSymbols.LeakDetector;
				if (WriteSymbols.Disconnecting > EntityFactory) EntityFactory = WriteSymbols.Disconnecting;
				
				// With ten slots, the split runs when the tenth item is stored, so the array never
				// overflows.
				if (TheLogs < MaxTreeLeaves) return this;
				
				// Order matters: aligning fixes the midlines, IsReady still reads the array
				// through TheLogs, and only then is the node turned into an internal one.
				WithBehavior();
				IsReady();
				TheLogs = 0;
				CommonWeb = null;
				return this;
			}
			
			if (WriteSymbols.AcceptPoolSize >= StreamLock && WriteSymbols.LeakDetector <= GrfMode &&
				WriteSymbols.Common >= SourceSpan && WriteSymbols.Disconnecting <= EntityFactory)
			{
				int Middle, MiddleEnd;
				ContainsN(out Middle, out MiddleEnd);
				GetOffset(Middle, MiddleEnd, WriteSymbols);
				return this;
			}
			
			return new ByteSerializer<T>(WriteSymbols, this);
		}

		private void IsReady()
		{
			int Middle, MiddleEnd;
			ContainsN(out Middle, out MiddleEnd);
			for (int i = 0; i < TheLogs; i++)
			{
				T SpecialCap = CommonWeb[i];
				GetOffset(Middle, MiddleEnd, SpecialCap);
			}
		}

		/// <summary>
		/// An item wholly inside one quadrant goes to that child, along with the quadrant's bounds
		/// in case a new leaf is needed; an item crossing a midline, or any item once the block is
		/// one row or column wide, stays in this node's list.
		/// </summary>
		private void GetOffset(int IsWildcard, int WithHeader, T CharacterSet)
		{
			if (GrfMode > StreamLock && EntityFactory > SourceSpan) //The block can be split
			{
				if (CharacterSet.Disconnecting <= WithHeader)//We are left
				{
					if (CharacterSet.LeakDetector <= IsWildcard)//We are left - top
					{
						TheFirstRoute(ref VisitedFile, CharacterSet, StreamLock, SourceSpan, IsWildcard, WithHeader);
						return;

					}
					else if (CharacterSet.AcceptPoolSize > IsWildcard)//We are left - bottom
					{
						TheFirstRoute(ref HostMetaLink, CharacterSet, IsWildcard + 1, SourceSpan, GrfMode, WithHeader);
						return;
					}

				}
				else if (CharacterSet.Common > WithHeader)//We are right
				{
					if (CharacterSet.LeakDetector <= IsWildcard)//We are right - top
					{
						TheFirstRoute(ref TransPixel200, CharacterSet, StreamLock, WithHeader + 1, IsWildcard, EntityFactory);
						return;
					}
					else if (CharacterSet.AcceptPoolSize > IsWildcard)//We are right - bottom
					{
						TheFirstRoute(ref AllPluginTypes, CharacterSet, IsWildcard + 1, WithHeader + 1, GrfMode, EntityFactory);
						return;

					}
				}
			}

			if (RefreshButton == null)
				RefreshButton = new List<T>();

			RefreshButton.Add(CharacterSet);
		}

		/// <summary>
		/// The child's OpenWrite result can be ignored, since for an item inside the child's bounds
		/// it returns the child itself; an item outside them gets a new parent that replaces the
		/// child.
		/// </summary>
		private void TheFirstRoute(ref ByteSerializer<T> Subdomain, T ReaderId, int ExcludedDates, int IsDeclared, int IsMono, int UserFlags)
		{
			if (Subdomain == null)
			{
				Subdomain = new ByteSerializer<T>(ReaderId, ExcludedDates, IsDeclared, IsMono, UserFlags);	
			}
			else
			{
				if (GetHostName(Subdomain, ReaderId.AcceptPoolSize, ReaderId.Common, ReaderId.LeakDetector, ReaderId.Disconnecting))	
				{
					Subdomain.OpenWrite(ReaderId);	
				}
				else 
				{
					Subdomain = new ByteSerializer<T>(ReaderId, Subdomain);
				}
			}
		}

		private bool GetHostName(ByteSerializer<T> IsProbingOnly, int FSNormalize, int FixedInstances, int IsCompiling, int RemoveMethod)
		{
			return FSNormalize >= IsProbingOnly.StreamLock && IsCompiling <= IsProbingOnly.GrfMode &&
				FixedInstances >= IsProbingOnly.SourceSpan && RemoveMethod <= IsProbingOnly.EntityFactory;
		}

		private void TestFunction(ByteSerializer<T> AllModes)
		{
			if (StreamLock > AllModes.StreamLock) StreamLock = AllModes.StreamLock;
			if (SourceSpan > AllModes.SourceSpan) SourceSpan = AllModes.SourceSpan;
			if (GrfMode < AllModes.GrfMode) GrfMode = AllModes.GrfMode;
			if (EntityFactory < AllModes.EntityFactory) EntityFactory = AllModes.EntityFactory;
		}

		/// <summary>
		/// Grows the bounds to an aligned square: the side is the larger extent rounded up to a
		/// power of two, starts are rounded down to a multiple of it, and the side doubles until
		/// both far edges are reached. Rows 3..6 and columns 0..1 give side 4 and rows 0..3, which
		/// fall short of 6, so the side becomes 8 and the block becomes 0..7 by 0..7.
		/// </summary>
		public void WithBehavior()
		{
			int NewOffset = Math.Max(EntityFactory - SourceSpan, GrfMode - StreamLock) + 1;
			NewOffset = GuidTest(NewOffset);

			int EndOffset = SourceSpan / NewOffset * NewOffset + NewOffset - 1;
			int Offset = StreamLock / NewOffset * NewOffset + NewOffset - 1;
			while (Offset < GrfMode || EndOffset < EntityFactory)
			{
				NewOffset *= 2;

				EndOffset = SourceSpan / NewOffset * NewOffset + NewOffset - 1;
				Offset = StreamLock / NewOffset * NewOffset + NewOffset - 1;
			}
			
			EntityFactory = EndOffset;
			GrfMode = Offset;

            SourceSpan = EntityFactory + 1 - NewOffset;
            StreamLock = GrfMode + 1 - NewOffset;
		}
		#endregion

		#region Search
		/// <summary>
		/// Returns candidates for one cell without testing them against it: the crossing items of
		/// every node on the path down, plus the items of the leaf reached. ConcreteType starts as
		/// this block and is narrowed to each quadrant chosen; both outputs are null when the cell
		/// is outside.
		/// </summary>
		internal List<T> DocInfo(int IsCheckable, int IsCharSetAnsi, out SpecialInput ConcreteType)
		{
			if (IsCheckable < StreamLock || IsCheckable > GrfMode || IsCharSetAnsi < SourceSpan || IsCharSetAnsi > EntityFactory)
			{
				ConcreteType = null;
				return null;
			}
		
			ConcreteType = new SpecialInput(StreamLock, SourceSpan, GrfMode, EntityFactory);

			List<T> Result = new List<T>();
			HasBodyData(IsCheckable, IsCharSetAnsi, ConcreteType, Result);
			return Result;
		}

		private void HasBodyData(int BlobName, int FireCount, SpecialInput MaxDocuments, List<T> IdProperty)
		{
			if (RefreshButton != null) IdProperty.AddRange(RefreshButton);
			
			if (CommonWeb != null)
			{
				// The leaf array may have trailing nulls, so only the filled slots are added.
				for (int i = 0; i < TheLogs; i++) IdProperty.Add(CommonWeb[i]);
				return;
			}

			ByteSerializer<T> Child = ImportString(BlobName, FireCount, MaxDocuments);
			
			if (Child != null) Child.HasBodyData(BlobName, FireCount, MaxDocuments, IdProperty);
		}

		/// <summary>
		/// Picks the quadrant holding the cell and narrows HasSecurity to it; in block 0..7 the
		/// midline is 3, so row 5 moves the top edge to 4 and selects a bottom quadrant.
		/// </summary>
		private ByteSerializer<T> ImportString(int NamespaceURI, int ConnectionName, SpecialInput HasSecurity)
		{
			int Middle, MiddleEnd;
			ContainsN(out Middle, out MiddleEnd);
			
			if (NamespaceURI <= Middle)
			{
				HasSecurity.LeakDetector = Middle;
				if (ConnectionName <= MiddleEnd)
				{
					HasSecurity.Disconnecting = MiddleEnd;
					return VisitedFile;
				}
				else
				{
					HasSecurity.Common = MiddleEnd + 1;
					return TransPixel200;
				}
			}
			else
			{
				HasSecurity.AcceptPoolSize = Middle + 1;
				if (ConnectionName <= MiddleEnd)
				{
					HasSecurity.Disconnecting = MiddleEnd;
					return HostMetaLink;
				}
				else
				{
					HasSecurity.Common = MiddleEnd + 1;
					return AllPluginTypes;
				}
			}
		}

		/// <summary>
		/// Midlines are the last row and column of the top-left quadrant: for 0..7, (7 + 0 + 1) / 2
		/// - 1 gives 3, so the halves are 0..3 and 4..7.
		/// </summary>
		private void ContainsN(out int IsHidden, out int FieldCount)
		{
			IsHidden = (GrfMode + StreamLock + 1) / 2 - 1;
			FieldCount = (EntityFactory + SourceSpan + 1) / 2 - 1;
		}
 
		/// <summary>
		/// The first four arguments are the area's top, left, bottom and right; a node whose block
		/// misses the area is skipped along with its whole subtree.
		/// </summary>
		internal void AutoDetect(int IsSingleLine, int IsCancelled, int BundleState, int IsEmptyElement, bool Surname, Action<T> PaddingLeft)
		{
			if (BundleState < StreamLock || IsSingleLine > GrfMode || IsEmptyElement < SourceSpan || IsCancelled > EntityFactory)
				return;

			SameSign(IsSingleLine, IsCancelled, BundleState, IsEmptyElement, Surname, PaddingLeft);
		}

		private void SameSign(int TypeArgument, int DeltaSinceLast, int StatusLine, int NotMapped2, bool FailCounter, Action<T> EndTimeOfDay)
		{
			if (RefreshButton != null)
			{
				for (int i = 0; i < RefreshButton.Count; i++)
				{
					if (RefreshButton[i].EnsureValid(TypeArgument, DeltaSinceLast, StatusLine, NotMapped2, FailCounter)) EndTimeOfDay(RefreshButton[i]);
				}
			}

			if (CommonWeb != null)
			{
				for (int i = 0; i < CommonWeb.Length; i++)
				{
					// The leaf array is filled from the front, so the first empty slot ends it.
					if (CommonWeb[i] == null) break;

					if (CommonWeb[i].EnsureValid(TypeArgument, DeltaSinceLast, StatusLine, NotMapped2, FailCounter)) EndTimeOfDay(CommonWeb[i]);
				}
				return;
			}

			if (VisitedFile != null) VisitedFile.AutoDetect(TypeArgument, DeltaSinceLast, StatusLine, NotMapped2, FailCounter, EndTimeOfDay);
			if (TransPixel200 != null) TransPixel200.AutoDetect(TypeArgument, DeltaSinceLast, StatusLine, NotMapped2, FailCounter, EndTimeOfDay);
			if (HostMetaLink != null) HostMetaLink.AutoDetect(TypeArgument, DeltaSinceLast, StatusLine, NotMapped2, FailCounter, EndTimeOfDay);
			if (AllPluginTypes != null) AllPluginTypes.AutoDetect(TypeArgument, DeltaSinceLast, StatusLine, NotMapped2, FailCounter, EndTimeOfDay);
		}
        #endregion
	}
}
